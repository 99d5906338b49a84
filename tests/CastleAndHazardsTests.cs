using System.Linq;
using UnityEngine;
using Xunit;

public class CastleAndHazardsTests
{
	// At the main menu: the given items (by catalogue name) owned, saved and the game's items reloaded.
	static void Own(params string[] Owned)
	{
		foreach (string Name in Owned)
			GameSave.Instance.AddItem(Game.Instance.Items.Values.First(I => I.ItemName == Name), 1, "test");
		GameSave.Instance.SaveGame();
		Game.Instance.LoadItems();
	}

	static int Wounds()
	{
		return EnemyAI.AllEnemies.Sum(E => 30 - E.Health) + Game.Instance.EnemiesKilled * 30;
	}

	[Fact]
	public void CannonGabeuscusBombAndFallingRocksHurtTheEnemies()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			Own("Castle Cannon", "Gabeuscus Rocks", "Dog Biscuit");
			S.ToLevel01FromMenu();
			Assert.Equal(2, Game.Instance.Cannons.Count);
			S.Do("wait 16");
			Assert.True(Wounds() >= 25 + 10, "the cannon's ball and Gabeuscus' rock hit");

			// The biscuit: the gryphon flies from the cannon to the chosen spot and drops a bomb; a tap sets it off.
			Game.Instance.UseItem(Game.Instance.Items.Values.First(I => I.ItemName == "Dog Biscuit"));
			Assert.True(Game.Instance.BombLocSelectionMode);
			BiscuitBombLoc Spot = Game.Instance.BombLocations[2];
			S.Do(S.Tap(Spot.transform.position), "wait 12");
			Assert.True(Spot.Bomb, "a bomb lies on the chosen spot");
			Assert.Null(Game.Instance.BombLocations[0].Bomb);
			Assert.Equal(0, Game.Instance.Items.Values.First(I => I.ItemName == "Dog Biscuit").ItemCount);
			S.Do(S.Tap(Spot.Bomb.transform.position), "wait 1");
			Assert.Null(Spot.Bomb);

			// While a teleport runs, rocks fall from the sky and explode.
			Game.Instance.TeleportStarted = true;
			int Explosions = 0;
			for (int Sec = 0; Sec < 8; Sec++)
			{
				S.Do("wait 1");
				Explosions += Object.FindObjectsOfType<RockExplosion>().Length;
			}
			Assert.True(Explosions > 0);
		}
	}

	[Fact]
	public void RepairHealsTheCastleAndOnlyAPaidExpediteSpeedsIt()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			Own();
			S.ToLevel01FromMenu();
			Game.Instance.Health = 40;
			S.Do("click CastleHealthBar", "wait 4");
			float Healed = Game.Instance.Health - 40;
			Assert.InRange(Healed, 10f, 14f);

			S.Do("click CastleHealthBar");
			Assert.True(Game.Instance.Paused);
			S.Do("click ButtonBuy");
			Assert.True(Game.Instance.Hud.RepairDlg.IAPPanel.activeSelf, "too few coins: the purchase panel opens");
			GameSave.Instance.AddCoins(25);
			float Before = Game.Instance.Health;
			S.Do("click ButtonBuy", "wait 4");
			Assert.Equal(5, GameSave.Instance.GetCoins());
			Assert.False(Game.Instance.Paused);
			Assert.InRange(Game.Instance.Health - Before, 2 * Healed - 3, 2 * Healed + 3);
		}
	}

	[Fact]
	public void DefensesAndThornsActOnlyWhenOwnedAndTheSpireTakesNoDamage()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			Own("Thorns");
			S.ToLevel01FromMenu();
			S.Do("wait 6");
			EnemyAI Zombie = EnemyAI.AllEnemies[0];
			Game.Instance.PlayerTakeDamage(Game.MakeDamageInfo(10, Zombie, Game.DeathType.Fall), false);
			Assert.Equal(100 - 9, Game.Instance.Health, 3);
			Assert.Equal(30 - 2, Zombie.Health);

			Game.Instance.PlayerTakeDamage(Game.MakeDamageInfo(10, Game.Instance.CastleObject, Game.DeathType.Fall), false);
			Assert.Equal(28, Zombie.Health);
			Object.FindObjectOfType<CastleSpire>().SendMessage("TakeDamage", Game.MakeDamageInfo(50, Zombie, Game.DeathType.Fall));
			Assert.Equal(91 - 9, Game.Instance.Health, 3);
		}
	}

	[Fact]
	public void AKilledRockGolemLeavesARockStormThatRainsAroundItsPlaceForItsDurationAndTheSnowstormIsTheSnowForests()
	{
		using (Session S = new Session())
		{
			EnemyTests.ToLevel(S, "DarkForest", 5);
			Assert.False(Object.FindObjectOfType<SnowstormManager>());
			// The Dark Forest's own falling rocks stopped, so that only the storm's fall.
			Object.FindObjectOfType<FallingRockManager>().RandomSpawning = false;
			EnemyAI Golem = EnemyTests.KillUntil(S, EnemyAI.EnemyType.RockGolem);
			// It comes down as a meteor, shielded until it has landed and its shield has faded.
			Game.Instance.KillTarget(Golem.gameObject, Game.Instance);
			Assert.Equal(80, Golem.Health);
			S.Do("wait 10");
			Assert.True(Golem.CanTakeDamage);
			Vector3 Place = Golem.transform.position;
			Game.Instance.KillTarget(Golem.gameObject, Game.Instance);
			Assert.Equal(15, Object.FindObjectOfType<RockStormManager>().Radius);
			S.Do("wait 2");
			FallingRockExplode[] Rocks = Object.FindObjectsOfType<FallingRockExplode>().Where(R => !R.Exploded).ToArray();
			Assert.InRange(Rocks.Length, 3, 6);
			Assert.All(Rocks, R => Assert.InRange(Vector3.Distance(new Vector3(R.transform.position.x, 0, R.transform.position.z), new Vector3(Place.x, 0, Place.z)), 0f, 15f));
			S.Do("wait 9");
			Assert.Empty(Object.FindObjectsOfType<FallingRockExplode>().Where(R => !R.Exploded));
			Assert.True(Object.FindObjectsOfType<RockExplosion>().Length == 0, "the explosions fade away");
		}
	}

	// At the castle a hit raises the golem's shield, a second hit while it stands is blocked, and once it fades the golem
	// destroys itself into a storm at the castle.
	[Fact]
	public void ARockGolemAtTheCastleHitTwiceKeepsItsShieldThenBreaksIntoAStormAtTheCastle()
	{
		using (Session S = new Session())
		{
			EnemyTests.ToLevel(S, "DarkForest", 5);
			Game.Instance.GodMode = true;
			EnemyAI Golem = EnemyTests.KillUntil(S, EnemyAI.EnemyType.RockGolem);
			for (int Sec = 0; Sec < 90 && Golem.IsMoving; Sec++)
				S.Do("wait 1");
			Assert.False(Golem.IsMoving);
			Golem.TakeDamage(Game.MakeDamageInfo(1, Game.Instance, Game.DeathType.Fall));
			S.Do("wait 1");
			Assert.True(Golem.TurtleShielding);
			int Health = Golem.Health;
			Golem.TakeDamage(Game.MakeDamageInfo(1, Game.Instance, Game.DeathType.Fall));
			Assert.Equal(Health, Golem.Health);
			S.Do("wait 25");
			Assert.True(Golem.Health <= 0);
			Assert.Equal(10, Object.FindObjectOfType<RockStormManager>().Radius);
		}
	}
}
