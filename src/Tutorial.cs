/*
 * Runs the scripted, step-by-step tutorials for several game levels and for the main menu's castle
 * store. On Start it disables itself if the save marks this level's tutorial as skipped. Otherwise
 * it loads the Tutorial scene additively and, one frame later, looks up the shared finger, popup,
 * portrait heads, HUD and teleport references. Public trigger callbacks, the modal dialog handlers
 * and pickup-dropped event handlers start coroutines. Each coroutine pauses or unpauses the game,
 * gates input through Game.Instance flags and HUD colliders, and points the animated finger at a
 * target. It then polls game or save state every frame until the player does the requested action,
 * and often chains into the next coroutine. All running coroutines share the popup, heads, sprite
 * and finger, so a later step simply overwrites what an earlier one set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// SetupReferences passes this gameObject to the modal dialog with SetCallback. OnConfirm and
/// OnCancel are the public handlers on this object that take the dialog as their parameter.
/// </summary>
public class Tutorial : MonoBehaviour {
	/// <summary>
	/// Pairs a lookup name with a LootTable so scene designers can supply tables in the inspector.
	/// Coroutines pick an entry by Name with List.Find, which returns null when no entry matches.
	/// </summary>
	[Serializable]
	public class NamedLootTable {
		public string Name;
		public LootTable Table;
	}

	/// <summary>
	/// Name of a method on this GameObject that OnConfirm invokes through SendMessage after the
	/// level-specific setup. A null or empty value skips the call, and a name with no receiver is
	/// ignored because DontRequireReceiver is passed.
	/// </summary>
	public string AutoPlayTutorial;
	
	/// <summary>
	/// Searched by Name in PlayTutorial20 and PlayTutorial25 to replace a destructable's or enemy's
	/// drops with a tutorial-specific table.
	/// </summary>
	public List<NamedLootTable> LootTables = new List<NamedLootTable>();
	
	/// <summary>
	/// Assigned in SetupReferences one frame after Start. Every helper and coroutine that reaches
	/// the finger, popup or heads goes through this reference, so it is null before that frame.
	/// </summary>
	private TutorialFinger FingerComp;
	
	/// <summary>
	/// Read-only alias for FingerComp used throughout; it adds no lookup or caching of its own.
	/// </summary>
	private TutorialFinger Finger {
		get { return FingerComp; }
	}
	
	/// <summary>
	/// Found once in SetupReferences. ForceTeleport does nothing while it is null.
	/// </summary>
	private TeleportButton TeleportBtn;
	/// <summary>
	/// Taken from the teleport button's TeleportUI, or left null when the scene has no
	/// TeleportButton. PlayTutorial05 points the finger at it.
	/// </summary>
	private GameObject TeleportUI;
	
	private HudUI Hud;
	
	private TutorialObject BombObj;
	/// <summary>
	/// Set in PlayTutorial21 once a biscuit bomb has been placed. OnEnableBombTouch reads it to
	/// point the finger at the bomb, so that callback expects the bomb step to have run first.
	/// </summary>
	private BiscuitBomb BombComp;
	
	// Text Static
	private string TutorialText01 = "Tap to select the enemy";
	/// <summary>
	/// Popup texts passed to SetPopupText. The numbers in the names group steps rather than fix the
	/// display order, and TutorialText20 and TutorialText23 are shown by several different
	/// coroutines.
	/// </summary>
	private string TutorialText02 = "Diagonally swipe the screen to cast magic missle with your finger";
	private string TutorialText03 = "Tap the mana orb to add it to your reserve";
	private string TutorialText03B = "Double click on the wizard to stun him with your wand";
	private string TutorialText04 = "Tap the spell to add it to your inventory";
	private string TutorialText05 = "Swipe your finger in a check mark pattern to cast Ice Storm";
	private string TutorialText06 = "Press your finger down then move over enemies to cast an area of effect spell";
	private string TutorialText07 = "Cast teleport to escape the indestructible Murder Golem";
	private string TutorialText08 = "Defeating enemies earns you XP which levels up Lorlanix and increases his overall Health and Mana";
	private string TutorialText09 = "Tap the Spell Bar to open the Spell Menu";
	private string TutorialText10 = "Drag the spell Ice Storm into the Spell Bar";
	private string TutorialText11 = "Tap the Spell Bar again to exit the Spell Menu";
	private string TutorialTextStar01 = "Tap the star to collect it";
	private string TutorialTextRobe01 = "Tap the robe to collect it";
	private string TutorialTextRobe02 = "Now you can equip an additional spell";
	private string TutorialText20 = "Tap to enter the inventory screen";
	private string TutorialText21 = "Buy 5 mana potions";
	private string TutorialText22 = "Equip the mana potion by dragging it into one of the item slots";
	private string TutorialText23 = "Close the menu by clicking on the pause button";
	private string TutorialText24 = "Use 2 mana potions";
	private string TutorialText25 = "Using two fingers at once, pan the screen to the left until you see an artifact";
	private string TutorialText26 = "Select the artifact and destroy it with a spell";
	private string TutorialText27 = "Pickup the gem by clicking on it";
	private string TutorialText28 = "Buy a Dog Biscuit from the items menu";
	private string TutorialText28B = "Equip the Dog Biscuit by dragging it into one of the item slots";
	private string TutorialText29 = "Use the Dog Biscuit";
	private string TutorialText29B = "Select the bomb location";
	private string TutorialText30 = "Wait until the enemy is in range of the bomb";
	private string TutorialText30B = "Tap on the bomb to detonate it";
	private string TutorialText31 = "Using two fingers at once, pan the screen up until you see an artifact";
	private string TutorialText32 = "Tap to select the artifact then destroy it with a spell";
	private string TutorialText32B = "Tap the wizard page to collect it";
	private string TutorialText33 = "Pickup the Rune by clicking on it";
	private string TutorialText34 = "Collect all the Rune pieces to unlock a new spell";
	private string TutorialText35 = "Once you have received 1 star you may cast teleport at anytime however it will anger the Zombies";
	private string TutorialText35B = "Losing the level means that you will loose any stars that you just acquired";
	private string TutorialText35C = "Pressing buttons is fun!";
	private string TutorialText35D = "Gryphon...stop that!";
	private string TutorialText40 = "Tap the Double Damage potion bottle to add it to your inventory";
	private string TutorialText41 = "Equip the Double Damage potion by dragging it into one of the item slots";
	private string TutorialText42 = "Tap here to use the Double Damage potion";
	private string TutorialText43 = "Buy 1 Protein Shake";
	private string TutorialText44 = "Equip the Protein Shake by dragging it into one of the item slots";
	private string TutorialText45 = "Tap here to use the Protein Shake";
	private string TutorialText46 = "Oops... I pressed the Teleport button again";
	private string TutorialText47 = "Uuh Gryphon whats your deal amigo?";
	private string TutorialText50 = "There are some new upgrades in the store.  Click on the Inventory button to enter the store.";
	private string TutorialText51 = "We are interested in castle upgrades, click the Castle button to view the castle upgrades.";
	private string TutorialText52 = "Now, lets buy the stone castle upgrade.";

	// List of used objects in the scene
	private List<TutorialObject> TutorialObjList = new List<TutorialObject>();
	
	// Portraits
	private List<GameObject> HeadObjects = new List<GameObject>();
	
	// Tutorials played
	private bool PlayedTut01 = false;
	/// <summary>
	/// Each PlayedTut flag guards one public trigger callback so that callback starts its coroutine
	/// only once for the lifetime of this component. Start resets them.
	/// </summary>
	private bool PlayedTut03 = false;
	private bool PlayedTut04 = false;
	private bool PlayedTut05 = false;
	private bool PlayedTutRobe = false;
	private bool PlayedTutRune = false;
	
	
	// Dialog has been played flags
	private bool IsWizardAlive;
	/// <summary>
	/// Guards OnEnableBombTouch so repeated trigger entries do not pause the game again.
	/// </summary>
	private bool PlayedEnableBombTouch = false;

	private void Start() {
		// The skip check comes first, so a skipped level neither resets the flags nor loads the
		// Tutorial scene, and the component is deactivated before any coroutine starts.
		if (GameSave.Instance.GetSkipTutorial(Application.loadedLevelName)) {
			gameObject.SetActive(false);
			return;
		}
		
		// Reset every once-only trigger flag for this run of the level.
		PlayedTut01 = false;
		PlayedTut03 = false;
		PlayedTut04 = false;
		PlayedTut05 = false;
		PlayedTutRobe = false;
		PlayedTutRune = false;
		
		// Inside the Tutorial scene nothing more is loaded. In any other scene, the Tutorial scene
		// is merged in additively so that its finger, popup and heads exist alongside the level.
		if (Application.loadedLevelName != "Tutorial") {
			Application.LoadLevelAdditive("Tutorial");
		}
		
		// The additively loaded objects cannot be found in the same frame, so the lookups are
		// deferred to a coroutine that waits one frame first.
		StartCoroutine(SetupReferences());
	}
	
	// Wait until the scene is loaded and then grab references
	private IEnumerator SetupReferences() {
		// One frame lets the additively loaded Tutorial scene instantiate its objects, so that the
		// FindObjectOfType calls below can see them.
		yield return null;

		// FindObjectOfType returns an active instance or null. Later code dereferences Finger
		// directly, so the Tutorial scene must contain a TutorialFinger.
		FingerComp = FindObjectOfType(typeof(TutorialFinger)) as TutorialFinger;
		TeleportBtn = FindObjectOfType(typeof(TeleportButton)) as TeleportButton;
		TeleportUI = (TeleportBtn) ? TeleportBtn.TeleportUI : null;
		
		Hud = FindObjectOfType(typeof(HudUI)) as HudUI;

		// Snapshot of the active TutorialObjects at this moment. FindTutorialObject searches only
		// this list, so objects activated or spawned later are not found by ID.
		TutorialObjList = new List<TutorialObject>(FindObjectsOfType(typeof(TutorialObject)) as TutorialObject[]);
		
		// Populate the HeadObjects
		HeadObjects.Add(Finger.GabeuscusHead);
		// Only the heads registered here are switched by ShowHead. A portrait left out of this
		// list would keep whatever visibility it already had.
		HeadObjects.Add(Finger.GryphonHead);
		HeadObjects.Add(Finger.ShopKeeperHead);
		HeadObjects.Add(Finger.LorlanixHead);
		HeadObjects.Add(Finger.WhiteWizardHead);

		// Disable the popup
		ShowPopup(false);
		// Reset the shared UI to a hidden state before any step runs: no portrait, no sprite and
		// no finger. ShowPopup just above hides the popup.
		ShowHead(null);
		SetTutorialSprite(string.Empty, Vector2.zero);
		Finger.SetActive(false);
		
		// Pops up a dialog asking the player if they would like to play the tut
		if (Application.loadedLevelName == "MainMenu") {
			// If this is true, then the player has not started the game.
			if (GameSave.Instance.GetNumStars("DarkForest", 0) == -1
				&& GameSave.Instance.GetNumStars("SnowForest", 3) == 0
				&& GameSave.Instance.GetNumStars("SnowForest", 4) == -1) {
				// Only this exact combination of star values (-1 for DarkForest slot 0, 0 for
				// SnowForest slot 3 and -1 for SnowForest slot 4) starts the castle store
				// walkthrough. Any other save state leaves the main menu without a tutorial.
				StartCoroutine(PlayTutorialCastle());
			}
		}
		else if (Finger.ModalDialog) {
			// In a level the tutorial is optional. The game stays paused from here until OnConfirm
			// or OnCancel unpauses it. Without a ModalDialog, no prompt appears and nothing is
			// paused here.
			Finger.ModalDialog.SetCallback(gameObject);
			Finger.ModalDialog.SetText("Would you like to play the tutorial?");
			Finger.ModalDialog.gameObject.SetActive(true);
			Game.Instance.SetPaused(true, gameObject);
		}
	}
	
	// Then player has confirmed that they would like to play the tutorial
	public void OnConfirm(UIDialog Dialog) {
		// Hides the prompt and unpauses, then locks spells, enemy info and targeting. This lets
		// each tutorial step unlock exactly the input it teaches.
		Finger.ModalDialog.gameObject.SetActive(false);
		Game.Instance.SetPaused(false, gameObject);

		// Clears any selection made before the prompt. PlayTutorial01 waits for one specific
		// object to become SelectedTarget, so it must start from an empty selection.
		Game.Instance.OnTargetDeselected(Game.Instance.SelectedTarget);
		Game.Instance.CanCastSpells = false;
		Game.Instance.AllowEnemyInfo = false;
		Game.Instance.CanSelectTargets = false;

		if (Application.loadedLevelName == "w_sm_level01") {
			// CheckStarDrop stays subscribed until the first star drop appears and then removes
			// itself.
			Game.Instance.OnPickupDropped += CheckStarDrop;
			// Spell 1 from GetSpell is put into slot index 0 before casting is unlocked, so the
			// first casting step has something to cast.
			Game.Instance.SetSpellSlot(0, Game.Instance.GetSpell(1));

			StartCoroutine(PlayDialog01A());
		}
		else if (Application.loadedLevelName == "w_sm_level02") {
			// Level 02 sets the star drop value to 1000, far above the 0.3 that PlayTutorial01
			// sets in level 01.
			Game.Instance.TutorialSetStarDropPct(1000f);
		}		

		// send a message after the alerts
		if (!string.IsNullOrEmpty(AutoPlayTutorial)) {			
			// Runs after the flags above are set, so the named method starts with spells,
			// targeting and enemy info locked.
			SendMessage(AutoPlayTutorial, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	// The player has refused to play the tutorial, so get us out of here and
	// never ask again
	public void OnCancel(UIDialog Dialog) {
		// The skip is stored under the current level name, so Start deactivates this component the
		// next time the same level loads.
		Finger.ModalDialog.gameObject.SetActive(false);
		Game.Instance.SetPaused(false, gameObject);
		GameSave.Instance.SetSkipTutorial(Application.loadedLevelName);
		gameObject.SetActive(false);
		
		if (Application.loadedLevelName == "w_sm_level02") {
			// Only the cancel path calls RandomizeArtifactDrop(true) for level 02. Confirming
			// leaves the artifact drops for PlayTutorial20 to assign.
			Game.Instance.RandomizeArtifactDrop(true);
		}
	}
	
	private TutorialObject FindTutorialObject(string TutObjID) {
		// Linear search that returns the first entry in list order whose ID equals TutObjID, or
		// null. CompareTo is a culture-sensitive comparison that returns 0 for equal strings. A
		// null TutObjID throws, while a list entry with a null ID never matches.
		for (int i=0; i < TutorialObjList.Count; i++) {
			if (TutObjID.CompareTo(TutorialObjList[i].ID) == 0) {
				return TutorialObjList[i];
			}
		}
		return null;
	}

	private void ForceTeleport() {
		// Without a teleport button in the scene this does nothing, and PlayTutorial23B and
		// PlayTutorial27 carry on without a teleport.
		if (TeleportBtn) {
			TeleportBtn.ForceTeleport();
		}
	}
	
	// Turn on and off the tutorial dialog
	private void ShowPopup(bool Enable) {
		// The popup helpers do nothing when the finger or popup is missing, so they can run before
		// the references exist without throwing.
		if (Finger && Finger.TutorialPopup) {
			Finger.TutorialPopup.SetActive(Enable);
		}
	}
	
	// Change the position of the tutorial dialog
	private void SetPopupPos(Transform Trans) {
		if (Trans && Finger && Finger.TutorialPopup) {
			// Setting parent keeps the popup's world rotation and scale. Only the local position
			// is then reset, which puts the popup at the anchor's origin and makes it follow that
			// anchor afterwards.
			Finger.TutorialPopup.transform.parent = Trans;
			Finger.TutorialPopup.transform.localPosition = Vector3.zero;
		}
	}
	
	// Sets the tutorial dialog text
	private void SetPopupText(string Text) {
		if (Finger && Finger.TutorialPopup) {
			// Writes only to the first UILabel found on the popup or its children. A popup with
			// several labels keeps the others unchanged.
			UILabel PopupText = Finger.TutorialPopup.GetComponentInChildren<UILabel>();
			if (PopupText) {
				PopupText.text = Text;
			}
		}
	}

	// Turn off all heads except the one given
	private void ShowHead(GameObject GameObj) {
		bool Found = false;
		for (int i=0; i < HeadObjects.Count; i++) {
			if (HeadObjects[i]) {
				// Passing null hides every registered portrait, and an entry equal to GameObj is
				// the only one left active.
				HeadObjects[i].SetActive(HeadObjects[i] == GameObj);
				// Found is set for every non-null entry, not only a match. HeadObject's visibility
				// therefore depends only on whether any registered head exists, not on which head
				// was asked for.
				Found = true;
			}
		}
		
		if (Finger.HeadObject) {
			Finger.HeadObject.SetActive(Found);
		}
	}
	
	// Set the tutorial sprite with SpriteName and resize the parent by size
	// as to not make the texture look distorted
	private void SetTutorialSprite(string SpriteName, Vector2 Size) {
		if (Finger && Finger.TutorialSprite) {
			// A null or empty name hides the sprite and leaves the parent's scale as it was.
			if (string.IsNullOrEmpty(SpriteName)) {
				Finger.TutorialSprite.gameObject.SetActive(false);
			}
			else {
				Finger.TutorialSprite.gameObject.SetActive(true);
				Finger.TutorialSprite.spriteName = SpriteName;
				// MakePixelPerfect sizes the sprite to its native pixel dimensions, and the
				// parent's scale then enlarges it uniformly.
				Finger.TutorialSprite.MakePixelPerfect();
				if (Size != Vector2.zero) {
					// The Vector2 converts implicitly to a Vector3 with z equal to 0. For example,
					// (2.75, 2.75) becomes a parent scale of (2.75, 2.75, 0), while Vector2.zero
					// falls back to unit scale.
					Finger.TutorialSprite.transform.parent.localScale = Size;
				}
				else {
					Finger.TutorialSprite.transform.parent.localScale = Vector3.one;
				}
			}
		}
	}
	
	// Create a spline between two targets
	private Spline CreateSpline(string SplineName, Transform TransA, Transform TransB) {
		// Builds a two-node path under the finger, with the first node at TransA's world position
		// and the second at TransB's. Callers then pass the same SplineName to Finger.SetSpline.
		Spline TutSpline = new GameObject(SplineName).AddComponent<Spline>();
		if (TutSpline) {
			TutSpline.transform.parent = Finger.transform;
			TutSpline.transform.localPosition = Vector3.zero;
			TutSpline.transform.localScale = Vector3.one;
		
			GameObject Node = TutSpline.AddSplineNode();
			Node.transform.parent = TutSpline.transform;
			Node.transform.localScale = Vector3.one;
			// Positions are copied once as values, so later movement of TransA or TransB does not
			// update the path.
			Node.transform.position = TransA.position;
		
			Node = TutSpline.AddSplineNode();
			Node.transform.parent = TutSpline.transform;
			Node.transform.localScale = Vector3.one;
			Node.transform.position = TransB.position;
		}
		
		return TutSpline;
	}

	// Callback for the trigger region where this dialog should be visible
	public void OnTutorial01(Collider Other) {
		// Other is treated as the enemy to teach on. PlayTutorial01 waits until its GameObject is
		// the selected target, and PlayTutorial02 reads its EnemyAI.
		if (!PlayedTut01) {
			PlayedTut01 = true;
			StartCoroutine(PlayTutorial01(Other));
		}
	}

	private IEnumerator PlayTutorial01(Collider Other) {
		// Every HUD button except the spell menu's content is made untappable for the first
		// lesson. The pause button is hidden instead of losing its collider.
		Hud.ButtonHudPause.SetActive(false);
		Hud.ButtonHudSpells.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudStore.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudMenu.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudItemsTab.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudUpgrades.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudCoins.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudGems.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudItemA.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudItemB.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot01.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot02.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot03.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot04.GetComponent<BoxCollider>().enabled = false;

		// The star drop value is set to 0.3 before the lesson, unlike the 1000 that OnConfirm sets
		// for level 02.
		Game.Instance.TutorialSetStarDropPct(0.3f);

		ShowPopup(true);
		SetPopupPos(Finger.PopPosA);
		Finger.SetActive(true);
		Finger.SetRotation(180f);
		Finger.SetFollowTarget3D(Other.gameObject);
		Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);
		// The lesson runs with the game paused. The timed waits in this flow therefore use
		// WaitForRealSeconds, which does not depend on Time.timeScale.
		Game.Instance.SetPaused(true, gameObject);
		
		Game.Instance.CanSelectTargets = true;
		// Snapshot taken before casting is unlocked, so the difference checked below counts only
		// casts made during this step. For example, 4 before and 5 now gives 1, which ends the
		// wait.
		int SpellsCast = Game.Instance.NumSpellsCast;
		// Targeting is unlocked only now. The loop ends only when exactly this trigger object is
		// selected, and selecting anything else keeps waiting.
		while (Other.gameObject != Game.Instance.SelectedTarget) {
			yield return null;
		}
		
		Game.Instance.CanCastSpells = true;

		Finger.SetFollowTarget2D(Finger.CenterAnchor);
		Finger.SetSpline("TutSplineMagicMissile", 0.5f, 0f, WrapMode.Loop);
		Finger.SetRotation(25f);
		SetPopupText(TutorialText02);
		SetTutorialSprite("MagicMissileStroke", new Vector2(2.75f, 2.75f));
		// Runs in parallel with the cast wait below. It snapshots the same counter and drops its
		// remaining voice lines once a cast happens.
		StartCoroutine(PlayDialog01());
		while (Game.Instance.NumSpellsCast - SpellsCast < 1) {
			yield return null;
		}
		
		Game.Instance.SetPaused(false, gameObject);
		Finger.SetActive(false);
		ShowPopup(false);
		SetTutorialSprite(string.Empty, Vector2.zero);
		
		// PlayTutorial02 and PlayDialog02 run concurrently while this coroutine keeps the HUD
		// locked for another 6 seconds of real time.
		StartCoroutine(PlayTutorial02(Other));
		StartCoroutine(PlayDialog02());
		
		// Wait until after the dialog plays to show it
		yield return StartCoroutine(WaitForRealSeconds(6f));

		// Restores exactly the set of HUD buttons disabled at the start of this coroutine, so the
		// two blocks have to be kept in step when buttons are added.
		Hud.ButtonHudPause.SetActive(true);
		Hud.ButtonHudSpells.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudStore.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudMenu.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudItemsTab.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudUpgrades.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudCoins.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudGems.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudItemA.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudItemB.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonSpellSlot01.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonSpellSlot02.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonSpellSlot03.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonSpellSlot04.GetComponent<BoxCollider>().enabled = true;
	}
	
	private IEnumerator WaitForRealSeconds(float Delay) {
		// Uses Time.realtimeSinceStartup, which, unlike WaitForSeconds, is unaffected by
		// Time.timeScale. A Delay of zero or less ends without yielding.
		float EndTime = Time.realtimeSinceStartup + Delay;
		while (Time.realtimeSinceStartup < EndTime) {
			yield return null;
		}
	}
	
	private IEnumerator PlayDialog01A() {
		// Started from OnConfirm in level 01. After 2 seconds it shows the select-the-enemy text
		// with the wizard portrait before any trigger fires.
		yield return StartCoroutine(WaitForRealSeconds(2f));

		ShowPopup(true);
		SetPopupText(TutorialText01);

		ShowHead(Finger.WhiteWizardHead);
		AudioController.Play("Wizard01A2");
	}
	
	private IEnumerator PlayDialog01() {
		// Casts are counted from this coroutine's own start, independently of PlayTutorial01's
		// snapshot.
		int SpellsCast = Game.Instance.NumSpellsCast;

		bool TobyDialog01 = false;
		bool TobyDialog02 = false;
		bool WizardDialog02 = false;

		ShowHead(Finger.WhiteWizardHead);
		AudioController.Play("Wizard01B");
		
		yield return StartCoroutine(WaitForRealSeconds(5f));

		// Each loop runs at most once because its flag is set inside, so it acts as an if that is
		// skipped once a cast has happened. For example, a cast during the first 5-second wait
		// skips all three lines, while a cast during the second line's 3-second wait lets that
		// line finish but skips the next two.
		while (Game.Instance.NumSpellsCast - SpellsCast < 1 && !TobyDialog01) {
			ShowHead(Finger.LorlanixHead);
			AudioController.Play("Toby01");
			yield return StartCoroutine(WaitForRealSeconds(3f));
			TobyDialog01 = true;
		}
		
		while (Game.Instance.NumSpellsCast - SpellsCast < 1 && !WizardDialog02) {
			ShowHead(Finger.WhiteWizardHead);
			AudioController.Play("Wizard01C");
			yield return StartCoroutine(WaitForRealSeconds(2f));
			WizardDialog02 = true;
		}
		
		while (Game.Instance.NumSpellsCast - SpellsCast < 1 && !TobyDialog02) {
			ShowHead(Finger.LorlanixHead);
			AudioController.Play("Toby01B");
			yield return StartCoroutine(WaitForRealSeconds(2f));
			TobyDialog02 = true;
		}
	}
	
	private IEnumerator PlayDialog01B() {
		// Shows the wizard portrait with one voice line after half a second and clears the
		// portrait 4 seconds later, all measured in real time.
		yield return StartCoroutine(WaitForRealSeconds(0.5f));

		ShowHead(Finger.WhiteWizardHead);
		AudioController.Play("Wizard01D2");

		yield return StartCoroutine(WaitForRealSeconds(4f));
		ShowHead(null);
	}

	private IEnumerator PlayDialog02() {
		// Fixed real-time script: lines start at 4, 7.5 and 11 seconds and the coroutine ends at
		// 13 seconds. It leaves the last portrait showing.
		yield return StartCoroutine(WaitForRealSeconds(4f));

		ShowHead(Finger.LorlanixHead);
		AudioController.Play("Toby01F");
		yield return StartCoroutine(WaitForRealSeconds(3f));

		yield return StartCoroutine(WaitForRealSeconds(0.5f));
		
		ShowHead(Finger.WhiteWizardHead);
		AudioController.Play("Wizard01F");
		yield return StartCoroutine(WaitForRealSeconds(3f));

		yield return StartCoroutine(WaitForRealSeconds(0.5f));

		ShowHead(Finger.LorlanixHead);
		AudioController.Play("Toby01G");
		yield return StartCoroutine(WaitForRealSeconds(2f));
	}
	
	// In this tutorial we wait until the user selects a target and then starts
	// casting spells to destroy the target
	private IEnumerator PlayTutorial02(Collider Other) {
		// If Other has no EnemyAI, or the enemy object is destroyed, Unity's null check makes the
		// loop condition false and the step continues at once.
		EnemyAI Enemy = Other.GetComponent<EnemyAI>();
		
		while (Enemy && Enemy.Health > 0) {
			yield return null;
		}
		
		// This is a scaled-time wait. PlayTutorial01 unpaused the game before starting this
		// coroutine.
		yield return new WaitForSeconds(2f);
		Game.Instance.SetPaused(true, gameObject);
		Game.Instance.CanCastSpells = false;

		ShowPopup(true);
		SetPopupText(TutorialText03);

		ShowHead(Finger.WhiteWizardHead);
		
		// Pickup.FindType looks for a dropped pickup of type "Mana". Without one, the finger stays
		// hidden and the wait below ends immediately, so the pause set just above is lifted in the
		// same frame.
		Pickup ManaDrop = Pickup.FindType("Mana");
		if (ManaDrop) {
			Finger.SetActive(true);
			Finger.SetRotation(180f);
			Finger.SetFollowTarget3D(ManaDrop.gameObject);
			Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);
		}
		
		// Ends when a mana pickup is counted, or when the pickup object is destroyed or missing.
		while (ManaDrop && Game.Instance.ManaPickups < 1) {
			yield return null;
		}
		
		Game.Instance.SetPaused(false, gameObject);
		Game.Instance.CanCastSpells = true;
		Finger.SetActive(false);
		ShowPopup(false);
	
		// After the mana step, 12 real seconds pass before the wizard's next line. Casting is set
		// again here, alongside the portrait.
		yield return StartCoroutine(WaitForRealSeconds(12f));

		ShowHead(Finger.WhiteWizardHead);
		AudioController.Play("Wizard02");
		Game.Instance.CanCastSpells = true;
		yield return StartCoroutine(WaitForRealSeconds(3f));
		ShowHead(null);
		
		// The level-up tip waits in the background from here on.
		StartCoroutine(PlayLevelUpTutoiral());
	}
	
	private IEnumerator PlayLevelUpTutoiral() {
		// Polled every frame until the saved level reaches 2. If the level is already 2 or more,
		// the tip shows immediately.
		while (GameSave.Instance.GetLevel() < 2) {
			yield return null;
		}
		
		ShowHead(Finger.WhiteWizardHead);
		ShowPopup(true);
		SetPopupText(TutorialText08);
		// Enemy info is unlocked only after the level-up text has been shown for 10 real seconds.
		yield return StartCoroutine(WaitForRealSeconds(10f));
		ShowHead(null);
		Game.Instance.AllowEnemyInfo = true;
		ShowPopup(false);
	}

	// Should play when the player gets down to the Mangy Wizard in the second level
	// plays dialog1 and tutorial on portrait
	public void OnTutorial03(Collider Other) {
		if (!PlayedTut03) {
			// Other should carry the EnemyAI of the wizard that has to be stunned and then killed.
			StartCoroutine(PlayTutorial03(Other));
			PlayedTut03 = true;
		}
	}
	
	private void CheckStarDrop(Pickup Drop) {
		// Every drop is checked until CheckRefID matches one to StarDropPrefab. Unsubscribing
		// before starting the coroutine makes the star step play once.
		if (GameObjectInstance.CheckRefID(Drop.gameObject, Game.Instance.StarDropPrefab)) {
			Game.Instance.OnPickupDropped -= CheckStarDrop;
			StartCoroutine(PlayTutorialStarDrop(Drop));
		}
	}

	private IEnumerator PlayDialogStar() {
		ShowHead(Finger.LorlanixHead);
		AudioController.Play("Toby01StarA");
		// These waits use scaled time, unlike most dialog here, so their timing follows
		// Time.timeScale while PlayTutorialStarDrop has the game paused.
		yield return new WaitForSeconds(1f);

		ShowHead(Finger.WhiteWizardHead);
		AudioController.Play("Wizard01StarA");
		yield return new WaitForSeconds(1f);

		ShowHead(Finger.LorlanixHead);
		AudioController.Play("Toby01StarB");
	}
	
	private IEnumerator PlayTutorialStarDrop(Pickup StarDrop) {
		// The game stays paused, with the finger on the star, until Game reports EarnedRuneStar.
		// The pickup object itself is not checked.
		Game.Instance.SetPaused(true, gameObject);
	
		Finger.SetActive(true);
		Finger.SetRotation(180f);
		Finger.SetFollowTarget3D(StarDrop.gameObject);
		Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);

		ShowPopup(true);
		SetPopupText(TutorialTextStar01);
		ShowHead(Finger.WhiteWizardHead);
		
		StartCoroutine(PlayDialogStar());

		while (!Game.Instance.EarnedRuneStar) {
			yield return null;
		}
	
		Finger.SetActive(false);
		ShowPopup(false);
		Game.Instance.SetPaused(false, gameObject);
	}
	
	private IEnumerator PlayDialogWand() {
		// Started once the wand stun lands. Both lines use scaled-time waits because the game is
		// running at that point.
		ShowHead(Finger.LorlanixHead);
		AudioController.Play("Toby01Wand");
		yield return new WaitForSeconds(1f);

		ShowHead(Finger.WhiteWizardHead);
		AudioController.Play("Wizard01WandB");
	}
	
	
	// When you get to the first wizard fight
	private IEnumerator PlayTutorial03(Collider Other) {
		// Without the tutorial object, its ObjectRefA or a SpawnGroup on it, both groups stay null
		// and the spawner is left unchanged.
		TutorialObject TutObj = FindTutorialObject("IceStormSpawner");
		SpawnGroup IceStormGroup = (TutObj && TutObj.ObjectRefA) ? TutObj.ObjectRefA.GetComponent<SpawnGroup>() : null;
		SpawnGroup EnableGroupOnAllDead = (IceStormGroup) ? IceStormGroup.EnableGroupOnAllDead : null;
		Debug.Log(string.Format("TutObj = {0}  IceStormGroup = {1}  EGOnAD = {2}", TutObj, IceStormGroup, EnableGroupOnAllDead));
		// Detaches the follow-up group so the Ice Storm group's deaths do not enable it during the
		// lesson. The local reference keeps it so that it can be switched on after the spell menu
		// steps.
		if (IceStormGroup && EnableGroupOnAllDead) {
			IceStormGroup.EnableGroupOnAllDead = null;
		}

		// Enemy info stays off for the whole wizard fight and is turned back on 8 scaled seconds
		// after the spell menu closes.
		Game.Instance.AllowEnemyInfo = false;

		EnemyAI Enemy = Other.GetComponent<EnemyAI>();
		
		// PlayDialog03 checks this flag before each of its voice lines, so lines still pending
		// when the wizard dies are skipped.
		IsWizardAlive = true;
		StartCoroutine(PlayDialog03());
		
		ShowPopup(true);
		SetPopupText(TutorialText03B);

		ShowHead(Finger.WhiteWizardHead);
		AudioController.Play("Wizard01Wand");

		// Spells stay off until the wand stun lands, so the only way to progress is the double-tap
		// stun on the selected wizard.
		Game.Instance.CanCastSpells = false;
		// Targeting is unlocked so the player can select the wizard for the stun.
		Game.Instance.CanSelectTargets = true;
		// StunTimer above 0 marks a landed stun. Without an EnemyAI on Other the loop ends at once
		// and spells unlock immediately.
		while (Enemy && Enemy.StunTimer <= 0) {
			yield return null;
		}

		ShowPopup(false);
		Game.Instance.CanCastSpells = true;

		StartCoroutine(PlayDialogWand());

		while (Enemy && Enemy.Health > 0) {
			yield return null;
		}
		
		IsWizardAlive = false;
		yield return new WaitForSeconds(2f);
		
		// Pauses and points at the spell pickup only when the second spell is not yet owned. This
		// branch expects a "Spell" pickup to exist, since the result of FindType is dereferenced
		// directly.
		if (Game.Instance.NumSpells < 2) {
			Game.Instance.SetPaused(true, gameObject);
			Game.Instance.CanCastSpells = false;

			ShowPopup(true);
			SetPopupText(TutorialText04);

			ShowHead(Finger.WhiteWizardHead);
			Pickup SpellDrop = Pickup.FindType("Spell");
			Finger.SetActive(true);
			Finger.SetRotation(180f);
			Finger.SetFollowTarget3D(SpellDrop.gameObject);
			Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);
			AudioController.Play("Wizard03B");
		}
		
		// Runs for both branches. If two spells are already owned, it passes at once and the menu
		// lesson follows.
		while (Game.Instance.NumSpells < 2) {
			yield return null;
		}
		
		// Disable all buttons except for the spell menu one
		Hud.ButtonHudPause.SetActive(false);
		Hud.ButtonHudStore.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudMenu.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudItemsTab.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudUpgrades.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudCoins.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudGems.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudItemA.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudItemB.GetComponent<BoxCollider>().enabled = false;
		
		ShowPopup(true);
		SetPopupText(TutorialText09);
		ShowHead(Finger.WhiteWizardHead);
		
		Finger.SetActive(true);
		Finger.SetRotation(180f);
		Finger.SetFollowTarget2D(Hud.SpellButtonB.gameObject);
		Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);

		// Polls the spell menu's open state through Game.Instance.Hud rather than the Hud field.
		while (!Game.Instance.Hud.IsMenuOpen(HudUI.MenuType.Spells)) {
			yield return null;
		}
		Debug.Log("Opened spells");
		Finger.SetFollowTarget2D(Finger.CenterAnchor);

		SetPopupText(TutorialText10);
		ShowHead(Finger.WhiteWizardHead);
		SetPopupPos(Finger.PopPosB);
		
		// Draws the drag path from the menu's second spell entry to spell button A so that the
		// finger demonstrates the equip drag.
		Spline TutSplineEquipIceStorm = CreateSpline("TutSplineEquipIceStorm", Hud.Spell02.transform, Hud.SpellButtonA.transform);
		Finger.SetSpline("TutSplineEquipIceStorm", 50f, 0f, WrapMode.Loop);

		Spell IceStorm = Game.Instance.GetSpell(2);
		// SlotID stays at -1 until the spell sits in a slot. Any slot ends the wait, not only
		// button A.
		while (IceStorm.SlotID == -1) {
			yield return null;
		}
		Debug.Log("Spell in slot");
		Hud.ButtonHudPause.SetActive(true);

		SetPopupText(TutorialText11);
		ShowHead(Finger.WhiteWizardHead);
		SetPopupPos(Finger.PopPosB);
		
		Finger.SetRotation(180f);
		Finger.SetFollowTarget2D(Hud.SpellButtonB.gameObject);
		Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);

		// Waits until the spell menu reports closed.
		while (Game.Instance.Hud.IsMenuOpen(HudUI.MenuType.Spells)) {
			yield return null;
		}
		
		Debug.Log("closed hud");

		// Unpauses even when the branch above did not pause, then locks casting again. Later
		// tutorials in this class such as PlayTutorial04 unlock casting for their own steps.
		Game.Instance.SetPaused(false, gameObject);
		Finger.SetActive(false);
		ShowPopup(false);
		Game.Instance.CanCastSpells = false;

		Hud.ButtonHudStore.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudMenu.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudItemsTab.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudUpgrades.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudCoins.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudGems.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudItemA.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudItemB.GetComponent<BoxCollider>().enabled = true;
		
		// Turns on the follow-up spawn group that was detached at the start, now that the spell
		// has been equipped.
		if (EnableGroupOnAllDead)
			EnableGroupOnAllDead.gameObject.SetActive(true);

		yield return new WaitForSeconds(8f);
		Game.Instance.AllowEnemyInfo = true;
	}

	private IEnumerator PlayDialog03() {
		// Voice timeline: the first line plays at 1.5 real seconds and the second 4 seconds later,
		// each only while IsWizardAlive. For example, a kill at 3 seconds leaves the first line
		// played and skips the second.
		yield return StartCoroutine(WaitForRealSeconds(1.5f));
		if (IsWizardAlive) {
			AudioController.Play("Wizard03");
			yield return StartCoroutine(WaitForRealSeconds(4f));
		}
		
		if (IsWizardAlive) {
			AudioController.Play("Toby02");
		}
	}
	
	public void OnTutorialRobe(Collider Other) {
		// The flag is set before the checks, so a trigger without a LootTable or robe reference is
		// not retried.
		if (!PlayedTutRobe) {
			PlayedTutRobe = true;

			TutorialObject TutObj = FindTutorialObject("RobeItem");
			// The robe's InventoryItem comes from the "RobeItem" tutorial object, and its
			// DropPrefab is what the loot table will spawn.
			InventoryItem RobeItem = (TutObj && TutObj.ObjectRefA) ? TutObj.ObjectRefA.GetComponent<InventoryItem>() : null;
			LootTable RobeLoot = Other.GetComponent<LootTable>();
			if (RobeLoot && RobeItem) {
				LootDatum RobeLootDatum = new LootDatum();
				RobeLootDatum.Prefab = RobeItem.DropPrefab;
				LootGroup GroupAll = new LootGroup();
				// Appends a DropAll group holding only the robe's drop prefab to the LootTable on
				// Other. That object's drops then include the robe.
				GroupAll.DropMethod = LootGroup.LootMethod.DropAll;
				GroupAll.Drops.Add(RobeLootDatum);
				RobeLoot.Groups.Add(GroupAll);
				
				// Subscribed only when the robe drop was actually added.
				Game.Instance.OnPickupDropped  += CheckTutorialRobe;
			}
		}
	}
	
	// check to see if its the actual robe that they picked up
	private void CheckTutorialRobe(Pickup Drop) {
		// Matches on the item prefab's UID string. Other drops leave the handler subscribed, and
		// the first match unsubscribes it so the robe step plays once.
		if (Drop.ItemPrefab &&  Drop.ItemPrefab.UID == "24ad7f91-6b75-4dcf-b1ce-24a1fa22bef8") {
			Game.Instance.OnPickupDropped  -= CheckTutorialRobe;
			StartCoroutine(PlayTutorialRobe(Drop));
		}
	}
	
	private IEnumerator PlayTutorialRobe(Pickup Drop) {
		// Scaled one-second delay after the drop appears, before pausing.
		yield return new WaitForSeconds(1f);
	
		Game.Instance.SetPaused(true, gameObject);
		
		Finger.SetActive(true);
		Finger.SetRotation(180f);
		Finger.SetFollowTarget3D(Drop.gameObject);
		Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);

		ShowPopup(true);
		SetPopupText(TutorialTextRobe01);
		ShowHead(Finger.WhiteWizardHead);
		
		// Ends only when the save's Chest equip slot holds the same UID as the dropped item.
		while (GameSave.Instance.GetEquipSlot(InventoryItem.EquipmentType.Chest) != Drop.ItemPrefab.UID) {
			yield return null;
		}
		
		// The second robe text stays up for 2 scaled seconds after the game is unpaused, while the
		// robe dialog plays.
		SetPopupText(TutorialTextRobe02);
		Finger.SetActive(false);
		Game.Instance.SetPaused(false, gameObject);
		
		StartCoroutine(PlayDialogRobe());
		yield return new WaitForSeconds(2f);
		ShowPopup(false);
	}
	
	private IEnumerator PlayDialogRobe() {
		AudioController.Play("WizardRobe01");
		yield return new WaitForSeconds(1f);
		AudioController.Play("TobyRobe01");
	}
	
	
	// In intro level 2
	public void OnTutorial04(Collider Other) {
		if (!PlayedTut04) {
			// Other is not used by PlayTutorial04, which teaches Ice Storm and the area-of-effect
			// gesture.
			StartCoroutine(PlayTutorial04(Other));
			PlayedTut04 = true;
		}
	}

	private IEnumerator PlayTutorial04(Collider Other) {
		Hud.ButtonHudPause.SetActive(false);
		Hud.ButtonHudSpells.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudStore.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudMenu.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudItemsTab.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudUpgrades.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudCoins.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudGems.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudItemA.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudItemB.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot01.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot02.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot03.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot04.GetComponent<BoxCollider>().enabled = false;
		
		// Clears any current target and locks targeting, so the lesson's gestures cannot select an
		// enemy instead.
		Game.Instance.OnTargetDeselected(Game.Instance.SelectedTarget);
		Game.Instance.CanSelectTargets = false;

		Game.Instance.SetPaused(true, gameObject);

		// Waits one real second into the pause before casting is unlocked and the stroke demo
		// appears.
		yield return StartCoroutine(WaitForRealSeconds(1f));

		Game.Instance.CanCastSpells = true;

		Finger.SetActive(true);
		Finger.SetFollowTarget2D(Finger.CenterAnchor);
		Finger.SetSpline("TutSplineFrostStrike", 0.5f, 0f, WrapMode.Loop);
		Finger.SetRotation(180f);
		ShowPopup(true);
		SetPopupText(TutorialText05);
		SetPopupPos(Finger.PopPosA);
		ShowHead(Finger.WhiteWizardHead);
		SetTutorialSprite("IceStormStroke", new Vector2(2.75f, 2.75f));
		
		// make sure that we have the mana required
		Spell IceStorm = Game.Instance.GetSpell(2);
		// Tops up mana to Ice Storm's cost every frame until spell ID 2 is queued, so a short mana
		// pool does not block the step. For example, ManaCur 10 against a cost of 25 calls
		// TutorialSetMana(25). Queuing any other spell keeps the loop running.
		while (!Game.Instance.QueuedSpell || Game.Instance.QueuedSpell.SpellID != 2) {
			if (IceStorm && Game.Instance.ManaCur < IceStorm.ManaCost) {
				Game.Instance.TutorialSetMana(IceStorm.ManaCost);
			}
			yield return null;
		}
		
		// The popup is hidden before its text changes to the area-of-effect instruction.
		ShowPopup(false);
		SetTutorialSprite(string.Empty, Vector2.zero);
		Finger.SetFollowTarget2D(Finger.CenterAnchor);
		Finger.SetSpline("TutSplineFrostStrike", 0.5f, 0f, WrapMode.Loop);
		Finger.SetRotation(25f);
		SetPopupText(TutorialText06);
		ShowHead(Finger.WhiteWizardHead);

		// Uses the same condition as the loop above, so it ends at once while spell 2 is still
		// queued.
		while (!Game.Instance.QueuedSpell || Game.Instance.QueuedSpell.SpellID != 2) {
			yield return null;
		}
		Finger.SetRotation(180f);
		
		// A scaled copy of the game's area-of-effect object acts only as a visual marker that
		// follows the finger's demo drag. It is destroyed when the lesson ends.
		GameObject TargetRingAOE = Instantiate(Game.Instance.AreaOfEffectObject) as GameObject;
		TargetRingAOE.transform.localScale = new Vector3(15f, 1f, 15f);
		
		// Replays the touch, hold, drag and release demo until the real area-of-effect object
		// becomes active in the hierarchy. Every inner wait also breaks early on that condition.
		while (!Game.Instance.AreaOfEffectObject.activeInHierarchy) {
			TargetRingAOE.SetActive(false);
			Finger.SetFollowTarget2D(Finger.CenterAnchor);
			Finger.SetSpline("TutSplineTouchHold", 0.5f, 0f, WrapMode.Once);
			
			// Waits for the finger's touch animation to finish, which a Once wrap mode allows.
			while (Finger.MoveComp.IsMoving && !Game.Instance.AreaOfEffectObject.activeInHierarchy) {
				yield return null;
			}
			
			Finger.SetTutorialMsg("Hold");
			// Holds the "Hold" prompt for 1.5 real seconds.
			float WaitUntil = Time.realtimeSinceStartup + 1.5f;
			while (Time.realtimeSinceStartup < WaitUntil && !Game.Instance.AreaOfEffectObject.activeInHierarchy) {
				yield return null;
			}
			
			Finger.SetSpline("TutSplineTouchHoldMove", 0.5f, 0f, WrapMode.Once);
			Finger.SetTutorialMsg("Drag");
			while (Finger.MoveComp.IsMoving && !Game.Instance.AreaOfEffectObject.activeInHierarchy) {
				// Projects the finger's position from its 2D camera to screen space and casts a
				// ray through the main camera with layer mask 4096. On a hit, the marker is placed
				// 1 unit above the hit point.
				Vector3 ScreenPos = Finger.FollowComp.Camera2D.WorldToScreenPoint(Finger.MoveComp.transform.position);
				Ray ray = Camera.main.ScreenPointToRay(ScreenPos);
				RaycastHit Hit;
				if (Physics.Raycast(ray, out Hit, Mathf.Infinity, 4096)) {
					Vector3 WorldPos = Hit.point;
					WorldPos.y += 1;
					TargetRingAOE.transform.parent = null;
					TargetRingAOE.transform.position = WorldPos;
					TargetRingAOE.SetActive(true);
				}
				yield return null;
			}

			
			// The finger now tracks the marker ring in 3D while the release animation plays.
			Finger.SetFollowTarget3D(TargetRingAOE);
			Finger.SetSpline("TutSplineTouch", -0.25f, 1f, WrapMode.Once);
			Finger.SetTutorialMsg("Release");

			while (Finger.MoveComp.IsMoving && !Game.Instance.AreaOfEffectObject.activeInHierarchy) {
				yield return null;
			}
			
			WaitUntil = Time.realtimeSinceStartup + 1f;
			while (Time.realtimeSinceStartup < WaitUntil && !Game.Instance.AreaOfEffectObject.activeInHierarchy) {
				yield return null;
			}
			Finger.SetTutorialMsg(string.Empty);
			// The extra frame lets the outer condition see an area-of-effect activation before the
			// demo restarts.
			yield return null;
		}
		Destroy(TargetRingAOE);
		
		// Unpauses and restores the full HUD set disabled at the start of this coroutine, and
		// re-enables targeting.
		Game.Instance.SetPaused(false, gameObject);
		Finger.SetActive(false);
		ShowPopup(false);
		Game.Instance.CanSelectTargets = true;
		
		Hud.ButtonHudPause.SetActive(true);
		Hud.ButtonHudSpells.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudStore.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudMenu.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudItemsTab.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudUpgrades.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudCoins.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudGems.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudItemA.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudItemB.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonSpellSlot01.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonSpellSlot02.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonSpellSlot03.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonSpellSlot04.GetComponent<BoxCollider>().enabled = true;
	}
	
	// wait until the player has enough stars to teleport, then show
	// them how to do it
	public void OnTutorial05(Collider Other) {
		if (!PlayedTut05) {
			// Other is not used. The coroutine waits in the background for stars.
			StartCoroutine(PlayTutorial05());
			PlayedTut05 = true;
		}
	}
	
	private IEnumerator PlayTutorial05() {
		// Polled every frame until Game reports three stars earned this level. Only then is the
		// game paused for the teleport lesson.
		while (Game.Instance.StarsEarned < 3) {
			yield return null;
		}
		
		ShowPopup(true);
		SetPopupText(TutorialText07);
		ShowHead(Finger.WhiteWizardHead);
		
		Finger.SetActive(true);
		Finger.SetRotation(180f);
		
		Finger.SetFollowTarget2D(TeleportUI);
		Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);
		Game.Instance.SetPaused(true, gameObject);
		
		// Stays paused until Game reports that a teleport has started, so the player has to use
		// the button the finger points at.
		while (!Game.Instance.TeleportStarted) {
			yield return null;
		}
		
		Finger.SetActive(false);
		ShowPopup(false);
		Game.Instance.SetPaused(false, gameObject);
		

		Game.Instance.AllowEnemyInfo = true;
	}

	// trigger disables bomb placements and shows tut how to get items from the 
	// store menu
	private IEnumerator PlayTutorial20() {
		// Chains the whole level-02 sequence: the shop purchase here, then PlayTutorial21,
		// PaperTutorialCheck, and either PlayTutorial22 or PlayTutorial23.
		yield return null;	// wait until the scene is ready!
		
		// This local hides the field of the same name. Only the local is used here.
		TutorialObject BombObj = FindTutorialObject("BombLoc");
		// Both bomb location references start hidden. ObjectRefA is shown again once a bomb is
		// placed in PlayTutorial21, and ObjectRefB in PaperTutorialCheck or PlayTutorial22.
		if (BombObj && BombObj.ObjectRefA) {
			BombObj.ObjectRefA.SetActive(false);
		}
		
		if (BombObj && BombObj.ObjectRefB) {
			BombObj.ObjectRefB.SetActive(false);
			print("BOff");
		}
		
		// Both artifacts and both named table entries must exist, because the results of the
		// lookups are dereferenced directly.
		NamedLootTable NamedLoot = LootTables.Find(delegate(NamedLootTable x) { return (x != null && x.Name == "GemLootTable"); } );
		
		TutorialObject Artfact = FindTutorialObject("ArtifactGem");
		Destructable Destr = Artfact.GetComponent<Destructable>();
		// The gem artifact drops from GemLootTable and the rune artifact from RuneLootTable for
		// the rest of the level.
		Destr.Drops = NamedLoot.Table;
		
		// Use a named loot table
		NamedLootTable NamedLoot02 = LootTables.Find(delegate(NamedLootTable x) { return (x != null && x.Name == "RuneLootTable"); } );
		
		TutorialObject Artfact02 = FindTutorialObject("ArtifactRune");
		Destructable Destr02 = Artfact02.GetComponent<Destructable>();
		Destr02.Drops = NamedLoot02.Table;
		
		ShowPopup(true);
		SetPopupText(TutorialText20);

		ShowHead(Finger.ShopKeeperHead);
		Finger.SetActive(true);
		Finger.SetRotation(180f);
		
		// Only the items button, store, items tab and the two item slots keep their colliders for
		// the shop lesson.
		Finger.SetFollowTarget2D(Hud.ButtonHudItems);
		Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);
		
		Hud.ButtonHudPause.SetActive(false);
		Hud.ButtonHudSpells.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudMenu.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudUpgrades.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudCoins.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudGems.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot01.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot02.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot03.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot04.GetComponent<BoxCollider>().enabled = false;
		
		int TotalCoins = GameSave.Instance.GetCoins();
		// Grants 500 coins only when the balance is below 500. For example, 120 becomes 620, while
		// 500 or more is left untouched.
		if (TotalCoins < 500) {
			GameSave.Instance.AddCoins(500);
		}
		
		while (!Hud.IsItemMenuOpen()) {
			yield return null;
		}
		
		// The items button stays untappable until the close-menu step turns it back on, so the
		// menu stays open through the purchase and equip steps.
		Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = false;

		// Locates the shop row by the item's UID string. A missing row skips the buy, equip and
		// use steps and goes straight to PlayTutorial21.
		MarketItemUI ItemUI = Hud.FindMarketItem("c6737962-8d0a-48ab-b25e-c69237cc025e");
		if (ItemUI) {
			// Restricts the market to this one item during the purchase. Passing null afterwards
			// lifts the restriction.
			Hud.SellOnly(ItemUI.InvItem);
			if (ItemUI.ButtonBuy) {
				SetPopupText(TutorialText21);
				ShowHead(Finger.ShopKeeperHead);
			
				SetPopupPos(Finger.PopPosB);
				Finger.SetFollowTarget2D(ItemUI.ButtonBuy);
				// Ends once the player owns at least five, counting any already owned.
				while (ItemUI.GetOwnedCount() < 5) {
					yield return null;
				}
			}
			
			Hud.SellOnly(null);
			
			Finger.SetFollowTarget2D(Finger.CenterAnchor);
			// Built inline the same way CreateSpline does, from the shop row to item button A.
			Spline TutSplineEquipMana = new GameObject("TutSplineEquipMana").AddComponent<Spline>();
			TutSplineEquipMana.transform.parent = Finger.transform;
			TutSplineEquipMana.transform.localPosition = Vector3.zero;
			TutSplineEquipMana.transform.localScale = Vector3.one;
		
			GameObject Node = TutSplineEquipMana.AddSplineNode();
			Node.transform.parent = TutSplineEquipMana.transform;
			Node.transform.localScale = Vector3.one;
			Node.transform.position = ItemUI.transform.position;
		
			Node = TutSplineEquipMana.AddSplineNode();
			Node.transform.parent = TutSplineEquipMana.transform;
			Node.transform.localScale = Vector3.one;
			Node.transform.position = Hud.ItemButtonA.transform.position;
		
			SetPopupText(TutorialText22);
			ShowHead(Finger.ShopKeeperHead);
		
			Finger.SetSpline("TutSplineEquipMana", 25f, 0f, WrapMode.Loop);
			
			GameObject ItemButtonObj = null;
			// Either item slot is accepted. The slot that ends up holding the item is remembered
			// so that later steps can point at it.
			while (true) {
				if (Hud.ItemButtonA.InvItem == ItemUI.InvItem) {
					ItemButtonObj = Hud.ItemButtonA.gameObject;
					break;
				}
				else if (Hud.ItemButtonB.InvItem == ItemUI.InvItem) {
					ItemButtonObj = Hud.ItemButtonB.gameObject;
					break;
				}
				yield return null;
			}
			
			// Snapshot taken after equipping, so the use step below counts down from the current
			// stock.
			int ItemCount = ItemUI.GetOwnedCount();
			
			SetPopupText(TutorialText23);
			ShowHead(Finger.ShopKeeperHead);
			SetPopupPos(Finger.PopPosB);
			
			Finger.SetFollowTarget2D(Hud.ButtonHudItems);
			Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = true;
			Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);
			
			// Waits until no HUD menu is open, not only the items menu.
			while (Hud.IsAnyMenuOpen()) {
				yield return null;
			}
			
			Hud.ButtonHudStore.GetComponent<BoxCollider>().enabled = false;
			
			SetPopupText(TutorialText24);
			ShowHead(Finger.WhiteWizardHead);
			SetPopupPos(Finger.PopPosA);
			
			Finger.SetFollowTarget2D(ItemButtonObj);
			Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);

			// Waits until two have been used. For example, 5 owned waits until the count is 3 or
			// fewer.
			while (ItemUI.InvItem.ItemCount > ItemCount-2) {
				yield return null;
			}

			Finger.SetActive(false);
			ShowPopup(false);
	
			Hud.ButtonHudPause.SetActive(true);
			Hud.ButtonHudStore.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonHudSpells.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonHudMenu.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonHudUpgrades.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonHudCoins.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonHudGems.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonSpellSlot01.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonSpellSlot02.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonSpellSlot03.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonSpellSlot04.GetComponent<BoxCollider>().enabled = true;
		}
		
		StartCoroutine(PlayTutorial21());
	}
	
	// Get the placed bomb in the level, if any
	private BiscuitBomb GetPlacedBomb() {
		// Returns the BiscuitBomb under the first location, in BombLocations order, that holds a
		// Bomb, or null when none does.
		foreach (BiscuitBombLoc bombLoc in Game.Instance.BombLocations) {
			if (bombLoc.Bomb) {
				return bombLoc.Bomb.GetComponentInChildren<BiscuitBomb>();
			}
		}
		return null;
	}
	
	private IEnumerator PlayTutorial21() {
		// One frame of delay before looking up the gem artifact. Without it, the whole gem and
		// biscuit section is skipped and only the cleanup at the end runs.
		yield return null;
		TutorialObject TutObj = FindTutorialObject("ArtifactGem");

		if (TutObj) {
			ShowPopup(true);
			SetPopupText(TutorialText25);
			ShowHead(Finger.WhiteWizardHead);
			SetPopupPos(Finger.PopPosA);
			
			Finger.SetActive(true);
			Finger.SetRotation(180f);
			Finger.SetFollowTarget3D(TutObj.gameObject);
			Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);
			
			// The finger points at the artifact until the player pans it into the main camera's
			// view. Only then are targeting and casting unlocked.
			while (TutObj.VisibleInCamera(Camera.main) == false) {
				yield return null;
			}
			Game.Instance.CanSelectTargets = true;

			Game.Instance.CanCastSpells = true;
			SetPopupText(TutorialText26);
			ShowHead(Finger.WhiteWizardHead);
			SetPopupPos(Finger.PopPosA);
			
			// Snapshot taken before the artifact breaks, so the wait below ends on the first gem
			// pickup after that.
			int GemCount = GameSave.Instance.GetGemPickups();
			Destructable DestructComp = TutObj.GetComponent<Destructable>();
			// ShowDamageModel turning true marks the artifact as destroyed, and casting is locked
			// again right after.
			while (DestructComp && DestructComp.ShowDamageModel == false) {
				yield return null;
			}
			Game.Instance.CanCastSpells = false;
			
			SetPopupText(TutorialText27);
			ShowHead(Finger.WhiteWizardHead);
			SetPopupPos(Finger.PopPosA);
			
			
			while (GameSave.Instance.GetGemPickups() <= GemCount) {
				yield return null;
			}
			// Grants 2 more gems on top of whatever the pickup counted, then calls NotifyGemPickup
			// with 0.
			GameSave.Instance.AddGems(2);
			Game.Instance.NotifyGemPickup(0);
			
			SetPopupText(TutorialText20);
			ShowHead(Finger.WhiteWizardHead);
			SetPopupPos(Finger.PopPosA);

			Finger.SetActive(true);
			Finger.SetRotation(180f);
			
			Finger.SetFollowTarget2D(Hud.ButtonHudItems);
			Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);
			
			Hud.ButtonHudPause.SetActive(false);
			Hud.ButtonHudSpells.GetComponent<BoxCollider>().enabled = false;
			Hud.ButtonHudMenu.GetComponent<BoxCollider>().enabled = false;
			Hud.ButtonHudUpgrades.GetComponent<BoxCollider>().enabled = false;
			Hud.ButtonHudCoins.GetComponent<BoxCollider>().enabled = false;
			Hud.ButtonHudGems.GetComponent<BoxCollider>().enabled = false;
			Hud.ButtonSpellSlot01.GetComponent<BoxCollider>().enabled = false;
			Hud.ButtonSpellSlot02.GetComponent<BoxCollider>().enabled = false;
			Hud.ButtonSpellSlot03.GetComponent<BoxCollider>().enabled = false;
			Hud.ButtonSpellSlot04.GetComponent<BoxCollider>().enabled = false;
			
			while (!Hud.IsItemMenuOpen()) {
				yield return null;
			}
			Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = false;
			Hud.ButtonHudPause.SetActive(false);

			InventoryItem InvItem;
			// TryGetValue leaves InvItem null when the UID key is absent, which skips every
			// biscuit step that follows.
			Game.Instance.Items.TryGetValue("37082888-4d66-4895-9c1e-f44fe9df7f98", out InvItem);
			MarketItemUI ItemUI = Hud.FindMarketItem("37082888-4d66-4895-9c1e-f44fe9df7f98");
			Debug.Log(string.Format("InvItem = {0}", InvItem));
			if (InvItem) {
				int ItemCount = InvItem.ItemCount;
				Hud.SellOnly(InvItem);
				Finger.SetFollowTarget2D(ItemUI.ButtonBuy);
				SetPopupText(TutorialText28);
				ShowHead(Finger.WhiteWizardHead);
				SetPopupPos(Finger.PopPosB);

				// Ends once one more is owned than at the start. For example, owning 0 waits for
				// 1.
				while (ItemUI.GetOwnedCount() < ItemCount+1) {
					yield return null;
				}
		
				GameObject ItemButtonObj = null;
				
				Finger.SetFollowTarget2D(Finger.CenterAnchor);
				SetPopupText(TutorialText28B);
				ShowHead(Finger.WhiteWizardHead);
				SetPopupPos(Finger.PopPosB);
				
				// The GameObject is named "TutSplineEquipBone", which is the name SetSpline uses.
				// This path ends at item button B.
				Spline TutSplineEquipMana = new GameObject("TutSplineEquipBone").AddComponent<Spline>();
				TutSplineEquipMana.transform.parent = Finger.transform;
				TutSplineEquipMana.transform.localPosition = Vector3.zero;
				TutSplineEquipMana.transform.localScale = Vector3.one;
			
				GameObject Node = TutSplineEquipMana.AddSplineNode();
				Node.transform.parent = TutSplineEquipMana.transform;
				Node.transform.localScale = Vector3.one;
				Node.transform.position = ItemUI.transform.position;
			
				Node = TutSplineEquipMana.AddSplineNode();
				Node.transform.parent = TutSplineEquipMana.transform;
				Node.transform.localScale = Vector3.one;
				Node.transform.position = Hud.ItemButtonB.transform.position;
				
				Finger.SetSpline("TutSplineEquipBone", 50f, 0f, WrapMode.Loop);		

				while (true) {
					if (Hud.ItemButtonA.InvItem == InvItem) {
						ItemButtonObj = Hud.ItemButtonA.gameObject;
						break;
					}
					else if (Hud.ItemButtonB.InvItem == InvItem) {
						ItemButtonObj = Hud.ItemButtonB.gameObject;
						break;
					}
					yield return null;
				}
				
				SetPopupText(TutorialText23);
				ShowHead(Finger.WhiteWizardHead);
				SetPopupPos(Finger.PopPosB);
				
				Finger.SetFollowTarget2D(Hud.ButtonHudItems);
				Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);

				print("store open");
				Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = true;
				while (Hud.IsAnyMenuOpen()) {
					yield return null;
				}
				
				Hud.SellOnly(null);
				Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = false;

				Hud.ButtonHudPause.SetActive(true);
				
				SetPopupText(TutorialText29);
				ShowHead(Finger.WhiteWizardHead);
				SetPopupPos(Finger.PopPosA);
				
				Finger.SetActive(true);
				Finger.SetFollowTarget2D(ItemButtonObj);
				Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);

				// Waits until using the biscuit puts the game into bomb location selection mode.
				while (!Game.Instance.BombLocSelectionMode) {
					yield return null;
				}
				
				// Hides locations 0 and 2 so that location 1, where the finger points, is the only
				// one shown.
				TutorialObject BombObj0 = FindTutorialObject("BombLoc0");
				if (BombObj0 && BombObj0.ObjectRefA) {
					BombObj0.ObjectRefA.SetActive(false);
					print(11111);
				}
				
				TutorialObject BombObj2 = FindTutorialObject("BombLoc2");
				if (BombObj2 && BombObj2.ObjectRefA) {
					BombObj2.ObjectRefA.SetActive(false);
				}
				
				// Count captured once selection begins. The wait below ends on any change to it,
				// in either direction.
				ItemCount = InvItem.ItemCount;

				Game.Instance.CanCastSpells = false;

				Game.Instance.OnTargetDeselected(Game.Instance.SelectedTarget);
				Game.Instance.CanSelectTargets = false;

				TutorialObject BombObj1 = FindTutorialObject("BombLoc1");
				if (BombObj1) {
					ShowPopup(true);
					Finger.SetActive(true);
					Finger.SetRotation(180f);
					Finger.SetFollowTarget3D(BombObj1.gameObject);
					Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);
			
					SetPopupText(TutorialText29B);
					ShowHead(Finger.GryphonHead);
				}
				
				while (ItemCount == InvItem.ItemCount) {
					yield return null;
				}
				

				ShowPopup(false);
				Finger.SetActive(false);
				
				BombComp = GetPlacedBomb();
				// The bomb object may not exist in the frame the count changes, so it is polled
				// every frame until one is found.
				while (!BombComp) {
					yield return null;
					BombComp = GetPlacedBomb();
				}
				
				ShowPopup(true);
				SetPopupText(TutorialText30);
				ShowHead(Finger.GryphonHead);

				// Reveals the "BombLoc" reference that was hidden at the start of PlayTutorial20
				// and moves the finger onto it while the enemy approaches.
				TutorialObject TutBombObj = FindTutorialObject("BombLoc");
				if (TutBombObj) {
					Finger.SetFollowTarget3D(TutBombObj.gameObject);
					if (TutBombObj.ObjectRefA) {
						TutBombObj.ObjectRefA.SetActive(true);
					}
				}
				
				// Ends when the bomb reports Exploded or is destroyed. OnEnableBombTouch may pause
				// the game in the meantime.
				while (BombComp && !BombComp.Exploded) {
					yield return null;
				}
			}
		}
		
		// Lifts the pause that OnEnableBombTouch may have set, then locks input until the next
		// check starts 2 real seconds later.
		Game.Instance.SetPaused(false, gameObject);
		ShowPopup(false);
		Finger.SetActive(false);

		Game.Instance.CanCastSpells = false;
		Game.Instance.OnTargetDeselected(Game.Instance.SelectedTarget);
		Game.Instance.CanSelectTargets = false;
		
		yield return StartCoroutine(WaitForRealSeconds(2f));
		StartCoroutine(PaperTutorialCheck());
	}
	
	public void OnEnableBombTouch(Collider Other) {
		if (!PlayedEnableBombTouch) {
			// Pauses and unlocks targeting so the bomb can be tapped. It does not unpause, and
			// PlayTutorial21 lifts the pause after the explosion. This callback dereferences
			// BombComp, so the bomb has to be placed before the trigger fires.
			Game.Instance.SetPaused(true, gameObject);
			PlayedEnableBombTouch = true;
			Game.Instance.CanSelectTargets = true;
			ShowPopup(true);
			SetPopupText(TutorialText30B);
			ShowHead(Finger.GryphonHead);
			Finger.SetActive(true);
			Finger.SetFollowTarget3D(BombComp.gameObject);			
		}
	}
	
	private IEnumerator PaperTutorialCheck() {
		// Waits one frame, then branches on whether the artifact item is still below its count
		// limit.
		yield return null;
		
		// Has the ArtifactRune item been collected?  If not, then play that tutorial
		if (Game.Instance.ArtifactItemDrop && GameSave.Instance.GetItemCount(Game.Instance.ArtifactItemDrop) < Game.Instance.ArtifactItemDrop.ItemCountLimit) {
			// A null ArtifactItemDrop fails this test and takes the other branch.
			StartCoroutine(PlayTutorial22());
		}
		else {
			// Move the first bomb location next to the artifact gem
			TutorialObject BombObj = FindTutorialObject("BombLoc");
			// In this branch the ObjectRefB location appears only after input is unlocked and 2
			// more real seconds have passed.
			if (BombObj && BombObj.ObjectRefB) {
				Game.Instance.CanCastSpells = true;
				Game.Instance.CanSelectTargets = true;
				yield return StartCoroutine(WaitForRealSeconds(2f));
				BombObj.ObjectRefB.SetActive(true);
			}
			
			StartCoroutine(PlayTutorial23());
		}
	}
	
	private IEnumerator PlayTutorial22() {
		yield return null;
		TutorialObject TutObj = FindTutorialObject("ArtifactRune");
		if (TutObj) {
			// Save off the current count because we're going to wait until
			// the item gets picked up.
			int ItemCount = GameSave.Instance.GetItemCount(Game.Instance.ArtifactItemDrop);
			
			// The finger points at the rune artifact until the player pans it into view. Casting
			// and targeting are unlocked only then.
			ShowPopup(true);
			SetPopupText(TutorialText31);
			ShowHead(Finger.WhiteWizardHead);
			
			Finger.SetActive(true);
			// Rotation 0, unlike the 180 used by most other steps in this file.
			Finger.SetRotation(0f);
			Finger.SetFollowTarget3D(TutObj.gameObject);
			Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);

			while (TutObj.VisibleInCamera(Camera.main) == false) {
				yield return null;
			}
			Game.Instance.CanCastSpells = true;
			Game.Instance.CanSelectTargets = true;
			
			SetPopupText(TutorialText32);
			ShowHead(Finger.WhiteWizardHead);
			
			Destructable DestructComp = TutObj.GetComponent<Destructable>();
			while (DestructComp && DestructComp.ShowDamageModel == false) {
				yield return null;
			}
			
			SetPopupText(TutorialText32B);
			ShowHead(Finger.WhiteWizardHead);
			
			// Ends when the saved count rises above the snapshot taken before the artifact was
			// destroyed.
			while (GameSave.Instance.GetItemCount(Game.Instance.ArtifactItemDrop) <= ItemCount) {
				yield return null;
			}
			
			Finger.SetActive(false);
			ShowPopup(false);
			
			// Restores the HUD colliders locked in PlayTutorial21. The pause button was already
			// shown again there.
			Hud.ButtonHudStore.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonHudSpells.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonHudMenu.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonHudUpgrades.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonHudCoins.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonHudGems.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonSpellSlot01.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonSpellSlot02.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonSpellSlot03.GetComponent<BoxCollider>().enabled = true;
			Hud.ButtonSpellSlot04.GetComponent<BoxCollider>().enabled = true;
			
			// Move the second bomb location next to the rune artifact
			TutorialObject BombObj = FindTutorialObject("BombLoc");
			// The ObjectRefB location is shown here at once, unlike the 2-second delay in the
			// other branch of PaperTutorialCheck.
			if (BombObj && BombObj.ObjectRefB) {
				BombObj.ObjectRefB.SetActive(true);
			}
			
			// Enemy info is unlocked right away, while PlayTutorial23 waits for a star in the
			// background.
			StartCoroutine(PlayTutorial23());

			Game.Instance.AllowEnemyInfo = true;
		}
	}
	
	private void OnPlayRuneTutorial(Collider Other) {
		if (!PlayedTutRune) {
			PlayedTutRune = true;

			Game.Instance.OnPickupDropped += CheckRuneTutorial;
			
			// Appends a DropAll group holding StarDropPrefab to the LootTable on Other. A collider
			// without a LootTable gets no extra drop.
			LootTable LootTableComp = Other.GetComponent<LootTable>();
			if (LootTableComp) {
				LootDatum StarDrop = new LootDatum();
				StarDrop.Prefab = Game.Instance.StarDropPrefab;
				LootGroup GroupAll = new LootGroup();
				GroupAll.DropMethod = LootGroup.LootMethod.DropAll;
				GroupAll.Drops.Add(StarDrop);
				LootTableComp.Groups.Add(GroupAll);
				
				Game.Instance.OnPickupDropped += CheckRuneTutorial;
			}
		}
	}
	
	private void CheckRuneTutorial(Pickup Drop) {
		// The first drop that carries a RunePrefab removes this handler and starts the rune step.
		if (Drop.RunePrefab) {
			Game.Instance.OnPickupDropped -= CheckRuneTutorial;
			StartCoroutine(PlayRuneTutorial(Drop));
		}
	}
	
	private IEnumerator PlayRuneTutorial(Pickup RuneDrop) {
		if (RuneDrop) {
			// Rune cancelling is turned off before the finger points at the rune, and this
			// coroutine does not turn it back on.
			Game.Instance.AllowCancelRune = false;
			
			int RuneCount = GameSave.Instance.GetNumRunes();
		
			ShowPopup(true);
			SetPopupText(TutorialText33);
			ShowHead(Finger.WhiteWizardHead);
		
			Finger.SetActive(true);
			Finger.SetRotation(180f);
			Finger.SetFollowTarget3D(RuneDrop.gameObject);
			Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);
		
			// Ends when the saved rune count rises above the snapshot. The follow-up text then
			// stays up for 5 real seconds.
			while (GameSave.Instance.GetNumRunes() <= RuneCount) {
				yield return null;
			}
			
			Finger.SetActive(false);
			SetPopupText(TutorialText34);
			ShowHead(Finger.WhiteWizardHead);
		
			yield return StartCoroutine(WaitForRealSeconds(5f));
			ShowPopup(false);
		}
	}
	
	private IEnumerator PlayTutorial23() {
		// Polled until at least one star has been earned this level. The teleport button's
		// collider is then turned off before the scripted teleport.
		while (Game.Instance.StarsEarned <= 0) {
			yield return null;
		}

		Hud.ButtonHudTeleport.GetComponent<BoxCollider>().enabled = false;
		StartCoroutine(PlayTutorial23B());
	}
	
	private IEnumerator PlayTutorial23B() {
		// Real-time script: two texts of 4 seconds each while paused, then 2 seconds unpaused,
		// then ForceTeleport, then two more 4-second lines, for a total of 18 seconds.
		Game.Instance.SetPaused(true, gameObject);
		Game.Instance.CanCastSpells = false;
		Game.Instance.CanSelectTargets = false;
		
		ShowPopup(true);
		SetPopupText(TutorialText35);
		ShowHead(Finger.WhiteWizardHead);
		
		yield return StartCoroutine(WaitForRealSeconds(4f));
		SetPopupText(TutorialText35B);
		
		yield return StartCoroutine(WaitForRealSeconds(4f));
		ShowPopup(false);
		ShowHead(null);
		Game.Instance.SetPaused(false, gameObject);
		
		yield return StartCoroutine(WaitForRealSeconds(2f));
		
		// The teleport is triggered through the button component, since its collider was turned
		// off in PlayTutorial23.
		ForceTeleport();
		
		Game.Instance.CanCastSpells = true;
		Game.Instance.CanSelectTargets = true;

		ShowPopup(true);
		ShowHead(Finger.GryphonHead);
		SetPopupText(TutorialText35C);
		yield return StartCoroutine(WaitForRealSeconds(4f));
		SetPopupText(TutorialText35D);
		ShowHead(Finger.LorlanixHead);
		yield return StartCoroutine(WaitForRealSeconds(4f));
		ShowPopup(false);
		ShowHead(null);
	}
	
	private IEnumerator TutorialLevel03SetUp() {
		// Waits one frame, then unlocks casting, targeting and enemy info together.
		yield return null;
		
		Game.Instance.CanCastSpells = true;
		Game.Instance.CanSelectTargets = true;
		
		
		Game.Instance.AllowEnemyInfo = true;
	}
	
	// User has killed the first enemy to drop an XXL health or mana potion.
	// This tutorial helps show how to use it.
	// In intro level 2
	private IEnumerator PlayTutorial25(Collider Other) {
		EnemyAI Enemy = Other.GetComponent<EnemyAI>();
		if (Enemy) {
			// The enemy's drops are replaced with PotionXXLootTable before it dies. That entry
			// must exist, because its Table is read directly.
			NamedLootTable NamedLoot = LootTables.Find(delegate(NamedLootTable x) { return (x != null && x.Name == "PotionXXLootTable"); } );
			EnemyAI EnemyDrop = Enemy.GetComponent<EnemyAI>();
			EnemyDrop.Drops = NamedLoot.Table;
		}
		
		while (Enemy && Enemy.Health > 0) {
			yield return null;
		}
		
		yield return new WaitForSeconds(2f);
		ShowPopup(true);
		SetPopupText(TutorialText40);
		SetPopupPos(Finger.PopPosA);
		ShowHead(Finger.WhiteWizardHead);

		// Without a "PotionXX" pickup, the finger stays hidden and the pickup wait below ends at
		// once.
		Pickup PotionXxDrop = Pickup.FindType("PotionXX");
		if (PotionXxDrop) {
			Finger.SetActive(true);
			Finger.SetRotation(180f);
			Finger.SetFollowTarget3D(PotionXxDrop.gameObject);
			Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);
		}
		
		while (PotionXxDrop && Game.Instance.PotionXxPickups < 1) {
			yield return null;
		}

		ShowPopup(true);
		SetPopupText(TutorialText20);

		ShowHead(Finger.WhiteWizardHead);
		Finger.SetActive(true);
		Finger.SetRotation(180f);
		
		Finger.SetFollowTarget2D(Hud.ButtonHudItems);
		Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);
		
		Hud.ButtonHudPause.SetActive(false);
		Hud.ButtonHudSpells.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudStore.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudMenu.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudUpgrades.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudCoins.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudGems.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot01.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot02.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot03.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot04.GetComponent<BoxCollider>().enabled = false;
		
		while (!Hud.IsItemMenuOpen()) {
			yield return null;
		}
		Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = false;

		// This coroutine expects a shop row with this UID, since ItemUI is used without a null
		// check.
		MarketItemUI ItemUI = Hud.FindMarketItem("794c41f1-741f-4f72-b65f-5fb1a4e7d0f2");
		Finger.SetFollowTarget2D(Finger.CenterAnchor);
		Spline TutSplineEquipMana = new GameObject("TutSplineEquipMana").AddComponent<Spline>();
		TutSplineEquipMana.transform.parent = Finger.transform;
		TutSplineEquipMana.transform.localPosition = Vector3.zero;
		TutSplineEquipMana.transform.localScale = Vector3.one;
	
		GameObject Node = TutSplineEquipMana.AddSplineNode();
		Node.transform.parent = TutSplineEquipMana.transform;
		Node.transform.localScale = Vector3.one;
		Node.transform.position = ItemUI.transform.position;
	
		Node = TutSplineEquipMana.AddSplineNode();
		Node.transform.parent = TutSplineEquipMana.transform;
		Node.transform.localScale = Vector3.one;
		Node.transform.position = Hud.ItemButtonA.transform.position;
	
		SetPopupText(TutorialText41);
		ShowHead(Finger.WhiteWizardHead);
		SetPopupPos(Finger.PopPosB);

		Finger.SetSpline("TutSplineEquipMana", 25f, 0f, WrapMode.Loop);
		
		// Either item slot is accepted, and the slot holding the potion is where the finger points
		// for the use step.
		GameObject ItemButtonObj = null;
		while (true) {
			if (Hud.ItemButtonA.InvItem == ItemUI.InvItem) {
				ItemButtonObj = Hud.ItemButtonA.gameObject;
				break;
			}
			else if (Hud.ItemButtonB.InvItem == ItemUI.InvItem) {
				ItemButtonObj = Hud.ItemButtonB.gameObject;
				break;
			}
			yield return null;
		}
		
		Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = true;
		
		SetPopupText(TutorialText23);
		ShowHead(Finger.WhiteWizardHead);
		SetPopupPos(Finger.PopPosB);
		
		Finger.SetFollowTarget2D(Hud.ButtonHudItems);
		Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);
		
		while (Hud.IsAnyMenuOpen()) {
			yield return null;
		}
		
		Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = false;
		// Read after the menus close. The wait below ends once one has been used, so owning 1
		// waits for 0.
		int ItemCount = ItemUI.GetOwnedCount();
		print(ItemCount);
		SetPopupText(TutorialText42);
		ShowHead(Finger.WhiteWizardHead);
		SetPopupPos(Finger.PopPosA);
		
		Finger.SetFollowTarget2D(ItemButtonObj);
		Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);

		// Unpauses before the use step so the item button can take effect.
		Game.Instance.SetPaused(false, gameObject);
		
		while (ItemUI.GetOwnedCount() > ItemCount-1) {
			yield return null;
		}

		Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = true;

		Hud.ButtonHudPause.SetActive(true);
		Hud.ButtonHudSpells.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudStore.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudMenu.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudUpgrades.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudCoins.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudGems.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonSpellSlot01.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonSpellSlot02.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonSpellSlot03.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonSpellSlot04.GetComponent<BoxCollider>().enabled = true;
		Finger.SetActive(false);
		ShowPopup(false);
		ShowHead(null);
	}

	private IEnumerator PlayTutorial26(Collider Other) {
		// Starts teaching only after this enemy dies, with a 2-second real-time delay.
		EnemyAI Enemy = Other.GetComponent<EnemyAI>();
		while (Enemy && Enemy.Health > 0) {
			yield return null;
		}
		yield return StartCoroutine(WaitForRealSeconds(2f));
		ShowPopup(true);
		SetPopupText(TutorialText20);
		SetPopupPos(Finger.PopPosA);
		ShowHead(Finger.GabeuscusHead);
		
		Finger.SetActive(true);
		Finger.SetRotation(180f);
		
		Finger.SetFollowTarget2D(Hud.ButtonHudItems);
		Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);
		
		Hud.ButtonHudPause.SetActive(false);
		Hud.ButtonHudSpells.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudStore.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudMenu.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudUpgrades.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudCoins.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonHudGems.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot01.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot02.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot03.GetComponent<BoxCollider>().enabled = false;
		Hud.ButtonSpellSlot04.GetComponent<BoxCollider>().enabled = false;
		
		int TotalGems = GameSave.Instance.GetGems();
		// Grants 5 gems only when the balance is below 5. For example, 3 becomes 8, while 5 or
		// more is left untouched.
		if (TotalGems < 5) {
			GameSave.Instance.AddGems(5);
		}

		while (!Hud.IsItemMenuOpen()) {
			yield return null;
		}
		Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = false;

		// The buy step runs only when this shop row and its buy button exist. The equip steps
		// below use ItemUI directly.
		MarketItemUI ItemUI = Hud.FindMarketItem("3304eb05-fb2c-4483-ad67-cfcd97bb9642");
		if (ItemUI) {
			Hud.SellOnly(ItemUI.InvItem);
			if (ItemUI.ButtonBuy) {
				SetPopupText(TutorialText43);
				ShowHead(Finger.GabeuscusHead);

				SetPopupPos(Finger.PopPosB);
				Finger.SetFollowTarget2D(ItemUI.ButtonBuy);
				// Ends once at least one is owned, counting any already owned.
				while (ItemUI.GetOwnedCount() < 1) {
					yield return null;
				}
			}
		}
		
		Hud.SellOnly(null);

		Finger.SetFollowTarget2D(Finger.CenterAnchor);
		Spline TutSplineEquipMana = new GameObject("TutSplineEquipMana").AddComponent<Spline>();
		TutSplineEquipMana.transform.parent = Finger.transform;
		TutSplineEquipMana.transform.localPosition = Vector3.zero;
		TutSplineEquipMana.transform.localScale = Vector3.one;
	
		GameObject Node = TutSplineEquipMana.AddSplineNode();
		Node.transform.parent = TutSplineEquipMana.transform;
		Node.transform.localScale = Vector3.one;
		Node.transform.position = ItemUI.transform.position;
	
		Node = TutSplineEquipMana.AddSplineNode();
		Node.transform.parent = TutSplineEquipMana.transform;
		Node.transform.localScale = Vector3.one;
		Node.transform.position = Hud.ItemButtonA.transform.position;
	
		SetPopupText(TutorialText44);
		ShowHead(Finger.GabeuscusHead);
		SetPopupPos(Finger.PopPosB);

		Finger.SetSpline("TutSplineEquipMana", 25f, 0f, WrapMode.Loop);
		
		GameObject ItemButtonObj = null;
		while (true) {
			if (Hud.ItemButtonA.InvItem == ItemUI.InvItem) {
				ItemButtonObj = Hud.ItemButtonA.gameObject;
				break;
			}
			else if (Hud.ItemButtonB.InvItem == ItemUI.InvItem) {
				ItemButtonObj = Hud.ItemButtonB.gameObject;
				break;
			}
			yield return null;
		}
		
		Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = true;
		
		SetPopupText(TutorialText23);
		ShowHead(Finger.GabeuscusHead);
		SetPopupPos(Finger.PopPosB);
		
		Finger.SetFollowTarget2D(Hud.ButtonHudItems);
		Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);
		
		while (Hud.IsAnyMenuOpen()) {
			yield return null;
		}
		Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = false;
		int ItemCount = ItemUI.GetOwnedCount();
		print(ItemCount);
		SetPopupText(TutorialText45);
		ShowHead(Finger.GabeuscusHead);
		SetPopupPos(Finger.PopPosA);
		
		Finger.SetFollowTarget2D(ItemButtonObj);
		Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);

		Game.Instance.SetPaused(false, gameObject);
		
		// Ends once one has been used, measured from the count read when the menus closed.
		while (ItemUI.GetOwnedCount() > ItemCount-1) {
			yield return null;
		}
			
		Hud.ButtonHudItems.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudPause.SetActive(true);
		Hud.ButtonHudSpells.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudStore.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudMenu.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudUpgrades.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudCoins.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonHudGems.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonSpellSlot01.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonSpellSlot02.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonSpellSlot03.GetComponent<BoxCollider>().enabled = true;
		Hud.ButtonSpellSlot04.GetComponent<BoxCollider>().enabled = true;
		Finger.SetActive(false);
		ShowPopup(false);
		ShowHead(null);
		
		// The forced-teleport gag waits in the background for the first star.
		StartCoroutine(PlayTutorial27());
	}
	
	private IEnumerator PlayTutorial27() {
		// Polled until at least one star has been earned. The teleport is then forced, after the
		// button's collider is turned off.
		while (Game.Instance.StarsEarned <= 0) {
			yield return null;
		}
		
		Hud.ButtonHudTeleport.GetComponent<BoxCollider>().enabled = false;
		ForceTeleport();
		StartCoroutine(PlayTutorial27B());
	}
	
	
	private IEnumerator PlayTutorial27B() {
		// Two 4-second lines in real time, each with its own portrait. The final ShowHead(null)
		// clears the portraits.
		ShowPopup(true);
		SetPopupText(TutorialText46);
		ShowHead(Finger.GryphonHead);
		
		yield return StartCoroutine(WaitForRealSeconds(4f));
		
		SetPopupText(TutorialText47);
		ShowHead(Finger.LorlanixHead);
		
		yield return StartCoroutine(WaitForRealSeconds(4f));
		
		ShowPopup(false);
		ShowHead(null);
	}
		
	private IEnumerator PlayTutorialCastle() {
		Debug.Log("PlayTutorialCastle");
		
		// Needs the "CastleStore" object, with UICheckbox components on both of its references.
		// Otherwise the walkthrough ends without changing anything.
		TutorialObject TutObj = FindTutorialObject("CastleStore");
		if (!TutObj) {
			yield break;
		}
		
		UICheckbox CheckStore = (TutObj.ObjectRefA) ? TutObj.ObjectRefA.GetComponent<UICheckbox>() : null;
		UICheckbox CheckCastle = (TutObj.ObjectRefB) ? TutObj.ObjectRefB.GetComponent<UICheckbox>() : null;
		if (!CheckStore || !CheckCastle) {
			yield break;
		}
		
		// The sibling tabs are found by exact child names under the store tab's parent. A renamed
		// child makes Find return null, and GetComponent on that null throws.
		Transform MenuBarTrans = CheckStore.transform.parent;
		UICheckbox CheckInfo = MenuBarTrans.Find("Button - Info").GetComponent<UICheckbox>();
		UICheckbox CheckMain = MenuBarTrans.Find("Button - Main").GetComponent<UICheckbox>();
		UICheckbox CheckMap = MenuBarTrans.Find("Button - Map").GetComponent<UICheckbox>();
		UICheckbox CheckOptions = MenuBarTrans.Find("Button - Options").GetComponent<UICheckbox>();
		
		// Disables the other tabs' UICheckbox components for the whole walkthrough. They are
		// switched back on only after the purchase.
		CheckInfo.enabled = false;
		CheckMain.enabled = false;
		CheckMap.enabled = false;
		CheckOptions.enabled = false;
		
		ShowPopup(true);
		SetPopupText(TutorialText50);
		SetPopupPos(Finger.PopPosA);
		ShowHead(Finger.WhiteWizardHead);
		
		Finger.SetActive(true);
		Finger.SetRotation(180f);
		Finger.SetFollowTarget2D(CheckStore.gameObject);
		Finger.SetSpline("TutSplineTouch", 0.25f, 0f, WrapMode.Loop);

		// Waits until the store tab is checked. The castle tab's siblings are disabled only after
		// that.
		while (!CheckStore.isChecked) {
			yield return null;
		}
		
		SetPopupText(TutorialText51);
		Finger.SetRotation(0f);
		Finger.SetFollowTarget2D(CheckCastle.gameObject);

		MenuBarTrans = CheckCastle.transform.parent;
		UICheckbox CheckEquip = MenuBarTrans.Find("Button - Equip").GetComponent<UICheckbox>();
		UICheckbox CheckItems = MenuBarTrans.Find("Button - Items").GetComponent<UICheckbox>();
		UICheckbox CheckUpgrades = MenuBarTrans.Find("Button - Upgrades").GetComponent<UICheckbox>();
		
		CheckEquip.enabled = false;
		CheckItems.enabled = false;
		CheckUpgrades.enabled = false;
	
		TutObj = FindTutorialObject("CastleItems");
		string ItemID = "7cc8549b-5cbe-437a-954b-435d052ea67e";
		// Includes inactive children, so the item is found even while its page is hidden. The item
		// with this UID has to be present, since FoundItem is dereferenced directly.
		MarketItemUI[] AllItems = TutObj.ObjectRefA.GetComponentsInChildren<MarketItemUI>(true);
		MarketItemUI FoundItem = null;
		foreach (MarketItemUI ItemUI in AllItems) {
			if (ItemUI.InvItem && ItemID.CompareTo(ItemUI.InvItem.UID) == 0) {
				FoundItem = ItemUI;
				break;
			}
		}
		
		// Every MarketUI under ObjectRefB is restricted to selling only the found item until it
		// has been bought.
		MarketUI[] AllMarkets = TutObj.ObjectRefB.GetComponentsInChildren<MarketUI>(true);
		foreach (MarketUI Market in AllMarkets) {
			Market.SellOnly(FoundItem.InvItem);
		}
	
		while (!CheckCastle.isChecked) {
			yield return null;
		}
		
		SetPopupText(TutorialText52);
		Finger.SetRotation(180f);
		Finger.SetFollowTarget2D(FoundItem.ButtonBuy);
		
		// Tops up exactly the shortfall. For example, a cost of 800 with 300 coins adds 500,
		// leaving the balance equal to the cost.
		if (GameSave.Instance.GetCoins() < FoundItem.InvItem.ItemCost) {
			GameSave.Instance.AddCoins(FoundItem.InvItem.ItemCost - GameSave.Instance.GetCoins());
		}
		
		// Ends once the save reports at least one of the item owned.
		while (GameSave.Instance.GetItemCount(FoundItem.InvItem) <= 0) {
			yield return null;
		}
		
		Finger.SetActive(false);
		ShowPopup(false);
		
		// Lifts the sell restriction on every market, then re-enables all seven tabs disabled
		// earlier.
		foreach (MarketUI Market in AllMarkets) {
			Market.SellOnly(null);
		}
		
		CheckEquip.enabled = true;
		CheckItems.enabled = true;
		CheckUpgrades.enabled = true;
		CheckInfo.enabled = true;
		CheckMain.enabled = true;
		CheckMap.enabled = true;
		CheckOptions.enabled = true;
	}
}
