/*
 * After the owning Spell's damage delay, gives the cast target a shield of ShieldAmount. A target
 * with EnemyAI gets the shield values and burst prefab set on itself. A target with Player sets
 * them on the global Game instance instead. The shield visual is spawned only when none exists
 * yet.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Spell))]
public class SpellNightShield : MonoBehaviour
{
	public GameObject ShieldPrefab;
	public GameObject ShieldBurstPrefab;

	public AudioClip LoopSound;

	public int ShieldAmount = 50;

	private void OnSpellCast(GameObject Target)
	{
		StartCoroutine(SpawnNightShield(Target));
	}

	private IEnumerator SpawnNightShield(GameObject Target)
	{
		yield return new WaitForSeconds(GetComponent<Spell>().SpellDamageDelay);

		var Enemy = Target ? Target.GetComponent<EnemyAI>() : null;
		if (Enemy)
		{
			Enemy.Shield = ShieldAmount;
			Enemy.ShieldMax = ShieldAmount;
			Enemy.ShieldBurstPrefab = ShieldBurstPrefab;

			// The existing-effect check stops repeat casts from parenting a second visual, while
			// the values above are still reset to full.
			if (ShieldPrefab && !Enemy.ShieldEffect)
			{
				// Move it up under their VO center.
				Target = Target.transform.parent.gameObject;
				var Spawned = Instantiate(ShieldPrefab, Target.transform.position, Target.transform.rotation) as GameObject;
				Spawned.transform.parent = Target.transform;
				Spawned.transform.localPosition = Vector3.zero;
				Spawned.transform.localScale = new Vector3(1.4f,1.4f,1.4f);
				Enemy.ShieldEffect = Spawned;
			}
		}
		else if (Target && Target.GetComponent<Player>())
		{
			Game.Instance.Shield = ShieldAmount;
			Game.Instance.ShieldMax = ShieldAmount;
			Game.Instance.ShieldBurstPrefab = ShieldBurstPrefab;

			if (ShieldPrefab && !Game.Instance.ShieldEffect)
			{
				// For the player, the visual is centred on the castle object rather than on the
				// target.
				Target = Game.Instance.CastleObject;
				var Spawned = Instantiate(ShieldPrefab, Target.transform.position, Target.transform.rotation) as GameObject;
				Spawned.transform.parent = Target.transform;
				Spawned.transform.localPosition = Vector3.zero;
				Game.Instance.ShieldEffect = Spawned;

				if (LoopSound)
				{
					// The sound component goes on the spawned effect object and is given the
					// clip's name, not the clip itself.
					var SndDelayed = Spawned.AddComponent<PlaySoundDelayed>();
					SndDelayed.SoundName = LoopSound.name;
				}
			}
		}
	}
}
