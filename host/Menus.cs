// The main menu scene and the HUD with its menus (map, market, spell book, options, credits), which the levels share.
using UnityEngine;

static partial class Scenes
{
	/// <summary>
	/// The HUD is built in this same scene right after the menu, because the menu's buttons open
	/// HUD menus by type through OpenHudUI and the menu reads the HUD's map.
	/// </summary>
	static void MainMenu()
	{
		GameObject UiRoot = UiCamera("UI Root");
		// The menu starts before the HUD, and waits for it (ProcessPanelRequest) until every tab has told its start state.
		MainMenuUI Menu = Ui<MainMenuUI>(UiRoot, "MainMenu");
		HudUI Hud = HudMenus(UiRoot);
		GameObject MenuObj = Menu.gameObject;
		// The main menu reuses the map that HudMenus built rather than making a second one.
		Menu.MenuMap = Hud.MenuMap;
		Button(MenuObj, "ButtonPlay").AddComponent<OpenHudUI>().MenuType = HudUI.MenuType.Map;
		Button(MenuObj, "ButtonStore").AddComponent<OpenHudUI>().MenuType = HudUI.MenuType.Inventory;
		Button(MenuObj, "ButtonSpellBook").AddComponent<OpenHudUI>().MenuType = HudUI.MenuType.Spells;
		Button(MenuObj, "ButtonOptions").AddComponent<OpenHudUI>().MenuType = HudUI.MenuType.Pause;
		Button(MenuObj, "ButtonCredits").AddComponent<OpenHudUI>().MenuType = HudUI.MenuType.Credits;
		Menu.AchvButton = Button(MenuObj, "AchvButton");
		Menu.FBLoginButton = Button(MenuObj, "FBLoginButton");
		Menu.RateButton = Button(MenuObj, "RateButton");
		Menu.BuildButton = Button(MenuObj, "BuildButton");

		Menu.TermsDialog = Child(MenuObj, "TermsDialog", false);
		Menu.AcceptButton = Button(Menu.TermsDialog, "AcceptButton");
		Menu.DeclineButton = Button(Menu.TermsDialog, "DeclineButton");
		Menu.AgreeCheckbox = Button(Menu.TermsDialog, "AgreeCheckbox").AddComponent<UICheckbox>();
		Menu.TermsLabel = Button(Menu.TermsDialog, "TermsLabel").AddComponent<UILabel>();

		Menu.RegisterButton = Button(MenuObj, "RegisterButton");
		Menu.PanelRegister = Child(MenuObj, "PanelRegister", false).AddComponent<UIPanel>();
		// Each ToggleActive names the panel it shows and hides: RegisterButton its form,
		// ButtonCloseFailed its own failure panel, and RedeemButton and ReviewButton theirs.
		Menu.RegisterButton.AddComponent<ToggleActive>().Target = Menu.PanelRegister.gameObject;
		Menu.RegisterEmail = Button(Menu.PanelRegister.gameObject, "RegisterEmail").AddComponent<UIInput>();
		Menu.RegisterPassword = Button(Menu.PanelRegister.gameObject, "RegisterPassword").AddComponent<UIInput>();
		Menu.RegisterConfirm = Button(Menu.PanelRegister.gameObject, "RegisterConfirm").AddComponent<UIInput>();
		Menu.RegisterErrorLabel = Child(Menu.PanelRegister.gameObject, "RegisterErrorLabel").AddComponent<UILabel>();
		Menu.RegisterSubmitButton = Button(Menu.PanelRegister.gameObject, "RegisterSubmitButton");
		Menu.PanelRegisterFailed = Child(MenuObj, "PanelRegisterFailed", false).AddComponent<UIPanel>();
		Button(Menu.PanelRegisterFailed.gameObject, "ButtonCloseFailed").AddComponent<ToggleActive>().Target = Menu.PanelRegisterFailed.gameObject;

		Menu.RedeemPanel = Child(MenuObj, "RedeemPanel", false).AddComponent<UIPanel>();
		Button(MenuObj, "RedeemButton").AddComponent<ToggleActive>().Target = Menu.RedeemPanel.gameObject;
		Menu.RedeemCode = Button(Menu.RedeemPanel.gameObject, "RedeemCode").AddComponent<UIInput>();
		Menu.RedeemErrorLabel = Child(Menu.RedeemPanel.gameObject, "RedeemErrorLabel").AddComponent<UILabel>();
		Menu.RedeemSubmitButton = Button(Menu.RedeemPanel.gameObject, "RedeemSubmitButton");
		Menu.RedeemWaitPanel = Child(MenuObj, "RedeemWaitPanel", false).AddComponent<UIPanel>();
		Menu.PanelReview = Child(MenuObj, "PanelReview", false).AddComponent<UIPanel>();
		Menu.ReviewButton = Button(MenuObj, "ReviewButton");
		Menu.ReviewButton.AddComponent<ToggleActive>().Target = Menu.PanelReview.gameObject;

		// Gamepad and arrow keys: the menu column is a focus stack, each button a key with its neighbours; Play starts selected.
		InControlKeys Above = null;
		// The loop runs top to bottom: each button links up to the one before and that one links
		// down to it. Above is null only on the first pass, so only ButtonPlay starts selected,
		// ButtonPlay has no up and ButtonCredits no down. Find needs the buttons made above, so
		// the loop must follow their creation.
		foreach (string Name in new[] { "ButtonPlay", "ButtonStore", "ButtonSpellBook", "ButtonOptions", "ButtonCredits" })
		{
			InControlKeys Keys = MenuObj.transform.Find(Name).gameObject.AddComponent<InControlKeys>();
			Keys.StartSelected = !Above;
			Keys.SelectOnUp = Above;
			if (Above)
			{
				Above.SelectOnDown = Keys;
			}
			Above = Keys;
		}
		MenuObj.AddComponent<InControlFocusStack>();
		// CheckSelection is the InControlKeys the loop just added to ButtonPlay, so this must come
		// after the loop; the hint shows HintAction1 only while Play is selected.
		InControlHint Hint = MenuObj.transform.Find("ButtonPlay").gameObject.AddComponent<InControlHint>();
		Hint.HintObj = Child(Hint.gameObject, "HintAction1", false);
		Hint.ShowWhenSelected = true;
		Hint.CheckSelection = Hint.GetComponent<InControlKeys>();
		MapTutorials(MenuObj);
		Ui<InControlUpdateMan>(Root("InControl"), "UpdateMan");
	}

