/*
 * Waits for the Game singleton, hands it the hidden tutorial panel, and stores every child
 * collider, inactive ones included, in a static list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialInit : MonoBehaviour {

	public GameObject TutorialPanelObject;
	public static List<Collider> UIColliderList = new List<Collider>();
	
	void Awake()
	{
		StartCoroutine(InitializeWhenReady());
	}
	
	IEnumerator InitializeWhenReady()
	{
		while (!Game.HasInstance) yield return null;
		
		if (TutorialPanelObject)
		{
			Game.Instance.TutorialPanelObject = TutorialPanelObject;
			Game.Instance.TutorialPanel = TutorialPanelObject.GetComponent<TutorialPanel>();
			TutorialPanelObject.SetActive(false);
		}

		UIColliderList = new List<Collider>(GetComponentsInChildren<Collider>(true));
	}
}
