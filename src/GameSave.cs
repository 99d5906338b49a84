/*
 * Keeps the player's progress and settings in one persistent MonoBehaviour and moves them to and
 * from SaveSystemJson key/value storage. Init records whether a save already existed, fills every
 * field with defaults from the GameSettings resource, and then either loads the stored values over
 * those defaults or writes the defaults out. Arrays and dictionaries are flattened to
 * comma-separated strings, with "key:value" pairs for dictionaries, by paired Save and Load
 * helpers. The array lengths set in SetDefaults decide how many stored values are read back.
 * Gameplay code reads and changes state through accessor methods, and only some of them call
 * SaveGame. Scene changes go through a one-frame coroutine that reloads the save and then opens a
 * loading scene with the target level pending.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GameSave : MonoBehaviour
{
	#region Constant Keys
	/// <summary>
	/// The presence of this key is the test for an existing save, in both Init and the
	/// IsExistingUser flag.
	/// </summary>
	const string KeyVersion = "SaveVer";
	const string KeyMusic = "Music";
	const string KeySound = "Sound";
	const string KeyVoice = "Voice";
	const string KeySpells = "Spells";
	const string KeySpellSlots = "SpellSlots";
	const string KeySpellSlotsUnlocked = "SpellSlotsUnlocked";
	const string KeySnowForest = "SnowForest";
	const string KeySnowRunes = "SnowRunes";
	const string KeyDarkForest = "DarkForest";
	const string KeyDarkRunes = "DarkRunes";
	const string KeyEnemyInfo = "EnemyInfo";
	const string KeyDestructKills = "DestructKills";
	const string KeyNumKills = "NumKills";
	const string KeyManaUsed = "ManaUsed";
	const string KeyManaPickups = "ManaPickups";
	const string KeyCoinPickups = "CoinPickups";
	const string KeyGemPickups = "GemPickups";
	const string KeyResurrect = "Resurrect";
	const string KeyCoins = "Coins";
	const string KeyGems = "Gems";
	const string KeyGemsProphet = "ProphetGems";
	const string KeyXp = "Xp";
	const string KeyLevel = "Level";
	const string KeyItems = "Items";
	const string KeyItemsSeen = "ItemsSeen";
	const string KeyItemsUsedTime = "ItemUsedTime";
	const string KeyItemSlots= "ItemSlots";
	const string KeyItemSlotsUnlocked = "ItemSlotsUnlocked";
	const string KeyEquipment = "Equipment";
	const string TutorialComplete = "TutorialComplete";
	const string KeySkipTutorial = "SkipTutorial";
	const string KeySkipIntro = "SkipIntro";
	const string KeyMovieSeen = "MovieSeen";
	
	/// <summary>
	/// Fixed item UIDs kept as public constants so other code can refer to these items without a
	/// prefab.
	/// </summary>
	public const string DefaultEquippedRobeUID = "16143806-7f2d-480a-b0c8-1263f749b9d1";
	public const string DefaultEquippedWandUID = "d4a7b692-4290-445c-b531-c46735404bf2";
	public const string ChestUID = "5abdec4a-ca9d-4180-8fbd-2adf0dd8c1bc";
	public const string GemUID = "9d6e26a3-05db-4de6-b013-8016e55d6ed8";
	#endregion
	
	/// <summary>
	/// Single shared instance. Nearly every method reads and writes through Instance rather than
	/// this, so state lives on this object whichever component is called.
	/// </summary>
	static GameSave s_Inst;

    public bool DebugOutputToLog = false;
	/// <summary>
	/// One entry per spell, where a non-zero value means unlocked. GetNumSpells sums the entries,
	/// so each one is kept at 0 or 1.
	/// </summary>
	int[] Spells;
	int[] SpellSlots;
	int  SpellSlotsUnlocked;
	/// <summary>
	/// Stars per level for the map. A value of -1 means the level has not been reached, which
	/// GetNumLevels and GetContinueLevelIdx both rely on.
	/// </summary>
	int[] SnowForest;
	/// <summary>
	/// One entry per rune on the map, 0 for locked and 1 for unlocked, so the sum of the entries is
	/// the number of unlocked runes.
	/// </summary>
	int[] SnowRunes;
	int[] DarkForest;
	int[] DarkRunes;
	int DestructKills; 
	int NumKills;
	int ManaUsed;
	int ManaPickups;
	int CoinPickups;
	int GemPickups;
	int Resurrect;
	int Coins;
	int Gems;
	int GemsProphet;
	int Xp;
	/// <summary>
	/// Multiplier applied in AddXp. It is never written to storage and is reset to 1 by
	/// SetDefaults.
	/// </summary>
	private int XpModifier;
	int Level;
	int[] EnemyInfo;
	/// <summary>
	/// Bit field of watched movies, where bit n is set for movie ID n by SetMovieSeen.
	/// </summary>
	int MovieSeen;
	
	Dictionary<string, int> Items;
	Dictionary<string, int> ItemsSeen;
	Dictionary<string, DateTime> ItemsUsedTime;
	Dictionary<InventoryItem.EquipmentType, string> EquipmentSlots;
	string[] ItemSlots;
	int ItemSlotsUnlocked;
	
	char[] SkipTutorialSep	= new char[] { ',' };
	/// <summary>
	/// Level names whose tutorial is skipped. They are stored as one comma-joined string, so a name
	/// containing a comma would split into two entries on load.
	/// </summary>
	List<string>  SkipTutorial;
	
	int DefaultSpellSlotsUnlocked = 1;
	
	//Default values
	int ValueVersion = 1;

    /// <summary>
    /// Maps a level index to a rune index, with -1 for levels that have no rune. For example, snow
    /// level 7 gives rune 5 and snow level 0 gives -1.
    /// </summary>
    int[] SnowRuneIDs = new int[] { -1, 0,1,2,3,4,-1, 5,-1,6};
    int[] DarkRuneIDs = new int[] {  0,1,2,3,4,5,6,  -1,-1,-1};

    public GameSave()
    {
	}

    /// <summary>
    /// Lazily creates a hidden "__GameSave__" object that survives scene loads. s_Inst is assigned
    /// before Init runs because Init and SetDefaults read Instance themselves.
    /// </summary>
    public static GameSave Instance
    {
        get
        {
            if( s_Inst == null )
            {
                GameObject obj = FindObjectOfType(typeof(GameSave )) as GameObject;
                if( !obj )
                {
                    obj = new GameObject("__GameSave__"); 
                    s_Inst = obj.AddComponent<GameSave>();
                    DontDestroyOnLoad(obj);
                }
                s_Inst.Init();
            }
            return s_Inst;
        }
    }
    
	public float MusicVolume
	{ get; private set; }
	
	public float SoundVolume
	{ get; private set; }
	
	public float VoiceVolume
	{ get; private set; }
	
	public GameSettings Settings
	{ get; private set; }
	
	public string MainMenuPanel
	{ get; private set; }
	
	public bool SkipIntro
	{ get; private set; }
	
	public string PendingLevel
	{ get; private set; }
	
	public bool IsExistingUser
	{ get; private set; }
	
	/// <summary>
	/// The first instance to wake becomes the shared one and initialises itself. Any later instance
	/// leaves s_Inst unchanged.
	/// </summary>
	void Awake( )
	{	
		if (s_Inst == null) 
		{
			s_Inst = this;
			s_Inst.Init();
		}
	}
	
	bool CheckExisting = false;
	
	void Init()
	{
		// IsExistingUser is captured only on the first Init. Later calls, such as the one from
		// ResetGame, run after this code has written or deleted KeyVersion and would report a
		// different answer.
		if(!CheckExisting)
		{
			CheckExisting = true;
			IsExistingUser = SaveSystemJson.HasKey(KeyVersion);	
		}
		Instance.MainMenuPanel = string.Empty;
		Instance.MusicVolume = 1f;
		Instance.SoundVolume = 1f;
		Instance.VoiceVolume = 1f;
		
		SetDefaults();
		
		//Get local saved game
		if (SaveSystemJson.HasKey(KeyVersion))
            LoadGame();
        else
            SaveGame();
	}
	
	//Set saved game values to defaults
	void SetDefaults()
	{
		// Loads the GameSettings prefab from Resources on every reset. It supplies the starting
		// spell slots, the default robe, the default weapon and the default items.
		Settings = (Resources.Load("GameSettings") as GameObject).GetComponent<GameSettings>();
		DefaultSpellSlotsUnlocked = Settings.StartingSpellSlots;
		// Twelve spells, all locked except spell 0.
		InitIntArray(out Instance.Spells, 12, 0);
		Instance.Spells[0] = 1;
		
		// Four spell slots. Slot 0 holds ID 1 and the rest hold -1, the same value GetSlotSpellID
		// returns for an invalid slot.
		InitIntArray(out Instance.SpellSlots, 4, -1);
		Instance.SpellSlots[0] = 1;
		Instance.SpellSlotsUnlocked = DefaultSpellSlotsUnlocked;
		
		// Ten snow levels, all unreached except level 0, which is opened with 0 stars. Every dark
		// level starts at -1, so ContinueCampaign falls back to the snow map.
		InitIntArray(out Instance.SnowForest, 10, -1);
		InitIntArray(out Instance.SnowRunes, 7, 0);
		Instance.SnowForest[0] = 0;
		
		InitIntArray(out Instance.DarkForest, 10, -1);
		InitIntArray(out Instance.DarkRunes, 7, 0);
		
        // One seen-flag per EnemyType name, so adding an enum member grows this array.
        // LoadIntArray then fills the new entry with 0.
        InitIntArray(out Instance.EnemyInfo, Enum.GetNames(typeof(EnemyAI.EnemyType)).Length, 0);
		
		Instance.DestructKills = 0;
		Instance.NumKills = 0;
		Instance.ManaUsed = 0;
		Instance.ManaPickups = 0;
		Instance.CoinPickups = 0;
		Instance.GemPickups = 0;
		Instance.Resurrect = 0;
		Instance.Coins = 0;
		Instance.Gems = 0;
		Instance.GemsProphet = 0;
		
		Instance.Xp = 0;
		Instance.XpModifier = 1;
		Instance.Level = 1;
		
		Instance.Items = new Dictionary<string, int>();
		Instance.ItemsSeen = new Dictionary<string, int>();
		Instance.ItemsUsedTime = new Dictionary<string, DateTime>();
		InitStringArray(out Instance.ItemSlots, 2, string.Empty);
		Instance.ItemSlotsUnlocked = 1;
		Instance.EquipmentSlots = new Dictionary<InventoryItem.EquipmentType, string>();
		
		// The default robe and weapon are equipped and also put into the inventory with a count of
		// 1. A missing prefab simply leaves its slot unset.
		if(Settings.DefaultRobe)
		{
			Instance.EquipmentSlots[InventoryItem.EquipmentType.Chest] = Settings.DefaultRobe.UID;
			AddItem(Settings.DefaultRobe, 1, "GameSave.SetDefaults"  );
		}
		if(Settings.DefaultWeapon)
		{
			Instance.EquipmentSlots[InventoryItem.EquipmentType.MainHand] = Settings.DefaultWeapon.UID;
			AddItem(Settings.DefaultWeapon, 1 , "GameSave.SetDefaults" );
		}
		
		foreach(var item in Settings.DefaultItems)
			AddItem(item, 1, "GameSave.SetDefaults");
		
		Instance.SkipTutorial = new List<string>();
		Instance.SkipIntro = false;
		Instance.MovieSeen = 0;
	}
	
	//Load game data from local file
	public void LoadGame( )
	{
        // LoadGame only overwrites fields that SetDefaults has already built. Arrays keep their
        // current length, and dictionaries are merged into rather than cleared.
        Instance.ValueVersion = SaveSystemJson.GetInt(KeyVersion, Instance.ValueVersion);
        Instance.MusicVolume = SaveSystemJson.GetFloat(KeyMusic, 1f);
        Instance.SoundVolume = SaveSystemJson.GetFloat(KeySound, 1f);
        Instance.VoiceVolume = SaveSystemJson.GetFloat(KeyVoice, 1f);

        // Stored values beyond the in-memory array length are ignored, and missing or unparseable
        // values take the default given here.
        LoadIntArray(KeySpells, ref Instance.Spells, 0);
        LoadIntArray(KeySpellSlots, ref Instance.SpellSlots, -1);
        Instance.SpellSlotsUnlocked = SaveSystemJson.GetInt(KeySpellSlotsUnlocked, DefaultSpellSlotsUnlocked);

        LoadIntArray(KeySnowForest, ref Instance.SnowForest, -1);
        LoadIntArray(KeySnowRunes, ref Instance.SnowRunes, 0);

        LoadIntArray(KeyDarkForest, ref Instance.DarkForest, -1);
        LoadIntArray(KeyDarkRunes, ref Instance.DarkRunes, 0);

        LoadIntArray(KeyEnemyInfo, ref Instance.EnemyInfo, 0);

        Instance.DestructKills = SaveSystemJson.GetInt(KeyDestructKills, 0);
        Instance.NumKills = SaveSystemJson.GetInt(KeyNumKills, 0);
        Instance.ManaUsed = SaveSystemJson.GetInt(KeyManaUsed, 0);
        Instance.ManaPickups = SaveSystemJson.GetInt(KeyManaPickups, 0);
        Instance.CoinPickups = SaveSystemJson.GetInt(KeyCoinPickups, 0);
        Instance.GemPickups = SaveSystemJson.GetInt(KeyGemPickups, 0);
        Instance.Resurrect = SaveSystemJson.GetInt(KeyResurrect, 0);
        Instance.Coins = SaveSystemJson.GetInt(KeyCoins, 0);
        Instance.Gems = SaveSystemJson.GetInt(KeyGems, 0);
        Instance.GemsProphet = SaveSystemJson.GetInt(KeyGemsProphet, 0);

        Instance.Xp = SaveSystemJson.GetInt(KeyXp, 0);
        Instance.Level = SaveSystemJson.GetInt(KeyLevel, 1);

        // Because the dictionaries are not cleared first, default items added by SetDefaults stay
        // when the save lacks them. Counts found in the save replace the defaults.
        LoadItems(KeyItems, ref Instance.Items);
        LoadItems(KeyItemsSeen, ref Instance.ItemsSeen);
        LoadItemsUsedTime(KeyItemsUsedTime, ref Instance.ItemsUsedTime);
        LoadStringArray(KeyItemSlots, ref Instance.ItemSlots, string.Empty);
        Instance.ItemSlotsUnlocked = SaveSystemJson.GetInt(KeyItemSlotsUnlocked, 1);
        LoadEquipmentSlots(ref Instance.EquipmentSlots);

        // Split drops empty entries, so an empty string loads as an empty list rather than a list
        // holding one blank name.
        Instance.SkipTutorial = new List<string>(SaveSystemJson.GetString(KeySkipTutorial, string.Empty).Split(SkipTutorialSep, StringSplitOptions.RemoveEmptyEntries));

        Instance.SkipIntro = !(SaveSystemJson.GetInt(KeySkipIntro, 0) == 0);
        Instance.MovieSeen = SaveSystemJson.GetInt(KeyMovieSeen, 0);
	}
	
	//Save game data to local file
	public void SaveGame( )
	{
		// Every field is written in full each time, and the method finishes with
		// SaveSystemJson.Save after all keys are set.
		SaveSystemJson.SetInt (KeyVersion , Instance.ValueVersion);
        SaveSystemJson.SetFloat(KeyMusic, Instance.MusicVolume);
        SaveSystemJson.SetFloat(KeySound, Instance.SoundVolume);
        SaveSystemJson.SetFloat(KeyVoice, Instance.VoiceVolume);
		
		SaveIntArray(KeySpells, Instance.Spells);
		SaveIntArray(KeySpellSlots, Instance.SpellSlots);
		SaveSystemJson.SetInt(KeySpellSlotsUnlocked, Instance.SpellSlotsUnlocked);
		
		SaveIntArray( KeySnowForest, Instance.SnowForest );
		SaveIntArray( KeySnowRunes, Instance.SnowRunes );
		
		SaveIntArray( KeyDarkForest, Instance.DarkForest );
		SaveIntArray( KeyDarkRunes, Instance.DarkRunes );

        SaveIntArray(KeyEnemyInfo, Instance.EnemyInfo);
		
		SaveSystemJson.SetInt (KeyDestructKills, Instance.DestructKills );
		SaveSystemJson.SetInt (KeyNumKills, Instance.NumKills );
		SaveSystemJson.SetInt (KeyManaUsed, Instance.ManaUsed );
		SaveSystemJson.SetInt (KeyManaPickups, Instance.ManaPickups );
		SaveSystemJson.SetInt (KeyCoinPickups, Instance.CoinPickups );
		SaveSystemJson.SetInt (KeyGemPickups, Instance.GemPickups );
		SaveSystemJson.SetInt (KeyResurrect, Instance.Resurrect );
		SaveSystemJson.SetInt (KeyCoins, Instance.Coins );
		SaveSystemJson.SetInt (KeyGems, Instance.Gems );
		SaveSystemJson.SetInt (KeyGemsProphet, Instance.GemsProphet );
		
		SaveSystemJson.SetInt (KeyXp, Instance.Xp );
		SaveSystemJson.SetInt (KeyLevel, Instance.Level );
		
		SaveItems(KeyItems, Instance.Items);
		SaveItems(KeyItemsSeen, Instance.ItemsSeen);
		SaveItemsUsedTime(KeyItemsUsedTime, Instance.ItemsUsedTime);
		SaveStringArray(KeyItemSlots, Instance.ItemSlots);
		SaveSystemJson.SetInt(KeyItemSlotsUnlocked, Instance.ItemSlotsUnlocked);
		SaveEquipmentSlots(Instance.EquipmentSlots);
		
		// Saved in the same comma format that LoadGame splits on SkipTutorialSep.
		SaveSystemJson.SetString (KeySkipTutorial , string.Join ("," , Instance.SkipTutorial.ToArray()));
		SaveSystemJson.SetInt (KeySkipIntro , Instance.SkipIntro ? 1 : 0);
		SaveSystemJson.SetInt(KeyMovieSeen, Instance.MovieSeen);
		
		SaveSystemJson.Save();
	}

	//Save game data to parse
	public void SaveGameToParse( )
	{
        Debug.Log("SaveGameToParse");
		// Builds a ParseObject of class "GameSave" and starts SaveAsync without waiting for the
		// result. ItemsUsedTime, EquipmentSlots, MovieSeen and the version key are not included in
		// it.
		var newSave = new Parse.ParseObject ("GameSave");
		
        newSave [KeyMusic] = MusicVolume;
		newSave [KeySound] = SoundVolume;
		newSave [KeyVoice] = VoiceVolume;
		
		newSave [KeySpells] = Spells;
		newSave [KeySpellSlots] = SpellSlots;
		newSave [KeySpellSlotsUnlocked] = SpellSlotsUnlocked;
		
		newSave [KeySnowForest] = SnowForest;
		newSave [KeySnowRunes] = SnowRunes;
		
		newSave [KeyDarkForest] = DarkForest;
		newSave [KeyDarkRunes] = DarkRunes;

        newSave[KeyEnemyInfo] = EnemyInfo;
			
		newSave [KeyDestructKills] = DestructKills;
		newSave [KeyNumKills] = NumKills;
		newSave [KeyManaUsed] = ManaUsed;
		newSave [KeyManaPickups] = ManaPickups;
		newSave [KeyCoinPickups] = CoinPickups;
		newSave [KeyGemPickups] = GemPickups;
		newSave [KeyResurrect] = Resurrect;
		newSave [KeyCoins] = Coins;
		newSave [KeyGems] = Gems;
		newSave [KeyGemsProphet] = GemsProphet;
		
		newSave [KeyXp] = Xp;
		newSave [KeyLevel] = Level;
		
		newSave [KeyItems] = Items;
		newSave [KeyItemsSeen] = ItemsSeen;
		newSave [KeyItemSlots] = ItemSlots;
		newSave [KeyItemSlotsUnlocked] = ItemSlotsUnlocked;
		
		newSave [KeySkipTutorial] = SkipTutorial;
		newSave [KeySkipIntro] = SkipIntro;

		newSave.SaveAsync( );
	}

	public void ResetGame()
	{
		// The totals are logged before anything is deleted, because the wipe and Init below
		// replace them with defaults.
		Analytics.LogEvent("ResetGame",  new AnalyticDimensions(){ 
			{ KeyCoins, Instance.Coins },
			{ KeyGems, Instance.Gems }, 
			{ "GemsProphet", Instance.GemsProphet }, 
			{ "NumSpells", GetNumSpells() },
			{ "NumLevels", GetNumLevels() }, 
			{ "NumRunes", GetNumRunes() },
			{ "NumStars", GetNumStars()} });
        MiniGameSave.Instance.ResetGame();
        // After DeleteAll there is no KeyVersion, so Init builds fresh defaults and SaveGame
        // writes them back out.
        SaveSystemJson.DeleteAll();
		Init();
        
		// A running Game reloads its items from the reset save and receives zero-amount coin and
		// gem notifications.
		if(Game.HasInstance)
		{
			Game.Instance.LoadItems();
			
			Game.Instance.NotifyCoinPickup(0);
			Game.Instance.NotifyGemPickup(0);
		}
	}
	
	/// <summary>
	/// The tutorial name is used directly as a storage key with the value 1, and it is written to
	/// storage at once.
	/// </summary>
	public void SaveTutorialComplete( string TutorialName )
	{
		SaveSystemJson.SetInt (TutorialName, 1);
		SaveSystemJson.Save();
	}
	
	/// <summary>
	/// A stored 0 reads as false and any non-zero value reads as true. A missing key is also false.
	/// </summary>
	public bool GetTutorialComplete( string TutorialName )
	{
		if( SaveSystemJson.HasKey( TutorialName ) )
			return Convert.ToBoolean(SaveSystemJson.GetInt (TutorialName, 0));
		else
			return false;
	}

	void InitIntArray( out int[] IntArray,  int Count, int DefaultValue)
	{
		IntArray = new int[Count];
		
		for (int i = 0; i < Count; i++)
			IntArray[i] = DefaultValue;
	}
	
	/// <summary>
	/// Reads a comma-separated list into an array that already exists, position by position. Empty
	/// entries are dropped before indexing, so "1,,2" into four slots with default -1 gives
	/// [1,2,-1,-1].
	/// </summary>
	void LoadIntArray(string Key, ref int[] IntArray, int DefaultValue)
	{
		var AllValues = SaveSystemJson.GetString( Key , string.Empty).Split(new char[] { ','  }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < IntArray.Length; i++)
		{
			if (i >= AllValues.Length || !int.TryParse(AllValues[i], out IntArray[i]))
				IntArray[i] = DefaultValue;
		}
	}
	
	void SaveIntArray(string Key, int[] IntArray)
	{
		SaveSystemJson.SetString(Key ,  string.Join( "," , Array.ConvertAll(IntArray, x => x.ToString())));
	}
	
	void InitStringArray( out string[] StrArray,  int Count, string DefaultValue)
	{
		StrArray = new string[Count];
		
		for (int i = 0; i < Count; i++)
			StrArray[i] = DefaultValue;
	}
	
	/// <summary>
	/// Empty entries are kept here, which preserves positions for empty item slots. For example,
	/// two empty slots save as "," and load back as two empty strings.
	/// </summary>
	void LoadStringArray(string Key, ref string[] StrArray, string DefaultValue)
	{
		var AllValues = SaveSystemJson.GetString( Key , string.Empty).Split(new char[] { ','  });
		for (int i = 0; i < StrArray.Length; i++)
		{
			if( i < AllValues.Length )
				StrArray[i] = AllValues[i];
			else
				StrArray[i] = DefaultValue;
		}
	}
	
	/// <summary>
	/// Appends to the list passed in without clearing it. An empty stored string adds one empty
	/// entry.
	/// </summary>
	void LoadStringList(string Key, ref List<string> StrList)
	{
		var AllValues = SaveSystemJson.GetString( Key , string.Empty).Split(new char[] { ','  });
		for (int i = 0; i < AllValues.Length; i++)
		{
			StrList.Add(AllValues[i]);
		}
	}
	
	void SaveStringArray(string Key, string[] StrArray)
	{
		SaveSystemJson.SetString(Key ,  string.Join( "," , StrArray));
	}
	
	void SaveStringList(string Key, ref List<string> StrList)
	{
		string[] data = new string[StrList.Count];
		StrList.CopyTo(data);
		SaveSystemJson.SetString(Key ,  string.Join( "," , data));
	}
	
	/// <summary>
	/// Parses "uid:count" pairs. An entry without exactly two non-empty fields, or with a
	/// non-integer count, is skipped. A UID seen twice keeps the last count, so "a:2,a:5" loads a
	/// as 5.
	/// </summary>
	void LoadItems(string Key, ref Dictionary<string, int> ItemDict)
	{
		char[] pairFields = new char [] { ':' };
		var AllValues = SaveSystemJson.GetString( Key , string.Empty).Split(new char[] { ','  }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < AllValues.Length; i++)
		{
			var Fields = AllValues[i].Split(pairFields, StringSplitOptions.RemoveEmptyEntries);
			int Count = 0;
			if( Fields.Length == 2 && int.TryParse( Fields[1] ,  out Count))
			{
				string key = Fields[0];
				if( ItemDict.ContainsKey(key) )
					ItemDict[key] = Count;
				else	
					ItemDict.Add( key, Count );
			}
		}
	}
	
	/// <summary>
	/// Same pair format as LoadItems, but the number is a tick count, which is rebuilt as a UTC
	/// DateTime to match SaveItemsUsedTime writing Ticks of UTC values.
	/// </summary>
	void LoadItemsUsedTime(string Key, ref Dictionary<string, DateTime> ItemDict)
	{
		char[] pairFields = new char [] { ':' };
		var AllValues = SaveSystemJson.GetString( Key , string.Empty).Split(new char[] { ','  }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < AllValues.Length; i++)
		{
			var Fields = AllValues[i].Split(pairFields, StringSplitOptions.RemoveEmptyEntries);
			long UsedTimeTicks;
			if( Fields.Length == 2 && long.TryParse( Fields[1] ,  out UsedTimeTicks))
			{
				string key = Fields[0];
				if( ItemDict.ContainsKey(key) )
					ItemDict[key] = new DateTime(UsedTimeTicks, DateTimeKind.Utc);
				else	
					ItemDict.Add( key, new DateTime(UsedTimeTicks, DateTimeKind.Utc) );
			}
		}
	}
	
	/// <summary>
	/// The pair order is reversed from the item lists: "Slot:UID", for example "Chest:uid". A slot
	/// name that is not an exact EquipmentType name is skipped, as is any entry whose value
	/// contains another colon.
	/// </summary>
	void LoadEquipmentSlots( ref Dictionary<InventoryItem.EquipmentType, string> EquipmentDict)
	{
		char[] pairFields = new char [] { ':' };
		var AllValues = SaveSystemJson.GetString( KeyEquipment.ToString() , string.Empty).Split(new char[] { ','  }, StringSplitOptions.RemoveEmptyEntries);
		if(DebugOutputToLog)
			Debug.Log(string.Format("Loading Equipment: {0} ", SaveSystemJson.GetString( KeyEquipment.ToString() , string.Empty)));
		InventoryItem.EquipmentType EquipSlot = InventoryItem.EquipmentType.None;
		for (int i = 0; i < AllValues.Length; i++)
		{
			var Fields = AllValues[i].Split(pairFields, StringSplitOptions.RemoveEmptyEntries);
			if( Fields.Length == 2 )
			{
				if(!TryParseToEnum<InventoryItem.EquipmentType>(Fields[0],out EquipSlot))
				{
					continue;
				}	
				string key = Fields[1];
				if( EquipmentDict.ContainsKey(EquipSlot) )
					EquipmentDict[EquipSlot] = key;
				else	
					EquipmentDict.Add( EquipSlot, key );
			}
		}
	}
	
	void SaveItems(string Key, Dictionary<string, int> ItemDict)
	{
		// Writes "uid:count" pairs joined by commas, which is the format LoadItems parses.
		string ResultArray = string.Join(",", ItemDict.Select( Pair => string.Format("{0}:{1}" , Pair.Key , Pair.Value)).ToArray());
		SaveSystemJson.SetString(Key ,  ResultArray);
	}
	
	void SaveItemsUsedTime(string Key, Dictionary<string, DateTime> ItemDict)
	{
		string ResultArray = string.Join(",", ItemDict.Select( Pair => string.Format("{0}:{1}" , Pair.Key , Pair.Value.Ticks)).ToArray());
		SaveSystemJson.SetString(Key ,  ResultArray);
	}
	
	void SaveEquipmentSlots(Dictionary<InventoryItem.EquipmentType, string> EquipmentDict)
	{
		// The enum's ToString name is stored so that TryParseToEnum can match it by name on load.
		string ResultArray = string.Join(",", EquipmentDict.Select( Pair => string.Format("{0}:{1}" , Pair.Key.ToString() , Pair.Value)).ToArray());
		if(DebugOutputToLog)
			Debug.Log(string.Format("Saving Equipment: {0} ", ResultArray));
		SaveSystemJson.SetString(KeyEquipment ,  ResultArray);
	}

	/// <summary>
	/// Reads the current volume of the audio categories "Music", "SFX" and "Dialog" and persists
	/// them with a full save.
	/// </summary>
	public void SaveVolumes()
	{
		Instance.MusicVolume = AudioController.GetCategoryVolume("Music");
		Instance.SoundVolume = AudioController.GetCategoryVolume("SFX");
		Instance.VoiceVolume = AudioController.GetCategoryVolume("Dialog");
		
		SaveGame();
	}
	
	public bool GetSkipTutorial(string LevelName)
	{
		return Instance.SkipTutorial.Contains(LevelName);
	}
		
	/// <summary>
	/// Duplicates are not added. The change is only in memory until the next SaveGame.
	/// </summary>
	public void SetSkipTutorial(string LevelName)
	{
		if(!Instance.SkipTutorial.Contains(LevelName))
			Instance.SkipTutorial.Add(LevelName);
	}
	
	public void SetSkipIntro(bool Skip)
	{
		Instance.SkipIntro = Skip;
		SaveGame();
	}

	public void SetMovieSeen(MovieID ID)
	{
		// The movie ID is masked to 0 through 31 so the shift stays within the int. For example,
		// ID 3 sets bit value 8.
		Instance.MovieSeen = Instance.MovieSeen | (1 << ((int)ID & 0x1F)); //bitwise or flag BitIndex 
		SaveGame();
	}
	
	public bool HasSeenMovie(MovieID ID)
	{
		int Flag = (1 << (int)ID);
		return (Instance.MovieSeen & Flag) != 0; //bitwise and flag BitIndex
	}
	
	/// <summary>
	/// Returns false for an unknown map name or when any level has fewer than 1 star, including
	/// unreached levels at -1.
	/// </summary>
	public bool HasOneStarInEachLevel(string MapName)
	{
		int[] MapStars = null;
		switch( MapName )
		{
			case KeySnowForest: MapStars = Instance.SnowForest; break;
			case KeyDarkForest: MapStars = Instance.DarkForest; break;
		default: break;
		}
		
		for( int i = 0 ; MapStars !=null  && i < MapStars.Length ; i++ )
		{
			if( MapStars[i] < 1 )
				return false;
		}
		
		return (MapStars!=null);
	}
	
	/// <summary>
	/// Same check as HasOneStarInEachLevel with a chosen threshold. For example, with Stars = 2,
	/// [3,2,-1,…] fails at the third level.
	/// </summary>
	public bool HasXStarsInEachLevel(string MapName, int Stars)
	{
		int[] MapStars = null;
		switch( MapName )
		{
			case KeySnowForest: MapStars = Instance.SnowForest; break;
			case KeyDarkForest: MapStars = Instance.DarkForest; break;
		default: break;
		}
		
		for( int i = 0 ; MapStars != null  && i < MapStars.Length ; i++ )
		{
			if( MapStars[i] < Stars)
				return false;
		}
		
		return (MapStars!=null);
	}
	/// <summary>
	/// Returns -1 both for an unknown map or index and for a level not yet reached.
	/// </summary>
	public int GetNumStars(string MapName, int LevelIndex)
	{
		int[] MapStars = null;
		switch( MapName )
		{
			case KeySnowForest: MapStars = Instance.SnowForest; break;
			case KeyDarkForest: MapStars = Instance.DarkForest; break;
		default: break;
		}
		
		if( MapStars != null && LevelIndex >= 0 && LevelIndex < MapStars.Length)
		{
			return MapStars[LevelIndex];
		}
		
		return -1;
	}
	
	/// <summary>
	/// Updates memory only. Nothing is saved until a later SaveGame.
	/// </summary>
	public void SetNumStars(string MapName, int LevelIndex, int NumStars)
	{
		int[] MapStars = null;
        string Key = string.Empty;
		switch( MapName )
		{
			case KeySnowForest: MapStars = Instance.SnowForest; Key = KeySnowForest; break;
			case KeyDarkForest: MapStars = Instance.DarkForest; Key = KeyDarkForest; break;
		    default: break;
		}
		
		if( Key != string.Empty && MapStars != null  && LevelIndex >= 0 && LevelIndex < MapStars.Length)
		{
			MapStars[LevelIndex] = NumStars;
		}
	}
	
	/// <summary>
	/// Each level counts 0 to 3 stars, so an unreached -1 counts as 0 and any value above 3 counts
	/// as 3.
	/// </summary>
	public int GetNumStars( )
	{
		int TotalStars = 0;
		
		Array.ForEach<int>(Instance.SnowForest, delegate(int num) {
			TotalStars += Mathf.Clamp(num, 0, 3);
		});
		
		Array.ForEach<int>(Instance.DarkForest, delegate(int num) {
			TotalStars += Mathf.Clamp(num, 0, 3);
		});
		
		return TotalStars;
	}
	
	/// <summary>
	/// Three stars per level slot whatever its value. With 10 snow and 10 dark levels this gives
	/// 60.
	/// </summary>
	public int GetMaxNumStars( )
	{
		int TotalStars = 0;
		
		Array.ForEach<int>(Instance.SnowForest, delegate(int num) {
			TotalStars += 3;
		});
		
		Array.ForEach<int>(Instance.DarkForest, delegate(int num) {
			TotalStars += 3;
		});
		
		return TotalStars;
	}
	
	/// <summary>
	/// Counts levels whose value is not -1, meaning reached levels, including those with 0 stars.
	/// </summary>
	int GetNumLevels( )
	{
		int TotalLevels = 0;
		
		Array.ForEach<int>(Instance.SnowForest, delegate(int num) {
			TotalLevels += (num!=-1)?1:0;
		});
		
		Array.ForEach<int>(Instance.DarkForest, delegate(int num) {
			TotalLevels += (num!=-1)?1:0;
		});
		
		return TotalLevels;
	}
	
	/// <summary>
	/// An unknown map name sums an empty array and gives 0.
	/// </summary>
	public int GetNumRunes( string MapName )
	{
		int[] MapRunes = null;
		switch( MapName )
		{
			case KeySnowForest: MapRunes = Instance.SnowRunes; break;
			case KeyDarkForest: MapRunes = Instance.DarkRunes; break;
		default: break;
		}
		int TotalRunes = 0;
		foreach(int round in MapRunes!=null?MapRunes:new int[0])
		{
			TotalRunes += round;
		}
		return TotalRunes;
	}
	
	/// <summary>
	/// Returns true only when the rune was still 0, so repeat calls for the same rune return false.
	/// The change is not saved here.
	/// </summary>
	public bool UnlockRune( string MapName, int RuneIndex )
	{
		bool NewRuneUnlocked = false;
		int[] MapRunes = null;
        string Key = string.Empty;
		switch( MapName )
		{
			case KeySnowForest: MapRunes = Instance.SnowRunes; Key = KeySnowRunes; break;
			case KeyDarkForest: MapRunes = Instance.DarkRunes; Key = KeyDarkRunes; break;
		default: break;
		}
		
		if( Key != string.Empty && MapRunes != null && RuneIndex >= 0 && RuneIndex < MapRunes.Length)
		{
			NewRuneUnlocked = MapRunes[RuneIndex] == 0;//Check if Unlocked So we could popup a character from that level
			MapRunes[ RuneIndex ] = 1;	//This level has secret rune
		}

		return NewRuneUnlocked;
	}
	
	public bool IsRuneUnlocked( string MapName, int RuneIndex)
	{
		bool RuneUnlocked = false;
		int[] MapRunes = null;
        string Key = string.Empty;
		switch( MapName )
		{
			case KeySnowForest: MapRunes = Instance.SnowRunes; Key = KeySnowRunes; break;
			case KeyDarkForest: MapRunes = Instance.DarkRunes; Key = KeyDarkRunes; break;
		default: break;
		}
		
		if( Key != string.Empty && MapRunes != null && RuneIndex >= 0 && RuneIndex < MapRunes.Length)
		{
			RuneUnlocked = MapRunes[RuneIndex] != 0;
		}
		
		return RuneUnlocked;
	}
	
	/// <summary>
	/// Looks the level up in the map's rune-ID table. For example, dark level 7 gives -1 and dark
	/// level 3 gives 3.
	/// </summary>
	public int GetRuneID( string MapName, int LevelIndex)
	{
		int RuneID = -1;
		int[] MapRuneIds = null;
		switch( MapName )
		{
			case KeySnowForest: MapRuneIds = Instance.SnowRuneIDs; break;
			case KeyDarkForest: MapRuneIds = Instance.DarkRuneIDs; break;
		default: break;
		}
		
		if(MapRuneIds != null && LevelIndex >= 0 && LevelIndex < MapRuneIds.Length)
		{
            RuneID = MapRuneIds [LevelIndex];//This level has secret rune
		}
		return RuneID;
	}
	
	public int GetNumRunes()
	{
		int TotalRunes = 0;
		
		Array.ForEach<int>(Instance.SnowRunes, delegate(int val) {
			TotalRunes += val;
		});
		
		Array.ForEach<int>(Instance.DarkRunes, delegate(int val) {
			TotalRunes += val;
		});
		return TotalRunes;
	}
	
	/// <summary>
	/// Writes only the EnemyInfo key to storage, without calling SaveSystemJson.Save.
	/// </summary>
	public void SetSeenEnemyInfo(EnemyAI.EnemyType Type)
	{
		int TypeIndex = (int)Type;
		if(TypeIndex >= 0 && TypeIndex < Instance.EnemyInfo.Length)
		{
		   Instance.EnemyInfo[TypeIndex] = 1;
		}
		
        SaveIntArray(KeyEnemyInfo, Instance.EnemyInfo);
	}
	
	public bool HasSeenEnemyInfo(EnemyAI.EnemyType Type)
	{
		int TypeIndex = (int)Type;
		if(TypeIndex >= 0 && TypeIndex < Instance.EnemyInfo.Length)
		{
		   return Instance.EnemyInfo[TypeIndex] != 0;
		}
		return false;
	}
	
	/// <summary>
	/// The counters below change memory only and are persisted by the next SaveGame.
	/// </summary>
	public int GetDestructKills()
	{
		return Instance.DestructKills;
	}
	
	public void AddDestructKills(int Amount)
	{
		Instance.DestructKills += Amount;
	}
	
	public int GetNumKills()
	{
		return Instance.NumKills;
	}
	
	public void AddNumKills(int Amount)
	{
		Instance.NumKills += Amount;
	}
	
	public int GetManaUsed()
	{
		return Instance.ManaUsed;
	}
	
	public void AddManaUsed(int Amount)
	{
		Instance.ManaUsed += Amount;
	}
	
	public void AddManaPickups(int Amount)
	{
		Instance.ManaPickups += Amount;
	}
	
	public int GetManaPickups()
	{
		return Instance.ManaPickups;
	}
	
	public void AddCoinPickups(int Amount)
	{
		Instance.CoinPickups += Amount;
	}
	
	public int GetCoinPickups()
	{
		return Instance.CoinPickups;
	}
	
	public void AddGemPickups(int Amount)
	{
		Instance.GemPickups += Amount;
	}
	
	public int GetGemPickups()
	{
		return Instance.GemPickups;
	}
	
	public void AddResurrect()
	{
		Instance.Resurrect++;
	}
	
	public int GetResurrect()
	{
		return Instance.Resurrect;
	}
	
	public int GetCoins()
	{
		return Instance.Coins;
	}
	
	public void AddCoins(int Amount)
	{
		Instance.Coins += Amount;
	}
	
	public int GetGems()
	{
		return Instance.Gems;
	}

	public void AddGems(int Amount)
	{
		Instance.Gems += Amount;
	}
	
	public int GetGemsProphet()
	{
		return Instance.GemsProphet;
	}
	
	public void AddGemsProphet(int Amount)
	{
		Instance.GemsProphet += Amount;
	}
	
	/// <summary>
	/// Returns the amount actually added. For example, 10 with a modifier of 2 adds and returns 20.
	/// </summary>
	public int AddXp(int Amount)
	{
		int newAmount = Amount* XpModifier;
		Instance.Xp += newAmount;

		//Save immediately after adding XP because the game doesn't go back out until the next level is loaded after completing the level. 
		//So anything that happens up to that point is lost.
		SaveGame();
		return newAmount;
	}
	
	public int GetXp()
	{
		return Instance.Xp;
	}
	
	public void SetXpModifier(int Mod)
	{
		Instance.XpModifier = Mod;
	}
	
	public int GetXpModifier()
	{
		return Instance.XpModifier;
	}
	
	public void SetLevel(int Lvl)
	{
		Instance.Level = Lvl;
		SaveGame();
	}
	
	public int GetLevel()
	{
		return Instance.Level;	
	}

	public void SetXP(int amount)
	{
		Instance.Xp = amount;
		SaveGame();
	}

	public bool IsSpellUnlocked( int SpellIndex )
	{
		if(SpellIndex >= 0 && SpellIndex < Instance.Spells.Length)
		{
			return Instance.Spells[SpellIndex] != 0;
		}
		return false;
	}
	
	/// <summary>
	/// Saves at once only outside gameplay. During a level the unlock waits for a later SaveGame.
	/// </summary>
	public void UnlockSpell( int SpellIndex )
	{
		if(SpellIndex >= 0 && SpellIndex < Instance.Spells.Length)
		{
			Instance.Spells[SpellIndex] = 1;
		}
		
		if(!Game.Instance.InGame)
			SaveGame();
	}
	
	int GetNumSpells()
	{
		int TotalSpells = 0;
		
		Array.ForEach<int>(Instance.Spells, delegate(int val) {
			TotalSpells += val;
		});
		return TotalSpells;
	}
	
	/// <summary>
	/// Returns -1 for an index outside the four slots.
	/// </summary>
	public int GetSlotSpellID(int SlotIndex)
	{
		int SpellID = -1;
		if(SlotIndex >= 0 && SlotIndex < Instance.SpellSlots.Length)
		{
			return Instance.SpellSlots[SlotIndex];
		}
		
		return SpellID;
	}
	
	public void SetSlotSpellID(int SlotIndex, int SpellID)
	{
		if(SlotIndex >= 0 && SlotIndex < Instance.SpellSlots.Length)
		{
			Instance.SpellSlots[SlotIndex] = SpellID;
		}
	}
	
	public int GetItemSlotsUnlocked()
	{
		return Instance.ItemSlotsUnlocked;
	}
	
	public void SetItemSlotsUnlocked(int Count)
	{
		Instance.ItemSlotsUnlocked = Count;
		SaveGame();
	}
	
	public int GetSpellSlotsUnlocked()
	{
		return Instance.SpellSlotsUnlocked;
	}
	
	public void SetSpellSlotsUnlocked(int Count)
	{
		Instance.SpellSlotsUnlocked = Count;
		SaveGame();
	}
	
	/// <summary>
	/// A negative Count removes items, but the stored count never goes below 0. For example, 2 plus
	/// -5 stores 0, and the key stays in the dictionary.
	/// </summary>
	public void AddItem(InventoryItem ItemPrefab, int Count, string NameOfFunctionCalling = "Blank")
	{
		if( Instance.Items.ContainsKey(ItemPrefab.UID) )
        {
		    Instance.Items[ItemPrefab.UID] = Mathf.Max(0, Instance.Items[ItemPrefab.UID] + Count);
        }			
		else
        {
			Instance.Items.Add(ItemPrefab.UID, Mathf.Max(0, Count));
        }
	}
	
	public int GetItemCount(string UID)
	{
		int Count = 0;
		Instance.Items.TryGetValue(UID, out Count);
		return Count;
	}
	
	/// <summary>
	/// A null or destroyed item gives 0.
	/// </summary>
	public int GetItemCount( InventoryItem Item)
	{
		int Count = 0;
		if(Item)
		{
			Instance.Items.TryGetValue(Item.UID, out Count);
		}
		return Count;
	}
	
	public string GetSlotItemID(int SlotIndex)
	{
		string ItemID = string.Empty;
		if(SlotIndex >= 0 && SlotIndex < Instance.ItemSlots.Length)
		{
			return Instance.ItemSlots[SlotIndex];
		}
		
		return ItemID;
	}
	
	public void SetSlotItemID(int SlotIndex, string UID)
	{
		if(SlotIndex >= 0 && SlotIndex < Instance.ItemSlots.Length)
		{
			Instance.ItemSlots[SlotIndex] = UID;
		}
	}
	
	public bool GetItemSeen(InventoryItem Item)
	{
		if(Item && Instance.ItemsSeen.ContainsKey(Item.UID) )
		{
			return Instance.ItemsSeen[Item.UID] > 0;
		}
		return false;
	}
	
	/// <summary>
	/// Records the item as seen with the value 1, which GetItemSeen treats as seen because it is
	/// above 0.
	/// </summary>
	public void SetItemSeen(InventoryItem Item, bool Seen)
	{
		if(Item)
		{
			if( Instance.ItemsSeen.ContainsKey(Item.UID) )
			{
				Instance.ItemsSeen[Item.UID] = 1;
			}			
			else
				Instance.ItemsSeen.Add(Item.UID, 1);
			
		}
	}
	
	/// <summary>
	/// Times are stored in UTC so the saved tick count does not depend on the device's time zone.
	/// </summary>
	public void SetItemUsedTime(InventoryItem Item, DateTime UsedTime)
	{
		if(Item)
		{
			if( Instance.ItemsUsedTime.ContainsKey(Item.UID) )
			{
				Instance.ItemsUsedTime[Item.UID] = UsedTime.ToUniversalTime();
			}			
			else
				Instance.ItemsUsedTime.Add(Item.UID, UsedTime.ToUniversalTime());
		}
	}
	
	/// <summary>
	/// When no time is stored, UsedTime is left as default(DateTime) and is not converted. Stored
	/// times are returned as local time.
	/// </summary>
	public void GetItemUsedTime(InventoryItem Item, out DateTime UsedTime)
	{
		UsedTime = new DateTime();
		if(Item && Instance.ItemsUsedTime.TryGetValue(Item.UID, out UsedTime))
			UsedTime = UsedTime.ToLocalTime();
	}
	
	/// <summary>
	/// The target level is kept in PendingLevel while "LoadingScene" is loaded.
	/// </summary>
	public void LoadLevel(string LevelName)
	{
		Instance.PendingLevel = LevelName;
		Application.LoadLevel("LoadingScene");
	}

	IEnumerator DelayLoadLevel( string LevelName)
	{
		//looks like Time.timescale has to be 1 for 1 frame so the rune can render.
		yield return null;
		
		// Reloading from storage replaces in-memory values that were not saved before the scene
		// change.
		LoadGame();
		LoadLevel(LevelName);
	}
	
	public void OpenMainMenu()
	{
		Instance.MainMenuPanel = string.Empty;
		StartCoroutine( DelayLoadLevel("MainMenu") );
	}

	public void OpenMapMenu()
	{
		// The main menu reopens on the panel named after the current map.
		Instance.MainMenuPanel = Game.Instance.MapName;
		StartCoroutine(DelayLoadLevel("MainMenu"));
	}

	void OpenLevelSelect()
	{
		Instance.MainMenuPanel = "LevelSelect";
		StartCoroutine( DelayLoadLevel("MainMenu") );
	}
	
	public void OpenStoreMenu()
	{
		Instance.MainMenuPanel = "Store";
		StartCoroutine( DelayLoadLevel("MainMenu") );
	}
	
	void ReplayLevel()
	{
		LoadGame();
		
		StartCoroutine( DelayLoadLevel(Application.loadedLevelName) );
	}

	public void LoadNextLevel()
	{
		LoadGame();
		
		StartCoroutine( DelayLoadLevel(Game.Instance.GetNextLevelName()) );
	}

	/// <summary>
	/// Returns the index of the last reached level before the first -1. For example, [3,1,0,-1,…]
	/// gives 2, and an all -1 map or an unknown map gives -1.
	/// </summary>
	public int GetContinueLevelIdx(string MapName)
	{
		int[] MapStars = null;
		switch( MapName)
		{
			case KeySnowForest: MapStars = Instance.SnowForest; break;
			case KeyDarkForest: MapStars = Instance.DarkForest; break;
		default: break;
		}
		int level = -1;
		
		for( int i = 0 ; MapStars != null  && i < MapStars.Length ; i++ )
		{
			if( MapStars[i] < 0 ) break;
			level = i;
		}
		
		return level;
	}
	
	void ContinueCampaign( )
	{
		LoadGame();
		// The dark map is continued once its first level has been reached. Otherwise the snow map
		// is used, starting at level 0 when nothing further is reached.
		string MapName = Instance.DarkForest[0] >= 0 ? KeyDarkForest : KeySnowForest;
		int[] MapStars =  Instance.DarkForest[0]  >= 0 ? Instance.DarkForest : Instance.SnowForest;
		int levelIdx = 0;
		
		for( int i = 0 ; i < MapStars.Length ; i++ )
		{
			if( MapStars[i] < 0 ) break;
			levelIdx = i;
		}
		
		StartCoroutine( DelayLoadLevel(Game.Instance.GetLevelName(MapName, levelIdx)) );
	}
	
	void PlayMiniGame()
	{
		LoadGame();
		StartCoroutine( DelayLoadLevel("MiniGame_Loader") );
	}
	
	void PostFacebook()
	{
		string text = string.Format("Test Facebook Post @{0}", System.DateTime.Now);
	}
	
	public string GetEquipSlot( InventoryItem.EquipmentType Slot)
	{
		if(Instance.EquipmentSlots.ContainsKey( Slot ))
		{
			return Instance.EquipmentSlots[Slot];
		}
		return string.Empty;
	}
	
	/// <summary>
	/// An empty UID is ignored for every slot except Outfit, which can be set to empty.
	/// </summary>
	public void SetEquipSlot(InventoryItem.EquipmentType Slot, string ItemUID)
	{
		if(string.IsNullOrEmpty(ItemUID) && Slot != InventoryItem.EquipmentType.Outfit  )
			return;
		
		if(Instance.EquipmentSlots.ContainsKey( Slot ))
		{
			Instance.EquipmentSlots[Slot] = ItemUID;
		}
		else
		{
			Instance.EquipmentSlots.Add(Slot,ItemUID);
		}
	}
	
	/// <summary>
	/// EnumValue is first set to the enum's first declared value so the out parameter holds
	/// something on failure. IsDefined with a string matches exact names only, so "chest" or "2"
	/// return false.
	/// </summary>
	public static bool TryParseToEnum<TEnum>(string Str, out TEnum EnumValue) where TEnum : struct
	{
		EnumValue = (TEnum)Enum.GetValues(typeof (TEnum)).GetValue(0);
    	if(!Enum.IsDefined(typeof (TEnum), Str))
		{
			return false;
		}
    	EnumValue = (TEnum)Enum.Parse(typeof (TEnum) , Str);
    	return true;
	}
}
