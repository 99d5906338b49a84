/*
 * Mirrors MiniGame state onto the HUD each frame and forwards attack clicks back to it. Start
 * registers this HUD and its results object with MiniGame.Instance and hooks all four attack
 * buttons to one handler, which tells them apart by object reference. Update copies both meter
 * percentages, formats the danger countdown, and rebuilds the lives row only when the life count
 * changes. The retry methods show or hide the retry object.
 */
using UnityEngine;

public class MiniGameHudUI : MonoBehaviour
{
	public UISprite		MeterGabeFill;	//	Player 1's power meter.
	public UISprite		MeterGryphFill;	//	Player 2's power meter.
	public GameObject	ButtonGabe01;
	public GameObject	ButtonGabe02;
	public GameObject	ButtonGryph01;	
	public GameObject	ButtonGryph02;
	public UILabel		CountdownLabel;
    public GameObject   ResultsObj;

    public GameObject   RetryObj;

    public UIPanel      PanelAttack;
    public UITable      LivesTable;

    private int         NumLives;

	void Start()
	{
        MiniGame.Instance.MiniGameHud = this;
        MiniGame.Instance.ResultsObj = ResultsObj;

		if (ButtonGabe01)
			UIEventListener.Get(ButtonGabe01).onClick += OnButtonClick;
		
		if (ButtonGabe02)
			UIEventListener.Get(ButtonGabe02).onClick += OnButtonClick;
		
		if (ButtonGryph01)
			UIEventListener.Get(ButtonGryph01).onClick += OnButtonClick;
		
		if (ButtonGryph02)
			UIEventListener.Get(ButtonGryph02).onClick += OnButtonClick;
	}
	
	void Update()
	{
		if ( MeterGabeFill )
			MeterGabeFill.fillAmount = MiniGame.Instance.MeterGabePct;
		
		if ( MeterGryphFill )
			MeterGryphFill.fillAmount = MiniGame.Instance.MeterGryphPct;
		
        if(CountdownLabel)
        {
            // A DangerTimer of exactly -1 blanks the label; any other value is shown.
            if(MiniGame.Instance.DangerTimer != -1.0f)
            {
                // Whole seconds are shown at 1 or more and tenths below that: 7.8 shows "7", and
                // 0.46 shows ".4 " with a trailing space.
                if (MiniGame.Instance.DangerTimer >= 1.0f)
                {
                    CountdownLabel.text = string.Format("{0}", (int)MiniGame.Instance.DangerTimer);
                }
                else
                {
                    CountdownLabel.text = string.Format(".{0} ", (int)(MiniGame.Instance.DangerTimer * 10.0f));
                }
            }
            else
            {
                CountdownLabel.text = string.Empty;
            }
        }

        // NumLives starts at 0, so the first rebuild comes once MiniGame reports a nonzero count.
        // Children below the count stay active and the rest are hidden: 2 lives with 3 icons hides
        // the third.
        if ( NumLives != MiniGame.Instance.NumLives )
        {
            NumLives = MiniGame.Instance.NumLives;

            if ( LivesTable )
            {
                for ( int Iter = 0; Iter < LivesTable.transform.GetChildCount(); Iter++ )
                {
                    LivesTable.transform.GetChild( Iter ).gameObject.SetActive( Iter < NumLives ? true : false );
                }

                LivesTable.Reposition();
            }
        }
	}

    /*
     * OnButtonClick(GameObject GameObj):
     *  global event function for attack button events
     */
	private void OnButtonClick(GameObject GameObj)
	{
		if (GameObj == ButtonGabe01)
		{
			MiniGame.Instance.DoGabeAttack01();
		}
		else if (GameObj == ButtonGabe02)
		{
			MiniGame.Instance.DoGabeAttack02();
		}
		else if (GameObj == ButtonGryph01)
		{
			MiniGame.Instance.DoGryphAttack01();
		}
		else if (GameObj == ButtonGryph02)
		{
			MiniGame.Instance.DoGryphAttack02();
		}
	}

    public void ShowRetryDialog()
    {
        if ( RetryObj )
        {
            if ( !string.IsNullOrEmpty( Game.Instance.Settings.LevelLoseSoundName ) )
                AudioController.Play( Game.Instance.Settings.LevelLoseSoundName );

            // Deactivating, resetting every tween (inactive ones included) and reactivating
            // replays the show animation from its start, even if the dialog was already visible.
            RetryObj.SetActive( false );

            UITweener[] TweenList = RetryObj.GetComponentsInChildren<UITweener>( true );
            foreach ( UITweener Tween in TweenList )
            {
                Tween.Reset();
                Tween.enabled = true;
            }

            RetryObj.SetActive( true );
        }
    }

    public void HideRetryDialog()
    {
        if ( RetryObj )
        {
            RetryObj.SetActive( false );
        }
    }
}
