// A level scene: the castle with the player on it, the camera that takes touches and strokes, the HUD, the spell
// manager, and spawn groups that send enemies (Resources/Enemies) down a path at the castle.
using System.Collections.Generic;
using UnityEngine;
using TouchScript.Layers;
using TouchScript.Gestures;

static partial class Scenes
{
	static void Level(string MapName, int LevelIdx)
	{
		GameObject Ground = Root("Ground");
		Ground.layer = 12;
		BoxCollider Floor = Ground.AddComponent<BoxCollider>();
		Floor.size = new Vector3(200, 0.1f, 200);

		GameObject CastleRoot = Root("CastleRoot");
		Castle CastleComp = Ui<Castle>(CastleRoot, "Castle");
		Player Wizard = Ui<Player>(Root("Player"), "Lorlanix");
		Wizard.Wands = new WeaponReference[0];
		Equipment(Wizard, CastleComp);
		Child(Wizard.gameObject, "wrist_lt_bn");
		Child(Wizard.gameObject, "wrist_rt_bn");

		GameObject UiRoot = UiCamera("UI Root");
		HudUI Hud = HudMenus(UiRoot);
		// The developer cheat panel, opened and closed by a button in the level's pause menu. No Market Cost stays hidden:
		// it would hand out gem packs without the billing service.
		CheatMenuUI Cheats = Ui<CheatMenuUI>(Hud.gameObject, "CheatMenu", false);
		Cheats.NoMarketCostButton = Child(Cheats.gameObject, "NoMarketCostButton", false);
		Button(Hud.MenuPause, "ButtonCheats").AddComponent<ToggleActive>().Target = Cheats.gameObject;
		// Gamepad: the level HUD's focus stack reads the pad (the stick steers the tornado in gamepad mode).
		Hud.gameObject.AddComponent<InControlFocusStack>();
		FastForwardUI FastForward = Ui<FastForwardUI>(UiRoot, "FastForward");
		FastForward.FastForwardButton = Button(FastForward.gameObject, "FastForwardButton");
		// The HUD's teleport: once a star is earned it ends the level early.
		TeleportButton Teleport = Ui<TeleportButton>(Hud.gameObject, "TeleportButton");
		Teleport.TeleportUI = Button(Teleport.gameObject, "TeleportUI");
		// The level's end screen: a button whose message sends GameSave on to the mini game, shown with the map button once the result is saved.
		UIEventListener.Get(Button(Hud.GameOverObj.GetComponent<GameOverUI>().MapButton, "MiniGameButton")).onClick = Obj => GameSave.Instance.SendMessage("PlayMiniGame");
		Hud.BuffPrefab = Load<GameObject>("UI/Buff");
		GameObject[] SlotButtons = { Hud.ButtonSpellSlot01, Hud.ButtonSpellSlot02, Hud.ButtonSpellSlot03, Hud.ButtonSpellSlot04 };
		for (int Slot = 0; Slot < 4; Slot++)
		{
			SpellButton SlotButton = SlotButtons[Slot].AddComponent<SpellButton>();
			SlotButton.SpellSlotID = Slot;
			ToBlank.Add(SlotButton);
		}
		LevelHudParts(Hud, Teleport);
		LevelUpLootSpot();

		GameObject CamRig = Root("CameraRig");
		GameObject CamObj = Child(CamRig, "Main Camera");
		CamObj.tag = "MainCamera";
		CamObj.transform.position = new Vector3(0, 18, -22);
		CamObj.transform.rotation = Quaternion.LookRotation(new Vector3(0, -18, 42));
		CamObj.AddComponent<Camera>();
		CamObj.AddComponent<CameraLayer>();
		CamObj.AddComponent<MetaGesture>();
		CamObj.AddComponent<GestureRecognized>();
		SpellGesture Gesture = CamObj.AddComponent<SpellGesture>();
		Gesture.HudCam = Hud.HudCam;
		Gesture.ShowGestureDebug = true;

		InitGame Init = Ui<InitGame>(Root("InitGame"), "Init");
		Init.DropManaPrefab = Load<GameObject>("Pickups/Mana");
		// Where the save maps a rune piece to the level, that piece (RuneID = the save's index + 1) is the star drop.
		int RuneIdx = GameSave.Instance.GetRuneID(MapName, LevelIdx);
		Init.StarDropPrefab = Load<GameObject>(RuneIdx == -1 ? "Pickups/Star" : "Pickups/Rune");
		Load<Rune>("Pickups/Rune").RuneID = RuneIdx + 1;
		Ui<DamageText>(Root("DamageText"), "DamageText");

		// Kills in a row pay out; the labels that tell of it, and of XP earned.
		KillstreakManager Streaks = Ui<KillstreakManager>(Root("Killstreaks"), "KillstreakManager");
		Streaks.Enabled = true;
		Streaks.Datums.Add(new KillstreakManager.Datum() { Kills = 3, Reward = Killstreak.RewardType.Coins, RewardAmount = 10 });
		Streaks.Datums.Add(new KillstreakManager.Datum() { Kills = 5, Reward = Killstreak.RewardType.XP, RewardAmount = 20 });
		Streaks.ManaPickup = Load<Pickup>("Pickups/Mana");
		Streaks.CoinPickup = Load<Pickup>("Pickups/Coin");
		Streaks.GemPickup = Load<Pickup>("Pickups/Gem");
		Popup<KillstreakUI>(UiRoot, "KillstreakUI");
		Popup<XPUI>(UiRoot, "XPUI");
		KillstreakRewardUI Reward = Popup<KillstreakRewardUI>(UiRoot, "KillstreakRewardUI");
		Reward.KillstreakRewardLabel = Reward.GetComponentsInChildren<UILabel>(true)[0];
		Reward.KillstreakRewardLabel.gameObject.AddComponent<TweenScale>();

		// The level's own loot, added to each enemy of the waves: gems and a potion now and then.
		GameObject Catalogue = Load<GameObject>("GameSettings");
		// The wizard page, dropped once until found.
		Init.ArtifactItemDrop = Catalogue.transform.Find("Items/Wizard Page").GetComponent<InventoryItem>();
		LootTable LevelLoot = Root("LevelLoot").AddComponent<LootTable>();
		LootGroup Group = new LootGroup();
		Group.Drops.Add(new LootDatum() { Prefab = Load<GameObject>("Pickups/Gem"), DropPct = 0.3f });
		Group.Drops.Add(new LootDatum() { Prefab = Catalogue.transform.Find("Items/Health Potion").gameObject, DropPct = 0.2f });
		LevelLoot.Groups.Add(Group);
		DropLootInLevel LootInLevel = LevelLoot.gameObject.AddComponent<DropLootInLevel>();

		GameObject Spawns = Root("SpawnGroups");
		Spline Path = Child(Spawns, "Path").AddComponent<Spline>();
		foreach (Vector3 Point in new[] { new Vector3(0, 0, 60), new Vector3(-6, 0, 35), new Vector3(0, 0, 8) })
		{
			Path.AddSplineNode().transform.position = Point;
		}
		GameObject Zombie = Load<GameObject>("Enemies/Zombie");
		// The Dark Wizard's level sends only the groups of his castle's places.
		bool WizardLevel = MapName == "DarkForest" && LevelIdx == 9;
		SpawnGroup Wave1 = Wave(Spawns, "Wave01", Path, Zombie, 3 + LevelIdx, !WizardLevel);
		SpawnGroup Wave2 = Wave(Spawns, "Wave02", Path, Zombie, 4 + LevelIdx, false);
		SpawnGroup.Trigger Next = new SpawnGroup.Trigger();
		Next.Type = SpawnGroup.TriggerType.OnPercentDead;
		Next.PctDead = 1.0f;
		Next.EnableGroup = Wave2;
		Wave1.TriggerList.Add(Next);
		LootInLevel.DropOnSpawnGroup = new List<SpawnGroup>() { Wave1, Wave2 };
		EnemyKinds(Hud, MapName, LevelIdx, Path, Wave2);
		CastleAndAllies(CastleComp, Hud, UiRoot, Path);
		Hazards(MapName);

		if (WizardLevel)
		{
			DarkWizardLevel(Path, Zombie);
		}
		LevelTutorial(MapName, LevelIdx, Hud, Spawns, Path, Zombie, Wave1, Wave2);
		Ui<InControlUpdateMan>(Root("InControl"), "UpdateMan");
	}

