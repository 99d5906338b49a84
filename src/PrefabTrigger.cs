/*
 * Activates Target on the first qualifying trigger entry after each enable; an entering collider
 * qualifies when it matches every filter that is set, spawn group and prefab type.
 */
using UnityEngine;
using System.Collections; //For Arrays.

public class PrefabTrigger : MonoBehaviour
{
	public GameObject TriggerOnSpawnGroup = null;	
	public GameObject TriggerOnPrefabType = null;
	public GameObject Target = null;
	
	private int TriggerCount = 0;

	// Use this for initialization
	private void OnEnable()
	{
		TriggerCount = 1;
	}
	
	private void OnTriggerEnter(Collider Other)
	{
		// With neither filter set, no entry counts.
		if (TriggerOnSpawnGroup != null || TriggerOnPrefabType != null)
		{
			bool SpawnGroupSame = false;
			bool PrefabTypeSame = false;
			if (TriggerOnSpawnGroup != null)
			{
				EnemyAI Instance = Other.GetComponent<EnemyAI>();
				if (Instance != null && Instance.SpawnGroup.gameObject == TriggerOnSpawnGroup)
				{
					SpawnGroupSame = true;
				}
			}
			if (TriggerOnPrefabType != null && GameObjectInstance.CheckRefID(Other, TriggerOnPrefabType))
			{
				PrefabTypeSame = true;
			}
			
			//Work with entire spawn groups as well as an object type.
			if ((SpawnGroupSame == true || TriggerOnSpawnGroup == null) && (PrefabTypeSame == true || TriggerOnPrefabType == null))
			{
				TriggerCount--;
				// The count starts at 1, so only the first match reaches 0; later matches go
				// negative and do nothing.
				if (TriggerCount == 0 && Target != null)
				{
					Target.SetActive(true);
				}
			}
		}			
	}
}
