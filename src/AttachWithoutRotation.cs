/*
 * Copies the target's world position onto this object after each frame's updates, leaving its own
 * rotation untouched.
 */
using UnityEngine;

public class AttachWithoutRotation : MonoBehaviour
{
	public GameObject AttachToTarget;

	// Use this for initialization
	void Start()
	{
	
	}

	void LateUpdate()
	{
		transform.position = AttachToTarget.transform.position;
		transform.Translate( 0.0f, 0.0f, 0.0f );
	}
}
