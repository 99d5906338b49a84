/*
 * Feeds InControl's direction input into NGUI. It registers as UICamera's custom input callback
 * and sends arrow-key OnKey events to NGUI's selected object.
 */
using UnityEngine;
using InControl;

public class InControlToNGUI : MonoBehaviour
{
  private float NextDirEvent;

  void Start()
  {
    // Hook into NGUI's custom input callback.
    UICamera.onCustomInput = ProcessInputForNGUI;
  }

  /// <summary>
  /// Past ±0.75 it returns a step, then blocks both axes for 0.25 s of real time. So within one
  /// call a vertical step suppresses the horizontal one.
  /// </summary>
  int GetDirectionNGUI(float AxisVal)
  {
    float CurTime = Time.realtimeSinceStartup;

    if (NextDirEvent < CurTime)
    {
      if (AxisVal > 0.75f)
      {
        NextDirEvent = CurTime + (0.25f);
        return 1;
      }
      else if (AxisVal < -0.75f)
      {
        NextDirEvent = CurTime + (0.25f);
        return -1;
      }
    }

    return 0;
  }

  void ProcessInputForNGUI()
  {
    InputDevice InputDevice = InputManager.ActiveDevice;

    Vector2 Direction = InputDevice.Direction;
    int DirY = GetDirectionNGUI(Direction.y);
    int DirX = GetDirectionNGUI(Direction.x);

    if (DirY != 0)
    {
      UICamera.Notify(UICamera.selectedObject, "OnKey", (DirY > 0 ? KeyCode.UpArrow : KeyCode.DownArrow));
    }

    if (DirX != 0)
    {
      UICamera.Notify(UICamera.selectedObject, "OnKey", (DirX > 0 ? KeyCode.RightArrow : KeyCode.LeftArrow));
    }
  }
}
