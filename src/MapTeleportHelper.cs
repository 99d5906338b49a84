/*
 * Passes a click on to the selected map marker's teleport button, and does nothing when no marker
 * is selected.
 */
using UnityEngine;

public class MapTeleportHelper : MonoBehaviour {

    private void OnClick() {
        GameObject TeleportBtn = (MapIconUI.Selected) ? MapIconUI.Selected.TeleportButton : null;
        if (TeleportBtn) {
            TeleportBtn.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }
}
