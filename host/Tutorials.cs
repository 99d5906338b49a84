// The intro levels' tutorial (src/Tutorial.cs): a Tutorial that asks to be played, regions on the path whose first
// enemy of a group starts a lesson, and the TutorialObjects, by ID, that a lesson looks up. The TutorialGroup beside it
// saves the level's tutorial as done under its name once it has played to its end, and turns it off on later loads.
using System.Collections.Generic;
using UnityEngine;

static partial class Scenes
{
	static void LevelTutorial(string MapName, int LevelIdx, HudUI Hud, GameObject Spawns, Spline Path, GameObject Zombie, SpawnGroup Wave1, SpawnGroup Wave2)
	{
		LevelGroups(MapName, LevelIdx, Hud, Wave1);
		if (MapName != "SnowForest" || LevelIdx > 3)
		{
			return;
		}
		Tutorial Tut = Ui<Tutorial>(Root("Tutorial"), "Tutorial");
		Tut.gameObject.name = "TutorialSnowForest0" + (LevelIdx + 1);
		TutorialGroup TutGroup = Tut.gameObject.AddComponent<TutorialGroup>();
		TutGroup.FailSafeCondition = TutorialGroup.FailsafeConditions.OnDeath;
		TutGroup.FailSafeCompletor = Wave2.gameObject;
		TutGroup.UICleanupObjects = new List<GameObject>();
		// The spell bar's first two buttons and the spell book's Ice Storm entry, that the lessons point at.
		Hud.SpellButtonA = Hud.ButtonSpellSlot01.GetComponent<SpellButton>();
		Hud.SpellButtonB = Hud.ButtonSpellSlot02.GetComponent<SpellButton>();
		Hud.Spell02 = Hud.MenuSpells.transform.Find("Book/Ice Storm").gameObject;
		Hud.ButtonHudTeleport = Hud.transform.Find("TeleportButton/TeleportUI").gameObject;
		Hud.ButtonHudItems.AddComponent<OpenHudUI>().MenuType = HudUI.MenuType.Inventory;
		GameObject Catalogue = Load<GameObject>("GameSettings");
		if (LevelIdx >= 2)
		{
			// Levels 3 and 4 end by the lesson's own teleport, before the second wave is dead: their tutorial is done once
			// the end screen's map button is pressed.
			TutGroup.FailSafeCondition = TutorialGroup.FailsafeConditions.OnMessage;
			TutGroup.FailsafeMessage = "MapButton";
			Hud.GameOverObj.GetComponent<GameOverUI>().MapButton.AddComponent<ButtonClickSound>();
		}
		if (LevelIdx == 0)
		{
			GameObject Region = TutorialRegion(Tut.gameObject, "Trigger01", new Vector3(0, 0, 40), Wave1.gameObject, "OnTutorial01");
			// The same enemy drops mana, for the lesson on picking it up.
			ReplaceLoot(Region, Wave1.gameObject, Load<GameObject>("Pickups/Mana"));
		}
		else if (LevelIdx == 1)
		{
			// The Mangy Wizard walks first and drops Ice Storm; the first wave follows once he is dead.
			SpawnGroup Wizard = Wave(Spawns, "WaveWizard", Path, Zombie, 1, true);
			AllDeadEnables(Wizard, Wave1);
			Wave1.gameObject.SetActive(false);
			TutObject(Tut, "IceStormSpawner", Wizard.gameObject);
			GameObject Region = TutorialRegion(Tut.gameObject, "Trigger03", new Vector3(0, 0, 40), Wizard.gameObject, "OnTutorial03");
			Spell IceStorm = Catalogue.transform.Find("Spells/Ice Storm").GetComponent<Spell>();
			ReplaceLoot(Region, Wizard.gameObject, IceStorm.gameObject);
			TutorialRegion(Tut.gameObject, "Trigger04", new Vector3(0, 0, 40), Wave1.gameObject, "OnTutorial04");
			TutorialRegion(Tut.gameObject, "TriggerRune", new Vector3(0, 0, 55), Wave1.gameObject, "OnPlayRuneTutorial");
			TutorialRegion(Tut.gameObject, "Trigger05", new Vector3(0, 0, 56), Wave2.gameObject, "OnTutorial05");
			// The first of the second wave drops the Double Damage potion, for the lesson on slotting and drinking it.
			Tut.LootTables.Add(NamedLoot(Tut, "PotionXXLootTable", Catalogue.transform.Find("Items/Double Damage Potion").gameObject));
			TutorialRegion(Tut.gameObject, "TriggerPotion", new Vector3(0, 0, 57), Wave2.gameObject, "PlayTutorial25");
			// Once the waves are dead (three stars) the Murder Golem comes, a final beast outside the count, to escape by
			// teleport; the tutorial is done when he appears.
			ImmortalGolem Golem = Load<ImmortalGolem>("Enemies/ImmortalGolem");
			Golem.DecoderItemPrefab = Catalogue.transform.Find("Items/Wand of Mortality").GetComponent<InventoryItem>();
			SpawnGroup Beast = Wave(Spawns, "WaveGolem", Path, Golem.gameObject, 1, false);
			Beast.transform.Find("Node").GetComponent<SpawnNode>().IsFinalBeast = true;
			AllDeadEnables(Wave2, Beast);
			TutGroup.FailSafeCondition = TutorialGroup.FailsafeConditions.OnSpawn;
			TutGroup.FailSafeCompletor = Beast.gameObject;
		}
		else if (LevelIdx == 3)
		{
			// Level 4 plays its lessons in a row once the dialog is confirmed: the market and mana potions, the artifacts
			// (one drops a gem, the other the wizard page), the Dog Biscuit bomb on the middle spot, the teleport.
			Tut.AutoPlayTutorial = "PlayTutorial20";
			GameObject[] Spots = { Roots.Find(R => R.name == "BombLoc0"), Roots.Find(R => R.name == "BombLoc1"), Roots.Find(R => R.name == "BombLoc2") };
			for (int Idx = 0; Idx < 3; Idx++)
			{
				TutObject(Tut, "BombLoc" + Idx, Spots[Idx]).transform.position = Spots[Idx].transform.position;
			}
			// Once the bomb is on the middle spot, an enemy walking by it asks for the tap that sets it off.
			GameObject Near = TutorialRegion(Tut.gameObject, "TriggerBomb", Spots[1].transform.position, null, "OnEnableBombTouch");
			Near.GetComponent<TutorialTrigger>().TriggerOnPrefabType = Zombie;
			// The region is switched off as the lessons start and on once the bomb is down; the first wave waits with it, so
			// its enemies walk by the bomb however late the spot is chosen.
			Near.AddComponent<EnableOther>().Other = Wave1.gameObject;
			TutObject(Tut, "BombLoc", Near, Spots[2]).transform.position = Spots[1].transform.position;
			Tut.LootTables.Add(NamedLoot(Tut, "GemLootTable", Load<GameObject>("Pickups/Gem")));
			Tut.LootTables.Add(NamedLoot(Tut, "RuneLootTable", Catalogue.transform.Find("Items/Wizard Page").gameObject));
			Artifact(Tut, "ArtifactGem", new Vector3(-12, 1, 40));
			Artifact(Tut, "ArtifactRune", new Vector3(12, 1, 46));
		}
		else
		{
			// Level 3 unlocks what the dialog locked; its first enemy drops a robe.
			Tut.AutoPlayTutorial = "TutorialLevel03SetUp";
			InventoryItem Robe = Catalogue.transform.Find("Items/Robe of Vigor").GetComponent<InventoryItem>();
			// The robe's drop: a pickup that carries the robe, kept inactive as a prefab would be.
			GameObject RobeDrop = Object.Instantiate(Load<GameObject>("Pickups/Item")) as GameObject;
			RobeDrop.name = "Robe";
			RobeDrop.transform.parent = Child(Tut.transform.parent.gameObject, "Prefabs", false).transform;
			RobeDrop.GetComponent<Pickup>().ItemPrefab = Robe;
			Robe.DropPrefab = RobeDrop;
			TutObject(Tut, "RobeItem", Robe.gameObject);
			TutorialRegion(Tut.gameObject, "TriggerRobe", new Vector3(0, 0, 57), Wave1.gameObject, "OnTutorialRobe");
			// Once the first of the second wave is dead, a Protein Shake is bought with gems and drunk; then the gryphon's
			// teleport at the first star.
			TutorialRegion(Tut.gameObject, "TriggerShake", new Vector3(0, 0, 57), Wave2.gameObject, "PlayTutorial26");
		}
	}

