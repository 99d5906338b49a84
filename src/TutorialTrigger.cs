/*
 * Counts trigger entries that pass the optional spawn-group and prefab filters, and sends
 * TutorialFunction to TutorialObject on the first passing entry after each enable. With neither
 * filter set, nothing happens.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
	public GameObject TriggerOnSpawnGroup;
	public GameObject TriggerOnPrefabType;
	public GameObject TutorialObject;
	public string TutorialFunction;
	
	private int TriggerCount;

	private void OnEnable()
	{
		// Starting at 1 means the first passing entry brings it to 0; later entries go below zero
		// and never send again until the next enable.
		TriggerCount = 1; // reset trigger count whenever this occurs
	}

	private void OnTriggerEnter(Collider Other)
	{
		if(TriggerOnSpawnGroup || TriggerOnPrefabType)
		{
			var SpawnGroupTest = false;
			var PrefabTest = false;
			// is this exclusive to a certain type of item?
			if(TriggerOnSpawnGroup) // specific spawn group?
			{
				var Enemy = Other.GetComponent<EnemyAI>();
				if(Enemy && Enemy.SpawnGroup.gameObject == TriggerOnSpawnGroup)
				{
					SpawnGroupTest = true;
				}	
			}
			if(TriggerOnPrefabType && GameObjectInstance.CheckRefID(Other, TriggerOnPrefabType)) // specific prefab?
			{
				PrefabTest = true;
			}	

			// An unset filter counts as passed, so with both filters set both must match.
			if((SpawnGroupTest || !TriggerOnSpawnGroup) && (PrefabTest || !TriggerOnPrefabType))
			{
				if(--TriggerCount == 0 && TutorialObject)
				{
					TutorialObject.SendMessage(TutorialFunction, Other,SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
