/*
 * Accepts TakeDamage calls for the spire and does nothing with them.
 */
using UnityEngine;

public class CastleSpire : MonoBehaviour
{
    public void TakeDamage(Game.DamageInfo Info)
    {
    }
}