	static Tutorial.NamedLootTable NamedLoot(Tutorial Tut, string Name, GameObject Drop)
	{
		LootTable Table = Child(Tut.transform.parent.gameObject, Name).AddComponent<LootTable>();
		LootGroup All = new LootGroup();
		All.DropMethod = LootGroup.LootMethod.DropAll;
		All.Drops.Add(new LootDatum() { Prefab = Drop, DropPct = 1f });
		Table.Groups.Add(All);
		return new Tutorial.NamedLootTable() { Name = Name, Table = Table };
	}

	// A breakable artifact that a lesson points at: a spell breaks it and it drops its loot.
	static void Artifact(Tutorial Tut, string ID, Vector3 Pos)
	{
		GameObject Obj = TutObject(Tut, ID, null).gameObject;
		Obj.transform.position = Pos;
		Obj.AddComponent<MeshFilter>();
		Obj.AddComponent<MeshRenderer>();
		Obj.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		Obj.transform.localScale = new Vector3(2, 2, 2);
		Obj.AddComponent<Destructable>();
	}

	static TutorialObject TutObject(Tutorial Tut, string ID, GameObject RefA, GameObject RefB = null)
	{
		TutorialObject Obj = Child(Tut.transform.parent.gameObject, ID).AddComponent<TutorialObject>();
		Obj.ID = ID;
		Obj.ObjectRefA = RefA;
		Obj.ObjectRefB = RefB;
		return Obj;
	}

