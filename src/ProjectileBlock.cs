/*
 * Empty component; a Projectile entering a collider that carries it shuts down.
 */
using UnityEngine;

public class ProjectileBlock : MonoBehaviour
{

}
