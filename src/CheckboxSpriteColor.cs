/*
 * Tints a target sprite with one of two colors according to the state of the checkbox on the same
 * object.
 */
using UnityEngine;

public class CheckboxSpriteColor : MonoBehaviour {

    public UISprite Target;
    public Color ColorChecked = Color.white;
    public Color ColorUnchecked = Color.white;

    /// <summary>
    /// Applies the current checkbox state on enable, so the tint is correct before any toggle
    /// happens.
    /// </summary>
    private void OnEnable() {
        UICheckbox CB = GetComponent<UICheckbox>();
        if (CB) {
            OnActivate(CB.isChecked);
        }
    }

    /// <summary>
    /// A true value picks ColorChecked; with no Target this does nothing.
    /// </summary>
    private void OnActivate(bool Active) {
        if (Target) {
            Target.color = (Active) ? ColorChecked : ColorUnchecked;
        }
    }
}
