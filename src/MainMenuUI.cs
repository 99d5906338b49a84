/*
 * Runs the main menu screen. Awake shows a one-time terms gate. Start wires the button handlers,
 * starts Facebook init and queues the panel to open once the HUD exists. Facebook init leads to a
 * Parse login, which fetches the user's email and redeemed promo codes, and it also starts a promo
 * ticker fed from Parse. Email registration and code redemption run as coroutines that poll their
 * Parse tasks once per frame until IsCompleted, then branch on IsFaulted and IsCanceled. State is
 * shared through the Parse current user, Game.Instance login status, PlayerPrefs and the
 * Inspector-assigned UI references.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Threading.Tasks;
using Facebook;
using Facebook.MiniJSON;
using Parse;
using Wizards;

public class MainMenuUI : MonoBehaviour
{
	public GameObject AgentsApple = null;
	public GameObject AgentsGoogle = null;
	public GameObject MenuMap = null;
	public GameObject BuildButton = null;
	public UILabel BuildLabel = null;
	public GameObject FBLoginButton = null;
	public UILabel FBLoginLabel = null;
	public GameObject AchvButton = null;
	public UILabel PromoLabel = null;
	public GameObject TermsDialog = null;
	public UILabel TermsLabel = null;
	public GameObject AcceptButton = null;
	public UISprite AcceptImage = null;
	public UILabel AcceptLabel = null;
	public UIButtonScale AcceptScale = null;
	public UICheckbox AgreeCheckbox = null;
	public GameObject DeclineButton = null;
	public UIPanel PanelReview = null;
	public GameObject RateButton = null;
	public GameObject ReviewButton = null;
	public UIPanel PanelRegister = null;
	public UIInput RegisterEmail = null;
	public UIInput RegisterPassword = null;
	public UIInput RegisterConfirm = null;
	public UILabel RegisterErrorLabel = null;
	public GameObject RegisterButton = null;
	public GameObject RegisterSubmitButton = null;
	public UIPanel PanelRegisterFailed = null;
	public UILabel RegisterFailedLabel = null;
	public GameObject RedeemSubmitButton = null;
	public UIPanel RedeemPanel = null;
	public UIPanel RedeemWaitPanel = null;
	public UIInput RedeemCode = null;
	public UILabel RedeemErrorLabel = null;

	private string LatestBuild = string.Empty;
	private string TermsUrl = "http://wizards-game.example/terms";
	private string RateUrl = "market://details?id=com.example.wizards";

	/// <summary>
	/// Messages for the promo ticker. UpdatePromoScroll clears and rebuilds this list from Parse
	/// each time it runs, so entries added from outside are lost.
	/// </summary>
	public List<string> PromoMessageList = new List<string>();

	public MainMenuUI()
	{

	}

	void Awake()
	{
		string MapName = Game.Instance.MapName;
		MapName = (MapName == null) ? string.Empty : MapName;

		// Agents
		EnableAgents();

		// Check terms accepted.
		bool TermsAccepted = (PlayerPrefs.GetInt("BootSuccess", 0) != 0);
		// BootSuccess is written as 1 only by OnAcceptTermsClick, so the dialog reappears on every
		// launch until the player accepts.
		if (!TermsAccepted)
		{
			// Show dialog.
			TermsDialog.SetActive(true);
			// Accept starts greyed out; from here on OnAgreeTermsChanged makes its look follow the
			// checkbox.
			SetAcceptEnabled(false);

			// Register Accept button.
			if (AcceptButton)
			{
				UIEventListener.Get(AcceptButton).onClick += OnAcceptTermsClick;
			}

			// Register Accept agree checkbox.
			if (AgreeCheckbox)
			{
				AgreeCheckbox.onStateChange += OnAgreeTermsChanged;
			}

			// Register Decline button.
			if (DeclineButton)
			{
				UIEventListener.Get(DeclineButton).onClick += OnDeclineTermsClick;
			}

			// Register terms text.
			if (TermsLabel)
			{
				UIEventListener.Get(TermsLabel.gameObject).onClick += OnTermsClick;
			}
		}
	}

	// Use this for initialization
	void Start()
	{
		// Set time scale.
		Time.timeScale = 1.0f;

		// Analytics
		Analytics.InitAnalytics();
		
		// Check achievements button
		if (AchvButton)
		{
			UIEventListener.Get(AchvButton).onClick += OnAchvButtonClick;
		}

		// Achievements
		Achievement.InitAchievements();
		
		// Fix potential issues where the default mic input can mute speakers
		SpeakerFix.ForceToSpeaker();

		// Hide FB login button
		if (FBLoginButton)
		{
			FBLoginButton.SetActive(false);
		}

		// Clear promo scroll text.
		if (PromoLabel)
		{
			PromoLabel.text = string.Empty;
		}

		// Setup FB.
		FB.Init(SetFBInit, OnFBHideUnity);

		// Display current build
		if (BuildLabel)
		{
			BuildLabel.text = string.Format("Build: {0}", BundleVersion.Value);
		}
		
		// Check build button
		if (BuildButton)
		{
			BuildButton.gameObject.SetActive(false);
			UIEventListener.Get(BuildButton.gameObject).onClick += OnUpdateBuildClick;
		}

		// Register rate button.
		if (RateButton)
		{
			UIEventListener.Get(RateButton).onClick += OnRateClick;
		}

		// Review button.
		if (ReviewButton)
		{
			// The review entry is shown only once the ReviewTutorial is marked complete in the
			// save data.
			ReviewButton.SetActive(GameSave.Instance.GetTutorialComplete("ReviewTutorial"));
		}

		// Register button.
		if (RegisterButton)
		{
			UIEventListener.Get(RegisterButton).onClick += OnRegisterClick;
		}

		// Submit register button.
		if (RegisterSubmitButton)
		{
			UIEventListener.Get(RegisterSubmitButton).onClick += OnRegisterSubmitClick;
		}

		// Submit redeem button.
		if (RedeemSubmitButton)
		{
			UIEventListener.Get(RedeemSubmitButton).onClick += OnRedeemSubmitClick;
		}

		// Try select level in map.
		SetSelectedMapIcon("SnowForest");
		// Both forest maps get their continue level highlighted. ProcessPanelRequest then
		// highlights again for the saved panel name, which may repeat one of these.
		SetSelectedMapIcon("DarkForest");

		// Set start panel.
		StartCoroutine(ProcessPanelRequest());
	}

	/// <summary>
	/// Unity calls OnEnable before Start on first activation and again on every re-enable; resuming
	/// from a pause (Paused false) repeats the same check.
	/// </summary>
	void OnEnable()
	{
		// Check for build.
		if (BuildButton)
		{
			StartCoroutine(CheckForNewBuild());
		}
	}

	void OnApplicationPause(bool Paused)
	{
		if (!Paused)
		{
			StartCoroutine(CheckForNewBuild());
		}
	}

	/// <summary>
	/// Only the Google agents object is switched on; AgentsApple is left in its scene state.
	/// </summary>
	void EnableAgents()
	{
		if (AgentsGoogle)
		{
			AgentsGoogle.SetActive(true);
		}
	}

	/// <summary>
	/// Passed to FB.Init as its init callback, so all of this waits until the SDK is ready; the
	/// login button, hidden in Start, is revealed only here.
	/// </summary>
	void SetFBInit()
	{
		// Register events.
		StartCoroutine(UpdatePromoScroll());
		Game.Instance.OnFBLoginStatusChanged += OnFBLoginStatusChanged;

		// Show login buttons.
		if (FBLoginButton)
		{
			FBLoginButton.SetActive(true);
			UIEventListener.Get(FBLoginButton).onClick += OnFBLoginButton;
		}

		// Check logged in.
		if (FB.IsLoggedIn)
		{
			// Login with parse.
			Game.Instance.SetFBLoginStatus(true);
			// A Facebook session left from an earlier run skips the login dialog and goes straight
			// to the Parse login.
			StartCoroutine(ParseLogin());
		}
		else
		{
			// Set logged out.
			Game.Instance.SetFBLoginStatus(false);
		}
	}

	void OnFBHideUnity(bool IsGameShown)
	{
	}

	void OnFBLoginStatusChanged()
	{
		if (FBLoginLabel)
		{
			FBLoginLabel.text = Game.Instance.FBLoggedIn ? "Logout" : "Login";
		}
	}

	/// <summary>
	/// One button toggles both ways. When logged in it ends both the Facebook and the Parse
	/// session; otherwise it asks Facebook to log in with the email permission.
	/// </summary>
	void OnFBLoginButton(GameObject GameObj)
	{
		if (FB.IsLoggedIn)
		{
			ParseFBLogout();
		}
		else
		{
			FB.Login("email", OnFBLoginCallback);
		}
	}

	/// <summary>
	/// Login status is set before the Parse login starts, so it reflects Facebook alone, not
	/// whether the Parse login later succeeds.
	/// </summary>
	void OnFBLoginCallback(FBResult Result)
	{
		if (FB.IsLoggedIn)
		{
			Game.Instance.SetFBLoginStatus(true);
			StartCoroutine(ParseLogin());
		}
		else
		{
			// Result.Error contains the error
			Game.Instance.SetFBLoginStatus(false);
		}
	}
	
	void OnFBPermissionsCallback(FBResult Result)
	{
		var dict = Json.Deserialize(Result.Text) as Dictionary<string, object>;
	}

	/// <summary>
	/// Handles the /me request made in ParseLogin. An error ends both sessions; otherwise the email
	/// field, when present, is copied onto the Parse user.
	/// </summary>
	void OnFBMeCallback(FBResult Result)
	{
		if (!string.IsNullOrEmpty(Result.Error))
		{
			ParseFBLogout();
		}
		else
		{
			var dict = Json.Deserialize(Result.Text) as Dictionary<string, object>;

			if (dict.ContainsKey("email"))
			{
				StartCoroutine(ParseSaveEmail(dict["email"] as string));
			}
		}
	}

	/// <summary>
	/// Links the Facebook session to a Parse user, polling once per frame. If LogInAsync fails,
	/// CurrentUser stays null and the /me and promo code requests below are skipped.
	/// </summary>
	IEnumerator ParseLogin()
	{
		// Check facebook logged in but parse is NOT.
		if (FB.IsLoggedIn)
		{
			// Check parse current user NOT logged in.
			if (ParseUser.CurrentUser == null)
			{
				// Try parse login facebook user.
				var LoginTask = ParseFacebookUtils.LogInAsync(FB.UserId, FB.AccessToken, System.DateTime.Now);
				while (!LoginTask.IsCompleted)
				{
					yield return null;
				}
			}

			if (ParseUser.CurrentUser != null)
			{
				// Get info from the facebook api.
				FB.API("/me", HttpMethod.GET, OnFBMeCallback);

				// Get associated promo codes.
				StartCoroutine(QueryPromoCodes());
			}
		}
	}

	/// <summary>
	/// Login status is set false only after the logout task finishes, whether it succeeded or not.
	/// </summary>
	IEnumerator ParseLogout()
	{
		var LogoutTask = ParseUser.LogOutAsync();
		while (!LogoutTask.IsCompleted)
		{
			yield return null;
		}

		Game.Instance.SetFBLoginStatus(false);
	}

	/// <summary>
	/// The Facebook logout is immediate while the Parse logout runs as a coroutine, so for a few
	/// frames Parse can still report a current user.
	/// </summary>
	void ParseFBLogout()
	{
		FB.Logout();
		StartCoroutine(ParseLogout());
	}

	/// <summary>
	/// SaveAsync is started but never awaited, so this coroutine ends after one frame whatever the
	/// save result.
	/// </summary>
	IEnumerator ParseSaveEmail(string Email)
	{
		ParseUser User = ParseUser.CurrentUser;
		if (User != null && !string.IsNullOrEmpty(Email))
		{
			User["email"] = Email;

			// Check key dirty.
			if (User.IsKeyDirty("email"))
			{
				User.SaveAsync();
			}
		}
		yield return null;
	}

	void SetSelectedMapIcon(string MapName)
	{
		// GetContinueLevelIdx is compared one-based against MapIconUI.LevelID. For example, index
		// 2 selects the icon with LevelID 3, and index -1 gives 0, which skips the search.
		int LevelID = GameSave.Instance.GetContinueLevelIdx(MapName) + 1;
		if (LevelID > 0 && MenuMap)
		{
			// Passing true includes inactive icons, so a level on a hidden part of the map can
			// still be selected; only the first matching icon is forced.
			MapIconUI[] Icons = MenuMap.GetComponentsInChildren<MapIconUI>(true);
			foreach (MapIconUI Icon in Icons)
			{
				if (Icon.LevelID == LevelID && Icon.MapName == MapName)
				{
					Icon.ForceSelected();
					break;
				}
			}
		}
	}

	IEnumerator ProcessPanelRequest()
	{
		// Select current level in map.
		SetSelectedMapIcon(GameSave.Instance.MainMenuPanel);

		// Wait for hud.
		while (!Game.Instance.Hud)
		{
			yield return null;
		}

		// Set hud.
		HudUI Hud = Game.Instance.Hud;
		// The HUD is created elsewhere and may not exist yet when Start runs, hence the per-frame
		// wait; once found it is handed this menu's map object.
		Hud.MenuMap = MenuMap;

		// Parse panels.
		switch (GameSave.Instance.MainMenuPanel)
		{
		// Store opens the inventory menu, while LevelSelect and both forest names open the map;
		// any other value opens nothing.
		case "Store":
			Hud.OpenMenu(HudUI.MenuType.Inventory);
			break;

		case "LevelSelect":
			Hud.OpenMenu(HudUI.MenuType.Map);
			break;

		case "DarkForest":
			Hud.OpenMenu(HudUI.MenuType.Map);
			break;

		case "SnowForest":
			Hud.OpenMenu(HudUI.MenuType.Map);
			break;
		}
	}

	/// <summary>
	/// Ticks both checkboxes, skipping nulls, then refreshes every UIPanel under this object,
	/// inactive ones included, so the new state is redrawn.
	/// </summary>
	IEnumerator ActivateCheckboxes(UICheckbox CheckA, UICheckbox CheckB)
	{
		if (CheckA)
		{
			CheckA.isChecked = true;
		}

		if (CheckB)
		{
			CheckB.isChecked = true;
		}

		// Parent panels need to be refreshed.
		UIPanel[] AllPanels = gameObject.GetComponentsInChildren<UIPanel>(true);
		foreach (UIPanel Panel in AllPanels)
		{
			Panel.Refresh();
		}
		yield return null;
	}

	/// <summary>
	/// Uses the same HUD wait as ProcessPanelRequest, then opens the inventory menu.
	/// </summary>
	IEnumerator OpenStore()
	{
		while (!Game.Instance.Hud)
		{
			yield return null;
		}

		// Open inventory menu.
		Game.Instance.Hud.OpenMenu(HudUI.MenuType.Inventory);
	}

	IEnumerator CheckForNewBuild()
	{
		yield return null;
	}

	void OnUpdateBuildClick(GameObject GameObj)
	{
		// Opens a link only when BundleVersion returns a non-empty URL for LatestBuild.
		string UpdateURL = BundleVersion.GetUpdateURL(LatestBuild);
		if (!string.IsNullOrEmpty(UpdateURL))
		{
			Application.OpenURL(UpdateURL);
		}
	}
	
	void OnAchvButtonClick(GameObject GameObj)
	{
		Achievement.ShowAchievements();
	}

	/// <summary>
	/// Started from SetFBInit, so the ticker runs only after Facebook has initialised, and it keeps
	/// running for as long as PromoLabel exists.
	/// </summary>
	IEnumerator UpdatePromoScroll()
	{
		// Only PromoScroll rows flagged enabled are fetched; polling the task each frame keeps the
		// main thread running while the query is in flight.
		var Query = ParseObject.GetQuery("PromoScroll").WhereEqualTo("enabled", true);
		var QueryTask = Query.FindAsync();
		while (!QueryTask.IsCompleted)
		{
			yield return null;
		}

		// Clear list.
		PromoMessageList.Clear();

		// Process results.
		if (!QueryTask.IsCanceled && !QueryTask.IsFaulted)
		{
			// A faulted or canceled query leaves the list empty instead of throwing, and the code
			// falls through to the default message below.
			foreach (ParseObject Promo in QueryTask.Result)
			{
				string Message = Promo.Get<string>("message");
				if (!string.IsNullOrEmpty(Message))
				{
					PromoMessageList.Add(Message);
				}
			}
		}

		// Check empty.
		if (PromoMessageList.Count < 1)
		{
			// The fallback guarantees at least one message, so the modulo below never divides by
			// zero.
			PromoMessageList.Add("Stay tuned for exciting new updates!!");
		}

		// Shuffle.
		PromoMessageList.Shuffle();

		int Idx = 0;
		// The loop stops once PromoLabel is destroyed, because Unity's null check then fails;
		// until then each message stays up for 60 seconds.
		while (PromoLabel && (PromoMessageList.Count > 0))
		{
			PromoLabel.text = PromoMessageList[Idx];
			// Advances and wraps: with three messages, Idx runs 0, 1, 2, 0.
			Idx = (++Idx % PromoMessageList.Count);
			yield return new WaitForSeconds(60);
		}
	}
	
	/// <summary>
	/// Changes only the look and the press-scale effect of Accept; the real gate is the checkbox
	/// test in OnAcceptTermsClick.
	/// </summary>
	void SetAcceptEnabled(bool Enabled)
	{
		// Set visuals.
		Color NewColor = Enabled ? Color.white : Color.gray;
		if (AcceptImage) { AcceptImage.color = NewColor; }
		if (AcceptLabel) { AcceptLabel.color = NewColor; }
		
		// Set normal scale.
		if (AcceptScale) { AcceptScale.enabled = Enabled; }
	}

	void OnAcceptTermsClick(GameObject GameObj)
	{
		// Clicks made while the box is unticked are ignored, even though the button still receives
		// them.
		if (AgreeCheckbox && AgreeCheckbox.isChecked)
		{
			// Perform welcome stuff.
			PlayerPrefs.SetInt("BootSuccess", 1);
			// Saved at once instead of waiting for Unity to write PlayerPrefs on exit, so a crash
			// does not bring the dialog back.
			PlayerPrefs.Save();

			// Close dialog.
			TermsDialog.SetActive(false);
		}
	}

	void OnDeclineTermsClick(GameObject GameObj)
	{
		// Declining quits the app; Application.Quit does nothing in the editor.
		Application.Quit();
	}
	
	void OnTermsClick(GameObject GameObj)
	{
		Application.OpenURL(TermsUrl);
	}

	void OnAgreeTermsChanged(bool Value)
	{
		SetAcceptEnabled(Value);
	}

	void OnRateClick(GameObject GameObj)
	{
		// The review panel closes as soon as the store link opens; nothing checks whether a rating
		// was left.
		Application.OpenURL(RateUrl);

		// Close review panel.
		if (PanelReview)
		{
			PanelReview.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Greys every sprite and label under the submit button and switches its collider, which is
	/// what actually blocks clicks; the button object itself stays active.
	/// </summary>
	void SetRegisterSubmitState(bool Enable)
	{
		Color NewColor = Enable ? Color.white : Color.gray;
		if (RegisterSubmitButton)
		{
			UISprite[] Sprites = RegisterSubmitButton.GetComponentsInChildren<UISprite>();
			foreach (UISprite Sprite in Sprites)
			{
				Sprite.color = NewColor;
			}

			UILabel[] Labels = RegisterSubmitButton.GetComponentsInChildren<UILabel>();
			foreach (UILabel Label in Labels)
			{
				Label.color = NewColor;
			}

			Collider Col = RegisterSubmitButton.GetComponent<Collider>();
			if (Col)
			{
				Col.enabled = Enable;
			}
		}
	}

	void OnRegisterClick(GameObject GameObj)
	{
	}

	/// <summary>
	/// ValidateInput writes its own error message, so only valid input starts a registration
	/// attempt.
	/// </summary>
	void OnRegisterSubmitClick(GameObject GameObj)
	{
		if (ValidateInput())
		{
			StartCoroutine(TryRegister());
		}
	}

	/// <summary>
	/// Accepts any text that is non-empty, has no spaces and contains @. For example, a@b passes
	/// and "a b@c" fails.
	/// </summary>
	bool IsValidEmail(string Text)
	{
		if (string.IsNullOrEmpty(Text))
		{
			return false;
		}

		if (Text.Contains(" "))
		{
			return false;
		}

		return Text.Contains("@");
	}

	/// <summary>
	/// Checks run in order and stop at the first failure, so only one message shows at a time; a
	/// cleared label means all three checks passed.
	/// </summary>
	bool ValidateInput()
	{
		// Check email.
		if (!IsValidEmail(RegisterEmail.text))
		{
			RegisterErrorLabel.text = "You must enter a valid email address!";
			return false;
		}

		// Check password exists.
		if (string.IsNullOrEmpty(RegisterPassword.text))
		{
			RegisterErrorLabel.text = "You must enter a password!";
			return false;
		}

		// Check passwords match.
		if (RegisterPassword.text != RegisterConfirm.text)
		{
			RegisterErrorLabel.text = "Passwords don't match!";
			return false;
		}

		// Clear error label.
		RegisterErrorLabel.text = string.Empty;
		return true;
	}

	/// <summary>
	/// The failure message appears only when the failed panel is assigned.
	/// </summary>
	void ShowRegisterFailed(string Message)
	{
		if (PanelRegisterFailed)
		{
			// Show panel.
			PanelRegisterFailed.gameObject.SetActive(true);

			// Set error.
			RegisterFailedLabel.text = Message;
		}
	}

	/// <summary>
	/// The email serves as both username and email: an existing username means log in, otherwise
	/// sign up. The submit button stays disabled after success and is re-enabled only after a
	/// failure.
	/// </summary>
	IEnumerator TryRegister()
	{
		string Email = RegisterEmail.text;
		string Password = RegisterPassword.text;

		// Disable register.
		SetRegisterSubmitState(false);

		LogParseUser(ParseUser.CurrentUser);

		// If logged in, log out.
		ParseUser.LogOut();

		LogParseUser(ParseUser.CurrentUser);

		// Try find existing user.
		ParseUser User = null;
		// The lookup runs after the logout above, so it is an unauthenticated query by username.
		var FindUserTask = ParseUser.Query.WhereEqualTo ("username", Email).FirstOrDefaultAsync();
		while (!FindUserTask.IsCompleted)
		{
			yield return null;
		}

		// Reading Result on a faulted task throws AggregateException. It is caught and logged,
		// User stays null, and the code falls through to the sign-up branch.
		try
		{
			// Debugging.
			LogParseTask(FindUserTask, "FindUserTask");
			LogParseUser(FindUserTask.Result);
			User = FindUserTask.Result;
		}
		catch (System.AggregateException Ae)
		{
			Debug.Log (string.Format ("<color=red>Caught Exception: {0}</color>", Ae.Message));
			foreach (System.Exception InnerEx in Ae.InnerExceptions)
			{
				ParseException ParseEx = InnerEx as ParseException;
				if (ParseEx != null)
				{
					Debug.Log(string.Format("<color=red>ParseEx={0} | {1}</color>", ParseEx.Code, ParseEx.Message));
				}
			}
		}

		// Check user exists.
		if (User != null)
		{
			// Try login.
			var LoginTask = ParseUser.LogInAsync(Email, Password);
			while (!LoginTask.IsCompleted)
			{
				yield return null;
			}

			if (LoginTask.IsFaulted)
			{
				ShowRegisterFailed("Failed to login!  Check that you entered your password correctly.");

				// User Login failed, check the error to see if it's
				// a failure due to an unverified email or an invalid login
				// Depending on your application, a user could exist
				// but the email isn't verified
				SetRegisterSubmitState(true);
			}
			else
			{
				// User is now successfully logged in
				CloseRegisterPanel();
			}
		}
		else
		{
			// Try register.
			User = new ParseUser()
			{
				Username = Email,
				Password = Password,
				Email = Email
			};

			var SignUpTask = User.SignUpAsync();
			while (!SignUpTask.IsCompleted)
			{
				yield return null;
			}

			if (SignUpTask.IsFaulted)
			{
				ShowRegisterFailed("Failed to register!");
				
				// User Login failed, check the error to see if it's
				// a failure due to an unverified email or an invalid login
				// Depending on your application, a user could exist
				// but the email isn't verified
				SetRegisterSubmitState(true);
			}
			else
			{
				// The current user is now set to user.
				CloseRegisterPanel();
			}
		}
	}

	/// <summary>
	/// Hides the register panel, then re-checks the current user against the server to decide the
	/// register button's state.
	/// </summary>
	void CloseRegisterPanel()
	{
		if (PanelRegister)
		{
			// Close panel no matter what.
			PanelRegister.gameObject.SetActive(false);
		}

		// Show maybe.
		CheckShowRegisterButton();
	}

	/// <summary>
	/// With no current user the button is shown at once; otherwise the decision waits for
	/// CheckRegisterUser.
	/// </summary>
	void CheckShowRegisterButton()
	{
		// Check current user.
		if (ParseUser.CurrentUser != null)
		{
			// Check username against server.
			string Name = ParseUser.CurrentUser.Email;
			// The user's Email works as the lookup key because TryRegister stores that same value
			// as the username.
			StartCoroutine(CheckRegisterUser(Name));
		}
		else if (RegisterButton)
		{
			RegisterButton.SetActive(true);
		}
	}

	private IEnumerator CheckRegisterUser(string Name)
	{
		var FindTask = ParseUser.Query.WhereEqualTo("username", Name).FirstOrDefaultAsync();
		while (!FindTask.IsCompleted)
		{
			yield return null;
		}

		// A failed lookup leaves both the button and the session unchanged.
		if (FindTask.IsFaulted || FindTask.IsCanceled)
		{
			LogParseTask(FindTask, "FindTask");
			yield break;
		}

		// A missing server record logs the local user out; the button ends up active only when the
		// record was found.
		bool ShowRegisterButton = (FindTask.Result != null);
		if (!ShowRegisterButton)
		{
			ParseUser.LogOut();
		}

		// Show register button.
		if (RegisterButton)
		{
			RegisterButton.SetActive(ShowRegisterButton);
		}

		LogParseUser(ParseUser.CurrentUser);
	}

	/// <summary>
	/// Logs the task's flags and each inner exception, with the Parse error code when there is one;
	/// a null task logs nothing.
	/// </summary>
	void LogParseTask(Task Task, string TaskName = "")
	{
		if (Task != null)
		{
			if (string.IsNullOrEmpty(TaskName))
			{
				TaskName = "Task";
			}
			Debug.Log(string.Format ("<color=yellow>{0}.IsCanceled={1}</color>", TaskName, Task.IsCanceled));
			Debug.Log(string.Format ("<color=yellow>{0}.IsCompleted={1}</color>", TaskName, Task.IsCompleted));
			Debug.Log(string.Format ("<color=red>{0}.IsFaulted={1}</color>", TaskName, Task.IsFaulted));

			// Check exception.
			if (Task.Exception != null)
			{
				foreach (System.Exception Ex in Task.Exception.InnerExceptions)
				{
					ParseException ParseEx = Ex as ParseException;
					if (ParseEx != null)
					{
						Debug.Log(string.Format ("<color=red>{0}.Exception={1} | {2}</color>", TaskName, ParseEx.Code, ParseEx.Message));
					}
					else
					{
						Debug.Log(string.Format ("<color=red>{0}.Exception={1}</color>", TaskName, Ex.Message));
					}
				}
			}
		}
	}

	/// <summary>
	/// Logs the user's identity fields and every stored key, or one red line for a null user.
	/// </summary>
	void LogParseUser(ParseUser User)
	{
		if (User != null)
		{
			Debug.Log(string.Format("<color=yellow>User={0}</color>", User.Username));
			Debug.Log(string.Format("<color=yellow>User.ObjectId={0}</color>", User.ObjectId));
			Debug.Log(string.Format("<color=yellow>User.IsDataAvailable={0}</color>", User.IsDataAvailable));
			Debug.Log(string.Format("<color=yellow>User.IsAuthenticated={0}</color>", User.IsAuthenticated));
			foreach (string Key in User.Keys)
			{
				Debug.Log(string.Format("<color=yellow>User[{0}]={1}</color>", Key, User[Key]));
			}
		}
		else
		{
			Debug.Log(string.Format("<color=red>User=null</color>"));
		}
	}

	/// <summary>
	/// Derives a check character from a three-character section. It folds three positions into
	/// CheckIdx, multiplying by 19 at each step, then keeps the low five bits to pick one of the 32
	/// characters in Digits.
	/// </summary>
	string CheckDigit(string Str, int CheckIdx)
	{
		const string Digits = "0123456789ABCDEFGHJKLMNPQRTUVWXY";

		for (int Idx = 0; Idx < 3; Idx++)
		{
			// IndexOf returns -1 when the character is absent, and that -1 still feeds the sum.
			int DigitIdx = Str.IndexOf(Digits[Idx]);
			CheckIdx = (CheckIdx * 19) + DigitIdx;
		}

		// Worked example: CheckIdx 1 with a Str holding none of 0, 1 or 2 gives 18, then 341, then
		// 6478, and 6478 & 31 = 14, which is E.
		return Digits[(CheckIdx & 0x1F)].ToString();
	}

	/// <summary>
	/// Translates characters one by one: a character found in Search becomes the character at the
	/// same index in Replace, and others pass through. With OIZS and 0125, SOIL becomes 501L.
	/// </summary>
	string ChrTran(string Search, string Replace, string Source)
	{
		var Buffer = new System.Text.StringBuilder(Source.Length);
		char c;
		for (int i = 0; i < Source.Length; i++)
		{
			c = Source[i];
			int SearchIdx = Search.IndexOf(c);      // Find c in the list of search characters.
			if (SearchIdx == -1)
			{
				// This is not a search character.
				Buffer.Append(c);
			}
			else
			{
				// Search characters with no counterpart in Replace are dropped from the output.
				if(SearchIdx < Replace.Length)
					Buffer.Append(Replace[SearchIdx]);
			}
		}

		return Buffer.ToString();
	}

	/// <summary>
	/// Normalises a typed code: uppercase, strip everything but letters and digits, map the
	/// look-alikes O, I, Z, S to 0, 1, 2, 5, split into groups of four, and verify each group's
	/// fourth character.
	/// </summary>
	string ValidateCode(string Code, int Parts = 3)
	{
		Code = Code.ToUpper();
		var removeInvalidCharacters = new Regex("[^0-9A-Z]+");
		Code = removeInvalidCharacters.Replace(Code, string.Empty);
		Code = ChrTran("OIZS", "0125", Code);
		var regexObj = new Regex("([0-9A-Z]{4})");
		// Matches are non-overlapping runs of four, so leftover characters that do not fill a
		// group are ignored; for example, 13 characters still yield three groups.
		List<string> CheckList = regexObj.Matches(Code).Cast<Match>().Select(match => match.Value).ToList();
		if(CheckList.Count != Parts)
			return null;
		for(int i = 0; i < CheckList.Count; ++i)
		{
			// Check digits.
			string Section = CheckList[i].Substring(0, 3);
			string CheckChar = CheckList[i].Substring(3, 1);

			// Group i is checked with seed i + 1, so the same three characters need a different
			// check character in each position.
			if(CheckDigit(Section, i + 1).Equals(CheckChar) == false)
				return null;
		}

		// Returns the dashed form, such as ABCD-EFGH-JKLM, or null when any check fails.
		return string.Join("-", CheckList.ToArray());
	}

	/// <summary>
	/// The code is normalised before the login check, so Code is set on every path, but the login
	/// error wins when both checks fail.
	/// </summary>
	bool ValidateRedeemInput(out string Code)
	{
		Code = ValidateCode(RedeemCode.text);

		// Check if logged in.
		if (ParseUser.CurrentUser == null)
		{
			RedeemErrorLabel.text = "You must be logged in to redeem a code!";
			return false;
		}

		if(string.IsNullOrEmpty(Code))
		{
			RedeemErrorLabel.text = "You must enter a valid code!";
			return false;
		}

		RedeemErrorLabel.text = string.Empty;
		return true;
	}

	void OnRedeemSubmitClick(GameObject GameObj)
	{
		string Code;
		if (ValidateRedeemInput(out Code))
		{
			StartCoroutine(TryRedeemCode(Code));
		}
	}

	/// <summary>
	/// The wait panel covers the whole exchange; on failure the redeem panel stays open and only
	/// the wait panel is hidden.
	/// </summary>
	IEnumerator TryRedeemCode(string Code)
	{
		SetPanelVisible(RedeemWaitPanel, true);

		// Call cloud function.
		var Params = new Dictionary<string, object>
		{
			{ "code", Code }
		};
		var RedeemTask = ParseCloud.CallFunctionAsync<string>("redeemCode", Params);
		while (!RedeemTask.IsCompleted)
		{
			yield return null;
		}

		// Check errors.
		bool Success = !RedeemTask.IsFaulted && !RedeemTask.IsCanceled && RedeemTask.Result != null && RedeemTask.Result.StartsWith("Success");
		if (Success)
		{
			SetPanelVisible(RedeemPanel, false);

			// Get associated promo codes.
			yield return StartCoroutine(QueryPromoCodes());
		}

		SetPanelVisible(RedeemWaitPanel, false);
	}

	/// <summary>
	/// Asks the myCodes cloud function for the user's codes and unlocks each by its type field. It
	/// runs after the Parse login and after each successful redeem, so a type already unlocked may
	/// be passed again.
	/// </summary>
	IEnumerator QueryPromoCodes()
	{
		var QueryTask = ParseCloud.CallFunctionAsync<object>("myCodes", null);
		while (!QueryTask.IsCompleted)
		{
			yield return null;
		}
		
		// Check errors.
		if (!QueryTask.IsFaulted && !QueryTask.IsCanceled)
		{
			var Results = QueryTask.Result as System.Collections.IEnumerable;
			foreach (ParseObject Obj in Results)
			{
				// Unlock code.
				if (Obj.ContainsKey("type"))
				{
					Game.Instance.TryUnlockCode(Obj.Get<string>("type"));
				}
			}
		}
	}

	/// <summary>
	/// Shows or hides a panel only when one is assigned.
	/// </summary>
	void SetPanelVisible(UIPanel Panel, bool Visible)
	{
		if (Panel)
		{
			Panel.gameObject.SetActive(Visible);
		}
	}
}
