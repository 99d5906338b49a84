/*
 * Forwards a click to the first of two objects that is active in the hierarchy, so at most one of
 * them receives it.
 */
using UnityEngine;

public class ClickXOR : MonoBehaviour {

    public GameObject ObjA;
    public GameObject ObjB;

    private void OnClick() {
        if (SendClick(ObjA)) {
            return;
        }

        if (SendClick(ObjB)) {
            return;
        }
    }

    /// <summary>
    /// Returns false for a missing or inactive object so the caller tries the next one; an active
    /// object with no OnClick receiver still counts as handled.
    /// </summary>
    private bool SendClick(GameObject Obj) {
        if (Obj) {
            if (Obj.activeInHierarchy) {
                Obj.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
                return true;
            }
        }
        return false;
    }

}