	// The HUD: bars, HUD buttons and the menus it opens (inactive until opened).
	static HudUI HudMenus(GameObject UiRoot)
	{
		HudUI Hud = Ui<HudUI>(UiRoot, "Hud");
		GameObject HudObj = Hud.gameObject;
		// Takes the first Camera under the UI root, inactive ones included; the root must already
		// hold one, or index 0 throws.
		Hud.HudCam = UiRoot.GetComponentsInChildren<Camera>(true)[0];
		Hud.ButtonHudPause = Button(HudObj, "ButtonHudPause");
		Hud.ButtonHudPause.AddComponent<PauseButton>();
		Hud.ButtonHudSpells = Button(HudObj, "ButtonHudSpells");
		Hud.ButtonHudSpells.AddComponent<OpenHudUI>().MenuType = HudUI.MenuType.Spells;
		Hud.ButtonHudStore = Button(HudObj, "ButtonHudStore");
		Hud.ButtonHudStore.AddComponent<OpenHudUI>().MenuType = HudUI.MenuType.Inventory;
		Hud.MainMenuDisableList.Add(Hud.ButtonHudPause);
		Hud.MainMenuDisableList.Add(Hud.ButtonHudSpells);
		Hud.MainMenuDisableList.Add(Hud.ButtonHudStore);
		// The buttons a tutorial step locks and unlocks by their colliders; the spell slots stand in their grid.
		Hud.SpellSlotsGrid = Child(HudObj, "SpellSlots").AddComponent<UIGrid>();
		// Each name must equal a public field of HudUI: GetField returns null for any other name
		// and SetValue then throws. Spell slot buttons go under the grid and the rest under the
		// HUD; for example, ButtonSpellSlot03 lands in SpellSlotsGrid and fills
		// HudUI.ButtonSpellSlot03.
		foreach (string Name in new[] { "ButtonHudMenu", "ButtonHudItemsTab", "ButtonHudUpgrades", "ButtonHudCoins", "ButtonHudGems", "ButtonHudItems",
			"ButtonHudItemA", "ButtonHudItemB", "ButtonSpellSlot01", "ButtonSpellSlot02", "ButtonSpellSlot03", "ButtonSpellSlot04" })
		{
			typeof(HudUI).GetField(Name).SetValue(Hud, Button(Name.StartsWith("ButtonSpellSlot") ? Hud.SpellSlotsGrid.gameObject : HudObj, Name));
		}

		// Every menu is built and stored on the HUD before the close loop at the end reads these
		// fields, and the map exists before MainMenu copies Hud.MenuMap.
		Hud.MenuMap = Map(HudObj);
		Hud.MenuPause = Options(HudObj);
		// Gamepad: while no menu or dialog is over it, Start opens the pause menu.
		GameObject PadPause = Child(HudObj, "GamePadPause");
		PadPause.AddComponent<PauseButton>().MenuObj = Hud.MenuPause;
		PadPause.AddComponent<InputFocusStack>();
		Hud.MenuCredits = Credits(HudObj);
		TutorialPanelUi(UiRoot);
		Hud.MenuInv = Market(Hud);
		Hud.MenuSpells = SpellBook(HudObj);
		ItemSlots(Hud);
		Hud.MenuPopupcards = Child(HudObj, "MenuPopupcards", false);
		Hud.MenuControls = Child(HudObj, "MenuControls", false);
		GameOverUI Over = Ui<GameOverUI>(HudObj, "GameOver", false);
		Hud.GameOverObj = Over.gameObject;
		Over.DialogPanel = Child(Over.gameObject, "DialogPanel").AddComponent<UIPanel>();
		// The dialog panel fades in from alpha 0, and when the tween finishes it calls
		// FadeInFinished on the GameOver object.
		TweenAlpha Fade = Over.DialogPanel.gameObject.AddComponent<TweenAlpha>();
		Fade.from = 0f;
		Fade.eventReceiver = Over.gameObject;
		Fade.callWhenFinished = "FadeInFinished";
		Over.MapButton = Button(Over.gameObject, "MapButton");
		// Each label sits one level down, inside its row.
		Over.KilledLabel = Child(Child(Over.gameObject, "KilledRow"), "KilledLabel").AddComponent<UILabel>();
		Over.CoinLabel = Child(Child(Over.gameObject, "CoinRow"), "CoinLabel").AddComponent<UILabel>();
		ResurrectUI Resurrect = Ui<ResurrectUI>(HudObj, "Resurrect", false);
		Resurrect.IAPPanel = Child(Resurrect.gameObject, "IAPPanel", false);
		Hud.ResurrectObj = Resurrect.gameObject;
		Hud.InfoUI = Ui<NewInfoUI>(HudObj, "NewInfo");
		Hud.InfoUI.InfoIconPrefab = Load<GameObject>("NewInfoIcon");
		// The journal page is built inside the spell book menu, so SpellBook must run before this
		// line.
		Hud.InfoUI.JournalPageObj = Journal(Hud.MenuSpells);
		GoldUI Gold = Ui<GoldUI>(HudObj, "GoldUI");
		// Both names must be public fields of GoldUI; each panel gets a UIPanel and a Label child
		// before it is stored.
		foreach (string Name in new[] { "TextUpdateObject", "MasterPanelObject" })
		{
			GameObject Panel = Child(Gold.gameObject, Name);
			Panel.AddComponent<UIPanel>();
			Child(Panel, "Label").AddComponent<UILabel>();
			typeof(GoldUI).GetField(Name).SetValue(Gold, Panel);
		}
		// The spell manager hangs off the UI root, beside the HUD rather than under it.
		SpellManager Spells = Ui<SpellManager>(UiRoot, "SpellManager");
		Spells.SpellGlyph = Child(Spells.gameObject, "SpellGlyph", false).AddComponent<UISprite>();
		Spells.FloatingNameUI = Load<GameObject>("UI/FloatingName");
		// One prefab serves three fields. Game.ShowFloatText instantiates FloatTextUI and writes
		// into its first child UILabel, showing no text if there is none.
		Spells.FloatTextUI = Spells.FloatingWizardTextUI = Spells.FloatingNameUI;
		Banners(Spells);
		Spells.SpellGlyph.gameObject.AddComponent<TweenScale>();
		Spells.SpellGlyph.gameObject.AddComponent<TweenAlpha>();
		// The HUD and the spell manager share the one EnemiesUI object that holds every card.
		Hud.EnemiesUI = Spells.EnemiesUI = Child(HudObj, "EnemiesUI", false);
		// Two entries per enemy, name then description, in the order of the enemy type values
		// after None. Value n reads entries 2n - 2 and 2n - 1, so value 1 reads the first pair and
		// value 14 the last. A type added to the enum needs its pair here, or the index runs past
		// the array.
		string[] CardText = {
			"Zombie", "Shambles down the path to claw at the castle.",
			"Zombie Hulk", "Slow and huge: its blows shake the castle.",
			"Kamikaze Zombie", "Runs at the castle and bursts, hurting all around it.",
			"Lightning Necromancer", "Casts chain lightning at the castle.",
			"Fire Necromancer", "Hurls lava bombs at the castle.",
			"Ice Necromancer", "Casts an ice nova at the castle.",
			"Shield Necromancer", "Shields the dead around it; Night Shield breaks through.",
			"Tornado Necromancer", "Sends tornadoes at the castle.",
			"Dark Beast", "A great beast of the dark forest.",
			"Snow Beast", "A great beast of the snow: only fire hurts it.",
			"Dark Wizard", "The Wizard of Darkness, who sends the dead at you.",
			"Skeleton", "A hit only crumbles it, unless it is stunned.",
			"Ghoul", "A fast, hungry zombie.",
			"Rock Golem", "Brings a storm of rocks down on the castle." };
		// Every EnemyType, None included, gets one card. None becomes SpellCard, the spell info
		// card without text; the rest are named after the type plus Card.
		foreach (EnemyAI.EnemyType Type in System.Enum.GetValues(typeof(EnemyAI.EnemyType)))
		{
			InfoCardUI Card = Ui<InfoCardUI>(Hud.EnemiesUI, Type == EnemyAI.EnemyType.None ? "SpellCard" : Type + "Card", false);
			Card.EnemyType = Type;
			Card.IsSpellInfo = Type == EnemyAI.EnemyType.None;
			Card.ButtonClose = Button(Card.gameObject, "ButtonClose");
			if (!Card.IsSpellInfo)
			{
				// The card's text, blank until the enemy is seen.
				Card.DescObj = Child(Card.gameObject, "Desc");
				Card.LabelName = Child(Card.DescObj, "LabelName").AddComponent<UILabel>();
				Card.LabelName.text = CardText[(int)Type * 2 - 2];
				Card.LabelDesc = Child(Card.DescObj, "LabelDesc").AddComponent<UILabel>();
				Card.LabelDesc.text = CardText[(int)Type * 2 - 1];
			}
		}
		// This loop runs last, once all five menus exist; each menu gets a ButtonClose whose
		// PauseButton names that same menu.
		foreach (GameObject Menu in new[] { Hud.MenuMap, Hud.MenuPause, Hud.MenuCredits, Hud.MenuInv, Hud.MenuSpells })
		{
			// Gamepad: Action2 or Start closes the open menu.
			GameObject Close = Button(Menu, "ButtonClose");
			Close.AddComponent<PauseButton>().MenuObj = Menu;
			Close.AddComponent<InputFocusStack>();
		}
		return Hud;
	}

