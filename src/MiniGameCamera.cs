/*
 * Switches the camera between two tweened modes: detached and flown to a fixed transform's pose,
 * or parented to CameraTarget and eased to a point CamDist behind it.
 */
using UnityEngine;

public class MiniGameCamera : MonoBehaviour
{
	public Transform CameraTarget;

	
	public void SetCamFixedLoc(Transform FixedTrans, float TweenDuration)
	{
		// Without a parent, the local position and rotation that the tweens drive match the world
		// pose of FixedTrans.
		transform.parent = null;
		TweenPosition.Begin(gameObject, TweenDuration, FixedTrans.position);
		TweenRotation.Begin(gameObject, TweenDuration, FixedTrans.rotation);
	}
	public void SetCamTargetDist(float CamDist, float TweenDuration)
	{
		transform.parent = CameraTarget;
		// This is a local offset along the target's negative Z axis, with rotation matching the
		// target, so the camera looks down the target's forward direction.
		TweenPosition.Begin(gameObject, TweenDuration, new Vector3(0f, 0f, -CamDist));
		TweenRotation.Begin(gameObject, TweenDuration, Quaternion.identity);
	}
}
