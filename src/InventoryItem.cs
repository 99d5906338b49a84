/*
 * Describes one item the player can buy, equip or use, and tracks its count, cooldown and timed
 * effect. ItemGuid keeps a serialized string id and parses it lazily. LoadSaveData restores the
 * count and remaining cooldown from GameSave, OnItemUsed starts both timers, and Update counts
 * them down. Purchase splits the cost between coins and gems and debits GameSave. IsLocked,
 * CheckIfSpecialLocked and GetFullItemDesc combine the level requirement, any InventoryUnlockable
 * and the special lock into one answer and a readable reason.
 */
using UnityEngine;
using System;
using System.Text;

public class InventoryItem : MonoBehaviour
{
    [Serializable]
    public class ItemGuid
    {
        [SerializeField]
        private string GuidStr;
        private System.Guid _Guid;

        public string Str { get { return GuidStr; } }

        /// <summary>
        /// Returns a valid GUID
        /// </summary>
        public System.Guid Guid
        {
            get
            {
                // Parses lazily on first read; with an empty string it stays Guid.Empty and is
                // re-checked on every read, and a malformed string makes the Guid constructor
                // throw.
                if(_Guid == System.Guid.Empty && !String.IsNullOrEmpty(GuidStr))
                {
                    _Guid = new System.Guid(GuidStr);
                }
             
                return _Guid;
            }
        }
        
        /// <summary>
        /// Regenerate an updated GUID. Will no longer match serialized data.
        /// </summary>
        public void Generate()
        {
            // Both the cached value and the serialized string are replaced, so UID changes too.
            _Guid = System.Guid.NewGuid();
            GuidStr = _Guid.ToString();
        }
    }

    

    public enum EquipmentType
    {
        None,
        Chest,
        MainHand,
        Belt,
        Tabard,
        Outfit,
    }

    public enum ItemType
    {
        None,           // Drop only... potions
        Consumable,     // Purchased on market and used in level...scrolls
        Unlockable,     // Purchased on market and unlocked for purchase/level...level unlock
        Equipment,      // Unelocked for purchase/level and equipped in prelevel
        Castle,         // Globally bought from castle market
        StarDrop,
        Journal,
    }

    public enum CostType
    {
        Coins,
        Gems,
        ProphetGems
    }

    public enum SpecialLockType
    {
        None,
        DarkWizardDefeated,
        OneStarInAllLevels,
        TwoStarsInAllLevels,
        ThreeStarsInAllLevels,
        GameCompleted,
        CollectedAllRunes,
    }

    public ItemGuid ItemID = new ItemGuid();
    /// <summary>
    /// UID is the raw serialized string, not the parsed Guid, so string comparisons depend on its
    /// exact formatting.
    /// </summary>
    public string UID { get { return ItemID.Str; } }

    public float SortID;
    public ItemType Type;
    public EquipmentType EquipmentSlot;
    public bool AutoEquip = false;
    public int ItemCount = 0;
    public int ItemCountLimit = 0;
    public string ItemIcon;
    public float ItemIconRot = 0f;
    public string BuffIcon;
    public int ItemCost;
    public CostType ItemCostType;
    public int ItemSellQuantity = 1;
    public int ItemValue;
    public int LevelRequired = 1;

    public string ItemName;
    [Multiline]
    public string ItemDesc;

    public SpecialLockType SpecialLock;

    //for detirmining actions
    public bool CanEquip = false;
    public bool CanUse = false;
    public bool CanUnlock = false;
    public bool CanUpgrade = false;
    public bool CanBuyInGame = false;
    public bool Hidden = false;

    //prefabs
    public GameObject DropPrefab;
    public GameObject ScreenPrefab;
    public GameObject BodyPrefab;
    public GameObject CastlePrefab;
    public GameObject MarketEffectPrefab;
    public InventoryItem UpgradePrefab;
    public InventoryItem UnlockItemOnEquip;

