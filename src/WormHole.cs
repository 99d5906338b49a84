/*
 * Runs a looping coroutine that opens the wormhole effects when WormHoleOpen is set or an item is
 * queued. It then fires each queued item's DropPrefab as a tracking projectile toward Destination.
 * WarpItem fills the queue, and LoopEffects takes at most one item per pass, opening the hole
 * first if it is closed. When nothing is open or queued, the loop stops all child particle systems
 * and waits for them to die before marking the hole inactive. Start registers the component as
 * Game.Instance.WormHole.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class WormHole : MonoBehaviour
{
  public float WarpInTime = 0.5F;
  public float WarpPreItemDelay = 0.25F;
  public float WarpDelay = 1.0F;
  public GameObject Destination;
  public GameObject InnerFX;
  public GameObject OuterFX;
  public GameObject ImpactPrefab;
  public bool WormHoleOpen;
  public bool WormHoleItem;
  public AudioClip OpenSound;
  public AudioClip ShootSound;
  public AudioClip HitSound;
  /// <summary>
  /// True while the hole is open; it limits the open sound and the WarpInTime wait to once per
  /// opening.
  /// </summary>
  private bool WormHoleActive;
  private Queue<InventoryItem> WarpQueue = new Queue<InventoryItem>();

  void Start()
  {
    Game.Instance.WormHole = this;
  }
  
  void OnEnable()
  {
    // The loop exits when the object is deactivated, so each re-enable starts a fresh loop.
    StartCoroutine(LoopEffects());
  }

  private IEnumerator LoopEffects()
  {
    while (gameObject.activeSelf)
    {
      // One item is taken per pass. For example, with WarpPreItemDelay 0.25 and WarpDelay 1,
      // queued items fire about 1.25 seconds apart.
      InventoryItem Item = (WarpQueue.Count > 0) ? WarpQueue.Dequeue() : null;
      if (WormHoleOpen || Item)
      {
        if (!WormHoleActive)
        {
          yield return new WaitForSeconds(0.05F);

          if (OpenSound)
          {
            AudioController.Play(OpenSound.name, transform);
          }

          WormHoleActive = true;
          // Switching the effect off and on again restarts it from the beginning.
          OuterFX.SetActive(false);
          OuterFX.SetActive(true);
          yield return new WaitForSeconds(WarpInTime);
        }

        // WormHoleItem is a one-shot flag that replays the inner effect once. An item without a
        // DropPrefab also only replays the inner effect.
        if (WormHoleItem || Item)
        {
          WormHoleItem = false;
          InnerFX.SetActive(false);
          InnerFX.SetActive(true);

          if (Item && Item.DropPrefab)
          {
            yield return new WaitForSeconds(WarpPreItemDelay);

            GameObject Spawned = Instantiate(Item.DropPrefab) as GameObject;
            if (Spawned)
            {
              Spawned.transform.position = transform.position;

              // Fire it at the warp destination
              Projectile Proj = Spawned.GetComponent<Projectile>();
              if (!Proj) Proj = Spawned.AddComponent<Projectile>();
              // These fixed motion values override any values set on the prefab's own Projectile.
              Proj.Accel = 96.0F;
              Proj.MinSpeed = 16.0F;
              Proj.MaxSpeed = 48.0F;
              Proj.TrackingStrength = 16.0F;
              Proj.EventHitTarget += OnHitTarget;
              // The initial direction runs from the wormhole to Destination, and Destination's
              // transform is given as the tracking target.
              Proj.InitProjectile(Destination.transform.position - transform.position, Destination.transform);

              if (ShootSound)
              {
                AudioController.Play(ShootSound.name, transform);
              }
            }

            yield return new WaitForSeconds(WarpDelay);
          }
        }
      }
      else
      {
        if (WormHoleActive)
        {
          // Waiting here blocks the loop, so items queued while the particles fade are handled
          // only afterwards.
          yield return StartCoroutine(StopParticlesAndWait());

          WormHoleActive = false;
        }
      }

      yield return null;
    }
  }

  private void OnHitTarget(Projectile Proj, GameObject Target)
  {
    if (HitSound)
    {
      AudioController.Play(HitSound.name, Proj.transform);
    }

    if (ImpactPrefab)
    {
      Instantiate(ImpactPrefab, Proj.transform.position, Quaternion.Inverse(Proj.transform.rotation));
    }

    // The meshes are only hidden on hit; the projectile object is not destroyed here.
    foreach (MeshRenderer MR in Proj.GetComponentsInChildren<MeshRenderer>())
    {
      if (MR)
      {
        MR.enabled = false;
      }
    }
  }

  private IEnumerator StopParticlesAndWait()
  {
    ParticleSystem[] ParticleSystems = GetComponentsInChildren<ParticleSystem>();
    foreach(ParticleSystem PS in ParticleSystems)
    {
      if (PS)
      {
        PS.Stop();
      }
    }

    int NumAlive = 0;
    // Polls once per frame and exits on the first pass that finds no live system.
    do
    {
      yield return null;

      NumAlive = 0;
      foreach(ParticleSystem PS in ParticleSystems)
      {
        if (PS && PS.IsAlive()) 
        {
          NumAlive++;
          // One live system is enough to keep waiting, so the scan stops at the first one found.
          break;
        }
      }
    }
    while (NumAlive > 0);
  }

  public void WarpItem(InventoryItem Item)
  {
    // An item already waiting in the queue is ignored, but once dequeued the same item can be
    // queued again.
    if (!WarpQueue.Contains(Item))
    {
      WarpQueue.Enqueue(Item);
    }
  }

}
