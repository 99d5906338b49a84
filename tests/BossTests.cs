/*
 * Drives the Dark Wizard's level through a Session and checks the boss rules against the Game and
 * GameSave singletons that the session's clicks act on. ToWizardLevel seeds the save with stars,
 * runes, the wand and seen enemy cards, then walks the menus to the level. Hit gives each fight
 * its unit of attack: a tap on the target, then the Magic Missile stroke. The tests then check the
 * wizard's castle post and his death cut scene, the golem's immortality against when the wand was
 * equipped, the stars earned for each health value, and a taunt's delay.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BossTests
{
	/// <summary>
	/// Four points on one horizontal line, the same gesture EnemyTests names MagicMissile.
	/// </summary>
	const string Stroke = "stroke 300,300 400,300 500,300 600,300";

	// From the map to DarkForest level 10 (the Dark Wizard's), with the Wand of Mortality owned and, if asked, equipped.
	static void ToWizardLevel(Session S, bool EquipWand)
	{
		S.ToMainMenu();
		// Every level of both maps gets a star and all seven runes are unlocked before any click,
		// so the route to Level10 never depends on play done earlier in the session.
		foreach (string Map in new[] { "SnowForest", "DarkForest" })
			for (int Idx = 0; Idx < 10; Idx++)
				GameSave.Instance.SetNumStars(Map, Idx, 1);
		for (int Rune = 0; Rune < 7; Rune++)
			GameSave.Instance.UnlockRune("SnowForest", Rune);
		// The same GUID that ItemMarketSpellBookTests names WandOfMortality.
		InventoryItem Wand = Game.Instance.GetInventoryItem("3e9b1c7a-5d2f-4a8e-b6c1-7f0d2a9e4c58");
		GameSave.Instance.AddItem(Wand, 1, "test");
		// Seen before, so no enemy card pauses the level when they appear.
		GameSave.Instance.SetSeenEnemyInfo(EnemyAI.EnemyType.DarkWizard);
		GameSave.Instance.SetSeenEnemyInfo(EnemyAI.EnemyType.RockGolem);
		if (EquipWand)
			Game.Instance.SetEquipSlot(InventoryItem.EquipmentType.MainHand, Wand.UID);
		// The final wait lets the level load and the enemies appear before the caller looks for
		// them.
		S.Do("click ButtonPlay", "click ToDarkForest", "click DarkForest/Level10", "click Level10/TeleportButton", "wait 5");
	}

	// Taps the enemy and strokes Magic Missile at it.
	static string Hit(Session S, Component Enemy)
	{
		// The tap lands one unit above the enemy's pivot so that it hits the body, and the 0.6 s
		// wait lets the missile arrive. The returned output carries the log lines that some
		// asserts search.
		return S.Do(S.Tap(Enemy.transform.position + Vector3.up), Stroke, "wait 0.6");
	}

	static UILabel GolemName()
	{
		// Takes the first label whose parent's name begins with FloatingName, the golem's name
		// plate. First throws if no plate exists yet.
		return Game.Instance.SpellMan.GetComponentsInChildren<UILabel>().First(L => L.transform.parent.name.StartsWith("FloatingName"));
	}

	[Fact]
	public void DarkWizardFightsFromHisCastleAndKillingHimTeleportsToVictory()
	{
		using (Session S = new Session())
		{
			ToWizardLevel(S, false);
			DarkWizard Wizard = Object.FindObjectOfType<DarkWizard>();
			// The wizard sits two levels below the castle location object, not directly under it.
			Assert.Equal("CastleLoc01", Wizard.transform.parent.parent.name);
			Assert.True(Game.Instance.DarkWizardLevel);
			Assert.Equal(0, Game.Instance.EnemiesTotal);
			Assert.True(Object.FindObjectOfType<ImmortalGolem>());
			// After four seconds the castle has already taken damage, which the fight needs to
			// pass.
			S.Do("wait 4");
			Assert.True(Game.Instance.Health < Game.Instance.HealthMax);

			// At most 20 hits; the loop ends early once his health reaches 0.
			for (int Idx = 0; Idx < 20 && Wizard.Health > 0; Idx++)
				Hit(S, Wizard);
			Assert.True(Game.Instance.DarkWizardKilled);
			string Out = S.Do("wait 20");
			Assert.Contains("CutScene07", Out);
			Assert.True(Game.Instance.GameOverUI.activeSelf);
			// Level10 is index 9, because the indexes count from 0.
			Assert.Equal(3, GameSave.Instance.GetNumStars("DarkForest", 9));
		}
	}

	[Fact]
	public void GolemIsMortalOnlyWhenTheWandOfMortalityIsEquippedBeforeItAppears()
	{
		using (Session S = new Session())
		{
			ToWizardLevel(S, false);
			EnemyAI Golem = Object.FindObjectOfType<ImmortalGolem>().GetComponent<EnemyAI>();
			Assert.Equal("Xk'thar Ulm", GolemName().text);
			int Health = Golem.Health;
			// Away from the wizard, whose shield would take the hits.
			S.Do("wait 4");
			// Two hits do not strip a shield or lower health, because the golem is immortal while
			// the wand is not worn.
			Hit(S, Golem);
			Hit(S, Golem);
			Assert.Equal(0, Golem.Shield);
			Assert.Equal(Health, Golem.Health);

			// Equipped after the golem appeared, the wand's impact reaches it but cannot undo its immortality.
			Game.Instance.SetEquipSlot(InventoryItem.EquipmentType.MainHand, "3e9b1c7a-5d2f-4a8e-b6c1-7f0d2a9e4c58");
			Assert.Contains("Sending OnMortality to : RockGolem", Hit(S, Golem));
			Hit(S, Golem);
			Assert.True(Golem.Immortal);
			Assert.Equal(Health, Golem.Health);

			// Reloads the same level, index 9, this time with the wand worn before the golem
			// appears. The plate then reads "Immortal Golem" rather than the name it had before.
			Game.Instance.LoadLevel("DarkForest", 9);
			S.Do("wait 5");
			Golem = Object.FindObjectOfType<ImmortalGolem>().GetComponent<EnemyAI>();
			Assert.Equal("Immortal Golem", GolemName().text);
			Hit(S, Golem);
			Assert.False(Golem.Immortal);
			Assert.Equal("Mortal Golem", GolemName().text);
			S.Do("wait 4");
			Hit(S, Golem);
			Hit(S, Golem);
			Assert.True(Golem.Health < Health);
		}
	}

	[Fact]
	public void WizardStarsFollowHisHealthAndTauntsShowAfterTheirDelay()
	{
		using (Session S = new Session())
		{
			ToWizardLevel(S, false);
			DarkWizard Wizard = Game.Instance.DarkWizard;
			// Each pair is {wizard health, stars}. The asserts put the edges between 80 and 79 (0
			// to 1 star) and between 40 and 39 (1 to 2 stars), with 3 stars only at 0.
			foreach (int[] Case in new[] { new[] { 100, 0 }, new[] { 80, 0 }, new[] { 79, 1 }, new[] { 40, 1 }, new[] { 39, 2 }, new[] { 0, 3 } })
			{
				Wizard.Health = Case[0];
				Assert.Equal(Case[1], Game.Instance.StarsEarned);
			}
			Wizard.Health = 100;

			// The wizard leaves, so only the taunt below speaks.
			Wizard.gameObject.SetActive(false);
			UILabel Popup = Game.Instance.Hud.HeadPopupLabel;
			Popup.text = "";
			GameObject Taunt = new GameObject("Taunt");
			// The object is created inactive so that Message and Delay are set before
			// SetActive(true) enables the taunt.
			Taunt.SetActive(false);
			DarkWizardTaunt Words = Taunt.AddComponent<DarkWizardTaunt>();
			Words.Message = "You will fall!";
			Words.Delay = 0.5f;
			Taunt.SetActive(true);
			// After 0.3 s, short of the 0.5 s delay, nothing is shown; 0.4 s later, 0.7 s in all,
			// the message is up.
			S.Do("wait 0.3");
			Assert.Equal("", Popup.text);
			S.Do("wait 0.4");
			Assert.Equal("You will fall!", Popup.text);
			Popup.text = "";
			Taunt.SetActive(false);
			// Re-enabled with an empty message, the taunt leaves the popup blank even after a full
			// second.
			Words.Message = "";
			Taunt.SetActive(true);
			S.Do("wait 1");
			Assert.Equal("", Popup.text);
		}
	}
}
