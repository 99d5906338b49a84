/*
 * Casts spells by drawing strokes in SnowForest level 1. It checks each spell's counters (casts,
 * out of mana, refused on cooldown), its mana cost, its damage, and steering the tornado by tilt
 * and stick. It also covers loot drops and pickup rules, a timed buff, and spells taught by a
 * level drop and by the seventh snow rune. Most tests wait five seconds and close the first
 * zombie's card, so later taps only select a target. MagicMissile is the same stroke that
 * Session.KillNearest draws.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class SpellAndLootTests
{
	/// <summary>
	/// Four points along a horizontal line at y 300, from x 300 to x 600.
	/// </summary>
	const string MagicMissile = "stroke 300,300 400,300 500,300 600,300";

	// In level 1: the first zombie's info card seen and closed.
	static void SeeZombieCard(Session S)
	{
		// The first tap on a zombie opens its info card; closing it here keeps that card from
		// catching later taps.
		S.Do(S.Tap(Zombie()), "wait 1", "click ZombieCard/ButtonClose");
	}

	static EnemyAI Zombie()
	{
		// First throws when no enemy has health left.
		return Object.FindObjectsOfType<EnemyAI>().First(E => E.Health > 0);
	}

	[Fact]
	public void StrokeCastsMagicMissileOnTheSelectedZombie()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 5);
			SeeZombieCard(S);
			Spell Missile = Game.Instance.GetSpell(1);
			EnemyAI Enemy = Zombie();
			float Mana = Game.Instance.ManaCur;
			// The tap selects the target before the stroke. The cast costs between 9 and 10 mana,
			// which allows for regeneration during the stroke.
			Assert.Contains("Matched Spell Magic Missile", S.Do(S.Tap(Enemy), MagicMissile));
			Assert.Equal(1, Missile.StatCast);
			Assert.InRange(Game.Instance.ManaCur, Mana - 10, Mana - 9);
			Assert.True(Missile.CooldownPct > 0);

			// Still cooling down: recognised, not cast.
			S.Do(MagicMissile);
			Assert.Equal(1, Missile.StatCast);
			// The repeated stroke is refused and counted in StatCD, not StatCast; after a second
			// the single missile has left the zombie at 10 health.
			Assert.Equal(1, Missile.StatCD);
			S.Do("wait 1");
			Assert.Equal(10, Enemy.Health);
		}
	}

	[Fact]
	public void UnknownStrokeTooLittleManaAndGlobalCooldownCastNothing()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 5);
			SeeZombieCard(S);
			Spell Missile = Game.Instance.GetSpell(1);
			EnemyAI Enemy = Zombie();
			// The square stroke prints its gesture line but matches no spell.
			string Out = S.Do(S.Tap(Enemy), "stroke 300,300 400,300 400,400 300,400");
			Assert.Contains("InputGesture:  064", Out);
			Assert.DoesNotContain("Matched", Out);

			// With 5 mana the missile stroke is counted as out of mana and not cast.
			Game.Instance.ManaCur = 5;
			S.Do(MagicMissile);
			Assert.Equal(1, Missile.StatOOM);
			Assert.Equal(0, Missile.StatCast);

			Game.Instance.ManaCur = 100;
			// Under the cooldown debuff the slot button is refused and its cooldown fill reads 1
			// to one decimal place; two seconds later the same click casts.
			Game.Instance.ApplyCooldownDebuf(2);
			S.Do("click ButtonSpellSlot01");
			Assert.Equal(1, Missile.StatCD);
			Assert.Equal(1f, Game.Instance.Hud.ButtonSpellSlot01.GetComponent<SpellButton>().Cooldown.fillAmount, 1);
			S.Do("wait 2", "click ButtonSpellSlot01", "wait 1");
			Assert.Equal(1, Missile.StatCast);
			Assert.Equal(10, Enemy.Health);
		}
	}

	[Fact]
	public void EachSpellOfTheDataIsDrawnAndDoesItsWork()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 5);
			SeeZombieCard(S);
			Assert.NotNull(Session.UnlockInSlot(Game.SpellType.Holy).GetComponent<SpellShieldBreaker>());
			Assert.NotNull(Session.UnlockInSlot(Game.SpellType.NightShield).GetComponent<SpellNightShield>());
			// Pairs of spell ID and stroke, read two at a time by the loop below.
			string[] Strokes = {
				"2", "stroke 300,300 400,300 400,400 500,400",
				"3", "stroke 300,300 300,400 300,500 300,600",
				"4", "stroke 300,300 400,300 400,200 300,200 300,300",
				"6", "stroke 300,300 300,400 400,400 400,500",
				"7", "stroke 300,300 400,300 400,400 300,400 300,300",
				"9", "stroke 300,300 400,200 500,300 600,200",
			};
			for (int Idx = 0; Idx < Strokes.Length; Idx += 2)
			{
				Spell Sp = Session.UnlockInSlot(int.Parse(Strokes[Idx]));
				// Object.Destroy takes effect at the end of the frame, so the short wait removes
				// the old drops before the next cast.
				foreach (Pickup Drop in Object.FindObjectsOfType<Pickup>())
					Object.Destroy(Drop.gameObject);
				S.Do("wait 0.1");
				// Picks the enemy with the most health, so the target is alive and its damage can
				// be measured.
				EnemyAI Enemy = Object.FindObjectsOfType<EnemyAI>().OrderBy(E => -E.Health).First();
				int Before = Enemy.Health;
				// Mana is refilled before each cast so that none is refused for lack of mana.
				Game.Instance.ManaCur = 100;
				Assert.Contains("Matched Spell " + Sp.SpellName, S.Do(S.Tap(Enemy), Strokes[Idx + 1]));
				// Area spells and the fire wall wait for the ring: a tap places it, a drag draws the wall.
				Vector3 Pos = Camera.main.WorldToScreenPoint(Enemy.transform.position);
				// The fire wall is drawn as five points, 15 pixels apart from x minus 30 to x plus
				// 30, at the enemy's screen height; other spells get one tap on the enemy.
				S.Do(Sp.IsFireWall ? string.Format(CultureInfo.InvariantCulture, "stroke {0:0},{1:0} {2:0},{1:0} {3:0},{1:0} {4:0},{1:0} {5:0},{1:0}", Pos.x - 30, Pos.y, Pos.x - 15, Pos.x, Pos.x + 15, Pos.x + 30) : S.Tap(Enemy), "wait 4");
				// Each spell is new to the slot here, so its StatCast must be exactly 1.
				Assert.True(Sp.StatCast == 1, Sp.SpellName + " not cast");
				Assert.True(Enemy.Health < Before, Sp.SpellName + " did no damage");
			}

			Session.UnlockInSlot(Game.SpellType.NightShield);
			// Night Shield is drawn with no target and leaves a shield of 50.
			Assert.Contains("Matched Spell Night Shield", S.Do("stroke 300,300 300,200 400,200 400,100", "wait 1"));
			Assert.Equal(50, Game.Instance.Shield);
		}
	}

	[Fact]
	public void TiltSteersTheTornadoAndTheStickSteersItInGamepadMode()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 5);
			SeeZombieCard(S);
			Session.UnlockInSlot(4);
			EnemyAI Enemy = Zombie();
			// Tap to select, the tornado stroke, and a second tap to place the tornado.
			S.Do(S.Tap(Enemy), "stroke 300,300 400,300 400,200 300,200 300,300", S.Tap(Enemy), "wait 0.2");
			Transform Tornado = Object.FindObjectOfType<TornadoMovement>().transform;
			Vector3 Start = Tornado.position;
			// A tilt along x moves the tornado more than 0.5 to the right; a tilt along z with the
			// stick pulled down then moves it more than 0.5 back in z.
			S.Do("tilt 1,0,-0.5", "wait 1");
			Assert.True(Tornado.position.x > Start.x + 0.5f);
			Start = Tornado.position;
			S.Do("tilt 0,0,-1", "stick 0,-1", "wait 1", "stick 0,0");
			Assert.True(Tornado.position.z < Start.z - 0.5f);
		}
	}

	[Fact]
	public void KillsDropLootThatIsPickedUpAndCountedWithStreaksAndLevelUp()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 5);
			SeeZombieCard(S);
			// Baselines come from the save; the two handlers then add up what each pickup brings,
			// counting items only when their UID is the potion's.
			int Coins = GameSave.Instance.GetCoins(), Gems = GameSave.Instance.GetGems(), GemsPicked = 0, ItemsPicked = 0;
			InventoryItem Potion = Game.Instance.Settings.HealthItems[0];
			int Potions = GameSave.Instance.GetItemCount(Potion);
			Game.Instance.OnGemPickup += Amount => GemsPicked += Amount;
			Game.Instance.OnItemPickup += Item => ItemsPicked += Item.UID == Potion.UID ? 1 : 0;

			// Outright kills, with half a second between them, until five enemies are dead.
			while (Game.Instance.EnemiesKilled < 5)
			{
				S.KillNearest(Outright: true);
				S.Do("wait 0.5");
			}
			Assert.Equal("New KillStreak: 5 Kills!", GameObject.Find("KillstreakUI").GetComponentInChildren<UILabel>().text);
			// 45 XP, made of 5 per kill for five kills plus the 20 shown for the streak.
			Assert.Equal(5 * 5 + 20, GameSave.Instance.GetXp());
			Assert.Equal("+20 XP", GameObject.Find("XPUI").GetComponentInChildren<UILabel>().text);
			// After seven seconds every drop has been collected without a tap, and the save grew
			// by exactly the coins, gems and potions picked.
			S.Do("wait 7");
			Assert.Empty(Object.FindObjectsOfType<Pickup>());
			Assert.True(Game.Instance.CoinDrops >= 10);
			Assert.Equal(Game.Instance.CoinDrops, Game.Instance.CoinsCollected);
			Assert.Equal(Coins + Game.Instance.CoinsCollected, GameSave.Instance.GetCoins());
			Assert.Equal(Gems + GemsPicked, GameSave.Instance.GetGems());
			Assert.Equal(Potions + ItemsPicked, GameSave.Instance.GetItemCount(Potion));

			Assert.Equal(1, GameSave.Instance.GetLevel());
			// The next kill raises the level to 2 and health becomes 120.
			Game.Instance.KillTarget(Zombie().gameObject, Game.Instance);
			Assert.Equal(2, GameSave.Instance.GetLevel());
			Assert.Equal(120, Game.Instance.Health);
		}
	}

	[Fact]
	public void BuffLastsItsTimeAndPickupsFollowTheirRules()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 5);
			SeeZombieCard(S);
			// Takes the Elixir's UID from the settings and passes it to GetInventoryItem, so the
			// elixir used below is the one the game returns.
			InventoryItem Elixir = Game.Instance.GetInventoryItem(Game.Instance.Settings.GetComponentsInChildren<InventoryItem>(true).First(I => I.ItemName == "Elixir of Power").UID);
			Game.Instance.UnlockItem(Elixir);
			Game.Instance.UseItem(Elixir);
			S.Do("wait 0.1");
			// The elixir sets DamageSpellPct to 1 and shows its buff. One missile then kills, and
			// the value is back to 0 after ten seconds.
			Assert.Equal(1f, Game.Instance.GetStatValue(BuffStat.DamageSpellPct));
			Assert.Contains(Object.FindObjectsOfType<BuffUI>(), Buff => Buff.InvItem == Elixir);
			EnemyAI Enemy = Zombie();
			S.Do(S.Tap(Enemy), MagicMissile, "wait 1");
			Assert.True(Enemy.Health <= 0);
			S.Do("wait 10");
			Assert.Equal(0f, Game.Instance.GetStatValue(BuffStat.DamageSpellPct));

			// An item at its limit stays on the ground; health and double damage potions act on pickup.
			Pickup Robe = new GameObject("Robe").AddComponent<Pickup>();
			Robe.ItemPrefab = Game.Instance.Settings.DefaultRobe;
			// The default robe is at its limit, so PickupItem refuses it.
			Assert.False(Game.Instance.PickupItem(Robe));
			Pickup Heal = new GameObject("Heal").AddComponent<Pickup>();
			Heal.PickupType = "Health";
			Heal.PickupValue = 30;
			// A Health pickup worth 30 takes 50 health to 80.
			Game.Instance.Health = 50;
			Assert.True(Game.Instance.PickupItem(Heal));
			Assert.Equal(80, Game.Instance.Health);
			// The same pickup retyped as PotionXX sets the double damage duration to 30; at zero
			// health any pickup is refused.
			Heal.PickupType = "PotionXX";
			Game.Instance.PickupItem(Heal);
			Assert.Equal(30, Game.Instance.DoubleDamageDuration);
			Game.Instance.Health = 0;
			Assert.False(Game.Instance.PickupItem(Heal));
		}
	}

	[Fact]
	public void LevelDropTeachesItsSpellAndTheSeventhSnowRuneTheRuneSpell()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			GameSave.Instance.SetNumStars("SnowForest", 4, 0);
			// Six of SnowForest's seven runes are saved beforehand, leaving index 3, so the piece
			// dropped here is the seventh.
			foreach (int Idx in new[] { 0, 1, 2, 4, 5, 6 })
				GameSave.Instance.UnlockRune("SnowForest", Idx);
			S.Do("click ButtonPlay", "click SnowForest/Level05", "click Level05/TeleportButton", "wait 3", "click Button - SkipTutorial", "wait 1");
			Game.Instance.TutorialSetStarDropPct(0f);
			S.KillNearest(Outright: true);
			S.Do("wait 2");
			Spell RuneSpell = Game.Instance.Settings.SnowRuneSpell;
			Assert.Null(Game.Instance.GetSpell(RuneSpell.SpellID));
			// The level's loot may lie on the same spot: each tap picks up one.
			TutorialTests.TapUntilTaken(S, Object.FindObjectsOfType<Pickup>().Single(P => P.RunePrefab));
			Assert.Equal(RuneSpell.SpellName, Game.Instance.GetSpell(RuneSpell.SpellID).SpellName);

			// The second wave's first zombie drops the level's spell, Tornado; it is learnt once picked up.
			for (int Idx = 0; Idx < 60 && !Object.FindObjectsOfType<Pickup>().Any(P => P.SpellPrefab); Idx++)
			{
				S.KillNearest(Outright: true);
				S.Do("wait 1");
			}
			// The dropped spell is not learnt while it lies on the ground; after six seconds it
			// has been taken and Tornado is spell 4.
			Assert.Null(Game.Instance.GetSpell(4));
			S.Do("wait 6");
			Assert.Equal("Tornado", Game.Instance.GetSpell(4).SpellName);
		}
	}
}
