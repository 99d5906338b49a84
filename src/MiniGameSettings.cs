/*
 * Holds inspector-set tuning values for the mini game, grouped under Gabe, Gryph and Treasures
 * headers. It has no logic of its own, so what each number does is decided by the code that reads
 * it.
 */
using UnityEngine;

public class MiniGameSettings : MonoBehaviour 
{
    public float DangerCountDown = 3.0f;

    [Header("Gabe Settings")]
    public float MeterGabeMax = 100.0f;
    public float MeterGabeStart = 0.0f;
    public float MeterGabeRate = 5.0f;
    public float AttackGabeCostA = 3.0f;
    public float AttackGabeCostB = 1.0f;
    public float HammerStunDelay = 0.58f;
    public float HammerThrowDelay = 0.525f;
    /// <summary>
    /// Sound settings are string IDs rather than clip references, and must match IDs known to
    /// whatever plays them.
    /// </summary>
    public string HammerHitSoundID = "HammerHit";
    public string StunLoopSoundID = "ChainLightningSpread";
    public string StunEndSoundID = "ChainLightningEnd";
    public InventoryItem WandItem;
    public float GabeStunDuration = 3.0f;
    public float GabeStunRadius = 15.0f;
    

    [Header("Gryph Settings")]
    public float MeterGryphMax = 100.0f;
    public float MeterGryphStart = 0.0f;
    public float MeterGryphRate = 5.0f;
    public float AttackGryphCostA = 3.0f;
    public float AttackGryphCostB = 2.0f;
    public float TrebProjDelay = 0.2f;
    public float GryphBreathAngle = 30.0f;
    public float GryphBreathRadius = 7.0f;
    public float GryphBreathDamageDelay = 0.5f;
    public float GryphExplosionDamage = 25.0f;
    public float GryphExplosionRadius = 15.0f;

    [Header("Treasures")]
    public InventoryItem[] TreasureItems;
}
