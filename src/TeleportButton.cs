/*
 * Runs the castle teleport: a click starts a countdown from the configured duration, and a later
 * click during the countdown opens a modal dialog that can close, speed up or cancel it. Update
 * shows the button once teleporting is possible and mirrors earned stars. It starts the teleport
 * automatically on its win conditions and ticks the timer. When the timer reaches zero it
 * teleports the castle and, after the end effect finishes in real time, pauses the game and shows
 * the game-over UI. TeleportStarted on Game is the shared flag that tells whether a teleport is
 * under way.
 */
using UnityEngine;
using System.Collections;

public class TeleportButton : MonoBehaviour 
{
	public GameObject TeleportUI;
	public string SpriteNameStar;
	public string SpriteNameStarEmpty;
	public UISprite Star01;
	public UISprite Star02;
	public UISprite Star03;
	public UILabel CountdownLabel;
	public TeleportDialog ModalDialog;
	public UISprite BackgroundActive;

	/// <summary>
	/// -1 means no countdown. Any value above zero is counting down.
	/// </summary>
	private float TeleportTimer = -1f;
	/// <summary>
	/// Speed factor for the countdown: 1 normally, or the expedite multiplier after a paid
	/// speed-up.
	/// </summary>
	private float TeleportTimerMult = 1f;
	/// <summary>
	/// Cached star count, so sprites are only refreshed when Game.StarsEarned changes.
	/// </summary>
	private int TeleportStars = 0;
	private GameObject TeleportStartEffect = null;
	private GameObject TeleportEndEffect = null;
	/// <summary>
	/// Nothing here resets these flags, so each star notice plays at most once for this component.
	/// </summary>
	private bool PlayedStarSound01 = false;
	private bool PlayedStarSound02 = false;
	private bool PlayedStarSound03 = false;

	void Awake() 
	{
		CountdownLabel.text = string.Empty;

		SetStarSprite(Star01, false);
		SetStarSprite(Star02, false);
		SetStarSprite(Star03, false);

		TeleportUI.SetActive(false);
		UIEventListener.Get(TeleportUI).onClick += OnTeleportClick;

		if (ModalDialog)
		{
			ModalDialog.OnTeleportClosed += OnTeleportClosed;
			ModalDialog.OnTeleportExpedited += OnTeleportExpedited;
			ModalDialog.OnTeleportStopped += OnTeleportStopped;
		}
	}
	
	/// <summary>
	/// Once a teleport has started, a click only opens the dialog and pauses, and only while the
	/// countdown runs and the dialog is hidden. Otherwise the click starts the countdown and spawns
	/// the start effect at the castle.
	/// </summary>
	void OnTeleportClick(GameObject GameObj) 
	{
		if (Game.Instance.TeleportStarted)
		{
			// New UI
			if (ModalDialog && TeleportTimer > 0 && !ModalDialog.gameObject.activeSelf)
			{
				ModalDialog.gameObject.SetActive(true);
				Game.Instance.SetPaused(true, gameObject);
			}
		}
		else
		{
			AudioController.Play("TeleportButton");
			TeleportTimer = Game.Instance.Settings.TeleportDuration;

			TeleportTimerMult = 1f;
			// Shows whole seconds, for example 7.9 shows "7".
			CountdownLabel.text = string.Format("{0}", (int)TeleportTimer);
			Game.Instance.TeleportStarted = true;
			
			Castle Cas = Game.Instance.CastleObject.GetComponentInChildren<Castle>();
			if (Cas && Cas.TeleportStartPrefab)
			{
				Transform T = Game.Instance.CastleObject.transform;
				TeleportStartEffect = Instantiate(Cas.TeleportStartPrefab, T.position, T.rotation) as GameObject;
			}

			if (BackgroundActive)
			{
				BackgroundActive.gameObject.SetActive(true);
			}
		}
	}

