/*
 * Confirm and cancel dialog whose buttons are wired up in Awake. Each button first tries a
 * delegate set through SetCallbacks, then a message sent to the object given to SetCallback, and
 * otherwise just hides the dialog. Text, title and icon are set through setters that skip any
 * unassigned widget.
 */
using UnityEngine;
using System;

public class UIDialog : MonoBehaviour
{
    public UILabel DialogLabel;
    public UILabel DialogTitle;

    public GameObject ConfirmButton;
    public GameObject CancelButton;

    public UISprite DialogSprite;

    private GameObject ModalCallback;
    /// <summary>
    /// These delegates take priority over ModalCallback; setting them to null falls back to the
    /// message target.
    /// </summary>
    private event Action<UIDialog> OnConfirmCallback = null;
    private event Action<UIDialog> OnCancelCallback = null;

    private void Awake()
    {
        if (ConfirmButton) {
            UIEventListener.Get(ConfirmButton).onClick += OnConfirm;
        }
        if (CancelButton) {
            UIEventListener.Get(CancelButton).onClick += OnCancel;
        }
    }

    private void OnConfirm(GameObject Sender) {
        if (OnConfirmCallback != null) {
            OnConfirmCallback(this);
        } else if (ModalCallback) {
            // The receiver gets this dialog as the argument and must close it itself;
            // ModalDialogPanel does so.
            ModalCallback.SendMessage("OnConfirm", this, SendMessageOptions.DontRequireReceiver);
        } else {
            gameObject.SetActive(false);
        }
    }

    private void OnCancel(GameObject Sender) {
        if (OnCancelCallback != null) {
            OnCancelCallback(this);
        } else if (ModalCallback) {
            ModalCallback.SendMessage("OnCancel", this, SendMessageOptions.DontRequireReceiver);
        } else {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Treats an Action2 press on the active InControl device as a cancel.
    /// </summary>
    private void ProcessInControl() {
        InControl.InputDevice Device = InControl.InputManager.ActiveDevice;
        if (Device.Action2.WasPressed) { 
            OnCancel(gameObject);
        }
    }

    public void SetCallback(GameObject Callback) {
        ModalCallback = Callback;
    }

    /// <summary>
    /// Replaces both delegates at once, so a null argument clears that button's delegate.
    /// </summary>
    public void SetCallbacks(Action<UIDialog> Confirm, Action<UIDialog> Cancel) {
        OnConfirmCallback = Confirm;
        OnCancelCallback = Cancel;
    }

    public void SetText(string Text) {
        if (DialogLabel) {
            DialogLabel.text = Text;
        }
    }

    public void SetTitle(string Text) {
        if (DialogTitle) {
            DialogTitle.text = Text;
        }
    }

    /// <summary>
    /// The sprite name is set even when empty; a null or empty name then hides the sprite's
    /// GameObject.
    /// </summary>
    public void SetIcon(string IconName) {
        if (DialogSprite) {
            DialogSprite.spriteName = IconName;
            DialogSprite.MakePixelPerfect();
            DialogSprite.gameObject.SetActive(!string.IsNullOrEmpty(IconName));
        }
    }
}
