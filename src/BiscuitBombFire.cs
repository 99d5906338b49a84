/*
 * A burning area left by the bomb: for DurationInSeconds after being enabled, enemies entering its
 * trigger are set alight, then a TimedDestroy waiting for particles removes it. With a
 * FireOrbPrefab the burn is handed to an attached SetOnFire given this damage and duration;
 * without one, a coroutine deals DamagerPerSecond once a second.
 */
using UnityEngine;
using System.Collections;

public class BiscuitBombFire : MonoBehaviour 
{
	public int DamagerPerSecond = 5;
	public float Radius;
	public float BurnDuration = 10.0f;
	public float DurationInSeconds;
	public GameObject FireOrbPrefab;

	private bool Burning;

	void OnEnable()
	{
		StartCoroutine(DurationCounter());
	}

	void OnTriggerEnter(Collider Col)
	{
		if (Burning)
		{
			EnemyAI Enemy = Col.GetComponent<EnemyAI>();
			if (Enemy)
			{
				StartCoroutine(BurnEnemy(Enemy));
			}
		}
	}

	IEnumerator BurnEnemy(EnemyAI Enemy)
	{
		if (FireOrbPrefab)
		{
			GameObject Fire = (GameObject)Instantiate(FireOrbPrefab);
			Fire.transform.parent = Enemy.transform;
			Fire.transform.localPosition = Vector3.zero;
			SetOnFire FireSettings = Fire.GetComponent<SetOnFire>();

			FireSettings.DamagePerSecond = DamagerPerSecond;
			FireSettings.Duration = BurnDuration;
		}
		else
		{
			float StartTime = Time.time;
			// Stops early if the enemy is destroyed or dead; the first tick lands at once, then
			// one per second until BurnDuration elapses.
			while (Enemy && (Enemy.Health > 0) && Time.time < StartTime + BurnDuration)
			{
				Enemy.TakeDamage(Game.MakeDamageInfo(DamagerPerSecond, this, Game.DeathType.Fall));
				yield return new WaitForSeconds(1);
			}
		}
	}

	IEnumerator DurationCounter()
	{
		Burning = true;
		float StartTime = Time.time;
		while (Time.time < StartTime + DurationInSeconds)
		{
			yield return null;
		}

		Burning = false;

		TimedDestroy TD = gameObject.AddComponent<TimedDestroy>();
		TD.Delay = 0.0f;
		TD.WaitForParticles = true;
	}
}
