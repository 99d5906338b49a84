/*
 * Empty PropertyAttribute that serves only as a marker; it holds no data.
 */
using UnityEngine;

public class HideInNormalInspector : PropertyAttribute
{}
