/*
 * Holds tunable values as serialized fields on one MonoBehaviour, plus a small set of level
 * lookups over LevelData. Each lookup turns a 1-based level into a list index, clamps it to the
 * last entry, and returns zero or null when there is no usable entry. CostTypeValue pairs a cost
 * type with an amount so that a cost list such as ResurrectCost can be edited as an array.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Marking the class serializable lets Unity store and edit CostTypeValue entries inside arrays
/// such as ResurrectCost.
/// </summary>
[System.Serializable]
public class CostTypeValue
{
    public InventoryItem.CostType CostType;
    public int CostValue = 0;
}

public class GameSettings : MonoBehaviour
{
    //Click and Contextual Menu Settings
    public float TeleportDuration    = 10.0f;
    public float TeleportExpediteMult = 2.0f;
    public int TeleportExpediteCost;
    public InventoryItem.CostType TeleportExpediteCostType;

    public float RepairAmount        = 500.0f;
    public float RepairDuration      = 30.0f;
    public float RepairExpediteMult  = 2.0f;
    public int RepairExpediteCost;
    public InventoryItem.CostType RepairExpediteCostType;

    public InventoryItem BaseCastleItem;
    public GameObject GabuscusRockStunEffect;
    public InventoryItem GabuscusThrowItem;
    public InventoryItem CastleCannonItem;
    public InventoryItem CastleThornItemL1;
    public InventoryItem CastleThornItemL2;

    public GameObject AudioControllerPrefab;
    public float ManaCur      = 120.0f;
    public float ManaPerSec   = 1.0f;

    public float ResurrectHealthPct               = 0.5f;
    /// <summary>
    /// The default is a single entry that costs 1 of the Gems cost type.
    /// </summary>
    public CostTypeValue[] ResurrectCost          = new CostTypeValue[] { new CostTypeValue() { CostType = InventoryItem.CostType.Gems, CostValue = 1 } };
    public int[]           ShippingCost           = { 1 };

    //XP Settings
    [System.Serializable]
    public class XpLevelDatum
    {
        public int RequiredXp;
        public int Health;
        public int Mana;
        public LootTable Rewards;
    }
    
    /// <summary>
    /// Levels run from 1 to this count, because level 1 reads element 0 of LevelData.
    /// </summary>
    public int GetMaxLevel()
    {
        return LevelData.Count;
    }
    
    public float GetLevelHP(int Level)
    {
        // Maps the 1-based level to an index and clamps it to the last entry; with 5 entries,
        // level 8 gives min(4, 7) = 4, level 1 gives 0, and level 0 or an empty list gives -1,
        // which returns 0.
        Level = Mathf.Min(LevelData.Count - 1, Level - 1);
        if (Level < 0)
            return 0.0f;

        return LevelData[Level].Health;
    }
    
    public float GetLevelMP(int Level)
    {
        // Uses the same level-to-index mapping as GetLevelHP, so levels past the table reuse the
        // last row's Mana.
        Level = Mathf.Min(LevelData.Count - 1, Level - 1);
        if (Level < 0)
            return 0.0f;

        return LevelData[Level].Mana;
    }
    
    public float GetLevelXP(int Level)
    {
        // Same mapping again: a level above the table returns the RequiredXp of the last row
        // rather than failing.
        Level = Mathf.Min(LevelData.Count - 1, Level - 1);
        if (Level < 0)
            return 0.0f;

        return LevelData[Level].RequiredXp;
    }

    public LootTable GetLevelLoot(int Level)
    {
        // Same clamped mapping; a level below 1 or an empty table returns null instead of 0, so
        // callers must check for null.
        Level = Mathf.Min(LevelData.Count - 1, Level - 1);
        if (Level < 0)
            return null;

        return LevelData[Level].Rewards;
    }
    
    public List<InventoryItem> DefaultItems = new List<InventoryItem>();
    public InventoryItem DefaultRobe;
    public InventoryItem DefaultWeapon;
    public List<InventoryItem> SpellSlotItems = new List<InventoryItem>();
    public List<InventoryItem> HealthItems = new List<InventoryItem>();
    public List<InventoryItem> ManaItems = new List<InventoryItem>();
    public int StarCoins01 = 1000;
    public int StarCoins02 = 2000;
    public int StarCoins03 = 3000;
    public int StartingSpellSlots = 2;
    public float SpellSlotUnlockDelay = 2.0f;
    public InventoryItem AmuletOfGimmeThat;
    public InventoryItem FortuneCookie;
    public GameObject SetOnFirePrefab;

    public float GabuscusPeekDelay = 15.0f;
    public float GabuscusThrowDelay = 15.0f;
    public float GabuscusRockStunDuration = 3.0f;
    public float GabuscusRockDamage = 25.0f;

    public float CastleCannonDelay = 8.0f;
    public float CastleCannonDamageRadius = 10.0f;
    public float CastleCannonDamageMin = 10.0f;
    public float CastleCannonDamageMax = 25.0f;
    public int CastleThornDamageL1 = 2;
    public int CastleThornDamageL2 = 4;

    public float AutoPickupDelay = 5.0f;
    public float CollectRadius = 15.0f;
    public string LevelWinSoundName;
    public string LevelLoseSoundName;
    public float LevelUpHUDNotificationDelay = 5.0f;
    /// <summary>
    /// Element 0 describes level 1; the Get*Level* methods above read this list through the clamped
    /// index.
    /// </summary>
    public List<XpLevelDatum> LevelData = new List<XpLevelDatum>();

    public float RuneDropKillPctMin = 0.2f;
    public float RuneDropKillPctMax = 0.3f;
    public Spell SnowRuneSpell;
    public Spell DarkRuneSpell;
    public InventoryItem SnowRune;
    public InventoryItem DarkRune;
    public InventoryItem CompleteRune;

    /// <summary>
    /// This is a float even though coin counts elsewhere are ints, so any division with it is done
    /// in floating point.
    /// </summary>
    public float CoinsPerGem = 3000;
    public bool ShowCriticalHitText = true;
    public List<string> PromoMessageList = new List<string>();
    public float OwnedChance = 0.2f;
}
