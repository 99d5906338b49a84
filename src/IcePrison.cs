/*
 * Holds an enemy in an ice prison for Duration seconds, dealing IceNova.PrisonDamage per second
 * scaled by the player's damage buffs, then tears itself down. Update accumulates damage and
 * counts down. Either expiry or NotifyDied for the held enemy starts EndOfLife, which spawns the
 * burst effect, releases a surviving enemy and destroys this object.
 */
using UnityEngine;
using System.Collections;

public class IcePrison : MonoBehaviour
{
    /// <summary>
    /// Carries fractional damage between frames, so only whole points are dealt.
    /// </summary>
    float DamageAccum = 0f;

    public EnemyAI Enemy;
    public SpellIceNova IceNova;
    public float Duration;
    
	// Update is called once per frame
	void Update () 
    {
        if(Duration > 0)
        {
            float DamagePct = 0f;
            if(Enemy)
            {
                DamagePct += Game.Instance.GetStatValue(BuffStat.DamagePct);
                DamagePct += Game.Instance.GetStatValue(BuffStat.DamageSpellPct);

            }

            float DamageFramePercent = IceNova.PrisonDamage * (1f + DamagePct) * Time.deltaTime;
            DamageAccum += DamageFramePercent;
            if(Enemy && Enemy.Health > 0 && DamageAccum > 1.0f)
            {
                // Example: at 0.3 per frame the total reaches 1.2 after four frames, so 1 damage
                // is dealt and 0.2 carries over.
                int Damage = (int)DamageAccum;
                DamageAccum -= Damage;
                Enemy.TakeDamage(Game.MakeDamageInfo(Damage, this, Game.DeathType.Fall));
            }

            Duration -= Time.deltaTime;
            if(Duration <= 0f)
            {
                StartCoroutine(EndOfLife());
            }
        }
	}

    public void NotifyDied(EnemyAI Died)
    {
        if(Died == Enemy)
        {
            Wizards.Achievement.SetStatus("wizards.achv.shattered", 1f);
            Renderer EnemyRenderer = Enemy.GetComponentInChildren<SkinnedMeshRenderer>();
            if (EnemyRenderer)
            {
                EnemyRenderer.enabled = false;
            }
            StartCoroutine(EndOfLife());
        }
    }

    IEnumerator EndOfLife()
    {
        yield return null;
        Instantiate( IceNova.BurstPrefab, transform.position, transform.rotation );
        if(Enemy && Enemy.Health > 0)
        {
            Enemy.NovaPrison = null;
            Enemy.FreezeAmount = 0f;
        }
        Destroy( gameObject );
    }
}
