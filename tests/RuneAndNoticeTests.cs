/*
 * Checks three things: a level's rune piece, the spell book's paging, and the market notice raised
 * by a level up. Progress such as stars, runes and spells is written straight into GameSave or
 * Game before the level or menu is opened. Results come from the printed "list" output and from
 * the save, read again after Restart.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RuneAndNoticeTests
{
	[Fact]
	public void RuneOfTheLevelIsLabelledTappedEarnedAndSaved()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			GameSave.Instance.SetNumStars("SnowForest", 1, 0);
			S.Do("click ButtonPlay", "click SnowForest/Level02", "click Level02/TeleportButton", "wait 3", "click CancelButton", "wait 4");
			// Single below throws unless exactly one Pickup remains after the kill and the
			// six-second wait.
			Game.Instance.TutorialSetStarDropPct(0f);
			S.KillNearest(Outright: true);
			S.Do("wait 6");
			Pickup Rune = Object.FindObjectsOfType<Pickup>().Single();
			Assert.Equal(1, Rune.RunePrefab.RuneID);
			Assert.Contains("FloatingName(Clone)/Label  [label: Rune Piece]", S.Do("list"));
			Assert.False(Game.Instance.EarnedRuneStar);

			// One tap picks up the rune. That sets EarnedRuneStar, saves rune 0 of SnowForest and
			// removes its floating label.
			S.Do(S.Tap(Rune), "wait 0.1");
			Assert.True(Game.Instance.EarnedRuneStar);
			Assert.True(GameSave.Instance.IsRuneUnlocked("SnowForest", 0));
			Assert.DoesNotContain("Rune Piece", S.Do("list"));
			// The ten-second wait after clearing lets the end screen save the result, which the
			// restart below reads back: one rune of seven and three stars.
			S.ClearLevel(Outright: true);
			S.Do("wait 10");

			S.Restart();
			S.ToMainMenu();
			Assert.Contains("Runes/RuneAmountLabel  [label: 1/7]", S.Do("click SkipTop/Button - SkipTutorial", "click ButtonPlay", "list"));
			Assert.Equal(3, GameSave.Instance.GetNumStars("SnowForest", 1));
		}
	}

	[Fact]
	public void SpellBookPagesToEveryUnlockedSpell()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			// Passing true also finds spells on inactive children, so every spell in the settings
			// is unlocked.
			foreach (Spell Sp in Game.Instance.Settings.GetComponentsInChildren<Spell>(true))
				Game.Instance.UnlockSpell(Sp, true);
			string First = S.Do("click ButtonSpellBook", "list");
			string Second = S.Do("click ButtonNextPage", "list");
			string Third = S.Do("click ButtonNextPage", "list");
			// Every spell name must appear on one of the three pages. The third page has no next
			// button, and Chain Lightning is gone after paging back to the second.
			foreach (Spell Sp in Game.Instance.Settings.GetComponentsInChildren<Spell>(true))
				Assert.Contains("Spells/" + Sp.SpellName + "/SpellName  [label: " + Sp.SpellName + "]", First + Second + Third);
			Assert.DoesNotContain("MenuSpells/ButtonNextPage", Third);
			Assert.DoesNotContain("Spells/Chain Lightning", S.Do("click ButtonPrevPage", "list"));
		}
	}

	[Fact]
	public void ItemUnlockedByLevelRaisesANoticeThatOpensTheMarket()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 1);
			S.Do("key Start", "click ButtonCheats", "click LevelUpButton", "key Action2", "wait 1");
			// Single throws unless the level up raised exactly one notice of the Item type.
			NewInfoButton Notice = Game.Instance.Hud.InfoUI.GetComponentsInChildren<NewInfoButton>().Single(Info => Info.InfoType == NewInfoType.Item);
			S.Do("click NewInfo/" + Notice.name);
			Assert.True(Game.Instance.Hud.MenuInv.activeSelf);
			Assert.False(Notice.gameObject.activeSelf);
		}
	}
}
