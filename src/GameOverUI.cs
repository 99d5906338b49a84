/*
 * Drives the end-of-level results screen. Start reads the finished level from Game.Instance, fills
 * the labels and picks the victory or failure layout. PlayAnimation then reveals stars, pays star
 * coins into GameSave, saves the level result and finally shows the buttons. It is started from
 * FadeInFinished. Every timed step is measured with Time.realtimeSinceStartup, and Animators and
 * particles are stepped by hand, so the screen still plays while Time.timeScale is zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;

/// <summary>
/// NGUI results dialog whose star and coin reveal runs on real time rather than game time.
/// </summary>
public class GameOverUI : MonoBehaviour
{
	public GameObject			BackgroundScrollPaper;
	public GameObject			EmptyStar01;
	public GameObject			EmptyStar02;
	public GameObject			EmptyStar03;
	public GameObject			Star01;
	public GameObject			Star02;
	public GameObject			Star03;
	public GameObject			CharacterObj;
	public GameObject			PerfectObj;
	public UILabel				KilledLabel;
	public UILabel				ResultLabel;
	public UILabel				CoinLabel;
	public UILabel				TimeLabel;
	public UILabel				DefeatedLabel;
	public UILabel				UnlockedLabel;
	public UILabel				XpLabel;
	public UISprite				DefeatedSprite;
	public GameObject			MapButton;
	public GameObject			ReplayButton;
	public GameObject			ShareButton;
	public GameObject			ShopButton;
	public UIPanel				DialogPanel;
	public GameObject			StarCoins01;
	public GameObject			StarCoins02;
	public GameObject			StarCoins03;

	public GameObject			VictoryObj;
	public GameObject			VictoryBanner;
	public GameObject			VictoryPortrait;

	public GameObject			FailureBanner;
	public GameObject			FailurePortrait;

	/// <summary>
	/// Running total on CoinLabel; starts at the coins collected in the level and grows as star
	/// coins are paid out.
	/// </summary>
	private int					CoinsEarned = 0;
	/// <summary>
	/// Copied from Game.Instance in Start and used by the star reveal and the share text.
	/// </summary>
	private int					StarsEarned = 0;
	private bool				SkipAnims = false;
	/// <summary>
	/// Set in Start; decides whether the map button opens the map (true) or the store (false).
	/// </summary>
	private bool				Victory = false;

	/// <summary>
	/// Hooks the button clicks and hides the character until the reveal starts; every reference is
	/// null-checked, so any of these objects may be left unassigned.
	/// </summary>
	void Awake()
	{
		if(ShareButton)
		{
			UIEventListener.	Get(ShareButton).onClick += OnShareClick;
		}

		if(ShopButton)
		{
			UIEventListener.	Get(ShopButton).onClick += OnShopClick;
		}

		if(MapButton)
		{
			UIEventListener.	Get(MapButton).onClick += OnContinueClick;
		}

		SafeSetActive(CharacterObj, false);
	}

	// Use this for initialization
	void Start ()
    {
		// Plays a full-screen cut scene only when the level is the dark wizard level and that
		// wizard was killed.
		if(Game.Instance.DarkWizardLevel && Game.Instance.DarkWizardKilled)
		{
			MovieMan.PlayFullScreenMovie(MovieID.CutScene07);
		}

		SkipAnims = false;
		// Captured before Game.Instance.OnLevelEnd is called.
		StarsEarned = Game.Instance.StarsEarned;
	
		Game.Instance.OnLevelEnd();

		// Dialog starts fully transparent, and all four buttons stay hidden until PlayAnimation
		// ends.
		DialogPanel.alpha = 0.0f;

		SafeSetActive(MapButton, false);
		SafeSetActive(ShopButton, false);
		SafeSetActive(ReplayButton, false);
		SafeSetActive(ShareButton, false);

		// The kill fraction is turned into a whole percent that is truncated, not rounded, so
		// 0.996 shows as 99%.
		float EnemyDefeatedPct = Game.Instance.GetEnemyKilledPct()*100.0f;
		KilledLabel.text = string.Format("{0}%", (int)EnemyDefeatedPct);

		CoinsEarned = Game.Instance.CoinsCollected;
		CoinLabel.text = string.Format("{0}", CoinsEarned);

		// Splits the duration into m:ss, for example 125.7 seconds gives 2 minutes and 125 % 60 =
		// 5 seconds, shown as 2:05.
		int TimeMinutes = (int)(Game.Instance.LevelDuration / 60.0f);
		int TimeSeconds = ((int)Game.Instance.LevelDuration) % 60;
		TimeLabel.text = string.Format("{0}:{1:D2}", TimeMinutes, TimeSeconds);

		if(XpLabel)
		{
			XpLabel.text = string.Format("+{0:N0} XP", Game.Instance.XpEarned);
		}

		// Victory needs at least one star and health above zero; zero stars with health left still
		// counts as failure.
		if(StarsEarned > 0 && Game.Instance.Health > 0.0f)
        {
			Victory = true;
            ResultLabel.text = "VICTORY!";
			if(!string.IsNullOrEmpty(Game.Instance.Settings.LevelWinSoundName))
			{
				AudioController.Play(Game.Instance.Settings.LevelWinSoundName);
			}

			if(VictoryObj)
			{
				VictoryObj.SetActive(true);
			}

			SafeSetActive(EmptyStar01, true);
			SafeSetActive(EmptyStar02, true);
			SafeSetActive(EmptyStar03, true);

			SafeSetActive(VictoryBanner, true);
			SafeSetActive(VictoryPortrait, true);
			SafeSetActive(FailureBanner, false);
			SafeSetActive(FailurePortrait, false);

			SafeSetActive(KilledLabel.transform.parent.gameObject, true);
			SafeSetActive(CoinLabel.transform.parent.gameObject, true);

			SafeSetActive(ShareButton, true);

			// Full-width scroll for victory; the failure branch narrows it to 75% on the x axis.
			BackgroundScrollPaper.transform.localScale = Vector3.one;
        }
        else
        {
			Victory = false;
            ResultLabel.text = "FAILURE!";
			if(!string.IsNullOrEmpty(Game.Instance.Settings.LevelLoseSoundName))
			{
				AudioController.Play(Game.Instance.Settings.LevelLoseSoundName);
			}

			SafeSetActive(EmptyStar01, false);
			SafeSetActive(EmptyStar02, false);
			SafeSetActive(EmptyStar03, false);

			SafeSetActive(VictoryBanner, false);
			SafeSetActive(VictoryPortrait, false);
			SafeSetActive(FailureBanner, true);
			SafeSetActive(FailurePortrait, true);

			SafeSetActive(KilledLabel.transform.parent.gameObject, false);
			SafeSetActive(CoinLabel.transform.parent.gameObject, false);

			
			SafeSetActive(ShareButton, false);

			BackgroundScrollPaper.transform.localScale = new Vector3(0.75f, 1.0f, 1.0f);
        }

		if(DefeatedLabel)
		{
			SafeSetActive(DefeatedLabel.gameObject, Game.Instance.KilledBeast);
		}

		// The defeated-beast icon shows in full color when the beast was killed and as a faint
		// black silhouette otherwise.
		SafeSetColor(DefeatedSprite, Game.Instance.KilledBeast ? Color.white : new Color(0.0f, 0.0f, 0.0f, 0.25f));

		if(DefeatedSprite)
		{
			// Only the map name "SnowForest" picks the snow beast art; any other map uses the dark
			// beast.
			DefeatedSprite.spriteName = (Game.Instance.MapName == "SnowForest") ? "DefeatedSnowBeast" : "DefeatedDarkBeast";
			DefeatedSprite.MakePixelPerfect();
		}

		if(UnlockedLabel)
		{
			SafeSetActive(UnlockedLabel.gameObject, false);
		}
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Bound to MapButton, so the same button leads to the map after a win and to the store after a
    /// failure.
    /// </summary>
    void OnContinueClick(GameObject GameObj)
    {
		if(Victory)
		{
            GameSave.Instance.OpenMapMenu();
		}
		else
		{
            GameSave.Instance.OpenStoreMenu();
		}
    }

	void OnShopClick(GameObject GameObj)
	{
		GameSave.Instance.OpenStoreMenu();
	}

	/// <summary>
	/// Share flow: log the event, log in asking for publish_actions, re-read /me/permissions, and
	/// post to the feed only if that permission is granted.
	/// </summary>
	void OnShareClick(GameObject GameObj)
	{
		Game.Instance.LogShareEvent();
		FB.Login("publish_actions", OnFBShareLoginCallback);
	}

	// Use /me/permissions to retrieve the updated permission list.
	void OnFBShareLoginCallback(FBResult Result)
	{
		if(FB.IsLoggedIn)
		{
			FB.API("/me/permissions", Facebook.HttpMethod.GET, OnFBShareCheckPermCallback);
		}
	}

	/// <summary>
	/// Silently stops on an API error or when the permission is missing.
	/// </summary>
	void OnFBShareCheckPermCallback(FBResult Result)
	{
		if(string.IsNullOrEmpty(Result.Error))
		{
			string PostPerms = "publish_actions";
			Dictionary<string, object> RootJSON = Json.Deserialize(Result.Text) as Dictionary<string, object>;
			if(FBHasPermission(RootJSON, PostPerms))
			{
				string Altitude = string.Format("http://apps.facebook.com/{0}", FB.AppId);

				// The post text uses a 1-based level number, so LevelIndex 0 reads as level 1.
				FB.Feed(string.Empty, Altitude, "Check this out!", "Questerly Adventures: Wizards", string.Format("I just finished {0} {1} with {2} stars!",Game.Instance.MapName, Game.Instance.LevelIndex+1, StarsEarned),
					string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, OnFBPostCallback);
			}
		}
	}

	/// <summary>
	/// Hides the share button once the feed call returns, whatever the result.
	/// </summary>
	void OnFBPostCallback(FBResult Result)
	{
		if(ShareButton && ShareButton.activeSelf)
		{
			ShareButton.SetActive(false);
		}
	}

	/// <summary>
	/// Expects a root object with a "data" list of entries like {"permission": name, "status":
	/// "granted"}. The first entry whose permission equals the name decides the result. When no
	/// entry matches, or there is no "data" key, it returns false.
	/// </summary>
	bool FBHasPermission(Dictionary<string, object> FBObj, string Permission)
	{
		bool bFBHasPermission = false;
		string ArrayCheck = "data";
		string PermissionCheck = "permission";
		string StatusCheck = "status";
		string StatusCheckValue = "granted";

		if(FBObj.ContainsKey(ArrayCheck))
		{
			var Perms = FBObj[ArrayCheck] as List<object>;
			foreach(var Perm in Perms)
			{
				var MyPerm = Perm as Dictionary<string, object>;
				if(MyPerm.ContainsKey(PermissionCheck) && object.Equals(MyPerm[PermissionCheck], Permission))
				{
					bFBHasPermission = MyPerm.ContainsKey(StatusCheck) && object.Equals(MyPerm[StatusCheck], StatusCheckValue);
					break;
				}
			}
		}

		return bFBHasPermission;
	}

	void OnMessagePosted()
	{
		if(ShareButton && ShareButton.activeSelf)
		{
			ShareButton.SetActive(false);
		}
	}

	void FadeInFinished()
	{
		StartCoroutine(PlayAnimation());
	}
	
	void SafeSetActive(GameObject GameObj, bool Value)
	{
		if(GameObj)
		{
			GameObj.SetActive(Value);
		}
	}

	void SafeSetColor(UISprite Sprite, Color Value)
	{
		if(Sprite)
		{
			Sprite.color = Value;
		}
	}
    
    /// <summary>
    /// Pays CoinsPerStar over about one real second in per-frame slices. With 300 coins and a 0.016
    /// s frame, each frame adds (int)(300 × 0.016) = 4 coins. Truncation can leave coins unpaid, so
    /// after the loop the remainder is added in one step. The total paid always equals
    /// CoinsPerStar.
    /// </summary>
    IEnumerator PlayCoinAnims(int CoinsPerStar)
    {
        var LastRealTime = Time.realtimeSinceStartup;
        var CoinsLeft = CoinsPerStar;
        var CoinsPerSec = CoinsLeft / 1.0f;
        var WaitUntilTime = Time.realtimeSinceStartup+1.0f;
        while(Time.realtimeSinceStartup < WaitUntilTime && !SkipAnims)
        {
            yield return null;

            var RealDeltaTime = Time.realtimeSinceStartup - LastRealTime;
            LastRealTime = Time.realtimeSinceStartup;

            // Capped by CoinsLeft so a long frame cannot pay more than remains.
            var NewCoins = Mathf.Min(CoinsLeft, (int)(CoinsPerSec * RealDeltaTime));
            CoinsLeft -= NewCoins;

            if(NewCoins > 0)
            {
                CoinsEarned += NewCoins;
                GameSave.Instance.AddCoins(NewCoins);
                Game.Instance.NotifyCoinPickup(0);
                CoinLabel.text = string.Format("{0}", CoinsEarned);
            }
        }

		CoinsEarned += CoinsLeft;
		GameSave.Instance.AddCoins(CoinsLeft);
		Game.Instance.NotifyCoinPickup(0);
		CoinLabel.text = string.Format("{0}", CoinsEarned);
    }

    /// <summary>
    /// Runs the stars one after another with real-time pauses. Coins for a star are paid only when
    /// the saved best was below that star count. For example, a saved best of 1 with 3 stars earned
    /// pays StarCoins02 and StarCoins03 but not StarCoins01.
    /// </summary>
    IEnumerator PlayAnimation()
    {
		SafeSetActive(CharacterObj, true);
		StartCoroutine(RealtimeAnim(CharacterObj));

		// Read here, before SaveLevelResult below, so it still holds the best from earlier plays.
		int PrevNumStars = GameSave.Instance.GetNumStars(Game.Instance.MapName, Game.Instance.LevelIndex);

		if(StarsEarned >= 1)
        {
            yield return StartCoroutine(WaitForRealSeconds(0.35f));
			SafeSetActive(Star01, true);
			StartCoroutine(RealTimeParticles(Star01));
			AudioController.Play("EndScreenStar");

			if(PrevNumStars < 1)
			{
				yield return StartCoroutine(WaitForRealSeconds(0.2f));
				AudioController.Play("EndScreenCoins");
				
				StarCoins01.SetActive(true);
				// Not awaited. The 1 second wait after it matches the coin coroutine's one-second
				// loop, so payouts mostly finish before the next star.
				StartCoroutine(PlayCoinAnims(Game.Instance.Settings.StarCoins01));
				StartCoroutine(RealTimeParticles(StarCoins01));
				yield return StartCoroutine(WaitForRealSeconds(1.0f));
			}
        }

		if(StarsEarned >= 2)
        {
			yield return StartCoroutine(WaitForRealSeconds(0.35f));
			SafeSetActive(Star02, true);
			StartCoroutine(RealTimeParticles(Star02));
			AudioController.Play("EndScreenStar");

			if(PrevNumStars < 2)
			{
				yield return StartCoroutine(WaitForRealSeconds(0.2f));
				AudioController.Play("EndScreenCoins");
				
				StarCoins02.SetActive(true);
				StartCoroutine(PlayCoinAnims(Game.Instance.Settings.StarCoins02));
				StartCoroutine(RealTimeParticles(StarCoins02));
				yield return StartCoroutine(WaitForRealSeconds(1.0f));
			}
        }

		if(StarsEarned >= 3)
        {
			yield return StartCoroutine(WaitForRealSeconds(0.35f));
			SafeSetActive(Star03, true);
			StartCoroutine(RealTimeParticles(Star03));
			AudioController.Play("EndScreenStar");

			if(PrevNumStars < 3)
			{
				yield return StartCoroutine(WaitForRealSeconds(0.2f));
				AudioController.Play("EndScreenCoins");
				
				StarCoins03.SetActive(true);
				StartCoroutine(PlayCoinAnims(Game.Instance.Settings.StarCoins03));
				StartCoroutine(RealTimeParticles(StarCoins03));
				yield return StartCoroutine(WaitForRealSeconds(1.0f));
			}
        }

		// A value of 4 or more adds the perfect stamp after the three stars.
		if(StarsEarned >= 4)
		{
			yield return StartCoroutine(WaitForRealSeconds(0.2f));
			AudioController.Play("PerfectStamp");
			SafeSetActive(PerfectObj, true);
		}

		yield return StartCoroutine(WaitForRealSeconds(0.35f));

		// Saving happens only after the whole reveal. Then all four buttons are shown, including
		// ShareButton even after a failure.
		Game.Instance.SaveLevelResult();
		
		SafeSetActive(MapButton, true);
		SafeSetActive(ShopButton, true);
		SafeSetActive(ReplayButton, true);
		SafeSetActive(ShareButton, true);
    }

	/// <summary>
	/// Real-time counterpart to WaitForSeconds, so pauses still end when Time.timeScale is zero.
	/// </summary>
	IEnumerator WaitForRealSeconds(float Delay)
    {
        var WaitUntilTime = Time.realtimeSinceStartup+Delay;
        while(Time.realtimeSinceStartup < WaitUntilTime)
        {
            yield return null;
        }
    }

	/// <summary>
	/// Ticks the first Animator found under the object with real frame time, but only while time is
	/// frozen; otherwise the Animator updates on its own. Ends when this component is disabled or
	/// no Animator exists.
	/// </summary>
	IEnumerator RealtimeAnim(GameObject GameObj)
    {
        var LastRealTime = Time.realtimeSinceStartup;
        var AnimComp = (GameObj) ? GameObj.GetComponentInChildren<Animator>() : null;
        while(enabled && AnimComp)
        {
            yield return null;

            var RealDeltaTime = Time.realtimeSinceStartup - LastRealTime;
            LastRealTime = Time.realtimeSinceStartup;

            if(Time.timeScale == 0.0f)
            {
                AnimComp.Update(RealDeltaTime);
            }
        }
    }

	/// <summary>
	/// Steps every child particle system with real time until none is still within its duration or
	/// has live particles. A missing object ends the coroutine at once.
	/// </summary>
	IEnumerator RealTimeParticles(GameObject GameObj)
    {
		var LastRealTime = Time.realtimeSinceStartup;
		
		if(GameObj)
		{
			ParticleSystem[] ParticleSystems = GameObj.GetComponentsInChildren<ParticleSystem>();
			
			int NumAlive = 0;
			do
			{
				yield return null;

				var RealDeltaTime = Time.realtimeSinceStartup - LastRealTime;
				LastRealTime = Time.realtimeSinceStartup;

				NumAlive = 0;
				foreach(ParticleSystem PS in ParticleSystems)
				{
					if(PS)
					{
						if(PS.particleCount > 0 || PS.time < PS.duration)
						{
							// Uses restart false, so each call continues the existing simulation
							// by the elapsed real time.
							PS.Simulate(RealDeltaTime, false, false);
							NumAlive++;
						}
					}
				}
			}
			while(NumAlive > 0);
		}
    }
}
