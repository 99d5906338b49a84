using UnityEngine;

public class AudioSliderUI : MonoBehaviour {

    public UIScrollBar ScrollBar;
    public GameObject ButtonDec;
    public GameObject ButtonInc;

    public string AudioCategory;
    public int NumSteps = 10;

    private void Awake() {
        if (ButtonDec) {
            UIEventListener.Get(ButtonDec).onClick += OnDecrementClicked;
        }
        if (ButtonInc) {
            UIEventListener.Get(ButtonInc).onClick += OnIncrementClicked;
        }
        if (ScrollBar) {
            ScrollBar.onChange += OnScrollBarChange;
        }
    }

    private void Start() {
        // Kind of sucks that we have to have 'Start' in this component so we have access to AudioController.  Ideally
        // this would be in Awake, but AudioController has not yet been initialized by Start in some cases (like in
        // MainMenu.)
        if (ScrollBar && !string.IsNullOrEmpty(AudioCategory)) {
            ScrollBar.scrollValue = AudioController.GetCategoryVolume(AudioCategory);
        }
    }

    private void OnDecrementClicked(GameObject GameObj) {
        if (ScrollBar && NumSteps != 0) {
            // Each button press moves the bar by 1/|NumSteps|; with 10 steps, 0.6 becomes 0.5.
            // Zero steps would divide by zero and is skipped.
            ScrollBar.scrollValue = ScrollBar.scrollValue - (1.0f / (Mathf.Abs(NumSteps)));
        }
    }

    private void OnIncrementClicked(GameObject GameObj) {
        if (ScrollBar && NumSteps != 0) {
            ScrollBar.scrollValue = ScrollBar.scrollValue + (1.0f / (Mathf.Abs(NumSteps)));
        }
    }

    private void OnScrollBarChange(UIScrollBar SB) {
        if (ScrollBar && !string.IsNullOrEmpty(AudioCategory)) {
            // Volumes are saved on every change, including the one Start sets from
            // AudioController.
            AudioController.SetCategoryVolume(AudioCategory, ScrollBar.scrollValue);
            GameSave.Instance.SaveVolumes();
        }
    }
}
