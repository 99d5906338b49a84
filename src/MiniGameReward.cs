/*
 * Rewards placed along splines. Enabled ones register in a static list. The first reward to run
 * Start waits a frame and then swaps the positions of every reward with AllowShuffle, so their
 * layout changes each run. When the caravan enters a reward, its loot table drops at that spot.
 * After ResultsDelay, every pickup in the scene is touched and MiniGame shows the results.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(PlaceOnSpline))]
public class MiniGameReward : MonoBehaviour 
{
	static private List<MiniGameReward> AllRewards = new List<MiniGameReward>();
	/// <summary>
	/// Static, so only the first reward to start runs the shuffle. Nothing here sets it back to
	/// false.
	/// </summary>
	static private bool Shuffled = false;

	public bool AllowShuffle;
	public LootTable Loot;
	public Transform CastleLoc;
	public float ResultsDelay = 3f;


	// Use this for initialization
	void Start()
	{
		if (!Shuffled)
		{
			Shuffled = true;
			StartCoroutine(ShuffleRewards());
		}
	}
	void OnEnable()
	{
		AllRewards.Add(this);
	}
	void OnDisable()
	{
		AllRewards.Remove(this);
	}

	void OnTriggerEnter(Collider Other)
	{
		MiniGameCaravan Caravan = Other.GetComponent<MiniGameCaravan>();
		if (Caravan && Loot)
		{
			// Drops loot on every entry by a caravan.
			Loot.DropLootAt(transform, null);
			StartCoroutine(ShowResults());

		}
	}
	IEnumerator ShuffleRewards()
	{
		// Wait until all rewards are initialized
		yield return null;

		// Always attempt shuffle for now
		List<MiniGameReward> ShuffleList = new List<MiniGameReward>();
		foreach (MiniGameReward Reward in AllRewards)
		{
			if (Reward.AllowShuffle)
			{
				ShuffleList.Add(Reward);
			}
		}

		// Randomize the positions
		int IdxN = ShuffleList.Count;
		// Fisher-Yates shuffle: each index from last down to 1 swaps with a random index from 0 to
		// itself, since the upper bound of the int Range is exclusive, hence the +1. With 3 items,
		// index 2 draws from 0..2 and index 1 from 0..1.
		while (IdxN > 1)
		{
			--IdxN;
			int IdxK = Random.Range(0, IdxN+1);
			MiniGameReward Temp = ShuffleList[IdxK];
			ShuffleList[IdxK] = ShuffleList[IdxN];
			ShuffleList[IdxN] = Temp;
		}

		// Pass shuffled list back to the rewards list
		List<Vector3> SlotPositions = new List<Vector3>();
		List<Quaternion> SlotRotations = new List<Quaternion>();
		foreach (MiniGameReward Reward in AllRewards)
		{
			SlotPositions.Add(Reward.transform.position);
			SlotRotations.Add(Reward.transform.rotation);
		}
		int Idx = 0;
		while (Idx < AllRewards.Count)
		{
			// Each shuffleable slot, in list order, receives the next shuffled reward at that
			// slot's pose, while other rewards stay where they are. For example, slots A(shuffle),
			// B(no), C(shuffle) with the shuffle [C, A] move C to A's slot and A to C's slot.
			if (ShuffleList.Count > 0 && AllRewards[Idx].AllowShuffle)
			{
				AllRewards[Idx] = ShuffleList[0];
				ShuffleList[0].transform.position = SlotPositions[Idx];
				ShuffleList[0].transform.rotation = SlotRotations[Idx];
				ShuffleList.RemoveAt(0);
			}
			++Idx;
		}
	}
	IEnumerator ShowResults()
	{
		yield return new WaitForSeconds(ResultsDelay);
		// Touches every pickup in the scene, including those just dropped, before showing the
		// results.
		Pickup[] AllPickups = FindObjectsOfType(typeof(Pickup)) as Pickup[];
		foreach (Pickup P in AllPickups)
		{
			P.OnInputTouched();
		}
		MiniGame.Instance.ShowResults();
	}
}
