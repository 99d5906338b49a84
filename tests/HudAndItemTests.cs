/*
 * Checks HUD widgets and item rules by driving a Session through levels and the market, then
 * reading the Game, GameSave and UI components. A teleport test starts the countdown, reopens its
 * dialog and tries each dialog path against the coin and gem balances. The other tests cover HUD
 * menu toggles, the near-death overlay and warning as health falls, the coin counter's fade, the
 * level-up chest, item lock, tier and count limits that must persist across Session.Restart, and
 * the mana and damage changes from equipped items. Most of them reach their state with kill loops
 * capped at 60 steps, so a level that never reaches the state fails at the assert after the loop.
 */
using UnityEngine;
using Xunit;

public class HudAndItemTests
{
	const string AdeptWand = "31078df4-fb32-4266-beac-71c025c81741";
	const string EmberWand = "15e56cd8-f9b3-4106-baf2-7dde4780a1bb";
	const string DogBiscuit = "37082888-4d66-4895-9c1e-f44fe9df7f98";
	/// <summary>
	/// The market row's object name, used as the first part of click paths.
	/// </summary>
	const string BiscuitRow = "0. MarketButton - Dog Biscuit";

	[Fact]
	public void RunningTeleportTappedAgainOpensItsDialogToStopResumeOrPayToSpeedUp()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 3);
			// Kills enemies until the teleport can be started, for at most 60 seconds.
			for (int Idx = 0; Idx < 60 && !Game.Instance.CanTeleport; Idx++)
			{
				S.KillNearest();
				S.Do("wait 1");
			}
			// The first TeleportUI click starts the countdown; the second, one second later, opens
			// the dialog, which pauses the game.
			S.Do("click TeleportUI", "wait 1", "click TeleportUI", "wait 0.1");
			TeleportDialog Dlg = Object.FindObjectOfType<TeleportDialog>();
			Assert.True(Game.Instance.Paused);
			// Too few coins and no gems: the gem shop opens.
			GameSave.Instance.AddCoins(-GameSave.Instance.GetCoins());
			GameSave.Instance.AddGems(-GameSave.Instance.GetGems());
			S.Do("click TeleportDialog/ButtonBuy");
			Assert.True(Dlg.IAPPanel.activeSelf);
			// The billing purchase is not paid, so the gem balance stays at 0.
			Assert.Contains("not paid", S.Do("click IAPPanel/pileofgems/ButtonBuy"));
			Assert.Equal(0, GameSave.Instance.GetGems());

			S.Do("click IAPPanel/ButtonClose", "click TeleportDialog/ButtonClose");
			Assert.False(Game.Instance.Paused);
			// Stopped, the countdown no longer ticks its label.
			S.Do("click TeleportUI", "click TeleportDialog/ButtonStop", "wait 2");
			Assert.False(Game.Instance.TeleportStarted);
			// After Stop, the TeleportButton next to the dialog shows an empty countdown label.
			Assert.Equal(string.Empty, Dlg.transform.parent.Find("TeleportButton").GetComponent<TeleportButton>().CountdownLabel.text);

			// Coins fall short, so they are all taken and one gem makes up the rest; the countdown then runs at twice the speed.
			GameSave.Instance.AddCoins(20 - GameSave.Instance.GetCoins());
			GameSave.Instance.AddGems(1 - GameSave.Instance.GetGems());
			S.Do("click TeleportUI", "click TeleportUI", "click TeleportDialog/ButtonBuy");
			Assert.Equal(0, GameSave.Instance.GetCoins());
			Assert.Equal(0, GameSave.Instance.GetGems());
			Assert.False(Dlg.gameObject.activeSelf);
			S.Do("wait 6");
			Assert.True(Game.Instance.GameOverUI.activeSelf);
		}
	}

	[Fact]
	public void MenuCheckboxClosesOnlyItsOwnMenuAndNearDeathOverlayFollowsFallingHealth()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 1);
			HudUI Hud = Game.Instance.Hud;
			S.Do("click ButtonHudMenu");
			Assert.True(Hud.IsMenuOpen(HudUI.MenuType.Pause));
			S.Do("click ButtonHudMenu");
			Assert.False(Hud.IsAnyMenuOpen());
			// Opening the store from the pause menu and pressing the menu button again leaves only
			// the inventory menu open.
			S.Do("click ButtonHudMenu", "click ButtonHudStore", "click ButtonHudMenu");
			Assert.True(Hud.IsMenuOpen(HudUI.MenuType.Inventory));
			S.Do("click MenuInv/ButtonClose");

			NearDeathEffectUI NearDeath = Object.FindObjectOfType<NearDeathEffectUI>();
			GameObject Overlay = NearDeath.NearDeathEffectTexture.gameObject;
			Assert.False(Overlay.activeSelf);
			// Waits in half-second steps, for at most 60 seconds, until health drops below 40.
			for (int Idx = 0; Idx < 120 && Game.Instance.Health >= 40f; Idx++)
				S.Do("wait 0.5");
			S.Do("wait 0.1");
			Assert.True(Overlay.activeSelf);
			// The alpha is 1 - health/max/0.4, checked to 3 digits. For example, health 30 of 100
			// gives 30/100/0.4 = 0.75, so the alpha is 0.25.
			Assert.Equal(1f - Game.Instance.Health / Game.Instance.HealthMax / 0.4f, NearDeath.NearDeathEffectTexture.alpha, 3);
			// The warning shows exactly when health is below 20.
			Assert.Equal(Game.Instance.Health < 20f, NearDeath.HealthWarning.gameObject.activeSelf);
			for (int Idx = 0; Idx < 120 && Game.Instance.Health >= 20f; Idx++)
				S.Do("wait 0.5");
			S.Do("wait 0.1");
			Assert.True(NearDeath.HealthWarning.gameObject.activeSelf);
		}
	}

	[Fact]
	public void CoinAndGemCountersShowOnPickupsThenFadeOut()
	{
		using (Session S = new Session())
		{
			S.ToLevel01();
			CoinGemUI Counters = Object.FindObjectOfType<CoinGemUI>();
			// The coin counter shows at level start, and the gem counter has faded after 6
			// seconds.
			Assert.True(Counters.CoinObject.activeSelf);
			S.Do("wait 6");
			Assert.False(Counters.GemObject.activeSelf);
			for (int Idx = 0; Idx < 60 && Game.Instance.CoinsCollected == 0; Idx++)
			{
				S.KillNearest();
				S.Do("wait 1");
			}
			Assert.True(Counters.CoinObject.activeSelf);
			// The label uses N0, whole coins with the current culture's group separators.
			Assert.Equal(GameSave.Instance.GetCoins().ToString("N0"), Counters.CoinLabel.text);
			// Eleven seconds after the last pickup, the coin counter has faded out.
			S.Do("wait 11");
			Assert.False(Counters.CoinObject.activeSelf);
		}
	}

	[Fact]
	public void ReachingALevelWithARewardTableDropsItsTreasureChestAtTheLevelUpSpot()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 3);
			// Kills until the player reaches level 2, for at most 60 steps.
			for (int Idx = 0; Idx < 60 && GameSave.Instance.GetLevel() < 2; Idx++)
			{
				S.KillNearest();
				S.Do("wait 1");
			}
			Pickup Chest = System.Array.Find(Object.FindObjectsOfType<Pickup>(), P => P.name.StartsWith("TreasurechestLarge_Drop"));
			Assert.Equal(100, Chest.PickupValue);
			// The large chest is set 5 to the side of the spot.
			Assert.InRange(Chest.transform.position.x - Game.Instance.LevelUpLootTrans.position.x, 3f, 7f);
			int Coins = GameSave.Instance.GetCoins();
			S.Do("wait 6");
			// Chest tests false under Unity's truth test once the object is destroyed, which here
			// means it was collected.
			Assert.False(Chest);
			Assert.True(GameSave.Instance.GetCoins() >= Coins + 100);
		}
	}

	[Fact]
	public void UpgradableUnlockableAndCountUpgradeItemsFollowTheirRulesInTheMarketAndTheSave()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			// 1900 coins are spent exactly across the buys below, as the zero balance asserted
			// later shows.
			GameSave.Instance.AddCoins(1900);
			S.Do("click ButtonStore", "click Label - Tab1");
			// The Ember Wand stays locked until the Wand of Mortality and the Adept Wand are both owned.
			Assert.False(Session.Active("EquipItem5/ButtonBuy"));
			Assert.Contains("Have Item: Adept Wand", Game.Instance.GetInventoryItem(EmberWand).GetFullItemDesc());
			// The apprentice wand's next tier is offered; once bought, the equipped wand moves up to it and the tier after is offered.
			Assert.Contains("EquipItem1/NameLabel  [label: Adept Wand]", S.Do("list"));
			// EquipItem1 buys the Adept Wand and EquipItem3 the wand that the market test shows to
			// be the Wand of Mortality. Only the tier purchase changes the equipped wand, which is
			// why the next assert expects the Adept Wand.
			S.Do("click EquipItem1/ButtonBuy", "click EquipItem3/ButtonBuy");
			Assert.Equal(AdeptWand, GameSave.Instance.GetEquipSlot(InventoryItem.EquipmentType.MainHand));
			Assert.Contains("EquipItem1/NameLabel  [label: Master Wand]", S.Do("list"));
			S.Do("click EquipItem5/ButtonBuy");
			Assert.Equal(1, GameSave.Instance.GetItemCount(EmberWand));

			// Dog biscuits stop at five until the barrel raises their limit to ten.
			S.Do("click Label - Tab0");
			for (int Idx = 0; Idx < 5; Idx++)
				S.Do("click " + BiscuitRow + "/ButtonBuy");
			// After five biscuits the buy button is inactive.
			Assert.False(Session.Active(BiscuitRow + "/ButtonBuy"));
			S.Do("click 6. MarketButton - Biscuit Barrel/ButtonBuy");
			Assert.Contains(BiscuitRow + "/OwnedLabel  [label: 5 / 10]", S.Do("list"));
			S.Do("click MenuInv/ButtonClose");
			Assert.Equal(0, GameSave.Instance.GetCoins());

			// A restart reloads from the save, so the raised limit and the equipped wand must
			// persist.
			S.Restart();
			S.ToMainMenu();
			Assert.Equal(10, Game.Instance.GetInventoryItem(DogBiscuit).ItemCountLimit);
			Assert.Equal(AdeptWand, GameSave.Instance.GetEquipSlot(InventoryItem.EquipmentType.MainHand));
		}
	}

	[Fact]
	public void EquippedBuffsRaiseManaAndDamageAndSetEnemiesOnFire()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			GameSave.Instance.AddCoins(1500);
			S.Do("click ButtonStore", "click Label - Tab1", "click EquipItem1/ButtonBuy", "click EquipItem3/ButtonBuy");
			// With both wands bought, mana is 120; equipping the Ember Wand sets it to 100.
			Assert.Equal(120f, Game.Instance.ManaMax);
			S.Do("click EquipItem5/ButtonBuy", "click EquipItem5/ButtonEquip", "click MenuInv/ButtonClose");
			Assert.Equal(100f, Game.Instance.ManaMax);

			// The Ember Wand's +10% makes Magic Missile's 20 damage 22.
			S.ToLevel01FromMenu(Wait: 3);
			EnemyAI Zombie = S.NearestEnemy();
			S.KillNearest();
			S.Do("wait 0.5");
			// Health 30 minus 22 leaves the zombie at 8.
			Assert.Equal(8, Zombie.Health);
			// Keeps killing in half-second steps until a SetOnFire exists, then checks that it is
			// attached under an enemy.
			for (int Idx = 0; Idx < 60 && !Object.FindObjectOfType<SetOnFire>(); Idx++)
			{
				S.KillNearest();
				S.Do("wait 0.5");
			}
			Assert.True(Object.FindObjectOfType<SetOnFire>().transform.parent.GetComponent<EnemyAI>());
		}
	}

	[Fact]
	public void Level2NamesTheZombieOnItsCardAndTheMurderGolemOnItsPlate()
	{
		using (Session S = new Session())
		{
			EnemyTests.ToLevel(S, "SnowForest", 2);
			S.Do("wait 4");
			Assert.Contains("ZombieCard/Desc/LabelName  [label: Zombie]", S.Do(S.Tap(S.NearestEnemy()), "wait 1", "list"));
			S.Do("click ZombieCard/ButtonClose");
			for (int Idx = 0; Idx < 60 && !Object.FindObjectOfType<ImmortalGolem>(); Idx++)
			{
				// Kills outright until the golem appears, for at most 60 seconds.
				S.KillNearest(Outright: true);
				S.Do("wait 1");
			}
			Assert.Contains("FloatingName(Clone)/Label  [label: Xk'thar Ulm]", S.Do("wait 1", "list"));
		}
	}
}
