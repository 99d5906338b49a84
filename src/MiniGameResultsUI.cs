/*
 * Fills a results dialog from MiniGame and MiniGameSave, then animates what was gained during the
 * run. Start hides the panel and writes per-run and lifetime stats and kill-streak counts. It also
 * shows the wand and treasure state as it was at the run's start, through the Initial counts.
 * FadeInFinished launches PlayAnimation, which reveals a newly gained wand with its particle
 * effect, waits in real time for those particles to end, then activates each newly found treasure
 * icon.
 */
using UnityEngine;
using System.Collections;

public class MiniGameResultsUI : MonoBehaviour
{
    public UILabel      LabelKilled;
    public UILabel      LabelCoins;
    public UILabel      LabelGems;
    public UILabel      LabelTime;

    public UILabel      LabelTotalKilled;
    public UILabel      LabelTotalCoins;
    public UILabel      LabelTotalGems;
    public UILabel      LabelTotalTime;

    public UILabel      LabelKillStreak04;
    public UILabel      LabelKillStreak06;
    public UILabel      LabelKillStreak08;
    public UILabel      LabelKillStreak10;

    public UIPanel      DialogPanel;
    public UILabel      LabelTreasureFound;

    public GameObject       WandFoundObj;
    public GameObject       WandHiddenObj;
    public GameObject       WandFX;

    public UIGrid           TreasureGrid;
    public GameObject[]     TreasureFX;

	void Start()
    {
        DialogPanel.alpha = 0.0f;

        // The N0 format adds group separators and no decimals, so 12345 shows as 12,345 under a
        // culture that uses commas.
        SetLabelText( LabelKilled, MiniGame.Instance.NumKilled.ToString( "N0" ) );
        SetLabelText( LabelCoins, MiniGame.Instance.NumCoins.ToString( "N0" ) );
        SetLabelText( LabelGems, MiniGame.Instance.NumGems.ToString( "N0" ) );

        int Hours, Minutes, Seconds;
        // The run duration is truncated to whole seconds before splitting.
        SecondsToHMS( (int)MiniGame.Instance.LevelDuration, out Hours, out Minutes, out Seconds );
        SetLabelText( LabelTime, string.Format( "{0:D2}:{1:D2}:{2:D2}", Hours, Minutes, Seconds ) );

        SetLabelText( LabelTotalKilled, MiniGameSave.Instance.GetTotalKills().ToString( "N0" ) );
        SetLabelText( LabelTotalCoins, MiniGameSave.Instance.GetTotalCoins().ToString( "N0" ) );
        SetLabelText( LabelTotalGems, MiniGameSave.Instance.GetTotalGems().ToString( "N0" ) );
        
        SecondsToHMS( MiniGameSave.Instance.GetTotalTime(), out Hours, out Minutes, out Seconds );
        SetLabelText( LabelTotalTime, string.Format( "{0:D2}:{1:D2}:{2:D2}", Hours, Minutes, Seconds ) );

        SetLabelText( LabelKillStreak04, GetKillStreakCount( 4 ).ToString() );
        SetLabelText( LabelKillStreak06, GetKillStreakCount( 6 ).ToString() );
        SetLabelText( LabelKillStreak08, GetKillStreakCount( 8 ).ToString() );
        SetLabelText( LabelKillStreak10, GetKillStreakCount( 10 ).ToString() );

        ShowWand( MiniGame.Instance.InitialWandCount != 0 );
        SetTreasureCount( MiniGame.Instance.InitialTreasureCount );
    }

    void SetLabelText( UILabel Label, string Text )
    {
        if ( Label )
        {
            Label.text = Text;
        }
    }

    /// <summary>
    /// Splits seconds into hours, minutes and seconds with no 24-hour cap: 3725 gives 1, 2, 5, and
    /// 90000 gives 25, 0, 0.
    /// </summary>
    void SecondsToHMS( int RealSeconds, out int Hours, out int Minutes, out int Seconds )
    {
        Hours = RealSeconds / 3600;
        Minutes = (RealSeconds % 3600) / 60;
        Seconds = (RealSeconds % 60);
    }

    /// <summary>
    /// Scans every active Killstreak in the scene. It returns NumCompleted of the first one whose
    /// Kills equals the threshold, or 0 if none matches. The scene search repeats on each of the
    /// four calls.
    /// </summary>
    int GetKillStreakCount( int Kills )
    {
        Killstreak[] KillstreakList = UnityEngine.Object.FindObjectsOfType( typeof( Killstreak ) ) as Killstreak[];

        foreach ( Killstreak KillObj in KillstreakList )
        {
            if ( KillObj.Kills == Kills )
                return KillObj.NumCompleted;
        }
        
        return 0;
    }

