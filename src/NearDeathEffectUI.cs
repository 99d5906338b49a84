/*
 * Each frame, drives a near-death overlay and a health warning from the game's current health.
 */
using UnityEngine;

public class NearDeathEffectUI : MonoBehaviour {

    public UISprite NearDeathEffectTexture;
    public UILabel HealthWarning;

    //Health percentage at which the near death effect will occur
    [Range(0, 1)]
    public float HealthPercentageThreshold;

    void Start() {
        NearDeathEffectTexture.alpha = 0;
    }

    void Update() {
        if (Game.Instance.Health < (Game.Instance.HealthMax * HealthPercentageThreshold)) {
            if (!NGUITools.GetActive(NearDeathEffectTexture.gameObject)) {
                NGUITools.SetActive(NearDeathEffectTexture.gameObject, true);
            }

            // Alpha rises in a straight line from 0 at the threshold to 1 at zero health. With a
            // threshold of 0.3 and health at 15% of max, 1 - 0.15 / 0.3 gives 0.5.
            NearDeathEffectTexture.alpha = 1 - (Game.Instance.Health / Game.Instance.HealthMax) / HealthPercentageThreshold;

            // The text warning appears below half the threshold, which is under 15% of max health
            // for a threshold of 0.3.
            if (Game.Instance.Health < (Game.Instance.HealthMax * HealthPercentageThreshold * 0.5f)) {
                NGUITools.SetActive(HealthWarning.gameObject, true);
            }
            else {
                NGUITools.SetActive(HealthWarning.gameObject, false);
            }
        }
        else {
            if (NGUITools.GetActive(NearDeathEffectTexture.gameObject)) {
                NGUITools.SetActive(NearDeathEffectTexture.gameObject, false);
            }

            NGUITools.SetActive(HealthWarning.gameObject, false);
            
            NearDeathEffectTexture.alpha = 0;
        }
    }

}
