/*
 * Wires a panel of debug buttons to handlers that change game and save state directly. Start
 * subscribes each handler to its button's NGUI click event, so every button field must point at an
 * object before Start runs. Toggle handlers flip a flag on Game.Instance and log the new state.
 * The other handlers either write through GameSave.Instance, usually ending with SaveGame, or find
 * scene objects and destroy or refresh them. The only state kept here is the spell-unlock cursor,
 * which lives on this component and is never saved.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CheatMenuUI : MonoBehaviour
{
    public GameObject GodModeButton;
    public GameObject NoEnemiesButton;
    public GameObject NoManaCostButton;
    public GameObject UnlockSpellsButton;
    public GameObject NoMarketCostButton;
    public GameObject LevelUpButton;
    public GameObject UnlockWeaponButton;
    public GameObject InstaKillButton;
    public GameObject DebugEnemyInfoButton;
    public GameObject ResetLevelButton;
    public GameObject UnlockLevelsButton;
    public GameObject ResetGameButton;
    public GameObject DoubleXPButton;
    public GameObject AddGoldButton;

    /// <summary>
    /// Spell IDs handed out one entry per unlock-spells click, read at index Unlocked.
    /// </summary>
    List<int> SpellUnlockOrder = new List<int>()
    {
        1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12
    };

    /// <summary>
    /// Cursor into SpellUnlockOrder. It starts at 1, so the first click looks for spell ID 2, and
    /// it starts over whenever this component is recreated.
    /// </summary>
    int Unlocked = 1;


    private void Start()
    {
        UIEventListener.Get(GodModeButton).onClick += OnGodModeClick;
        UIEventListener.Get(NoEnemiesButton).onClick += OnNoEnemiesClick;
        UIEventListener.Get(NoManaCostButton).onClick += OnNoManaCostClick;
        UIEventListener.Get(UnlockSpellsButton).onClick += OnUnlockSpellsClick;
        UIEventListener.Get(NoMarketCostButton).onClick += OnNoMarketCostClick;
        UIEventListener.Get(LevelUpButton).onClick += OnLevelUpClick;
        UIEventListener.Get(UnlockWeaponButton).onClick += OnUnlockWeaponClick;
        UIEventListener.Get(InstaKillButton).onClick += InstaKillClick;
        UIEventListener.Get(DebugEnemyInfoButton).onClick +=DebugEnemyInfoClick;
        UIEventListener.Get(ResetLevelButton).onClick += OnResetLevelClick;
        UIEventListener.Get(UnlockLevelsButton).onClick += UnlockLevelsClick;
        UIEventListener.Get(ResetGameButton).onClick += OnResetGameClick;
        UIEventListener.Get(DoubleXPButton).onClick += OnDoubleXPClick;
        UIEventListener.Get(AddGoldButton).onClick += OnAddGoldClick;
    }


    /// <summary>
    /// Writes star counts for levels 0-9 of both maps back through SetNumStars and unlocks runes
    /// 0-6 on both. It then refreshes any map UI already in the scene and marks every EnemyType as
    /// seen.
    /// </summary>
    void UnlockLevelsClick(GameObject GameObj)
    {
        for (int i = 0; i < 10; i++ )
        {
            int starCount = GameSave.Instance.GetNumStars("SnowForest", i);
            GameSave.Instance.SetNumStars("SnowForest", i, Mathf.Max(starCount, 0));

            starCount = GameSave.Instance.GetNumStars("DarkForest", i);
            GameSave.Instance.SetNumStars("DarkForest", i, Mathf.Max(starCount, 0));
            GameSave.Instance.SaveGame();
        }

        for (int i = 0; i < 7; i++)
        {
            GameSave.Instance.UnlockRune("SnowForest", i);
            GameSave.Instance.UnlockRune("DarkForest", i);
            GameSave.Instance.SaveGame();
        }


        // Disabling and re-enabling the component runs Unity's OnDisable and OnEnable on it when
        // its object is active, so whatever those do reruns against the new save data.
        MapUI mapUi = FindObjectOfType<MapUI>();

        if (mapUi)
        {
            mapUi.enabled = false;
            mapUi.enabled = true;
        }


        MapIconUI[] mapIcons = FindObjectsOfType(typeof(MapIconUI)) as MapIconUI[];
        
        foreach (MapIconUI icon in mapIcons)
        {
            if (icon)
            {
                icon.NumStars = 0;
                icon.UpdateState();
            }
        }

        

        // Enum.GetValues yields every EnemyType member, so new enum members are covered without
        // editing this loop.
        foreach (EnemyAI.EnemyType suit in Enum.GetValues(typeof(EnemyAI.EnemyType)))
        {
            GameSave.Instance.SetSeenEnemyInfo(suit);
        }
        
        GameSave.Instance.SaveGame();
    }


    /// <summary>
    /// The &lt;color&gt; tag is Unity console rich text, so only the On message shows highlighted;
    /// the other toggles below follow the same pattern.
    /// </summary>
    void OnGodModeClick(GameObject GameObj)
    {
        if (Game.Instance.GodMode == false)
        {
            Game.Instance.GodMode = true;
            Debug.Log("<color=red>God Mode On</color>\nThe player's castle will NOT receive damage.");
        }
        else
        {
            Game.Instance.GodMode = false;
            Debug.Log("God Mode Off\nThe player's castle will receive damage.");
        }
    }

    /// <summary>
    /// Logs the enemy counters whichever way the flag goes. The percentage keeps two decimals: if
    /// GetEnemyKilledPct returns 0.4567, scaling and RoundToInt give 4567, and the .01 multiply
    /// gives 45.67.
    /// </summary>
    void DebugEnemyInfoClick(GameObject GameObj)
    {
        if (Game.Instance.DebugOnSelectAI == false)
        {
            Game.Instance.DebugOnSelectAI = true;
            Debug.Log(String.Format("<color=red>Debug Select AI On</color>\nEnemy Stats: [Total Enemies: {0}] [Enemies Spawned: {1}] [Enemies Killed: {2}] [Percent Killed: % {3}]", Game.Instance.EnemiesTotal, Game.Instance.EnemiesSpawned, Game.Instance.EnemiesKilled, Mathf.RoundToInt(Game.Instance.GetEnemyKilledPct() * 10000)*.01));
        }
        else
        {
            Game.Instance.DebugOnSelectAI = false;
            Debug.Log(String.Format("Debug Select AI Off\nEnemy Stats: [Total Enemies: {0}] [Enemies Spawned: {1}] [Enemies Killed: {2}] [Percent Killed: {3}%]", 
                Game.Instance.EnemiesTotal, 
                Game.Instance.EnemiesSpawned, 
                Game.Instance.EnemiesKilled, 
                Mathf.RoundToInt(Game.Instance.GetEnemyKilledPct() * 10000) * .01));
        }
    }

    void InstaKillClick(GameObject GameObj)
    {
        if (Game.Instance.InstaKill == false)
        {
            Game.Instance.InstaKill = true;
            Debug.Log("<color=red>InstaKill On</color>\nClicking on enemies will cause a ton of damage. Will not kill units with immunities.");
        }
        else
        {
            Game.Instance.InstaKill = false;
            Debug.Log("InstaKill Off\nClicking on enemies will behave normally.");
        }
    }

    /// <summary>
    /// Affects only the current scene and saves nothing. Spawn groups are destroyed before the live
    /// EnemyAI objects, and Destroy takes effect at the end of the frame, so the arrays found here
    /// stay valid through both loops.
    /// </summary>
    void OnNoEnemiesClick(GameObject GameObj)
    {        
        Game.Instance.ClearSelection();


        SpawnGroup[] spawnGroups = FindObjectsOfType(typeof(SpawnGroup)) as SpawnGroup[];

        foreach (SpawnGroup spawnGroup in spawnGroups)
        {
            Destroy(spawnGroup.gameObject);
        }


        EnemyAI[] enemies = FindObjectsOfType(typeof(EnemyAI)) as EnemyAI[];

        foreach (EnemyAI enemy in enemies)
        {
            Destroy(enemy.gameObject);
        }
        
        Debug.Log("All enemies destroyed for this session.\nRestart level to reset enemies.");
    }


    void OnUnlockWeaponClick(GameObject GameObj)
    {
        Game.Instance.CheatWeaponUpgrade();
    }


    void OnNoManaCostClick(GameObject GameObj)
    {
        if (Game.Instance.NoManaCost == false)
        {
            Game.Instance.NoManaCost = true;
            Debug.Log("<color=red>No Mana Cost On</color>\nCasting spells now costs no mana, and spells without enough mana will cast.");
        }
        else
        {
            Game.Instance.NoManaCost = false;
            Debug.Log("No Mana Cost Off\nCasting spells now requires mana.");
        }
    }

    /// <summary>
    /// Each click unlocks every Spell whose SpellID equals SpellUnlockOrder[Unlocked] and whose
    /// OverrideSpellID is -1, then advances the cursor. For example, the first click unlocks ID 2
    /// and moves Unlocked to 2. Resources.FindObjectsOfTypeAll also returns loaded assets not
    /// placed in the scene.
    /// </summary>
    void OnUnlockSpellsClick(GameObject GameObj)
    {
        Spell[] spells = Resources.FindObjectsOfTypeAll(typeof (Spell)) as Spell[];

        foreach (Spell spell in spells)
        {
            // Once Unlocked reaches 12, the first spell visited logs completion and returns before
            // the increment, so the cursor stops there.
            if (Unlocked >= SpellUnlockOrder.Count)
            {
                Debug.Log("<color=red>All spells unlocked</color>\nVisit your spellbook to equip.");
                return;
            }

            if (spell.OverrideSpellID == -1 && spell.SpellID == SpellUnlockOrder[Unlocked])
            {
                Game.Instance.UnlockSpell(spell, false);
                Debug.Log(String.Format("<color=red>Spell Unlocked:</color>\n{0}", spell));
            }
        }

        Unlocked++;
    }

    void OnNoMarketCostClick(GameObject GameObj)
    {
        if (Game.Instance.NoMarketCost == false)
        {
            Game.Instance.NoMarketCost = true;
            Debug.Log("<color=red>No Market Cost On</color>\nAll items in the market are now free.");
        }
        else
        {
            Game.Instance.NoMarketCost = false;
            Debug.Log("No Market Cost Off\nAll items in the market now cost money.");
        }
    }


    /// <summary>
    /// Zeroes XP, then grants the next level's XP threshold, rounded up, through AddXp.
    /// </summary>
    void OnLevelUpClick(GameObject GameObj)
    {
        GameSave.Instance.SetXP(0);

        // For example, if the next level needs 250.7 XP, the ceiling is 251; with XP at 0 the grant
        // is 251.
        int amountToLevelUp = Mathf.CeilToInt(Game.Instance.Settings.GetLevelXP(GameSave.Instance.GetLevel()+1)) - GameSave.Instance.GetXp();

        Game.Instance.AddXp(amountToLevelUp);
    }



    /// <summary>
    /// XP 0 and level 1 are written to the save before the Game refresh calls, so CheckLevelUp,
    /// AddXp(0) and NotifyLevelUp all read the reset values; AddXp(0) adds nothing.
    /// </summary>
    void OnResetLevelClick(GameObject GameObj)
    {
        GameSave.Instance.SetXP(0);
        GameSave.Instance.SetLevel(1);

        Game.Instance.CheckLevelUp(true);

        Game.Instance.AddXp(0);
        Game.Instance.NotifyLevelUp();
    }


    /// <summary>
    /// Wipes the save, then reloads the current scene by name so its objects start again from the
    /// reset data.
    /// </summary>
    void OnResetGameClick(GameObject GameObj)
    {
        GameSave.Instance.ResetGame();
        GameSave.Instance.LoadLevel(Application.loadedLevelName);
    }


    void OnDoubleXPClick(GameObject GameObj)
    {
        Game.Instance.DoubleXP = Game.Instance.DoubleXP ? false : true;
        Game.Instance.Hud.UpdateXPColors();
    }


    /// <summary>
    /// NotifyCoinPickup gets 0 because AddCoins has already credited the 1000 coins. The coroutine
    /// runs on this component, so deactivating or destroying this object stops the GoldUI
    /// animation.
    /// </summary>
    void OnAddGoldClick(GameObject GameObj)
    {
        GameSave.Instance.AddCoins(1000);
        Game.Instance.NotifyCoinPickup(0);
        GameSave.Instance.SaveGame();

        StartCoroutine(Game.Instance.GoldUI.CoUpdate(1000.0f, gameObject.transform.localPosition));
    }
}
