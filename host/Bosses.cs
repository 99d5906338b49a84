// The Dark Wizard's level (DarkForest level 10): three places his castle moves between, each with the group of enemies
// it sends down the path (the first an immortal golem) and the wizard in his castle.
using UnityEngine;

static partial class Scenes
{
	static void DarkWizardLevel(Spline Path, GameObject Zombie)
	{
		GameObject Tower = Root("DarkTower");
		ImmortalGolem Golem = Load<ImmortalGolem>("Enemies/ImmortalGolem");
		Golem.DecoderItemPrefab = Load<GameObject>("GameSettings").transform.Find("Items/Wand of Mortality").GetComponent<InventoryItem>();
		Vector3[] Places = { new Vector3(-12, 0, 58), new Vector3(0, 0, 66), new Vector3(12, 0, 58) };
		for (int Idx = 0; Idx < Places.Length; Idx++)
		{
			DarkCastleLoc Loc = Ui<DarkCastleLoc>(Tower, "CastleLoc0" + (Idx + 1));
			Loc.transform.position = Places[Idx];
			Loc.SpawnGroups.Add(Wave(Loc.gameObject, "Spawns", Path, Idx == 0 ? Golem.gameObject : Zombie, Idx + 1, false));
		}
		GameObject Wizard = Object.Instantiate(Load<GameObject>("Enemies/DarkWizard")) as GameObject;
		Wizard.name = "DarkWizard";
		Wizard.transform.parent = Child(Tower, "DarkCastle").transform;
	}
}
