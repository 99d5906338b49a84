using UnityEngine;
using System;
using System.Collections.Generic;

public class LootTable : MonoBehaviour
{
	// if it's not obvious this is a loot table for the player killed
	// the loot is used to activate actions which are hard coded
	// so most loot is just here to check when it was picked up
	
	[HideInInspector]
	public List<LootGroup> Groups = new List<LootGroup>();
	
	
	/// <summary>
	/// Every group is rolled on its own. When DropList is given, each spawned pickup is appended to
	/// it.
	/// </summary>
	public void DropLootAt(Transform Trans, List<Pickup> DropList = null)
	{
		foreach (LootGroup Group in this.Groups)
		{
			DropLootGroupAt(Trans, Group, DropList);
		}
	}
	
	
	/// <summary>
	/// Returns true when a pickup spawned or an item was unlocked. Returns false for a missing
	/// transform or prefab, an owned spell or rune, or a reached item limit.
	/// </summary>
	public static bool DropDatumAt(Transform Trans, LootDatum Datum, List<Pickup> DropList = null)
	{
		GameObject DropFab = Datum.Prefab;
		
		if (Trans && DropFab)
		{
			Spell DropSpell = null;
			Rune DropRune = null;
			InventoryItem DropItem = null;
			
			// Pickups automatically resolve their spell, rune and item prefabs
			Pickup DropPickup = null;
			// Pickup is tested first, so its prefab spawns as it is. The other branches replace
			// DropFab with the component's drop prefab.
			if (DropPickup = DropFab.GetComponent<Pickup>())
			{
				DropSpell = DropPickup.SpellPrefab;
				DropRune = DropPickup.RunePrefab;
				DropItem = DropPickup.ItemPrefab;
			}
			// Spells and runes must use their drop prefabs
			else if (DropSpell = DropFab.GetComponent<Spell>())
			{
				DropFab = DropSpell.DropPrefab;
			}
			else if (DropRune = DropFab.GetComponent<Rune>())
			{
				DropFab = DropRune.DropPrefab;
			}
			// Handle items directly (e.g. health)
			else if (DropItem = DropFab.GetComponent<InventoryItem>())
			{
				DropFab = DropItem.DropPrefab;

				// Handle sub-loot
				if (DropItem.SubLoot)
				{
					// A limit of 0 means unlimited.
					if (DropItem.ItemCountLimit == 0 || GameSave.Instance.GetItemCount(DropItem) < DropItem.ItemCountLimit)
					{
						DropItem.SubLoot.DropLootAt(Trans, DropList);
					}
				}
				
				// If this item can be unlocked/purchased, do that.
				if (DropItem.CanUnlock)
				{
					Game.Instance.UnlockItem(DropItem);
					// An unlockable item is unlocked instead of spawned, yet it still counts as a
					// drop. Its sub-loot has already dropped above.
					return true;
				}
			}
			
			// At this point valid loot actions must have a valid drop prefab
			if (DropFab)
			{
				// Spells and Runes don't drop if you already have them
				if (DropSpell && GameSave.Instance.IsSpellUnlocked(DropSpell.SpellID - 1))
				{
					// SpellID is one-based here, so SpellID 3 checks unlock slot 2. Rune unlocks
					// below are also kept per map.
					return false;
				}
				
				if (DropRune && GameSave.Instance.IsRuneUnlocked(Game.Instance.MapName, DropRune.RuneID - 1))
				{
					return false;
				}
				
				// Some loot types (items) can have an upper limit on how many you can have
				if (DropItem && DropItem.ItemCountLimit > 0 && GameSave.Instance.GetItemCount(DropItem) >= DropItem.ItemCountLimit)
				{
					return false;
				}
				
				// HACK: can't access the loot table anywhere else without screwing with the enemy classes
				// NOTE: These numbers are subjective to the enemy's offsets
				Vector3 TransformOffset = new Vector3(0.0f, 0.5f, 0.0f);
				// The 5-unit X shift applies only to this exact prefab name dropped from the
				// level-up transform.
				if (DropFab.name == "TreasurechestLarge_Drop" && Trans == Game.Instance.LevelUpLootTrans)
				{
					TransformOffset = new Vector3(5.0f, 0.5f, 0.0f);
				}
				
				GameObject DropObj = GameObjectInstance.SpawnInstance(DropFab, Trans.position + TransformOffset, Quaternion.identity);
				if (DropObj)
				{
					// Manually add pickups at some random start speed
					Rigidbody Body = DropObj.GetComponent<Rigidbody>();
					if (Body)
					{
						// Launches up to 15 degrees off vertical at speed 7.
						Body.velocity = RandomCone(Vector3.up, 15.0f) * 7.0f;
					}
					
					// Manually setup pickup
					Pickup DropObjPickup = DropObj.GetComponent<Pickup>();
					if (!DropObjPickup)
					{
						DropObjPickup = DropObj.AddComponent<Pickup>();
					}
					// Keeps the prefab's own setting when this drop resolved none.
					DropObjPickup.SpellPrefab = DropSpell ? DropSpell : DropObjPickup.SpellPrefab;
					DropObjPickup.RunePrefab = DropRune ? DropRune : DropObjPickup.RunePrefab;
					DropObjPickup.ItemPrefab = DropItem ? DropItem : DropObjPickup.ItemPrefab;
					DropObjPickup.PickupValue = Datum.DropCnt;
					
					// Add this to the drop list
					if (DropList != null)
					{
						DropList.Add(DropObjPickup);
					}
					
					// Notify the game for UI tracking
					Game.Instance.NotifyDropPickup(DropObjPickup);
					
					return true;
				}
			}
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Tilts by up to AngleDeg, then spins about world Y, so the spread is a cone only for an
	/// upward ConeNormal. The result is unit length whatever the input length.
	/// </summary>
	public static Vector3 RandomCone(Vector3 ConeNormal, float AngleDeg)
	{
		// Cheap approximation: apply angle a rotation around a unit circle XZ
		Vector3 DirMod = Quaternion.Euler(UnityEngine.Random.value * AngleDeg, UnityEngine.Random.value * 360.0f, 0.0f) * ConeNormal;
		DirMod.Normalize();
		return DirMod;
	}
	
	
	// Private Methods
	
	void DropLootGroupAt(Transform Trans, LootGroup Group, List<Pickup> DropList)
	{
		if (Trans != null && Group != null)
		{
			if (Group.DropMethod == LootGroup.LootMethod.ChanceSingle)
			{
				// Pre-calc value normal on the number line
				float ValueNorm = UnityEngine.Random.value;

				// Consctruct a number line of the chances and then increment the range by the step (drop pct)
				// Once we have a range that overlaps our value, stop and drop this datum.
				float Low = 0.0f;
				float High = 0.0f;
				for (int i = 0; i < Group.Drops.Count; i++)
				{
					Low = High;
					High += Group.Drops[i].DropPct;
					// Running totals split 0 to 1 into ranges. Pcts 0.2 and 0.5 give [0, 0.2) and
					// [0.2, 0.7), so a roll of 0.7 or more drops nothing. Entries past a total of
					// 1 are never reached.
					if (ValueNorm >= Low && ValueNorm < High)
					{
						LootTable.DropDatumAt(Trans, Group.Drops[i], DropList);
						// Only the entry that was hit is tried. If it declines to drop, the group
						// drops nothing.
						break;
					}
				}
			}
			else
			{
				// For all and drop, for each drop datum evaluate it individually.
				bool AlwaysDrop = Group.DropMethod == LootGroup.LootMethod.DropAll;
				for (int i = 0; i < Group.Drops.Count; i++)
				{
					if (AlwaysDrop || UnityEngine.Random.value <= Group.Drops[i].DropPct)
					{
						LootTable.DropDatumAt(Trans, Group.Drops[i], DropList);
					}
				}
			}
		}
	}
	
	
	public void AppendLoot(LootTable LootToAdd)
	{
		if (LootToAdd)
		{
			foreach (LootGroup Group in LootToAdd.Groups)
			{
				// Groups are copied with their own Drops lists, so later edits here leave the
				// source table alone.
				this.Groups.Add(Group.Clone());
			}
		}
	}
}
