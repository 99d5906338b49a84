/*
 * Draws a fire wall that follows the area-of-effect marker while the cast is being dragged.
 * SpawnFireWall adds spline nodes and fire segments as the marker moves, stopping when dragging
 * ends, the spline reaches MaxWallLength or WallDuration passes. Each segment forwards trigger
 * entries to OnFireEnter, which attaches damage over time to touching enemies.
 * StopParticlesAndDestroy fades and removes each segment after WallDuration, and one burn sound
 * loop serves the whole wall.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Spell))]
public class SpellFireWall : MonoBehaviour {
    public GameObject FirePrefab;
    public GameObject FireTouchPrefab;
    public AudioClip BurnSound;

    public float MaxWallLength = 5.0f;
    public float SegmentMinDist = 1.0f;
    public float WallDuration = 5.0f;
    public float TouchDamage = 5.0f;
    public float TouchDamageDuration = 5.0f;

    bool IsDragging;
    bool BurnSoundActive;
    AudioObject BurnSoundLoop;

	void OnSpellCast(GameObject Target) {
        IsDragging = true;

        StartCoroutine(SpawnFireWall(Target));
	}

    /// <summary>
    /// Ends dragging and, if Game still holds this spell as the active fire wall, clears that
    /// reference and the selection.
    /// </summary>
    void FinishWall() {
        IsDragging = false;

        Spell ThisSpell = GetComponent<Spell>();

        if(ThisSpell == Game.Instance.FireWallSpell) {
            Game.Instance.FireWallSpell = null;
            Game.Instance.ClearSelection();
        }
    }

    IEnumerator SpawnFireWall(GameObject Target) {
        Spline WallSpline = new GameObject("FireWallSpline").AddComponent<Spline>();
        WallSpline.transform.position = Game.Instance.AreaOfEffectObject.transform.position;

        if (BurnSound) {
            BurnSoundLoop = AudioController.Play(BurnSound.name, transform);
            BurnSoundActive = true;
        }

        float SegmentMinDistSqr = SegmentMinDist * SegmentMinDist;
        Vector3 PrevPos = Game.Instance.AreaOfEffectObject.transform.position;
        float StartTime = Time.time;
        float SplinePos = 0.0f;
        int NumNodes = 0;

        do {
            float SeqDistSqr = (Game.Instance.AreaOfEffectObject.transform.position - PrevPos).sqrMagnitude;

            // The first node is always placed; later ones only once the marker has moved more than
            // SegmentMinDist, compared squared. With 1.0, a 0.8 move adds nothing.
            if(NumNodes < 1 || SeqDistSqr > SegmentMinDistSqr) {
                Vector3 CurPos = Game.Instance.AreaOfEffectObject.transform.position;
                GameObject Node = WallSpline.AddSplineNode();

                Node.transform.parent = WallSpline.transform;
                Node.transform.position = CurPos;
                ++NumNodes;

                if(FirePrefab) {
                    GameObject WallSeg = Instantiate(FirePrefab, CurPos, Node.transform.rotation) as GameObject;
                    WallSeg.transform.parent = WallSpline.transform;

                    PlaceOnSpline WallPlace = WallSeg.AddComponent<PlaceOnSpline>();
                    WallPlace.Spline = WallSpline;
                    // Segments are spaced SegmentMinDist apart along the spline, so with 1.0 the
                    // third one sits at 2 units.
                    WallPlace.Position = SplinePos;
                    WallPlace.StartCoroutine(WallPlace.UpdatePosInUnits());

                    SplinePos += SegmentMinDist;

                    // Each segment's lifetime counts from its own spawn, so later segments outlast
                    // earlier ones.
                    StartCoroutine(StopParticlesAndDestroy(WallSeg, WallDuration));

                    ForwardTriggerEvents FwdEvents = WallSeg.AddComponent<ForwardTriggerEvents>();
                    FwdEvents.Target = gameObject;
                    FwdEvents.TriggerEnter = "OnFireEnter";
                }

                PrevPos = Game.Instance.AreaOfEffectObject.transform.position;
            }

            yield return null;
        } while(IsDragging && WallSpline.Length < MaxWallLength && Time.time - StartTime < WallDuration);

        // Reaching the length or time limit while still dragging ends the drag here.
        if(IsDragging) {
            FinishWall();
        }

        // The spline is removed WallDuration + 0.2 s after drawing stops, later than any segment's
        // stop timer.
        Destroy(WallSpline.gameObject, WallDuration + 0.2f);
    }

    void OnFireEnter(Collider Other) {
        EnemyAI Enemy = Other.GetComponent<EnemyAI>();

        if(FireTouchPrefab && Enemy) {
            GameObject FireTouchObj = Instantiate(FireTouchPrefab, Enemy.transform.position, Enemy.transform.rotation) as GameObject;

            if(FireTouchObj) {
                FireTouchObj.transform.parent = Enemy.transform;

                float DamageMod = 0.0f;
                DamageMod += Game.Instance.GetStatValue(BuffStat.DamagePct);
                DamageMod += Game.Instance.GetStatValue(BuffStat.DamageSpellPct);

                DamageOverTime DOT = FireTouchObj.AddComponent<DamageOverTime>();
                // Buff percentages are added with no player-caster check: TouchDamage 5 with a 0.2
                // total gives 6 damage per second for TouchDamageDuration.
                DOT.DamagePerSec = TouchDamage * (1.0f + DamageMod);
                DOT.Duration = TouchDamageDuration;
                DOT.Enemy = Enemy;
            }
        }
    }

    IEnumerator StopParticlesAndDestroy(GameObject Target, float Delay) {
        yield return new WaitForSeconds(Delay);

        // Emission stops first, then the loop below waits a frame at a time until no system still
        // has live particles.
        ParticleSystem[] ParticleSystems = Target.GetComponentsInChildren<ParticleSystem>();

        foreach(ParticleSystem PS in ParticleSystems) {
            if(PS) {
                PS.Stop();
            }
        }

        int NumAlive = 0;

        do {
            NumAlive = 0;
            
            foreach(ParticleSystem PS in ParticleSystems) {
                // NumAlive only needs to be non-zero, so the scan stops at the first live system.
                if(PS && PS.IsAlive()) {
                    ++NumAlive;
                    break;
                }
            }

            yield return null;
        } while(NumAlive > 0);

        Destroy(Target);

        // The burn loop is shared, so the first segment to finish stops it for the whole wall.
        if (BurnSound && BurnSoundActive && NumAlive == 0) {
            BurnSoundLoop.Stop();
            BurnSoundActive = false;
        }
    }
}
