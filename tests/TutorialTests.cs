using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	const string IceStormStroke = "stroke 300,300 400,300 500,300 500,400 500,500 600,500 700,500";

	static string Popup()
	{
		GameObject Label = GameObject.Find("TutorialPopup/Label");
		return Label && Label.activeInHierarchy ? Label.GetComponent<UILabel>().text : "";
	}

	// Plays on, a second at a time (killing the nearest enemy if asked), until the condition holds.
	static void Until(Session S, Func<bool> Cond, bool Kill = false, int Seconds = 60, bool Outright = false)
	{
		for (int Idx = 0; Idx < Seconds && !Cond(); Idx++)
		{
			if (Kill)
				S.KillNearest(Outright);
			S.Do("wait 1");
		}
		Assert.True(Cond(), "popup: " + Popup() + " stars: " + Game.Instance.StarsEarned + " enemies: " + string.Join(",", UnityEngine.Object.FindObjectsOfType<EnemyAI>().Select(E => E.SpawnGroup.name + " " + E.Health + " z" + E.transform.position.z)));
	}

	// Closes the enemy info cards shown (a new enemy's card pauses the game half a second after its first tap).
	static void CloseCards(Session S)
	{
		S.Do("wait 0.5");
		foreach (InfoCardUI Card in UnityEngine.Object.FindObjectsOfType<InfoCardUI>())
			S.Do("click " + Card.name + "/ButtonClose");
	}

	// Taps the pickups where the drop lies until it is taken.
	internal static void TapUntilTaken(Session S, Pickup Drop)
	{
		string Tap = S.Tap(Drop);
		for (int Idx = 0; Idx < 5 && Drop; Idx++)
			S.Do(Tap, "wait 0.5");
		Assert.False(Drop);
	}

	static void ToLevel(Session S, int Level)
	{
		S.ToMainMenu();
		GameSave.Instance.SetNumStars("SnowForest", Level - 1, 0);
		string Name = "Level0" + Level;
		S.Do("click ButtonPlay", "click SnowForest/" + Name, "click " + Name + "/TeleportButton", "wait 3", "click ConfirmButton");
	}

	// Level 2: the wizard stunned by a double tap (a single tap doesn't) and the Ice Storm he drops, slotted in the
	// spell menu; the Ice Storm stroke (a wrong spell doesn't pass); the rune; the Double Damage potion the second wave's
	// first enemy drops, slotted and drunk; the teleport at three stars.
	[Fact]
	public void SecondLevelLessonsAdvanceOnThePlayersActionsAndAreSaved()
	{
		using (Session S = new Session())
		{
			ToLevel(S, 2);
			Until(S, () => Popup().StartsWith("Double click on the wizard"));
			Assert.False(Game.Instance.CanCastSpells);
			EnemyAI Wizard = S.NearestEnemy();
			S.Do(S.Tap(Wizard), "wait 1");
			S.Do(S.Tap(Wizard), "wait 0.2");
			Assert.Equal(0, Wizard.StunTimer);
			S.Do(S.Tap(Wizard), "wait 0.2");
			Assert.True(Wizard.StunTimer > 0);
			Assert.True(Game.Instance.CanCastSpells);
			Until(S, () => Popup().StartsWith("Tap the spell"), Kill: true);
			Assert.True(Game.Instance.Paused);
			TapUntilTaken(S, Pickup.FindType("Spell"));
			Assert.Equal("Tap the Spell Bar to open the Spell Menu", Popup());
			S.Do("click ButtonHudSpells", "wait 0.5");
			Assert.Equal("Drag the spell Ice Storm into the Spell Bar", Popup());
			S.Do("click Book/Ice Storm", "wait 0.5");
			Assert.Equal("Tap the Spell Bar again to exit the Spell Menu", Popup());
			S.Do("click ButtonHudSpells", "wait 0.5");
			Assert.False(Game.Instance.Paused || Game.Instance.CanCastSpells);

			Until(S, () => Popup().StartsWith("Swipe your finger in a check mark"));
			S.Do("stroke 300,300 400,300 500,300 600,300", "wait 1");
			Assert.StartsWith("Swipe your finger in a check mark", Popup());
			S.Do(IceStormStroke, "wait 1");
			Assert.False(Game.Instance.Paused);
			Assert.True(Game.Instance.CanSelectTargets);

			Until(S, () => Popup() == "Pickup the Rune by clicking on it", Kill: true);
			S.Do("wait 2");
			TapUntilTaken(S, Pickup.FindType("Rune"));
			Assert.True(Game.Instance.EarnedRuneStar);
			Assert.Equal("Collect all the Rune pieces to unlock a new spell", Popup());

			Until(S, () => Pickup.FindType("PotionXX"), Kill: true, Outright: true);
			CloseCards(S);
			S.Do("wait 2");
			Assert.Equal("Tap the Double Damage potion bottle to add it to your inventory", Popup());
			TapUntilTaken(S, Pickup.FindType("PotionXX"));
			Assert.Equal(1, Game.Instance.PotionXxPickups);
			S.Do("wait 0.5", "click ButtonHudItems", "wait 0.5");
			Assert.StartsWith("Equip the Double Damage potion", Popup());
			S.Do("click ItemSlot0", "click 0. MarketButton - Double Damage Potion", "wait 0.5", "click MenuInv/ButtonClose", "wait 0.5");
			Assert.Equal("Tap here to use the Double Damage potion", Popup());
			S.Do("click ItemButton0", "wait 0.5");
			Assert.Equal(1, Game.Instance.GetStatValue(BuffStat.DamagePct));
			Assert.Equal("", Popup());

			Until(S, () => Popup().StartsWith("Cast teleport"), Kill: true, Outright: true);
			Assert.True(Game.Instance.Paused);
			Assert.False(GameSave.Instance.GetTutorialComplete("TutorialSnowForest02"));
			S.Do("click TeleportUI", "wait 3");
			Assert.True(Game.Instance.TeleportStarted);
			Assert.True(GameSave.Instance.GetTutorialComplete("TutorialSnowForest02"));
		}
	}

	// Buys with the market's buy button, paying the in-level shipping fee first when asked.
	static void Buy(Session S, string Row)
	{
		S.Do("click " + Row + "/ButtonBuy", "wait 0.2");
		if (GameObject.Find("Shipping/ButtonBuy"))
			S.Do("click Shipping/ButtonBuy", "click " + Row + "/ButtonBuy", "wait 0.2");
	}

	// Level 4's lessons in a row, up to the bomb spot to choose: five mana potions bought with the coins given, two
	// drunk; the gem artifact broken; a Dog Biscuit bought and used.
	static void ToFourthLevelBombSpot(Session S)
	{
		S.ToMainMenu();
		Game.Instance.AddXp(1000);
		GameSave.Instance.AddGems(10);
		ToLevel(S, 4);
		S.Do("wait 1");
		Assert.Equal("Tap to enter the inventory screen", Popup());
		Assert.Equal(500, GameSave.Instance.GetCoins());
		S.Do("click ButtonHudItems", "wait 0.5");
		Assert.Equal("Buy 5 mana potions", Popup());
		string Mana = "1. MarketButton - Mana Potion", Biscuit = "0. MarketButton - Dog Biscuit";
		Buy(S, Biscuit);
		Assert.Equal(0, GameSave.Instance.GetItemCount(Game.Instance.GetInventoryItem("37082888-4d66-4895-9c1e-f44fe9df7f98")));
		for (int Idx = 0; Idx < 5 && Popup() == "Buy 5 mana potions"; Idx++)
			Buy(S, Mana);
		Assert.StartsWith("Equip the mana potion", Popup());
		S.Do("click ItemSlot0", "click " + Mana, "wait 0.5", "click MenuInv/ButtonClose", "wait 0.5");
		Assert.Equal("Use 2 mana potions", Popup());
		S.Do("click ItemButton0", "wait 11", "click ItemButton0", "wait 1");
		Assert.Equal("Select the artifact and destroy it with a spell", Popup());

		S.Do(S.Tap(GameObject.Find("ArtifactGem")), "stroke 300,300 400,300 500,300 600,300", "wait 1");
		Assert.True(GameObject.Find("ArtifactGem").GetComponent<Destructable>().ShowDamageModel);
		Until(S, () => Popup() == "Tap to enter the inventory screen", Seconds: 5);
		S.Do("click ButtonHudItems", "wait 0.5");
		Assert.Equal("Buy a Dog Biscuit from the items menu", Popup());
		Buy(S, Biscuit);
		S.Do("click ItemSlot0", "click " + Biscuit, "wait 0.5", "click MenuInv/ButtonClose", "wait 0.5", "click ItemButton0", "wait 0.5");
		Assert.Equal("Select the bomb location", Popup());
		Assert.True(Game.Instance.BombLocSelectionMode);
	}

	// Level 4 plays its lessons in a row: five mana potions bought with the coins given, two drunk; the gem artifact
	// broken; a Dog Biscuit bought and used, with only the middle spot left to choose; the bomb set off; the wizard page;
	// the first star's lines and the gryphon's teleport. (God mode: the waves reach the castle while the lessons hold the
	// spells.)
	[Fact]
	public void FourthLevelPlaysTheMarketArtifactBombAndWizardPageLessonsInARow()
	{
		using (Session S = new Session())
		{
			ToFourthLevelBombSpot(S);
			Game.Instance.GodMode = true;
			Assert.False(Game.Instance.BombLocations.Find(Loc => Loc.name == "BombLoc0").gameObject.activeSelf);
			BiscuitBombLoc Spot = Game.Instance.BombLocations.Find(Loc => Loc.name == "BombLoc1");
			Assert.True(Spot.gameObject.activeSelf);

			// The bomb set off as an enemy walks by; then the rune artifact drops the wizard page, whose journal card shows.
			S.Do(S.Tap(Spot));
			Until(S, () => Spot.Bomb, Seconds: 20);
			Until(S, () => Popup() == "Tap on the bomb to detonate it", Seconds: 30);
			S.Do(S.Tap(Spot.Bomb), "wait 3");
			Assert.Equal("Tap to select the artifact then destroy it with a spell", Popup());
			S.Do(S.Tap(GameObject.Find("ArtifactRune")), "stroke 300,300 400,300 500,300 600,300", "wait 1");
			Assert.Equal("Tap the wizard page to collect it", Popup());
			Transform Desc = Game.Instance.Hud.InfoUI.JournalPageObj.transform.Find("WizardPageCard/Desc");
			Assert.False(Desc.gameObject.activeSelf);
			TapUntilTaken(S, UnityEngine.Object.FindObjectsOfType<Pickup>().Single(Drop => Drop.ItemPrefab && Drop.ItemPrefab.ItemName == "Wizard Page"));
			S.Do("wait 1");
			Assert.Equal("", Popup());
			Assert.True(Desc.gameObject.activeSelf);
			Assert.Equal("A page torn from a wizard's journal.", Desc.GetComponent<UILabel>().text);

			// The first star's lines, then the gryphon's teleport.
			Until(S, () => Popup().Length > 0, Kill: true);
			Until(S, () => Game.Instance.TeleportStarted, Seconds: 15);
			BackToMapTheTutorialIsDone(S, 4);
		}
	}

	// Level 4's bomb spot chosen 15 s late: an enemy still walks by the bomb and the lesson asks for the tap, while the
	// castle stands.
	[Fact]
	public void FourthLevelBombPlacedLateStillHasAnEnemyWalkByIt()
	{
		using (Session S = new Session())
		{
			ToFourthLevelBombSpot(S);
			S.Do("wait 15", S.Tap(GameObject.Find("BombLoc1")));
			Until(S, () => Popup() == "Tap on the bomb to detonate it", Seconds: 40);
			Assert.True(Game.Instance.Health > 0);
		}
	}

	// Level 3: the dialog's locks come off at once; the first enemy drops a robe, and the lesson ends once it is worn;
	// after the second wave's first enemy, a Protein Shake bought with gems and drunk; the gryphon's teleport, and the
	// level won.
	[Fact]
	public void ThirdLevelLessonsEndOnTheRobeWornAndTheShakeDrunkThenTheGryphonTeleports()
	{
		using (Session S = new Session())
		{
			ToLevel(S, 3);
			S.Do("wait 1");
			Assert.True(Game.Instance.CanCastSpells && Game.Instance.CanSelectTargets && Game.Instance.AllowEnemyInfo);
			Until(S, () => Popup() == "Tap the robe to collect it", Kill: true);
			Assert.True(Game.Instance.Paused);
			TapUntilTaken(S, UnityEngine.Object.FindObjectsOfType<Pickup>().Single(Drop => Drop.ItemPrefab && Drop.ItemPrefab.ItemName == "Robe of Vigor"));
			Assert.Equal("Tap the robe to collect it", Popup());
			S.Do("click ButtonHudStore", "click Label - Tab1", "click EquipItem2/ButtonEquip", "click MenuInv/ButtonClose", "wait 0.5");
			Assert.Equal("Now you can equip an additional spell", Popup());
			Assert.False(Game.Instance.Paused);

			Until(S, () => Popup() == "Tap to enter the inventory screen", Kill: true);
			CloseCards(S);
			S.Do("click ButtonHudItems", "wait 0.5");
			Assert.Equal("Buy 1 Protein Shake", Popup());
			Buy(S, "0. MarketButton - Protein Shake");
			Assert.StartsWith("Equip the Protein Shake", Popup());
			S.Do("click ItemSlot0", "click 0. MarketButton - Protein Shake", "wait 0.5", "click MenuInv/ButtonClose", "wait 0.5", "click ItemButton0", "wait 0.5");
			Assert.Equal(0.5f, Game.Instance.GetStatValue(BuffStat.DamagePct));
			Until(S, () => Game.Instance.TeleportStarted, Kill: true);
			Assert.Equal("Oops... I pressed the Teleport button again", Popup());
			BackToMapTheTutorialIsDone(S, 3);
		}
	}

	// Once the level is won, the end screen's map button saves the level's tutorial as done: entered again, the level
	// asks no more.
	static void BackToMapTheTutorialIsDone(Session S, int Level)
	{
		Until(S, () => Session.Active("GameOver/MapButton"), Seconds: 30);
		Assert.Equal("VICTORY!", Game.Instance.Hud.GameOverObj.GetComponent<GameOverUI>().ResultLabel.text);
		S.Do("click GameOver/MapButton", "wait 2");
		Assert.True(GameSave.Instance.GetTutorialComplete("TutorialSnowForest0" + Level));
		string Name = "Level0" + Level;
		S.Do("click SnowForest/" + Name, "click " + Name + "/TeleportButton", "wait 3");
		Assert.False(Session.Active("ConfirmButton"));
	}

	// The data-driven lessons: the step shown in the tutorial panel, or "" while the panel is off.
	static string Dialog()
	{
		GameObject Panel = Game.Instance.TutorialPanelObject;
		return Panel && Panel.activeInHierarchy ? Game.Instance.TutorialPanel.DialogBox.text : "";
	}

	// The main menu after a restart over a save whose levels hold the stars given.
	static void ToMapWithStars(Session S, params int[] LevelsStarred)
	{
		S.ToMainMenu();
		foreach (int Idx in LevelsStarred)
			GameSave.Instance.SetNumStars("SnowForest", Idx, 1);
		GameSave.Instance.SetNumStars("SnowForest", LevelsStarred.Max() + 1, 0);
		GameSave.Instance.SaveGame();
		S.Restart();
		S.ToMainMenu();
		S.Do("wait 1");
	}

	static bool Clickable(string Name)
	{
		return GameObject.Find(Name).GetComponent<Collider>().enabled;
	}

	// A star in level 1 brings the market lesson to the map: only the store button works, then one potion is free;
	// the lesson is saved as done and not brought again.
	[Fact]
	public void MapLessonHoldsThePlayerToItsButtonGivesAFreePotionAndIsSavedOnce()
	{
		using (Session S = new Session())
		{
			ToMapWithStars(S, 0);
			Assert.Equal("The market has a gift for you. Open the store!", Dialog());
			Assert.True(Clickable("ButtonStore") && Clickable("SkipTop/Button - SkipTutorial"));
			Assert.False(Clickable("ButtonSpellBook"));
			S.Do("click ButtonStore", "wait 0.5");
			Assert.Equal("Buy a Health Potion: this one is on the house.", Dialog());
			InventoryItem Potion = Game.Instance.Items.Values.Single(Item => Item.ItemName == "Health Potion");
			int Count = Potion.ItemCount, Coins = GameSave.Instance.GetCoins();
			S.Do("click 1. MarketButton - Health Potion/ButtonBuy", "wait 0.5");
			Assert.Equal(Count + 1, Potion.ItemCount);
			Assert.Equal(Coins, GameSave.Instance.GetCoins());
			Assert.Equal(100, Potion.ItemCost);
			Assert.Equal("", Dialog());
			Assert.True(GameSave.Instance.GetTutorialComplete("TutorialFreePotion"));
			Assert.True(Clickable("ButtonSpellBook"));

			S.Do("click MenuInv/ButtonClose");
			S.Restart();
			S.ToMainMenu();
			S.Do("wait 1");
			Assert.Equal("", Dialog());
			Assert.False(GameObject.Find("TutorialFreePotion"));
		}
	}

	// The free potion lesson skipped in the store puts the potion's price back.
	[Fact]
	public void FreePotionLessonSkippedInTheStorePutsThePriceBack()
	{
		using (Session S = new Session())
		{
			ToMapWithStars(S, 0);
			S.Do("click ButtonStore", "wait 0.5");
			InventoryItem Potion = Game.Instance.Items.Values.Single(Item => Item.ItemName == "Health Potion");
			Assert.Equal(0, Potion.ItemCost);
			S.Do("click SkipTop/Button - SkipTutorial", "wait 0.5");
			Assert.Equal("", Dialog());
			Assert.Equal(100, Potion.ItemCost);
		}
	}

	// A skipped lesson is not saved and comes back; played, its book step opens the book at the spell and closes by
	// itself.
	[Fact]
	public void SkippedLessonComesBackAndItsBookStepClosesByItself()
	{
		using (Session S = new Session())
		{
			ToMapWithStars(S, 1);
			Assert.StartsWith("Open your spell book", Dialog());
			S.Do("click SkipTop/Button - SkipTutorial", "wait 0.5");
			Assert.Equal("", Dialog());
			Assert.True(Clickable("ButtonSpellBook"));
			Assert.False(GameSave.Instance.GetTutorialComplete("TutorialSpellBook"));

			S.Restart();
			S.ToMainMenu();
			S.Do("wait 1", "click ButtonSpellBook", "wait 0.5");
			Assert.StartsWith("Ice Storm:", Dialog());
			Assert.Equal("Spells", Game.Instance.ActiveMenuPageUI.name);
			S.Do("wait 4");
			Assert.Equal("", Dialog());
			Assert.True(GameSave.Instance.GetTutorialComplete("TutorialSpellBook"));
		}
	}

	// From the main menu, with the item put in item slot 0, to the SnowForest level given (opened for the test).
	static void ToLevelWithItemInSlot(Session S, int Level, string ItemRow)
	{
		S.ToMainMenu();
		S.Do("click ButtonStore", "click ItemSlot0", "click " + ItemRow, "click MenuInv/ButtonClose");
		GameSave.Instance.SetNumStars("SnowForest", Level - 1, 0);
		string Name = "Level0" + Level;
		S.Do("click ButtonPlay", "click SnowForest/" + Name, "click " + Name + "/TeleportButton", "wait 4");
	}

	// Level 5: the first wave hurts the player by half; drinking the potion from the slot the step holds ends it.
	[Fact]
	public void PotionLessonHurtsThePlayerAndEndsWhenAPotionIsDrunk()
	{
		using (Session S = new Session())
		{
			ToLevelWithItemInSlot(S, 5, "1. MarketButton - Health Potion");
			Assert.Equal("You are hurt! Drink a Health Potion from your item slot.", Dialog());
			Assert.Equal(Game.Instance.HealthMax / 2, Game.Instance.Health);
			Assert.False(Clickable("ButtonHudStore"));
			S.Do("click ItemButton0", "wait 0.5");
			Assert.Equal(Game.Instance.HealthMax, Game.Instance.Health);
			Assert.Equal("", Dialog());
			Assert.True(GameSave.Instance.GetTutorialComplete("TutorialUsePotions"));
			Assert.True(Clickable("ButtonHudStore"));
		}
	}

	// Level 7: the first tornado starts the steering lesson; it ends once the tilt has moved the tornado far enough.
	[Fact]
	public void TornadoLessonStartsOnTheFirstTornadoAndEndsOnceItIsSteered()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			GameSave.Instance.SetNumStars("SnowForest", 6, 0);
			S.Do("click ButtonPlay", "click SnowForest/Level07", "click Level07/TeleportButton", "wait 5");
			Session.UnlockInSlot(4);
			EnemyAI Enemy = S.NearestEnemy();
			S.Do(S.Tap(Enemy), "wait 1");
			foreach (InfoCardUI Card in UnityEngine.Object.FindObjectsOfType<InfoCardUI>())
				S.Do("click " + Card.name + "/ButtonClose");
			S.Do("stroke 300,300 400,300 400,200 300,200 300,300", S.Tap(Enemy), "wait 3");
			Assert.Equal("Tilt your device to steer the tornado!", Dialog());
			Assert.False(GameSave.Instance.GetTutorialComplete("TutorialTornado"));
			S.Do("tilt 1,0,-0.5", "wait 3");
			Assert.True(GameSave.Instance.GetTutorialComplete("TutorialTornado"));
		}
	}

	// Level 6: the step marks the open bomb spot; once the gryphon has planted the biscuit there the next step shows.
	[Fact]
	public void BombSlotLessonMarksAnOpenSpotAndGoesOnWhenTheBombIsPlanted()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			Game.Instance.WarpItems(new System.Collections.Generic.Dictionary<string, int>() { { "37082888-4d66-4895-9c1e-f44fe9df7f98", 1 } });
			ToLevelWithItemInSlot(S, 6, "0. MarketButton - Dog Biscuit");
			Assert.StartsWith("Use a Dog Biscuit", Dialog());
			BiscuitBombLoc Loc = Game.Instance.FindOpenBombLocation();
			Assert.Equal(Loc.transform.position, GameObject.Find("OpenBombSlot").transform.position);
			S.Do("click ItemButton0", S.Tap(Loc));
			Until(S, () => Loc.Bomb, Seconds: 15);
			S.Do("wait 0.5");
			Assert.Equal("Bomb planted! Tap it when the enemies walk by.", Dialog());
			S.Do("wait 4");
			Assert.True(GameSave.Instance.GetTutorialComplete("TutorialBombSlot"));
		}
	}

	// Back on the main menu with level 4 open and not played: the menu bar's other tabs are held until the stone castle
	// is bought on the market's castle tab, its price topped up.
	[Fact]
	public void CastleLessonLeadsThroughTheTabsToTheStoneCastle()
	{
		using (Session S = new Session())
		{
			ToMapWithStars(S, 0, 1, 2);
			Assert.StartsWith("There are some new upgrades in the store.", Popup());
			S.Do("click SkipTop/Button - SkipTutorial");
			Assert.False(GameObject.Find("Button - Map").GetComponent<UICheckbox>().enabled);
			S.Do("click Button - Store", "wait 0.5");
			Assert.StartsWith("We are interested in castle upgrades", Popup());
			S.Do("click Button - Castle", "wait 0.5");
			Assert.Equal("Now, lets buy the stone castle upgrade.", Popup());
			Assert.Equal(300, GameSave.Instance.GetCoins());
			S.Do("click CastlePage/0. MarketButton - Thorns/ButtonBuy", "click CastlePage/0. MarketButton - Stone Castle/ButtonBuy", "click MenuInv/ButtonClose", "wait 0.5");
			Assert.Equal("", Popup());
			Assert.Equal(0, GameSave.Instance.GetCoins());
			Assert.Equal(1, GameSave.Instance.GetItemCount(Game.Instance.GetInventoryItem("7cc8549b-5cbe-437a-954b-435d052ea67e")));
			Assert.True(GameObject.Find("Button - Map").GetComponent<UICheckbox>().enabled);
		}
	}
}
