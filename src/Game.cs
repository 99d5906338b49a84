using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Central singleton of a play session: the player's health, mana and shield, spells and items,
/// target selection, pause, level progress and the events the HUD and tutorials listen to.
/// Scene objects register themselves on it; level state starts over whenever a new scene loads.
/// </summary>
public class Game : MonoBehaviour
{
	/// <summary>
	/// One hit: its amount, how the victim dies and who dealt it. The shown calls pass the castle,
	/// Game itself or a caller's own object as instigator.
	/// </summary>
	public class DamageInfo
	{
		public int Damage;
		public DeathType DeathType;
		public UnityEngine.Object Instigator;

		/// <summary>
		/// True only when an instigator is set and not destroyed, and its type is the given one or
		/// derives from it; typeof(Spell) matches any Spell subclass.
		/// </summary>
		public bool IsInstigatorType(Type InstigatorType)
		{
			return Instigator && InstigatorType.IsAssignableFrom(Instigator.GetType());
		}
	}

	public enum DeathType
	{
		Fall,
		Disolve,
		FireDisolve,
		IceDisolve,
	}

	/// <summary>
	/// Spell IDs that enemies react to; they match Spell.SpellID.
	/// </summary>
	public static class SpellType
	{
		public const int Holy = 3;
		public const int Fire = 5;
		public const int NightShield = 8;
	}

	public static DamageInfo MakeDamageInfo(int Damage, UnityEngine.Object Instigator, DeathType Death)
	{
		return new DamageInfo() { Damage = Damage, Instigator = Instigator, DeathType = Death };
	}

	/// <summary>
	/// Set by Awake or by the first Instance call; Awake destroys any later Game object.
	/// </summary>
	static Game s_Inst;

	public static bool HasInstance
	{
		// Checks without creating a Game or starting a level over, unlike Instance.
		get { return s_Inst != null; }
	}

	public static Game Instance
	{
		get
		{
			// The search or creation happens once; DontDestroyOnLoad keeps the object through
			// scene loads.
			if (s_Inst == null)
			{
				s_Inst = FindObjectOfType(typeof(Game)) as Game;
				if (!s_Inst)
				{
					GameObject obj = new GameObject("__Game__");
					s_Inst = obj.AddComponent<Game>();
				}
				DontDestroyOnLoad(s_Inst.gameObject);
			}
			// This runs on every access, so the first caller in a new scene triggers StartLevel
			// before it gets the instance, and any listeners it then adds belong to the new scene.
			s_Inst.CheckLevelLoaded();
			return s_Inst;
		}
	}

	#region Events
	/// <summary>
	/// StartLevel sets all of these to null, so subscribers must add themselves again in each
	/// scene.
	/// </summary>
	public event Action<int> OnCoinPickup;
	public event Action<GameObject> OnDied;
	public event Action OnFBLoginStatusChanged;
	public event Action<int> OnGemPickup;
	public event Action<InventoryItem> OnItemPickup;
	public event Action OnItemSeen;
	public event Action OnItemsLoaded;
	public event Action<bool> OnItemSlotUnlocked;
	public event Action<InventoryItem> OnItemUpgradePurchased;
	public event Action<InventoryItem> OnItemUsed;
	public event Action OnLevelUp;
	public event Action<Pickup> OnPickupDropped;
	public event Action<GameObject> OnSpawned;
	public event Action<Spell> OnSpellCast;
	public event Action<Spell> OnSpellGestureRecognized;
	public event Action<bool> OnSpellSlotUnlocked;
	public event Action<Spell, bool> OnSpellUnlocked;
	public event Action<string> OnTutorialCompleted;
	public event Action<string> OnWeaponUnlocked;
	#endregion

	#region Registered by scene objects
	/// <summary>
	/// Scene objects fill these in. StartLevel does not clear them, so after a scene change a
	/// destroyed object reads as false through Unity's null check until it is replaced.
	/// </summary>
	public HudUI Hud;
	public SpellManager SpellMan;
	public GameObject GameOverUI;
	public GameObject ResurrectObj;
	public GameObject PlayerObject;
	public GameObject ManaBallObject;
	public GameObject SummonEffectStart;
	public GameObject SummonEffectEnd;
	public GameObject SummonEffectBeam;
	public GameObject EnragePrefab;
	public GameObject CastleObject;
	public GameObject CastleHealthBarObj;
	public GameObject SelectionObject;
	public GameObject SelectionObjectArc;
	public Vector3 SelectionObjectDefaultSize = Vector3.one;
	public GameObject AreaOfEffectObject;
	public GameObject GabuscusObject;
	public GameObject WrathScreenPrefab;
	public GameObject DropManaPrefab;
	public GameObject DropSpellPrefab;
	public GameObject StarDropPrefab;
	public InventoryItem ArtifactItemDrop;
	public List<SpawnGroup> SpawnGroupRefs;
	public GameObject ShieldEffect;
	public GameObject ShieldBurstPrefab;
	public Cannon ActiveCannon;
	public List<Cannon> Cannons = new List<Cannon>();
	public List<BiscuitBombLoc> BombLocations = new List<BiscuitBombLoc>();
	public Gryphon Gryphon;
	public DarkWizard DarkWizard;
	public WormHole WormHole;
	public OffscreenAttack OffscreenAttack;
	public OffscreenEnemyManagerUI OffscreenEnemyManager;
	public GoldUI GoldUI;
	public ManaPickupUI ManaPickupUI;
	public XPUI XPUI;
	public KillstreakUI KillstreakUI;
	public KillstreakRewardUI KillstreakRewardUI;
	public Transform LevelUpLootTrans;
	public Transform CameraPanner;
	public PageUI ActiveMenuPageUI;
	public TutorialPanel TutorialPanel;
	public GameObject TutorialPanelObject;
	public GameObject CurrentTutorial;
	public GameObject CurrentTutorialGroup;
	public Spell ChannelSpell;
	public Spell FireWallSpell;
	#endregion

	#region Settings, cheats and tutorial switches
	/// <summary>
	/// Settings comes from GameSave in Awake. GodMode ignores hits, InstaKill kills on a touch,
	/// NoManaCost makes spells free and DoubleXP doubles XP, in the methods below.
	/// </summary>
	public GameSettings Settings;
	public bool GodMode;
	public bool InstaKill;
	public bool NoManaCost;
	public bool NoMarketCost;
	public bool DoubleXP;
	public bool DebugOnSelectAI;
	public bool FBLoggedIn;
	/// <summary>
	/// StartLevel resets CanCastSpells, CanSelectTargets, AllowEnemyInfo and AllowCancelRune to
	/// true, but not TutorialAllowAlwaysEnabledButtons.
	/// </summary>
	public bool CanCastSpells = true;
	public bool CanSelectTargets = true;
	public bool AllowEnemyInfo = true;
	public bool AllowCancelRune = true;
	public bool TutorialAllowAlwaysEnabledButtons = true;
	/// <summary>
	/// Update rewrites this every frame from the device's tilt.
	/// </summary>
	public Vector3 TiltNormal = Vector3.zero;
	#endregion

	#region Level state
	/// <summary>
	/// StartLevel resets these per scene, except MapName and LevelIndex, which keep their last
	/// values when the scene is not a level.
	/// </summary>
	public bool InGame;
	public string MapName;
	public int LevelIndex;
	public float LevelDuration;
	public bool Paused;
	public float Health;
	public float ManaCur;
	public int Shield;
	public int ShieldMax;
	public float GlobalCooldown;
	public float GlobalCooldownDuration = 1f;
	public float WandStunDuration = 3f;
	public float WandDoubleTapTime = 0.5f;
	public float NoCooldownDuration;
	public float DoubleDamageDuration;
	public float FireDamageMod = 1f;
	public int EnemiesTotal;
	public int EnemiesSpawned;
	public int EnemiesKilled;
	public int DestructKilled;
	public int NovaPrisonCount;
	public int CameraPanCount;
	public int NumSpellsCast;
	public int ManaPickups;
	public int PotionXxPickups;
	public int CoinDrops;
	public int CoinsCollected;
	public int XpEarned;
	public bool EarnedRuneStar;
	public bool KilledBeast;
	public bool BeastAttacked;
	public bool DarkWizardLevel;
	public bool DarkWizardKilled;
	public bool TeleportStarted;
	public bool EnragedByDefault;
	public bool ShippingFeePaid;
	public bool BombLocSelectionMode;
	public GameObject SelectedTarget;
	public EnemyAI SelectedEnemy;
	public Spell QueuedSpell;
	public Spell SpellRemovedByTornado;
	/// <summary>
	/// RefreshBuffs rebuilds this from scratch every frame and after equipment changes or item use.
	/// </summary>
	public List<BuffInfo> ActiveBuffList = new List<BuffInfo>();
	#endregion

	/// <summary>
	/// Game's own item copies, keyed by UID; counts are loaded onto these copies, so callers look
	/// items up here rather than on the GameSettings prefab.
	/// </summary>
	public Dictionary<string, InventoryItem> Items = new Dictionary<string, InventoryItem>();
	/// <summary>
	/// Only unlocked spells, keyed by SpellID as a string; after LoadSpells, SpellSlots always
	/// holds four entries, null for an empty slot.
	/// </summary>
	public Dictionary<string, Spell> Spells = new Dictionary<string, Spell>();
	public List<Spell> SpellSlots = new List<Spell>();