    void FadeInFinished()
    {
        StartCoroutine( PlayAnimation() );

    }

    void ShowWand( bool Value )
    {
        if ( WandFoundObj )
        {
            WandFoundObj.SetActive( Value );
        }

        if ( WandHiddenObj )
        {
            WandHiddenObj.SetActive( !Value );
        }
    }

    /// <summary>
    /// Activates the first Value children of the grid in order and hides the rest, then repositions
    /// so only visible icons are laid out. The label always uses a fixed denominator of 5, whatever
    /// the child count.
    /// </summary>
    void SetTreasureCount( int Value )
    {
        if ( TreasureGrid )
        {
            Transform Parent = TreasureGrid.transform;
            for ( int TreasureIdx = 0; TreasureIdx < Parent.childCount; TreasureIdx++ )
            {
                Transform Child = Parent.GetChild( TreasureIdx );
                if ( Child )
                {
                    Child.gameObject.SetActive( ( TreasureIdx < Value ) ? true : false );
                }
            }

            // Reposition treasure grid.
            TreasureGrid.Reposition();
        }

        if ( LabelTreasureFound )
        {
            LabelTreasureFound.text = string.Format( "{0} / 5", Value );
        }
    }

    /// <summary>
    /// Compares current counts with the Initial ones captured at the run start, so only items
    /// gained during the run are animated.
    /// </summary>
    IEnumerator PlayAnimation()
    {
        if ( MiniGame.Instance.GetWandCount() != MiniGame.Instance.InitialWandCount )
        {
            ShowWand( true );

            if ( WandFX )
            {
                WandFX.SetActive( true );
                // Waits for the wand particles to finish before revealing treasures, so the two
                // animations play in sequence.
                yield return StartCoroutine( RealTimeParticles( WandFX ) );
            }
        }
        
        if ( TreasureGrid )
        {
            Transform ParentTrans       = TreasureGrid.transform;
            int TreasureCount           = MiniGame.Instance.GetTreasureCount();

            // Starts at the first icon SetTreasureCount left hidden: InitialTreasureCount 2 and a
            // current count of 4 activates children 2 and 3 and ends with the label "4 / 5". The
            // loop never yields, so all new icons appear in the same frame.
            for ( int Idx = MiniGame.Instance.InitialTreasureCount; Idx < TreasureCount; Idx++ )
            {
                if ( Idx < TreasureCount )
                {
                    Transform ChildTrans = ParentTrans.GetChild( Idx );
                    if ( ChildTrans )
                    {
                        ChildTrans.gameObject.SetActive( true );
                        // The effect for a treasure is the TreasureFX entry parented directly to
                        // that icon; null entries are skipped.
                        GameObject FXObj = System.Array.Find( TreasureFX, x => x && x.transform.parent == ChildTrans );
                        if ( FXObj )
                        {
                            FXObj.SetActive( true );
                        }

                        if ( LabelTreasureFound )
                        {
                            LabelTreasureFound.text = string.Format( "{0} / 5", Idx + 1 );
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Advances particles by unscaled real time, so the effect still plays when Time.timeScale is
    /// zero or slowed. Each frame it simulates every system that still has particles or has not
    /// reached its duration, and it ends once none qualify.
    /// </summary>
    IEnumerator RealTimeParticles( GameObject GameObj )
    {
        float LastRealTime = Time.realtimeSinceStartup;
        if ( GameObj )
        {
            ParticleSystem[] ParticleSystems = GameObj.GetComponentsInChildren<ParticleSystem>();
            int NumAlive = 0;

            do 
            {
                // Yields before the first check, so the coroutine always lasts at least one frame.
                yield return null;

                float RealDeltaTime = Time.realtimeSinceStartup - LastRealTime;
                LastRealTime = Time.realtimeSinceStartup;
                NumAlive = 0;
                
                foreach ( ParticleSystem PS in ParticleSystems )
                {
                    if ( PS )
                    {
                        if ( PS.particleCount > 0 || PS.time < PS.duration )
                        {
                            PS.Simulate( RealDeltaTime, false, false );
                            NumAlive++;
                        }
                    }
                }
            }
            while ( NumAlive > 0 );
        }
    }
}
