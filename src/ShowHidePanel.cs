/*
 * On click, activates ShowPanel and then deactivates HidePanel, skipping either one that is
 * unassigned.
 */
using UnityEngine;

public class ShowHidePanel : MonoBehaviour {

	public GameObject HidePanel;
	public GameObject ShowPanel;

	public void OnClick () {
		if (ShowPanel) {
			NGUITools.SetActiveSelf ( ShowPanel, true);		
		}
		if (HidePanel) {
			NGUITools.SetActiveSelf ( HidePanel, false);
		}
	}
}