	/// <summary>
	/// AllSpells holds every spell copy, locked or not; PauseOwners holds whoever holds a pause;
	/// TimedHealthBars keeps one bar per enemy.
	/// </summary>
	List<Spell> AllSpells = new List<Spell>();
	List<GameObject> PauseOwners = new List<GameObject>();
	Dictionary<EnemyAI, HealthBar> TimedHealthBars = new Dictionary<EnemyAI, HealthBar>();
	string LoadedLevel;
	/// <summary>
	/// The time scale to restore when the last pause is released.
	/// </summary>
	float TimeScaleBeforePause = 1f;
	float DamageMult = 1f;
	float DamageMultDuration;
	/// <summary>
	/// Killed-share thresholds from 0 to 1, drawn between the settings' RuneDropKillPctMin and
	/// RuneDropKillPctMax; ArtifactDropPct is float.MaxValue when the drop is off.
	/// </summary>
	float StarDropPct;
	float ArtifactDropPct;
	bool StarDropped;
	bool ArtifactDropped;
	bool LevelEnded;
	bool WeaponEquipped;
	/// <summary>
	/// Both index cost tables and start again at 0 each level.
	/// </summary>
	int ResurrectCount;
	int ShippingFeesPaid;
	/// <summary>
	/// Real time of the last touch selection, for the double tap.
	/// </summary>
	float LastTouchTime;
	InventoryItem PendingBombItem;
	KillstreakManager KillstreakManagerRef;
	PlayerWeaponManager WeaponManagerRef;

	/// <summary>
	/// The level's HP plus the summed Health buffs, for example 300 with a +50 item gives 350;
	/// ManaMax is built the same way.
	/// </summary>
	public float HealthMax { get { return Settings.GetLevelHP(GameSave.Instance.GetLevel()) + GetStatValue(BuffStat.Health); } }
	public float HealthPct { get { return HealthMax > 0f ? Mathf.Clamp01(Health / HealthMax) : 0f; } }
	public float ManaMax { get { return Settings.GetLevelMP(GameSave.Instance.GetLevel()) + GetStatValue(BuffStat.Mana); } }
	public float ManaPct { get { return ManaMax > 0f ? Mathf.Clamp01(ManaCur / ManaMax) : 0f; } }
	/// <summary>
	/// Truncates, so 12.9 mana reads as 12.
	/// </summary>
	public int Mana { get { return (int)ManaCur; } }
	public float ShieldPct { get { return ShieldMax > 0 ? (float)Shield / ShieldMax : 0f; } }
	/// <summary>
	/// The sum of SpellCooldownAllPct buffs added to 1, never below 0: -0.25 gives 0.75, -1.5 gives
	/// 0.
	/// </summary>
	public float CooldownDurationMult { get { return Mathf.Max(0f, 1f + GetStatValue(BuffStat.SpellCooldownAllPct)); } }
	public int NumSpells { get { return Spells.Count; } }
	/// <summary>
	/// Teleporting needs a level in progress and at least one star earned.
	/// </summary>
	public bool CanTeleport { get { return InGame && StarsEarned > 0; } }

	/// <summary>
	/// One star for the collected star drop, one at half the enemies killed and one when all are;
	/// on the Dark Wizard's level the wizard's remaining health decides.
	/// </summary>
	public int StarsEarned
	{
		get
		{
			// With no DarkWizard registered on his level, all three stars are given.
			if (DarkWizardLevel)
				return DarkWizard ? DarkWizard.GetStarsEarned() : 3;
			// With 10 enemies, 6 killed and the star drop collected: 1 + 1 + 0 = 2. An
			// EnemiesTotal of 0 gives a killed share of 0, leaving only the star drop.
			float KilledPct = GetEnemyKilledPct();
			return (EarnedRuneStar ? 1 : 0) + (KilledPct >= 0.5f ? 1 : 0) + (KilledPct >= 1f ? 1 : 0);
		}
	}

	public float NextLevelPct
	{
		get
		{
			// XP counts from zero after each level up, because CheckLevelUp subtracts the cost;
			// 150 XP toward a 300 XP level reads 0.5, and a cost of zero or less reads full.
			float NextXp = Settings.GetLevelXP(GameSave.Instance.GetLevel() + 1);
			return NextXp > 0f ? Mathf.Clamp01(GameSave.Instance.GetXp() / NextXp) : 1f;
		}
	}

	public bool TutorialPaused
	{
		// True only while paused and at least one owner is the current tutorial, the tutorial
		// panel or an object with a Tutorial component.
		get { return Paused && PauseOwners.Exists(Owner => Owner && (Owner == CurrentTutorial || Owner == TutorialPanelObject || Owner.GetComponent<Tutorial>())); }
	}

	public KillstreakManager KillstreakManager
	{
		get
		{
			// Unity's null check also catches a destroyed manager, so the next access searches the
			// scene again; WeaponManager works the same way.
			if (!KillstreakManagerRef)
				KillstreakManagerRef = FindObjectOfType(typeof(KillstreakManager)) as KillstreakManager;
			return KillstreakManagerRef;
		}
	}

	public PlayerWeaponManager WeaponManager
	{
		get
		{
			if (!WeaponManagerRef)
				WeaponManagerRef = FindObjectOfType(typeof(PlayerWeaponManager)) as PlayerWeaponManager;
			return WeaponManagerRef;
		}
	}

	void Awake()
	{
		// A second Game destroys its own object and skips the rest of Awake.
		if (s_Inst == null)
		{
			s_Inst = this;
		}
		else if (s_Inst != this)
		{
			Destroy(gameObject);
			return;
		}
		// Settings must be set before LoadItems, which copies the items out of it.
		Settings = GameSave.Instance.Settings;
		LoadItems();
		AudioController.SetCategoryVolume("Music", GameSave.Instance.MusicVolume);
		AudioController.SetCategoryVolume("SFX", GameSave.Instance.SoundVolume);
		AudioController.SetCategoryVolume("Dialog", GameSave.Instance.VoiceVolume);
	}

	#region Levels
	void CheckLevelLoaded()
	{
		// Only a change of scene name runs StartLevel.
		if (LoadedLevel != Application.loadedLevelName)
		{
			LoadedLevel = Application.loadedLevelName;
			StartLevel(LoadedLevel);
		}
	}

	/// <summary>
	/// A new scene begins: listeners and registrations of the old scene are dropped and the level
	/// state starts over. Level scenes are named like GetLevelName builds them.
	/// </summary>
	void StartLevel(string LevelName)
	{
		OnCoinPickup = null; OnDied = null; OnFBLoginStatusChanged = null; OnGemPickup = null;
		OnItemPickup = null; OnItemSeen = null; OnItemsLoaded = null; OnItemSlotUnlocked = null;
		OnItemUpgradePurchased = null; OnItemUsed = null; OnLevelUp = null; OnPickupDropped = null;
		OnSpawned = null; OnSpellCast = null; OnSpellGestureRecognized = null; OnSpellSlotUnlocked = null;
		OnSpellUnlocked = null; OnTutorialCompleted = null; OnWeaponUnlocked = null;

		// A weapon manager under this persistent object would survive the scene change, so it is
		// destroyed; either way the reference is searched for again.
		if (WeaponManagerRef && WeaponManagerRef.transform.IsChildOf(transform))
			Destroy(WeaponManagerRef.gameObject);
		WeaponManagerRef = null;
		KillstreakManagerRef = null;
		// The new scene's cannons and bomb spots start from empty lists.
		Cannons.Clear();
		BombLocations.Clear();
		SpawnGroupRefs = null;
		TimedHealthBars.Clear();
		// Pauses held by the old scene are dropped and time runs at normal speed again.
		PauseOwners.Clear();
		Paused = false;
		Time.timeScale = 1f;

		InGame = false;
		// A scene counts as a level only if its name is one of the twenty that GetLevelName
		// builds: w_df_level03 gives DarkForest with index 2.
		foreach (string Map in new string[] { "SnowForest", "DarkForest" })
		{
			for (int i = 0; i < 10; i++)
			{
				if (GetLevelName(Map, i) == LevelName)
				{
					InGame = true;
					MapName = Map;
					LevelIndex = i;
				}
			}
		}

		LevelDuration = 0f;
		Shield = ShieldMax = 0;
		GlobalCooldown = NoCooldownDuration = DoubleDamageDuration = DamageMultDuration = 0f;
		DamageMult = 1f;
		EnemiesTotal = EnemiesSpawned = EnemiesKilled = DestructKilled = NovaPrisonCount = 0;
		CameraPanCount = NumSpellsCast = ManaPickups = PotionXxPickups = 0;
		CoinDrops = CoinsCollected = XpEarned = ResurrectCount = ShippingFeesPaid = 0;
		EarnedRuneStar = KilledBeast = BeastAttacked = DarkWizardLevel = DarkWizardKilled = false;
		TeleportStarted = EnragedByDefault = ShippingFeePaid = BombLocSelectionMode = false;
		StarDropped = ArtifactDropped = LevelEnded = WeaponEquipped = false;
		CanCastSpells = CanSelectTargets = AllowEnemyInfo = AllowCancelRune = true;
		SelectedTarget = null;
		SelectedEnemy = null;
		QueuedSpell = null;
		ChannelSpell = null;
		FireWallSpell = null;
		PendingBombItem = null;
		// The star drop's killed share is drawn once per level; TutorialSetStarDropPct can replace
		// it.
		TutorialSetStarDropPct(UnityEngine.Random.Range(Settings.RuneDropKillPctMin, Settings.RuneDropKillPctMax));
		// A tutorial that will play sets up the artifact drops itself (declined, Tutorial.OnCancel restores the random one).
		Tutorial Tut = FindObjectOfType<Tutorial>();
		RandomizeArtifactDrop(!Tut || GameSave.Instance.GetSkipTutorial(LevelName));
		ResetCastleAllies();

		RefreshBuffs();
		// RefreshBuffs runs first because HealthMax and ManaMax include buff stats. Mana starts at
		// Settings.ManaCur, capped at the maximum.
		Health = HealthMax;
		ManaCur = Mathf.Min(Settings.ManaCur, ManaMax);
	}