	void OnTeleportClosed()
	{
		ModalDialog.gameObject.SetActive(false);
		Game.Instance.SetPaused(false, gameObject);

		if (BackgroundActive)
		{
			BackgroundActive.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Closes the dialog but leaves the countdown running at the faster multiplier.
	/// </summary>
	void OnTeleportExpedited()
	{
		ModalDialog.gameObject.SetActive(false);
		Game.Instance.SetPaused(false, gameObject);

		TeleportTimerMult = Game.Instance.Settings.TeleportExpediteMult;
	}

	/// <summary>
	/// Clearing TeleportStarted lets the next click start a fresh countdown. Effects are stopped
	/// and left to destroy themselves once their particles finish.
	/// </summary>
	void OnTeleportStopped()
	{
		ModalDialog.gameObject.SetActive(false);
		Game.Instance.SetPaused(false, gameObject);

		TeleportTimer = -1f;
		CountdownLabel.text = string.Empty;

		// Ops, let's reset this!
		Game.Instance.TeleportStarted = false;
		if (TeleportStartEffect)
		{
			Game.Instance.StopAllParticles(TeleportStartEffect);
			TimedDestroy Des = TeleportStartEffect.AddComponent<TimedDestroy>();
			Des.WaitForParticles = true;
			TeleportStartEffect = null;
		}
		if (TeleportEndEffect)
		{
			Game.Instance.StopAllParticles(TeleportEndEffect);
			TimedDestroy Des = TeleportEndEffect.AddComponent<TimedDestroy>();
			Des.WaitForParticles = true;
			TeleportEndEffect = null;
		}

		if (BackgroundActive)
		{
			BackgroundActive.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Uses the same path as a click, so during a countdown this opens the dialog rather than
	/// restarting.
	/// </summary>
	public void ForceTeleport()
	{
		OnTeleportClick(gameObject);
	}
	
	void Update()
	{
		if (Game.Instance.CanTeleport)
		{
			if (!TeleportUI.activeSelf)
			{
				Castle Cas = Game.Instance.CastleObject ? Game.Instance.CastleObject.GetComponentInChildren<Castle>() : null;
				if (Cas && Cas.TeleportReadyObject)
				    Cas.TeleportReadyObject.SetActive(true);

				TeleportUI.SetActive(true);
			}

			if (TeleportStars != Game.Instance.StarsEarned)
			{
				TeleportStars = Game.Instance.StarsEarned;

				SetStarSprite(Star01, TeleportStars >= 1);
				SetStarSprite(Star02, TeleportStars >= 2);
				SetStarSprite(Star03, TeleportStars >= 3);
			}

			// Play sounds
			if (TeleportStars == 1 && !PlayedStarSound01)
			{
				AudioController.Play("TeleportSingleStarNotice");
				PlayedStarSound01 = true;
			}
			if (TeleportStars == 2 && !PlayedStarSound02)
			{
				AudioController.Play("TeleportSingleStarNotice");
				PlayedStarSound02 = true;
			}
			if (TeleportStars == 3 && !PlayedStarSound03)
			{
				AudioController.Play("TeleportSingleStarNotice");
				PlayedStarSound03 = true;
			}


			// Auto-starts the teleport when the dark wizard is killed on his level, or when three
			// stars are earned and the beast is killed.
			if (Game.Instance.DarkWizardLevel && Game.Instance.DarkWizardKilled && !Game.Instance.TeleportStarted)
			{
				OnTeleportClick(gameObject);
			}
			else if (TeleportStars >= 3 && Game.Instance.KilledBeast && !Game.Instance.TeleportStarted)
			{
				OnTeleportClick(gameObject);
			}
		}

		// The countdown advances only while unpaused, still running, the player has health, and
		// teleporting is allowed.
		if (!Game.Instance.Paused && TeleportTimer > 0 && Game.Instance.Health > 0 && Game.Instance.CanTeleport)
		{
			// Ticking!
			TeleportTimer = Mathf.Max(0f, TeleportTimer - Time.deltaTime * TeleportTimerMult);
			// Under one second it shows tenths, for example 0.37 shows ".3 ".
			if (TeleportTimer >= 1)
				CountdownLabel.text = string.Format("{0}", (int)TeleportTimer);
			else
				CountdownLabel.text = string.Format(".{0} ", (int)(TeleportTimer*10));

			// Scaling by the multiplier keeps about three real seconds of end effect. With a
			// multiplier of 2, the effect spawns when the timer drops below 6, and 6 at double
			// speed lasts 3 seconds.
			if (!TeleportEndEffect && TeleportTimer < (3f * TeleportTimerMult))
			{
				Game.Instance.StopAllParticles(TeleportStartEffect);
				Castle Cas = Game.Instance.CastleObject.GetComponentInChildren<Castle>();
				if (Cas && Cas.TeleportEndPrefab)
				{
					Transform Tran = Game.Instance.CastleObject.transform;
					TeleportEndEffect = Instantiate(Cas.TeleportEndPrefab, Tran.position, Tran.rotation) as GameObject;
				}
			}

			// The timer is clamped to 0, so this block runs once, because the outer check needs a
			// value above 0.
			if (TeleportTimer <= 0)
			{
				StartCoroutine(ShowEndScreen());

				Game.Instance.TeleportCastle();
				CountdownLabel.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Waits for the end effect to finish, then waits while the timer is above zero and the castle
	/// is active, and then pauses the game with the game-over UI and shows it.
	/// </summary>
	IEnumerator ShowEndScreen() 
	{
		yield return StartCoroutine(RealTimeParticles(TeleportEndEffect));
		while (TeleportTimer > 0 && Game.Instance.CastleObject.activeSelf)
			yield return null;

		Game.Instance.SetPaused(true, Game.Instance.GameOverUI);
		Game.Instance.GameOverUI.SetActive(true);
	}

	/// <summary>
	/// A null star is ignored. The sprite is set and resized only when its name actually changes.
	/// </summary>
	void SetStarSprite(UISprite Star, bool Earned)
	{
		if (Star)
		{
			string NewSpriteName = Earned ? SpriteNameStar : SpriteNameStarEmpty;;
			if (Star.spriteName != NewSpriteName)
			{
				Star.spriteName = NewSpriteName;
				Star.MakePixelPerfect();
			}
		}
	}

	/// <summary>
	/// Steps each particle system by real elapsed time, not game time, so the effect keeps playing
	/// while game time is scaled or stopped. The loop ends once no system is alive, and at once for
	/// a null object.
	/// </summary>
	IEnumerator RealTimeParticles(GameObject GameObj)
	{
		float LastRealTime = Time.realtimeSinceStartup;
		if (GameObj)
		{
			ParticleSystem[] ParticleSystems = GameObj.GetComponentsInChildren<ParticleSystem>();
			int NumAlive;
			do
			{
				yield return null;
				float RealDeltaTime = Time.realtimeSinceStartup - LastRealTime;
				LastRealTime = Time.realtimeSinceStartup;
				
				NumAlive = 0;
				foreach (ParticleSystem PS in ParticleSystems)
				{
					if (PS)
					{
						// A system counts as alive while it has particles or has not reached its
						// duration. Destroyed systems are skipped.
						if (PS.particleCount > 0 || PS.time < PS.duration)
						{
							// Advances only this system by the real-time delta, without children
							// and without restarting it.
							PS.Simulate(RealDeltaTime, false, false);
							NumAlive++;
						}
					}
				}
			} while (NumAlive > 0);
		}
	}
}
