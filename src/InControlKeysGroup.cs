using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An ordered row of keys that a focus stack walks with the d-pad; moves stop at either end.
/// </summary>
public class InControlKeysGroup : MonoBehaviour
{
  public List<InControlKeys> Items = new List<InControlKeys>();

  public int NextActive(int Idx)
  {
    for (int i = Idx + 1; i < Items.Count; i++)
    {
      if (Items[i] && Items[i].IsActive())
      {
        return i;
      }
    }

    return Idx;
  }

  public int PrevActive(int Idx)
  {
    for (int i = Idx - 1; i >= 0; i--)
    {
      if (Items[i] && Items[i].IsActive())
      {
        return i;
      }
    }

    return Idx;
  }
}
