/*
 * On start, pushes every non-player, non-enemy rigidbody within radius away from this position,
 * with an upward modifier of 3 lifting them.
 */
using UnityEngine;

public class ExplosiveForce : MonoBehaviour {

    public float radius = 5.0f;
    public float power = 10.0f;

    void Start()
    {
        Vector3 explosionPos = transform.position;
        Collider[] colliders = Physics.OverlapSphere(explosionPos, radius);
        foreach (Collider hit in colliders)
        {
            if (hit && hit.rigidbody && !hit.GetComponent<Player>() && !hit.GetComponent<EnemyAI>())
                hit.rigidbody.AddExplosionForce(power, explosionPos, radius, 3.0f);
        }
    }

}
