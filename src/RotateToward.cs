/*
 * Turns an object by at most RotSpeed degrees per second, in one of two modes. It either turns
 * toward a fixed local rotation or turns on the horizontal plane to face a target transform. The
 * static helpers LookAt and SetLocalRotDest find or add the component and switch its mode. The
 * local mode wins in Update and lasts until LookAt turns it off.
 */
using UnityEngine;

public class RotateToward : MonoBehaviour {

	public float RotSpeed = 90;
	public Transform RotationTarget;


	bool UseLocalRot = false;
	Quaternion LocalRotDest;
	void Update () 
	{
		if(UseLocalRot)
		{
			// RotateTowards never overshoots the target. At 90 degrees per second and 60 fps, each
			// frame turns at most 1.5 degrees.
			transform.localRotation = Quaternion.RotateTowards(transform.localRotation, LocalRotDest, RotSpeed * Time.deltaTime);
			return;
		}
		if(RotationTarget)
		{
			Vector3 TargetLook = RotationTarget.position - transform.position;
			// Zeroing y keeps the turn about the vertical axis, so the object never tilts toward a
			// target above or below it.
			TargetLook.y = 0;
			Quaternion TargetDir = Quaternion.LookRotation(TargetLook);
			
			
			transform.rotation = Quaternion.RotateTowards(transform.rotation, TargetDir, RotSpeed * Time.deltaTime);
		}
	}
	
	public static RotateToward LookAt(GameObject GameObj, Transform Target)
	{
		if(GameObj) 
		{
			RotateToward RotationComponenet = GameObj.GetComponent<RotateToward>();
			// Reusing an existing component keeps repeated calls from stacking several
			// RotateToward components on one object.
			if(!RotationComponenet) RotationComponenet = GameObj.AddComponent<RotateToward>();
			
			if(RotationComponenet)
			{
				RotationComponenet.UseLocalRot = false;
				RotationComponenet.RotationTarget = Target;
			}
			return RotationComponenet;
		}
		return null;
	}
	public static RotateToward SetLocalRotDest(GameObject GameObj, Quaternion LocalRot)
	{
		if(GameObj) 
		{
			RotateToward RotationComponenet = GameObj.GetComponent<RotateToward>();
			if(!RotationComponenet) RotationComponenet = GameObj.AddComponent<RotateToward>();
			
			if(RotationComponenet)
			{
				RotationComponenet.UseLocalRot = true;
				RotationComponenet.LocalRotDest = LocalRot;
			}
			return RotationComponenet;
		}
		return null;
	}
}
