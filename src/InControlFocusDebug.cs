/*
 * Moves a cursor object onto whatever the top focus stack has selected, and only in gamepad mode.
 * Awake hides the cursor and subscribes to the stack's mode and selection events. Each of those
 * events, and Start once, runs OnSelectionChanged. It stops any earlier follow coroutine before
 * starting a new one on the current selection, so one follow loop runs at a time.
 */
using System.Collections;
using UnityEngine;

public class InControlFocusDebug : MonoBehaviour
{
  public GameObject CursorObj;
  public Font LabelFont;
  private Texture2D LabelTex;
  private GUIStyle LabelStyle;

  private void Awake()
  {
    // A 1x1 half-transparent grey texture serves as the background of LabelStyle.
    LabelTex = new Texture2D(1, 1, TextureFormat.RGBA32, false);
    LabelTex.SetPixel(0, 0, new Color(0.3f, 0.3f, 0.3f, 0.5f));
    LabelTex.Apply();

    LabelStyle = new GUIStyle
    {
      fontSize = 12,
      normal = new GUIStyleState
      {
        textColor = Color.green,
        background = LabelTex,
      }
    };

    ShowCursor(false);

    InControlFocusStack.OnControlModeChanged += OnSelectionChanged;
    InControlFocusStack.OnSelectionChanged += OnSelectionChanged;
  }

  private void OnDestroy()
  {
    // The events are static, so they would keep a reference to this component after it is
    // destroyed unless it unsubscribes.
    InControlFocusStack.OnControlModeChanged -= OnSelectionChanged;
    InControlFocusStack.OnSelectionChanged -= OnSelectionChanged;
  }

  private void Start()
  {
    OnSelectionChanged();
  }

  private void OnSelectionChanged()
  {
    StopAllCoroutines();

    if (InControlFocusStack.IsGamePadMode &&
        InControlFocusStack.Current && InControlFocusStack.Current.Selected)
    {
      ShowCursor(true);
      StartCoroutine(FollowTransform(InControlFocusStack.Current.Selected.transform));
    }
    else
    {
      ShowCursor(false);
    }
  }

  private IEnumerator FollowTransform(Transform Trans)
  {
    // The loop runs until both the collider and the transform are destroyed. It prefers the
    // collider's bounds centre over the pivot, and the cursor keeps its own z depth.
    Collider Col = Trans ? Trans.GetComponent<Collider>() : null;

    while (Col || Trans)
    {
      Vector3 NewPos = Col ? Col.bounds.center : Trans.position;
      NewPos.z = transform.position.z;
      transform.position = NewPos;
      yield return null;
    }
  }

  private string GetName(Object Obj)
  {
    return Obj ? Obj.name : string.Empty;
  }

  private void ShowCursor(bool Visible)
  {
    if (CursorObj)
    {
      CursorObj.SetActive(Visible);
    }
  }
}
