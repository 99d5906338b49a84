/*
 * Keeps this object's BoxCollider switched on every frame when the tutorial allows always-enabled
 * buttons; otherwise the component disables itself at Start.
 */
using UnityEngine;

public class AlwaysEnabledButton : MonoBehaviour
{
	BoxCollider Col;

	void Start()
	{
		if (Game.Instance.TutorialAllowAlwaysEnabledButtons)
			Col = GetComponent<BoxCollider>();
		else
			enabled = false;
	}

	void Update()
	{
		if (Col && !Col.enabled)
			Col.enabled = true;
	}
}
