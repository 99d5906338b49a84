/*
 * A click opens the shared dialog with this object's Text and makes this object its message
 * target. The dialog then sends OnConfirm or OnCancel here; each one calls the configured method
 * name on this object and then closes the dialog.
 */
using UnityEngine;

public class ModalDialogPanel : MonoBehaviour {
    public UIDialog ModalDialog;
    public string OnConfirmCallback;
    public string OnCancelCallback;

    public string Text;

    private void OnClick() {
        if (ModalDialog) {
            ModalDialog.SetCallback(gameObject);
            ModalDialog.SetText(Text);
            ModalDialog.gameObject.SetActive(true);
        }
    }

    public void OnConfirm(UIDialog Dialog) {
        // With an empty callback name, the dialog is only closed.
        if (!string.IsNullOrEmpty(OnConfirmCallback)) {
            gameObject.SendMessage(OnConfirmCallback, SendMessageOptions.DontRequireReceiver);
        }

        if (Dialog) {
            Dialog.gameObject.SetActive(false);
        }
    }

    public void OnCancel(UIDialog Dialog) {
        if (!string.IsNullOrEmpty(OnCancelCallback)) {
            gameObject.SendMessage(OnCancelCallback, SendMessageOptions.DontRequireReceiver);
        }

        if (Dialog) {
            Dialog.gameObject.SetActive(false);
        }
    }
}