	// A region across the path that enemies walking by enter.
	static GameObject PathRegion(GameObject Parent, string Name, Vector3 Pos)
	{
		GameObject Region = Child(Parent, Name);
		Region.transform.position = Pos;
		BoxCollider Box = Region.AddComponent<BoxCollider>();
		Box.isTrigger = true;
		Box.size = new Vector3(40, 4, 4);
		Region.AddComponent<Rigidbody>().isKinematic = true;
		return Region;
	}

	// A region on the path: the first enemy of the group to walk into it starts a tutorial step.
	static GameObject TutorialRegion(GameObject Tut, string Name, Vector3 Pos, GameObject Group, string Function)
	{
		GameObject Region = PathRegion(Tut.transform.parent.gameObject, Name, Pos);
		TutorialTrigger Trigger = Region.AddComponent<TutorialTrigger>();
		Trigger.TriggerOnSpawnGroup = Group;
		Trigger.TutorialObject = Tut;
		Trigger.TutorialFunction = Function;
		return Region;
	}

	// A label that fades in and out on its panel.
	static T Popup<T>(GameObject UiRoot, string Name) where T : Component
	{
		T Comp = Ui<T>(UiRoot, Name);
		Comp.gameObject.AddComponent<UIPanel>();
		Child(Comp.gameObject, "Label").AddComponent<UILabel>();
		return Comp;
	}

	static SpawnGroup Wave(GameObject Parent, string Name, Spline Path, GameObject Prefab, int Count, bool Active)
	{
		SpawnGroup Group = Child(Parent, Name, Active).AddComponent<SpawnGroup>();
		Group.Path = Path;
		SpawnNode Node = Child(Group.gameObject, "Node").AddComponent<SpawnNode>();
		Node.Count = Count;
		Node.StartupDelay = 1;
		Node.RespawnDelay = 3;
		Node.Prefabs.Add(Prefab);
		return Group;
	}
}
