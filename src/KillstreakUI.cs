/*
 * Shows the current killstreak text. Start registers this component with Game.Instance and hides
 * the panel. Each UpdateKillstreak call makes the panel pop in: the label grows from half to full
 * scale while the panel stays opaque for one second and fades over the next.
 */
using UnityEngine;

public class KillstreakUI : MonoBehaviour {

    private UILabel KillstreakLabel;
    private Vector2 Scale;
    private float ScaleMult;
    private float Alpha;
    private UIPanel ParentPanel;
	
    void Start ()
    {
        KillstreakLabel = GetComponentInChildren<UILabel>();
        ParentPanel = GetComponent<UIPanel>();
        Game.Instance.KillstreakUI = this;
        Scale = KillstreakLabel.transform.localScale;
        ParentPanel.alpha = (0.0f);
    }
	
	void Update()
    {
        if(Alpha > 0.0f)
        {
            Alpha -= Time.deltaTime;
            ParentPanel.alpha = (Mathf.Min(Alpha, 1));
        }
        if(ScaleMult < 1.0f)
        {
            // ScaleMult starts at 0.5 and grows 2 per second, so the label reaches full scale
            // after 0.25 s.
            ScaleMult += Time.deltaTime *2;
            KillstreakLabel.transform.localScale = Scale * Mathf.Min(1, ScaleMult);
        }
	}
    public void UpdateKillstreak(string KillstreakText)
    {
        KillstreakLabel.text = KillstreakText;
        // Restarting Alpha and ScaleMult replays the full pop-in and fade even if the previous one
        // is still running.
        Alpha = 2;
        ScaleMult = 0.5f;
    }
}
