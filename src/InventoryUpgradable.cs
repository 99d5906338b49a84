using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Each Datum is one upgrade tier of the InventoryItem on this object, walked in list order from
/// the first tier up.
/// </summary>
[RequireComponent(typeof(InventoryItem))]
public class InventoryUpgradable : MonoBehaviour
{
    [Serializable]
    public class Datum
    {
        public int Level;
        public InventoryItem Prefab;
        public Datum Clone()
        {
            return new Datum()
            {
                Level = Level,
                Prefab = Prefab,
            };
        }
    }
    [HideInInspector]
	public List<Datum> Datums = new List<Datum>();

    /// <summary>
    /// Returns the item the player should buy next: the base item if none is owned, otherwise the
    /// first tier that has a prefab and is not owned yet.
    /// </summary>
    public InventoryItem GetNextItemUpgrade()
    {
        InventoryItem UpgradedItem = GetComponent<InventoryItem>();
        // With no base item owned, the player is sent to buy the base item before any tier.
        if(GameSave.Instance.GetItemCount(UpgradedItem) == 0)
        {
            //We dont have any of this item yet. Need to buy the weakest before upgrading.
            return UpgradedItem;
        }
        //Return the first upgrade that has a prefab and is not owned yet.
        for (int i = 0; i < Datums.Count; i++)
        {
            if (Datums[i].Prefab && GameSave.Instance.GetItemCount(Datums[i].Prefab) == 0)
            {
                return Game.Instance.GetInventoryItem(Datums[i].Prefab.UID);
            }
        }
        return UpgradedItem;
    }

    /// <summary>
    /// Walks the tiers in order and returns the highest consecutive tier the player owns, skipping
    /// tiers without a prefab.
    /// </summary>
    public InventoryItem GetUpgradedItem()
    {
        InventoryItem ReturnItem = GetComponent<InventoryItem>();
        for(int i = 0; i < Datums.Count; i++)
        {
            if (!Datums[i].Prefab) continue;
            // Owning a higher tier without this one never counts, because the walk stops at the
            // first gap.
            if(GameSave.Instance.GetItemCount(Datums[i].Prefab)== 0)
            {
                //Dont have this item so no need to check higher level upgrades. Return this item since we have previously upgraded to it.
                break;
            }
            ReturnItem = Game.Instance.GetInventoryItem(Datums[i].Prefab.UID);
            if(!ReturnItem)
            {
                //Got null upgrade... revert to root item.
                //Can happen when the game is purchased as a package of many DLCs that are not all downloaded.
                //This force the player to only have the items which actually exist in the game. (in case a DLC becomes unavailable)
                ReturnItem = GetComponent<InventoryItem>();
                // Any tier lookup that returns null drops the result back to the base item, not to
                // the last owned tier.
                break;
            }
        }
        return ReturnItem;
    }

	/// <summary>
	/// True when the equip slot for this item's type holds a different version from the same chain
	/// than currentVersion.
	/// </summary>
	public bool PreviousEquippedVersion(InventoryItem currentVersion)
	{
		InventoryItem thisItem = GetComponent<InventoryItem>();
		InventoryItem.EquipmentType slot = thisItem.EquipmentSlot;
		if(Game.Instance.GetEquipSlot(slot) == thisItem.UID && thisItem.UID != currentVersion.UID)
		{
			Debug.Log(string.Format("Found Previous Version : {0} of item {1}", thisItem.ItemName, currentVersion.ItemName));
			return true;
		}
		// Past this point this item is not the one equipped, so asking about the root itself never
		// counts as a previous version.
		if(currentVersion.UID == thisItem.UID) return false;
		foreach(Datum D in Datums)
		{
			// Tiers without a prefab are skipped, as in the other methods.
			if (!D.Prefab) continue;
			if(D.Prefab.UID == currentVersion.UID)
			{
				continue;
			}
			if(Game.Instance.GetEquipSlot(slot) == D.Prefab.UID)
				return true;
		}
		return false;
	}
}
