/*
 * Drives the game through Session's typed commands to check four things: gamepad and keyboard
 * focus moves, the action-button hint, the pause menu's cheats, and the one-time cut scene with
 * its journal replay. It also checks the notices raised by a new spell or a new enemy. Each test
 * opens its own Session, so it starts with a new save file and ends by deleting it. Results are
 * read from the text the game printed during Do and from live objects such as Game.Instance,
 * GameSave.Instance and the focus stack. The two helpers report the focused selection's name and
 * whether an enemy HUD card is shown.
 */
using UnityEngine;
using Xunit;

public class NavigationCheatNoticeTests
{
	/// <summary>
	/// Gives the selected object's name in the current focus group. It gives "" when there is no
	/// group or nothing is selected, so an empty focus fails the string assertion instead of
	/// throwing.
	/// </summary>
	static string Focused()
	{
		return InControlFocusStack.Current && InControlFocusStack.Current.Selected ? InControlFocusStack.Current.Selected.name : "";
	}

	static bool CardShown(string Name)
	{
		// activeInHierarchy also counts the parents, so a card under a hidden panel reads false; a
		// card name missing from the HUD makes the gameObject access throw.
		return Game.Instance.Hud.EnemiesUI.transform.Find(Name).gameObject.activeInHierarchy;
	}

