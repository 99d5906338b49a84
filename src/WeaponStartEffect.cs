/*
 * On a WeaponStart event with a matching tag, plays an optional sound and attaches a start effect
 * to the source transform or the caster. It then starts a coroutine that either launches a
 * projectile or spawns an instant effect at the target. Impact is reported by RelayImpact, which
 * uses SendMessage to send an "OnWeaponFire" WeaponImpact event with the same Tag to this
 * GameObject's components, such as WeaponMortality. Projectile hits reach RelayImpact through
 * OnProjectileHit, which uses the caster saved at launch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///   <para>Fires a projectile or does an instant effect on the target.</para>
/// </summary>
[RequireComponent(typeof(Weapon))]
public class WeaponStartEffect : MonoBehaviour
{
  public Weapon.StartType FireType = Weapon.StartType.Projectile;
  public string Tag = string.Empty;
  public string SoundEffect = string.Empty;
  public float EffectDelay = 0.0F;
  public float InstantEffectDuration = 0.5F;
  public  GameObject StartEffect;
  public  GameObject InstantEffect;
  public  GameObject ProjectileEffect;

  /// <summary>
  /// Overwritten on each start, because the projectile hit callback passes only the projectile and
  /// target. A hit is therefore reported with whichever caster fired most recently.
  /// </summary>
  private GameObject mSavedCaster;

  private void Awake()
  {

  }

  void Start()
  {

  }

  public virtual void OnWeaponFire(Weapon.FireEvent e)
  {
    if (e.Event == Weapon.EventType.WeaponStart && e.Tag == Tag)
    {
      OnWeaponStart(e);
    }
  }

  public virtual void OnWeaponImpact(Weapon.FireEvent e)
  {

  }

  public virtual void OnWeaponStart(Weapon.FireEvent e)
  {
    if (!string.IsNullOrEmpty(SoundEffect))
    {
      AudioController.Play(SoundEffect, e.Caster.transform);
    }

    PlayStartEffect(e);

    mSavedCaster = e.Caster;

    // Any other FireType starts no coroutine, so only the sound and start effect play.
    if (FireType == Weapon.StartType.Projectile)
    {
      StartCoroutine(PlayProjectileEffect(e));
    }
    else if (FireType == Weapon.StartType.Instant)
    {
      StartCoroutine(PlayInstantEffect(e));
    }
  }

  private void PlayStartEffect(Weapon.FireEvent e)
  {
    if (StartEffect)
    {
      GameObject spawned = Instantiate(StartEffect) as GameObject;
      if (spawned)
      {
        if (e.SourceTransform)
        {
          spawned.transform.parent = e.SourceTransform;
        }
        else
        {
          spawned.transform.parent = e.Caster.transform;
        }

        // A zero local position puts the effect at the parent's origin, so it follows the source
        // or caster as it moves.
        spawned.transform.localPosition = Vector3.zero;
      }
    }
  }

  private IEnumerator PlayProjectileEffect(Weapon.FireEvent e)
  {
    if (ProjectileEffect)
    {
      // The delay and launch happen only when ProjectileEffect is set. Without one the coroutine
      // ends at once and no impact is ever relayed.
      if (EffectDelay > 0.0F)
      {
        yield return new WaitForSeconds(EffectDelay);
      }

      Vector3 spawnPos;
      Quaternion spawnRot;

      if (e.SourceTransform)
      {
        spawnPos = e.SourceTransform.position;
        spawnRot = e.SourceTransform.rotation;
      }
      else
      {
        spawnPos = e.Caster.transform.position;
        spawnRot = e.Caster.transform.rotation;
      }

      GameObject spawned = Instantiate(ProjectileEffect, spawnPos, spawnRot) as GameObject;
      if (spawned)
      {
        Projectile proj = spawned.GetComponentInChildren<Projectile>();
        if (proj)
        {
          // If script is not on parent object, destroy parent and move object to root
          if (proj.transform != spawned.transform)
          {
            // The Projectile child is detached to the scene root before its spawned parent is
            // destroyed, so it survives. Destroy is deferred to the end of the frame, so proj
            // stays usable below.
            proj.transform.parent = null;
            Destroy(spawned);
          }

          // The launch direction is the caster's forward, and the target's transform is passed for
          // tracking.
          proj.InitProjectile(e.Caster.transform.forward, e.Target.transform);
          proj.EventHitTarget += OnProjectileHit;
        }
      }
    }

    yield return null;
  }

  private IEnumerator PlayInstantEffect(Weapon.FireEvent e)
  {
    // Unlike the projectile path, this delay runs even when InstantEffect is null, and the impact
    // is relayed either way.
    if (EffectDelay > 0.0F)
    {
      yield return new WaitForSeconds(EffectDelay);
    }

    if (InstantEffect)
    {
      GameObject spawned = Instantiate(InstantEffect) as GameObject;
      if (spawned)
      {
        spawned.transform.position = e.Target.transform.position;
        TimedDestroy td = spawned.GetComponent<TimedDestroy>();
        if (!td) td = spawned.AddComponent<TimedDestroy>();
        td.Delay = InstantEffectDuration;
        td.WaitForParticles = true;
      }
    }

    // The impact is relayed right after the effect spawns, not after InstantEffectDuration.
    RelayImpact(e.Caster, e.Target);

    yield return null;
  }

  private void OnProjectileHit(Projectile p, GameObject target)
  {
    // A hit whose target is null or destroyed relays nothing.
    if (target)
    {
      RelayImpact(mSavedCaster, target);
    }
  }

  public virtual void RelayImpact(GameObject caster, GameObject target)
  {
    // The event reuses Tag so that listeners filtering on it match; null and this component fill
    // the middle arguments.
    SendMessage("OnWeaponFire", Weapon.MakeWeaponFireEvent(caster, target, null, this, Weapon.EventType.WeaponImpact, Tag));
  }
}
