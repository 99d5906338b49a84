using UnityEngine;

/// <summary>
/// Enemies are enraged by default until teleport starts, rechecked every frame.
/// </summary>
public class SetDefaultEnraged : MonoBehaviour {

	// Update is called once per frame
	void Update () {
	
		if(Game.Instance.TeleportStarted == false)
		{
			Game.Instance.EnragedByDefault = true;
		}
		else
		{
			Game.Instance.EnragedByDefault = false;
		}

	}
}
