/*
 * Mirrors this object's active state onto Other, switching it on and off with this one.
 */
using UnityEngine;

public class EnableOther : MonoBehaviour 
{
	public GameObject Other;
	
	void OnEnable()
	{
		if(Other && !Other.activeSelf)
			Other.SetActive(true);
	}
	void OnDisable()
	{
		if(Other && Other.activeSelf)
			Other.SetActive(false);
	}
}
