/*
 * Lists the modes for picking sub-items of an audio entry when it plays.
 */
using UnityEngine;

public enum AudioPickSubItemMode
{
  Disabled,
  Random,
  RandomNotSameTwice,
  Sequence,
  SequenceWithRandomStart,
  AllSimultaneously,
  TwoSimultaneously,
  StartLoopSequenceWithFirst
}
