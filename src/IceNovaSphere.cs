/*
 * Expands a trigger sphere from ScaleFrom to ScaleTo over ScaleDuration. While FreezeDuration is
 * positive, each EnemyAI that enters it gets this FreezeRate and one increment of its NumIceNova
 * count. Each frame, an enemy whose FreezeAmount has reached its Health gets an IcePrison
 * attached, built from the SpellIceNova settings. When the freeze time runs out, EndOfLife stops
 * the particles and destroys the object once they have died out. OnDestroy then releases any
 * enemies still held and stops the loop sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(SphereCollider))]
public class IceNovaSphere : MonoBehaviour
{
    public float            ScaleFrom       = 0.1f;
    public float            ScaleTo         = 1.0f;
    public float            ScaleDuration   = 1.0f;
    public float            FreezeDuration;
    public float            FreezeRate;
    
    public SpellIceNova     IceNova;
    public AudioClip        FreezeSound;

    private float                           ScaleElapsed;
    private SphereCollider                  SphereCol;
    /// <summary>
    /// Each living entry holds one NumIceNova increment from this sphere; every path that removes
    /// an entry decrements it, except removing a dead or already destroyed enemy.
    /// </summary>
    private List<EnemyAI>                   HitEnemies      = new List<EnemyAI>();
    public AudioObject                     IceNovaLoop;
    
    void Awake()
    {
        SphereCol = GetComponent<SphereCollider>();
        // The collider starts at ScaleFrom and acts only as a trigger.
        SphereCol.radius = ScaleFrom;
        SphereCol.isTrigger = true;
    }
    
    void Start()
    {
        ScaleElapsed = 0.0f;
    }
    
    void OnDestroy()
    {
        if (IceNovaLoop)
        {
            IceNovaLoop.Stop();
        }
        
        foreach (EnemyAI Enemy in HitEnemies)
        {
            if (Enemy)
            {
                Enemy.NumIceNova--;
            }
        }
    }
    
    void Update()
    {
        if (Game.Instance.Paused)
            return;
        
        transform.Translate(0.0f, 0.0f, 0.0f);
        
        // A zero ScaleDuration is skipped, which avoids dividing by it. With 0.1 to 1.0 over 1 s,
        // the radius after 0.5 s is 0.55.
        if (ScaleDuration != 0.0f && ScaleElapsed < ScaleDuration)
        {
            ScaleElapsed = Mathf.Min(ScaleElapsed + Time.deltaTime, ScaleDuration);
            SphereCol.radius = Mathf.Lerp(ScaleFrom, ScaleTo, ScaleElapsed / ScaleDuration);
        }
        
        if (FreezeDuration > 0.0f)
        {
            // Walks backwards so RemoveAt does not skip the next enemy.
            for (int EnemyIdx = HitEnemies.Count - 1; EnemyIdx >= 0; EnemyIdx--)
            {
                EnemyAI HitEnemy = HitEnemies[EnemyIdx];
                if (HitEnemy && (HitEnemy.Health > 0))
                {
                    // Only an enemy without an existing prison gets one, and it is then released
                    // from this sphere and its count.
                    if (HitEnemy.FreezeAmount >= HitEnemy.Health && !HitEnemy.NovaPrison)
                    {
                        SpawnIcePrison(HitEnemy);
                        
                        HitEnemy.NumIceNova--;
                        HitEnemies.RemoveAt(EnemyIdx);
                    }
                }
                else
                {
                    // Dead or destroyed enemies are dropped without changing NumIceNova.
                    HitEnemies.RemoveAt(EnemyIdx);
                }
            }
            
            FreezeDuration -= Time.deltaTime;
            // Once FreezeDuration is at or below zero this block is not entered again, so
            // EndOfLife starts only once.
            if (FreezeDuration <= 0.0f)
            {
                StartCoroutine(EndOfLife ());
            }
        }
    }
    
    void OnTriggerEnter(Collider Other)
    {
        // New enemies are taken only during the freeze window, but exits are handled at any time.
        if (FreezeDuration > 0.0f)
        {
            EnemyAI HitEnemy = Other.GetComponent<EnemyAI>();
            if (HitEnemy && !HitEnemies.Contains(HitEnemy))
            {
                HitEnemy.FreezeRate = FreezeRate;
                HitEnemy.NumIceNova++;
                HitEnemies.Add(HitEnemy);
            }
        }
    }
    
    void OnTriggerExit(Collider Other)
    {
        EnemyAI HitEnemy = Other.GetComponent<EnemyAI>();
        if (HitEnemy && HitEnemies.Contains(HitEnemy))
        {
            HitEnemy.NumIceNova--;
            HitEnemies.Remove(HitEnemy);
        }
    }
    
    private void SpawnIcePrison(EnemyAI Enemy)
    {
        // The prison is parented to the enemy at its origin with a random yaw, so it follows the
        // enemy.
        GameObject PrisonObj = Instantiate(IceNova.PrisonPrefab,
                                           Enemy.transform.position,
                                           Enemy.transform.rotation) as GameObject;
        PrisonObj.transform.parent          = Enemy.transform;
        PrisonObj.transform.localPosition   = Vector3.zero;
        PrisonObj.transform.localRotation   = Quaternion.Euler(0.0f, Random.value * 360.0f, 0.0f);

        IcePrison Prison    = PrisonObj.AddComponent<IcePrison>();
        Prison.Duration     = IceNova.PrisonDuration;
        Prison.Enemy        = Enemy;
        Prison.IceNova      = IceNova;
        Enemy.NovaPrison    = Prison;

        if (FreezeSound)
        {
            AudioController.Play(FreezeSound.name, Enemy.transform);
        }
    }
    
    private IEnumerator EndOfLife()
    {
        // Emission is stopped first, so the particles already emitted can play out.
        ParticleSystem[]    ParticleSystems = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem PS in ParticleSystems)
        {
            if (PS)
            {
                PS.Stop();
                PS.enableEmission = false;
            }
        }
        
        int NumAlive = 0;
        // Polls each frame until no system is alive; the break stops the count at the first live
        // one, since one is enough to keep waiting.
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
        
        // Destroying the object runs OnDestroy, which decrements NumIceNova for the enemies still
        // listed.
        Destroy(gameObject);
    }
}