	public string GetLevelName(string MapName, int LevelIndex)
	{
		// Any map but DarkForest gets the sm prefix, and index 0 becomes level01, so SnowForest
		// with index 9 gives w_sm_level10.
		return string.Format("w_{0}_level{1:D2}", MapName == "DarkForest" ? "df" : "sm", LevelIndex + 1);
	}

	/// <summary>
	/// The level after this one on the same map, or the main menu after the map's last level.
	/// </summary>
	public string GetNextLevelName()
	{
		// Outside a level this always returns MainMenu.
		if (InGame && LevelIndex + 1 < 10)
		{
			return GetLevelName(MapName, LevelIndex + 1);
		}
		return "MainMenu";
	}

	public void LoadLevel(string MapName, int LevelIndex)
	{
		// The fields are set early; StartLevel sets them again from the new scene's name.
		this.MapName = MapName;
		this.LevelIndex = LevelIndex;
		GameSave.Instance.LoadLevel(GetLevelName(MapName, LevelIndex));
	}

	public float GetEnemyKilledPct()
	{
		// 7 kills of 10 give 0.7; more kills than the total clamp to 1.
		return EnemiesTotal > 0 ? Mathf.Clamp01((float)EnemiesKilled / EnemiesTotal) : 0f;
	}

	public void OnLevelEnd()
	{
		// Setting LevelEnded keeps NotifyDied from starting the cleared-level countdown
		// afterwards.
		LevelEnded = true;
		ClearSelection();
		Analytics.LogEvent("LevelEnd", new AnalyticDimensions() {
			{ "Level", LoadedLevel }, { "Stars", StarsEarned }, { "Killed", EnemiesKilled }, { "Health", (int)Health } });
	}

	/// <summary>
	/// Keeps the best star count of the level and opens the next one; the first dark map level
	/// opens after the last snow map level.
	/// </summary>
	public void SaveLevelResult()
	{
		int Stars = StarsEarned;
		// A loss or a level with no stars records nothing, but the game is still saved. A star
		// count below zero means a level not yet open, and writing 0 opens it. The best result is
		// kept: 3 stars before and 2 now stays 3.
		if (Stars > 0 && Health > 0f)
		{
			GameSave Save = GameSave.Instance;
			Save.SetNumStars(MapName, LevelIndex, Mathf.Max(Stars, Save.GetNumStars(MapName, LevelIndex)));
			if (LevelIndex + 1 < 10 && Save.GetNumStars(MapName, LevelIndex + 1) < 0)
			{
				Save.SetNumStars(MapName, LevelIndex + 1, 0);
			}
			else if (LevelIndex + 1 >= 10 && MapName == "SnowForest" && Save.GetNumStars("DarkForest", 0) < 0)
			{
				Save.SetNumStars("DarkForest", 0, 0);
			}
		}
		GameSave.Instance.SaveGame();
	}

	public void ShowGameOver()
	{
		// The game over UI becomes a pause owner, so only its own release unpauses.
		if (GameOverUI)
		{
			SetPaused(true, GameOverUI);
			GameOverUI.SetActive(true);
		}
	}

	public void TeleportCastle()
	{
		ClearSelection();
		if (CastleObject)
		{
			CastleObject.SetActive(false);
		}
	}

	IEnumerator EndLevelWhenCleared()
	{
		// WaitForSeconds runs on scaled time, so the two seconds stop while paused; after them,
		// game over shows only if the castle stands and no teleport has started.
		yield return new WaitForSeconds(2f);
		if (Health > 0f && !TeleportStarted)
		{
			ShowGameOver();
		}
	}

	public void LogShareEvent()
	{
		Analytics.LogEvent("Share", new AnalyticDimensions() { { "Map", MapName }, { "Level", LevelIndex + 1 }, { "Stars", StarsEarned } });
	}
	#endregion

	#region Pause
	/// <summary>
	/// The game stays paused while any owner holds a pause; each owner releases only its own.
	/// </summary>
	public void SetPaused(bool Pause, GameObject Owner)
	{
		// Destroyed owners are dropped first, so one that vanished while holding a pause cannot
		// keep the game paused. Pausing twice with one owner adds it once. Example: A and B pause,
		// A releases and time stays stopped; B releases and the scale saved at A's pause returns.
		// A scale already at 0 at the first pause comes back as 1.
		PauseOwners.RemoveAll(Obj => Obj == null);
		bool WasPaused = PauseOwners.Count > 0;
		if (Pause && !PauseOwners.Contains(Owner))
		{
			PauseOwners.Add(Owner);
		}
		else if (!Pause)
		{
			PauseOwners.Remove(Owner);
		}
		Paused = PauseOwners.Count > 0;
		if (Paused && !WasPaused)
		{
			TimeScaleBeforePause = Time.timeScale > 0f ? Time.timeScale : 1f;
			Time.timeScale = 0f;
		}
		else if (!Paused && WasPaused)
		{
			Time.timeScale = TimeScaleBeforePause;
		}
	}
	#endregion

	void Update()
	{
		// A scene that never asks for Game (the mini game's loader) still starts over, unpaused.
		CheckLevelLoaded();
		// Rebuilt every frame, paused or not, so a buff that switches on or off counts at the next
		// stat read.
		RefreshBuffs();
		// The device's tilt pushes the tornado, laid on the ground plane and turned by the camera's yaw.
		float Yaw = Camera.main ? Camera.main.transform.rotation.eulerAngles.y : 0f;
		// With the camera yawed 90 degrees, a tilt along x gives (0, 0, -1); no tilt stays the
		// zero vector.
		TiltNormal = (Quaternion.Euler(0f, Yaw, 0f) * new Vector3(Input.acceleration.x, 0f, Input.acceleration.y)).normalized;
		// The selection marker follows its target even while paused or outside a level.
		if (SelectedTarget && SelectionObject)
		{
			SelectionObject.transform.position = SelectedTarget.transform.position;
		}
		if (!InGame || Paused)
		{
			return;
		}

		// These timers run on scaled time, only in an unpaused level, and each stops at zero.
		float DeltaTime = Time.deltaTime;
		LevelDuration += DeltaTime;
		GlobalCooldown = Mathf.Max(0f, GlobalCooldown - DeltaTime);
		NoCooldownDuration = Mathf.Max(0f, NoCooldownDuration - DeltaTime);
		DoubleDamageDuration = Mathf.Max(0f, DoubleDamageDuration - DeltaTime);
		DamageMultDuration = Mathf.Max(0f, DamageMultDuration - DeltaTime);
		if (Health > 0f)
		{
			// ManaPerSec of 2 with +50% regen gives 3 a second; there is no regen once the castle
			// has fallen.
			ManaCur = Mathf.Min(ManaMax, ManaCur + Settings.ManaPerSec * (1f + GetStatValue(BuffStat.RegenManaPct)) * DeltaTime);
		}

		// Once per level, as soon as a PlayerWeaponManager exists, the saved main-hand weapon is
		// equipped; StartLevel clears WeaponEquipped.
		if (!WeaponEquipped && WeaponManager)
		{
			WeaponEquipped = true;
			WeaponManager.EquipInventoryWeapon(GetEquipSlot(InventoryItem.EquipmentType.MainHand));
		}
		UpdateCastleAllies(DeltaTime);
	}

	#region Stats and buffs
	/// <summary>
	/// Buffs of the equipped items, of the owned castle items and of items whose use effect runs.
	/// </summary>
	void RefreshBuffs()
	{
		ActiveBuffList.Clear();
		foreach (InventoryItem Item in Items.Values)
		{
			// An item counts as equipped when its slot's saved UID is its own.
			bool Equipped = Item.EquipmentSlot != InventoryItem.EquipmentType.None && GetEquipSlot(Item.EquipmentSlot) == Item.UID;
			bool CastleOwned = Item.Type == InventoryItem.ItemType.Castle && Item.ItemCount > 0;
			if (Equipped || CastleOwned || Item.EffectActive)
			{
				ActiveBuffList.AddRange(Item.GetComponents<BuffInfo>());
			}
		}
	}

	public float GetStatValue(BuffStat Stat)
	{
		float Value = 0f;
		foreach (BuffInfo Buff in ActiveBuffList)
		{
			// Only unconditional buffs (ProcType None) whose condition holds count, and destroyed
			// ones are skipped. Values add, so two +10% buffs give 0.2.
			if (Buff && Buff.StatType == Stat && Buff.ProcType == BuffProc.None && Buff.ConditionSuccess)
			{
				Value += Buff.StatValue;
			}
		}
		// A damage multiplier of 2 adds 1 to DamagePct while its timer runs.
		if (Stat == BuffStat.DamagePct && DamageMultDuration > 0f)
		{
			Value += DamageMult - 1f;
		}
		return Value;
	}

	public float GetConditionStatValue(BuffConditionStat Stat)
	{
		switch (Stat)
		{
			case BuffConditionStat.HealthPct: return HealthPct;
			case BuffConditionStat.ManaPct: return ManaPct;
			default: return 0f;
		}
	}

	public void ApplyCooldownDebuf(float Duration)
	{
		// The duration also becomes the global cooldown's length, never below 0.01. A cooldown
		// already running is only lengthened, never cut short.
		GlobalCooldownDuration = Mathf.Max(Duration, 0.01f);
		GlobalCooldown = Mathf.Max(GlobalCooldown, Duration);
	}

	public void ApplyDamageMult(float Mult, float Duration)
	{
		// A new call replaces the earlier multiplier and time instead of stacking.
		DamageMult = Mult;
		DamageMultDuration = Duration;
	}
	#endregion

