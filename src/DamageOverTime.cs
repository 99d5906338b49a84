/*
 * Damages one enemy over time while the game is unpaused, then fades out its particle effects and
 * destroys its object. Update deals DamagePerSec, truncated to an int, at most once per second of
 * Time.time, and counts Duration down each unpaused frame. When Duration reaches zero, EndOfLife
 * stops emission and waits until no particle system is alive.
 */
using UnityEngine;
using System.Collections;

public class DamageOverTime : MonoBehaviour
{
    public EnemyAI Enemy;
    public float DamagePerSec;
    public float Duration;


    private float _lastTimeDamaged;
    void Update()
    {
        if (!Game.Instance.Paused)
        {
            if (Duration > 0)
            {
                if (Enemy
                    && Enemy.Health > 0
                    && Time.time > _lastTimeDamaged + 1)
                {
                    _lastTimeDamaged = Time.time;
                    // The cast truncates, so 7.9 deals 7 per hit.
                    int LastHealth = ((int)DamagePerSec);
                    Enemy.TakeDamage(Game.MakeDamageInfo(LastHealth, this, Game.DeathType.Fall));
                }
                Duration -= Time.deltaTime;
                // The outer Duration > 0 check makes this branch run once, so EndOfLife starts
                // only once.
                if (Duration <= 0)
                {
                    StartCoroutine(EndOfLife());
                }
            }
        }
    }

	IEnumerator EndOfLife()
    {
        ParticleSystem[] ParticleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem PS in ParticleSystems)
        {
            if (PS)
            {
                PS.Stop();
                PS.enableEmission = false;
            }
        }

        int NumAlive;
        do
        {
            NumAlive = 0;
            foreach (ParticleSystem PS in ParticleSystems)
            {
                if (PS && PS.IsAlive())
                {
                    NumAlive++;
                    break;
                }
            }
            yield return null;
        }
        while (NumAlive > 0);

        Destroy(gameObject);
    }
}
