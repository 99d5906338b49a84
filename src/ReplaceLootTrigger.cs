/*
 * Swaps the drop table of an enemy that enters this trigger for Loot, as long as the enemy passes
 * an optional spawn-group filter and an optional prefab-type filter. If neither filter is set,
 * nothing happens. TriggerCount is reset to one on each enable, so only one swap happens per
 * enabling.
 */
using UnityEngine;

public class ReplaceLootTrigger : MonoBehaviour {

	public GameObject TriggerOnSpawnGroup;
	public GameObject TriggerOnPrefabType;
	public LootTable Loot;
	private int TriggerCount;
	// Use this for initialization
	void OnEnable () {
		TriggerCount = 1;
	}

	void OnTriggerEnter(Collider Other)
	{
		if(TriggerOnSpawnGroup || TriggerOnPrefabType)
		{

			bool ValidSpawnGroup = false;
			bool ValidPrefabType = false;
			if(TriggerOnSpawnGroup)
			{
				EnemyAI EnemyRef = Other.GetComponent<EnemyAI>();
				if(EnemyRef && EnemyRef.SpawnGroup.gameObject == TriggerOnSpawnGroup)
				{
					ValidSpawnGroup = true;
				}
			}
			if(TriggerOnPrefabType)
			{
				if(GameObjectInstance.CheckRefID(Other,TriggerOnPrefabType))
				{
					ValidPrefabType = true;
				}
			}
			// A filter that is not set counts as passed, so when only one filter is assigned, only
			// that one has to match.
			if(ValidSpawnGroup || !TriggerOnSpawnGroup)
			{
				if(ValidPrefabType || !TriggerOnPrefabType)
				{

					// The count drops on every matching collider, so only the first match after
					// enabling reaches zero. If that collider has no EnemyAI, or Loot is unset,
					// that enabling swaps nothing.
					if(--TriggerCount == 0 && Loot)
					{
						EnemyAI EnemyRef = Other.GetComponent<EnemyAI>();
						if(EnemyRef)
						{
							EnemyRef.Drops = Loot;
						}
					}
					
				}
			}
		
		}

	}
}
