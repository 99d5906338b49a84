/*
 * Flashes the XP label it registers with Game. UpdateXP sets the text, fully shows the panel and
 * halves the label's scale. Update fades the panel out over one second and grows the label back to
 * full size at 3 per second, taking 0.5/3 ≈ 0.17 s.
 */
using UnityEngine;

public class XPUI : MonoBehaviour
{
	UILabel			XPLabel;
	Vector2			Scale;
	float			ScaleMult;
	float			Alpha;
	UIPanel			ParentPanel;
	
	// Use this for initialization
	void Start()
	{
		XPLabel			=	GetComponentInChildren<UILabel>();
		ParentPanel		=	GetComponent<UIPanel>();
		Game.Instance.XPUI	=	this;
		Scale			=	XPLabel.transform.localScale;
		ParentPanel.alpha =	0;
	}

	void Update()
	{
		if (Alpha > 0)
		{
			Alpha -= Time.deltaTime;
			ParentPanel.alpha = Mathf.Min(Alpha, 1);
		}
		if (ScaleMult < 1)
		{
			ScaleMult += Time.deltaTime * 3;
			XPLabel.transform.localScale = Scale * Mathf.Min(1, ScaleMult);
		}
	}

	public void UpdateXP(string XPText)
	{
		XPLabel.text		=	XPText;
		Alpha				=	1;
		ScaleMult			=	0.5f;
		// Yellow marks double XP.
		XPLabel.color		=	Game.Instance.DoubleXP ?  Color.yellow : Color.white ;
	}
}
