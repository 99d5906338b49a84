/*
 * Tracks living enemies inside its trigger volume and hands out a random throw entry from
 * TowerList. Living enemies are added on entry and removed on exit, and destroyed or dead ones are
 * purged each Update, so FirstEnemy is the earliest-entered one still tracked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DoorTrigger : MonoBehaviour
{
	[Serializable]
	public class ThrowDatum
	{
		public int			TowerIdx;
		public string		TowerAnim;
		public string		ThrowAnim;
	};
	
	public List<ThrowDatum> TowerList = new List<ThrowDatum>();
	List<EnemyAI>			EnemyList = new List<EnemyAI>();
	
	public bool HasEnemies
	{
		get { return EnemyList.Count > 0; }
	}
	
	public EnemyAI FirstEnemy
	{
		get { return EnemyList.Count > 0 ? EnemyList[0] : null; }
	}
	
	void Update()
	{
		EnemyList.RemoveAll(delegate(EnemyAI Enemy) { return !Enemy || Enemy.Health <= 0; });
	}
	
	void OnTriggerEnter(Collider Other)
	{
		EnemyAI Enemy = Other.GetComponent<EnemyAI>();
		if (Enemy && Enemy.Health > 0)
			EnemyList.Add(Enemy);
	}
	
	void OnTriggerExit(Collider Other)
	{
		EnemyAI Enemy = Other.GetComponent<EnemyAI>();
		if (Enemy)
			EnemyList.Remove(Enemy);
	}
	
	public ThrowDatum GetRandomThrow()
	{
		// Returns null for an empty list.
		return TowerList.Count > 0 ? TowerList[UnityEngine.Random.Range(0, TowerList.Count)] : null;
	}
	
	public bool HasEnemy(EnemyAI Enemy)
	{
		return EnemyList.Contains(Enemy);
	}
}
