using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LootGroup
{
	// Types
	
	public enum LootMethod
	{
		ChanceAll,		// Roll for all loot in this group, each with independent chance
		ChanceSingle,	// Each loot in this group shares a distribution of chance
		DropAll,		// Drop all loot in this group, no exceptions
	};
	
	public LootMethod DropMethod = LootMethod.ChanceAll;
	
	public string GroupName = "LootGroup";
	
	// Actual loot data in this group
	public List<LootDatum> Drops = new List<LootDatum>();
	
	
	/// <summary>
	/// The copy gets a new Drops list of cloned datums, so adding or removing entries in one never
	/// changes the other.
	/// </summary>
	public LootGroup Clone()
	{
		LootGroup Ret = new LootGroup();
		Ret.GroupName = this.GroupName;
		Ret.DropMethod = this.DropMethod;
		Ret.Drops.Capacity = this.Drops.Count;
		foreach (LootDatum Datum in this.Drops)
		{
			Ret.Drops.Add(Datum.Clone());
		}
		return Ret;
	}
}