    //show floating pickup text
    public bool ShowPickupText = true;

    //sound that plays effect
    public string UseSoundName;
    public string EquipSoundName;

    //This is used for temporary equipment effects
    //If set to 0 item has a permanent effect until
    public float EffectDuration; 
    public bool ShowEffectTimer;

    /// <summary>
    /// Seconds of effect left, where zero means inactive; it counts down scaled by EffectTimerMult.
    /// </summary>
    public float EffectTimer { get; private set;} 
    public float EffectTimerMult { get; set; } // multiplier on elapsed time 1.0f is normal rate, anything less is slower effect

    /// <summary>
    /// Seconds of cooldown left; it counts down in Update and is restored from the save in
    /// LoadSaveData.
    /// </summary>
    float Cooldown; 
    public float CooldownDuration; //(in seconds)
    public bool CooldownPersistent = false;
    public bool CooldownDuringTutorials = false;

    /// <summary>
    /// The default DateTime has zero ticks, which LoadSaveData treats as never used.
    /// </summary>
    DateTime CooldownUsedTime = new DateTime( );
    float CooldownUsedRealTime;					// For use in tutorial scenarios.

    public LootTable SubLoot;

    public bool EffectActive { get { return EffectTimer != 0; } }
    /// <summary>
    /// Fraction of cooldown remaining, from 1 just after use down to 0, and 0 when the item has no
    /// cooldown.
    /// </summary>
    public float CooldownPct { get { return CooldownDuration != 0f ? Cooldown / CooldownDuration : 0f; } }
    public bool CooldownActive { get { return Cooldown != 0; } }

    void Awake()
    {
        Cooldown = 0f;
        EffectTimerMult = 1.0f;
    }

    public void LoadSaveData()
    {
        ItemCount = GameSave.Instance.GetItemCount(this);
        GameSave.Instance.GetItemUsedTime(this, out CooldownUsedTime);

        // Set remaining Cooldown
        if (CooldownUsedTime.Ticks != 0)
        {
           // Uses wall-clock time so the cooldown keeps running while the game is closed; a 60
           // second cooldown used 45 seconds ago leaves 15, and anything older clamps to 0. A
           // stored time with zero ticks skips this and leaves Cooldown unchanged.
           Cooldown = Mathf.Max( 0f, CooldownDuration - (float) (System.DateTime.Now - CooldownUsedTime).TotalSeconds );
        }
    }

    public string GetCostTypeSpriteName()
    {
        switch (ItemCostType)
        {
            case CostType.Coins:
                return "coin_icon";
            case CostType.Gems:
                return "gem_icon";
            default:
                break;
        }
        // ProphetGems and any other type give an empty sprite name.
        return String.Empty;
    }

    public bool Purchase(bool UseGems = false)
    {
        bool ReturnValue = false;

        // item cost
        int CostInCoins = (Game.Instance.NoMarketCost == true ? 0 : ItemCost);
        // CostInGems starts equal to the coin cost, which is the gem price when ItemCostType is
        // Gems.
        int CostInGems = CostInCoins;

        // recalculate values if 
        if (this.ItemCostType == CostType.Coins)
        {
            // Coin items bought with UseGems and too few coins spend every coin held and cover the
            // rest in gems; cost 250 with 100 coins and CoinsPerGem 20 gives ceil(150/20) = 8
            // gems.
            if (UseGems && GameSave.Instance.GetCoins() < this.ItemCost)
            {
                // how many coins do we have available
                CostInCoins = GameSave.Instance.GetCoins();

                //how much is left after taking all coins
                float RemainingCoinCost = ItemCost - CostInCoins;

                //make sure the cost is always a round number
                CostInGems = (int)Mathf.Ceil(RemainingCoinCost / Game.Instance.Settings.CoinsPerGem);
            }
            else
            {
                CostInGems = 0;
            }
        }
        else if (ItemCostType == CostType.Gems)
        {
            CostInCoins = 0;
        }

        // can we afford
        ReturnValue = GameSave.Instance.GetCoins() >= CostInCoins && GameSave.Instance.GetGems() >= CostInGems;
        if (ReturnValue)
        {
            //decrement debit
            GameSave.Instance.AddCoins(-CostInCoins);
            GameSave.Instance.AddGems(-CostInGems);
            Game.Instance.NotifyCoinPickup(0);
            Game.Instance.NotifyGemPickup(0);

           // for now check UID, later on we might make a boolean
            if (UID == "9d6e26a3-05db-4de6-b013-8016e55d6ed8")   // Gems
            {
                // Two fixed UIDs make the purchase credit currency: one adds ItemSellQuantity
                // gems, the other adds ItemValue times ItemSellQuantity coins.
                GameSave.Instance.AddGems(ItemSellQuantity);
                Game.Instance.NotifyGemPickup(0);
            }
            else if (UID == "5abdec4a-ca9d-4180-8fbd-2adf0dd8c1bc")  // Coins
            {
                GameSave.Instance.AddCoins(ItemValue * ItemSellQuantity);
                Game.Instance.NotifyCoinPickup(0);
            }
        }

        return ReturnValue;
    }

