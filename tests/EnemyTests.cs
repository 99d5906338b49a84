/*
 * Plays Snow Forest and Dark Forest levels through a Session and checks how each enemy kind
 * behaves, spawns and dies. ToLevel seeds the save so that the chosen level is the next one open,
 * then clicks through the maps to reach it. KillUntil clears the ordinary zombies until the wanted
 * kind shows up. Alive takes a snapshot of the living enemies of one kind, and KillZombies uses it
 * to clear the field. Cast taps and selects a target before drawing a spell. Each test chains
 * these helpers in that order and then waits in whole or part seconds for timed behaviour, reading
 * EnemyAI.AllEnemies and the Game and GameSave singletons.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests
{
	/// <summary>
	/// A straight horizontal line is Magic Missile; three points rising up and to the right are the
	/// Fire Explosion.
	/// </summary>
	const string MagicMissile = "stroke 300,300 400,300 500,300 600,300";
	const string FireExplosion = "stroke 300,300 400,200 500,100";

	// From the start to the map's level (counted from 1), the levels before it won; the tutorial's question declined.
	internal static void ToLevel(Session S, string Map, int Level)
	{
		S.ToMainMenu();
		for (int Idx = 0; Idx < 10; Idx++)
		{
			// Snow Forest is always fully won. When Map is itself SnowForest, the next line
			// overwrites the same index, so the chosen level's count wins.
			GameSave.Instance.SetNumStars("SnowForest", Idx, 1);
			// For Level 3, indexes 0 and 1 get one star and indexes 2 to 9 get none, which leaves
			// Level 3 as the next one open.
			GameSave.Instance.SetNumStars(Map, Idx, Idx < Level - 1 ? 1 : 0);
		}
		for (int Rune = 0; Rune < 7; Rune++)
			GameSave.Instance.UnlockRune("SnowForest", Rune);
		// D2 pads to two digits, so Level 3 gives "Level03" and Level 10 gives "Level10".
		string Flag = string.Format("Level{0:D2}", Level);
		// For DarkForest the third step is a no-op "wait 0", so one sequence serves both maps.
		// "click CancelButton" declines the tutorial question asked after the teleport.
		S.Do("click ButtonPlay", "click ToDarkForest", Map == "SnowForest" ? "click ToSnowForest" : "wait 0", "click " + Map + "/" + Flag, "click " + Flag + "/TeleportButton", "wait 3", "click CancelButton");
	}

	// Kills the zombies outright, the nearest each second, until one of the kind walks; returns it.
	internal static EnemyAI KillUntil(Session S, EnemyAI.EnemyType Type)
	{
		// Gives up after 80 simulated seconds and returns null. The wanted kind is checked before
		// each kill, so an enemy that is already walking is returned at once.
		for (int Sec = 0; Sec < 80; Sec++)
		{
			EnemyAI Found = EnemyAI.AllEnemies.FirstOrDefault(E => E.Type == Type && E.Health > 0);
			// Found is a Unity object, so this test is false for null and for a destroyed enemy.
			if (Found)
				return Found;
			// The zombie with the smallest z counts as nearest, because walking towards the castle
			// lowers z, as the skeleton test's assert shows.
			EnemyAI Near = EnemyAI.AllEnemies.Where(E => E.Health > 0 && E.Type == EnemyAI.EnemyType.Zombie).OrderBy(E => E.transform.position.z).FirstOrDefault();
			if (Near)
				Game.Instance.KillTarget(Near.gameObject, Game.Instance);
			S.Do("wait 1");
		}
		return null;
	}

	static EnemyAI[] Alive(EnemyAI.EnemyType Type)
	{
		// ToArray takes a snapshot, so callers can kill while they loop over the result.
		return EnemyAI.AllEnemies.Where(E => E.Type == Type && E.Health > 0).ToArray();
	}

	// The zombies about, killed outright, and their drops gone, so that a tap finds the other kind.
	static void KillZombies()
	{
		foreach (EnemyAI Zombie in Alive(EnemyAI.EnemyType.Zombie))
			Game.Instance.KillTarget(Zombie.gameObject, Game.Instance);
		foreach (Pickup Drop in Object.FindObjectsOfType<Pickup>())
			Object.Destroy(Drop.gameObject);
	}

	// Taps the enemy until it is selected (a drop may lie on it), closing the card that a first tap opens; then strokes the spell.
	static string Cast(Session S, EnemyAI Enemy, string Stroke)
	{
		// Up to three taps, stopping as soon as the enemy is selected. Any info card a tap opens
		// is closed through its own ButtonClose. Only the stroke's output is returned.
		for (int Try = 0; Try < 3 && Game.Instance.SelectedTarget != Enemy.gameObject; Try++)
		{
			S.Do(S.Tap(Enemy), "wait 1");
			foreach (InfoCardUI Card in Object.FindObjectsOfType<InfoCardUI>())
				S.Do("click " + Card.name + "/ButtonClose");
		}
		return S.Do(Stroke);
	}

	[Fact]
	public void ASpellCasterIsMarkedOffScreenAndItsLightningHurtsTheCastleUntilItDies()
	{
		using (Session S = new Session())
		{
			ToLevel(S, "SnowForest", 6);
			EnemyAI Necro = KillUntil(S, EnemyAI.EnemyType.NecroChainLightning);
			S.Do("wait 1");
			// The spell caster can be off screen; an OffscreenEnemyUI must point at it and be
			// tracking it.
			Assert.Contains(Object.FindObjectsOfType<OffscreenEnemyUI>(), Marker => Marker.Enemy == Necro && Marker.Tracking);
			float Health = Game.Instance.Health;
			// The field is kept clear of zombies, for at most 40 seconds, until the caster's
			// LightningSphere exists.
			for (int Sec = 0; Sec < 40 && !Object.FindObjectOfType<LightningSphere>(); Sec++)
			{
				foreach (EnemyAI Zombie in Alive(EnemyAI.EnemyType.Zombie))
					Game.Instance.KillTarget(Zombie.gameObject, Game.Instance);
				S.Do("wait 1");
			}
			// The sphere is parented to the player object, which is how it reaches the castle.
			Assert.Equal(Game.Instance.PlayerObject, Object.FindObjectOfType<LightningSphere>().transform.parent.gameObject);
			S.Do("wait 2");
			Assert.True(Game.Instance.Health < Health);

			foreach (EnemyAI Caster in Alive(EnemyAI.EnemyType.NecroChainLightning))
				Game.Instance.KillTarget(Caster.gameObject, Game.Instance);
			S.Do("wait 1");
			// Once the casters are dead, no off-screen marker is left.
			Assert.Empty(Object.FindObjectsOfType<OffscreenEnemyUI>());
		}
	}

	[Fact]
	public void KazesComeInFormationAndBlowUpAtTheCastleHurtingItAndEachOther()
	{
		using (Session S = new Session())
		{
			ToLevel(S, "SnowForest", 3);
			KillUntil(S, EnemyAI.EnemyType.ZombieKaze);
			S.Do("wait 2");
			EnemyAI[] Kazes = Alive(EnemyAI.EnemyType.ZombieKaze);
			Assert.Equal(4, Kazes.Length);
			// The four kazes carry the sorted formation offsets -2, 0, 0 and 2.
			Assert.Equal(new[] { -2f, 0f, 0f, 2f }, Kazes.Select(K => K.Offset).OrderBy(O => O));
			KillZombies();
			float Health = Game.Instance.Health;

			string Labels = "";
			for (int Sec = 0; Sec < 14; Sec++)
			{
				S.Do("wait 1");
				// The label texts are gathered every second for 14 seconds, so a "Suicide!" that
				// shows only briefly is still caught.
				Labels += string.Join(",", Object.FindObjectsOfType<UILabel>().Select(L => L.text));
			}
			Assert.Contains("Suicide!", Labels);
			// K == null uses Unity's equality, which also matches a destroyed kaze.
			Assert.All(Kazes, K => Assert.True(K == null || K.Health <= 0));
			Assert.True(Game.Instance.Health <= Health - 15, "a blast at the castle hurts it");
			Assert.Contains(Kazes, K => K.Health > -1000);
		}
	}

	[Fact]
	public void MagicMissileOnlyCrumblesASkeletonThatStandsUpAgainAfterItsCrumble()
	{
		using (Session S = new Session())
		{
			ToLevel(S, "SnowForest", 4);
			EnemyAI Skeleton = KillUntil(S, EnemyAI.EnemyType.ZombieSkeleton);
			S.Do("wait 2");
			KillZombies();
			// The zombies are cleared first so that the tap selects the skeleton and not a zombie.
			Assert.Contains("Matched Spell Magic Missile", Cast(S, Skeleton, MagicMissile));
			S.Do("wait 1");
			// Magic Missile leaves the skeleton at 30 health; it crumbles instead of dying.
			Assert.Equal(30, Skeleton.Health);
			float Z = Skeleton.transform.position.z;
			S.Do("wait 2");
			// While crumbled, its z stays the same over two seconds.
			Assert.Equal(Z, Skeleton.transform.position.z);
			S.Do("wait 3");
			Assert.True(Skeleton.transform.position.z < Z - 1, "it walks on once the crumble is over");
		}
	}

	[Fact]
	public void ABeastEnragesItsNeighboursRunsAndItsKillIsCounted()
	{
		using (Session S = new Session())
		{
			ToLevel(S, "DarkForest", 4);
			EnemyAI Beast = KillUntil(S, EnemyAI.EnemyType.BeastDark);
			float Z = Beast.transform.position.z;
			// Within 12 seconds the beast has enraged the enemies near it, itself included.
			S.Do("wait 12");
			Assert.True(Object.FindObjectOfType<EnrageAOE>(), "ENRAGE!");
			Assert.True(Beast.Enraged, "the blast enrages whom it reaches, the beast too");
			S.Do("wait 3");
			Assert.True(Beast.Running);
			S.Do("wait 1");
			// In one second of running it covers more than 25 units of z.
			Assert.True(Z - Beast.transform.position.z > 25, "a run is faster than a walk");
			Assert.False(Game.Instance.KilledBeast);
			// KilledBeast turns true at the moment of the kill, with no wait.
			Game.Instance.KillTarget(Beast.gameObject, Game.Instance);
			Assert.True(Game.Instance.KilledBeast);
		}
	}

	[Fact]
	public void LevelsSendTheirMapsKindsAndTheGhoulsCallAThirdWaveThatCountsToTheEnd()
	{
		using (Session S = new Session())
		{
			ToLevel(S, "DarkForest", 1);
			// 12 enemies in all. The total already counts the third wave, which is why 12 kills
			// are reached only after that wave has spawned and been cleared.
			Assert.Equal(3 + 4 + 2 + 3, Game.Instance.EnemiesTotal);
			EnemyAI Ghoul = KillUntil(S, EnemyAI.EnemyType.ZombieGhoul);
			S.Do("wait 2");
			S.Do(S.Tap(Ghoul), "wait 1");
			Assert.True(GameObject.Find("ZombieGhoulCard"), "the card shows on the first tap");
			S.Do("click ZombieGhoulCard/ButtonClose");
			// The PrefabTrigger's Target is wave 3, which stays inactive until the ghoul walks in.
			GameObject Wave3 = Object.FindObjectOfType<PrefabTrigger>().Target;
			Assert.False(Wave3.activeSelf);
			// Waits at most 20 seconds for the ghoul to reach z 30, then one more second for the
			// trigger to act.
			for (int Sec = 0; Sec < 20 && Ghoul.transform.position.z > 30; Sec++)
				S.Do("wait 1");
			S.Do("wait 1");
			Assert.True(Wave3.activeSelf);
			S.ClearLevel(Outright: true);
			Assert.Equal(12, Game.Instance.EnemiesKilled);
		}
	}

	[Fact]
	public void TheSpawnManagerSendsItsTimedReinforcements()
	{
		using (Session S = new Session())
		{
			ToLevel(S, "DarkForest", 7);
			Assert.Empty(Alive(EnemyAI.EnemyType.ZombieGhoul));
			string Out = S.Do("wait 16");
			Assert.Contains("Spawn Ghouls at Time", Out);
			// Exactly two ghouls appear within 16 seconds, announced by the spawn manager's log
			// line.
			Assert.Equal(2, Alive(EnemyAI.EnemyType.ZombieGhoul).Length);
		}
	}

	[Fact]
	public void OnlyTheFireSpellHurtsASnowBeast()
	{
		using (Session S = new Session())
		{
			ToLevel(S, "DarkForest", 6);
			EnemyAI Beast = KillUntil(S, EnemyAI.EnemyType.BeastSnow);
			S.Do("wait 2");
			KillZombies();
			Cast(S, Beast, MagicMissile);
			S.Do("wait 1");
			// Magic Missile leaves the snow beast at 60 health.
			Assert.Equal(60, Beast.Health);

			// Opens the pause menu's cheats and presses UnlockSpellsButton four times, Idx 1 to 4,
			// before closing both menus.
			S.Do("key Start", "click ButtonCheats");
			for (int Idx = 1; Idx < 5; Idx++)
				S.Do("click UnlockSpellsButton");
			S.Do("click ButtonCheats", "click MenuPause/ButtonClose");
			Spell Fire = Game.Instance.GetSpell(Game.SpellType.Fire);
			// Fire goes into slot 1 so that its stroke is matched.
			Game.Instance.SetSpellSlot(1, Fire);
			Assert.Contains("Matched Spell Fire Explosion", Cast(S, Beast, FireExplosion));
			// A tap after the cast, then a one-second wait, before the health drop is read.
			S.Do(S.Tap(Beast), "wait 1");
			Assert.True(Beast.Health < 60);
		}
	}

	[Fact]
	public void IceStormLeavesHailThatSlowsAndHurtsForItsDuration()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 5);
			EnemyAI Zombie = EnemyAI.AllEnemies.First(E => E.Health > 0);
			// Ice Storm is unlocked into slot 2 before its stroke is drawn.
			Session.UnlockInSlot(2);
			Assert.Contains("Matched Spell Ice Storm", Cast(S, Zombie, "stroke 300,300 400,300 400,400 500,400"));
			S.Do(S.Tap(Zombie), "wait 0.6");
			Assert.True(Object.FindObjectOfType<IceStormSphere>());
			// The hail halves the zombie's speed.
			Assert.Equal(0.5f, Zombie.SpeedModifier);
			S.Do("wait 1");
			// Health below 15 one second later means more damage was dealt than the storm's first
			// hit.
			Assert.True(Zombie.Health < 30 - 15, "the hail hurts on after the storm's hit");
			S.Do("wait 2.5");
			// The hail is gone 3.5 s after the cast.
			Assert.False(Object.FindObjectOfType<IceStormSphere>());
		}
	}

	[Fact]
	public void TheArtefactIsTappedBrokenByASpellAndDropsItsLoot()
	{
		using (Session S = new Session())
		{
			ToLevel(S, "SnowForest", 3);
			Destructable Statue = Object.FindObjectOfType<Destructable>();
			int Coins = GameSave.Instance.GetCoins(), Gems = GameSave.Instance.GetGems();
			S.Do(S.Tap(Statue));
			// A tap selects the statue like an enemy. When it breaks, the selection clears and
			// DestructKilled counts it.
			Assert.Equal(Statue.gameObject, Game.Instance.SelectedTarget);
			S.Do(MagicMissile, "wait 1");
			Assert.True(Statue.ShowDamageModel);
			Assert.Equal(1, Game.Instance.DestructKilled);
			Assert.Null(Game.Instance.SelectedTarget);
			Pickup[] Drops = Object.FindObjectsOfType<Pickup>();
			// One coin and one gem are dropped, sorted by name for the compare.
			Assert.Equal(new[] { "Coin(Clone)", "Gem(Clone)" }, Drops.Select(D => D.name).OrderBy(N => N));
			foreach (Pickup Drop in Drops)
				S.Do(S.Tap(Drop), "wait 1");
			Assert.Equal(Coins + 25, GameSave.Instance.GetCoins());
			Assert.Equal(Gems + 1, GameSave.Instance.GetGems());
		}
	}
}
