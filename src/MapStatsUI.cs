/*
 * Shows rune and perfect status for the selected map marker. It refreshes on enable and, while
 * enabled, whenever MapIconUI raises its selection event.
 */
using UnityEngine;

public class MapStatsUI : MonoBehaviour {

    public UILabel RuneLabel;
    public UILabel RunesLabel;
    public UISprite RuneSprite;

    public UISprite PerfectSprite;

    private void OnEnable() {
        // This subscription is paired with the one removed in OnDisable, so a hidden panel gets no
        // updates.
        MapIconUI.OnSelectionChanged += UpdateStats;
        UpdateStats();
    }

    private void OnDisable() {
        MapIconUI.OnSelectionChanged -= UpdateStats;
    }

    private void UpdateStats() {
        if (MapIconUI.Selected) {
            if (RunesLabel) {
                RunesLabel.text = string.Format("{0}/{1} Runes", MapIconUI.Selected.NumRunesFound(), MapIconUI.Selected.NumRunes());
            }
            if (RuneLabel) {
                RuneLabel.text = (MapIconUI.Selected.LevelHasRune()) ? "Rune" : "No Rune";
            }
            if (RuneSprite) {
                RuneSprite.enabled = MapIconUI.Selected.FoundRune();
            }
            if (PerfectSprite) {
                // The perfect sprite stays enabled and is hidden through a fully transparent
                // color; when the level is perfect it shows as black at 111/255 alpha.
                PerfectSprite.enabled = true;
                PerfectSprite.color = (MapIconUI.Selected.HasPerfect()) ? new Color(0, 0, 0, 111.0f / 255.0f) : new Color(0, 0, 0, 0);
            }
        } else {
            // With nothing selected, RunesLabel keeps its previous text.
            if (RuneLabel) {
                RuneLabel.text = string.Empty;
            }
            if (RuneSprite) {
                RuneSprite.enabled = false;
            }
            if (PerfectSprite) {
                PerfectSprite.enabled = false;
            }
        }
    }
}