	// The first enemy of the group to walk into the region drops the prefab instead of its own loot.
	static void ReplaceLoot(GameObject Region, GameObject Group, GameObject Prefab)
	{
		ReplaceLootTrigger Replace = Region.AddComponent<ReplaceLootTrigger>();
		Replace.TriggerOnSpawnGroup = Group;
		Replace.Loot = Region.AddComponent<LootTable>();
		LootGroup Drop = new LootGroup();
		Drop.Drops.Add(new LootDatum() { Prefab = Prefab, DropPct = 1f });
		Replace.Loot.Groups.Add(Drop);
	}

	// The finger moves its tip along the named paths a lesson shows (a tap, a stroke, hold and drag); the label under it
	// says what to do.
	static void FingerPaths(TutorialFinger Finger)
	{
		MoveOnSpline Move = Finger.FingerTip.AddComponent<MoveOnSpline>();
		Move.MoveWhilePaused = true;
		Finger.TutorialLabel = Child(Finger.gameObject, "TutorialLabel");
		Finger.TutorialLabel.AddComponent<UILabel>();
		string[] Names = { "TutSplineTouch", "TutSplineMagicMissile", "TutSplineFrostStrike", "TutSplineTouchHold", "TutSplineTouchHoldMove" };
		Vector3[] Ends = { new Vector3(0, 30, 0), new Vector3(100, 100, 0), new Vector3(100, 0, 0), new Vector3(0, 1, 0), new Vector3(120, 0, 0) };
		for (int Idx = 0; Idx < Names.Length; Idx++)
		{
			Spline Path = Child(Finger.gameObject, Names[Idx]).AddComponent<Spline>();
			Path.AddSplineNode().transform.localPosition = Vector3.zero;
			Path.AddSplineNode().transform.localPosition = Ends[Idx];
		}
	}

	static void AllDeadEnables(SpawnGroup Group, SpawnGroup Next)
	{
		SpawnGroup.Trigger Trigger = new SpawnGroup.Trigger();
		Trigger.Type = SpawnGroup.TriggerType.OnPercentDead;
		Trigger.PctDead = 1.0f;
		Trigger.EnableGroup = Next;
		Group.TriggerList.Add(Trigger);
	}

	// The panel of the data-driven tutorial (TutorialGroup, TutorialEvent) on the UI root whose buttons a step holds to
	// the one it names: the characters, the dialog, the finger, and the skip buttons (they stay usable).
	static void TutorialPanelUi(GameObject UiRoot)
	{
		UiRoot.AddComponent<TutorialInit>();
		TutorialPanel Panel = Ui<TutorialPanel>(UiRoot, "TutorialPanel");
		UiRoot.GetComponent<TutorialInit>().TutorialPanelObject = Panel.gameObject;
		Panel.TutorialCharacters = new List<GameObject>();
		Panel.gameObject.AddComponent<UIPanel>();
		Panel.gameObject.AddComponent<PauseWhileEnabled>().enabled = false;
		Panel.DialogBox = Child(Child(Panel.gameObject, "Dialog"), "DialogBox").AddComponent<UILabel>();
		Panel.FingerTip = Child(Panel.gameObject, "FingerTip", false);
		Panel.FingerTip.AddComponent<MoveOnSpline>().MoveWhilePaused = true;
		Child(Panel.FingerTip, "Arrow").AddComponent<TweenPosition>();
		Panel.TutorialFinger = Panel.FingerTip;
		foreach (string Where in new[] { "Top", "Bottom" })
		{
			GameObject Skip = Button(Child(Panel.gameObject, "Skip" + Where), "Button - SkipTutorial");
			Skip.AddComponent<ButtonClickSound>();
			Skip.AddComponent<AlwaysEnabledButton>();
			typeof(TutorialPanel).GetField("SkipTutorialButton" + Where).SetValue(Panel, Skip);
		}
	}