	// The map menu: one flag a level on each of the two maps, the rune counter and the map switches.
	static GameObject Map(GameObject HudObj)
	{
		// Both maps stand in the menu, and MapUI after them: their flags wake before MapUI hides one.
		GameObject MapObj = Child(HudObj, "MenuMap", false);
		GameObject SnowMapObj = Child(MapObj, "SnowForest");
		GameObject DarkMapObj = Child(MapObj, "DarkForest");
		// Gamepad: left and right walk the row of level flags.
		InControlFocusStack Focus = MapObj.AddComponent<InControlFocusStack>();
		Focus.Group = MapObj.AddComponent<InControlKeysGroup>();
		// Each map gets ten flags, Level01 to Level10 from the D2 format. Each flag knows its map
		// by the root's name, SnowForest or DarkForest, and its level number counted from 1.
		foreach (GameObject MapRoot in new[] { SnowMapObj, DarkMapObj })
		{
			for (int LevelID = 1; LevelID <= 10; LevelID++)
			{
				MapIconUI Icon = Ui<MapIconUI>(MapRoot, string.Format("Level{0:D2}", LevelID));
				Icon.gameObject.AddComponent<BoxCollider>();
				Icon.MapName = MapRoot.name;
				Icon.LevelID = LevelID;
				Icon.TeleportButton = Button(Icon.gameObject, "TeleportButton", false);
				Icon.RequiredMsgBox = Child(Icon.gameObject, "RequiredMsgBox", false);
				// Only the dark map's tenth level names a required item. That path must exist
				// under the GameSettings prefab, or Find returns null and GetComponent throws.
				if (MapRoot == DarkMapObj && LevelID == 10)
				{
					Icon.RequiredItem = Load<GameObject>("GameSettings").transform.Find("Items/Wand of Mortality").GetComponent<InventoryItem>();
				}
				InControlKeys Keys = Icon.gameObject.AddComponent<InControlKeys>();
				// Only the snow map's flags join the focus group, so the gamepad walks those ten.
				if (MapRoot == SnowMapObj)
				{
					Focus.Group.Items.Add(Keys);
				}
			}
		}
		MapUI Map = Ui<MapUI>(MapObj, "Maps");
		Map.SnowMapObj = SnowMapObj;
		Map.DarkMapObj = DarkMapObj;
		Map.ToSnowObj = Button(MapObj, "ToSnowForest");
		Map.ToDarkObj = Button(MapObj, "ToDarkForest");
		Map.ToDarkDisableObj = Button(MapObj, "ToDarkForestLocked");
		// The rune counter starts on the snow map and gets eight sprites, Rune0 to Rune7.
		Map.RuneObj = Ui<RuneUI>(MapObj, "Runes");
		Map.RuneObj.MapName = "SnowForest";
		Map.RuneObj.gameObject.AddComponent<BoxCollider>();
		for (int Idx = 0; Idx < 8; Idx++)
		{
			Child(Map.RuneObj.gameObject, "Rune" + Idx).AddComponent<UISprite>();
		}
		Ui<MapStatsUI>(MapObj, "MapStats");
		Button(MapObj, "ButtonTeleport").AddComponent<MapTeleportHelper>();
		return MapObj;
	}

