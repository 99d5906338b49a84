/*
 * Marker component; FallingRockManager uses these transforms as spawn positions.
 */
using UnityEngine;

public class FallingRockSpawn : MonoBehaviour {
}
