/*
 * Plays SnowForest level 1's tutorial and the mini game started from that level's end screen.
 * Popup reads the tutorial's current text, and PlayToLevelEnd uses it to decide between tapping a
 * pickup and killing. ToMiniGame wins the level and opens the mini game. TapBranch turns a path
 * name into a tap on its marker. The tutorial tests check pausing, what advances each step, and
 * what the save keeps across Restart. The mini game tests check branches, the ambush and its
 * checkpoint, the siege weapons, the castle stop, and the results and loot.
 */
using UnityEngine;
using Xunit;

public class TutorialAndMiniGameTests
{
	static string Popup()
	{
		GameObject Label = GameObject.Find("TutorialPopup/Label");
		// Gives "" when the label is missing or hidden, so it can be compared as a plain string.
		return Label && Label.activeInHierarchy ? Label.GetComponent<UILabel>().text : "";
	}

	[Fact]
	public void TutorialInFirstLevelAdvancesOnTapStrokeAndPickup()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(DeclineTutorial: false);
			// Accepting the tutorial shows a modal dialog and pauses the game.
			Assert.True(GameObject.Find("ModalDialog") && Game.Instance.Paused);
			S.Do("click ConfirmButton", "wait 8");
			Assert.Equal("Tap to select the enemy", Popup());
			Assert.True(Game.Instance.Paused);
			EnemyAI First = S.NearestEnemy();