	// Options: the volume sliders and a checkbox, as the main menu shows them.
	static GameObject Options(GameObject HudObj)
	{
		// The options menu is stored on the HUD as MenuPause; MenuOptions holds the settings and
		// GameOptions the in-level buttons.
		OptionsUI Options = Ui<OptionsUI>(HudObj, "MenuPause", false);
		Options.gameObject.AddComponent<PauseWhileEnabled>();
		Options.MenuObj = Child(Options.gameObject, "MenuOptions");
		Options.GameObj = Child(Options.gameObject, "GameOptions");
		// In a level: back to the map, or the level again (GameSave's own messages).
		UIEventListener.Get(Button(Options.GameObj, "ButtonQuit")).onClick = Obj => GameSave.Instance.SendMessage("OpenMapMenu");
		UIEventListener.Get(Button(Options.GameObj, "ButtonRestart")).onClick = Obj => GameSave.Instance.SendMessage("ReplayLevel");
		// The category names are the AudioController categories that Game.Awake sets from the
		// saved volumes; each slider gets a scroll bar and two step buttons.
		foreach (string Category in new[] { "Music", "SFX", "Dialog" })
		{
			AudioSliderUI Slider = Ui<AudioSliderUI>(Options.MenuObj, "Slider" + Category);
			Slider.AudioCategory = Category;
			Slider.ScrollBar = Child(Slider.gameObject, "ScrollBar").AddComponent<UIScrollBar>();
			Slider.ButtonDec = Button(Slider.gameObject, "ButtonDec");
			Slider.ButtonInc = Button(Slider.gameObject, "ButtonInc");
		}
		// The vibrate checkbox starts checked.
		GameObject Check = Button(Options.MenuObj, "CheckboxVibrate");
		Check.AddComponent<UICheckbox>().startsChecked = true;
		ToBlank.Add(Check.AddComponent<CheckboxSpriteColor>());
		return Options.gameObject;
	}

