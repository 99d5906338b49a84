using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
	[Fact]
	public void MapTeleportsToTheLevelAndDarkForestTenNeedsItsItem()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 3);
			Assert.Equal("w_sm_level01", Application.loadedLevelName);
			Assert.True(Game.Instance.InGame);
			Assert.Equal(7, Game.Instance.EnemiesTotal);

			S.Do("click ButtonHudPause", "click MenuPause/ButtonClose", "click ButtonHudPause", "click ButtonClose");
			Assert.Equal("w_sm_level01", Application.loadedLevelName);

			// Quit goes back to the main menu, open on the level's map.
			S.Do("click ButtonHudPause", "click ButtonQuit", "wait 2");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.True(Game.Instance.Hud.IsMenuOpen(HudUI.MenuType.Map));
			foreach (string Map in new[] { "SnowForest", "DarkForest" })
				for (int Idx = 0; Idx < 10; Idx++)
					GameSave.Instance.SetNumStars(Map, Idx, 1);
			for (int Rune = 0; Rune < 7; Rune++)
				GameSave.Instance.UnlockRune("SnowForest", Rune);
			GameSave.Instance.SaveGame();
			S.Restart();
			S.ToMainMenu();
			S.Do("click SkipTop/Button - SkipTutorial");
			Assert.DoesNotContain("Exception", S.Do("click ButtonPlay", "click SnowForest/Level03"));
			Assert.True(GameObject.Find("Level03/TeleportButton"));
			S.Do("click ToDarkForest", "click DarkForest/Level10", "click Level10/TeleportButton", "wait 3");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			Assert.True(GameObject.Find("RequiredMsgBox"));
			InventoryItem Wand = Game.Instance.GetInventoryItem(Object.FindObjectsOfType<MapIconUI>().First(I => I.LevelID == 10).RequiredItem.UID);
			GameSave.Instance.AddItem(Wand, 1, "test");
			S.Do("click Level10/TeleportButton", "wait 3");
			Assert.Equal("w_df_level10", Application.loadedLevelName);
		}
	}

	[Fact]
	public void ClearingLevelOneWinsWithStarsXpAndCoinsSaved()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 3);
			int Coins = GameSave.Instance.GetCoins();
			S.ClearLevel(Seconds: 90);
			string Out = S.Do("wait 10");
			Assert.Equal(7, Game.Instance.EnemiesKilled);
			Assert.Equal(3, GameSave.Instance.GetNumStars("SnowForest", 0));
			Assert.Equal(0, GameSave.Instance.GetNumStars("SnowForest", 1));
			GameSettings Set = Game.Instance.Settings;
			Assert.Equal(Coins + Set.StarCoins01 + Set.StarCoins02 + Set.StarCoins03 + Game.Instance.CoinsCollected, GameSave.Instance.GetCoins());
			Assert.True(Game.Instance.XpEarned > 0);
			Assert.True(Game.Instance.Hud.GameOverObj.transform.Find("MapButton").gameObject.activeSelf);
			S.Do("click MapButton", "wait 2");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			S.Restart();
			S.Do("wait 1");
			Assert.Equal(3, GameSave.Instance.GetNumStars("SnowForest", 0));
		}
	}

	[Fact]
	public void HudPausesAndFastForwardsAndDeathResurrectsForGemsOrEndsTheGame()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 3);
			S.Do("click ButtonHudPause");
			Assert.True(Game.Instance.Paused);
			Assert.Equal(0f, Time.timeScale);
			S.Do("click MenuPause/ButtonClose");
			Assert.False(Game.Instance.Paused);
			Assert.Equal(1f, Time.timeScale);
			S.Do("click FastForwardButton", "click FastForwardButton");
			Assert.Equal(4f, Time.timeScale);
			S.Do("click FastForwardButton", "click FastForwardButton");
			Assert.Equal(1f, Time.timeScale);

			S.Do("wait 60");
			Assert.Equal(0f, Game.Instance.Health);
			Assert.True(Game.Instance.ResurrectObj.activeSelf);
			Assert.Equal(0f, Time.timeScale);
			Assert.False(Game.Instance.ResurrectObj.transform.Find("IAPPanel").gameObject.activeSelf);
			S.Do("click ButtonBuyGems");
			Assert.Equal(0f, Game.Instance.Health);
			Assert.True(Game.Instance.ResurrectObj.transform.Find("IAPPanel").gameObject.activeSelf);
			GameSave.Instance.AddGems(1);
			S.Do("click ButtonBuyGems");
			Assert.Equal(Game.Instance.HealthMax * Game.Instance.Settings.ResurrectHealthPct, Game.Instance.Health);
			Assert.Equal(0, GameSave.Instance.GetGems());
			Assert.False(Game.Instance.Paused);

			S.Do("wait 60", "click Resurrect/ButtonClose", "wait 5");
			Assert.True(Game.Instance.GameOverUI.activeSelf);
			Assert.Equal("FAILURE!", Game.Instance.GameOverUI.GetComponent<GameOverUI>().ResultLabel.text);
			Assert.Equal(-1, GameSave.Instance.GetNumStars("SnowForest", 1));
		}
	}
}
