/*
 * Keeps a shared registry of ambushes by the spline they are placed on, and every ambush starts
 * hidden. EnableRandomAmbush shows a random subset of one spline's ambushes. When a caravan enters
 * an active ambush's trigger, TriggerAmbush activates the linked objects and totals the enemies
 * their spawn groups and chained groups can produce. It then waits until OnDied has counted that
 * many EnemyAI deaths, grants one life and lets the caravan drive on. ResetAmbush deactivates
 * those groups and destroys every enemy listed in EnemyAI.AllEnemies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(PlaceOnSpline))]
public class MiniGameAmbush : MonoBehaviour
{
	public GameObject[] ActivateOnAmbush;

	/// <summary>
	/// Shared by all instances and keyed by spline. Awake adds to it and nothing here removes
	/// entries, so several ambushes on one spline share a single list.
	/// </summary>
	static private Dictionary<Spline, List<MiniGameAmbush>> AmbushDict = new Dictionary<Spline, List<MiniGameAmbush>>();

	/// <summary>
	/// TriggerAmbush sets this through ProcessGroup. The wait loop ends once TotalKilled reaches
	/// it.
	/// </summary>
	private int TotalEnemies;
	/// <summary>
	/// OnDied counts every EnemyAI death while this component is enabled, not only deaths from this
	/// ambush's groups.
	/// </summary>
	private int TotalKilled;


	void Awake()
	{
		PlaceOnSpline POS = GetComponent<PlaceOnSpline>();
		if (AmbushDict.ContainsKey(POS.Spline))
		{
			AmbushDict[POS.Spline].Add(this);
		}
		else
		{
			AmbushDict.Add(POS.Spline, new List<MiniGameAmbush>(){this});
		}
		// Registration happens before this line because the ambush stays hidden until
		// EnableRandomAmbush picks it.
		gameObject.SetActive(false);
	}

	void OnEnable()
	{
		Game.Instance.OnDied += OnDied;
	}
	void OnDisable()
	{
		// Unsubscribes only when a Game instance exists, so disabling does not go through
		// Game.Instance when there is none.
		if (Game.HasInstance)
		{
			Game.Instance.OnDied -= OnDied;
		}
	}

	void OnTriggerEnter(Collider Other)
	{
		MiniGameCaravan Caravan = Other.GetComponent<MiniGameCaravan>();
		if (Caravan)
		{
			StartCoroutine(TriggerAmbush(Caravan));
		}
	}
	void OnDied(GameObject GameObj)
	{
		// A null object or one without EnemyAI is ignored, so only enemy deaths move the count.
		EnemyAI EnemyObj = GameObj ? GameObj.GetComponent<EnemyAI>() : null;
		if (EnemyObj)
		{
			++TotalKilled;
			if (TotalKilled == TotalEnemies)
			{

			}
		}
	}

	void ResetSpawnGroup(SpawnGroup Group)
	{
		if (Group)
		{
			// Recurses down each chained group before deactivating this one, so the whole chain
			// ends up inactive. A null link ends that branch.
			ResetSpawnGroup(Group.EnableGroupOnDamage);
			ResetSpawnGroup(Group.EnableGroupOnAllDead);
			ResetSpawnGroup(Group.EnableGroupOnPctDead);
			Group.gameObject.SetActive(false);
		}
	}
	public void ResetAmbush()
	{
		// Reset the object group
		foreach (GameObject GameObj in ActivateOnAmbush)
		{
			if (GameObj)
			{
				ResetSpawnGroup(GameObj.GetComponent<SpawnGroup>());
				GameObj.SetActive(false);
			}
		}

		// Destroy any remaining enemies
		while (EnemyAI.AllEnemies.Count > 0)
		{
			if (EnemyAI.AllEnemies[0])
			{
				GameObject.Destroy(EnemyAI.AllEnemies[0].gameObject);
			}
			EnemyAI.AllEnemies.RemoveAt(0);
		}

		// Reset enabled state
		gameObject.SetActive(false);
	}
	

	IEnumerator TriggerAmbush(MiniGameCaravan Caravan)
	{
		if (!Caravan)
		{
			yield break;
		}

		// Publishes the running ambush on MiniGame while it lasts. It is cleared only after every
		// counted enemy has died.
		MiniGame.Instance.CurrentAmbush = this;
		Caravan.SetAmbushed(true);

		List<SpawnGroup> KnownGroups = new List<SpawnGroup>();
		TotalEnemies = 0;
		// Both counters are reset here, so re-triggering starts a fresh count.
		TotalKilled = 0;

		// Turn on the game objects.
		foreach (GameObject GameObj in ActivateOnAmbush)
		{
			if (GameObj)
			{
				GameObj.SetActive(true);
				SpawnGroup Group = GameObj.GetComponent<SpawnGroup>();
				if (Group)
				{
					ProcessGroup(ref TotalEnemies, ref KnownGroups, Group);
				}
			}
		}

		// Wait till all the enemies die
		while(TotalKilled < TotalEnemies)
		{
			yield return null;
		}

		// Provide your reward for success
		MiniGame.Instance.AddLives(1);
		MiniGame.Instance.CurrentAmbush = null;
		Caravan.SetAmbushed(false);
	}

	// Spawn pools are recursive, so this will make sure we don't process them twice.
	void ProcessGroup(ref int NumTotal, ref List<SpawnGroup> KnownGroups, SpawnGroup Group)
	{
		// Each group is counted from its top parent, and KnownGroups stops any tree from being
		// counted twice. For example, if A enables B on all dead and B enables A, then A and B are
		// counted once each and the second visit to A stops.
		Group = Group ? Group.GetTopParentGroup() : Group;
		if (Group && !KnownGroups.Contains(Group))
		{
			KnownGroups.Add(Group);
			NumTotal += Group.CalculateNumInGroup<EnemyAI>();
			ProcessGroup(ref NumTotal, ref KnownGroups, Group.EnableGroupOnAllDead);
			ProcessGroup(ref NumTotal, ref KnownGroups, Group.EnableGroupOnDamage);
			ProcessGroup(ref NumTotal, ref KnownGroups, Group.EnableGroupOnPctDead);

			// Hard coded for now.
			foreach (Transform Child in Group.transform)
			{
				SpawnGroup ChildGroup = Child.GetComponent<SpawnGroup>();
				if (ChildGroup)
				{
					ProcessGroup(ref NumTotal, ref KnownGroups, ChildGroup.EnableGroupOnAllDead);
					ProcessGroup(ref NumTotal, ref KnownGroups, ChildGroup.EnableGroupOnDamage);
					ProcessGroup(ref NumTotal, ref KnownGroups, ChildGroup.EnableGroupOnPctDead);
				}
			}
		}
	}


	// Static Functions
	static public void EnableRandomAmbush(Spline Path)
	{
		if (AmbushDict.ContainsKey(Path))
		{
			MiniGamePathSplit PathSplit = Path.GetComponent<MiniGamePathSplit>();
			// A spline without a MiniGamePathSplit enables one ambush.
			int NumRandom = PathSplit ? PathSplit.RandomAmbushCount : 1;

			// Make a copy of our list.
			List<MiniGameAmbush> RandomList = new List<MiniGameAmbush>(AmbushDict[Path]);
			
			// Find N that we wish to enable
			while (NumRandom > 0 && RandomList.Count > 0)
			{
				// Each pass uses up one pick, even when the chosen entry is destroyed and stays in
				// the list. For example, with 3 ambushes and RandomAmbushCount 2, two distinct
				// ambushes are shown and the third is hidden below.
				MiniGameAmbush Ambush = RandomList[Random.Range(0, RandomList.Count)];
				if (Ambush)
				{
					Ambush.gameObject.SetActive(true);
					RandomList.Remove(Ambush);
				}
				--NumRandom;
			}

			// Diable the rest
			for (int Idx=0; Idx<RandomList.Count; ++Idx)
			{
				if (RandomList[Idx])
				{
					RandomList[Idx].gameObject.SetActive(false);
				}
			}
		}
	}
}