			// Tapping the enemy moves the tutorial to the swipe step and allows casting; up to six
			// missile strokes, one second apart, must kill it.
			S.Do(S.Tap(First), "wait 1");
			Assert.StartsWith("Diagonally swipe", Popup());
			Assert.True(Game.Instance.CanCastSpells);
			for (int Idx = 0; Idx < 6 && First.Health > 0; Idx++)
				S.Do("stroke 300,300 400,300 500,300 600,300", "wait 1");
			Assert.True(First.Health <= 0);
			S.Do("wait 3");
			Assert.Equal("Tap the mana orb to add it to your reserve", Popup());
			Assert.True(Game.Instance.Paused);
			// Tapping the mana orb counts one mana pickup, unpauses the game and clears the popup.
			S.Do(S.Tap(Pickup.FindType("Mana")), "wait 1");
			Assert.Equal(1, Game.Instance.ManaPickups);
			Assert.False(Game.Instance.Paused);
			Assert.Equal("", Popup());
		}
	}

	// Kills the waves nearest first; taps the pickup a tutorial step points at.
	static void PlayToLevelEnd(Session S)
	{
		// At most 200 rounds, stopping once the end screen's MiniGameButton exists.
		for (int Idx = 0; Idx < 200 && !GameObject.Find("MiniGameButton"); Idx++)
		{
			string Text = Popup();
			// A popup naming the mana orb or a star picks that pickup to tap; with no such text,
			// or no matching pickup, the nearest enemy is attacked.
			Pickup Drop = Text.Contains("mana orb") ? Pickup.FindType("Mana") : Text.Contains("star") ? Pickup.FindType("Star") : null;
			if (Drop)
				S.Do(S.Tap(Drop));
			else
				S.KillNearest();
			S.Do("wait 1");
		}
	}

	[Fact]
	public void TutorialPlayedToLevelEndIsSavedAndNotAskedAgain()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(DeclineTutorial: false);
			S.Do("click ConfirmButton", "wait 8");
			PlayToLevelEnd(S);
			// Completion is saved; after a restart, level 1 neither asks about the tutorial nor
			// loads its object.
			Assert.True(GameSave.Instance.GetTutorialComplete("TutorialSnowForest01"));
			S.Restart();
			S.ToLevel01(DeclineTutorial: false);
			Assert.False(GameObject.Find("ModalDialog") || Game.Instance.Paused);
			Assert.False(GameObject.Find("TutorialSnowForest01"));
		}
	}

	// Declining is kept per level and written at the next save; it is not a completion.
	[Fact]
	public void DecliningSkipsTheTutorialOnceSavedAndIsNotACompletion()
	{
		using (Session S = new Session())
		{
			S.ToLevel01();
			Assert.False(Game.Instance.Paused);
			// Declining is recorded for this level's scene name only.
			Assert.True(GameSave.Instance.GetSkipTutorial("w_sm_level01") && !GameSave.Instance.GetSkipTutorial("w_sm_level02"));
			S.Restart();
			S.ToLevel01(DeclineTutorial: false);
			Assert.True(GameObject.Find("ModalDialog"));
			// Declining and then playing to the end saves no completion, yet the next run does not
			// ask again.
			S.Do("click CancelButton", "wait 5");
			PlayToLevelEnd(S);
			Assert.False(GameSave.Instance.GetTutorialComplete("TutorialSnowForest01"));
			S.Restart();
			S.ToLevel01(DeclineTutorial: false);
			Assert.False(GameObject.Find("ModalDialog") || Game.Instance.Paused);
		}
	}

	// Wins level 1 and, once the end screen has saved the result, clicks its mini game button.
	static void ToMiniGame(Session S)
	{
		S.ToLevel01(Wait: 5);
		S.ClearLevel();
		// The eight seconds let the end screen finish counting and saving before its button is
		// clicked.
		S.Do("wait 8", "click MiniGameButton", "wait 3");
	}

	// The direction marker of the branch that starts the named path.
	static string TapBranch(Session S, string PathName)
	{
		foreach (MiniGamePathSelect Select in MiniGamePathSelect.AllPathSelect)
			if (Select.Path.name == PathName)
				return S.Tap(Select);
		// "tap 0,0" is the line returned when no marker belongs to the named path.
		return "tap 0,0";
	}

	[Fact]
	public void MiniGameFromLevelEndPlaysWithTapsAndSavesResultsAndRewards()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 5);
			S.ClearLevel();
			// At "VICTORY!" the stars are still being counted: the button shows with the map button once the result is saved.
			S.Do("click MiniGameButton", "wait 1");
			// Clicked too early the button does nothing, and the level scene is still loaded.
			Assert.Equal("w_sm_level01", Application.loadedLevelName);
			S.Do("wait 7", "click MiniGameButton", "wait 3");
			Assert.Equal("MiniGame_Loader", Application.loadedLevelName);
			Assert.Equal(1f, Time.timeScale);
			int Coins = GameSave.Instance.GetCoins();
			GameSettings Settings = Game.Instance.Settings;
			// Winning the level has already paid at least the three star rewards.
			Assert.True(Coins >= Settings.StarCoins01 + Settings.StarCoins02 + Settings.StarCoins03);
			S.Do("wait 3", "tap 5,5", "wait 1");
			MiniGameCaravan Caravan = MiniGame.Instance.Caravan;
			// The run starts on Path01 with three branch markers.
			Assert.Equal("Path01", Caravan.Spline.name);
			Assert.Equal(3, MiniGamePathSelect.AllPathSelect.Count);
			// After the right branch and fifteen seconds, the results show, the game is paused,
			// and 50 coins are added to the save.
			S.Do(TapBranch(S, "PathRight"), "wait 15");
			Assert.Equal("PathRight", Caravan.Spline.name);
			Assert.Empty(MiniGamePathSelect.AllPathSelect);
			Assert.True(GameObject.Find("Results") && Game.Instance.Paused);
			Assert.Equal("50", GameObject.Find("Results/LabelCoins").GetComponent<UILabel>().text);
			Assert.Equal(Coins + 50, GameSave.Instance.GetCoins());
			S.Do("click ButtonMainMenu", "wait 1");
			Assert.Equal("MainMenu", Application.loadedLevelName);
			S.Restart();
			// After a restart the mini game's totals, the coins and the level's three stars are
			// all read back from the save file.
			Assert.Equal(50, MiniGameSave.Instance.GetTotalCoins());
			Assert.Equal(2, MiniGameSave.Instance.GetTotalGems());
			Assert.Equal(Coins + 50, GameSave.Instance.GetCoins());
			Assert.Equal(3, GameSave.Instance.GetNumStars("SnowForest", 0));
		}
	}

	// The reward's treasure is picked up before the results, which count it among the five.
	[Fact]
	public void MiniGameTreasureFoundInARunShowsOnTheResults()
	{
		using (Session S = new Session())
		{
			ToMiniGame(S);
			S.Do("wait 3");
			S.Do(TapBranch(S, "PathRight"), "wait 17");
			Assert.Equal(1, MiniGame.Instance.GetTreasureCount());
			Assert.Equal("1 / 5", GameObject.Find("Results/LabelTreasureFound").GetComponent<UILabel>().text);
			Assert.True(Session.Active("TreasureGrid/Treasure0") && !Session.Active("TreasureGrid/Treasure1"));
		}
	}

	[Fact]
	public void MiniGameAmbushFailsOnItsCountdownAndTheCheckpointRestoresProgress()
	{
		using (Session S = new Session())
		{
			ToMiniGame(S);
			S.Do("wait 3");
			S.Do(TapBranch(S, "PathLeft"), "wait 5");
			MiniGameCaravan Caravan = MiniGame.Instance.Caravan;
			// Five seconds into the left branch an ambush is running. Its checkpoint lies on
			// PathLeft, after 0.1 and before the caravan's position.
			Assert.True(MiniGame.Instance.CurrentAmbush);
			float CheckPoint = MiniGame.Instance.CheckPointPosition;
			Assert.Equal("PathLeft", MiniGame.Instance.CheckPointPath.name);
			Assert.True(CheckPoint > 0.1f && CheckPoint < Caravan.ElapsedTime);
			// Twelve more seconds without action fail the ambush: the retry dialog shows and every
			// enemy is gone.
			S.Do("wait 12");
			Assert.True(GameObject.Find("RetryDialog"));
			Assert.Null(MiniGame.Instance.CurrentAmbush);
			Assert.Empty(EnemyAI.AllEnemies);

			// Retry leaves 2 lives and puts the caravan back at the checkpoint, within 0.01.
			S.Do("click ButtonRetry");
			Assert.Equal(2, MiniGame.Instance.NumLives);
			Assert.False(GameObject.Find("RetryDialog"));
			Assert.Equal("PathLeft", Caravan.Spline.name);
			Assert.InRange(Caravan.ElapsedTime, CheckPoint, CheckPoint + 0.01f);
			S.Do("wait 3");
			Assert.True(MiniGame.Instance.CurrentAmbush);
			// Up to 20 rounds: Gryph01 is clicked while the danger timer runs, otherwise the round
			// only waits.
			for (int Idx = 0; Idx < 20 && MiniGame.Instance.CurrentAmbush; Idx++)
				S.Do(MiniGame.Instance.DangerTimer > 0 ? "click ButtonGryph01" : "wait 0.5", "wait 0.5");
			Assert.Null(MiniGame.Instance.CurrentAmbush);
			Assert.Equal(3, MiniGame.Instance.NumLives);
			S.Do("wait 2");
			// With the ambush over and 3 lives, the caravan moves past 0.4.
			Assert.True(Caravan.ElapsedTime > 0.4f);
		}
	}

	// The live enemy that a tap would pick: the ambush's nearest.
	static EnemyAI LiveEnemy()
	{
		foreach (EnemyAI Enemy in EnemyAI.AllEnemies)
			if (Enemy.Health > 0)
				return Enemy;
		return null;
	}

	[Fact]
	public void MiniGameSiegeWeaponsThrowAtTheTargetAndSpendNothingWithoutOne()
	{
		using (Session S = new Session())
		{
			ToMiniGame(S);
			// No enemy yet: the hammer has no target, so its meter is not spent.
			float Meter = MiniGame.Instance.MeterGabe;
			S.Do("click ButtonGabe02");
			Assert.True(MiniGame.Instance.MeterGabe >= Meter);
			S.Do("wait 3");
			S.Do(TapBranch(S, "PathLeft"), "wait 5");
			EnemyAI First = LiveEnemy();
			// The hammer kills the first enemy within 1.5 seconds.
			S.Do("click ButtonGabe02", "wait 1.5");
			Assert.True(First.Health <= 0);
			S.Do("wait 2");
			EnemyAI Second = LiveEnemy();
			float Health = Second.Health;
			// The tap selects the second enemy, and the gryphon's explosion takes exactly the
			// settings' damage from it.
			S.Do(S.Tap(Second), "click ButtonGryph02", "wait 1.5");
			Assert.Equal(Health - MiniGame.Instance.Settings.GryphExplosionDamage, Second.Health);
		}
	}

	[Fact]
	public void MiniGameCastlePathStopsAtLorlanixWhoDropsLootThenTheCastleTeleportsAway()
	{
		using (Session S = new Session())
		{
			ToMiniGame(S);
			S.Do("wait 3");
			S.Do(TapBranch(S, "PathCastle"), "wait 6");
			MiniGame Mini = MiniGame.Instance;
			// The caravan's stopping point is kept. The castle hangs under CastleSpot and Lorlanix
			// under the castle, turned within one degree of yaw to face the caravan.
			float Stopped = Mini.Caravan.ElapsedTime;
			Assert.Equal("CastleSpot", Mini.Castle.transform.parent.name);
			Assert.Equal(Mini.Castle.transform, Mini.Lorlanix.transform.parent);
			Assert.Equal(Quaternion.LookRotation(Mini.Caravan.transform.position - Mini.Lorlanix.transform.position).eulerAngles.y, Mini.Lorlanix.DesiredRotation.eulerAngles.y, 1);
			// A tap on empty ground picks nothing; the stop waits out the dialog and the teleport.
			S.Do("tap 5,5", "wait 5");
			// Five seconds later the caravan has not moved, the castle is still shown and the
			// results are not up.
			Assert.Equal(Stopped, Mini.Caravan.ElapsedTime);
			Assert.True(Mini.Castle.gameObject.activeSelf && !GameObject.Find("Results"));
			S.Do("wait 7");
			// Seven seconds later the castle is hidden and the results show 30 coins.
			Assert.False(Mini.Castle.gameObject.activeSelf);
			Assert.True(GameObject.Find("Results"));
			Assert.Equal("30", GameObject.Find("Results/LabelCoins").GetComponent<UILabel>().text);
		}
	}

	// The mini game's own instance lives with its scene: while it runs enemies drop no loot, after it they do again.
	[Fact]
	public void MiniGameEnemiesDropNoLootAndLevelEnemiesDoAgainAfterIt()
	{
		using (Session S = new Session())
		{
			ToMiniGame(S);
			S.Do("wait 3");
			S.Do(TapBranch(S, "PathLeft"), "wait 5");
			// Up to 20 rounds of the hammer, one second apart, until the ambush ends; its two
			// kills leave no pickups.
			for (int Idx = 0; Idx < 20 && MiniGame.Instance.CurrentAmbush; Idx++)
				S.Do("click ButtonGabe02", "wait 1");
			Assert.Equal(2, Game.Instance.EnemiesKilled);
			Assert.Empty(Object.FindObjectsOfType<Pickup>());
			// Fifteen seconds reach the results; the main menu's tutorial skip comes before level
			// 1 is entered again.
			S.Do("wait 15", "click ButtonMainMenu", "wait 2", "click SkipTop/Button - SkipTutorial");
			S.ToLevel01FromMenu(Wait: 5);
			// Mana comes only from the zombies' own loot here.
			for (int Idx = 0; Idx < 30 && !Pickup.FindType("Mana"); Idx++)
			{
				S.KillNearest(Outright: true);
				S.Do("wait 0.5");
			}
			Assert.True(Pickup.FindType("Mana"));
		}
	}
}