	[Fact]
	public void DPadAndArrowKeysMoveTheFocusAndAction1PressesIt()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			// From ButtonPlay, DPadDown reaches ButtonStore and DownArrow then reaches
			// ButtonSpellBook, so both inputs move the same focus.
			S.Do("key DPadDown");
			Assert.Equal("ButtonStore", Focused());
			S.Do("key DownArrow");
			Assert.Equal("ButtonSpellBook", Focused());
			// Three ups from ButtonSpellBook end on ButtonPlay, two rows up, so the third Up at
			// the top leaves the focus where it is.
			S.Do("key UpArrow", "key DPadUp", "key UpArrow");
			Assert.Equal("ButtonPlay", Focused());
			// The half second lets the map open and take the focus, which lands on Level01;
			// Action2 then closes it and hands the focus back to ButtonPlay.
			S.Do("key Action1", "wait 0.5");
			Assert.True(Game.Instance.Hud.MenuMap.activeSelf);
			Assert.Equal("Level01", Focused());
			S.Do("key Action2", "wait 0.5");
			Assert.False(Game.Instance.Hud.MenuMap.activeSelf);
			Assert.Equal("ButtonPlay", Focused());
		}
	}

	[Fact]
	public void HintShowsOnlyInGamepadModeOnItsSelectionAndGroupStopsAtItsEnds()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			Transform Play = Object.FindObjectOfType<MainMenuUI>().transform.Find("ButtonPlay");
			// No gamepad key has been pressed yet, so the hint is hidden. DPadUp at the top keeps
			// Play selected but turns the hint on. Moving to ButtonStore hides it again.
			Assert.False(Play.Find("HintAction1").gameObject.activeSelf);
			S.Do("key DPadUp");
			Assert.True(Play.Find("HintAction1").gameObject.activeSelf);
			S.Do("key DPadDown");
			Assert.False(Play.Find("HintAction1").gameObject.activeSelf);

			// In the map, DPadLeft from Level01 stays on Level01 and DPadRight reaches Level02, so
			// the level group stops at its first entry instead of wrapping.
			S.Do("key DPadUp", "key Action1", "wait 0.5", "key DPadLeft");
			Assert.Equal("Level01", Focused());
			S.Do("key DPadRight");
			Assert.Equal("Level02", Focused());
		}
	}

	[Fact]
	public void CheatMenuFromOptionsDoesWhatEachButtonSays()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			// The options panel opened from the main menu lists no cheat button; ButtonCheats is
			// clicked later from the pause menu that Start opens inside the level.
			Assert.DoesNotContain("ButtonCheats", S.Do("click ButtonOptions", "list"));
			S.Do("click MenuPause/ButtonClose");
			S.ToLevel01FromMenu(Wait: 1);
			S.Do("key Start", "click ButtonCheats");
			// Coins are read before the cheats so the gold cheat can be checked as exactly plus
			// 1000.
			int Coins = GameSave.Instance.GetCoins();
			string Out = S.Do("click GodModeButton", "click AddGoldButton", "click UnlockSpellsButton", "click LevelUpButton", "wait 1");
			Assert.Contains("God Mode On", Out);
			float Health = Game.Instance.Health;
			// With god mode on, 10 points of fall damage leave health unchanged; after the toggle
			// prints God Mode Off, the same hit lowers it.
			Game.Instance.PlayerTakeDamage(Game.MakeDamageInfo(10, null, Game.DeathType.Fall), true);
			Assert.Equal(Health, Game.Instance.Health);
			Assert.Contains("God Mode Off", S.Do("click GodModeButton"));
			Game.Instance.PlayerTakeDamage(Game.MakeDamageInfo(10, null, Game.DeathType.Fall), true);
			Assert.True(Game.Instance.Health < Health);
			Assert.Equal(Coins + 1000, GameSave.Instance.GetCoins());
			Assert.NotNull(Game.Instance.GetSpell(2));
			Assert.Equal(2, GameSave.Instance.GetLevel());
			Assert.Null(GameObject.Find("NoMarketCostButton"));
			// Action2 closes the cheat menu and the four seconds let a zombie come in; one tap
			// must then kill it without any exception text in the output.
			S.Do("click InstaKillButton", "key Action2", "wait 4");
			EnemyAI Zombie = S.NearestEnemy();
			Assert.DoesNotContain("Exception", S.Do(S.Tap(Zombie), "wait 1"));
			Assert.True(Zombie.Health <= 0);
			// The gold and the level from the cheats survive a restart over the same save file.
			S.Restart();
			Assert.Equal(Coins + 1000, GameSave.Instance.GetCoins());
			Assert.Equal(2, GameSave.Instance.GetLevel());

			S.ToLevel01(Wait: 1);
			// Reset Game takes the saved level back to 1 and locks spell 2 again.
			S.Do("key Start", "click ButtonCheats", "click ResetGameButton", "wait 3");
			Assert.Equal(1, GameSave.Instance.GetLevel());
			Assert.Null(Game.Instance.GetSpell(2));
		}
	}

	[Fact]
	public void UnlockSpellsStepsThroughTheOrderAndStopsAtItsEnd()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 1);
			S.Do("key Start", "click ButtonCheats");
			// Eleven clicks (Idx 1 to 11) each unlock a spell without the end message; after them
			// spell 9 is unlocked, and the twelfth click reports that all are unlocked.
			for (int Idx = 1; Idx < 12; Idx++)
			{
				Assert.DoesNotContain("All spells unlocked", S.Do("click UnlockSpellsButton"));
			}
			Assert.NotNull(Game.Instance.GetSpell(9));
			Assert.Contains("All spells unlocked", S.Do("click UnlockSpellsButton"));
		}
	}

	[Fact]
	public void MovieIsPlayedOnceAndMarkedSeenAndTheJournalReplaysOnlySeenOnes()
	{
		using (Session S = new Session())
		{
			// The first entry plays the cut scene in Hidden mode and marks it seen; after a
			// restart the same level plays it with CancelOnInput.
			Assert.Contains("CutScene01.mp4 (Hidden)", S.ToLevel01(Wait: 1));
			Assert.True(GameSave.Instance.HasSeenMovie(MovieID.CutScene01));
			S.Restart();
			Assert.Contains("CutScene01.mp4 (CancelOnInput)", S.ToLevel01(Wait: 1));

			S.Do("click ButtonHudSpells");
			Assert.Contains("CutScene01.mp4 (CancelOnInput)", S.Do("click Journal/CutScene01"));
			// CutScene02 has not been seen, so its journal entry starts no movie and it stays
			// unseen.
			Assert.DoesNotContain("PlayFullScreenMovie", S.Do("click Journal/CutScene02"));
			Assert.False(GameSave.Instance.HasSeenMovie(MovieID.CutScene02));
		}
	}

	[Fact]
	public void NewSpellAndNewEnemyRaiseNoticesThatOpenTheirCards()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 1);
			// Two unlock clicks raise at least two spell notices, so InfoButton1 exists; opening
			// InfoButton0 shows SpellCard and hides that notice.
			S.Do("key Start", "click ButtonCheats", "click UnlockSpellsButton", "click UnlockSpellsButton", "key Action2");
			Transform Notices = Game.Instance.Hud.InfoUI.transform;
			Assert.NotNull(Notices.Find("InfoButton1"));
			S.Do("click NewInfo/InfoButton0");
			Assert.True(CardShown("SpellCard"));
			Assert.False(Notices.Find("InfoButton0").gameObject.activeSelf);

			// Tapping the first zombie opens its card; once closed, a new notice, InfoButton2,
			// reopens the same card.
			S.Do("wait 4");
			EnemyAI Zombie = Object.FindObjectOfType<EnemyAI>();
			S.Do(S.Tap(Zombie), "wait 1", "click ZombieCard/ButtonClose");
			Assert.False(CardShown("ZombieCard"));
			S.Do("click NewInfo/InfoButton2");
			Assert.True(CardShown("ZombieCard"));
		}
	}
}