	#region Castle and allies
	/// <summary>
	/// RepairButton and RepairDlg remember which objects already carry this class's handlers, so
	/// each is wired once; a new scene's objects differ and are wired again.
	/// </summary>
	float CannonTimer;
	float GabuscusTimer;
	float RepairLeft;
	float RepairMult = 1f;
	GameObject RepairButton;
	RepairDialog RepairDlg;

	void ResetCastleAllies()
	{
		CannonTimer = GabuscusTimer = RepairLeft = 0f;
		RepairMult = 1f;
		ActiveCannon = null;
	}

	bool OwnsItem(InventoryItem Item)
	{
		// A Settings reference is matched to Game's copy by UID, because counts live only on the
		// copies; a null or unknown item counts as not owned.
		InventoryItem Own = Item ? GetInventoryItem(Item.UID) : null;
		return Own && Own.ItemCount > 0;
	}

	EnemyAI FindAllyTarget()
	{
		// Picks at random among enemies that are alive and can take damage, or null when there are
		// none.
		List<EnemyAI> Targets = EnemyAI.AllEnemies.FindAll(E => E && E.Health > 0 && E.CanTakeDamage);
		return Targets.Count > 0 ? Targets[UnityEngine.Random.Range(0, Targets.Count)] : null;
	}

	/// <summary>
	/// The castle items at work: a cannon shoots every CastleCannonDelay, Gabeuscus throws a rock every
	/// GabuscusThrowDelay (SpawnRock and ThrowRock are his throw animation's events), and a repair started from the castle's health bar heals RepairAmount over RepairDuration.
	/// </summary>
	void UpdateCastleAllies(float DeltaTime)
	{
		// The timer resets only when a shot goes off, so once the delay has passed a cannon fires
		// on the first frame a target exists. None fires while ActiveCannon is set.
		CannonTimer += DeltaTime;
		if (CannonTimer >= Settings.CastleCannonDelay && !ActiveCannon && Cannons.Count > 0 && OwnsItem(Settings.CastleCannonItem))
		{
			EnemyAI Target = FindAllyTarget();
			if (Target)
			{
				CannonTimer = 0f;
				Cannon Shooter = Cannons[UnityEngine.Random.Range(0, Cannons.Count)];
				Shooter.gameObject.SetActive(true);
				Shooter.ShootAt(Target);
			}
		}

		GabuscusTimer += DeltaTime;
		// Gabeuscus throws on the same terms as the cannon: delay passed, item owned and a target
		// found.
		Gabeuscus Gabe = GabuscusObject ? GabuscusObject.GetComponentInChildren<Gabeuscus>() : null;
		if (GabuscusTimer >= Settings.GabuscusThrowDelay && Gabe && OwnsItem(Settings.GabuscusThrowItem))
		{
			EnemyAI Target = FindAllyTarget();
			if (Target)
			{
				GabuscusTimer = 0f;
				Gabe.Target = Target.gameObject;
				Gabe.SendMessage("SpawnRock");
				Gabe.SendMessage("ThrowRock");
			}
		}

		// The handler is added with +=, beside any others on the bar, and only when the bar object
		// changes.
		if (CastleHealthBarObj && RepairButton != CastleHealthBarObj)
		{
			RepairButton = CastleHealthBarObj;
			UIEventListener.Get(RepairButton).onClick += OnCastleHealthBarClick;
		}
		if (Hud && Hud.RepairDlg && RepairDlg != Hud.RepairDlg)
		{
			RepairDlg = Hud.RepairDlg;
			RepairDlg.OnClosed += () => CloseRepairDialog(1f);
			RepairDlg.OnExpedited += () => CloseRepairDialog(Settings.RepairExpediteMult);
		}
		// The rate is RepairAmount / RepairDuration a second, times RepairMult: 100 over 20
		// seconds heals 5 a second, or 15 with an expedite multiplier of 3. Each step is capped at
		// what is left, and it is used up even when health is already full. The repair stops while
		// paused, because Update returns early.
		if (RepairLeft > 0f && Health > 0f)
		{
			float Amount = Mathf.Min(RepairLeft, Settings.RepairAmount / Settings.RepairDuration * RepairMult * DeltaTime);
			RepairLeft -= Amount;
			Health = Mathf.Min(HealthMax, Health + Amount);
		}
	}

	/// <summary>
	/// A tap on the castle's health bar starts a repair; during one it opens the dialog that pays to speed it up.
	/// </summary>
	void OnCastleHealthBarClick(GameObject Obj)
	{
		if (!InGame || Paused || Health <= 0f)
		{
			return;
		}
		// A first tap starts a repair at normal speed; a tap during one opens the dialog and
		// pauses with the dialog as owner.
		if (RepairLeft <= 0f)
		{
			RepairLeft = Settings.RepairAmount;
			RepairMult = 1f;
		}
		else if (RepairDlg && !RepairDlg.gameObject.activeSelf)
		{
			RepairDlg.gameObject.SetActive(true);
			SetPaused(true, RepairDlg.gameObject);
		}
	}

	void CloseRepairDialog(float Mult)
	{
		// Max keeps a bought expedite: closing without buying passes 1 and cannot slow a repair
		// that was sped up.
		RepairMult = Mathf.Max(RepairMult, Mult);
		RepairDlg.gameObject.SetActive(false);
		SetPaused(false, RepairDlg.gameObject);
	}

	/// <summary>
	/// The castle's defenses that stand (their models shown) scale the damage it takes.
	/// </summary>
	float GetCastleDefenseMult()
	{
		// GetComponentsInChildren skips inactive objects, so only shown defense models count: none
		// gives 1, both castle thorn models give 0.9 × 0.8 = 0.72.
		float Mult = 1f;
		if (CastleObject)
		{
			foreach (CastleDefense Defense in CastleObject.GetComponentsInChildren<CastleDefense>())
			{
				Mult *= Defense.DamageMultiplier;
			}
		}
		return Mult;
	}

	/// <summary>
	/// An enemy that hits the castle takes the thorns' damage, the upgraded thorns' when owned.
	/// </summary>
	void CastleThorns(DamageInfo Info)
	{
		EnemyAI Enemy = Info.Instigator as EnemyAI;
		// The upgraded thorns win when both are owned. A non-enemy instigator or a dead enemy
		// takes nothing, and the strike names the castle as its instigator.
		int Damage = OwnsItem(Settings.CastleThornItemL2) ? Settings.CastleThornDamageL2 : OwnsItem(Settings.CastleThornItemL1) ? Settings.CastleThornDamageL1 : 0;
		if (Enemy && Damage > 0 && Enemy.Health > 0)
		{
			Enemy.TakeDamage(MakeDamageInfo(Damage, CastleObject, DeathType.Fall));
		}
	}
	#endregion

	#region Health and mana
	public void PlayerTakeDamage(DamageInfo Info, bool IgnoreShield)
	{
		// A hit is ignored under GodMode, after the castle has fallen, or without a DamageInfo.
		if (GodMode || Health <= 0f || Info == null)
		{
			return;
		}

		// The castle defenses scale the hit first, then the thorns strike back, then spell
		// resistance and the shield apply; IgnoreShield skips those last two.
		float Damage = Info.Damage * GetCastleDefenseMult();
		CastleThorns(Info);
		if (!IgnoreShield)
		{
			if (Info.Instigator is Spell)
			{
				Damage *= Mathf.Max(0f, 1f - GetStatValue(BuffStat.ResistDamageSpellPct));
			}
			if (Shield > 0)
			{
				// The shield soaks the damage rounded up. Example: 25 damage at 0.72 is 18, a
				// shield of 10 absorbs 10 and health loses 8. With 18.4 against a shield of 30, 19
				// is absorbed and health loses nothing.
				int Absorbed = Mathf.Min(Shield, Mathf.CeilToInt(Damage));
				Shield -= Absorbed;
				Damage = Mathf.Max(0f, Damage - Absorbed);
				if (Shield <= 0)
				{
					BreakShield();
				}
			}
		}

		Health = Mathf.Max(0f, Health - Damage);
		// At zero health the resurrect offer opens and pauses if there is one; otherwise the game
		// over shows.
		if (Health <= 0f)
		{
			ClearSelection();
			if (ResurrectObj)
			{
				SetPaused(true, ResurrectObj);
				ResurrectObj.SetActive(true);
			}
			else
			{
				ShowGameOver();
			}
		}
	}

	void BreakShield()
	{
		if (ShieldEffect)
		{
			Destroy(ShieldEffect);
			ShieldEffect = null;
		}
		if (ShieldBurstPrefab && CastleObject)
		{
			Instantiate(ShieldBurstPrefab, CastleObject.transform.position, CastleObject.transform.rotation);
		}
	}

	public void PlayerHealDamage(int Amount)
	{
		if (Health > 0f)
		{
			Health = Mathf.Min(HealthMax, Health + Amount);
		}
	}

	public void DrainMana(int Amount)
	{
		ManaCur = Mathf.Max(0f, ManaCur - Amount);
	}

	public void TutorialSetMana(int Amount)
	{
		ManaCur = Mathf.Clamp(Amount, 0f, ManaMax);
	}

	public void GetResurrectCost(out CostTypeValue Cost)
	{
		CostTypeValue[] Costs = Settings.ResurrectCost;
		// The cost rises with resurrects in this level and stays at the table's last entry: with
		// costs 10, 20 and 40, the third and later cost 40. A ResurrectCostPct of -0.5 halves it,
		// rounded up; an empty table gives a default CostTypeValue.
		CostTypeValue Base = Costs.Length > 0 ? Costs[Mathf.Min(ResurrectCount, Costs.Length - 1)] : new CostTypeValue();
		Cost = new CostTypeValue() {
			CostType = Base.CostType,
			CostValue = Mathf.CeilToInt(Base.CostValue * Mathf.Max(0f, 1f + GetStatValue(BuffStat.ResurrectCostPct))) };
	}

