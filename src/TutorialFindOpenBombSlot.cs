/*
 * Moves this object onto an open bomb location from Game.Instance.FindOpenBombLocation each time
 * it is enabled, then toggles the configured object lists to show whether a location was found.
 * When one is found, up to two coroutines run side by side. One waits for the Gryphon's Launched
 * flag and the other waits for the stored location's Bomb field, and each flips its own pair of
 * lists. BombLoc is the state they share, and the planted wait reads it every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialFindOpenBombSlot : MonoBehaviour 
{
	private BiscuitBombLoc BombLoc;

	public List<GameObject> ActivateObjectsOnFound;
	public List<GameObject> DeactivateObjectsOnFound;
	public List<GameObject> ActivateObjectsOnNotFound;
	public List<GameObject> DeactivateObjectsOnNotFound;
	public List<GameObject> DeactivateObjectsOnPlanting;
	public List<GameObject> ActivateObjectsOnPlanting;
	public List<GameObject> DeactivateObjectsOnPlanted;
	public List<GameObject> ActivateObjectsOnPlanted;
	public bool WaitForPlanting = true;
	public bool WaitForPlanted = true;
		
	/// <summary>
	/// The search runs again on every enable, so re-enabling moves the object again and restarts
	/// the waits.
	/// </summary>
	private void OnEnable()
	{
		FindBombLocation();
	}
	
	private void FindBombLocation()
	{
		BombLoc = Game.Instance.FindOpenBombLocation();
		if(BombLoc)
		{
			gameObject.transform.position = BombLoc.gameObject.transform.position;
			foreach(GameObject GObj in ActivateObjectsOnFound)
			{
				if(GObj)
					GObj.SetActive(true);
			}
			foreach(GameObject GObj in DeactivateObjectsOnFound)
			{
				if(GObj)
					GObj.SetActive(false);
			}
			
			if(WaitForPlanting)
				StartCoroutine(WaitForBombPlanting());
			if(WaitForPlanted)
				StartCoroutine(WaitForBombPlanted());
		}
		else
		{
			foreach(GameObject GObj in ActivateObjectsOnNotFound)
			{
				if(GObj)
					GObj.SetActive(true);
			}
			foreach(GameObject GObj in DeactivateObjectsOnNotFound)
			{
				if(GObj)
					GObj.SetActive(false);
			}
		}
	}
	
	private IEnumerator WaitForBombPlanting()
	{
		// If there is no Gryphon the loop ends at once, and the check below then skips both lists,
		// so nothing is toggled.
		while((Game.Instance.Gryphon) && !Game.Instance.Gryphon.Launched)
			yield return null;
		
		if((Game.Instance.Gryphon) && Game.Instance.Gryphon.gameObject.activeSelf)
		{
			foreach(GameObject GObj in DeactivateObjectsOnPlanting)
			{
				if(GObj)
					GObj.SetActive(false);
			}
			foreach(GameObject GObj in ActivateObjectsOnPlanting)
			{
				if(GObj)
					GObj.SetActive(true);
			}
		}
	}
	
	private IEnumerator WaitForBombPlanted()
	{
		// There is no timeout: while the object stays active, this polls every frame until a bomb
		// is assigned to this location.
		while(!BombLoc.Bomb)
			yield return null;
		
		if(BombLoc.Bomb)
		{
			foreach(GameObject GObj in DeactivateObjectsOnPlanted)
			{
				if(GObj)
					GObj.SetActive(false);
			}
			foreach(GameObject GObj in ActivateObjectsOnPlanted)
			{
				if(GObj)
					GObj.SetActive(true);
			}
		}
	}
}
