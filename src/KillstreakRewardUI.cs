/*
 * Shows a killstreak reward banner. Start registers this component with Game.Instance and hides
 * the panel. UpdateKillstreak sets the text with a trailing "!", sets the color, restarts the
 * label's tween and sets Alpha to 2, and Update then fades the panel out.
 */
using UnityEngine;

public class KillstreakRewardUI : MonoBehaviour {
    public UILabel KillstreakRewardLabel;
    private Vector2 Scale;
    private float ScaleMult;
    private float Alpha;
    private UIPanel ParentPanel;
    UITweener RewardTween;
    // Use this for initialization
    void Start () {

        RewardTween = KillstreakRewardLabel.GetComponent<UITweener>();
        ParentPanel = GetComponent<UIPanel>();
        Game.Instance.KillstreakRewardUI = this;
        Scale = KillstreakRewardLabel.transform.localScale;
        ParentPanel.alpha = (0.0f);
    }
	
	// Update is called once per frame
	void Update () {
		if(Alpha > 0.0f)
        {
            
            Alpha -= Time.deltaTime;
            // Alpha counts down in seconds from 2. The panel stays fully opaque for the first
            // second, then fades over the next, for example Alpha 1.5 gives 1 and 0.4 gives 0.4.
            ParentPanel.alpha = (Mathf.Min(Alpha, 1));
            
        }
	}
    public void UpdateKillstreak(string KillstreakText, Color TextColor)
    {
        KillstreakRewardLabel.text = KillstreakText+"!";
        RewardTween.Play(true);
        RewardTween.Reset();
        RewardTween.enabled = true;
        // A value of 2 holds the banner fully visible for one second before the fade starts.
        Alpha = 2;
        ScaleMult = 0.5f;
        KillstreakRewardLabel.color = TextColor;
    }
}
