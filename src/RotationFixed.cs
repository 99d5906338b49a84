/*
 * Holds an object at a fixed world rotation by writing it again in every LateUpdate, which runs
 * after the frame's Update changes. The static SetFixedRot adds the component if it is missing and
 * applies a new angle at once.
 */
using UnityEngine;

public class RotationFixed : MonoBehaviour {
	
	private Quaternion FixedQuat;
	public Vector3 FixedRotation;
	// Use this for initialization
	void Start () {
		// The quaternion is cached once here. Changing FixedRotation directly later has no effect;
		// only SetFixedRotation rebuilds the cache.
		FixedQuat = Quaternion.Euler(FixedRotation);


	}

    
	void LateUpdate () {	

		transform.rotation = FixedQuat;
	}

	public void SetFixedRotation(Vector3 FixedRot)
	{
		FixedRotation = FixedRot;
		FixedQuat = Quaternion.Euler(FixedRot);
		// The rotation is applied right away, so it is correct before the next LateUpdate.
		transform.rotation = FixedQuat;
	}

	private static RotationFixed EnsureRotationFixed(GameObject GameObj)
	{
		if(GameObj)
		{
			RotationFixed FixedComponent = GameObj.GetComponent<RotationFixed>();
			return FixedComponent ? FixedComponent : GameObj.AddComponent<RotationFixed>();
		}

		return null;

	}

	public static void SetFixedRot(GameObject GameObj, Vector3 FixedRot)
	{
		RotationFixed FixedComponent = EnsureRotationFixed(GameObj);
		if(FixedComponent)
		{
			FixedComponent.SetFixedRotation(FixedRot);
		}

	}
}
