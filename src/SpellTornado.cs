/*
 * Holds the tornado spell's tunable settings and starts one of two effects when cast. A DarkWizard
 * target has Fall damage pulsed straight into its EnemyAI for Duration seconds. Any other target
 * spawns TornadoPrefab, whose TornadoMovement reads these fields back through TornadoSpell.
 * OnSpellEnd asks the last spawned tornado to shut down.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Spell))]
public class SpellTornado : MonoBehaviour
{
	public GameObject TornadoPrefab;
	public AudioClip SpawnSound;
	public AudioClip ThrowSound;

	public float Duration = 15;
	public float DamageMin = 2;
	public float DamageMax = 5;
	public float DamageRadius = 6;

	public float DamagePulseRate = 0.1f;
	public int MaxVictims = 10;
	public float ThrowRadius = 2;
	public float ThrowSpeed = 20;
	public float ThrowSpeedRot = 10;

	public float AccelerationRate = 100;
	public float VelocityCap = 25;
	[Range(0.1f, 1)]
	public float MovementDamping = 0.975f;

	public float FallResist = 40;
	public float ClimbResist = 10;

	/// <summary>
	/// Only the most recently spawned tornado is kept, so OnSpellEnd reaches just that one.
	/// </summary>
	private TornadoMovement Tornado;

	private void OnSpellCast(GameObject Target)
	{
		if (Target)
		{
			if (Target.GetComponent<DarkWizard>())
			{
				StartCoroutine(CastleTornado(Target));
			}
			else
			{
				StartCoroutine(SpawnTornado(Target));
			}
		}
	}

	private IEnumerator SpawnTornado(GameObject Target)
	{		
		yield return new WaitForSeconds(GetComponent<Spell>().SpellDamageDelay);

		if (Target)
		{
			// Move it up so it doesn't spawn in the ground under the VOCenter.
			var SpawnPos = Target.transform.position;
			SpawnPos.y += 1;
			var Spawned = Instantiate(TornadoPrefab, SpawnPos, Target.transform.rotation) as GameObject;

			Tornado = Spawned.GetComponent<TornadoMovement>();
			Tornado.TornadoSpell = this;
			Tornado.ThrowSound = ThrowSound;

			if (SpawnSound)
			{
				AudioController.Play(SpawnSound.name, Spawned.transform);
			}
		}
	}

	private IEnumerator CastleTornado(GameObject Target)
	{
		var Sp = GetComponent<Spell>();
		yield return new WaitForSeconds(Sp.SpellDamageDelay);

		// A DarkWizard without EnemyAI makes the loop below skip entirely.
		var Enemy = Target ? Target.GetComponent<EnemyAI>() : null;
		// Timing uses LevelDuration: with Duration 15 and LevelDuration 100, pulses continue until
		// 115.
		var EndTime = Game.Instance.LevelDuration + this.Duration;
		while (Enemy && Game.Instance.LevelDuration < EndTime)
		{
			// Each pulse deals DamageMax truncated to int, with no distance falloff or buff
			// scaling.
			Enemy.TakeDamage(Game.MakeDamageInfo((int)DamageMax, this, Game.DeathType.Fall));
			var NextPulseTime = Game.Instance.LevelDuration + DamagePulseRate;
			// Yields frames until DamagePulseRate has passed, leaving early if the enemy is
			// destroyed.
			while (Enemy && Game.Instance.LevelDuration < NextPulseTime)
				yield return null;
		}
	}

	private void OnSpellEnd()
	{		
		if (Tornado)
		{
			Tornado.Shutdown();
		}
	}
}
