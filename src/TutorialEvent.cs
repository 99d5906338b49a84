/*
 * Drives one step of a scripted tutorial: it waits for a configured start condition, shows a
 * character, dialog, pointer arrow and optional image on the shared tutorial panel, then waits for
 * a configured completion condition before cleaning up and activating the next steps. Start
 * launches two coroutines: CheckActivationConditions, which ends in ActivateTutorial, and
 * ButtonManager. ActivateTutorial then runs DisplayTutorial and CheckCompletionConditions side by
 * side, and every completion path ends in CompleteTutorial. The TutorialStarted, TutorialActivated
 * and TutorialCompleted flags are shared by these coroutines, and most polling loops exit once
 * TutorialCompleted is set. Game.Instance events, the global current-tutorial reference and the
 * static collider list on TutorialInit are shared with other tutorial events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialEvent : MonoBehaviour
{
	/// <summary>
	/// Start triggers read by CheckActivationConditions; activation happens once, guarded by
	/// TutorialActivated in ActivateTutorial.
	/// </summary>
	public enum ActivateCondition
	{
		OnEnabled,
		OnDeath,
		OnSpawn,
		OnClick,
		OnSpellCast,
		OnItemDrop,
		OnTriggerEnter,
		OnMessage,
		OnItemPickup,
		OnMenuOpen,
	}
	
	/// <summary>
	/// Selects how DisplayTutorial places the finger arrow on the tutorial panel.
	/// </summary>
	public enum ArrowPointType
	{
		WorldObject,
		UIObjectName,
		DroppedItem,
		MoveOnSpline,
		MarketItem
	}
	
	/// <summary>
	/// Finish triggers read by CheckCompletionConditions; each branch ends by starting
	/// CompleteTutorial.
	/// </summary>
	public enum CompleteCondition
	{
		OnMessage,
		OnDeath,
		OnSpawn,
		OnClick,
		OnSpellCast,
		OnDelay,
		OnStun,
		OnItemPickup,
		OnGestureRecognized,
		OnMapMove,
		OnDismissOrAudioFinished
	}
	
	/// <summary>
	/// Passed to the panel's SetHintType only while InControlFocusStack reports gamepad mode; None
	/// hides the hint.
	/// </summary>
	public enum GamePadHintType
	{
		None,
		LTrigger_LAnalog_RAnalogClick,
		LAnalog,
		RAnalogClick,
		LTrigger_LAnalog_RTrigger,
		ButtonA,
		ButtonB,
		LTrigger_LAnalog_ButtonB,
		LAnalog_RTrigger,
		Back_Shop,
		Back_Spells,
	}
	
	/// <summary>
	/// Chooses which of the panel's two skip buttons DisplayTutorial turns on; the other one is
	/// turned off.
	/// </summary>
	[System.Serializable]
	public enum SkipButtonPosition
	{
		Top,
		Bottom
	}
	
	/// <summary>
	/// Only SpellSlot04 changes behaviour: with ForceUseSpellSlot set, ForceUseButton then picks
	/// the highest unlocked slot instead.
	/// </summary>
	public enum SpellSlot
	{
		SpellSlot01,
		SpellSlot02,
		SpellSlot03,
		SpellSlot04,
	}
	
	/// <summary>
	/// Arrow direction; ArrowRot turns it into a Z rotation for the finger sprite.
	/// </summary>
	public enum TutorialArrowPos
	{
		North,
		South,
		East,
		West
	}
	
	/// <summary>
	/// Each value maps to one character object on the tutorial panel; Lorlanix maps to one of two
	/// models.
	/// </summary>
	public enum TutorialCharacter
	{
		Gabuscus,
		Gryphon,
		ShopKeeper,
		Lorlanix,
		WhiteWizard
	}

	public SkipButtonPosition TutorialSkipButtonPosition = SkipButtonPosition.Top;
	public TutorialCharacter Character;
	public bool HideInMenus = true;
	public bool ShowCharacter = true;
	public bool TweenCharacterIn = true;
	public bool TweenCharacterOut = true;
	[Multiline]
	public string Dialog;
	public Vector3 DialogPositionOverride;
	public ArrowPointType TutorialArrowPointType = ArrowPointType.WorldObject;
	public InventoryItem MarketItemToPointAt;
	public GameObject TutorialActivator;
	public string ActivationMessage;
	public GameObject WorldObjectToHighlight;
	public string NameOfUIElementToHighlight;
	public GameObject SplineToMoveOn;
	public bool DisplayImage = false;
	public Texture ImageToDisplay;
	public float ImageScale = 1.0f;
	public ActivateCondition TutorialActivation = ActivateCondition.OnEnabled;
	public float ActivationDelay = 0.0f;
	public bool ActivationDelayRealtime = true;
	private GameObject DropItem;
	public string ForceUseButtonName;
	public SpellSlot SpellSlotToUse = SpellSlot.SpellSlot04;
	public bool ForceUseSpellSlot = false;
	public int ActivationSpellId;
	public HudUI.MenuType ActivationMenu;
	public bool PlayAudio = true;
	public bool DuckAudio = true;
	public AudioClip AudioClipToPlay;
	public bool PlayAudioThrough = false;
	public bool WaitForAudio = false;
	public bool PauseDuringTutorial = false;
	public bool MoveCamera = false;
	public Vector3 CameraPosition;
	public string ActivationEventToCall;
	public List<GameObject> ActivateObjectsOnStart;
	
	public GamePadHintType GamePadHint = GamePadHintType.None;
	
	public Vector3 ArrowOffset = Vector3.zero;
	
	/// <summary>
	/// Z rotation of the arrow for ArrowDirection: North 180, South 0, East 90, West -90. It is
	/// applied to the static fingertip and, through RotationFixed, to the spline-following copy.
	/// </summary>
	public Vector3 ArrowRot
	{
		get
		{
			if(ArrowDirection == TutorialArrowPos.North) return new Vector3(0, 0, 180);
			if(ArrowDirection == TutorialArrowPos.South) return new Vector3(0, 0, 0);
			if(ArrowDirection == TutorialArrowPos.East) return new Vector3(0, 0, 90);
			if(ArrowDirection == TutorialArrowPos.West) return new Vector3(0, 0, -90);
			return new Vector3(0, 0, 0);
		}
	}
	
	/// <summary>
	/// Defaults to South, which gives no rotation.
	/// </summary>
	public TutorialArrowPos ArrowDirection = TutorialArrowPos.South;
	
	public bool UseTutorialArrow = true;
	
	public bool ArrowBobbing = true;
	
	/// <summary>
	/// Speed handed to MoveOnSpline.SetSpline when the arrow follows a spline.
	/// </summary>
	public float SplineMoveSpeed = 400.0f;
	
	/// <summary>
	/// Wrap mode handed to MoveOnSpline; Loop repeats the path.
	/// </summary>
	public WrapMode LoopBehavior = WrapMode.Loop;
	
	/// <summary>
	/// Never assigned here; the panel's own DialogChatBubblePointer is used instead.
	/// </summary>
	private GameObject ChatBubblePointer;
	
	/// <summary>
	/// Found in Awake on the parent transform; supplies the group object for
	/// Game.CurrentTutorialGroup and the UICleanupObjects list that CompleteTutorial destroys.
	/// </summary>
	private TutorialGroup ParentGroup;
	/// <summary>
	/// Set at the top of DisplayTutorial; EnsureForceUseButton and ButtonManager wait for it before
	/// locking buttons.
	/// </summary>
	private bool TutorialStarted = false;
	/// <summary>
	/// True while an ArrowFollowObject loop is running; EnsureEnemyCompletor checks it so it does
	/// not start a second follower.
	/// </summary>
	private bool ArrowFollowing = false;
	
	/// <summary>
	/// Extra real-time wait in CompleteTutorial after the completion event is broadcast.
	/// </summary>
	public float CompletionDelay = 0.0f;
	/// <summary>
	/// Object whose state ends the tutorial; defaults to this object in Awake, and
	/// EnsureEnemyCompletor may replace it with a living enemy.
	/// </summary>
	public GameObject TutorialCompletor;
	
	public int CompletionSpellId;
	public string CompletionEventToCall;
	
	public string CompletedMessage;
	
	/// <summary>
	/// Seconds the OnDelay completion waits, in real time.
	/// </summary>
	public float AutoCloseDelay = 3.0f;
	
	public CompleteCondition TutorialCompletion = CompleteCondition.OnDelay;
	
	/// <summary>
	/// Set by CompleteTutorial; OnEnable reads it so a finished step turns itself off when
	/// re-enabled.
	/// </summary>
	[HideInNormalInspector]
	public bool TutorialCompleted = false;
	
	/// <summary>
	/// When set, Awake makes CompletedMessage equal to ForceUseButtonName, so an OnMessage
	/// completion waits for the forced button's message.
	/// </summary>
	public bool CompletedMessageUseForceButtonName = true;
	
	/// <summary>
	/// Number of camera pans the OnMapMove completion waits for; the global counter is reset to 0
	/// first.
	/// </summary>
	public int CameraPanCount = 100;
	
	/// <summary>
	/// Makes OnMapMove wait for the finger to be inside the HUD bounds instead of counting pans.
	/// </summary>
	public bool MapMoveWaitForPointerInView = false;
	/// <summary>
	/// Added to the HUD bounds' half-extents; the default (-50, -100) shrinks the box by 100 units
	/// in width and 200 in height.
	/// </summary>
	public Vector3 MoveMapSafeZone = new Vector3(-50, -100);
	
	/// <summary>
	/// Turned on by CompleteTutorial; this is how one step chains into the next.
	/// </summary>
	public List<GameObject> ActivateObjectsOnComplete;
	
	/// <summary>
	/// Runs before Start, so both targets are never null when the condition coroutines read them.
	/// </summary>
	private void Awake()
	{
		if(!this.TutorialActivator)
		{
			this.TutorialActivator = this.gameObject;
		}
		if(!this.TutorialCompletor)
		{
			this.TutorialCompletor = this.gameObject;
		}
		// Requires a parent transform; ParentGroup is null if the parent has no TutorialGroup.
		this.ParentGroup = this.transform.parent.gameObject.GetComponent<TutorialGroup>();
		// The "None" name means no button, so it does not override the message.
		if(CompletedMessageUseForceButtonName 
			&& !string.IsNullOrEmpty(this.ForceUseButtonName)
			&& ForceUseButtonName != "None")
		{
			this.CompletedMessage = this.ForceUseButtonName;
		}
	}
	
	/// <summary>
	/// Set once by ActivateTutorial; the activation polling loops exit when it becomes true.
	/// </summary>
	private bool TutorialActivated = false;
	
	/// <summary>
	/// UI object the arrow points at for UIObjectName and MarketItem types; resolved in
	/// DisplayTutorial or PointAtMarketItem.
	/// </summary>
	private GameObject HighlightObj;
	
	/// <summary>
	/// Both coroutines run for the life of this component; ButtonManager does nothing unless a
	/// force-use button is named.
	/// </summary>
	private void Start()
	{
		StartCoroutine(this.CheckActivationConditions());
		StartCoroutine(this.ButtonManager());
	}

	/// <summary>
	/// A step that already finished turns itself back off if something re-enables it, for example a
	/// previous step's ActivateObjectsOnComplete list.
	/// </summary>
	private void OnEnable()
	{
		if(TutorialCompleted)
		{
			this.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Removes every handler this event may have added. Removing a delegate that was never added is
	/// a no-op in C#, so this is done without checking the active conditions. The button lock is
	/// released too.
	/// </summary>
	private void OnDisable()
	{
		if(Game.HasInstance)
		{
			Game.Instance.OnItemPickup -= CheckPickupInventoryItem;
			Game.Instance.OnPickupDropped -= CheckPickup;
			Game.Instance.OnSpellUnlocked -= CheckSpellPickup;
			Game.Instance.OnTutorialCompleted -= TutorialCompletedMessage;
			Game.Instance.OnTutorialCompleted -= TutorialStartMessage;
			Game.Instance.OnSpellCast -= CheckSpellCastID;
			Game.Instance.OnSpellGestureRecognized -= CheckSpellGesture;
			ForceUseButton(false);
		}
	}
	
	/// <summary>
	/// Same cleanup as OnDisable, for objects destroyed while still active.
	/// </summary>
	private void OnDestroy()
	{
		if(Game.HasInstance)
		{
			Game.Instance.OnItemPickup -= CheckPickupInventoryItem;
			Game.Instance.OnPickupDropped -= CheckPickup;
			Game.Instance.OnSpellUnlocked -= CheckSpellPickup;
			Game.Instance.OnTutorialCompleted -= TutorialCompletedMessage;
			Game.Instance.OnTutorialCompleted -= TutorialStartMessage;
			Game.Instance.OnSpellCast -= CheckSpellCastID;
			Game.Instance.OnSpellGestureRecognized -= CheckSpellGesture;
			ForceUseButton(false);
		}
	}

	/// <summary>
	/// Polls or subscribes according to TutorialActivation. Polling branches check once per frame
	/// until the condition holds, then start ActivateTutorial and stop. Event branches subscribe a
	/// handler and end at once.
	/// </summary>
	IEnumerator CheckActivationConditions()
	{
		// The first check happens on the next frame, not during Start.
		yield return 0;
		// OnEnabled activates only if the activator is active at that moment; otherwise this
		// coroutine ends without activating.
		if(this.TutorialActivation == ActivateCondition.OnEnabled)
		{
			if(this.TutorialActivator && this.TutorialActivator.gameObject.activeSelf)
			{
				StartCoroutine(this.ActivateTutorial());
				yield break;
			}
		}
		else if(this.TutorialActivation == ActivateCondition.OnDeath)
		{
			// Either component may be missing. A spawn group counts once all of its members are
			// killed, and a destructable counts once it shows its damage model.
			SpawnGroup spawnGroup = this.TutorialActivator.GetComponent<SpawnGroup>();
			Destructable DestObj = this.TutorialActivator.GetComponent<Destructable>();
			// Example: NumInGroup 3 and NumKilled 3 activates; NumKilled 2 keeps polling.
			while(!this.TutorialActivated)
			{
				if(spawnGroup && spawnGroup.NumKilled >= spawnGroup.NumInGroup)
				{
					StartCoroutine(this.ActivateTutorial());
					yield break;
				}
				if(DestObj && DestObj.ShowDamageModel)
				{
					StartCoroutine(this.ActivateTutorial());
					yield break;
				}
				yield return 0;
			}		
		}
		else if(this.TutorialActivation == ActivateCondition.OnSpawn)
		{
			// Activates as soon as the activator's spawn group begins spawning.
			SpawnGroup spawnGroup = this.TutorialActivator.GetComponent<SpawnGroup>();
			while(!this.TutorialActivated)
			{
				if(spawnGroup && spawnGroup.SpawningStarted)
				{
					StartCoroutine(this.ActivateTutorial());
					yield break;
				}
				yield return 0;
			}
		}
		else if(this.TutorialActivation == ActivateCondition.OnClick)
		{
			// Before waiting for a click, the step activates at once if the activator's enemies
			// are already all dead, because they can no longer be clicked.
			SpawnGroup SGroup = this.TutorialActivator.GetComponent<SpawnGroup>();
			SpawnNode SNode = this.TutorialActivator.GetComponent<SpawnNode>();
			if(SGroup && SGroup.AllDead)
			{
				StartCoroutine(this.ActivateTutorial());
				yield break;
			}
			// Counts spawned enemies with positive health; a node whose enemies all have zero
			// health counts as cleared.
			if(SNode && SNode.EnemiesSpawned.Count > 0)
			{
				int EnemiesAlive = 0;
				foreach(EnemyAI Enemy in SNode.EnemiesSpawned)
				{
					if(Enemy.Health > 0)
					{
						EnemiesAlive += 1;
					}
				}
				if(EnemiesAlive <= 0)
				{
					StartCoroutine(this.ActivateTutorial());
					yield break;
				}
			}
			// A click counts when the selected enemy belongs to the activator's spawn group or
			// spawn node, or when a non-enemy selection is the activator itself.
			while(!this.TutorialActivated)
			{
				if(Game.Instance.SelectionObject != null)
				{
					if(Game.Instance.SelectedEnemy != null)
					{
						if(Game.Instance.SelectedEnemy.SpawnGroup.gameObject == this.TutorialActivator.gameObject)
						{
							StartCoroutine(this.ActivateTutorial());
							yield break;
						}
						else if(Game.Instance.SelectedEnemy.SpawnNode.gameObject == this.TutorialActivator.gameObject)
						{
							StartCoroutine(this.ActivateTutorial());
							yield break;
						}
					}
					else if(Game.Instance.SelectionObject == this.TutorialActivator.gameObject)
					{
						StartCoroutine(this.ActivateTutorial());
						yield break;
					}
				}
				yield return 0;
			}
		}
		else if(this.TutorialActivation == ActivateCondition.OnSpellCast)
		{
			// The spell may not exist yet, so this polls each frame until GetSpell returns it.
			Spell TutorialSpell = Game.Instance.GetSpell(ActivationSpellId);
			if(!TutorialSpell)
			{
				while(!TutorialSpell)
				{
					TutorialSpell = Game.Instance.GetSpell(ActivationSpellId);
					yield return 0;
				}
			}
			if(TutorialSpell)
			{
				// The cast count is taken once the spell is found, so only later casts count: if
				// it is 2 here, activation happens when it reaches 3.
				int CastCount = TutorialSpell.CastCount;
				while(!this.TutorialActivated)
				{
					if(TutorialSpell.CastCount > CastCount)
					{
						StartCoroutine(this.ActivateTutorial());
						yield break;
					}
					yield return 0;
				}
			}
		}
		else if(this.TutorialActivation == ActivateCondition.OnItemDrop)
		{
			// Activation then comes from CheckPickup when a matching pickup drops.
			Game.Instance.OnPickupDropped += CheckPickup;
			yield break;
		}
		else if(this.TutorialActivation == ActivateCondition.OnMessage)
		{
			// Activation then comes from TutorialStartMessage when another tutorial reports a
			// matching message.
			Game.Instance.OnTutorialCompleted += TutorialStartMessage;
			yield break;
		}
		else if(this.TutorialActivation == ActivateCondition.OnMenuOpen)
		{
			// Polls the HUD each frame until the configured menu is open.
			while(!this.TutorialActivated)
			{
				if(Game.Instance.Hud.IsMenuOpen(this.ActivationMenu))
				{
					StartCoroutine(this.ActivateTutorial());
					yield break;
				}
				yield return 0;
			}
		}
		yield return 0;
	}
	
	/// <summary>
	/// Handles dropped pickups for OnItemDrop activation. It compares the pickup's item UID, spell
	/// ID or rune ID with the matching component on the activator. On a match it stores the pickup,
	/// so a DroppedItem arrow can follow it, and unsubscribes.
	/// </summary>
	private void CheckPickup(Pickup Drop)
	{
		InventoryItem Item = this.TutorialActivator.GetComponent<InventoryItem>();
		Spell Sp = this.TutorialActivator.GetComponent<Spell>();
		Rune Run = this.TutorialActivator.GetComponent<Rune>();
		// If more than one check matches, ActivateTutorial runs again but does nothing, because
		// TutorialActivated is already set.
		if(Item && Drop.ItemPrefab && Drop.ItemPrefab.UID == Item.UID)
		{	//If the pickup in scene is the item we are looking for
			this.DropItem = Drop.gameObject;
			Game.Instance.OnPickupDropped -= CheckPickup;
			StartCoroutine(this.ActivateTutorial());
		}
		if(Sp && Drop.SpellPrefab && Drop.SpellPrefab.SpellID == Sp.SpellID)
		{
			this.DropItem = Drop.gameObject;
			Game.Instance.OnPickupDropped -= CheckPickup;
			StartCoroutine(this.ActivateTutorial());
			
		}
		if(Run && Drop.RunePrefab && Drop.RunePrefab.RuneID == Run.RuneID)
		{
			this.DropItem = Drop.gameObject;
			Game.Instance.OnPickupDropped -= CheckPickup;
			StartCoroutine(this.ActivateTutorial());
		}
	}
	
	/// <summary>
	/// Public handler for OnTutorialCompleted; starts this step when the message equals
	/// ActivationMessage and the step has not finished, then unsubscribes.
	/// </summary>
	public void TutorialStartMessage(string Message)
	{
		if(this.TutorialActivation == ActivateCondition.OnMessage && Message.Equals(this.ActivationMessage) && !this.TutorialCompleted)
		{
			StartCoroutine(this.ActivateTutorial());
			Game.Instance.OnTutorialCompleted -= TutorialStartMessage;
		}
	}
	
	/// <summary>
	/// Mirrors CheckActivationConditions for TutorialCompletion. It starts when ActivateTutorial
	/// does, so it runs next to DisplayTutorial. Polling branches exit through TutorialCompleted,
	/// and event branches hand off to the Check handlers below.
	/// </summary>
	IEnumerator CheckCompletionConditions()
	{
		yield return 0;
		// Completion then comes from TutorialCompletedMessage.
		if(this.TutorialCompletion == CompleteCondition.OnMessage)
		{
			Game.Instance.OnTutorialCompleted += TutorialCompletedMessage;
			yield break;
		}
		else if(this.TutorialCompletion == CompleteCondition.OnDeath)
		{
			// Same rules as the OnDeath activation branch, read from the completor.
			SpawnGroup spawnGroup = this.TutorialCompletor.GetComponent<SpawnGroup>();
			Destructable DestObj = this.TutorialCompletor.GetComponent<Destructable>();
			while(!this.TutorialCompleted)
			{
				if(spawnGroup && spawnGroup.NumKilled >= spawnGroup.NumInGroup)
				{
					StartCoroutine(this.CompleteTutorial());
					yield break;
				}
				if(DestObj && DestObj.ShowDamageModel)
				{
					StartCoroutine(this.CompleteTutorial());
					yield break;
				}
				yield return 0;
			}		
		}
		else if(this.TutorialCompletion == CompleteCondition.OnSpawn)
		{
			SpawnGroup spawnGroup = this.TutorialCompletor.GetComponent<SpawnGroup>();
			while(!this.TutorialCompleted)
			{
				if(spawnGroup && spawnGroup.SpawningStarted)
				{
					StartCoroutine(this.CompleteTutorial());
					yield break;
				}
				yield return 0;
			}
		}
		else if(this.TutorialCompletion == CompleteCondition.OnClick)
		{
			// Retargets TutorialCompletor to a living enemy, so only a click on that enemy's
			// object completes the step.
			if(MustClickEnemy)
			{
				StartCoroutine(this.EnsureEnemyCompletor());
			}
			// With MustClickEnemy off, a click on any enemy from the completor's spawn group or
			// spawn node also counts.
			while(!this.TutorialCompleted)
			{
				if(Game.Instance.SelectionObject != null)
				{
					if(Game.Instance.SelectedEnemy != null)
					{
						if(Game.Instance.SelectedEnemy.gameObject == this.TutorialCompletor.gameObject)
						{
							StartCoroutine(this.CompleteTutorial());
							yield break;
						}
						else if(!MustClickEnemy)
						{
							// Reached only when the selected enemy is not the completor itself.
							if(Game.Instance.SelectedEnemy.SpawnGroup.gameObject == this.TutorialCompletor.gameObject)
							{
								StartCoroutine(this.CompleteTutorial());
								yield break;
							}
							else if(Game.Instance.SelectedEnemy.SpawnNode.gameObject == this.TutorialCompletor.gameObject)
							{
								StartCoroutine(this.CompleteTutorial());
								yield break;
							}
						}
					}
					else if(Game.Instance.SelectionObject == this.TutorialCompletor.gameObject)
					{
						StartCoroutine(this.CompleteTutorial());
						yield break;
					}
				}
				yield return 0;
			}
		}
		else if(TutorialCompletion == CompleteCondition.OnSpellCast)
		{
			// CheckSpellCastID then handles every cast, right or wrong.
			Game.Instance.OnSpellCast += CheckSpellCastID;
			yield break;
		}
		else if(TutorialCompletion == CompleteCondition.OnDelay)
		{
			// Waits AutoCloseDelay seconds of real time, so it runs even while the game is paused.
			float start = Time.realtimeSinceStartup;
			while(Time.realtimeSinceStartup < start + this.AutoCloseDelay)
			{
				int TouchCount = Input.touchCount;
				// Any key pressed after the first 1.5 seconds ends the wait early.
				if(Time.realtimeSinceStartup > start + 1.5f 
					&& (Input.anyKeyDown || Input.touchCount > TouchCount) )
				{
					// Shifting start back by a whole delay puts the end time in the past. Example:
					// with a delay of 3 and a press at 2 seconds, start + 3 becomes the original
					// start, so the loop exits.
					start -= this.AutoCloseDelay;
				}
				yield return 0;
			}
			StartCoroutine(this.CompleteTutorial());
		}
		else if(TutorialCompletion == CompleteCondition.OnDismissOrAudioFinished)
		{
			// With no clip set, this finishes right away.
			float start = Time.realtimeSinceStartup;
			if(this.AudioClipToPlay)
			{
				bool AudioInterrupted = false;
				float ClipTime = this.AudioClipToPlay.length;
				// First waits for the clip to start playing, for at most the clip's length.
				while(!AudioController.IsPlaying(this.AudioClipToPlay.name)
						&& Time.realtimeSinceStartup < start + ClipTime)
				{
					yield return 0;
				}
				// Then waits until the clip stops, or until a key after the first 1.5 seconds
				// dismisses it.
				while(AudioController.IsPlaying(this.AudioClipToPlay.name)
						&& !AudioInterrupted)
				{
					int TouchCount = Input.touchCount;
					if(Time.realtimeSinceStartup > start + 1.5f 
						&& (Input.anyKeyDown || Input.touchCount > TouchCount) )
					{
						AudioInterrupted = true;
					}
					yield return 0;
				}
			}
			StartCoroutine(this.CompleteTutorial());
		}
		else if(TutorialCompletion == CompleteCondition.OnStun)
		{
			// Completes when the selected enemy belongs to the completor's spawn group and is
			// stunned, or when a non-enemy selection is the completor itself.
			while(!this.TutorialCompleted)
			{
				if(Game.Instance.SelectionObject != null)
				{
					if(Game.Instance.SelectedEnemy != null)
					{
						if(Game.Instance.SelectedEnemy.SpawnGroup.gameObject == this.TutorialCompletor.gameObject
							&& Game.Instance.SelectedEnemy.StunTimer > 0)
						{
							StartCoroutine(this.CompleteTutorial());
							yield break;
						}
					}
					else if(Game.Instance.SelectionObject == this.TutorialCompletor.gameObject)
					{
						StartCoroutine(this.CompleteTutorial());
						yield break;
					}
				}
				yield return 0;
			}
		}
		else if(TutorialCompletion == CompleteCondition.OnItemPickup)
		{
			// Subscribes to item pickups or spell unlocks depending on which component the
			// completor carries; the handlers compare IDs with it.
			InventoryItem Item = this.TutorialCompletor.GetComponent<InventoryItem>();
			if(Item)
			{
				Game.Instance.OnItemPickup += CheckPickupInventoryItem;
			}
			Spell Sp = this.TutorialCompletor.GetComponent<Spell>();
			if(Sp)
			{
				Game.Instance.OnSpellUnlocked += CheckSpellPickup;
			}
			yield break;
		}
		else if(TutorialCompletion == CompleteCondition.OnGestureRecognized)
		{
			Game.Instance.OnSpellGestureRecognized += CheckSpellGesture;
			yield break;
		}
		else if(TutorialCompletion == CompleteCondition.OnMapMove)
		{
			// Completes once the finger tip's local position falls inside the HUD bounds adjusted
			// by MoveMapSafeZone.
			if(MapMoveWaitForPointerInView)
			{
				// The bounds are computed once, so HUD layout changes after this point are not
				// seen.
				Bounds FingerBounds = NGUIMath.CalculateRelativeWidgetBounds(Game.Instance.Hud.transform);
				FingerBounds.extents += MoveMapSafeZone;
				while(!FingerBounds.Contains(Game.Instance.TutorialPanel.FingerTip.transform.localPosition))
				{
					yield return 0;
				}
				StartCoroutine(this.CompleteTutorial());
				yield break;
			}
			// Resets the shared pan counter so only pans made during this step count toward
			// CameraPanCount.
			Game.Instance.CameraPanCount = 0;
			while(Game.Instance.CameraPanCount < CameraPanCount)
			{
				yield return 0;
			}
			StartCoroutine(this.CompleteTutorial());
			yield break;
		}
		yield return 0;
	}
	
	/// <summary>
	/// Read by the OnClick completion and by the WorldObject arrow choice in DisplayTutorial.
	/// </summary>
	public bool MustClickEnemy = true;
	
	/// <summary>
	/// Picks a living enemy as the click target. From a spawn group it uses the last unit spawned;
	/// from a spawn node it picks a random spawned enemy; otherwise, or if the pick is dead, it
	/// takes the closest living enemy. Each frame it replaces a dead target and starts an arrow
	/// follower when none is running.
	/// </summary>
	IEnumerator EnsureEnemyCompletor()
	{
		EnemyAI Enemy = null;
		SpawnGroup SGroup = this.TutorialCompletor.GetComponent<SpawnGroup>();
		SpawnNode SNode = this.TutorialCompletor.GetComponent<SpawnNode>();
		// Each fallback measures from the current completor, so the nearest enemy is chosen
		// relative to the group, node or previous target.
		if(SGroup)
		{
			if(SGroup.LastUnitSpawned)
			{
				Enemy = SGroup.LastUnitSpawned;
				if(Enemy && Enemy.Health > 0)
				{
					this.TutorialCompletor = Enemy.gameObject;
				}
				else
				{
					Enemy = FindClosestAI(this.TutorialCompletor);
					if(Enemy)
					{
						this.TutorialCompletor = Enemy.gameObject;
					}
				}
			}
			else
			{
				Enemy = FindClosestAI(this.TutorialCompletor);
				if(Enemy)
				{
					this.TutorialCompletor = Enemy.gameObject;
				}
			}
		}
		else if(SNode)
		{
			// Random.Range with integers excludes the upper bound, so the index is always within
			// the list.
			if(SNode.EnemiesSpawned.Count > 0)
			{
				Enemy = SNode.EnemiesSpawned[Random.Range(0, SNode.EnemiesSpawned.Count)];
				if(Enemy && Enemy.Health > 0)
				{
					this.TutorialCompletor = Enemy.gameObject;
				}
				else
				{
					Enemy = FindClosestAI(this.TutorialCompletor);
					if(Enemy)
					{
						this.TutorialCompletor = Enemy.gameObject;
					}
				}
			}
			else
			{
				Enemy = FindClosestAI(this.TutorialCompletor);
				if(Enemy)
				{
					this.TutorialCompletor = Enemy.gameObject;
				}
			}
		}
		else
		{
			Enemy = FindClosestAI(this.TutorialCompletor);	
			if(Enemy)
			{
				this.TutorialCompletor = Enemy.gameObject;
			}
		}
		// TutorialCompletor keeps moving to the newest live target, which is what the OnClick
		// check compares against.
		while(!this.TutorialCompleted)
		{
			if(Enemy == null || Enemy.Health <= 0)
			{
				Enemy = FindClosestAI(this.TutorialCompletor);
				if(Enemy)
				{
					this.TutorialCompletor = Enemy.gameObject;
				}
			}
			// An earlier follower clears ArrowFollowing when its enemy dies, which lets the next
			// target get a follower here.
			if(!this.ArrowFollowing && Enemy && Enemy.Health > 0)
			{
				StartCoroutine(ArrowFollowObject(Enemy.gameObject, true, Enemy));
			}
			yield return 0;
		}
	}
	
	/// <summary>
	/// Returns the living EnemyAI nearest to GObj, skipping GObj's own EnemyAI, or null if none
	/// qualify. A null GObj, or one sitting exactly at the world origin, measures from the castle
	/// object instead.
	/// </summary>
	EnemyAI FindClosestAI(GameObject GObj = null)
	{
		Vector3 CompletorPosition = Vector3.zero;
		if(GObj != null)
		{
			CompletorPosition = GObj.transform.position;
		}
		// A zero position is treated as "no position", so the castle becomes the reference.
		if(CompletorPosition == Vector3.zero && Game.Instance && Game.Instance.CastleObject)
		{
			CompletorPosition = Game.Instance.CastleObject.transform.position;
		}
		EnemyAI closest = null;
		// Scans every EnemyAI in the scene, which costs time in proportion to the number of
		// enemies each time it is called.
		EnemyAI[] AiObjects = FindObjectsOfType(typeof(EnemyAI)) as EnemyAI[];
		float distance = Mathf.Infinity;
		foreach(EnemyAI go in AiObjects)
		{
			if(go && go.Health > 0)
			{
				// Excluding GObj's own enemy keeps a dying current target from being chosen again.
				if(GObj)
				{
					if(go != GObj.GetComponent<EnemyAI>())
					{
						float diff = (go.transform.position - CompletorPosition).magnitude;
						if (diff < distance)
						{
							distance = diff;
							closest = go;
						}
					}
				}
				else
				{
					float diff = (go.transform.position - CompletorPosition).magnitude;
					if (diff < distance)
					{
						distance = diff;
						closest = go;
					}
				}
			}
		}
		return closest;
	}
	
	/// <summary>
	/// Completes the step when a recognized gesture belongs to CompletionSpellId; other gestures
	/// are ignored and the handler stays subscribed.
	/// </summary>
	private void CheckSpellGesture(Spell Sp)
	{
		if(Sp.SpellID == this.CompletionSpellId)
		{
			Game.Instance.OnSpellGestureRecognized -= CheckSpellGesture;
			StartCoroutine(this.CompleteTutorial());
		}
	}

	/// <summary>
	/// Also requires this object to be active, because the handler can still fire between
	/// completion and OnDisable.
	/// </summary>
	private void CheckPickupInventoryItem(InventoryItem Item)
	{
		if(this.gameObject.activeSelf && Item.UID == this.TutorialCompletor.GetComponent<InventoryItem>().UID)
		{
			Game.Instance.OnItemPickup -= CheckPickupInventoryItem;
			StartCoroutine(this.CompleteTutorial());
		}
	}
	
	/// <summary>
	/// Spell-unlock handler for OnItemPickup completion; SkipAnim is not used here.
	/// </summary>
	private void CheckSpellPickup(Spell Sp, bool SkipAnim)
	{
		if(this.TutorialCompletion == CompleteCondition.OnItemPickup 
			&& Sp.SpellID == this.TutorialCompletor.GetComponent<Spell>().SpellID)
		{
			Game.Instance.OnSpellUnlocked -= CheckSpellPickup;
			StartCoroutine(this.CompleteTutorial());
		}
	}
	
	/// <summary>
	/// A wrong spell leaves the handler subscribed and replaces the dialog text with a retry
	/// prompt; the matching spell unsubscribes and completes the step.
	/// </summary>
	private void CheckSpellCastID(Spell Sp)
	{
		if(Sp.SpellID != this.CompletionSpellId)
		{
			Game.Instance.TutorialPanel.DialogBox.text = "Oops! That was the wrong spell. Try again!";
		}
		else
		{
			Game.Instance.OnSpellCast -= CheckSpellCastID;
			StartCoroutine(this.CompleteTutorial());
		}
	}
	
	/// <summary>
	/// Public handler for OnTutorialCompleted messages; mirrors TutorialStartMessage for the
	/// completion side.
	/// </summary>
	public void TutorialCompletedMessage(string Message)
	{
		if(this.TutorialCompletion == CompleteCondition.OnMessage && Message.Equals(this.CompletedMessage) && !this.TutorialCompleted)
		{
			StartCoroutine(this.CompleteTutorial());
			Game.Instance.OnTutorialCompleted -= TutorialCompletedMessage;
		}
	}

	/// <summary>
	/// Tears the step down. Audio is settled first, then the completion event and delay run, then
	/// TutorialCompleted is set, which ends the other polling coroutines. The character tweens out,
	/// the panel is hidden unless the next step reuses the character, follow-up objects are
	/// activated and cleanup objects destroyed. Deactivating this object last also stops its
	/// remaining coroutines and runs OnDisable.
	/// </summary>
	IEnumerator CompleteTutorial()
	{
		// Audio that is neither waited for nor allowed to play on is cut off, and three characters
		// play an interruption line; DisplayTutorial on the next step waits for these lines to
		// finish.
		if(!this.WaitForAudio && !this.PlayAudioThrough && this.PlayAudio && this.AudioClipToPlay)
		{
			if(AudioController.IsPlaying(this.AudioClipToPlay.name))
			{
				AudioController.Stop(this.AudioClipToPlay.name);
				switch(this.Character)
				{
					case TutorialCharacter.WhiteWizard:
						AudioController.Play("WizardInterruption");
					break;
					
					case TutorialCharacter.Lorlanix:
						AudioController.Play("LorlanixInterruption");
					break;
					
					case TutorialCharacter.ShopKeeper:
						AudioController.Play("ProphetInterruption");
					break;
				}
			}
		}
		else if(this.WaitForAudio && this.AudioClipToPlay)
		{
			// With WaitForAudio, completion is held until the clip ends.
			while(AudioController.IsPlaying(this.AudioClipToPlay.name))
			{
				yield return 0;
			}
		}
		// BroadcastMessage reaches every component under the HUD; DontRequireReceiver means a name
		// with no handler raises no error.
		if(Game.Instance.Hud != null)
		{
			Game.Instance.Hud.BroadcastMessage(this.CompletionEventToCall, SendMessageOptions.DontRequireReceiver);
		}
		// Real-time wait, so CompletionDelay still passes while the game is paused.
		if(this.CompletionDelay > 0.0f)
		{
			float start = Time.realtimeSinceStartup;
			while(Time.realtimeSinceStartup < start + this.CompletionDelay)
			{
				yield return 0;
			}
		}
		// Set before the tween-out so the loops in ForceUseButtonHider, ArrowFollowObject,
		// MoveCameraToPos and HideInMenuCheck stop this frame.
		this.TutorialCompleted = true;
		ForceUseButton(false);
		// Hides the finger, dialog, pointer, image and any spline finger clone, then plays the
		// active character's tween in reverse and waits for its duration in real time.
		if(this.ShowCharacter && this.TweenCharacterOut)
		{
			NGUITools.SetActive(Game.Instance.TutorialPanel.FingerTip, false);
			NGUITools.SetActive(Game.Instance.TutorialPanel.DialogBox.transform.parent.gameObject, false);
			NGUITools.SetActive(Game.Instance.TutorialPanel.DialogChatBubblePointer, false);
			NGUITools.SetActive(Game.Instance.TutorialPanel.DisplayImage.gameObject, false);
			if(this.FingerInstance != null)
			{
				NGUITools.SetActive(this.FingerInstance, false);
			}
			// The character shown is the first active entry in the panel's character list.
			GameObject ActiveObj = Game.Instance.TutorialPanel.TutorialCharacters.Find(delegate (GameObject chariter) {
				return NGUITools.GetActive(chariter);
			});
			UITweener CharacterTween = ActiveObj.GetComponent<UITweener>();
			if(this.ShowCharacter && CharacterTween)
			{
				CharacterTween.enabled = true;
				CharacterTween.Play(false);
				float start = Time.realtimeSinceStartup;
				while(Time.realtimeSinceStartup < start + CharacterTween.duration)
				{
					yield return 0;
				}
			}
		} 
		if(Game.Instance.TutorialPanel != null)
		{
			Game.Instance.TutorialPanel.SetHintType(GamePadHintType.None);
			// The panel stays up when a following step shows the same character with less than one
			// second of activation delay, so the character is not hidden and shown again between
			// the two steps.
			bool NextTutorialHasSameCharacter = false;
			foreach(GameObject GObj in this.ActivateObjectsOnComplete)
			{
				if(GObj)
				{
					TutorialEvent TutEvent = GObj.GetComponent<TutorialEvent>();
					if(TutEvent && TutEvent.ShowCharacter 
						&& TutEvent.Character == this.Character 
						&& TutEvent.ActivationDelay < 1.0f)
					{
						NextTutorialHasSameCharacter = true;
					}
				}
			}
			if(!NextTutorialHasSameCharacter)
			{
				Game.Instance.TutorialPanelObject.gameObject.SetActive(false);
			}
		}
		// Must come after the panel check above, which reads the same list.
		this.ActivateCompleteObjects();
		// Destroys the group's registered UI objects, such as the spline and finger clones made by
		// UseSpline.
		if(this.ParentGroup && this.ParentGroup.UICleanupObjects.Count > 0)
		{
			foreach(GameObject GObj in this.ParentGroup.UICleanupObjects)
			{
				if(GObj != null)
				{
					NGUITools.Destroy(GObj);
				}
			}
		}
		// Clears the global reference only after teardown; DisplayTutorial on the next step
		// compares against it.
		Game.Instance.CurrentTutorial = null;
		this.gameObject.SetActive(false);
		yield return 0;
	}
	
	/// <summary>
	/// Null entries are skipped.
	/// </summary>
	public void ActivateCompleteObjects()
	{
		foreach(GameObject GObj in this.ActivateObjectsOnComplete)
		{
			if(GObj)
			{
				GObj.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Runs at most once: the flag is set before any wait, so a second trigger during the delay
	/// does nothing. After the delay, the start objects are activated, the panel is awaited, and
	/// display and completion checks start together.
	/// </summary>
	IEnumerator ActivateTutorial()
	{
		if(!this.TutorialActivated)
		{
			this.TutorialActivated = true;
			// The real-time option ignores the time scale; WaitForSeconds uses scaled time and so
			// stalls while the game is paused.
			if(this.ActivationDelay > 0.0f)
			{
				if(this.ActivationDelayRealtime)
				{
					float start = Time.realtimeSinceStartup;
					while(Time.realtimeSinceStartup < start + this.ActivationDelay)
					{
						yield return 0;
					}
				}
				else
				{
					yield return new WaitForSeconds(this.ActivationDelay);
				}
			}
			// Entries are not null-checked, unlike ActivateObjectsOnComplete.
			foreach(GameObject GObj in this.ActivateObjectsOnStart)
			{
				GObj.SetActive(true);
			}
			// The panel can appear later than this step, so activation waits for it.
			while(!Game.Instance.TutorialPanel)
			{
				yield return 0;
			}
			StartCoroutine(DisplayTutorial());
			StartCoroutine(CheckCompletionConditions());
		}
	}
	
	/// <summary>
	/// Locks the UI to one button. With Enabled, it gathers every collider under the tutorial
	/// panel's parent, including inactive ones, except those with an active AlwaysEnabledButton. It
	/// disables them all, then re-enables the named target and removes it from the list. It returns
	/// true only when the target is found. Without Enabled, it re-enables every collider in the
	/// shared list. It always returns false while the player's health is zero or below.
	/// </summary>
	bool ForceUseButton(bool Enabled = false, string ButtonName = "")
	{
		// No locking is done while the player is dead; ButtonManager restores the buttons in that
		// state.
		if(Game.Instance.Health <= 0.0f)
		{
			return false;
		}
		if(Enabled && Game.HasInstance)
		{
			// The list is static on TutorialInit, so it is shared by every tutorial event and
			// rebuilt on each locking attempt.
			TutorialInit.UIColliderList = new List<Collider>(Game.Instance.TutorialPanel.transform.parent.GetComponentsInChildren<Collider>(true));
			// A copy is looped over because items are removed from the original inside the loop.
			List<Collider> BackupList = new List<Collider>(TutorialInit.UIColliderList);
			foreach(Collider Col in BackupList)
			{
				AlwaysEnabledButton AlwaysOn = Col.gameObject.GetComponent<AlwaysEnabledButton>();
				if(AlwaysOn && AlwaysOn.enabled)
				{
					TutorialInit.UIColliderList.Remove(Col);
				}
			}
			if(!string.IsNullOrEmpty(ButtonName))
			{
				foreach(Collider BCol in TutorialInit.UIColliderList)
				{
					if(BCol != null)
					{
						// Enabled is true on this path, so this turns each collider off.
						BCol.enabled = !Enabled;
					}
				}
				// Picks the highest unlocked spell slot, from 04 down to 01. The chosen slot's
				// object name replaces the button name, the stored force-use name and the
				// highlight name.
				if(this.ForceUseSpellSlot && SpellSlotToUse == SpellSlot.SpellSlot04)
				{
					if(!Game.Instance.TutorialPanel.SpellSlot04.Locked)
					{
						ForceUseButtonName = Game.Instance.TutorialPanel.SpellSlot04.gameObject.name;
						ButtonName = ForceUseButtonName;
						NameOfUIElementToHighlight = ForceUseButtonName;
					}
					else if(!Game.Instance.TutorialPanel.SpellSlot03.Locked)
					{
						ForceUseButtonName = Game.Instance.TutorialPanel.SpellSlot03.gameObject.name;
						ButtonName = ForceUseButtonName;
						NameOfUIElementToHighlight = ForceUseButtonName;
					}
					else if(!Game.Instance.TutorialPanel.SpellSlot02.Locked)
					{
						ForceUseButtonName = Game.Instance.TutorialPanel.SpellSlot02.gameObject.name;
						ButtonName = ForceUseButtonName;
						NameOfUIElementToHighlight = ForceUseButtonName;
					}
					else
					{
						ForceUseButtonName = Game.Instance.TutorialPanel.SpellSlot01.gameObject.name;
						ButtonName = ForceUseButtonName;
						NameOfUIElementToHighlight = ForceUseButtonName;
					}
				}
				// Market buttons are named "SortID. MarketButton - ItemName". "Self" targets that
				// button, and its name also becomes the completion message. Any other name is
				// treated as a child under the market button.
				if(MarketItemToPointAt)
				{
					if(ButtonName == "Self")
					{
						ButtonName = "" + MarketItemToPointAt.SortID + ". MarketButton - " + MarketItemToPointAt.ItemName;
						if(this.CompletedMessageUseForceButtonName)
						{
							this.CompletedMessage = ButtonName;
						}
					}
					else
					{
						ButtonName = "" + MarketItemToPointAt.SortID + ". MarketButton - " + MarketItemToPointAt.ItemName + "/" + ForceUseButtonName;
					}
				}
				// A path such as "Parent/Child" finds Parent and then enables every descendant
				// whose name contains the last segment; a single name enables the found object's
				// own collider.
				string[] Names = ButtonName.Split('/');
				GameObject ForceButton = GameObject.Find(Names[0]);
				// Descendants are searched including inactive ones, and every match is enabled,
				// not just the first.
				if(ForceButton && ForceButton.transform.childCount > 0
					&& Names.Length > 1)
				{
					List<Transform> UIList = new List<Transform>(ForceButton.GetComponentsInChildren<Transform>(true));
					foreach(Transform Trans in UIList)
					{
						if(Trans.name.Contains(Names[Names.Length - 1]))
						{
							Collider BCol = Trans.gameObject.GetComponent<Collider>();
							BCol.enabled = true;
							TutorialInit.UIColliderList.Remove(BCol);
						}
					}
					StartCoroutine(ForceUseButtonHider(TutorialInit.UIColliderList));
					return true;
				}
				else if(ForceButton)
				{
					// A button without its own collider still counts as found and returns true.
					Collider BCol = ForceButton.GetComponent<Collider>();
					if(BCol)
					{
						BCol.enabled = true;
						TutorialInit.UIColliderList.Remove(BCol);
					}
					StartCoroutine(ForceUseButtonHider(TutorialInit.UIColliderList));
					return true;
				}
				else
				{
					// Returning false makes EnsureForceUseButton try again next frame, as the
					// warning says.
					if(ButtonName != "None")
					{
						Debug.LogWarning(string.Format("{0} (Tutorial Event Warning) Could not find button name ({1})! Retrying next frame.", this, ButtonName));
					}
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		else
		{
			// Undoes the lock by turning every collider in the shared list back on.
			foreach(Collider BCol in TutorialInit.UIColliderList)
			{
				if(BCol)
				{
					BCol.enabled = true;
				}
			}
			return false;
		}
	}
	
	/// <summary>
	/// Waits for DisplayTutorial to start, then retries locking each frame until the target button
	/// exists. Between attempts it releases the partial lock.
	/// </summary>
	IEnumerator EnsureForceUseButton()
	{
		while(!this.TutorialStarted)
		{
			yield return 0;
		}
		// The name is read on every attempt, so a spell-slot choice made inside ForceUseButton is
		// reused.
		while(!this.ForceUseButton(true, this.ForceUseButtonName))
		{
			ForceUseButton(false);
			yield return 0;
		}
	}
	
	/// <summary>
	/// Keeps the lock in step with panel visibility until completion. While HideInMenuCheck has
	/// faded the panel out, the blocked colliders are enabled so open menus work. While the panel
	/// is visible they are disabled again.
	/// </summary>
	IEnumerator ForceUseButtonHider(List<Collider> UIColliderList)
	{
		UIPanel TutorialPanel = Game.Instance.TutorialPanel.gameObject.GetComponent<UIPanel>();
		while(!this.TutorialCompleted)
		{
			// HideInMenuCheck sets alpha to exactly 0 or 1, so these two branches cover both
			// states.
			if(TutorialPanel.alpha < 1.0f)
			{
				foreach(Collider BCol in UIColliderList)
				{
					if(BCol)
					{
						BCol.enabled = true;
					}
				}
			}
			else if(TutorialPanel.alpha > 0.0f)
			{
				foreach(Collider BCol in UIColliderList)
				{
					if(BCol)
					{
						BCol.enabled = false;
					}
				}
			}
			yield return 0;
		}
	}
	
	/// <summary>
	/// Builds the on-screen step. It claims the global current-tutorial slot, sets up the panel,
	/// skip button, pause and popup tween, and resolves the UI highlight target. It then broadcasts
	/// the activation event, shows one character with an optional tween-in, plays audio, sizes the
	/// dialog, and places the arrow by ArrowPointType. It finishes with the gamepad hint and the
	/// optional image.
	/// </summary>
	IEnumerator DisplayTutorial()
	{
		TutorialStarted = true;
		// Another step that is still showing is turned off, which runs its OnDisable and releases
		// its handlers and button lock.
		if(Game.Instance.CurrentTutorial != null &&
			Game.Instance.CurrentTutorial.activeSelf &&
			Game.Instance.CurrentTutorial != this.gameObject)
		{
			Game.Instance.CurrentTutorial.SetActive(false);
		}
		Game.Instance.CurrentTutorial = this.gameObject;
		// Throws if ParentGroup is null, so a TutorialGroup parent is required.
		Game.Instance.CurrentTutorialGroup = this.ParentGroup.gameObject;
		
		NGUITools.SetActive(Game.Instance.TutorialPanel.SkipTutorialButtonTop, this.TutorialSkipButtonPosition == SkipButtonPosition.Top);
		NGUITools.SetActive(Game.Instance.TutorialPanel.SkipTutorialButtonBottom, this.TutorialSkipButtonPosition == SkipButtonPosition.Bottom);
		
		// The panel's PauseWhileEnabled component is switched per step to match
		// PauseDuringTutorial.
		Game.Instance.TutorialPanelObject.GetComponent<PauseWhileEnabled>().enabled = this.PauseDuringTutorial;
		
		// Restarts the popup tween from its beginning.
		if (Game.Instance.TutorialPanel.TutorialPopup)
		{
			UITweener DialogTween = Game.Instance.TutorialPanel.TutorialPopup.GetComponent<UITweener>();
			if(DialogTween)
			{
				DialogTween.Play(true);
				DialogTween.Reset();
				DialogTween.enabled = true;
			}
			else
			{
				Debug.Log("No tween!");
			}
		}
		NGUITools.SetActive(Game.Instance.TutorialPanel.FingerTip, false);
		NGUITools.SetActive(Game.Instance.TutorialPanel.DialogBox.transform.parent.gameObject, false);
		NGUITools.SetActive(Game.Instance.TutorialPanel.DialogChatBubblePointer, false);
		// A UI name is resolved only when no world object is set. "Parent/Child" finds Parent and
		// keeps the last active descendant whose name contains Child; a plain name, or a parent
		// with no children, uses the found object itself.
		if(!this.WorldObjectToHighlight)
		{
			string[] SplitString = this.NameOfUIElementToHighlight.Split('/');
			GameObject Parent = GameObject.Find(SplitString[0]);
			if(Parent && Parent.transform.childCount > 0
				&& SplitString.Length > 1)
			{
				// Without the includeInactive flag, only active descendants are searched.
				List<Transform> UIList = new List<Transform>(Parent.GetComponentsInChildren<Transform>());
				foreach(Transform Trans in UIList)
				{
					if(Trans.gameObject.name.Contains(SplitString[1]))
					{
						this.HighlightObj = Trans.gameObject;
					}
				}
			}
			else
			{
				this.HighlightObj = Parent;
			}
		}
		
		// The camera keeps easing toward CameraPosition until the step completes.
		if(this.MoveCamera)
		{
			StartCoroutine(this.MoveCameraToPos());
		}
		if(Game.Instance.TutorialPanel == null)
		{
			Debug.Log("Game.Instance.TutorialPanel == null!!! You done fucked up!");
			yield break;
		}
		if(Game.Instance.Hud != null)
		{
			// Broadcasts to every component under the HUD; a name with no receiver is ignored.
			Game.Instance.Hud.BroadcastMessage(this.ActivationEventToCall, SendMessageOptions.DontRequireReceiver);
		}
		if(Game.Instance.TutorialPanelObject != null)
		{
			Game.Instance.TutorialPanelObject.gameObject.SetActive(true);
		}
		NGUITools.SetActive(Game.Instance.TutorialPanel.DisplayImage.gameObject, false);
		
		// Runs until completion, fading the panel while menus are open.
		StartCoroutine(HideInMenuCheck());
		
		// Chooses between the two Lorlanix models from the equipped chest or outfit item ID.
		bool UseLorlanixPants = false;
		
		UseLorlanixPants |= GameSave.Instance.GetEquipSlot(InventoryItem.EquipmentType.Chest) == "16143806-7f2d-480a-b0c8-1263f749b9d1";
		UseLorlanixPants |= GameSave.Instance.GetEquipSlot(InventoryItem.EquipmentType.Outfit) == "3cfc95c2-bc85-4431-8526-b304bb9c5487";
		
		// Each character object is switched explicitly, so at most one stays active; with
		// ShowCharacter off, all are hidden.
		NGUITools.SetActive(Game.Instance.TutorialPanel.Gabeuscus, this.ShowCharacter && this.Character == TutorialCharacter.Gabuscus);
		NGUITools.SetActive(Game.Instance.TutorialPanel.Gryphon, this.ShowCharacter && this.Character == TutorialCharacter.Gryphon);
		NGUITools.SetActive(Game.Instance.TutorialPanel.ShopKeeper, this.ShowCharacter && this.Character == TutorialCharacter.ShopKeeper);
		NGUITools.SetActive(Game.Instance.TutorialPanel.Lorlanix, this.ShowCharacter && this.Character == TutorialCharacter.Lorlanix && UseLorlanixPants);
		NGUITools.SetActive(Game.Instance.TutorialPanel.LorlanixRobe, this.ShowCharacter && this.Character == TutorialCharacter.Lorlanix && !UseLorlanixPants);
		NGUITools.SetActive(Game.Instance.TutorialPanel.WhiteWizard, this.ShowCharacter && this.Character == TutorialCharacter.WhiteWizard);
		
		// Waits in real time for the tween-in, so the dialog and audio start after the character
		// has arrived.
		if(this.ShowCharacter && this.TweenCharacterIn)
		{
			GameObject ActiveObj = Game.Instance.TutorialPanel.TutorialCharacters.Find(delegate (GameObject chariter) {
				return NGUITools.GetActive(chariter);
			});
			UITweener CharacterTween = ActiveObj.GetComponent<UITweener>();
			if(this.ShowCharacter && CharacterTween)
			{
				CharacterTween.Play(true);
				float start = Time.realtimeSinceStartup;
				while(Time.realtimeSinceStartup < start + CharacterTween.duration)
				{
					yield return 0;
				}
			}
		}		
		
		NGUITools.SetActive(Game.Instance.TutorialPanel.DialogChatBubblePointer, this.ShowCharacter && Game.Instance.TutorialPanel.DialogChatBubblePointer != null);
		// Lets an interruption line from the previous step's CompleteTutorial finish before this
		// step's clip starts.
		if(this.PlayAudio && this.AudioClipToPlay)
		{
			while(AudioController.IsPlaying("WizardInterruption")
				|| AudioController.IsPlaying("LorlanixInterruption")
				|| AudioController.IsPlaying("ProphetInterruption"))
			{
				yield return 0;
			}
			AudioController.Play(this.AudioClipToPlay.name);
			if(this.DuckAudio)
			{
				Game.Instance.DuckAudio(this.AudioClipToPlay.name);
			}
		}		
		if(Game.Instance.TutorialPanel.DialogBox != null)
		{
			NGUITools.SetActive(Game.Instance.TutorialPanel.DialogBox.transform.parent.gameObject, true);
			Game.Instance.TutorialPanel.DialogBox.text = this.Dialog;
			// The background size comes from the rendered text size, scaled by the label's X
			// scale.
			Vector3 TextSize = Game.Instance.TutorialPanel.DialogBox.relativeSize * Game.Instance.TutorialPanel.DialogBox.transform.localScale.x;
			Vector3 Padding = new Vector3(80, 80);
			Vector3 ClampedBoxSize = new Vector3(60, 60, 1);
			// Character count of the processed text, used to narrow the padding for short lines.
			float scale = Game.Instance.TutorialPanel.DialogBox.processedText.Length;
			// Below 40 characters the horizontal padding shrinks: the length is clamped to 20–50
			// and divided by 50. Example: 10 characters gives 0.4, so 32 units; 30 characters
			// gives 0.6, so 48 units; 40 or more keeps the full 80.
			if(scale < 40) 
			{
				float normalizedScale = Mathf.Clamp(scale, 20, 50) / 50f;
				Padding = new Vector3(Padding.x * normalizedScale, Padding.y, Padding.z);
			}
			
			// Showing a gamepad hint adds 30 units of vertical padding and moves the text up 15 to
			// make room.
			Vector3 DialogBoxOffset = new Vector3(0, 4, 0);
			if(InControlFocusStack.IsGamePadMode)
			{
				if(this.GamePadHint != GamePadHintType.None)
				{
					Padding.y += 30;
					DialogBoxOffset.y += 15;
				}
			}
			
			// The background is never smaller than 60 by 60 before padding is added.
			Game.Instance.TutorialPanel.DialogBackground.transform.localScale = Vector3.Max(TextSize, ClampedBoxSize) + Padding;
			Game.Instance.TutorialPanel.DialogBox.transform.localPosition = DialogBoxOffset;
			// A zero override means the default position, so the dialog cannot be placed exactly
			// at the origin through this field.
			if(this.DialogPositionOverride != Vector3.zero)
			{
				Game.Instance.TutorialPanel.DialogBox.transform.parent.localPosition = DialogPositionOverride;
			}
			else
			{
				Game.Instance.TutorialPanel.DialogBox.transform.parent.localPosition = new Vector3(-74, 8, 0);
			}
		}
		else
		{
			NGUITools.SetActive(Game.Instance.TutorialPanel.DialogBox.transform.parent.gameObject, false);
		}

		// The arrow placement below overwrites the finger position, so branches that find no
		// target leave it wherever SetFingerPosition last put it.
		Game.Instance.TutorialPanel.FingerTip.SetActive(Game.Instance.TutorialPanel.FingerTip != null && this.UseTutorialArrow);
		if(this.UseTutorialArrow)
		{
			UITweener FingerTween = Game.Instance.TutorialPanel.FingerTip.GetComponent<UITweener>();
			if(FingerTween)
			{
				FingerTween.Play(true);
				FingerTween.Reset();
				FingerTween.enabled = true;
			}
			else
			{
				Debug.Log("No tween!");
			}
			// Spline mode hides this finger and moves a clone along an instantiated spline; see
			// UseSpline.
			if(this.TutorialArrowPointType == ArrowPointType.MoveOnSpline)
			{
				if(SplineToMoveOn)
				{
					UseSpline();
				}
			}
			else if(this.TutorialArrowPointType == ArrowPointType.DroppedItem)
			{
				// A drop seen by CheckPickup is followed directly. Otherwise the code looks for a
				// scene Pickup whose spell, item or rune prefab is the completor's component.
				// Failing that, it takes the first scene object whose name contains the
				// completor's name, and finally the completor itself.
				if(this.DropItem)
				{
					Game.Instance.TutorialPanel.SetFingerPosition(Game.Instance.Hud.WorldToHudLocalPos(DropItem.transform.position) + ArrowOffset);
					StartCoroutine(this.ArrowFollowObject(this.DropItem));
				}
				else if(this.TutorialCompletor)
				{
					// Only the first component found, in the order spell, item, rune, is searched;
					// a Pickup on its drop prefab is required before the scene is scanned.
					GameObject WorldItem = null;
					Spell Sp = TutorialCompletor.GetComponent<Spell>();
					InventoryItem Item = TutorialCompletor.GetComponent<InventoryItem>();
					Rune RuneItem = TutorialCompletor.GetComponent<Rune>();
					if(Sp && Sp.DropPrefab)
					{
						Pickup Pu = Sp.DropPrefab.GetComponent<Pickup>();
						if(Pu)
						{
							Pickup[] Pickups = FindObjectsOfType<Pickup>();
							for(int i = 0; i < Pickups.Length; i++)
							{
								if(Pickups[i].SpellPrefab == Sp)
								{
									WorldItem = Pickups[i].gameObject;
									break;
								}
							}
						}
					}
					else if(Item && Item.DropPrefab)
					{
						Pickup Pu = Item.DropPrefab.GetComponent<Pickup>();
						if(Pu)
						{
							Pickup[] Pickups = FindObjectsOfType<Pickup>();
							for(int i = 0; i < Pickups.Length; i++)
							{
								if(Pickups[i].ItemPrefab == Item)
								{
									WorldItem = Pickups[i].gameObject;
									break;
								}
							}
						}
					}
					else if(RuneItem && RuneItem.DropPrefab)
					{
						Pickup Pu = RuneItem.DropPrefab.GetComponent<Pickup>();
						if(Pu)
						{
							Pickup[] Pickups = FindObjectsOfType<Pickup>();
							for(int i = 0; i < Pickups.Length; i++)
							{
								if(Pickups[i].RunePrefab == RuneItem)
								{
									WorldItem = Pickups[i].gameObject;
									break;
								}
							}
						}
					}
					else
					{
						// The name match is a substring test over every GameObject in the scene;
						// the first hit wins, which can be the completor itself.
						GameObject[] gameObjects = FindObjectsOfType<GameObject>();
						for(int i = 0; i < gameObjects.Length; i++)
						{
							if(gameObjects[i].name.Contains(TutorialCompletor.name))
							{
								WorldItem = gameObjects[i];
								break;
							}
						}
						
					}
					
					if(WorldItem)
					{
						Vector3 HudPos = Game.Instance.Hud.WorldToHudLocalPos(WorldItem.transform.position) + ArrowOffset;
						Game.Instance.TutorialPanel.SetFingerPosition(HudPos);
						StartCoroutine(this.ArrowFollowObject(WorldItem));
					}
					else
					{
						// Nothing matched in the scene, so the arrow follows the completor's own
						// object.
						Vector3 HudPos = Game.Instance.Hud.WorldToHudLocalPos(TutorialCompletor.transform.position) + ArrowOffset;
						Game.Instance.TutorialPanel.SetFingerPosition(HudPos);
						StartCoroutine(this.ArrowFollowObject(TutorialCompletor));
					}
				}
			}
			else if(this.TutorialArrowPointType == ArrowPointType.WorldObject)
			{
				// A spawn group or node is resolved to a living enemy to point at. A group or node
				// with no living enemy is pointed at only when clicks need not land on an enemy,
				// leaving EnsureEnemyCompletor to place the arrow otherwise.
				if(this.WorldObjectToHighlight)
				{
					SpawnGroup EnemyToHighlight = this.WorldObjectToHighlight.GetComponent<SpawnGroup>();
					SpawnNode EnemyNodeToHighlight = this.WorldObjectToHighlight.GetComponent<SpawnNode>();
					// The enemy is passed along, so the follower stops when it dies.
					if(EnemyToHighlight && EnemyToHighlight.LastUnitSpawned && EnemyToHighlight.LastUnitSpawned.Health > 0)
					{
						Vector3 HudPos = Game.Instance.Hud.WorldToHudLocalPos(EnemyToHighlight.LastUnitSpawned.gameObject.transform.position) + ArrowOffset;
						Game.Instance.TutorialPanel.SetFingerPosition(HudPos);
						StartCoroutine(this.ArrowFollowObject(EnemyToHighlight.LastUnitSpawned.gameObject, true, EnemyToHighlight.LastUnitSpawned));
					}
					else if(EnemyNodeToHighlight && EnemyNodeToHighlight.EnemiesSpawned.Count > 0)
					{
						EnemyAI Enemy = EnemyNodeToHighlight.EnemiesSpawned[Random.Range(0, EnemyNodeToHighlight.EnemiesSpawned.Count)];
						if(Enemy && Enemy.Health > 0)
						{
							Vector3 HudPos = Game.Instance.Hud.WorldToHudLocalPos(Enemy.gameObject.transform.position) + ArrowOffset;
							Game.Instance.TutorialPanel.SetFingerPosition(HudPos);
							StartCoroutine(this.ArrowFollowObject(Enemy.gameObject, true, Enemy));
						}
					}
					else if(EnemyToHighlight || EnemyNodeToHighlight)
					{
						// With MustClickEnemy on, no follower is started here;
						// EnsureEnemyCompletor starts one once it finds a living target.
						if(!this.MustClickEnemy)
						{
							Vector3 HudPos = Game.Instance.Hud.WorldToHudLocalPos(this.WorldObjectToHighlight.transform.position) + ArrowOffset;
							Game.Instance.TutorialPanel.SetFingerPosition(HudPos);
							StartCoroutine(this.ArrowFollowObject(this.WorldObjectToHighlight));
						}
					}
					else
					{
						Vector3 HudPos = Game.Instance.Hud.WorldToHudLocalPos(this.WorldObjectToHighlight.transform.position) + ArrowOffset;
						Game.Instance.TutorialPanel.SetFingerPosition(HudPos);
						StartCoroutine(this.ArrowFollowObject(this.WorldObjectToHighlight));
					}
				}
			}
			else if(this.TutorialArrowPointType == ArrowPointType.UIObjectName)
			{
				// The finger is first moved to the UI object's world position, which converts it
				// into the panel's local space; the offset is then added in local units.
				if(this.HighlightObj != null)
				{
					Game.Instance.TutorialPanel.FingerTip.transform.position = this.HighlightObj.transform.position;
					Game.Instance.TutorialPanel.SetFingerPosition(Game.Instance.TutorialPanel.FingerTip.transform.localPosition + ArrowOffset);
				}
			}
			else if(this.TutorialArrowPointType == ArrowPointType.MarketItem)
			{
				StartCoroutine(this.PointAtMarketItem());
			}
			// The static finger gets its rotation and bobbing only when no spline is set; the
			// spline clone gets them in UseSpline.
			if(!this.SplineToMoveOn)
			{
				Game.Instance.TutorialPanel.FingerTip.transform.localRotation = Quaternion.identity;
				Game.Instance.TutorialPanel.FingerTip.transform.localEulerAngles = ArrowRot;
				Game.Instance.TutorialPanel.FingerTip.GetComponentInChildren<TweenPosition>().enabled = this.ArrowBobbing ? true : false;
			}
		}
		// Outside gamepad mode the hint is cleared.
		Game.Instance.TutorialPanel.SetHintType(InControlFocusStack.IsGamePadMode ? this.GamePadHint : GamePadHintType.None);
		
		// MakePixelPerfect sets the native size first, so ImageScale multiplies the texture's
		// pixel size: a 1.0 scale shows it at native size.
		if(this.DisplayImage && this.ImageToDisplay)
		{
			NGUITools.SetActive(Game.Instance.TutorialPanel.DisplayImage.gameObject, true);
			Game.Instance.TutorialPanel.DisplayImage.mainTexture = this.ImageToDisplay;
			Game.Instance.TutorialPanel.DisplayImage.MakePixelPerfect();
			Game.Instance.TutorialPanel.DisplayImage.transform.localScale *= this.ImageScale;
		}
		else
		{
			NGUITools.SetActive(Game.Instance.TutorialPanel.DisplayImage.gameObject, false);
		}
	}
	
	/// <summary>
	/// Market buttons may be created after the step opens, so the name is polled once per frame for
	/// up to 100000 frames before giving up.
	/// </summary>
	IEnumerator PointAtMarketItem()
	{
		int Count = 0;
		// Same naming pattern as the market paths built in ForceUseButton.
		GameObject MarketButton = GameObject.Find(string.Format("{0}. MarketButton - {1}", MarketItemToPointAt.SortID, MarketItemToPointAt.ItemName));
		while(!MarketButton && Count < 100000)
		{
			MarketButton = GameObject.Find(string.Format("{0}. MarketButton - {1}", MarketItemToPointAt.SortID, MarketItemToPointAt.ItemName));
			Count++;
			yield return 0;
		}
		if(MarketButton)
		{
			this.HighlightObj = MarketButton;
			Game.Instance.TutorialPanel.FingerTip.transform.position = this.HighlightObj.transform.position;
			Game.Instance.TutorialPanel.SetFingerPosition(Game.Instance.TutorialPanel.FingerTip.transform.localPosition + ArrowOffset);
		}
		else
		{
			Debug.Log("Market button not found");
		}
	}
	
	/// <summary>
	/// Moves the finger onto GObj's projected HUD position every frame. It stops when the step
	/// completes, the object is destroyed or deactivated, ArrowFollowing is cleared, or an enemy
	/// being followed dies.
	/// </summary>
	IEnumerator ArrowFollowObject(GameObject GObj, bool IsEnemy = false, EnemyAI Enemy = null)
	{
		// Claims the shared flag; EnsureEnemyCompletor will not start another follower while it is
		// set.
		this.ArrowFollowing = true;
		while(!this.TutorialCompleted
				&& GObj && GObj.activeSelf 
				&& this.ArrowFollowing)
		{
			// A dead enemy clears the flag, so EnsureEnemyCompletor can start a follower on its
			// next target.
			if(IsEnemy && Enemy && Enemy.Health <= 0)
			{
				this.ArrowFollowing = false;
				yield break;
			}
			Vector3 HudPos = Game.Instance.Hud.WorldToHudLocalPos(GObj.transform.position) + ArrowOffset;
			Game.Instance.TutorialPanel.SetFingerPosition(HudPos);
			yield return 0;
		}
		// Clears the flag on every exit, so a later follower can start.
		this.ArrowFollowing = false;
	}
	
	/// <summary>
	/// Eases the camera panner toward CameraPosition every frame until the step completes.
	/// </summary>
	IEnumerator MoveCameraToPos()
	{
		Vector3 CurVelocity = new Vector3(0,0,0);
		while(!this.TutorialCompleted)
		{
			// SmoothDamp gets a smooth time of 1, a max speed of 1 and a delta time of 1 instead
			// of Time.deltaTime. The step per frame therefore does not depend on frame rate, and
			// the motion is slow.
			Game.Instance.CameraPanner.position = Vector3.SmoothDamp(Game.Instance.CameraPanner.position, this.CameraPosition, ref CurVelocity, 1.0f, 1.0f, 1.0f);
			yield return 0;
		}
	}
	
	/// <summary>
	/// Finger clone made by UseSpline; CompleteTutorial hides it, and the group cleanup list
	/// destroys it.
	/// </summary>
	private GameObject FingerInstance;
	
	/// <summary>
	/// Instantiates SplineToMoveOn under the tutorial panel and a copy of the fingertip under that
	/// spline. The copy gets a fixed arrow rotation and starts moving along the spline. The
	/// original fingertip is hidden, and both clones are registered with the parent group for
	/// cleanup.
	/// </summary>
	public void UseSpline()
	{
		if(this.SplineToMoveOn)
		{
			// The copy keeps the prefab's local scale but is placed at the panel origin with no
			// rotation.
			GameObject SplineInstance = (GameObject)GameObject.Instantiate(this.SplineToMoveOn);
			SplineInstance.transform.parent = Game.Instance.TutorialPanel.transform;
			SplineInstance.transform.localPosition = Vector3.zero;
			SplineInstance.transform.localScale = this.SplineToMoveOn.transform.localScale;
			SplineInstance.transform.localRotation = Quaternion.identity;
			
			// Also moves the original finger to the offset, though it is hidden at the end of this
			// method.
			Game.Instance.TutorialPanel.SetFingerPosition(this.ArrowOffset);
			this.FingerInstance = (GameObject)GameObject.Instantiate(Game.Instance.TutorialPanel.FingerTip);
			this.FingerInstance.transform.parent = SplineInstance.transform;
			this.FingerInstance.transform.localPosition = Vector3.zero + this.ArrowOffset;
			this.FingerInstance.transform.localScale = Game.Instance.TutorialPanel.FingerTip.transform.localScale;
			this.FingerInstance.transform.localRotation = Quaternion.identity;
			
			// RotationFixed holds the ArrowRot direction while the clone moves along the curve.
			RotationFixed RotVar = this.FingerInstance.AddComponent<RotationFixed>();
			RotVar.SetFixedRotation(this.ArrowRot);
			
			MoveOnSpline Spliner = this.FingerInstance.GetComponent<MoveOnSpline>();
			// Starts at position 0 with SplineMoveSpeed and LoopBehavior; the fingertip prefab
			// must carry a MoveOnSpline component.
			Spliner.SetSpline(SplineInstance.GetComponent<Spline>(), 0.0f, this.SplineMoveSpeed, 0, this.LoopBehavior);
			
			TweenPosition TPos = this.FingerInstance.GetComponentInChildren<TweenPosition>();
			// Sets the bobbing child 23 units out along local X from the spline point.
			TPos.gameObject.transform.localPosition = new Vector3(23, 0, 0);
			TPos.enabled = this.ArrowBobbing ? true : false;
			
			NGUITools.SetActive(Game.Instance.TutorialPanel.FingerTip, false);
			// CompleteTutorial destroys these clones through UICleanupObjects, so they do not
			// outlive the step.
			this.ParentGroup.UICleanupObjects.Add(this.FingerInstance);
			this.ParentGroup.UICleanupObjects.Add(SplineInstance);
		}
	}
	
	/// <summary>
	/// Keeps the forced button in step with player health until completion. While alive and
	/// started, it locks the button once and then idles until the player dies. While dead, it
	/// releases the lock and waits for health to return, after which the loop locks again.
	/// </summary>
	IEnumerator ButtonManager()
	{
		// Does nothing when no force-use button is named.
		if(!string.IsNullOrEmpty(this.ForceUseButtonName))
		{
			while(!this.TutorialCompleted)
			{
				// Yielding on the nested coroutine waits until the button is locked.
				if(Game.Instance.Health > 0.0f && this.TutorialStarted)
				{
					yield return StartCoroutine(this.EnsureForceUseButton());
					while(Game.Instance.Health > 0.0f)
					{
						yield return 0;
					}
				}
				else if(this.TutorialStarted)
				{
					// Restores every UI collider so the dead player can use the interface.
					ForceUseButton(false);
					while(Game.Instance.Health <= 0.0f)
					{
						yield return 0;
					}
				}
				yield return 0;
			}
		}
	}

	/// <summary>
	/// When HideInMenus is set, fades the tutorial panel to zero alpha while any menu page is
	/// active and back to full when none is. The panel is restored to full alpha once the step
	/// completes.
	/// </summary>
	IEnumerator HideInMenuCheck()
	{
		if(this.HideInMenus)
		{
			UIPanel TutorialPanel = Game.Instance.TutorialPanel.gameObject.GetComponent<UIPanel>();
			TutorialPanel.alpha = 1.0f;
			while(!this.TutorialCompleted)
			{
				// Hiding also releases the button lock; ForceUseButtonHider reapplies it once the
				// panel is visible again.
				if(TutorialPanel.alpha > 0.0f 
					&& Game.Instance.ActiveMenuPageUI != null
					&& !this.TutorialCompleted)
				{
					TutorialPanel.alpha = 0.0f;
					ForceUseButton(false);
				}
				else if(TutorialPanel.alpha < 1.0f 
					&& !this.TutorialCompleted
					&& Game.Instance.ActiveMenuPageUI == null)
				{
					// Only the alpha changes here; the colliders are relocked by
					// ForceUseButtonHider.
					TutorialPanel.alpha = 1.0f;
				}
				yield return 0;
			}
			// Leaves the shared panel visible for whichever step uses it next.
			TutorialPanel.alpha = 1.0f;
		}
	}
}