	// A TutorialGroup (its name is its save key) whose children are its steps; Final's completion completes it.
	static TutorialGroup TutGroup(GameObject Parent, string Name, bool Active = true)
	{
		TutorialGroup Group = Child(Parent, Name, Active).AddComponent<TutorialGroup>();
		Group.UICleanupObjects = new List<GameObject>();
		return Group;
	}

	// A step: what the character says, shown once its activation holds; done on the message CompletedMessage (or on
	// a press of the button it holds the player to), unless told otherwise.
	static TutorialEvent Step(TutorialGroup Group, string Name, TutorialEvent.TutorialCharacter Who, string Dialog, string Button = "", bool Active = true)
	{
		TutorialEvent Ev = Child(Group.gameObject, Name, Active).AddComponent<TutorialEvent>();
		Ev.Character = Who;
		Ev.Dialog = Dialog;
		Ev.ForceUseButtonName = Button;
		Ev.NameOfUIElementToHighlight = Button;
		Ev.TutorialArrowPointType = TutorialEvent.ArrowPointType.UIObjectName;
		Ev.TutorialCompletion = TutorialEvent.CompleteCondition.OnMessage;
		Ev.ActivateObjectsOnStart = new List<GameObject>();
		Ev.ActivateObjectsOnComplete = new List<GameObject>();
		Group.FinalTutorialEvent = Ev;
		return Ev;
	}

	// The next step shows once this one is done.
	static TutorialEvent Then(TutorialEvent Ev, TutorialEvent Next)
	{
		Ev.ActivateObjectsOnComplete.Add(Next.gameObject);
		Next.gameObject.SetActive(false);
		return Next;
	}

	// The main menu's map: loaders that bring in a lesson once its level, star and item conditions hold. A button's
	// press is told to the steps through its ButtonClickSound.
	static void MapTutorials(GameObject MenuObj)
	{
		foreach (string Name in new[] { "ButtonStore", "ButtonSpellBook" })
		{
			MenuObj.transform.Find(Name).gameObject.AddComponent<ButtonClickSound>();
		}
		// Kept inactive, as a prefab is, until a loader makes one.
		GameObject Prefabs = Child(MenuObj, "TutorialPrefabs");
		Transform Catalogue = Load<GameObject>("GameSettings").transform;
		const TutorialEvent.TutorialCharacter Shop = TutorialEvent.TutorialCharacter.ShopKeeper, Wizard = TutorialEvent.TutorialCharacter.WhiteWizard;

		// After a star in level 1: a Health Potion, free.
		TutorialGroup Free = TutGroup(Prefabs, "TutorialFreePotion", false);
		InventoryItem Potion = Catalogue.Find("Items/Health Potion").GetComponent<InventoryItem>();
		TutorialEvent Open = Step(Free, "OpenStore", Shop, "The market has a gift for you. Open the store!", "ButtonStore");
		TutorialEvent Buy = Then(Open, Step(Free, "BuyFree", Shop, "Buy a Health Potion: this one is on the house."));
		Buy.HideInMenus = false;
		Buy.CompletedMessage = "FreePotionBought";
		TutorialFreeMarketBuy FreeBuy = Child(Free.gameObject, "FreeBuy", false).AddComponent<TutorialFreeMarketBuy>();
		FreeBuy.TutorialGroup = Free;
		FreeBuy.FreeBuy = true;
		FreeBuy.ItemToBuyFree = Potion;
		FreeBuy.QuantityToBuyFree = 1;
		FreeBuy.SendMessageOnItemsBought = Buy.CompletedMessage;
		FreeBuy.ObjectToSendMessageTo = Buy.gameObject;
		Buy.ActivateObjectsOnStart.Add(FreeBuy.gameObject);
		MapLoader(MenuObj, Free, 1);

		// After a star in level 2: the spell book opens at the Ice Storm found there.
		TutorialGroup Book = TutGroup(Prefabs, "TutorialSpellBook", false);
		TutorialEvent OpenBook = Step(Book, "OpenBook", Wizard, "Open your spell book to read about the spell you found.", "ButtonSpellBook");
		TutorialEvent Read = Then(OpenBook, Step(Book, "ReadIceStorm", Wizard, "Ice Storm: a check mark, then hold and drag the ring over the enemies."));
		Read.HideInMenus = false;
		Read.TutorialCompletion = TutorialEvent.CompleteCondition.OnDelay;
		Read.AutoCloseDelay = 4;
		TutorialFlipSpellBook Flip = Child(Book.gameObject, "FlipBook", false).AddComponent<TutorialFlipSpellBook>();
		Flip.TutorialGroup = Book;
		Flip.FlipToSpell = Catalogue.Find("Spells/Ice Storm").GetComponent<Spell>();
		Read.ActivateObjectsOnStart.Add(Flip.gameObject);
		MapLoader(MenuObj, Book, 2);
		CastleTutorial(MenuObj, MenuObj.transform.parent.Find("Hud").GetComponent<HudUI>());
	}