    public bool CanUseItem()
    {
        // Usable only when owned, consumable and off cooldown, and either unpaused or with the
        // tutorial panel showing.
        return ItemCount > 0 && Type == ItemType.Consumable && !CooldownActive && 
            (!Game.Instance.Paused || Game.Instance.TutorialPanel.gameObject.activeSelf);
    }

    public void OnItemUsed()
    {
        // The wall-clock time is saved so LoadSaveData can restore the cooldown later, and the
        // real-time stamp drives tutorial countdowns in Update.
        CooldownUsedTime = System.DateTime.Now;
        CooldownUsedRealTime = Time.realtimeSinceStartup;
        GameSave.Instance.SetItemUsedTime(this, CooldownUsedTime);

        // Zero durations leave the timers untouched, so no cooldown or effect starts.
        if (CooldownDuration != 0)
        {
            Cooldown = CooldownDuration;
        }
        if (EffectDuration != 0)
        {
            EffectTimer = EffectDuration;
        }

        //can't call Analytics.LogEventBuyItem nor LogEventUseItem here because the item
        //is not properly removed
    }

    public InventoryItem GetNextItemUpgrade()
    {
        //if no upgrade in chain return reference to self
        InventoryUpgradable upgrade = GetComponent<InventoryUpgradable>();
        return upgrade ? upgrade.GetNextItemUpgrade() : this;
    }

    public InventoryItem GetUpgradedItem()
    {
        //if no upgrade in chain return reference to self
        InventoryUpgradable upgrade = GetComponent<InventoryUpgradable>();
        return upgrade ? upgrade.GetUpgradedItem() : this;
    }

    void Update()
    {
        if(Cooldown > 0f)
        {
	        Cooldown = Mathf.Max(0f, Cooldown - Time.deltaTime);
	        if( CooldownDuringTutorials && Game.Instance && Game.Instance.CurrentTutorial != null )
	        {
			    // During a tutorial with CooldownDuringTutorials set, the countdown is recomputed
			    // from realtimeSinceStartup, so it follows real time rather than scaled frame
			    // time.
			    Cooldown = Mathf.Max(0f, CooldownDuration - (Time.realtimeSinceStartup - CooldownUsedRealTime));
	        }
		}

        if(EffectTimer > 0f)
        {
            EffectTimer = Mathf.Max(0f, EffectTimer - Time.deltaTime * EffectTimerMult);
            if(EffectTimer <= 0f)
            {
                // The multiplier resets to normal once the effect ends, so a changed rate does not
                // carry into the next use.
                EffectTimerMult = 1.0f;
            }
        }
    }

