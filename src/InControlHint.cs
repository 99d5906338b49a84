/*
 * Shows HintObj only in gamepad mode. It can also show only while a given key is selected, and be
 * hidden during a non-tutorial pause. It re-evaluates on enable, on every mode-change event and,
 * when ShowWhenSelected is set, on selection changes.
 */
using UnityEngine;

public class InControlHint : MonoBehaviour
{
  public GameObject HintObj;
  public bool HideWhenPaused;
  public bool ShowWhenSelected;
  public InControlKeys CheckSelection;

  void OnEnable()
  {
    InControlFocusStack.OnControlModeChanged += OnControlModeChanged;

    if (ShowWhenSelected)
    {
      InControlFocusStack.OnSelectionChanged += OnControlModeChanged;
    }
    
    OnControlModeChanged();
  }

  void OnDisable()
  {
    InControlFocusStack.OnControlModeChanged -= OnControlModeChanged;

    if (ShowWhenSelected)
    {
      InControlFocusStack.OnSelectionChanged -= OnControlModeChanged;
    }
  }

  void OnControlModeChanged()
  {
    if (HintObj)
    {
      bool SelectionCheck = true;

      if (ShowWhenSelected && CheckSelection)
      {
        SelectionCheck = (InControlFocusStack.Current && InControlFocusStack.Current.Selected == CheckSelection);
      }

      if (HideWhenPaused && Game.Instance.Paused && !Game.Instance.TutorialPaused)
      {
        SelectionCheck = false;
      }

      HintObj.SetActive(SelectionCheck && InControlFocusStack.ShouldShowHints);
    }
  }
}