	public void Resurrect()
	{
		// Each resurrect raises the level's cost index and is recorded and saved. Health returns
		// as ResurrectHealthPct of the maximum, and mana refills.
		ResurrectCount++;
		GameSave.Instance.AddResurrect();
		GameSave.Instance.SaveGame();
		Health = HealthMax * Settings.ResurrectHealthPct;
		ManaCur = ManaMax;
	}
	#endregion

	#region XP
	public int AddXp(int Amount)
	{
		// DoubleXP doubles the amount before GameSave adds it, and what GameSave reports as added
		// is counted and shown.
		int Added = GameSave.Instance.AddXp(DoubleXP ? Amount * 2 : Amount);
		XpEarned += Added;
		if (XPUI)
			XPUI.UpdateXP(string.Format("+{0} XP", Added));
		CheckLevelUp(false);
		return Added;
	}

	/// <summary>
	/// XP counts toward the next level and is used up by it. A level up refills health and mana
	/// and drops the level's reward loot, unless SkipRewards is set.
	/// </summary>
	public void CheckLevelUp(bool SkipRewards)
	{
		GameSave Save = GameSave.Instance;
		bool LeveledUp = false;
		// Several levels can come at once: at level 3 with 500 XP, costs of 200 for level 4 and
		// 300 for level 5 end at level 5 with 0 XP. The loop stops at the settings' max level.
		while (Save.GetLevel() < Settings.GetMaxLevel() && Save.GetXp() >= Settings.GetLevelXP(Save.GetLevel() + 1))
		{
			int Level = Save.GetLevel() + 1;
			Save.SetXP(Save.GetXp() - (int)Settings.GetLevelXP(Level));
			Save.SetLevel(Level);
			LeveledUp = true;

			LootTable Rewards = Settings.GetLevelLoot(Level);
			// Each level gained drops its own reward loot, when there is a drop point.
			if (!SkipRewards && Rewards && LevelUpLootTrans)
			{
				Rewards.DropLootAt(LevelUpLootTrans);
			}
		}
		// SkipRewards clamps health and mana to the new maxima instead of refilling them, even
		// when no level was gained.
		if (LeveledUp || SkipRewards)
		{
			Health = SkipRewards ? Mathf.Min(Health, HealthMax) : HealthMax;
			ManaCur = SkipRewards ? Mathf.Min(ManaCur, ManaMax) : ManaMax;
		}
		if (LeveledUp)
		{
			NotifyLevelUp();
		}
	}

	public void NotifyLevelUp()
	{
		if (OnLevelUp != null)
			OnLevelUp();
	}
	#endregion

	#region Targets and selection
	public void OnTargetSelected(GameObject Target, bool Touched = false)
	{
		if (!Target || !CanSelectTargets)
		{
			return;
		}

		// The second tap of a double tap on the selected enemy stuns it with the wand.
		bool DoubleTap = Touched && Target == SelectedTarget && Time.realtimeSinceStartup - LastTouchTime < WandDoubleTapTime;
		// LastTouchTime is updated after the check, so the check compares against the previous
		// tap, in real time that keeps running while paused. Example: two taps 0.3 apart on one
		// enemy, with WandDoubleTapTime 0.5, stun it for WandStunDuration.
		if (Touched)
			LastTouchTime = Time.realtimeSinceStartup;
		SelectedTarget = Target;
		EnemyAI Enemy = SelectedEnemy = Target.GetComponent<EnemyAI>();
		if (SelectionObject)
		{
			SelectionObject.transform.position = Target.transform.position;
			SelectionObject.transform.localScale = SelectionObjectDefaultSize;
			SelectionObject.SetActive(true);
		}

		if (Enemy)
		{
			if (DoubleTap)
			{
				Enemy.OnStunned(WandStunDuration);
			}
			if (InstaKill && Touched)
			{
				Target.SendMessage("TakeDamage", MakeDamageInfo(9999999, this, DeathType.Fall), SendMessageOptions.DontRequireReceiver);
			}
			if (DebugOnSelectAI)
			{
				Debug.Log(string.Format("Selected {0}: {1} health {2}", Enemy.name, Enemy.Type, Enemy.Health));
			}
			// An enemy type's info is shown and marked seen only the first time one is selected.
			if (AllowEnemyInfo && !GameSave.Instance.HasSeenEnemyInfo(Enemy.Type))
			{
				GameSave.Instance.SetSeenEnemyInfo(Enemy.Type);
				if (SpellMan)
					SpellMan.ShowEnemyInfo(Enemy.Type);
				if (Hud)
					Hud.NotifyNewEnemy(Enemy.Type);
			}
		}

		// A queued single-target spell goes off on the new target; area and fire wall spells keep
		// waiting for their ring.
		if (QueuedSpell && !QueuedSpell.IsSpellAOE && !QueuedSpell.IsFireWall)
		{
			TryCastSpell(Target);
		}
	}

	public void OnTargetDeselected(GameObject Target)
	{
		// Only deselecting the current target clears the selection.
		if (Target && Target == SelectedTarget)
		{
			SelectedTarget = null;
			SelectedEnemy = null;
			if (SelectionObject)
				SelectionObject.SetActive(false);
		}
	}

	public void ClearSelection()
	{
		SelectedTarget = null;
		SelectedEnemy = null;
		// Clearing the selection also drops the queued spell and hides the area ring.
		QueuedSpell = null;
		if (SelectionObject)
			SelectionObject.SetActive(false);
		if (AreaOfEffectObject)
			AreaOfEffectObject.SetActive(false);
	}

	public void MoveSelectionRingAOE(Vector3 Pos)
	{
		if (AreaOfEffectObject)
			AreaOfEffectObject.transform.position = Pos;
	}

	public void KillTarget(GameObject Target, UnityEngine.Object Instigator)
	{
		if (Target)
			Target.SendMessage("TakeDamage", MakeDamageInfo(9999999, Instigator, DeathType.Fall), SendMessageOptions.DontRequireReceiver);
	}

	public void ShowFloatText(string Text, Vector3 WorldPos, Color TextColor, float Scale)
	{
		if (!SpellMan || !SpellMan.FloatTextUI || !Hud)
		{
			return;
		}
		// The text goes under the spell manager at the HUD position of the world point and is
		// destroyed after 2 seconds.
		GameObject FloatText = Instantiate(SpellMan.FloatTextUI) as GameObject;
		FloatText.SetActive(true);
		FloatText.transform.parent = SpellMan.transform;
		FloatText.transform.localScale = Vector3.one * Scale;
		FloatText.transform.localPosition = Hud.WorldToHudLocalPos(WorldPos);
		UILabel Label = FloatText.GetComponentInChildren<UILabel>();
		if (Label)
		{
			Label.text = Text;
			Label.color = TextColor;
		}
		Destroy(FloatText, 2f);
	}

	public void ShowTimedHealthBar(EnemyAI Enemy, int Duration)
	{
		if (!Enemy || !SpellMan || !SpellMan.HealthBarUI)
		{
			return;
		}
		HealthBar Bar;
		// One bar per enemy, reused by later calls, and a destroyed bar is replaced. The bar's
		// position is set only here, from where the enemy stands at the time of the call.
		if (!TimedHealthBars.TryGetValue(Enemy, out Bar) || !Bar)
		{
			GameObject BarObj = Instantiate(SpellMan.HealthBarUI) as GameObject;
			BarObj.transform.parent = SpellMan.transform;
			BarObj.transform.localScale = Vector3.one;
			Bar = BarObj.GetComponent<HealthBar>();
			// Keeps one persistent Game object for the whole run. Instance finds or creates it and
			// marks it to survive scene loads, and every access compares the loaded scene's name,
			// so the first call in a new scene runs StartLevel, which drops every event listener
			// and resets the level counters. Scene objects then fill the public reference fields
			// and subscribe to the events, and the methods read those fields behind Unity null
			// checks. Items and spells are copied once from the GameSettings prefab and keyed by
			// UID and spell ID, while counts, slots, equipment and progress go to and from
			// GameSave, usually saved at once. Stat getters such as HealthMax, ManaMax and the
			// cost and cooldown multipliers sum the buff list that Update rebuilds each frame, and
			// SetPaused shares one pause among many owners.
			if (!Bar)
			{
				return;
			}
			Bar.Enemy = Enemy;
			TimedHealthBars[Enemy] = Bar;
		}
		if (Hud)
			Bar.transform.localPosition = Hud.WorldToHudLocalPos(Enemy.transform.position);
		Bar.gameObject.SetActive(true);
		Bar.LifeTime = Duration;
	}

	public void StopAllParticles(GameObject Obj)
	{
		if (Obj)
		{
			foreach (ParticleSystem PS in Obj.GetComponentsInChildren<ParticleSystem>())
			{
				PS.enableEmission = false;
				PS.Stop();
			}
		}
	}

	public void PlayEnemyHint(string SoundName)
	{
		// A hint that is still playing is not started again.
		if (!AudioController.IsPlaying(SoundName))
			AudioController.Play(SoundName);
	}

	public void DuckAudio(string ClipName)
	{
		StartCoroutine(DuckMusicWhilePlaying(ClipName));
	}