	// The main menu's lesson on the castle upgrades (Tutorial.PlayTutorialCastle): the menu bar's tabs, the market's
	// tab bar with its castle page, and the TutorialObjects that name them.
	static void CastleTutorial(GameObject MenuObj, HudUI Hud)
	{
		GameObject Bar = Child(MenuObj, "MenuBar");
		HudUI.MenuType[] Menus = { HudUI.MenuType.None, HudUI.MenuType.Map, HudUI.MenuType.Inventory, HudUI.MenuType.Spells, HudUI.MenuType.Pause };
		string[] Names = { "Main", "Map", "Store", "Info", "Options" };
		for (int Idx = 0; Idx < Names.Length; Idx++)
		{
			UICheckbox Check = Button(Bar, "Button - " + Names[Idx]).AddComponent<UICheckbox>();
			Check.radioButtonRoot = Bar.transform;
			Check.startsChecked = Idx == 0;
			Check.gameObject.AddComponent<OpenHudCheckboxUI>().MenuType = Menus[Idx];
		}
		GameObject ShopBar = Child(Hud.MenuInv, "ShopBar");
		foreach (string Name in new[] { "Items", "Equip", "Upgrades", "Castle" })
		{
			UICheckbox Check = Button(ShopBar, "Button - " + Name).AddComponent<UICheckbox>();
			Check.radioButtonRoot = ShopBar.transform;
			Check.startsChecked = Name == "Items";
		}
		// The castle tab shows the page of castle items. The Items tab, told checked as the market first opens, hides it once it
		// has laid out its rows (the castle lesson looks them up as the store opens).
		MarketUI CastlePage = Ui<MarketUI>(Hud.MenuInv, "CastlePage");
		CastlePage.ShowTypes.Add(InventoryItem.ItemType.Castle);
		CastlePage.ItemPrefab = Load<GameObject>("UI/MarketItem");
		CastlePage.ModalDialog = Hud.MenuInv.transform.Find("ModalDialog").GetComponent<UIDialog>();
		ShopBar.transform.Find("Button - Castle").GetComponent<UICheckbox>().onStateChange = State => CastlePage.gameObject.SetActive(State);
		ShopBar.transform.Find("Button - Items").GetComponent<UICheckbox>().onStateChange = State => { if (State) CastlePage.gameObject.SetActive(false); };

		Tutorial Tut = Ui<Tutorial>(Root("Tutorial"), "Tutorial");
		TutObject(Tut, "CastleStore", Bar.transform.Find("Button - Store").gameObject, ShopBar.transform.Find("Button - Castle").gameObject);
		TutObject(Tut, "CastleItems", CastlePage.gameObject, Hud.MenuInv);
	}

	static void MapLoader(GameObject MenuObj, TutorialGroup Prefab, int UnlockOnLevel)
	{
		TutorialMapLoader Loader = Child(MenuObj, "Loader" + Prefab.name).AddComponent<TutorialMapLoader>();
		Loader.TutorialPrefab = Prefab.gameObject;
		Loader.UnlockOnLevel = UnlockOnLevel;
		Loader.MustHaveOneStar = true;
	}

