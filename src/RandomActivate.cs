using System;
using UnityEngine;
using System.Collections; //For Arrays.

public class RandomActivate : MonoBehaviour
{
	public GameObject Target = null;
	public Vector2 StartDelay = Vector2.zero;
	public Vector2 LoopDelay = Vector2.zero;
		
	// Use this for initialization
	private void Start()
	{
		// Delays are picked between x and y seconds. The loop restarts itself until the object is
		// disabled or destroyed.
		StartCoroutine(DelayActivate(UnityEngine.Random.Range(StartDelay.x, StartDelay.y)));
	}
	
	private IEnumerator DelayActivate(float Delay)
	{
		yield return new WaitForSeconds(Delay);
		if (Target != null)
		{
			//Deactivate then reactivate to play any sounds / effects.
			Target.SetActive(false);
			Target.SetActive(true);
		}
		
		//Restart ourselves.
		StartCoroutine(DelayActivate(UnityEngine.Random.Range(LoopDelay.x, LoopDelay.y)));	
	}
}
