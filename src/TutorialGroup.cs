/*
 * Runs one tutorial: it gathers its TutorialEvent children as steps and watches for completion.
 * Completion comes from the final event finishing or from the path chosen by FailSafeCondition: a
 * message, a spawn group, a selection, a spell cast or a pickup. On completion it saves the
 * group's name, runs the final event's completion objects and deactivates the whole hierarchy. A
 * separate loop hides the tutorial panel while the player's health is at or below zero. Both
 * completion and skip end in ShutDown, which also re-enables the UI colliders and removes the
 * pickup handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialGroup : MonoBehaviour 
{
	/// <summary>
	/// A low-level tutorial is skipped in Awake once GetNumRunes returns more than 6.
	/// </summary>
	public bool LowLevelTutorial = false;
	public List<TutorialEvent> Steps;
	public TutorialEvent FinalTutorialEvent;

	public enum FailsafeConditions{OnMessage, OnDeath, OnSpawn, OnClick, OnSpellCast, OnItemPickup}
	/// <summary>
	/// With the default OnMessage, only a message equal to FailsafeMessage, or the final event
	/// finishing, completes the group.
	/// </summary>
	public FailsafeConditions FailSafeCondition = FailsafeConditions.OnMessage;
	public GameObject FailSafeCompletor;
	public int CompletionSpellId = 0;
	public string FailsafeMessage;
	/// <summary>
	/// Real-time seconds that FailsafeShutdown waits when the final event is not yet complete and
	/// the player is alive.
	/// </summary>
	public float FailSafeDelay;

	[HideInNormalInspector]
	public bool TutorialCompleted = false;
	/// <summary>
	/// When true, Awake does not disable the group after a saved completion and
	/// SetTutorialCompleted never saves, so the group runs every time.
	/// </summary>
	public bool AlwaysRun = false;

	public List<GameObject> UICleanupObjects;
	
	public bool HideOnPlayerDeath = true;
	
	private void Awake()
	{
		if(GameSave.Instance) // if save is initialised and tutorial complete has been saved, disable object
		{
			// && binds before ||. Example: with LowLevelTutorial true and 7 runes saved, the group
			// is disabled even if it was never completed, unless AlwaysRun is set.
			if(GameSave.Instance.GetTutorialComplete(name) || LowLevelTutorial && GameSave.Instance.GetNumRunes() > 6)
			{
				if(!AlwaysRun)
					gameObject.SetActive(false);
			}
		}
		
		// Awake keeps going after SetActive(false), so Steps is filled even for a group that was
		// just disabled.
		UpdateStepList();
	}
	
	/// <summary>
	/// Rebuilds Steps from every TutorialEvent in this hierarchy, inactive ones included; it can be
	/// called again after steps are added at run time.
	/// </summary>
	public void UpdateStepList()
	{
		// Load steps from children
		Steps = new List<TutorialEvent>(GetComponentsInChildren<TutorialEvent>(true)); // true = include inactive objects	
	}
	
	private void Start()
	{
		// This handler is removed only inside TutorialCompletedMessage and SkipTutorial, not in
		// OnDisable or ShutDown.
		Game.Instance.OnTutorialCompleted += TutorialCompletedMessage;
		
		StartCoroutine(CheckCompletionConditions());
		StartCoroutine(WaitForTutorialCompleted());
	}
	
	private void OnEnable()
	{
		// Started from OnEnable because deactivation stops coroutines, so each re-enable restarts
		// the panel watch.
		StartCoroutine(HideWhileDead());
	}
	
	private void OnDisable()
	{
		// Avoids going through Game.Instance when no instance exists.
		if(Game.HasInstance)
		{
			Game.Instance.OnItemPickup -= CheckPickupInventoryItem;
			Game.Instance.OnSpellUnlocked -= CheckSpellPickup;
		}
	}
		
	private IEnumerator CheckCompletionConditions()
	{
		yield return null; // wait a frame to initialise FailSafeCompletor if it is instantiated
		
		// OnMessage needs no polling, because TutorialCompletedMessage handles it.
		if(FailSafeCondition == FailsafeConditions.OnMessage)
			yield break;
		
		if(FailSafeCondition == FailsafeConditions.OnDeath)
		{
			SpawnGroup spawnGroup = FailSafeCompletor.GetComponent<SpawnGroup>();
			while(TutorialCompleted == false)
			{
				// The NumKilled != 0 test keeps an empty group (0 of 0) from counting as cleared;
				// with NumInGroup 3, it completes when NumKilled reaches 3.
				if(spawnGroup && spawnGroup.NumKilled >= spawnGroup.NumInGroup && spawnGroup.NumKilled !=0)
				{
					StartCoroutine(FailsafeShutdown()); // completed
					yield break;
				}
				
				yield return null;
			}
		}
		else if(FailSafeCondition == FailsafeConditions.OnSpawn)
		{
			SpawnGroup spawnGroup = FailSafeCompletor.GetComponent<SpawnGroup>();
			while(TutorialCompleted == false)
			{
				if(spawnGroup && spawnGroup.SpawningStarted)
				{
					StartCoroutine(FailsafeShutdown()); // completed
					yield break;
				}
				
				yield return null;
			}
		}
		else if(FailSafeCondition == FailsafeConditions.OnClick)
		{
			while(TutorialCompleted == false)
			{
				// When an enemy is selected, its spawn group must be FailSafeCompletor; otherwise
				// the selected object itself must be.
				if(Game.Instance.SelectionObject != null)
				{
					if(Game.Instance.SelectedEnemy != null)
					{
						if(Game.Instance.SelectedEnemy.SpawnGroup.gameObject == FailSafeCompletor.gameObject)
						{
							StartCoroutine(FailsafeShutdown()); // completed
							yield break;
						}
					}
					else if(Game.Instance.SelectionObject == FailSafeCompletor.gameObject)
					{
						StartCoroutine(FailsafeShutdown()); // completed
						yield break;
					}
				}
				
				yield return null;
			}
		}
		else if(FailSafeCondition == FailsafeConditions.OnSpellCast)
		{
			Spell TutorialSpell = Game.Instance.GetSpell(CompletionSpellId);
			if(TutorialSpell)
			{
				// The count is taken as a baseline, so only later casts count: starting from 4, it
				// completes at 5. If the spell is not found, this condition never completes the
				// group.
				var CastCount = TutorialSpell.CastCount;
				while(TutorialCompleted == false)
				{
					if(TutorialSpell.CastCount > CastCount)
					{
						StartCoroutine(FailsafeShutdown()); // completed
						yield break;
					}
					
					yield return null;
				}
			}
		}
		else if(FailSafeCondition == FailsafeConditions.OnItemPickup)
		{
			// Pickup completion uses events instead of polling. A completor with InventoryItem,
			// Spell or both adds a handler for each, and that handler is removed in OnDisable, in
			// ShutDown or when it fires.
			var Item = FailSafeCompletor.GetComponent<InventoryItem>();
			if(Item)
			{
				Game.Instance.OnItemPickup += CheckPickupInventoryItem;
			}
		
			var Sp = FailSafeCompletor.GetComponent<Spell>();
			if(Sp)
			{
				Game.Instance.OnSpellUnlocked += CheckSpellPickup;
			}
            yield break;
        }
		
		yield return null;
	}
	
	// watch for tutorial end messages
	private void TutorialCompletedMessage(string Message)
	{
		// FailsafeMessage must match exactly; the skip button message is handled whatever the
		// condition or completion state.
		if(Message.Equals(FailsafeMessage) && TutorialCompleted == false && FailSafeCondition == FailsafeConditions.OnMessage) // end
		{
			Game.Instance.OnTutorialCompleted -= TutorialCompletedMessage;
			StartCoroutine(FailsafeShutdown());
		}
		else if(Message.Equals("Button - SkipTutorial"))
		{
			SkipTutorial();
		}
	}
	
	private void SkipTutorial()
	{
		// Only the group stored as current reacts to a skip. A skip never calls
		// SetTutorialCompleted, so nothing is saved.
		if(Game.Instance.CurrentTutorialGroup == gameObject)
		{
			Game.Instance.OnTutorialCompleted -= TutorialCompletedMessage;
			ActivateObjectsOnComplete();
			ShutDown();
		}
	}
		
	private IEnumerator HideWhileDead()
	{
		yield return null;
		
		var StepsVisible = false;
		while(HideOnPlayerDeath)
		{
			if(Game.Instance && Game.Instance.Health <= 0) // player is dead
			{
				StepsVisible = false;
				if(Game.Instance && Game.Instance.TutorialPanelObject && Game.Instance.TutorialPanelObject.gameObject.activeSelf)
				{
					// This yields one frame for each visible step; with three visible steps, the
					// panel is hidden three frames after the check starts.
					foreach(var TutObj in Steps)
					{
						if(TutObj && TutObj.gameObject.activeSelf)
						{		
							StepsVisible = true;		
							yield return null;
						}				
					}
				}
				
				// StepsVisible stays true after a death, so once health is above zero the else
				// branch shows the panel again.
				if(StepsVisible && Game.Instance.TutorialPanelObject != null && Game.Instance.TutorialPanelObject.activeSelf) // if some steps are still visible hide the panel
					Game.Instance.TutorialPanelObject.gameObject.SetActive(false);
			}
			else if(StepsVisible && Game.Instance.TutorialPanelObject != null && !Game.Instance.TutorialPanelObject.activeSelf)
				Game.Instance.TutorialPanelObject.gameObject.SetActive(true); // not dead, steps are still visible so show the UI
						
			yield return null;
			
		} // while not disabled
		
		yield return null;
	}
	
	private IEnumerator WaitForTutorialCompleted()
	{
		// Without a FinalTutorialEvent this ends at once, and only the failsafe paths can complete
		// the group.
		if(FinalTutorialEvent)
		{
			while(FinalTutorialEvent.TutorialCompleted == false) // wait for tutorial complete
				yield return null;
			
			StartCoroutine(FailsafeShutdown());
		}
	}
	
	private IEnumerator FailsafeShutdown()
	{
		// The wait happens only when the final event is incomplete and health is above 0; with
		// FailSafeDelay 2, shutdown follows 2 real seconds after the trigger.
		if(FinalTutorialEvent && !FinalTutorialEvent.TutorialCompleted && Game.Instance.Health > 0) // if user hasn't completed all the events wait some time before shutting down, so that we don't shut down before they are done
		{
			var start = Time.realtimeSinceStartup;
			while(Time.realtimeSinceStartup < start + FailSafeDelay) // wait to shut down
				yield return null;
		}
		
		// Saving comes first, then the final event's completion objects, then the hierarchy is
		// hidden.
		SetTutorialCompleted();
		ActivateObjectsOnComplete();
		ShutDown();
	}
	
	private void ActivateObjectsOnComplete()
	{
		if(FinalTutorialEvent)
		{
			FinalTutorialEvent.ActivateCompleteObjects();
		}
	}
	
	private void SetTutorialCompleted()
	{
		if(!AlwaysRun)
			GameSave.Instance.SaveTutorialComplete(name); // save that the tutorial is complete	
	}
	
	private void ShutDown()
	{
		// hide all steps
		var Children = new List<Transform>(gameObject.GetComponentsInChildren<Transform>());
		// The array is built before any change, so every active transform, the root included, is
		// deactivated one by one and keeps activeSelf false afterwards.
		foreach(var Child in Children)
		{
			Child.gameObject.SetActive(false);
		}
		
		//hide step list
		if(Game.Instance.TutorialPanel != null)
		{
			Game.Instance.TutorialPanelObject.gameObject.SetActive(false);
		}

		foreach(GameObject GObj in UICleanupObjects)
			NGUITools.Destroy(GObj);
		
		//UI
		if(Game.Instance.TutorialPanel != null)
			TutorialInit.UIColliderList = new List<Collider>(Game.Instance.TutorialPanel.gameObject.transform.parent.GetComponentsInChildren<Collider>(true));
		
		// renable all UI colliders
		foreach(Collider Col in TutorialInit.UIColliderList)
		{
			// When a panel exists, the list is refreshed from the panel's parent with inactive
			// colliders included; otherwise the list already stored in TutorialInit is used.
			if(Col != null)
				Col.enabled = true;
		}	
		
		if(Game.HasInstance)
		{
			Game.Instance.OnItemPickup -= CheckPickupInventoryItem;
			Game.Instance.OnSpellUnlocked -= CheckSpellPickup;
			Game.Instance.CurrentTutorial = null;
		}
		
		gameObject.SetActive(false);
	}
	
	private void CheckPickupInventoryItem(InventoryItem Item)
	{
		// Matches by UID against FailSafeCompletor's InventoryItem; the activeSelf check ignores
		// pickups once the group is hidden.
		if(gameObject.activeSelf && Item.UID == FailSafeCompletor.GetComponent<InventoryItem>().UID)
		{
			Game.Instance.OnItemPickup -= CheckPickupInventoryItem;
			StartCoroutine(FailsafeShutdown());
		}
	}
	
	private void CheckSpellPickup(Spell Sp, bool SkipAnim)
	{
		// A spell matches by SpellID, and only while the condition is still OnItemPickup.
		if(FailSafeCondition == FailsafeConditions.OnItemPickup && Sp.SpellID == FailSafeCompletor.GetComponent<Spell>().SpellID)
		{
			Game.Instance.OnSpellUnlocked -= CheckSpellPickup;
			StartCoroutine(FailsafeShutdown());
		}
	}
}
