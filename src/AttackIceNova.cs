/*
 * Registers itself as its EnemyAI's attack. On attack it restarts two optional effect objects.
 * After the enemy's damage delay it raises the shared Game.Instance.NovaPrisonCount for
 * PrisonDuration seconds.
 */
using UnityEngine;
using System.Collections;

[RequireComponent( typeof( EnemyAI ) )]
public class AttackIceNova : MonoBehaviour
{
	public GameObject EnableAttackEffectA;
	public GameObject EnableAttackEffectB;
	public float PrisonDuration = 3.0f;

	private EnemyAI Enemy;

	// Use this for initialization
	void Start()
	{
		Enemy = GetComponent<EnemyAI>();
		if( Enemy )
		{
			Enemy.AttackComponent = this;
		}
	}

	void OnAttack()
	{
		Enemy.PlayAttackEffects();

		if( EnableAttackEffectA ) 
		{
			// Deactivating before activating restarts effects that are already active.
			EnableAttackEffectA.SetActive( false );
			EnableAttackEffectA.SetActive( true );
		}
		if( EnableAttackEffectB ) 
		{
			EnableAttackEffectB.SetActive( false );
			EnableAttackEffectB.SetActive( true );
		}
		StartCoroutine( SpawnIceNova() );
	}

	private IEnumerator SpawnIceNova()
	{
		if( Game.Instance.EnragedByDefault || Game.Instance.TeleportStarted || Enemy.Enraged )
		{
			Enemy.StartCoroutine( Enemy.PlayDamageEffects( Enemy.AttackDamageDelay * Enemy.EnrageAnimMult ) );
			yield return new WaitForSeconds( Enemy.AttackDamageDelay * Enemy.EnrageAnimMult );
		}
		else
		{
			Enemy.StartCoroutine( Enemy.PlayDamageEffects( Enemy.AttackDamageDelay ) );
			yield return new WaitForSeconds( Enemy.AttackDamageDelay );
		}

		// This is a counter rather than a flag, so overlapping novas keep the count above zero
		// until the last one's duration ends.
		Game.Instance.NovaPrisonCount++;
		yield return new WaitForSeconds( PrisonDuration );
		Game.Instance.NovaPrisonCount--;
	}
}
