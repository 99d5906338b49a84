/*
 * Map-screen level marker that shows a flag, up to three stars and a rune badge from the save data
 * for one level. The static Selected holds the one selected marker across all instances. Clicking
 * a marker selects it, raises OnSelectionChanged and refreshes both the old and the new marker, so
 * the old one shrinks and the new one grows and shows its teleport button. The teleport button
 * loads the level, except that one level requires an item and shows a message box without it.
 * Every save lookup and the level load use LevelID - 1.
 */
using System;
using System.Collections;
using UnityEngine;

public class MapIconUI : MonoBehaviour {

    public GameObject TeleportButton; // Show button to teleport to a level
    public UISprite BackgroundSprite;

    public UISprite IconSprite;
    public UILabel Label;

    public UISprite IconStar01;
    public UISprite IconStar02;
    public UISprite IconStar03;

    public UISprite IconRune;
    public GameObject RuneVFX;

    public string SpriteNameFlagFF;
    public string SpriteNameFlagMM;
    public string SpriteNameStarEmpty;
    public string SpriteNameStarFilled;

    /// <summary>
    /// This event is static and shared by all markers; MapStatsUI subscribes to it to refresh its
    /// panel.
    /// </summary>
    public static event Action OnSelectionChanged;

    /// <summary>
    /// The single selected marker across all instances; it is null until a marker is clicked or
    /// forced.
    /// </summary>
    public static MapIconUI Selected { get; private set; }

    public string MapName;
    public int LevelID;
    /// <summary>
    /// Star count read from the save. A negative value locks the marker, and a value of 4 counts as
    /// perfect.
    /// </summary>
    public int NumStars;

    public float SelectedScale = 1.5f;

    private Vector3 OrigScale;
    /// <summary>
    /// Real time at which a held press starts to count as long; it is set to 3 s after the press
    /// begins.
    /// </summary>
    private float LongPressTime = 0.0f;
    private BoxCollider BoxCol;

    private static bool FakeStars = false;

    public InventoryItem RequiredItem;
    public GameObject RequiredMsgBox;

    private void Awake() {
        BoxCol = GetComponent<BoxCollider>();

        // TeleportButton must be assigned, because it is subscribed here without a null check.
        UIEventListener.Get(TeleportButton).onClick += OnTeleportClick;

        OrigScale = transform.localScale;

        NumStars = GameSave.Instance.GetNumStars(MapName, LevelID - 1);
        // The map decides the flag: SnowForest uses the FF sprite names and every other map uses
        // MM, with the gold version when the level is perfect.
        if (HasPerfect()) {
            IconSprite.spriteName = (MapName == "SnowForest") ? "MapGoldFlagFF" : "MapGoldFlagMM";
        } else {
            IconSprite.spriteName = (MapName == "SnowForest") ? "MapFlagFF" : "MapFlagMM";
        }
        IconSprite.MakePixelPerfect();

        IconRune.spriteName = (MapName == "SnowForest") ? "IceNovaDefault" : "FireExplosionDefault";
        IconRune.MakePixelPerfect();
        IconRune.gameObject.SetActive(LevelHasRune());

        UpdateState();
    }

    private void OnEnable() {
        // The star count is reread on each enable so the marker matches the current save, and the
        // visual update is delayed by one frame.
        NumStars = GameSave.Instance.GetNumStars(MapName, LevelID - 1);
        StartCoroutine(DelayUpdateState());
    }

    /// <summary>
    /// Removes every subscriber of the shared static event, not only this marker's, whenever any
    /// marker is destroyed.
    /// </summary>
    private void OnDestroy() {
        if (OnSelectionChanged != null) {
            foreach (Action action in OnSelectionChanged.GetInvocationList()) {
                OnSelectionChanged -= action;
            }
        }
    }

    /// <summary>
    /// Changes Selected without raising the event or refreshing any marker; the change shows at the
    /// next UpdateState, such as the delayed one in OnEnable.
    /// </summary>
    public void ForceSelected() {
        Debug.Log(string.Format("<color=red>{0}.ForceSelected:  MapName={1}  LevelID={2}</color>", this, MapName, LevelID));
        Selected = this;
    }

    private void OnClick() {
        MapIconUI PrevSelect = Selected;
        Selected = this;
        // The event fires after Selected changes, so listeners read the new marker; only then do
        // the previous and current markers update their scale.
        if (OnSelectionChanged != null) {
            OnSelectionChanged();
        }
        if (PrevSelect) {
            PrevSelect.UpdateState();
        }
        UpdateState();
    }

