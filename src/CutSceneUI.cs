/*
 * Shows a cutscene entry as locked or previewable depending on whether the save records it as
 * seen, and on click plays it full screen only if it has been seen.
 */
using UnityEngine;

public class CutSceneUI : MonoBehaviour {

    public MovieID CutSceneID;

    public GameObject LockObj;
    public GameObject PreviewObj;

    private void OnEnable() {
        // The state is read on every enable, so a movie watched since the last visit unlocks its
        // entry the next time it is shown.
        bool HasSeen = GameSave.Instance.HasSeenMovie(CutSceneID);
        if (LockObj) {
            LockObj.SetActive(!HasSeen);
        }
        if (PreviewObj) {
            PreviewObj.SetActive(HasSeen);
        }
    }

    private void OnClick() {
        if (GameSave.Instance.HasSeenMovie(CutSceneID)) {
            MovieMan.PlayFullScreenMovie(CutSceneID);
        }
    }
}
