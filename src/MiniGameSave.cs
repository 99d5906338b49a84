/*
 * Singleton holding the mini-game totals for kills, coins, gems and time, stored in PlayerPrefs
 * under fixed keys. Instance finds an existing component or creates one on a new object, then
 * loads the saved totals. The Add methods change memory only, and SaveGame writes the totals back.
 * LoadCheckPoint resumes MiniGame from its checkpoint while lives remain and otherwise hands off
 * to GameSave's main menu.
 */
using UnityEngine;


public class MiniGameSave : MonoBehaviour
{
	// Inst
	static private MiniGameSave s_Inst;
	static public MiniGameSave Instance
	{
		get
		{
			if (s_Inst == null)
			{
				// Reuses a component already in the scene before creating a new object for one.
				s_Inst = FindObjectOfType(typeof(MiniGameSave)) as MiniGameSave;
				if (!s_Inst)
				{
					GameObject SaveObj = new GameObject("__MiniGameSave__");
					s_Inst = SaveObj.AddComponent<MiniGameSave>();
				}

				// Init runs only when s_Inst is first assigned, either here or in Awake.
				s_Inst.Init();
			}

			return s_Inst;
		}
	}
	// Keys
	private const string KeyKills = "MGTotalKills";
	private const string KeyCoins = "MGTotalCoins";
	private const string KeyGems = "MGTotalGems";
	private const string KeyTime = "MGTotalTime";

	// Private Vars
	private int TotalKills;
	private int TotalCoins;
	private int TotalGems;
	private int TotalTime;


	// Inst Functions
	void Awake()
	{
		// The first instance to wake becomes the singleton, and later instances do not replace it.
		if (s_Inst == null)
		{
			s_Inst = this;
			s_Inst.Init();
		}
	}
	void Init()
	{
		// Zeroes the totals first, and LoadGame then keeps zero for any key that is missing.
		SetDefaults();
		LoadGame();
	}
	


	// Game Save
	void SetDefaults()
	{
		Instance.TotalKills = 0;
		Instance.TotalCoins = 0;
		Instance.TotalGems = 0;
		Instance.TotalTime = 0;
	}
	void LoadGame()
	{
		Instance.TotalKills = PlayerPrefs.GetInt(KeyKills, 0);
		Instance.TotalCoins = PlayerPrefs.GetInt(KeyCoins, 0);
		Instance.TotalGems = PlayerPrefs.GetInt(KeyGems, 0);
		Instance.TotalTime = PlayerPrefs.GetInt(KeyTime, 0);
	}
	public void SaveGame()
	{
		PlayerPrefs.SetInt(KeyKills, Instance.TotalKills);
		PlayerPrefs.SetInt(KeyCoins, Instance.TotalCoins);
		PlayerPrefs.SetInt(KeyGems, Instance.TotalGems);
		PlayerPrefs.SetInt(KeyTime, Instance.TotalTime);
	}
	public void ResetGame()
	{
		// Zeroes the totals and writes them, so the stored totals are cleared too.
		SetDefaults();
		SaveGame();
	}
	public int GetTotalKills()
	{
		return Instance.TotalKills;
	}
	public void AddTotalKills(int Kills)
	{
		Instance.TotalKills += Kills;
	}
	public int GetTotalCoins()
	{
		return Instance.TotalCoins;
	}
	public void AddTotalCoins(int Coins)
	{
		Instance.TotalCoins += Coins;
	}
	public int GetTotalGems()
	{
		return Instance.TotalGems;
	}
	public void AddTotalGems(int Gems)
	{
		Debug.Log(string.Format("AddTotalGems:  {0}", Gems));
		Instance.TotalGems += Gems;
	}
	public int GetTotalTime()
	{
		return Instance.TotalTime;
	}
	public void AddTotalTime(int Time)
	{
		Instance.TotalTime += Time;
	}

	public void LoadCheckPoint()
	{
		// Lives must be above zero to resume from the checkpoint; at zero or fewer the player goes
		// back to the main menu.
		if (MiniGame.Instance.NumLives > 0)
		{
			MiniGame.Instance.LoadCheckPoint();
		}
		else
		{
			OpenMainMenu();
		}
	}
	public void OpenMainMenu()
	{
		GameSave.Instance.OpenMainMenu();
	}
}
