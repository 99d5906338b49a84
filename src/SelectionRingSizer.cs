/*
 * Holds a RingScale vector set in the inspector and has no behaviour of its own.
 */
using UnityEngine;

public class SelectionRingSizer : MonoBehaviour {

	public Vector3 RingScale;
}
