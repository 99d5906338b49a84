// A level's enemy kinds: the HUD's off-screen markers that track spell casters, each map's kinds (Resources/Enemies)
// added in turn to the levels' second waves (one kind in a formation), a region on the path where an enemy of the
// second wave calls a third, timed reinforcements on one level, a breakable artefact that drops loot, and the spell
// that a level's second wave drops.
using System.Collections.Generic;
using UnityEngine;

static partial class Scenes
{
	// The kind each level of a map adds to its second wave, from its first level on; null adds none.
	static readonly Dictionary<string, string[]> MapKinds = new Dictionary<string, string[]>()
	{
		{ "SnowForest", new[] { null, "ZombieHulk", "ZombieKaze", "ZombieSkeleton", "NecroIceStorm", "NecroChainLightning", "NecroNightShield" } },
		{ "DarkForest", new[] { "ZombieGhoul", "NecroFireWall", "NecroTornado", "BeastDark", "RockGolem", "BeastSnow" } },
	};

	// The spell that the first zombie of a level's second wave drops until it is learnt (Ice Storm drops in level 2's
	// lesson); the runes' spells, Ice Nova and Fire Wall, drop too, for a player who misses a rune.
	static readonly Dictionary<string, string[]> MapSpells = new Dictionary<string, string[]>()
	{
		{ "SnowForest", new[] { null, null, "Shield Breaker", null, "Tornado", "Chain Lightning", "Night Shield" } },
		{ "DarkForest", new[] { null, "Fire Explosion", null, "Ice Nova", null, null, null, null, "Fire Wall" } },
	};

	static void EnemyKinds(HudUI Hud, string MapName, int LevelIdx, Spline Path, SpawnGroup Wave2)
	{
		string[] Spells = MapSpells[MapName];
		if (LevelIdx < Spells.Length && Spells[LevelIdx] != null)
		{
			GameObject Drop = PathRegion(Wave2.transform.parent.gameObject, "SpellDrop", new Vector3(0, 0, 56));
			ReplaceLoot(Drop, Wave2.gameObject, Load<GameObject>("GameSettings").transform.Find("Spells/" + Spells[LevelIdx]).gameObject);
			Drop.GetComponent<ReplaceLootTrigger>().TriggerOnPrefabType = Load<GameObject>("Enemies/Zombie");
		}
		OffscreenEnemyManagerUI Markers = Ui<OffscreenEnemyManagerUI>(Hud.gameObject, "OffscreenEnemies");
		Markers.OffscreenArrowGroup = Ui<OffscreenEnemyUI>(Markers.gameObject, "OffscreenArrowGroup", false).gameObject;

		if (MapName == "SnowForest" && LevelIdx == 2)
		{
			Artefact(new Vector3(8, 0, 30));
		}

		if (MapName == "DarkForest" && LevelIdx == 6)
		{
			// Reinforcements on a timetable, beside the waves: two ghouls from the tenth second on.
			SpawnManager Reinforcements = Root("SpawnManager").AddComponent<SpawnManager>();
			Reinforcements.SpawnData = new[] { new SpawnManager.SpawnDatum() { Description = "Ghouls", Prefab = Load<GameObject>("Enemies/ZombieGhoul"), Path = Path, StartTime = 10, Delay = 4, Count = 2 } };
		}

		string[] Kinds = MapKinds[MapName];
		string Kind = LevelIdx < Kinds.Length ? Kinds[LevelIdx] : null;
		if (Kind == null)
		{
			return;
		}
		SpawnNode Node = Child(Wave2.gameObject, Kind).AddComponent<SpawnNode>();
		Node.Count = Kind.StartsWith("Beast") || Kind == "RockGolem" ? 1 : 2;
		Node.StartupDelay = 2;
		Node.RespawnDelay = 4;
		Node.Prefabs.Add(Load<GameObject>("Enemies/" + Kind));
		if (Kind == "ZombieKaze")
		{
			// Three abreast and one behind: each slot's z is its distance ahead, its x the side offset.
			Node.Count = 4;
			Node.Formation = Child(Node.gameObject, "Formation").AddComponent<SpawnFormation>();
			foreach (Vector3 Slot in new[] { new Vector3(-2, 0, 4), new Vector3(0, 0, 4), new Vector3(2, 0, 4), new Vector3(0, 0, 0) })
			{
				Child(Node.Formation.gameObject, "Slot").transform.localPosition = Slot;
			}
		}
		if (Kind == "ZombieGhoul")
		{
			// The first of the second wave to walk into the region sends a third wave.
			GameObject Region = PathRegion(Wave2.transform.parent.gameObject, "CallWave03", new Vector3(0, 0, 30));
			PrefabTrigger Trigger = Region.AddComponent<PrefabTrigger>();
			Trigger.TriggerOnSpawnGroup = Wave2.gameObject;
			Trigger.Target = Wave(Wave2.transform.parent.gameObject, "Wave03", Path, Load<GameObject>("Enemies/Zombie"), 3, false).gameObject;
		}
	}

	// A statue beside the path: a tap selects it, a spell breaks it into its damaged model, and it drops coins and a gem.
	static void Artefact(Vector3 Pos)
	{
		GameObject Statue = Root("Statue");
		Statue.transform.position = Pos;
		Statue.AddComponent<BoxCollider>().size = new Vector3(2, 3, 2);
		Destructable Breakable = Statue.AddComponent<Destructable>();
		Breakable.NormalModel = Child(Statue, "Normal");
		Breakable.DamageModel = Child(Statue, "Damaged");
		Breakable.DisableOnDamage = Breakable.NormalModel;
		Breakable.EnableOnDamage = Child(Statue, "Rubble", false);
		Breakable.Drops = Statue.AddComponent<LootTable>();
		LootGroup Loot = new LootGroup();
		Loot.Drops.Add(new LootDatum() { Prefab = Load<GameObject>("Pickups/Coin"), DropPct = 1f, DropCnt = 25 });
		Loot.Drops.Add(new LootDatum() { Prefab = Load<GameObject>("Pickups/Gem"), DropPct = 1f, DropCnt = 1 });
		Breakable.Drops.Groups.Add(Loot);
	}
}
