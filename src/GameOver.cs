/*
 * Shows the end-of-level screen: on Start it captures the stars earned, ends the level in Game,
 * and fills the kill, coin, time and result labels, playing the win or lose sound when the
 * settings name one. The Next button first acts as Skip, stopping the star coin particles, and
 * loads the next level on the second click. OnMessagePosted grants share bonus coins.
 */
using UnityEngine;
using System.Collections;

using System.Collections;
using System.Collections.Generic;

public class GameOver : MonoBehaviour
{
	public UICheckbox StarCheck01;
	public UICheckbox StarCheck02;
	public UICheckbox StarCheck03;
	public UICheckbox StarCheck04;
	public GameObject StarCoins01;
	public GameObject StarCoins02;
	public GameObject StarCoins03;
	public UILabel KilledLabel;
	public UILabel ResultLabel;
	public UILabel CoinLabel;
	public UILabel TimeLabel;
	public UILabel NextLabel;
	public GameObject MapButton;
	public GameObject NextButton;
	public GameObject ReplayButton;
	public GameObject ShareButton;

	private int CoinsEarned;
	private int StarsEarned;
	
	private bool SkipAnims;
 
	void Start()
	{
		UIEventListener.Get( NextButton ).onClick += OnNextClick;
		UIEventListener.Get( ShareButton ).onClick += OnShareClick;

		SkipAnims = false;
		// Read before OnLevelEnd is called, so the count shown is the value held before that call.
		StarsEarned = Game.Instance.StarsEarned;
		Game.Instance.OnLevelEnd( );

		MapButton.SetActive( false );
		ReplayButton.SetActive( false );
		ShareButton.SetActive( false );
		// Only the Next button starts visible, labelled Skip.
		NextButton.SetActive( true );
		NextLabel.text = "Skip";
		StartCoroutine( DoAnims( ) );

		float EnemyKilledPct = Game.Instance.GetEnemyKilledPct( ) * 100.0f;
		// The percentage is truncated, so 0.876 shows as 87%.
		KilledLabel.text = string.Format( "Zombies Killed  {0}%", (int)EnemyKilledPct );

		CoinsEarned = Game.Instance.CoinDrops;
		CoinLabel.text = string.Format( "Coins  {0}", CoinsEarned );

		int LevelTimeMin = (int)(Game.Instance.LevelDuration/60.0f); 
		// For a duration of 125.7 seconds this gives 2 minutes and 5 seconds, shown as 2:05.
		int LevelTimeSecs = (int)Game.Instance.LevelDuration%60;
		TimeLabel.text = string.Format( "Time  {0}:{1:D2}", LevelTimeMin, LevelTimeSecs );
		
		// A win needs at least one star and Game health above zero; anything else shows the lose
		// text.
		if ( 0 < StarsEarned && 0.0f < Game.Instance.Health )
		{
			ResultLabel.text = "You Win";
			if ( !string.IsNullOrEmpty( Game.Instance.Settings.LevelWinSoundName ) )
			{
				AudioController.Play( Game.Instance.Settings.LevelWinSoundName );
			}
		}
		else
		{
			ResultLabel.text = "You Lose";
			if ( !string.IsNullOrEmpty( Game.Instance.Settings.LevelLoseSoundName ) )
			{
				AudioController.Play( Game.Instance.Settings.LevelLoseSoundName );
			}
		}
	}
	
	void OnEnable()
	{
	}

	void OnDisable()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		Game.Instance.NotifyCoinPickup( 0 );
	}
	
	void OnNextClick ( GameObject GameObj )
	{
		// SkipAnims is the button state: false while the label reads Skip, true once it reads
		// Next.
		if ( SkipAnims )
		{
			GameSave.Instance.LoadNextLevel( );
		}
		else
		{
			SkipAnims = true;
			NextButton.SetActive( true );
			NextLabel.text = "Next";

			Game.Instance.StopAllParticles( StarCoins01 );
			Game.Instance.StopAllParticles( StarCoins02 );
			Game.Instance.StopAllParticles( StarCoins03 );
		}
	}

	void OnShareClick ( GameObject GameObj )
	{
		string ShareMessaage = string.Format( "I just finished {0} {1} with {2} stars!", Game.Instance.MapName, Game.Instance.LevelIndex+1, StarsEarned );
	}

	void OnMessagePosted ( )
	{
		// The bonus is granted only while the share button is active, and hiding it first blocks a
		// repeat.
		if ( ShareButton && ShareButton.activeSelf )
		{
			ShareButton.SetActive( false );

			// The bonus is 10 percent rounded up, so 45 coins earned gives 5 extra.
			int BonusCoins = (int)Mathf.Ceil( CoinsEarned*0.1f );
			CoinLabel.text = string.Format( "Coins  {0} + {1}", CoinsEarned, BonusCoins );
			GameSave.Instance.AddCoins( BonusCoins );
			GameSave.Instance.SaveGame( );

			Game.Instance.NotifyCoinPickup( 0 );
		}
	}
	
	/// <summary>
	/// Steps every child particle system by real elapsed time, so effects play even when game time
	/// is slowed or stopped, and ends once no system is still alive.
	/// </summary>
	IEnumerator RealTimeParticles( GameObject GameObj )
	{
		float LastRealTime = Time.realtimeSinceStartup;
		if ( GameObj )
		{
			ParticleSystem[] ParticleSystems = GameObj.GetComponentsInChildren<ParticleSystem>( );
			int NumAlive = 0;
			do
			{
				yield return null;
				float RealDeltaTime = Time.realtimeSinceStartup - LastRealTime;
				LastRealTime = Time.realtimeSinceStartup;
				NumAlive = 0;
				foreach ( ParticleSystem PS in ParticleSystems )
				{
					if ( PS )
					{
						// A system counts as alive while it still has particles or has not reached
						// its duration.
						if ( PS.particleCount > 0 || PS.time < PS.duration )
						{
							PS.Simulate( RealDeltaTime, false, false );
							++NumAlive;
						}
					}
				}
			}
			while ( 0 < NumAlive );
		}
	}

	IEnumerator DoAnims()
	{
		yield return null;
	}
}
