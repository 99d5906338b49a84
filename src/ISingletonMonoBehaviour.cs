/*
 * Lets a MonoBehaviour report whether it acts as a singleton object.
 */
using UnityEngine;

interface ISingletonMonoBehaviour
{
  bool isSingletonObject { get; }
}