	IEnumerator DuckMusicWhilePlaying(string ClipName)
	{
		// Music drops to 30% of its current volume until the clip ends, then the captured volume
		// is put back.
		float MusicVolume = AudioController.GetCategoryVolume("Music");
		AudioController.SetCategoryVolume("Music", MusicVolume * 0.3f);
		while (AudioController.IsPlaying(ClipName))
		{
			yield return null;
		}
		AudioController.SetCategoryVolume("Music", MusicVolume);
	}
	#endregion

	#region Spawns, deaths and drops
	public void NotifySpawned(GameObject Obj)
	{
		// Only enemies count toward EnemiesSpawned; the event fires for every spawned object.
		if (Obj && Obj.GetComponent<EnemyAI>())
			EnemiesSpawned++;
		if (OnSpawned != null)
			OnSpawned(Obj);
	}

	public void NotifyDied(GameObject Obj)
	{
		EnemyAI Enemy = Obj ? Obj.GetComponent<EnemyAI>() : null;
		if (Enemy)
		{
			// An enemy's death counts the kill, gives its XP, sets the beast and wizard flags,
			// feeds the killstreak and may drop the level's loot.
			EnemiesKilled++;
			GameSave.Instance.AddNumKills(1);
			AddXp(Enemy.Xp);
			if (Enemy.Type == EnemyAI.EnemyType.BeastSnow || Enemy.Type == EnemyAI.EnemyType.BeastDark)
				KilledBeast = true;
			if (Enemy.Type == EnemyAI.EnemyType.DarkWizard)
				DarkWizardKilled = true;
			if (KillstreakManager)
				KillstreakManager.AddKill(Enemy);
			DropLevelLoot(Enemy.transform);
		}
		if (Obj && Obj.GetComponent<DarkWizard>())
			DarkWizardKilled = true;
		OnTargetDeselected(Obj);

		if (OnDied != null)
			OnDied(Obj);

		// With EnemiesTotal at 20, the twentieth death starts the countdown, and LevelEnded keeps
		// it from starting twice.
		if (InGame && !LevelEnded && EnemiesTotal > 0 && EnemiesKilled >= EnemiesTotal)
		{
			LevelEnded = true;
			StartCoroutine(EndLevelWhenCleared());
		}
	}

	/// <summary>
	/// The star drop and the artifact fall once the killed share passes their drop percentage.
	/// </summary>
	void DropLevelLoot(Transform Trans)
	{
		float KilledPct = GetEnemyKilledPct();
		// With StarDropPct 0.4 and 10 enemies the star falls at the fourth kill, and only once per
		// level.
		if (!StarDropped && StarDropPrefab && KilledPct >= StarDropPct)
		{
			StarDropped = true;
			GameObject Drop = GameObjectInstance.SpawnInstance(StarDropPrefab, Trans.position + Vector3.up * 0.5f, Quaternion.identity);
			if (Drop)
				PlaceSpawnedPickup(Drop, Trans.position);
		}
		// The artifact drops only while the player holds fewer than its count limit, treated as at
		// least 1.
		if (!ArtifactDropped && ArtifactItemDrop && KilledPct >= ArtifactDropPct
			&& GameSave.Instance.GetItemCount(ArtifactItemDrop) < Mathf.Max(1, ArtifactItemDrop.ItemCountLimit))
		{
			ArtifactDropped = true;
			LootTable.DropDatumAt(Trans, new LootDatum() { Prefab = ArtifactItemDrop.gameObject });
		}
	}

	public void TutorialSetStarDropPct(float Pct)
	{
		StarDropPct = Pct;
	}

	public void RandomizeArtifactDrop(bool Enable)
	{
		// When off, the threshold is float.MaxValue, which a killed share never reaches.
		ArtifactDropPct = Enable ? UnityEngine.Random.Range(Settings.RuneDropKillPctMin, Settings.RuneDropKillPctMax) : float.MaxValue;
	}

	public void PlaceSpawnedPickup(GameObject Obj, Vector3 Pos)
	{
		// The pickup is lifted 0.5, launched along LootTable.RandomCone(up, 15) scaled by 7, given
		// a Pickup if it has none, and reported so coin drops are counted.
		Obj.transform.position = Pos + new Vector3(0f, 0.5f, 0f);
		Rigidbody Body = Obj.GetComponent<Rigidbody>();
		if (Body)
		{
			Body.velocity = LootTable.RandomCone(Vector3.up, 15f) * 7f;
		}
		Pickup Drop = Obj.GetComponent<Pickup>();
		if (!Drop) Drop = Obj.AddComponent<Pickup>();
		NotifyDropPickup(Drop);
	}

	public void NotifyDropPickup(Pickup Drop)
	{
		// Coin drops add their value, not one per drop.
		if (Drop && IsPickupType(Drop, "Coin"))
			CoinDrops += Drop.PickupValue;
		if (OnPickupDropped != null)
			OnPickupDropped(Drop);
	}