	// Later levels' data-driven lessons: drinking a potion when hurt (level 5), the gryphon's bomb spot (level 6), and
	// steering the tornado (from level 5 on, when it is first cast).
	static void LevelGroups(string MapName, int LevelIdx, HudUI Hud, SpawnGroup Wave1)
	{
		if (MapName != "SnowForest" || LevelIdx < 4)
		{
			return;
		}
		GameObject Root = Scenes.Root("LevelTutorials");
		Transform Catalogue = Load<GameObject>("GameSettings").transform;
		Hud.ItemButtonA.gameObject.AddComponent<ButtonClickSound>();
		if (LevelIdx == 4)
		{
			TutorialGroup Potions = TutGroup(Root, "TutorialUsePotions");
			TutorialEvent Drink = Step(Potions, "DrinkPotion", TutorialEvent.TutorialCharacter.WhiteWizard, "You are hurt! Drink a Health Potion from your item slot.", "ItemButton0");
			Drink.TutorialActivation = TutorialEvent.ActivateCondition.OnSpawn;
			Drink.TutorialActivator = Wave1.gameObject;
			Drink.CompletedMessageUseForceButtonName = false;
			Drink.CompletedMessage = "PotionUsed";
			TutorialSetHealthMana Hurt = Child(Potions.gameObject, "Hurt", false).AddComponent<TutorialSetHealthMana>();
			Hurt.HealthPercent = 0.5f;
			TutorialUseItems Use = Child(Potions.gameObject, "UsePotion", false).AddComponent<TutorialUseItems>();
			Use.InventoryItem = Catalogue.Find("Items/Health Potion").GetComponent<InventoryItem>();
			Use.IsHealth = true;
			Use.CountToUse = 1;
			Use.MessageReceiver = Drink.gameObject;
			Use.SendMessageOnComplete = Drink.CompletedMessage;
			Drink.ActivateObjectsOnStart.Add(Hurt.gameObject);
			Drink.ActivateObjectsOnStart.Add(Use.gameObject);
		}
		else if (LevelIdx == 5)
		{
			TutorialGroup Bomb = TutGroup(Root, "TutorialBombSlot");
			TutorialEvent Spot = Step(Bomb, "BombSpot", TutorialEvent.TutorialCharacter.Gryphon, "Use a Dog Biscuit from your item slot, then tap the marked spot: I will drop it there.");
			Spot.TutorialActivation = TutorialEvent.ActivateCondition.OnSpawn;
			Spot.TutorialActivator = Wave1.gameObject;
			Spot.TutorialArrowPointType = TutorialEvent.ArrowPointType.WorldObject;
			TutorialFindOpenBombSlot Finder = Child(Bomb.gameObject, "OpenBombSlot", false).AddComponent<TutorialFindOpenBombSlot>();
			Spot.WorldObjectToHighlight = Finder.gameObject;
			Spot.ActivateObjectsOnStart.Add(Finder.gameObject);
			TutorialEvent Planted = Step(Bomb, "BombPlanted", TutorialEvent.TutorialCharacter.Gryphon, "Bomb planted! Tap it when the enemies walk by.", "", false);
			Planted.TutorialCompletion = TutorialEvent.CompleteCondition.OnDelay;
			Planted.AutoCloseDelay = 4;
			foreach (string Name in new[] { "ActivateObjectsOnFound", "DeactivateObjectsOnFound", "ActivateObjectsOnNotFound", "DeactivateObjectsOnNotFound",
				"DeactivateObjectsOnPlanting", "ActivateObjectsOnPlanting", "DeactivateObjectsOnPlanted" })
			{
				typeof(TutorialFindOpenBombSlot).GetField(Name).SetValue(Finder, new List<GameObject>());
			}
			Finder.ActivateObjectsOnPlanted = new List<GameObject>() { Planted.gameObject };
		}
		TutorialGroup Tornado = TutGroup(Root, "TutorialTornado");
		TutorialEvent Steer = Step(Tornado, "SteerTornado", TutorialEvent.TutorialCharacter.Lorlanix, "Tilt your device to steer the tornado!");
		Steer.TutorialActivation = TutorialEvent.ActivateCondition.OnSpellCast;
		Steer.ActivationSpellId = 4;
		Steer.CompletedMessage = "TornadoMoved";
		TutorialCheckTornadoMovement Check = Child(Tornado.gameObject, "CheckTornado").AddComponent<TutorialCheckTornadoMovement>();
		Check.TutorialToSendMessageTo = Steer;
		Check.CompletedMessage = Steer.CompletedMessage;
	}
}
