/*
 * On click, plays the configured sound unless its name is empty, then always reports this object's
 * name to the game's tutorial proxy.
 */
using UnityEngine;

public class ButtonClickSound : MonoBehaviour {

    public string SoundName = "MenuButtonPress";

    private void OnClick() {
        if (!string.IsNullOrEmpty(SoundName)) {
            AudioController.Play(SoundName);
        }
        Game.Instance.TutorialCompletedProxy(gameObject.name.ToString());
    }
}
