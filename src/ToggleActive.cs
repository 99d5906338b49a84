using UnityEngine;

/// <summary>
/// Each click flips Target's active state; nothing happens when Target is unset.
/// </summary>
public class ToggleActive : MonoBehaviour
{
	public GameObject Target;
	
	void OnClick()
	{
		if (Target)
		{
			Target.SetActive(!Target.activeSelf);
		}
	}
}
