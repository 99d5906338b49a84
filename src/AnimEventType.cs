/*
 * Lists the kinds of events an animation can trigger, from spawning objects to sounds.
 */
using UnityEngine;

public enum AnimEventType
{
  Instantiate,
  FireMethod,
  PlaySound,
  Enable,
  Disable
}
