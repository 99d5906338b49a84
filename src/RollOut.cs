/*
 * Slides a panel with a spring between two anchor transforms when clicked. It flips the button
 * vertically to match and can pause the game while rolled out.
 */
using UnityEngine;

public class RollOut : MonoBehaviour
{
	public SpringPanel Panel;
	public UIButton Button;
	public Transform TransIn;
	public Transform TransOut;
	public bool IsRolledOut;
	public bool PauseGameWhenOpen;
	
	void Start()
	{
		// Applies the initial state without touching pause.
		RollOutChanged();
	}

	void OnClick()
	{
		SetRolledOut(!IsRolledOut);
	}
	
	void RollOutChanged()
	{
		if (Button)
		{
			Vector3 Scale = Button.transform.localScale;
			// Abs makes the flip independent of the current sign: y is negative when rolled out
			// and positive when rolled in.
			Scale.y = Mathf.Abs(Scale.y) * (IsRolledOut ? -1 : 1);
			Button.transform.localScale = Scale;
		}
		
		Transform Trans = IsRolledOut ? TransOut : TransIn;
		Vector3 Position = Trans.localPosition;
		SpringPanel.Begin(Panel.gameObject, Position, Panel.strength);
	}
	
	public void SetRolledOut(bool RolledOut)
	{
		// Unchanged state does nothing, so pausing is never requested twice.
		if (IsRolledOut != RolledOut)
		{
			IsRolledOut = RolledOut;
			RollOutChanged();
			if (PauseGameWhenOpen) Game.Instance.SetPaused(IsRolledOut, gameObject);
		}
	}
}
