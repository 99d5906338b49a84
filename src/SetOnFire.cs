/*
 * Burns the EnemyAI on this object's parent, dealing DamagePerSecond once per second while the
 * enemy lives and Duration has not passed. It also makes sure a TimedDestroy removes this object
 * after Duration.
 */
using UnityEngine;
using System.Collections;

public class SetOnFire : MonoBehaviour {

	public float DamagePerSecond;
	public float Duration = 0.0f;
	private float DestroyCountdown;
	private EnemyAI Enemy;
	// Use this for initialization
	void Start () {

		// This requires a parent that carries an EnemyAI.
		Enemy = transform.parent.GetComponent<EnemyAI>();
		DestroyCountdown = Time.time + Duration;
		StartCoroutine(DoFireDamage());
		
		if(GetComponent<TimedDestroy>() == null)
		{
			gameObject.AddComponent<TimedDestroy>();
		}
		GetComponent<TimedDestroy>().Delay = Duration;
	}
	

	IEnumerator DoFireDamage()
	{
		// Both conditions are checked before each one-second wait, so one last hit can land after
		// Duration expires. The damage is truncated to an int.
		while(Enemy.Health > 0 && DestroyCountdown > Time.time )
		{
			yield return new WaitForSeconds(1.0f);
			Enemy.TakeDamage(Game.MakeDamageInfo((int)DamagePerSecond,
			                                                  this,
			                                                  Game.DeathType.FireDisolve) );
		}
	}
}
