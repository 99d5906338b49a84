/*
 * Reacts to weapon impact events that carry a matching tag by sending "OnMortality" to an immortal
 * EnemyAI target that passes the behavior filter. On a match it plays an optional sound and spawns
 * a timed impact effect at the target. OnWeaponFire filters events, OnWeaponMortality checks the
 * target, ValidEnemyBehavior applies the filter and PlayImpactEffect spawns the visual.
 */
using UnityEngine;

/// <summary>
///   <para>Applies mortality to immortal enemies</para>
/// </summary>
[RequireComponent(typeof(WeaponStartEffect))]

[RequireComponent(typeof(Weapon))]
public class WeaponMortality : WeaponDamageMod
{
  public string Tag;
  public EnemyBehaviorType EnemyBehavior;
  public string SoundEffect;
  public GameObject WeaponImpactEffect;
  public float EffectDuration = 0.5F;

  public enum EnemyBehaviorType
  {
    All,
    SpellCaster,
    MeleeAttacker
  }

  private void Awake()
  {

  }

  void Start()
  {

  }

  public override string GetDamageDesc()
  {
    string desc = "* Applies Mortality debuff to Immortal Golems";

    return desc;
  }

  public override void OnWeaponFire(Weapon.FireEvent e)
  {
    // Only events whose Tag equals this Tag and whose type is WeaponImpact are handled.
    // WeaponStartEffect.RelayImpact sends such events to this GameObject, so both Tags must match.
    if (e.Tag == Tag)
    {
      if (e.Event == Weapon.EventType.WeaponImpact)
      {
        OnWeaponMortality(e);
      }
    }
  }

  private void OnWeaponMortality(Weapon.FireEvent e)
  {
    if (!e.Target)
    { 
      return;
    }

    // Enemies that are not immortal are only logged, and targets without an EnemyAI are ignored
    // without a log.
    if (e.Target.GetComponent<EnemyAI>() && e.Target.GetComponent<EnemyAI>().Immortal && ValidEnemyBehavior(e.Target))
    {
      if (!string.IsNullOrEmpty(SoundEffect))
      {
        AudioController.Play(SoundEffect, e.Target.transform);
      }

      string type = e.Target.GetComponent<EnemyAI>().Type.ToString();
      Debug.Log(string.Format("Sending OnMortality to : {0}", type));
      e.Target.SendMessage("OnMortality");

      PlayImpactEffect(e);
    }
    else if (e.Target.GetComponent<EnemyAI>())
    {
      string type = e.Target.GetComponent<EnemyAI>().Type.ToString();
      Debug.Log(string.Format("Not Immortal : {0}", type));
    }
  }

  private void PlayImpactEffect(Weapon.FireEvent e)
  {
    if (WeaponImpactEffect)
    {
      GameObject spawned = Instantiate(WeaponImpactEffect) as GameObject;
      if (spawned)
      {
        spawned.transform.position = e.Target.transform.position;

        // An existing TimedDestroy on the prefab is reused, or one is added, so the effect gets
        // Delay EffectDuration (0.5 by default).
        TimedDestroy td = spawned.GetComponent<TimedDestroy>();
        if (!td) td = spawned.AddComponent<TimedDestroy>();
        td.Delay = EffectDuration;
        td.WaitForParticles = true;
      }
    }
  }

  private bool ValidEnemyBehavior(GameObject target)
  {
    EnemyAI enemy = target.GetComponent<EnemyAI>();
    if (enemy)
    {
      // Dead enemies, with Health zero or below, never qualify, whatever EnemyBehavior is set to.
      if (enemy.Health <= 0)
      {
        return false;
      }

      // MeleeAttacker matches any enemy that is not a spell caster. For example, with SpellCaster
      // selected, an enemy whose IsSpellCaster is false falls through and returns false.
      if (EnemyBehavior == EnemyBehaviorType.All)
      {
        return true;
      }
      else if (EnemyBehavior == EnemyBehaviorType.MeleeAttacker && !enemy.IsSpellCaster)
      {
        return true;
      }
      else if (EnemyBehavior == EnemyBehaviorType.SpellCaster && enemy.IsSpellCaster)
      {
        return true;
      }
    }

    return false;
  }

}