	// The journal page of the spell book: the cutscenes, each replayable once seen, and the wizard page's card, whose
	// description shows once the page is found.
	static GameObject Journal(GameObject SpellsObj)
	{
		GameObject JournalObj = Child(SpellsObj, "Journal");
		// The loop covers every MovieID from CutScene01 through CutScene07 inclusive, so those
		// values must be consecutive; each button is named after its ID, for example CutScene03.
		for (MovieID ID = MovieID.CutScene01; ID <= MovieID.CutScene07; ID++)
		{
			CutSceneUI CutScene = Button(JournalObj, ID.ToString()).AddComponent<CutSceneUI>();
			CutScene.CutSceneID = ID;
			CutScene.LockObj = Child(CutScene.gameObject, "Lock");
			CutScene.PreviewObj = Child(CutScene.gameObject, "Preview");
		}
		InfoCardUI Page = Ui<InfoCardUI>(JournalObj, "WizardPageCard");
		// The Wizard Page item comes from the GameSettings prefab, and its ItemDesc is copied into
		// the Desc label once, here.
		Page.InvItem = Load<GameObject>("GameSettings").transform.Find("Items/Wizard Page").GetComponent<InventoryItem>();
		Page.DescObj = Child(Page.gameObject, "Desc", false);
		Page.DescObj.AddComponent<UILabel>().text = Page.InvItem.ItemDesc;
		// Once the page is owned, its info button shows the description again.
		Page.ButtonInfo = Button(Page.gameObject, "ButtonInfo");
		return JournalObj;
	}

	static GameObject Credits(GameObject HudObj)
	{
		CreditsUI Credits = Ui<CreditsUI>(HudObj, "MenuCredits", false);
		// The names scroll up through the panel's clip range (the screen) and are let go once above it.
		UIPanel Panel = Credits.gameObject.AddComponent<UIPanel>();
		Panel.clipping = UIDrawCall.Clipping.SoftClip;
		// The clip area is centred on the panel, 1280 wide and 720 tall.
		Panel.clipRange = new Vector4(0, 0, 1280, 720);
		Credits.Background = Button(Credits.gameObject, "Background");
		return Credits.gameObject;
	}
}
