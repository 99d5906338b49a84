/*
 * Shows a HUD text label that tracks this object's world position, built from SpellMan's
 * FloatingNameUI prefab. Start tries once, and EnsureFloatText retries each frame until SpellMan
 * exists. LateUpdate repositions the label and can pulse its scale. Unless the object has a
 * Pickup, the label and this component are destroyed after LabelDuration.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public class FloatingLabel : MonoBehaviour {
    public string LabelText;
    public Color LabelColor;
    public float LabelDuration = 7.0f;
    public float Scale = 1.0f;
    public bool PingPongScale = false;

    private GameObject mFloatText;

    private float Hermite(float t) {
        // Smoothstep 3t²−2t³. With PingPong over 0 to 0.25, t=0.25 gives 0.1875−0.03125, about
        // 0.16 added to Scale.
        return -t * t * t * 2 + t * t * 3;
    }

    private void Start() {
        ShowFloatingName();
        StartCoroutine(EnsureFloatText());
    }

    private void LateUpdate() {
        if (mFloatText) {
            mFloatText.transform.localPosition = Game.Instance.Hud.WorldToHudLocalPos(gameObject.transform.position);
        }
        if(PingPongScale && mFloatText) {
            mFloatText.transform.localScale = Vector3.one * (Hermite(Mathf.PingPong(Time.time, 0.25f)) + Scale);
        }
    }

    private void ShowFloatingName() {
        if (!Game.Instance.SpellMan) {
            return;
        }

        mFloatText = Instantiate(Game.Instance.SpellMan.FloatingNameUI) as GameObject;
        mFloatText.SetActive(true);
        mFloatText.transform.parent = Game.Instance.SpellMan.transform;
        mFloatText.transform.localScale = Vector3.one * Scale;
        mFloatText.transform.localPosition = Game.Instance.Hud.WorldToHudLocalPos(gameObject.transform.position);

        UILabel LabelText = mFloatText.GetComponentInChildren<UILabel>();
        // Without a UILabel this returns early, so the timed destroys below are skipped.
        if (!LabelText) {
            return;
        }
        LabelText.color = LabelColor;
        LabelText.text = this.LabelText;

        if (GetComponent<Pickup>() == null) {
            Destroy(mFloatText, LabelDuration);
            Destroy(this, LabelDuration);
        }
    }

    public void HideFloatingText() {
        Destroy(mFloatText);
        Destroy(this);
    }

    private IEnumerator EnsureFloatText() {
        while (!mFloatText) {
            ShowFloatingName();
            if (mFloatText) {
                break;
            }
            yield return null;
        }
    }

    private void RemoveFloatingName() {
        mFloatText.SetActive(false);
        Destroy(mFloatText);
    }
}