    private void OnTeleportClick(GameObject Sender) {
        // DarkForest level 10 needs at least one RequiredItem; without it the message box opens
        // and the level does not load.
        if (MapName == "DarkForest" && LevelID == 10 && GameSave.Instance.GetItemCount(RequiredItem) <= 0) {
            if (RequiredMsgBox) {
                RequiredMsgBox.SetActive(true);
            }
        } else {
            StartCoroutine(LoadLevel());
        }
    }

    private IEnumerator LoadLevel() {
        // Wait until after mouse leave events on UIButtons get fired.
        yield return null;

        Game.Instance.LoadLevel(MapName, LevelID - 1);
    }

    private void OnPress(bool bPressed) {
        if (bPressed) {
            // Real time is used so the 3 s hold does not depend on the time scale.
            LongPressTime = Time.realtimeSinceStartup + 3.0f;
        } else if (Time.realtimeSinceStartup > LongPressTime) {
            ToggleFakeStars();
        }
    }

    private IEnumerator DelayUpdateState() {
        // Wait until tutorial manager might be enabled.
        yield return null;

        UpdateState();
        // A marker that is still Selected when it is enabled also takes controller input focus.
        if (Selected == this) {
            InControlFocusStack.TrySelect(GetComponent<InControlKeys>());
        }
    }

    public void UpdateState() {
        // Animate map flag.
        if (Selected != this) {
            TweenScale Tween = TweenScale.Begin(gameObject, 0.2f, OrigScale);
            Tween.method = UITweener.Method.EaseInOut;
            TeleportButton.SetActive(false);
        } else {
            TweenScale Tween = TweenScale.Begin(gameObject, 0.2f, OrigScale * SelectedScale);
            Tween.method = UITweener.Method.EaseInOut;
            if (NumStars >= 0) {
                TeleportButton.SetActive(true);
            }
        }

        // A locked level (negative stars) disables its collider, so it cannot be clicked, hides
        // the flag and stars and greys its label. An unlocked level fills star n when NumStars >=
        // n, so 2 gives filled, filled, empty.
        if (NumStars >= 0) {
            BoxCol.enabled = true;
            IconSprite.enabled = true;

            IconStar01.enabled = true;
            IconStar02.enabled = true;
            IconStar03.enabled = true;
            IconStar01.spriteName = (NumStars >= 1) ? SpriteNameStarFilled : SpriteNameStarEmpty;
            IconStar02.spriteName = (NumStars >= 2) ? SpriteNameStarFilled : SpriteNameStarEmpty;
            IconStar03.spriteName = (NumStars >= 3) ? SpriteNameStarFilled : SpriteNameStarEmpty;

            Label.color = new Color(1, 214.0f / 255.0f, 100.0f / 255.0f);
        } else {
            BoxCol.enabled = false;
            IconSprite.enabled = false;

            IconStar01.enabled = false;
            IconStar02.enabled = false;
            IconStar03.enabled = false;

            Label.color = new Color(0.75f, 0.75f, 0.75f);
        }
        // The flag's GameObject follows the enabled flag that was just set on the sprite.
        IconSprite.gameObject.SetActive(IconSprite.enabled);

        // The rune effect shows only when the level has a rune and that rune has been unlocked.
        RuneVFX.SetActive(LevelHasRune() && FoundRune());
    }

    public int NumRunes() {
        // The total is fixed at 7 for every map.
        return 7;
    }

    public int NumRunesFound() {
        return GameSave.Instance.GetNumRunes(MapName);
    }

    public bool FoundRune() {
        int RuneID = GameSave.Instance.GetRuneID(MapName, LevelID - 1); ;
        return GameSave.Instance.IsRuneUnlocked(MapName, RuneID);
    }

    public bool LevelHasRune() {
        int RuneID = GameSave.Instance.GetRuneID(MapName, LevelID - 1);
        // The save returns a rune ID of -1 for a level that has no rune.
        return RuneID != -1;
    }

    public bool HasPerfect() {
        // A level is perfect when its stored star count is exactly 4, one more than the three star
        // icons can show.
        return GameSave.Instance.GetNumStars(MapName, LevelID - 1) == 4;
    }

    private static void ToggleFakeStars() {
    }
}
