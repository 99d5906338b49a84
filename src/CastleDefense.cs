/*
 * Holds one inspector-set damage multiplier, which defaults to one.
 */
using UnityEngine;

public class CastleDefense : MonoBehaviour
{
	public float DamageMultiplier = 1.0f;
}
