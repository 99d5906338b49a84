/*
 * Drives the in-game HUD. Start registers it with the Game singleton, subscribes to its item,
 * slot, weapon and level events, and syncs slot buttons with the save. Each Update polls Game and
 * GameSave to refresh the bars and labels, hide finished buff icons, count down the head popup and
 * fade the frozen overlay. OpenMenuList records which menu is open, so OpenMenu, CloseMenu and the
 * IsMenuOpen queries all work from it. Unlock presentations run as coroutines timed on real time,
 * so they advance even when game time is stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HudUI : MonoBehaviour
{
	/// <summary>
	/// GetMenuObj maps each value except None to its root object. None maps to null, so
	/// OpenMenu(None) only closes whatever is open.
	/// </summary>
	public enum MenuType
	{
		None,
		Inventory,
		Pause,
		Spells,
		Popups,
		Credits,
		Map,
		Controls,
	}
	
	public Camera				HudCam;
	public GameObject			GameOverObj;
	public GameObject			ResurrectObj;
	public GameObject			ShippingObj;
	
	public QuickBuyUI			QuickBuy;
	public UISprite				HealthFill;
	public UISprite				ManaFill;
	public UISprite				XpFill;
	public UILabel				LevelLabel;
	public UILabel				ManaLabel;
	public UILabel				HealthLabel;
	public UILabel				XpLabel;
	public UILabel				DoubleXpLabel;
	
	public GameObject			ButtonHudItems;
	public GameObject			ButtonHudPause;
	public GameObject			ButtonHudSpells;
	public GameObject			ButtonHudMenu;
	public GameObject			ButtonHudStore;
	public GameObject			ButtonHudItemsTab;
	public GameObject			ButtonHudUpgrades;
	public GameObject			ButtonHudCoins;
	public GameObject			ButtonHudGems;
	public GameObject			ButtonSpellSlot01;
	public GameObject			ButtonSpellSlot02;
	public GameObject			ButtonSpellSlot03;
	public GameObject			ButtonSpellSlot04;
	public GameObject			ButtonHudItemA;
	public GameObject			ButtonHudItemB;
	public GameObject			ButtonHudTeleport;
	public GameObject			ButtonTobyFace;
	public GameObject			TobyFaceGlow;
	
	public ItemButton			ItemButtonA;
	public ItemButton			ItemButtonB;
	public SpellButton			SpellButtonA;
	public SpellButton			SpellButtonB;
	public GameObject			Spell02;
	
	public GameObject			MenuPause;
	public GameObject			MenuSpells;
	public GameObject			MenuInv;
	public GameObject			MenuPopupcards;
	public GameObject			MenuCredits;
	public GameObject			MenuMap;
	public GameObject			MenuControls;
	public List<GameObject>		MainMenuDisableList = new List<GameObject>();
	
	public UITable				BuffTable;
	public GameObject			BuffPrefab;
	
	public GameObject			ButtonZoom;
	public GameObject			ZoomLock;
	public UISlider				SliderZoom;
	/// <summary>
	/// True while code writes the slider itself, so OnZoomSlider ignores that change and does not
	/// send it back to the gesture recognizer. It stays true until UpdateZoomSlider first pushes a
	/// value.
	/// </summary>
	private bool				SkipZoomUpdate = true;
	
	public UIGrid				ItemSlotsGrid;
	public UIGrid				SpellSlotsGrid;
	
	public GameObject			HeadPopupObj;
	public UILabel				HeadPopupLabel;
	
	public RepairDialog			RepairDlg;
	
	public GameObject			ButtonEnemyInfo;
	public GameObject			EnemiesUI;
	
	public GameObject			FrozenUI;
	public GameObject			LevelUpUI;
	
	public GameObject			ButtonSpellInfo;
	public NewInfoUI			InfoUI;
	
	public UIDialog				DescDialog;
	
	/// <summary>
	/// The last whole-number values shown, so the labels are reformatted only when one of them
	/// changes.
	/// </summary>
	private int					Mana = 0;
	private int					ManaMax = 0;
	private int					Health = 0;
	private int					HealthMax = 0;
	/// <summary>
	/// Starts at -1 so the first Update sees a difference from any non-negative saved XP and writes
	/// the label.
	/// </summary>
	private int					Xp = -1;
	/// <summary>
	/// Seconds left before the head popup hides. Update counts it down with scaled Time.deltaTime.
	/// </summary>
	private float				HeadPopupDuration = 0f;
	private EnemyAI.EnemyType	LastNewEnemyType = global::EnemyAI.EnemyType.None;
	private Spell				LastNewSpell = null;
	/// <summary>
	/// Holds one BuffUI per item that has shown a buff. Finished entries are hidden but kept, so
	/// AddBuff can reactivate them.
	/// </summary>
	private List<BuffUI>		BuffList = new List<BuffUI>();
	/// <summary>
	/// The state the frozen overlay last faded toward. A fade starts only when GlobalCooldown
	/// crosses this state.
	/// </summary>
	private bool				ShowFrozenUI = false;
	
	private AudioObject			TobyFaceAO = null;
	
	/// <summary>
	/// Holds at most one entry after OpenMenu, because OpenMenu clears the list before adding.
	/// </summary>
	private List<GameObject>	OpenMenuList = new List<GameObject>();
	
	/// <summary>
	/// True while a weapon unlock animation plays. Waiting UnlockWeaponAnim coroutines poll it, so
	/// these animations play one after another.
	/// </summary>
	private bool NotReadyWeaponUnlock { get; set; }
	
	
	private Transform			HUDParentTransform;
	private Camera				MainCamera;
	private GestureRecognized	GestRec;
	
	
	void Awake()
	{
		// Blocks OnZoomSlider from changing the camera zoom from the earliest point in this
		// object's life.
		SkipZoomUpdate = true;
	}
	
	
	void Start()
	{
		// Forces the XP label to be rebuilt on the first Update.
		Xp = -1;
		
		// Game.Instance must already exist here. Other code reaches the HUD, the game-over object
		// and the resurrect object through these assignments.
		Game.Instance.Hud							= this;
		Game.Instance.GameOverUI					= GameOverObj;
		Game.Instance.ResurrectObj					= ResurrectObj;
		Game.Instance.OnItemUsed					+= OnItemUsed;
		Game.Instance.OnItemSlotUnlocked			+= OnItemSlotUnlocked;
		Game.Instance.OnSpellSlotUnlocked			+= OnSpellSlotUnlocked;
		Game.Instance.OnWeaponUnlocked				+= OnWeaponUnlocked;
		Game.Instance.OnLevelUp						+= OnLevelUp;
		// Used by WorldToHudLocalPos, so the HUD object needs a parent.
		HUDParentTransform							= transform.parent.transform;
		if (Camera.main)
		{
			MainCamera = Camera.main;
		}
		if (LevelLabel)
		{
			LevelLabel.text = GameSave.Instance.GetLevel().ToString();
		}
		if (ButtonZoom)
		{
			ButtonZoom.SetActive(false);
		}
		if (SliderZoom)
		{
			SliderZoom.gameObject.SetActive(false);
		}
		if (ButtonEnemyInfo)
		{
			UIEventListener.Get(ButtonEnemyInfo).onClick	+= OnEnemyInfoClick;
		}
		if (ButtonSpellInfo)
		{
			UIEventListener.Get(ButtonSpellInfo).onClick	+= OnSpellInfoClick;
		}
		if (ButtonTobyFace)
		{
			UIEventListener.Get(ButtonTobyFace).onClick		+= OnTobyFaceClick;
			UIEventListener.Get(ButtonTobyFace).onPress		+= OnTobyFacePress;
		}
		
		// Called with false to match slot visibility to the save without playing unlock effects.
		OnItemSlotUnlocked(false);
		OnSpellSlotUnlocked(false);
		
		// In the main menu scene, every object in MainMenuDisableList is hidden. Null entries are
		// skipped.
		if (Application.loadedLevelName == "MainMenu")
		{
			foreach (GameObject DisableObj in MainMenuDisableList)
			{
				if (DisableObj)
				{
					DisableObj.SetActive(false);
				}
			}
		}
		UpdateZoomSlider();
	}
	
	
	/// <summary>
	/// Sets the fixed colors for the current double-XP state. While double XP is on, Update
	/// overwrites these colors every frame with animated ones.
	/// </summary>
	public void UpdateXPColors()
	{
		if (XpLabel && XpFill)
		{
			if (Game.Instance.DoubleXP)
			{
				XpLabel.color = Color.yellow;
				XpFill.color = Color.yellow;
				DoubleXpLabel.gameObject.SetActive(true);
			}
			else
			{
				XpLabel.color = Color.white;
				XpFill.color = new Color(0.375f, 0f, 0.5f);
				DoubleXpLabel.gameObject.SetActive(false);
			}
		}
	}
	
	
	void Update()
	{
		if (ManaFill)
		{
			ManaFill.fillAmount = Game.Instance.ManaPct;
		}
		if (ManaLabel)
		{
			int		CurMana		= (int)Game.Instance.ManaCur;
			int		CurManaMax	= (int)Game.Instance.ManaMax;
			// Compares truncated integers, so a change in fractions only, such as 12.4 to 12.9
			// mana, keeps "12/20" and skips the string format.
			if (Mana != CurMana || ManaMax != CurManaMax)
			{
				Mana		= CurMana;
				ManaMax		= CurManaMax;
				ManaLabel.text = string.Format("{0}/{1}", CurMana, (int)Game.Instance.ManaMax);
			}
		}
		if (HealthLabel)
		{
			int		CurHealth		= (int)Game.Instance.Health;
			int		CurHealthMax	= (int)Game.Instance.HealthMax;
			if (Health != CurHealth || HealthMax != CurHealthMax)
			{
				Health		= CurHealth;
				HealthMax	= CurHealthMax;
				HealthLabel.text = string.Format("{0}/{1}", CurHealth, (int)Game.Instance.HealthMax);
			}
		}
		if (HealthFill)
		{
			HealthFill.fillAmount = Game.Instance.HealthPct;
		}
		if (XpFill)
		{
			XpFill.fillAmount = Game.Instance.NextLevelPct;
			if (Game.Instance.DoubleXP)
			{
				// Each channel bounces between 0 and its own bound. For example, at Time.time 0.6
				// the red channel is PingPong(0.6, 0.5) = 0.4.
				XpFill.color = new Color(Mathf.PingPong(Time.time, 0.5f), Mathf.PingPong(Time.time, 0.75f), Mathf.PingPong(Time.time, 0.25f));
			}
		}
		if (XpLabel)
		{
			if (Xp != GameSave.Instance.GetXp())
			{
				Xp	= GameSave.Instance.GetXp();
				int		Level	= GameSave.Instance.GetLevel();
				// The label shows current XP against the threshold of the next level, as read from
				// Settings. At or above the max level it shows fixed text instead.
				int		NextLevelXP	= (int)Game.Instance.Settings.GetLevelXP(Level + 1);
				if (Level < Game.Instance.Settings.GetMaxLevel())
				{
					XpLabel.text = string.Format("{0}/{1}", Xp, NextLevelXP);
				}
				else
				{
					XpLabel.text = "Max Level";
				}
			}
			if (Game.Instance.DoubleXP)
			{
				XpLabel.color = new Color(1f, Mathf.PingPong(Time.time, 0.75f), Mathf.PingPong(Time.time, 0.25f));
			}
		}
		
		bool		UpdateGrid = false;
		// Walks the list backwards and hides any buff whose item's cooldown is no longer active.
		// Entries stay in the list, and the table is repositioned once after the loop.
		for (int i = BuffList.Count - 1; i >= 0; i--)
		{
			if (!BuffList[i] || BuffList[i].InvItem == null || !BuffList[i].InvItem.CooldownActive)
			{
				UpdateGrid = true;
				BuffList[i].gameObject.SetActive(false);
			}
		}
		if (UpdateGrid && BuffTable)
		{
			BuffTable.Reposition();
		}
		// Runs on scaled time, unlike the unlock coroutines, which wait on real time.
		if (HeadPopupDuration > 0f)
		{
			HeadPopupDuration -= Time.deltaTime;
			if (HeadPopupDuration <= 0f && HeadPopupObj)
			{
				HeadPopupObj.SetActive(false);
			}
		}
		if (FrozenUI)
		{
			// The player counts as frozen while GlobalCooldown is positive.
			bool		NewFrozenState = Game.Instance.GlobalCooldown > 0f;
			if (ShowFrozenUI != NewFrozenState)
			{
				// If the overlay was hidden, its sprite alpha is set to 0 before activation, so
				// the fade-in starts from transparent. After a fade-out the object stays active at
				// alpha 0.
				bool	IsActive = FrozenUI.activeSelf;
				FrozenUI.SetActive(true);
				if (!IsActive)
				{
					UISprite		FreezeSprite = FrozenUI.GetComponentInChildren<UISprite>();
					if (FreezeSprite)
					{
						FreezeSprite.alpha = 0f;
					}
				}
				// Fades over 0.25 s toward 1 when frozen and toward 0 when not.
				TweenAlpha		TA = TweenAlpha.Begin(FrozenUI, 0.25f, NewFrozenState ? 1f : 0f);
				TA.Reset();
				TA.Play(true);
				ShowFrozenUI = NewFrozenState;
			}
		}
		UpdateZoomSlider();
	}
	
	/// <summary>
	/// Copies the gesture zoom onto the slider only while no pinch is in progress. The
	/// SkipZoomUpdate bracket stops the slider's change callback from feeding the value back.
	/// </summary>
	void UpdateZoomSlider()
	{
		if (SliderZoom && GestRec && SliderZoom.gameObject.activeSelf && SliderZoom.sliderValue != GestRec.ZoomPct)
		{
			if (!GestRec.IsZooming)
			{
				SkipZoomUpdate = true;
				SliderZoom.sliderValue	= GestRec.ZoomPct;
				SkipZoomUpdate = false;
			}
		}
	}
	
	
	public void OnLevelUp()
	{
		if (LevelLabel)
		{
			LevelLabel.text = GameSave.Instance.GetLevel().ToString();
		}
	}
	
	/// <summary>
	/// Refreshes every UIPanel under the object, inactive children included. A null object is
	/// ignored.
	/// </summary>
	void RefreshPanels(GameObject GameObj)
	{
		if (GameObj)
		{
			UIPanel[]	Panels = GameObj.GetComponentsInChildren<UIPanel>(true);
			foreach (UIPanel Panel in Panels)
			{
				Panel.Refresh();
			}
		}
	}
	
	
	GameObject GetMenuObj(MenuType Type)
	{
		switch (Type)
		{
		case MenuType.Inventory:	return MenuInv;
		case MenuType.Pause:		return MenuPause;
		case MenuType.Spells:		return MenuSpells;
		case MenuType.Popups:		return MenuPopupcards;
		case MenuType.Credits:		return MenuCredits;
		case MenuType.Map:			return MenuMap;
		case MenuType.Controls:		return MenuControls;
		default:					return null;
		}
	}
	
	
	public bool IsItemMenuOpen()
	{
		return IsMenuOpen(MenuType.Inventory);
	}
	
	public bool IsAnyMenuOpen()
	{
		return OpenMenuList.Count > 0;
	}
	
	public bool IsMenuOpen(MenuType Type)
	{
		GameObject	MenuObj = GetMenuObj(Type);
		return (MenuObj && OpenMenuList.Contains(MenuObj));
	}
	
	/// <summary>
	/// Closes quick buy and every open menu first, so only one menu is open at a time. It then
	/// shows the target, refreshes the panels of all menus, hides the pause button and tells any
	/// active tutorial. The tutorial message is "OpenMenu" plus the enum name, such as
	/// "OpenMenuInventory".
	/// </summary>
	public void OpenMenu(MenuType Type)
	{
		GameObject	MenuObj = GetMenuObj(Type);
		CloseQuickBuy();
		
		for (int i = OpenMenuList.Count - 1; i >= 0; i--)
		{
			if (OpenMenuList[i])
			{
				OpenMenuList[i].SetActive(false);
			}
			OpenMenuList.RemoveAt(i);
		}
		if (MenuObj && !OpenMenuList.Contains(MenuObj))
		{
			if (Type == MenuType.Inventory)
			{
				// Opening the inventory resets the shipping-fee flag.
				Game.Instance.ShippingFeePaid = false;
			}
			MenuObj.SetActive(true);
			OpenMenuList.Add(MenuObj);
			RefreshPanels(MenuInv);
			RefreshPanels(MenuPause);
			RefreshPanels(MenuSpells);
			RefreshPanels(MenuPopupcards);
			RefreshPanels(MenuCredits);
			RefreshPanels(MenuMap);
			RefreshPanels(MenuControls);
			if (ButtonHudPause)
			{
				ButtonHudPause.SetActive(false);
			}
			if (Game.Instance.CurrentTutorial)
			{
				string		Message = string.Format("OpenMenu{0}", Type.ToString());
				Game.Instance.CurrentTutorial.SendMessage("TutorialCompletedMessage", Message, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Hides and forgets every open menu. Each MarketUI under the inventory, inactive ones
	/// included, delivers its purchases. Info cards that are still active under the popup menu are
	/// hidden, and the pause button is restored.
	/// </summary>
	public void CloseMenu()
	{
		for (int i = OpenMenuList.Count - 1; i >= 0; i--)
		{
			if (OpenMenuList[i])
			{
				OpenMenuList[i].SetActive(false);
			}
			OpenMenuList.RemoveAt(i);
		}
		if (MenuInv)
		{
			MarketUI[]		MarketUIs = MenuInv.GetComponentsInChildren<MarketUI>(true);
			foreach (MarketUI MarketCat in MarketUIs)
			{
				MarketCat.DeliverPurchased();
			}
		}
		if (MenuPopupcards)
		{
			// Without the includeInactive argument, only cards on active objects are found, which
			// are the only ones that need hiding.
			InfoCardUI[]		CardUIs = MenuPopupcards.GetComponentsInChildren<InfoCardUI>();
			foreach (InfoCardUI CardUI in CardUIs)
			{
				CardUI.gameObject.SetActive(false);
			}
		}
		if (ButtonHudPause)
		{
			ButtonHudPause.SetActive(true);
		}
	}
	
	
	/// <summary>
	/// Shows the quick-buy panel for the item and restarts every tween under it from the beginning,
	/// so the intro plays on each open.
	/// </summary>
	public void OpenQuickBuy(InventoryItem InvItem)
	{
		if (QuickBuy)
		{
			QuickBuy.gameObject.SetActive(true);
			QuickBuy.SetInvItem(InvItem);
			UITweener[]		Tweeners = QuickBuy.GetComponentsInChildren<UITweener>(true);
			foreach (UITweener Tweener in Tweeners)
			{
				Tweener.Reset();
				Tweener.Play(true);
			}
		}
	}
	
	public void CloseQuickBuy()
	{
		if (QuickBuy)
		{
			QuickBuy.SetInvItem(null);
			QuickBuy.gameObject.SetActive(false);
		}
	}
	
	
	/// <summary>
	/// Returns the first SpellUI under the spells menu with a matching ID, inactive ones included,
	/// or null if there is none.
	/// </summary>
	public SpellUI FindSpellUI(int SpellID)
	{
		if (MenuSpells)
		{
			SpellUI[]		SpellUIs = MenuSpells.GetComponentsInChildren<SpellUI>(true);
			foreach (SpellUI Cur in SpellUIs)
			{
				if (Cur.SpellID == SpellID)
				{
					return Cur;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first market entry whose item UID compares equal to ItemID. Entries without an
	/// item are skipped, and null comes back if nothing matches.
	/// </summary>
	public MarketItemUI FindMarketItem(string ItemID)
	{
		if (MenuInv)
		{
			MarketItemUI[]		ItemUIs = MenuInv.GetComponentsInChildren<MarketItemUI>(true);
			foreach (MarketItemUI Cur in ItemUIs)
			{
				if (Cur.InvItem && ItemID.CompareTo(Cur.InvItem.UID) == 0)
				{
					return Cur;
				}
			}
		}
		return null;
	}
	
	
	/// <summary>
	/// Forwards to the first MarketUI on an active object under the inventory menu. If there is
	/// none, the call does nothing.
	/// </summary>
	public void SellOnly(InventoryItem InvItem)
	{
		if (MenuInv)
		{
			MarketUI		MenuInvCat = MenuInv.GetComponentInChildren<MarketUI>();
			if (MenuInvCat)
			{
				MenuInvCat.SellOnly(InvItem);
			}
		}
	}
	
	
	/// <summary>
	/// Only items with a nonzero cooldown get a buff icon.
	/// </summary>
	void OnItemUsed(InventoryItem InvItem)
	{
		if (InvItem && InvItem.CooldownDuration != 0f)
		{
			AddBuff(InvItem);
		}
	}
	
	/// <summary>
	/// Reuses the existing icon for the same item if one is in the list. Otherwise it creates one
	/// from BuffPrefab under BuffTable with reset local position and scale, sets its icon, and adds
	/// it to BuffList. Either way the table is repositioned.
	/// </summary>
	void AddBuff(InventoryItem InvItem)
	{
		BuffUI	Buff = BuffList.Find(delegate(BuffUI x) { return (x && x.InvItem == InvItem); } );
		if (Buff)
		{
			Buff.gameObject.SetActive(true);
			if (BuffTable)
			{
				BuffTable.Reposition();
			}
		}
		else if (BuffPrefab)
		{
			GameObject	NewObject = Instantiate(BuffPrefab) as GameObject;
			if (NewObject)
			{
				NewObject.transform.parent			= BuffTable.transform;
				NewObject.transform.localPosition	= Vector3.zero;
				NewObject.transform.localScale		= Vector3.one;
				Buff								= NewObject.GetComponent<BuffUI>();
				if (Buff)
				{
					Buff.InvItem					= InvItem;
					Buff.BuffIcon.spriteName		= InvItem.ItemIcon;
					Buff.BuffIcon.MakePixelPerfect();
					BuffList.Add(Buff);
				}
				if (BuffTable)
				{
					BuffTable.Reposition();
				}
			}
		}
	}
	
	
	/// <summary>
	/// Maps a world point to the HUD parent's local space. It goes through the main camera to
	/// screen space, zeroes z, goes back through the HUD camera to world space, then into the
	/// parent's local space. Without HudCam, the input is returned unchanged.
	/// </summary>
	public Vector3 WorldToHudLocalPos(Vector3 WorldPos)
	{
		if (HudCam)
		{
			Vector3	ScreenPos = MainCamera.WorldToScreenPoint(WorldPos);
			ScreenPos.z = 0f;
			ScreenPos = HudCam.ScreenToWorldPoint(ScreenPos);
			ScreenPos = HUDParentTransform.worldToLocalMatrix.MultiplyPoint3x4(ScreenPos);
			return ScreenPos;
		}
		return WorldPos;
	}
	
	
	void OnZoomClick(GameObject GameObj)
	{
		if (GestRec)
		{
			// Toggles whether the camera auto-slides, and ZoomLock shows the locked state.
			GestRec.DisableCameraAutoSlide = !GestRec.DisableCameraAutoSlide;
			if (ZoomLock)
			{
				ZoomLock.SetActive(GestRec.DisableCameraAutoSlide);
			}
		}
	}
	
	void OnZoomSlider(float ZoomPct)
	{
		if (GestRec && !SkipZoomUpdate)
		{
			// Ignored while SkipZoomUpdate is set, so only user drags change the camera zoom.
			GestRec.SetCameraZoom(ZoomPct);
		}
	}
	
	/// <summary>
	/// A button is visible when its slot ID is below the unlocked count. For example, with 3
	/// unlocked, IDs 0, 1 and 2 show. With ShowFX on, the effect plays on every visible button that
	/// has one.
	/// </summary>
	void OnItemSlotUnlocked(bool ShowFX)
	{
		if (ItemSlotsGrid)
		{
			ItemButton[]	Buttons = ItemSlotsGrid.GetComponentsInChildren<ItemButton>(true);
			foreach (ItemButton Button in Buttons)
			{
				bool		Active = Button.ItemSlotID < GameSave.Instance.GetItemSlotsUnlocked();
				Button.gameObject.SetActive(Active);
				if (Active && ShowFX && Button.UnlockedFX)
				{
					Button.UnlockedFX.SetActive(true);
					StartCoroutine(RealTimeParticles(Button.UnlockedFX));
				}
			}
			ItemSlotsGrid.Reposition(null);
		}
	}
	
	/// <summary>
	/// Weapons the manager can't name, or that have an empty name, get no animation.
	/// </summary>
	private void OnWeaponUnlocked(string ItemUID)
	{
		string weaponName;
		if (Game.Instance.WeaponManager.TryGetWeaponName(ItemUID, out weaponName) && !string.IsNullOrEmpty(weaponName))
		{
			StartCoroutine(UnlockWeaponAnim(weaponName));
		}
	}
	
	
	/// <summary>
	/// With ShowFX on, only the newest slot, whose ID is count - 1, is left hidden and handed to
	/// UnlockSpellSlotAnim, which reveals it later. For example, with 3 unlocked, slot 2 animates
	/// and slots 0 and 1 show at once. The grid reposition is then deferred to that coroutine.
	/// </summary>
	void OnSpellSlotUnlocked(bool ShowFX)
	{
		bool	DoingUnlockAnim = false;
		if (SpellSlotsGrid)
		{
			SpellButton[]	Buttons = SpellSlotsGrid.GetComponentsInChildren<SpellButton>(true);
			foreach (SpellButton Button in Buttons)
			{
				bool		Active = Button.SpellSlotID < GameSave.Instance.GetSpellSlotsUnlocked();
				if (Active && ShowFX && Button.UnlockedFX && Button.SpellSlotID == GameSave.Instance.GetSpellSlotsUnlocked() - 1)
				{
					DoingUnlockAnim	= true;
					// Passes the count rather than the ID, so slot ID 2 is labelled "Slot 3".
					StartCoroutine(UnlockSpellSlotAnim(GameSave.Instance.GetSpellSlotsUnlocked(), Button, ShowFX));
				}
				else
				{
					Button.gameObject.SetActive(Active);
				}
			}
			if (!DoingUnlockAnim)
			{
				SpellSlotsGrid.Reposition(null);
			}
		}
	}
	
	/// <summary>
	/// Shows the button, repositions the grid, and plays its unlock effect in real time when ShowFX
	/// is set.
	/// </summary>
	void OnShowSpellSlotUnlockedFX(SpellButton Button, bool ShowFX)
	{
		if (SpellSlotsGrid)
		{
			Button.gameObject.SetActive(true);
			SpellSlotsGrid.Reposition(null);
			
			if (ShowFX && Button.UnlockedFX)
			{
				Button.UnlockedFX.SetActive(true);
				StartCoroutine(RealTimeParticles(Button.UnlockedFX));
			}
		}
	}
	
	
	/// <summary>
	/// Empty or null messages are ignored. A new message replaces the text and restarts the
	/// countdown that Update uses to hide the popup.
	/// </summary>
	public void ShowDarkWizardMessage(string Message, float Duration)
	{
		if (!string.IsNullOrEmpty(Message))
		{
			if (HeadPopupObj)
			{
				HeadPopupObj.SetActive(true);
			}
			if (HeadPopupLabel)
			{
				HeadPopupLabel.text = Message;
			}
			HeadPopupDuration = Duration;
		}
	}
	
	
	/// <summary>
	/// Steps the particle systems by hand on unscaled frame time, so they still play when game time
	/// is stopped. It stops once no system has live particles or time left before its duration.
	/// </summary>
	IEnumerator RealTimeParticles(GameObject GameObj)
	{
		float		LastRealTime = Time.realtimeSinceStartup;
		if (GameObj)
		{
			ParticleSystem[]	ParticleSystems = GameObj.GetComponentsInChildren<ParticleSystem>();
			int					NumAlive = 0;
			do
			{
				yield return null;
				// Real time elapsed since the previous frame is used as the simulation step.
				float		RealDeltaTime = Time.realtimeSinceStartup - LastRealTime;
				LastRealTime = Time.realtimeSinceStartup;
				
				NumAlive = 0;
				foreach (ParticleSystem PS in ParticleSystems)
				{
					if (PS && (PS.particleCount > 0 || PS.time < PS.duration))
					{
						// The two false arguments step this system alone, without restarting it.
						PS.Simulate(RealDeltaTime, false, false);
						++NumAlive;
					}
				}
			} while (NumAlive > 0);
		}
	}
	
	/// <summary>
	/// Waits in one-second real-time steps until no menu is open and the game is not paused. It
	/// then waits for any earlier weapon animation before claiming the flag.
	/// </summary>
	IEnumerator UnlockWeaponAnim(string WeaponName)
	{
		if (Game.Instance.SpellMan.UnlockWeapon)
		{
			while (IsAnyMenuOpen() || Game.Instance.Paused)
			{
				yield return StartCoroutine(WaitForRealSeconds(1f));
			}
			while (NotReadyWeaponUnlock)
			{
				yield return StartCoroutine(WaitForRealSeconds(1f));
			}
			NotReadyWeaponUnlock = true;
			
			AudioController.Play("LevelWin");
			
			// The original scale is kept so it can be restored after TweenScale changes it.
			Vector3		OrigScale = Game.Instance.SpellMan.UnlockWeapon.transform.localScale;
			Game.Instance.SpellMan.UnlockWeapon.transform.localPosition = Vector3.zero;
			Game.Instance.SpellMan.UnlockWeapon.SetActive(true);
			TweenScale.Begin(Game.Instance.SpellMan.UnlockWeapon, 0.35f, Vector3.one);
			
			Transform	HeaderTrans = Game.Instance.SpellMan.UnlockWeapon.transform.Find("Label - Header");
			UILabel		HeaderLabel = HeaderTrans ? HeaderTrans.GetComponent<UILabel>() : null;
			if (HeaderLabel)
			{
				HeaderLabel.color = Color.white;
			}
			Transform	SlotTrans = Game.Instance.SpellMan.UnlockWeapon.transform.Find("Label - Weapon");
			UILabel		SlotLabel = SlotTrans ? SlotTrans.GetComponent<UILabel>() : null;
			if (SlotLabel)
			{
				SlotLabel.text = WeaponName;
			}
			// The 0.35 s wait matches the scale-in. The header then fades after 0.5 s, and the
			// name holds for 2 s before flying away.
			yield return StartCoroutine(WaitForRealSeconds(0.35f));
			
			yield return StartCoroutine(WaitForRealSeconds(0.5f));
			if (HeaderTrans)
			{
				TweenAlpha.Begin(HeaderTrans.gameObject, 0.35f, 0f);
			}
			yield return StartCoroutine(WaitForRealSeconds(2f));
			if (SlotTrans)
			{
				Vector3		OrigLabelScale = SlotTrans.localScale;
				// The level label's world position is converted into the name label's parent space
				// to serve as the tween target. The label grows to 24 while moving for 0.65 s.
				Vector3 	DestPos	= Game.Instance.Hud.LevelLabel.transform.position;
				DestPos	= SlotTrans.parent.worldToLocalMatrix.MultiplyPoint3x4(DestPos);
				TweenPosition.Begin(SlotTrans.gameObject, 0.65f, DestPos);
				TweenScale.Begin(SlotTrans.gameObject, 0.65f, new Vector3(24f, 24f, 1f));
				yield return StartCoroutine(WaitForRealSeconds(0.65f));
				Game.Instance.SpellMan.UnlockWeapon.SetActive(false);
				Game.Instance.SpellMan.UnlockWeapon.transform.localScale = OrigScale;
				SlotTrans.localPosition = Vector3.zero;
				SlotTrans.localScale	= OrigLabelScale;
			}
			// Released here so the next queued weapon animation can start.
			NotReadyWeaponUnlock = false;
			yield return null;
		}
	}
	
	/// <summary>
	/// Follows the same sequence as UnlockWeaponAnim, but first waits SpellSlotUnlockDelay and does
	/// not wait for menus, pause or other animations. Its label flies to the newly unlocked button.
	/// </summary>
	IEnumerator UnlockSpellSlotAnim(int Slot, SpellButton Button, bool ShowFX)
	{
		if (Game.Instance.SpellMan.UnlockSpellSlot)
		{
			yield return StartCoroutine(WaitForRealSeconds(Game.Instance.Settings.SpellSlotUnlockDelay));
			
			AudioController.Play("LevelWin");
			
			Vector3		OrigScale = Game.Instance.SpellMan.UnlockSpellSlot.transform.localScale;
			Game.Instance.SpellMan.UnlockSpellSlot.transform.localPosition = Vector3.zero;
			Game.Instance.SpellMan.UnlockSpellSlot.SetActive(true);
			TweenScale.Begin(Game.Instance.SpellMan.UnlockSpellSlot, 0.35f, Vector3.one);
			
			Transform	HeaderTrans = Game.Instance.SpellMan.UnlockSpellSlot.transform.Find("Label - Header");
			UILabel		HeaderLabel = HeaderTrans ? HeaderTrans.GetComponent<UILabel>() : null;
			if (HeaderLabel)
			{
				HeaderLabel.color = Color.white;
			}
			Transform	SlotTrans = Game.Instance.SpellMan.UnlockSpellSlot.transform.Find("Label - Slot");
			UILabel		SlotLabel = SlotTrans ? SlotTrans.GetComponent<UILabel>() : null;
			if (SlotLabel)
			{
				SlotLabel.text = "Slot " + Slot.ToString();
			}
			yield return StartCoroutine(WaitForRealSeconds(0.35f));
			
			yield return StartCoroutine(WaitForRealSeconds(0.5f));
			if (HeaderTrans)
			{
				TweenAlpha.Begin(HeaderTrans.gameObject, 0.35f, 0f);
			}
			if (SlotTrans)
			{
				GameObject	IncludeHiddenButton = Button.gameObject;
				// Passing the hidden button makes the grid lay it out as if it were visible. That
				// gives the button its final position before it is used as the flight target.
				SpellSlotsGrid.Reposition(IncludeHiddenButton);
				Vector3		OrigLabelScale = SlotTrans.localScale;
				Vector3 	DestPos	= Button.transform.position;
				DestPos	= SlotTrans.parent.worldToLocalMatrix.MultiplyPoint3x4(DestPos);
				TweenPosition.Begin(SlotTrans.gameObject, 0.65f, DestPos);
				TweenScale.Begin(SlotTrans.gameObject, 0.65f, new Vector3(24f, 24f, 1f));
				Button.gameObject.SetActive(true);
				// Repositions again now that the button is active, and starts its unlock effect.
				OnShowSpellSlotUnlockedFX(Button, ShowFX);
				yield return StartCoroutine(WaitForRealSeconds(0.65f));
				Game.Instance.SpellMan.UnlockSpellSlot.SetActive(false);
				Game.Instance.SpellMan.UnlockSpellSlot.transform.localScale = OrigScale;
				SlotTrans.localPosition = Vector3.zero;
				SlotTrans.localScale	= OrigLabelScale;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Measures on realtimeSinceStartup, so the wait is unaffected by the time scale.
	/// </summary>
	IEnumerator WaitForRealSeconds(float Delay)
	{
		float	WaitUntilTime = Time.realtimeSinceStartup + Delay;
		while (Time.realtimeSinceStartup < WaitUntilTime)
		{
			yield return null;
		}
	}
	
	
	public void NotifyNewEnemy(EnemyAI.EnemyType Type)
	{
		InfoUI.NotifyNewEnemy(Type);
	}
	
	void OnEnemyInfoClick(GameObject GameObj)
	{
		if (ButtonEnemyInfo)
		{
			ButtonEnemyInfo.SetActive(false);
		}
		ShowEnemyInfo(LastNewEnemyType);
		LastNewEnemyType = EnemyAI.EnemyType.None;
	}
	/// <summary>
	/// Checks only direct children of EnemiesUI. Cards whose type matches are shown with restarted
	/// tweens, others are hidden, and the container is activated when a match exists.
	/// </summary>
	public void ShowEnemyInfo(EnemyAI.EnemyType Type)
	{
		if (EnemiesUI)
		{
			foreach(Transform t in EnemiesUI.transform)
			{
				InfoCardUI		CardUI = t.GetComponent<InfoCardUI>();
				if(CardUI)
				{
					if (CardUI.EnemyType == Type)
					{
						CardUI.gameObject.SetActive(true);
						EnemiesUI.SetActive(true);
						UITweener[]		Tweeners = CardUI.gameObject.GetComponentsInChildren<UITweener>(true);
						foreach (UITweener Tweener in Tweeners)
						{
							Tweener.Reset();
							Tweener.Play(true);
						}
					}else{
						CardUI.gameObject.SetActive(false);
					}
				}
			}
		}
	}
	
	
	public void NotifyNewSpell(Spell NewSpell)
	{
		InfoUI.NotifyNewSpell(NewSpell);
	}
	
	void OnSpellInfoClick(GameObject GameObj)
	{
		if (ButtonSpellInfo)
		{
			ButtonSpellInfo.SetActive(false);
		}
		ShowSpellInfo(LastNewSpell);
		LastNewSpell = null;
	}
	/// <summary>
	/// Chooses the card marked as spell info with no enemy type, fills it with the spell, and hides
	/// all other cards.
	/// </summary>
	public void ShowSpellInfo(Spell SpellInfo)
	{
		if (EnemiesUI)
		{
			foreach(Transform t in EnemiesUI.transform)
			{
				InfoCardUI		CardUI = t.GetComponent<InfoCardUI>();
				if(CardUI)
				{
					if (CardUI.EnemyType == EnemyAI.EnemyType.None && CardUI.IsSpellInfo)
					{
						CardUI.gameObject.SetActive(true);
						EnemiesUI.SetActive(true);
						CardUI.SetSpellInfo(SpellInfo);
						UITweener[]		Tweeners = CardUI.gameObject.GetComponentsInChildren<UITweener>(true);
						foreach (UITweener Tweener in Tweeners)
						{
							Tweener.Reset();
							Tweener.Play(true);
						}
					}else{
						CardUI.gameObject.SetActive(false);
					}
				}
			}
		}		
	}
	
	
	/// <summary>
	/// Marks the item as seen before the null check. The same wrapper is passed as both dialog
	/// callbacks, so DoneCallback runs whichever one fires.
	/// </summary>
	public void ShowItemDesc(InventoryItem Item, System.Action DoneCallback = null)
	{
		GameSave.Instance.SetItemSeen(Item, true);
		Game.Instance.NotifyItemSeen();
		if (Item && DescDialog)
		{
			// Clears any callback left from an earlier use of the shared dialog.
			DescDialog.SetCallback(null);
			System.Action<UIDialog>		DlgCallback = delegate(UIDialog Dlg)
			{
				if (DoneCallback != null)
				{
					DoneCallback();
				}
			};
			DescDialog.SetCallbacks(DlgCallback, DlgCallback);
			
			DescDialog.SetTitle(Item.ItemName);
			DescDialog.SetIcon(Item.ItemIcon);
			DescDialog.SetText(Item.GetFullItemDesc());
			DescDialog.gameObject.SetActive(true);
		}
	}
	public void ShowSpellDesc(Spell InSpell)
	{
		if (InSpell && DescDialog)
		{
			// Clears earlier callbacks, so closing a spell description runs no code left from an
			// item description.
			DescDialog.SetCallback(null);
			DescDialog.SetTitle(InSpell.SpellName);
			DescDialog.SetText(InSpell.SpellDesc);
			DescDialog.SetIcon(InSpell.SpellBookIcon);
			DescDialog.gameObject.SetActive(true);
		}
	}
	
	public void CollectShippingFee()
	{
		if(ShippingObj){
			ShippingObj.SetActive(true);
		}
	}
	
	/// <summary>
	/// Starts a new random clip only when none is playing, so repeated taps don't overlap.
	/// </summary>
	void OnTobyFaceClick(GameObject GameObj)
	{
		if (TobyFaceAO == null || TobyFaceAO.IsPlaying() == false)
		{
			TobyFaceAO = AudioController.Play("TobyFaceRandom");
		}
	}
	
	/// <summary>
	/// The glow follows the press state and shows only while the face is held.
	/// </summary>
	void OnTobyFacePress(GameObject GameObj, bool IsPressed)
	{
		if (TobyFaceGlow)
		{
			TobyFaceGlow.SetActive(IsPressed);
		}
	}
}
