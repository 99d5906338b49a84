/*
 * A trigger sphere that slows enemies as they enter and damages those still inside at intervals
 * until DamageDuration runs out. OnTriggerEnter and OnTriggerExit keep HitEnemies as the enemies
 * inside. Update starts DoIceStormDamage once the DamageUpdateRate interval has passed and no pass
 * is running. That coroutine walks the list one enemy per frame, with damage falling off with
 * distance from the centre. Destructables touching the sphere take 1 damage on entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(SphereCollider))]
public class IceStormSphere : MonoBehaviour
{
    struct EnemyDOT
    {
        public EnemyAI Enemy;
        public float DamageAccum;

        public EnemyDOT(EnemyAI InEnemy)
        {
            Enemy = InEnemy;
            DamageAccum = 0f;
        }
    }
    
    /// <summary>
    /// Enemies currently inside the trigger, each at most once because OnTriggerEnter skips
    /// duplicates.
    /// </summary>
    List<EnemyDOT> HitEnemies = new List<EnemyDOT>();
    public float DamageUpdateRate = 0.5f;
    /// <summary>
    /// Set only when a pass actually damages an enemy, so with nobody in range a new pass starts as
    /// soon as the previous one ends.
    /// </summary>
    float _lastTimeDamaged = -1f;

    public SpellIceStorm IceStorm;
    public Spell BaseSpell;
    public float DamageDuration;
    public float DamageRadius;
    
    SphereCollider SphereCol;

    /// <summary>
    /// Keeps one damage pass running at a time, since a pass spans several frames.
    /// </summary>
    private bool CoroutineRunning;

    void Awake()
    {
        SphereCol = GetComponent<SphereCollider>();
        // Starts tiny; Update grows it to DamageRadius on the first unpaused frame.
        SphereCol.radius = 0.1f;
        SphereCol.isTrigger = true;
    }

	// Update is called once per frame
	void Update ()
    {
        if( Game.Instance.Paused )
        {
            // Returning before the countdown means a pause also freezes the sphere's lifetime.
            return;
        }

	    transform.Translate(0f, 0f, 0f);
        if(SphereCol && SphereCol.radius != DamageRadius)
        {
            SphereCol.radius = DamageRadius;
        }
        float CurrentTime = Time.time;

        if (DamageDuration > 0)
        {
            float OneOverRadius = 1f / DamageRadius;
            float DamagePercent = 0f;

            DamagePercent += Game.Instance.GetStatValue(BuffStat.DamagePct);
            DamagePercent += Game.Instance.GetStatValue(BuffStat.DamageSpellPct);

            float DamageMult = 1.0f + DamagePercent;
            if (CurrentTime > _lastTimeDamaged + DamageUpdateRate && !CoroutineRunning)
            {
                StartCoroutine(DoIceStormDamage(DamageMult, CurrentTime, OneOverRadius));
                CoroutineRunning = true;
            }
        }
        else if (DamageDuration <= 0f)
        {
            Destroy(gameObject);
        }
        DamageDuration -= Time.deltaTime;
	}

    IEnumerator DoIceStormDamage(float DamageMult, float CurrentTime, float OneOverRadius)
    {
        // Walks backwards so RemoveAt does not shift entries still to be visited; if OnTriggerExit
        // shrank the list during a yield, the index is pulled back to the new end.
        int Idx = HitEnemies.Count - 1;
        while (Idx >= 0)
        {
            if (Idx >= HitEnemies.Count)
            {
                Idx = HitEnemies.Count - 1;
                continue;
            }
            EnemyAI Enemy = HitEnemies[Idx].Enemy;
            if ( Enemy && Enemy.Health > 0)
            {
                float Dist = Vector3.Distance(transform.position, Enemy.transform.position);
                if (Dist <= DamageRadius && Enemy.CanTakeDamage)
                {
                    // At the centre the rate is DamagePerSecMax and at the edge DamagePerSecMin;
                    // halfway out with max 10 and min 4 gives 7 per second before DamageMult.
                    float DamagePerSec = DamageMult * Mathf.Lerp(IceStorm.DamagePerSecMax, IceStorm.DamagePerSecMin, Dist * OneOverRadius);
                    EnemyDOT Dot = HitEnemies[Idx];
                    
                    // Rounded up per interval, so 7 per second over 0.5 seconds deals 4.
                    int Damage = Mathf.CeilToInt(DamagePerSec * DamageUpdateRate);
                    if (Damage > 0)
                    {
                        Enemy.TakeDamage(Game.MakeDamageInfo(Damage, BaseSpell, Game.DeathType.Fall));
                    }

                    _lastTimeDamaged = CurrentTime;
                    HitEnemies[Idx] = Dot;
                }
                yield return null;
            }
            else
            {
                HitEnemies.RemoveAt(Idx);
                yield return null;
            }

            Idx--;
        }
        yield return null;
        CoroutineRunning = false;
    }

    void OnTriggerEnter(Collider Other)
    {
        EnemyAI Enemy = Other.GetComponent<EnemyAI>();
        if (Enemy && !HitEnemies.Exists(x => x.Enemy == Enemy))
        {
            Enemy.StartCoroutine(Enemy.ApplyIceEffect(IceStorm.SpeedMod, IceStorm.SpeedModDuration));
            HitEnemies.Add(new EnemyDOT(Enemy));
        }
        Destructable Destruct = Other.GetComponent<Destructable>();
        if (Destruct)
        {
            Destruct.TakeDamage(Game.MakeDamageInfo(1, this, Game.DeathType.Fall));
        }
    }

    void OnTriggerExit(Collider Other)
    {
        EnemyAI Enemy = Other.GetComponent<EnemyAI>();
        if (Enemy)
        {
            HitEnemies.RemoveAll(x => x.Enemy == Enemy);
        }
    }
}