    /// <summary>
    /// Returns true while the special requirement is unmet; with no special lock it returns false.
    /// </summary>
    public bool CheckIfSpecialLocked()
    {
        if (SpecialLock == SpecialLockType.DarkWizardDefeated)
        {
            // Locked until that level has at least 3 stars.
            return GameSave.Instance.GetNumStars("DarkForest",9) < 3;   // Witch's Tower stle customize as DarkWizzard is in Witch's Tower.
        }
        else if (SpecialLock == SpecialLockType.OneStarInAllLevels)
        {
            return (GameSave.Instance.HasXStarsInEachLevel("SnowForest", 1) && GameSave.Instance.HasXStarsInEachLevel("DarkForest", 1)) == false;
        }
        else if (SpecialLock == SpecialLockType.TwoStarsInAllLevels)
        {
            return (GameSave.Instance.HasXStarsInEachLevel("SnowForest", 2) && GameSave.Instance.HasXStarsInEachLevel("DarkForest", 2)) == false;
        }
        else if (SpecialLock == SpecialLockType.ThreeStarsInAllLevels)
        {
            return (GameSave.Instance.HasXStarsInEachLevel("SnowForest", 3) && GameSave.Instance.HasXStarsInEachLevel("DarkForest", 3)) == false;
        }
        else if (SpecialLock == SpecialLockType.GameCompleted)
        {
            return (GameSave.Instance.HasXStarsInEachLevel("SnowForest", 1) && GameSave.Instance.HasXStarsInEachLevel("DarkForest", 1)) == false;
        }
        else if (SpecialLock == SpecialLockType.CollectedAllRunes)
        {
            // Unlocks only when the rune count equals 14 exactly.
            return (GameSave.Instance.GetNumRunes() == 14) == false;
        }
        return false;
    }

    public string GetSpecialLockDesc()
    {
        switch (SpecialLock)
        {
            case SpecialLockType.DarkWizardDefeated:
                return "Dark Wizard has been defeated";
            case SpecialLockType.OneStarInAllLevels:
                return "Have at least 1 star in each level";
            case SpecialLockType.TwoStarsInAllLevels:
                return "Have at least 2 stars in each level";
            case SpecialLockType.ThreeStarsInAllLevels:
                return "Have at least 3 stars in each level";
            case SpecialLockType.GameCompleted:
                return "Have completed the game";
            case SpecialLockType.CollectedAllRunes:
                return "Have collected all runes";
        }
        return String.Empty;
    }

    public bool IsLocked()
    {
        InventoryUnlockable unlockable = GetComponent<InventoryUnlockable>();
        // Items without an InventoryUnlockable are never locked by it.
        bool LockedPerUnlockable = unlockable && !unlockable.CanUnlockItem();

        // Any one of the three conditions is enough to lock the item.
        bool IsLocked = GameSave.Instance.GetLevel() < LevelRequired || LockedPerUnlockable || CheckIfSpecialLocked();

        return IsLocked;
    }

    public string GetFullItemDesc()
    {
        StringBuilder SB = new StringBuilder(ItemDesc);
        // Lists only unmet requirements, using the same three checks as IsLocked.
        if (IsLocked())
        {
            SB.Append("\n\nUnlock Requirements:");
            if (GameSave.Instance.GetLevel() < LevelRequired)
            {
                SB.AppendFormat("\nLevel {0}", LevelRequired);
            }
            // Do any unlockable checks
            InventoryUnlockable unlockable = GetComponent<InventoryUnlockable>();
            if (unlockable && !unlockable.CanUnlockItem())
            {
                // Lists every datum that has a prefab, including items already owned.
                foreach (InventoryUnlockable.Datum Datum in unlockable.Datums)
                {
                    if (Datum.Prefab)
                    {
                        SB.AppendFormat("\nHave Item: {0}", Datum.Prefab.ItemName);
                    }
                }
            }

            if (CheckIfSpecialLocked())
            {
                SB.AppendFormat("\n{0}", GetSpecialLockDesc());
            }
        }
        return SB.ToString();
    }
}
