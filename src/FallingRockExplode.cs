/*
 * Turns a falling rock into an explosion the first time it collides with anything or enters a
 * Castle trigger. SpawnRockExplosion runs only once, guarded by Exploded. It removes physics,
 * spawns ExplosionPrefab at the rock, passes on Instigator, and for a Castle hit calls HitPlayer
 * on the RockExplosion. DestroyOnImpact then strips the meshes and adds a particle-waiting
 * TimedDestroy, while Update fades the rock's light over two seconds.
 */
using UnityEngine;

public class FallingRockExplode : MonoBehaviour
{
    public GameObject ExplosionPrefab;

    private GameObject ExplosionObj;

    private float Delay = 2.0f;

    private bool PlayerDamaged = false;
    public bool Exploded = false;

    public EnemyAI Instigator;

    public void OnCollisionEnter()
    {
        SpawnRockExplosion();
    }

    public void OnTriggerEnter(Collider Trigger)
    {
        if (Trigger.GetComponent<Castle>() && !PlayerDamaged)
        {
            SpawnRockExplosion(true);
        }
    }
    private void Update()
    {
        if (Exploded && gameObject.light.intensity > 0)
        {
            // Intensity scales from 10 down to 0 as Delay drops from 2; at Delay 1 it is 5.
            gameObject.light.intensity = 10.0f * (Delay / 2.0f);
            Delay = Mathf.Max(0, Delay - Time.deltaTime);
        }

    }

    private void SpawnRockExplosion(bool Player = false)
    {
        if (!Exploded)
        {
            Exploded = true;
            // Removing rigidbody and collider stops further collision and trigger events.
            Destroy(rigidbody);
            Destroy(collider);

            if (Player)
            {
                ExplosionObj = (GameObject)Instantiate(ExplosionPrefab);
                ExplosionObj.transform.position = transform.position;
                RockExplosion Rock = ExplosionObj.GetComponent<RockExplosion>();
                if (Instigator)
                {
                    Rock.Instigator = Instigator;
                }
                Rock.HitPlayer();
                PlayerDamaged = true;

                DestroyOnImpact();
            }
            else
            {
                ExplosionObj = (GameObject)Instantiate(ExplosionPrefab);
                ExplosionObj.transform.position = transform.position;
                RockExplosion Rock = ExplosionObj.GetComponent<RockExplosion>();
                if (Instigator)
                {
                    Rock.Instigator = Instigator;
                }
                DestroyOnImpact();
            }

        }
    }

    private void DestroyOnImpact()
    {
        // The TimedDestroy check stops a repeat call from adding a second one.
        if (!gameObject.GetComponent<TimedDestroy>())
        {

            MeshRenderer[] MeshRenderers = GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer Mesh in MeshRenderers)
            {
                Destroy(Mesh);
            }

            TimedDestroy Destruct = gameObject.AddComponent<TimedDestroy>();
            Destruct.WaitForParticles = true;
            Destruct.Delay = 0;
        }
    }
}
