/*
 * Activates every object in TargetList when TriggerObject enters this trigger and deactivates them
 * when it leaves; other colliders are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerVisibleList : MonoBehaviour
{
	public List<GameObject> TargetList = new List<GameObject>();
	public GameObject TriggerObject;

	private void SetListState(bool Enable)
	{
		foreach (var Go in TargetList)
		{
			// Null or destroyed list entries are skipped.
			if (Go)
			{
				Go.SetActive(Enable);
			}
		}
	}

	private void OnTriggerEnter(Collider Other)
	{
		if (TriggerObject && (Other.gameObject == TriggerObject))
		{
			SetListState(true);
		}
	}

	private void OnTriggerExit(Collider Other)
	{
		if (TriggerObject && (Other.gameObject == TriggerObject))
		{
			SetListState(false);
		}
	}
}
