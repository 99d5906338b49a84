/*
 * Activates Other WaitTime seconds after each enable of this object; this script never deactivates
 * it again.
 */
using UnityEngine;
using System.Collections;

public class EnableOtherDelayed : MonoBehaviour 
{
	public GameObject Other;
	public float WaitTime;
	
	void OnEnable()
	{
		StartCoroutine(EnableAfterPause());
	}
	
	IEnumerator EnableAfterPause()
	{
		yield return new WaitForSeconds(WaitTime);
		
		if(Other && !Other.activeSelf)
			Other.SetActive(true);
	}
}