	static bool IsPickupType(Pickup Drop, string Type)
	{
		// Matches by prefix and ignores case, so Coin matches coin or Coin10; a null or empty type
		// matches nothing.
		return !string.IsNullOrEmpty(Drop.PickupType) && Drop.PickupType.StartsWith(Type, StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Collects a drop: a spell, a rune, an item, or mana, coins, gems, health or a double damage
	/// potion by its PickupType. Returns false when nothing could be taken.
	/// </summary>
	public bool PickupItem(Pickup Drop)
	{
		if (!Drop || Health <= 0f)
		{
			return false;
		}

		int Value = Drop.PickupValue;
		bool PotionXX = IsPickupType(Drop, "PotionXX");
		// Only the first matching case applies: spell, then rune, then item, then the type names
		// in the order below.
		if (Drop.SpellPrefab)
		{
			UnlockSpell(Drop.SpellPrefab, false);
		}
		else if (Drop.RunePrefab)
		{
			// The map's seventh rune piece unlocks its rune spell.
			if (GameSave.Instance.UnlockRune(MapName, Drop.RunePrefab.RuneID - 1) && GameSave.Instance.GetNumRunes(MapName) == 7)
			{
				UnlockSpell(MapName == "DarkForest" ? Settings.DarkRuneSpell : Settings.SnowRuneSpell, false);
			}
		}
		else if (Drop.ItemPrefab)
		{
			InventoryItem Item = GetInventoryItem(Drop.ItemPrefab.UID);
			// A full item, with a limit above 0 that has been reached, is refused and the pickup
			// returns false; a limit of 0 means no limit. The count given is the value, at least
			// 1.
			if (!Item || (Item.ItemCountLimit > 0 && Item.ItemCount >= Item.ItemCountLimit))
			{
				return false;
			}
			AddItemCount(Item, Mathf.Max(1, Value));
			if (Item.AutoEquip && Item.EquipmentSlot != InventoryItem.EquipmentType.None)
			{
				SetEquipSlot(Item.EquipmentSlot, Item.UID);
			}
			if (OnItemPickup != null)
				OnItemPickup(Item);
		}
		else if (IsPickupType(Drop, "Mana"))
		{
			ManaCur = Mathf.Min(ManaMax, ManaCur + Value);
			ManaPickups++;
			GameSave.Instance.AddManaPickups(Value);
		}
		else if (IsPickupType(Drop, "Coin") || IsPickupType(Drop, "Gold"))
		{
			GameSave.Instance.AddCoins(Value);
			GameSave.Instance.AddCoinPickups(Value);
			CoinsCollected += Value;
			NotifyCoinPickup(Value);
		}
		else if (IsPickupType(Drop, "Gem"))
		{
			GameSave.Instance.AddGems(Value);
			GameSave.Instance.AddGemPickups(Value);
			NotifyGemPickup(Value);
		}
		else if (IsPickupType(Drop, "Health"))
		{
			PlayerHealDamage(Value);
		}
		else if (PotionXX)
		{
			DoubleDamageDuration = Mathf.Max(DoubleDamageDuration, Value);
		}
		// A double damage potion counts whether it is drunk at once or carries the item to the inventory.
		if (PotionXX)
		{
			PotionXxPickups++;
		}

		// The star drop is recognised by the prefab it was spawned from.
		if (StarDropPrefab && GameObjectInstance.CheckRefID(Drop.gameObject, StarDropPrefab))
		{
			EarnedRuneStar = true;
		}
		if (!string.IsNullOrEmpty(Drop.PickupSound))
		{
			AudioController.Play(Drop.PickupSound);
		}
		return true;
	}

	public void NotifyCoinPickup(int Amount)
	{
		if (OnCoinPickup != null)
			OnCoinPickup(Amount);
	}

	public void NotifyGemPickup(int Amount)
	{
		if (OnGemPickup != null)
			OnGemPickup(Amount);
	}
	#endregion

	#region Spells
	/// <summary>
	/// The spells are the Spell children of the GameSettings prefab; Spells holds the unlocked
	/// ones by their ID, SpellSlots what the saved slots hold.
	/// </summary>
	void LoadSpells()
	{
		// The copies are made once and kept under this persistent object; later loads only rebuild
		// the lookup and slots.
		if (AllSpells.Count == 0)
		{
			foreach (Spell Prefab in Settings.GetComponentsInChildren<Spell>(true))
			{
				GameObject Obj = Instantiate(Prefab.gameObject) as GameObject;
				Obj.name = Prefab.name;
				Obj.transform.parent = transform;
				AllSpells.Add(Obj.GetComponent<Spell>());
			}
		}

		Spells.Clear();
		SpellSlots.Clear();
		foreach (Spell Sp in AllSpells)
		{
			Sp.SlotID = -1;
			// SpellID counts from 1, while the save's spell index counts from 0.
			if (GameSave.Instance.IsSpellUnlocked(Sp.SpellID - 1))
			{
				Spells[Sp.SpellID.ToString()] = Sp;
				Sp.UnlockFinished = true;
			}
		}
		// A spell saved in two slots keeps only the first: saved IDs 5, 5, -1, 3 give 5, empty,
		// empty, 3. A locked or unknown ID leaves its slot empty.
		for (int Slot = 0; Slot < 4; Slot++)
		{
			Spell Sp = GetSpell(GameSave.Instance.GetSlotSpellID(Slot));
			if (Sp && Sp.SlotID != -1)
				Sp = null;
			if (Sp)
				Sp.SlotID = Slot;
			SpellSlots.Add(Sp);
		}
	}

	public Spell GetSpell(int SpellID)
	{
		Spell Sp;
		Spells.TryGetValue(SpellID.ToString(), out Sp);
		return Sp;
	}

	public void UnlockSpell(Spell InSpell, bool SkipAnim)
	{
		// The incoming spell is matched to Game's own copy by ID, and an unknown ID does nothing.
		// The event fires on every unlock, the HUD notice only for a new spell.
		Spell Sp = InSpell ? AllSpells.Find(S => S.SpellID == InSpell.SpellID) : null;
		if (!Sp)
		{
			return;
		}
		bool IsNew = !Spells.ContainsKey(Sp.SpellID.ToString());
		GameSave.Instance.UnlockSpell(Sp.SpellID - 1);
		Spells[Sp.SpellID.ToString()] = Sp;
		Sp.UnlockFinished = true;
		if (OnSpellUnlocked != null)
			OnSpellUnlocked(Sp, SkipAnim);
		if (IsNew && Hud)
			Hud.NotifyNewSpell(Sp);
	}

	public Spell GetSpellInSlot(int Slot)
	{
		return Slot >= 0 && Slot < SpellSlots.Count ? SpellSlots[Slot] : null;
	}

	public void SetSpellSlot(int Slot, Spell Sp)
	{
		// An out-of-range slot or a locked spell is refused, and null empties the slot. A spell
		// already slotted leaves its old slot first: moving the spell in slot 2 to slot 0 empties
		// slot 2 and unslots what slot 0 held.
		if (Slot < 0 || Slot >= SpellSlots.Count || (Sp && !Spells.ContainsValue(Sp)))
		{
			return;
		}
		if (Sp && Sp.SlotID != -1)
		{
			ClearSpellSlot(Sp.SlotID, false);
		}
		ClearSpellSlot(Slot, false);
		SpellSlots[Slot] = Sp;
		if (Sp)
			Sp.SlotID = Slot;
		GameSave.Instance.SetSlotSpellID(Slot, Sp ? Sp.SpellID : -1);
		GameSave.Instance.SaveGame();
	}

	public bool TryPlaceSpellInSlot(Spell Sp)
	{
		if (!Sp || !Spells.ContainsValue(Sp))
		{
			return false;
		}
		// Only unlocked slots are tried, and the first empty one wins.
		int Unlocked = Mathf.Min(SpellSlots.Count, GameSave.Instance.GetSpellSlotsUnlocked());
		for (int Slot = 0; Slot < Unlocked; Slot++)
		{
			if (!SpellSlots[Slot])
			{
				SetSpellSlot(Slot, Sp);
				return true;
			}
		}
		return false;
	}

	public void ClearSpellSlot(int Slot, bool ByTornado)
	{
		Spell Sp = GetSpellInSlot(Slot);
		if (!Sp)
		{
			return;
		}
		Sp.SlotID = -1;
		SpellSlots[Slot] = null;
		// A spell taken by a tornado is remembered, and a removed spell no longer stays queued.
		if (ByTornado)
			SpellRemovedByTornado = Sp;
		if (QueuedSpell == Sp)
			QueuedSpell = null;
		GameSave.Instance.SetSlotSpellID(Slot, -1);
		GameSave.Instance.SaveGame();
	}

	public int GetSpellSlotsInUse()
	{
		return SpellSlots.Count(Sp => Sp);
	}

	public int GetMostUsedSpellSlotID()
	{
		int Best = -1;
		for (int Slot = 0; Slot < SpellSlots.Count; Slot++)
		{
			// Ties keep the earlier slot, and -1 means every slot is empty.
			if (SpellSlots[Slot] && (Best == -1 || SpellSlots[Slot].CastCount > SpellSlots[Best].CastCount))
				Best = Slot;
		}
		return Best;
	}

	public void OnSpellGesture(Spell Sp)
	{
		if (OnSpellGestureRecognized != null)
			OnSpellGestureRecognized(Sp);
		QueueSpell(Sp);
	}

	public void OnGamePadSpell(Spell Sp)
	{
		QueueSpell(Sp);
	}

	/// <summary>
	/// Area spells wait for their ring to be placed; others cast at once on the selected target,
	/// or wait for one to be selected.
	/// </summary>
	void QueueSpell(Spell Sp)
	{
		if (!Sp)
		{
			return;
		}
		Sp.StatQueued++;
		QueuedSpell = Sp;
		if (SpellMan)
			SpellMan.ShowSpellGlyph(Sp);
		// An area spell's ring moves to the selected target if there is one, otherwise it appears
		// where it last stood.
		if (Sp.IsSpellAOE || Sp.IsFireWall)
		{
			if (AreaOfEffectObject)
			{
				if (SelectedTarget)
					AreaOfEffectObject.transform.position = SelectedTarget.transform.position;
				AreaOfEffectObject.SetActive(true);
			}
		}
		else if (SelectedTarget || Sp.CastNoTarget)
		{
			TryCastSpell(SelectedTarget);
		}
	}

	int GetSpellManaCost(Spell Sp)
	{
		// A base cost of 40 with -25% gives 30, rounded to the nearest whole number and never
		// negative.
		return NoManaCost ? 0 : Mathf.Max(0, Mathf.RoundToInt(Sp.ManaCost * (1f + GetStatValue(BuffStat.SpellCostAllPct))));
	}

	/// <summary>
	/// Casts the queued spell from the player on the target when casting is allowed, the spell is
	/// off cooldown and the mana suffices.
	/// </summary>
	public void TryCastSpell(GameObject Target)
	{
		Spell Sp = QueuedSpell;
		if (!Sp || !CanCastSpells || Health <= 0f || (!Target && !Sp.CastNoTarget))
		{
			return;
		}
		// Blocked attempts are counted in StatCD or StatOOM and leave the spell queued, so the
		// next selection tries again.
		if (GlobalCooldown > 0f || Sp.CooldownPct > 0f || Sp.Interrupted)
		{
			Sp.StatCD++;
			return;
		}
		int Cost = GetSpellManaCost(Sp);
		if (ManaCur < Cost)
		{
			Sp.StatOOM++;
			if (PlayerObject)
				ShowFloatText("Not enough mana", PlayerObject.transform.position, Color.blue, 1f);
			return;
		}

		// Mana is spent and the queue cleared before the spell runs; a fire wall is kept in
		// FireWallSpell, and an area spell's ring is hidden.
		ManaCur -= Cost;
		GameSave.Instance.AddManaUsed(Cost);
		QueuedSpell = null;
		NumSpellsCast++;
		if (Sp.IsFireWall)
			FireWallSpell = Sp;
		else if (Sp.IsSpellAOE && AreaOfEffectObject)
			AreaOfEffectObject.SetActive(false);

		Sp.SetCaster(PlayerObject);
		Sp.CastSpell(PlayerObject, Target);
		// With a target and a weapon manager, the equipped weapon gets an OnWeaponFire start event
		// carrying the spell.
		if (Target && WeaponManager)
			WeaponManager.EquippedWeapon.Weapon.SendMessage("OnWeaponFire", Weapon.MakeWeaponFireEvent(PlayerObject, Target, null, Sp, Weapon.EventType.WeaponStart, string.Empty), SendMessageOptions.DontRequireReceiver);
		if (OnSpellCast != null)
			OnSpellCast(Sp);
	}

	public IEnumerator EndChannelSpell()
	{
		// ChannelSpell is cleared at once, and the end animation waits one frame.
		Spell Sp = ChannelSpell;
		ChannelSpell = null;
		yield return null;
		AnimatorEx Anim = PlayerObject ? PlayerObject.GetComponent<AnimatorEx>() : null;
		if (Sp && Anim && !string.IsNullOrEmpty(Sp.AnimEndName))
		{
			Anim.CycleBool(Sp.AnimEndName);
		}
	}
	#endregion

	#region Items
	/// <summary>
	/// The items are the InventoryItem children of the GameSettings prefab, copied under this
	/// object once and keyed by UID; each load refreshes their counts and cooldowns from the save.
	/// </summary>
	public void LoadItems()
	{
		// The copies are made once, parented here and keyed by the prefab's UID.
		if (Items.Count == 0)
		{
			foreach (InventoryItem Prefab in Settings.GetComponentsInChildren<InventoryItem>(true))
			{
				GameObject Obj = Instantiate(Prefab.gameObject) as GameObject;
				Obj.name = Prefab.name;
				Obj.transform.parent = transform;
				Items[Prefab.UID] = Obj.GetComponent<InventoryItem>();
			}
		}
		foreach (InventoryItem Item in Items.Values)
		{
			Item.LoadSaveData();
		}
		// Count upgrades run in a second pass, after every item has read its save, because an
		// upgrade raises other items' limits.
		foreach (InventoryItem Item in Items.Values)
		{
			if (Item.ItemCount > 0)
				ApplyCountUpgrade(Item);
		}
		LoadSpells();
		RefreshBuffs();
		if (OnItemsLoaded != null)
			OnItemsLoaded();
	}

	public InventoryItem GetInventoryItem(string UID)
	{
		InventoryItem Item = null;
		if (!string.IsNullOrEmpty(UID))
			Items.TryGetValue(UID, out Item);
		return Item;
	}

	void AddItemCount(InventoryItem Item, int Count)
	{
		// The copy's count is read back from the save after adding, so the two agree.
		GameSave.Instance.AddItem(Item, Count, "Game.AddItemCount");
		Item.ItemCount = GameSave.Instance.GetItemCount(Item);
	}

	void ApplyCountUpgrade(InventoryItem Item)
	{
		InventoryItemCountUpgrade Upgrade = Item.GetComponent<InventoryItemCountUpgrade>();
		if (Upgrade)
		{
			foreach (InventoryItem Upgraded in Upgrade.ItemList)
			{
				InventoryItem Target = Upgraded ? GetInventoryItem(Upgraded.UID) : null;
				if (Target)
					Target.ItemCountLimit = Mathf.Max(Target.ItemCountLimit, Upgrade.ItemCountLimit);
			}
		}
	}

	/// <summary>
	/// Gives an item that unlocks something: a spell slot, a weapon, an upgrade or plainly the
	/// item itself.
	/// </summary>
	public void UnlockItem(InventoryItem InItem, bool ShowFX = false)
	{
		InventoryItem Item = InItem ? GetInventoryItem(InItem.UID) : null;
		// A limit of 0 means no limit; a full or unknown item is not given.
		if (!Item || (Item.ItemCountLimit > 0 && Item.ItemCount >= Item.ItemCountLimit))
		{
			return;
		}
		AddItemCount(Item, 1);
		GiveItem(Item, ShowFX);
		GameSave.Instance.SaveGame();
	}

	void GiveItem(InventoryItem Item, bool ShowFX)
	{
		if (Settings.SpellSlotItems.Exists(Slot => Slot && Slot.UID == Item.UID))
		{
			// Each spell slot item opens one more slot, up to 4.
			GameSave.Instance.SetSpellSlotsUnlocked(Mathf.Min(4, GameSave.Instance.GetSpellSlotsUnlocked() + 1));
			if (OnSpellSlotUnlocked != null)
				OnSpellSlotUnlocked(ShowFX);
		}
		if (Item.GetComponent<InventoryWeapon>() && OnWeaponUnlocked != null)
		{
			OnWeaponUnlocked(Item.UID);
		}
		if (Item.GetComponent<InventoryItemCountUpgrade>() || Item.GetComponent<InventoryUpgradable>())
		{
			ApplyCountUpgrade(Item);
			if (OnItemUpgradePurchased != null)
				OnItemUpgradePurchased(Item);
		}
		if (Item.AutoEquip && Item.EquipmentSlot != InventoryItem.EquipmentType.None)
		{
			SetEquipSlot(Item.EquipmentSlot, Item.UID);
		}
		if (OnItemPickup != null)
			OnItemPickup(Item);
	}

	/// <summary>
	/// Delivers bought items, UID to count, straight into the inventory.
	/// </summary>
	public void WarpItems(Dictionary<string, int> ItemCounts)
	{
		// There is no limit check here; unknown UIDs are skipped, and the save is written once
		// after all items.
		foreach (KeyValuePair<string, int> Pair in ItemCounts)
		{
			InventoryItem Item = GetInventoryItem(Pair.Key);
			if (Item)
			{
				AddItemCount(Item, Pair.Value);
				GiveItem(Item, true);
			}
		}
		GameSave.Instance.SaveGame();
	}

	public void UseItem(InventoryItem Item)
	{
		if (!Item || !Item.CanUseItem())
		{
			return;
		}
		// With a gryphon and bomb spots present, an item without BuffInfo is held back: the free
		// spots appear, and the item is consumed only once OnBombLocSelected gets a spot.
		if (Gryphon && BombLocations.Count > 0 && !Item.GetComponent<BuffInfo>())
		{
			PendingBombItem = Item;
			BombLocSelectionMode = true;
			foreach (BiscuitBombLoc Loc in BombLocations)
			{
				if (Loc && !Loc.Bomb)
					Loc.gameObject.SetActive(true);
			}
			return;
		}
		ConsumeItem(Item);
		// Restore buffs act at use: 25% health with a +20% potion bonus on a 400 maximum heals 400
		// × 0.25 × 1.2 = 120.
		foreach (BuffInfo Buff in Item.GetComponents<BuffInfo>())
		{
			if (Buff.StatType == BuffStat.RestoreHealthPct)
				PlayerHealDamage(Mathf.RoundToInt(HealthMax * Buff.StatValue * (1f + GetStatValue(BuffStat.PotionHealthPct))));
			else if (Buff.StatType == BuffStat.RestoreManaPct)
				ManaCur = Mathf.Min(ManaMax, ManaCur + ManaMax * Buff.StatValue);
		}
		// Rebuilding the buffs lets an item whose use effect now runs count at once.
		RefreshBuffs();
	}

	void ConsumeItem(InventoryItem Item)
	{
		AddItemCount(Item, -1);
		Item.OnItemUsed();
		GameSave.Instance.SaveGame();
		if (!string.IsNullOrEmpty(Item.UseSoundName))
			AudioController.Play(Item.UseSoundName);
		if (OnItemUsed != null)
			OnItemUsed(Item);
	}

	public BiscuitBombLoc FindOpenBombLocation()
	{
		return BombLocations.Find(Loc => Loc && !Loc.Bomb);
	}

	public void OnBombLocSelected(BiscuitBombLoc Loc)
	{
		// A spot counts only during selection mode, while it holds no bomb and a gryphon exists.
		if (!BombLocSelectionMode || !Loc || Loc.Bomb || !Gryphon)
		{
			return;
		}
		BombLocSelectionMode = false;
		foreach (BiscuitBombLoc Other in BombLocations)
		{
			if (Other && Other != Loc)
				Other.gameObject.SetActive(false);
		}
		if (PendingBombItem)
		{
			ConsumeItem(PendingBombItem);
			PendingBombItem = null;
		}
		// A cannon that is still firing hides itself when done, so the gryphon then leaves from the castle.
		if (Loc.LaunchCannon && Loc.LaunchCannon != ActiveCannon)
		{
			Loc.LaunchCannon.gameObject.SetActive(true);
			Loc.LaunchCannon.Launch(Gryphon, Loc);
			return;
		}
		// Otherwise the gryphon starts at the castle facing the spot across the ground. A spot
		// straight above or on the castle keeps the castle's rotation.
		Transform From = CastleObject ? CastleObject.transform : Loc.transform;
		Vector3 ToLoc = Loc.transform.position - From.position;
		ToLoc.y = 0f;
		Gryphon.Target = Loc.gameObject;
		Gryphon.gameObject.SetActive(true);
		Gryphon.Launch(From.position, ToLoc.sqrMagnitude > 0f ? Quaternion.LookRotation(ToLoc) : From.rotation);
	}

	public string GetEquipSlot(InventoryItem.EquipmentType Slot)
	{
		return GameSave.Instance.GetEquipSlot(Slot);
	}

	public void SetEquipSlot(InventoryItem.EquipmentType Slot, string ItemUID)
	{
		GameSave.Instance.SetEquipSlot(Slot, ItemUID);
		GameSave.Instance.SaveGame();
		// Main-hand changes go to the weapon manager. The buffs are rebuilt and health and mana
		// clamped, because a removed item can lower the maxima.
		if (Slot == InventoryItem.EquipmentType.MainHand && WeaponManager)
		{
			WeaponManager.EquipInventoryWeapon(ItemUID);
		}
		RefreshBuffs();
		Health = Mathf.Min(Health, HealthMax);
		ManaCur = Mathf.Min(ManaCur, ManaMax);
	}

	/// <summary>
	/// Gives the next upgrade of the equipped weapon and equips it.
	/// </summary>
	public void CheatWeaponUpgrade()
	{
		InventoryItem Weapon = GetInventoryItem(GetEquipSlot(InventoryItem.EquipmentType.MainHand));
		InventoryItem Next = Weapon ? Weapon.GetNextItemUpgrade() : null;
		// Nothing happens when there is no next upgrade or it is the same item.
		if (Next && Next != Weapon)
		{
			UnlockItem(Next, true);
			SetEquipSlot(InventoryItem.EquipmentType.MainHand, Next.UID);
		}
	}

	public void NotifyItemSeen()
	{
		GameSave.Instance.SaveGame();
		if (OnItemSeen != null)
			OnItemSeen();
	}

	public void GetShippingFee(out int Cost)
	{
		int[] Costs = Settings.ShippingCost;
		// The number of fees paid this level picks the entry and stays at the last one; an empty
		// table costs 0.
		Cost = Costs.Length > 0 ? Costs[Mathf.Min(ShippingFeesPaid, Costs.Length - 1)] : 0;
	}

	public void PaidShippingFee()
	{
		ShippingFeesPaid++;
		ShippingFeePaid = true;
	}
	#endregion

	#region Account and tutorial
	public void SetFBLoginStatus(bool LoggedIn)
	{
		FBLoggedIn = LoggedIn;
		if (OnFBLoginStatusChanged != null)
			OnFBLoginStatusChanged();
	}

	/// <summary>
	/// A redeemed code names the UID of the item it gives.
	/// </summary>
	public void TryUnlockCode(string Type)
	{
		InventoryItem Item = GetInventoryItem(Type);
		if (Item)
		{
			// Gives the item's sell quantity, at least 1; an unknown UID gives nothing.
			WarpItems(new Dictionary<string, int>() { { Item.UID, Mathf.Max(1, Item.ItemSellQuantity) } });
		}
	}

	public void TutorialCompletedProxy(string Message)
	{
		if (OnTutorialCompleted != null)
			OnTutorialCompleted(Message);
	}
	#endregion
}
