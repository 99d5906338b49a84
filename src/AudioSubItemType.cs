/*
 * Lists whether an audio sub-item refers to a clip or another item.
 */
using UnityEngine;

public enum AudioSubItemType
{
  Clip,
  Item
}
