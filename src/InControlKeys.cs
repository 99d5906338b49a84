/*
 * Describes one selectable item: the key each D-pad direction and an optional shortcut lead to,
 * whether it can be selected or starts selected, and which object decides whether it is active.
 * Awake builds KeyMap from these fields, and the focus stack follows KeyMap while this key is
 * selected.
 */
using System.Collections.Generic;
using UnityEngine;
using InControl;

[DisallowMultipleComponent]
public class InControlKeys : MonoBehaviour
{
  public bool StartSelected;
  public bool CanSelect = true;
  public bool IsBackKey;
  public InControlKeys SelectOnUp;
  public InControlKeys SelectOnDown;
  public InControlKeys SelectOnLeft;
  public InControlKeys SelectOnRight;
  public bool AutoClick;
  public bool UseShortCut;
  public InputControlType ShortCutKey;
  public InControlKeys ShortCutTarget;
  public Dictionary<InputControlType, InControlKeys> KeyMap = new Dictionary<InputControlType, InControlKeys>();
  public GameObject CheckActiveObj;

  void Awake()
  {
    // Without an explicit target, the shortcut leads back to this key.
    ShortCutTarget = ShortCutTarget ? ShortCutTarget : this;

    AddKeyMapping(InputControlType.DPadUp, SelectOnUp);
    AddKeyMapping(InputControlType.DPadDown, SelectOnDown);
    AddKeyMapping(InputControlType.DPadLeft, SelectOnLeft);
    AddKeyMapping(InputControlType.DPadRight, SelectOnRight);

    if (UseShortCut)
    {
      AddKeyMapping(ShortCutKey, ShortCutTarget);
    }
  }

  private void AddKeyMapping(InputControlType ControlType, InControlKeys Keys)
  {
    // Null targets are skipped and the first mapping per control is kept, so a shortcut on a D-pad
    // control that already has a neighbour is ignored.
    if (Keys && !KeyMap.ContainsKey(ControlType))
    {
      KeyMap.Add(ControlType, Keys);
    }
  }

  public void ReplaceKeyMapping(InputControlType ControlType, InControlKeys Keys)
  {
    if (Keys)
    {
      if (KeyMap.ContainsKey(ControlType))
      {
        KeyMap[ControlType] = Keys;
      }
      else
      {
        KeyMap.Add(ControlType, Keys);
      }
    }
  }

  public bool IsActive()
  {
    // Uses the object's own active flag, not whether it is active in the hierarchy.
    return (CheckActiveObj ? CheckActiveObj.activeSelf : gameObject.activeSelf);
  }
}
