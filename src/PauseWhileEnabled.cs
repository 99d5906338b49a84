/*
 * Keeps the game paused while this object is enabled, passing its GameObject to SetPaused on both
 * enable and disable.
 */
using UnityEngine;

public class PauseWhileEnabled : MonoBehaviour
{	
	void OnEnable()
	{
        if (Application.isPlaying && Game.Instance)
		{
            Game.Instance.SetPaused(true, gameObject);
		}
	}
	
	void OnDisable()
	{
        // On disable it checks HasInstance instead of Instance, while enable checks Instance
        // directly.
        if (Application.isPlaying && Game.HasInstance)
		{
            Game.Instance.SetPaused(false, gameObject);
		}
	}
}
