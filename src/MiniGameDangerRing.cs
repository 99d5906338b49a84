/*
 * Tracks living enemies that have entered its trigger. Each frame it counts how many of them lie
 * within the sphere collider's radius on the ground plane and exposes that number as EnemyCount.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniGameDangerRing : MonoBehaviour
{
	public List<EnemyAI> EnemyList = new List<EnemyAI>();

	private SphereCollider SphereCol;

	public int EnemyCount
	{
		get;
		private set;
	}


	void Start()
	{
		SphereCol = GetComponent<SphereCollider>();
	}

	void OnTriggerEnter(Collider Other)
	{
		EnemyAI Enemy = Other.GetComponent<EnemyAI>();
		// Skips enemies that are dead or already listed, so each enemy is held at most once.
		if (IsValidEnemy(Enemy) && !EnemyList.Contains(Enemy))
		{
			EnemyList.Add(Enemy);
		}
	}
	void OnTriggerExit(Collider Other)
	{
		EnemyAI Enemy = Other.GetComponent<EnemyAI>();
		if (Enemy)
		{
			EnemyList.Remove(Enemy);
		}
	}
	bool IsValidEnemy(EnemyAI Enemy)
	{
		return Enemy && Enemy.Health > 0;
	}

	void Update()
	{
		// Uses the collider's radius value as set, so object scaling is not applied to it.
		float SqrRadius = SphereCol.radius * SphereCol.radius;
		EnemyCount = 0;
		int Idx = 0;
		while (Idx < EnemyList.Count)
		{
			// Dead or destroyed enemies are removed in place. Idx does not advance, so the entry
			// that moves into this slot is checked next.
			if (!IsValidEnemy(EnemyList[Idx]))
			{
				EnemyList.RemoveAt(Idx);
			}
			else
			{
				Vector3 DiffVec = transform.position - EnemyList[Idx].transform.position;
				// Height is ignored so the count depends only on horizontal distance.
				DiffVec.y = 0f;
				if (DiffVec.sqrMagnitude <= SqrRadius)
				{
					++EnemyCount;
				}
				++Idx;
			}
		}
	}
}
