using UnityEngine;

public class OffscreenAttack : MonoBehaviour
{
	public Vector3 CameraOffset;
	public Color TintColor;
	
	public float FadeInTime = 0.1f;
	public float FadeOutTime = 0.1f;
	
	private Quaternion FixedQuat;
	private Vector3 FixedRotation = Vector3.zero;
	private float Alpha = 0.0f;
	private float FadeVelocity = 0.0f;
	private bool FadeIn = false;

	// Use this for initialization
	private void Start()
	{
		Game.Instance.OffscreenAttack = this;
	}

	private void OnEnable()
	{
		FixedQuat = Quaternion.Euler(FixedRotation);
		// Parented to the main camera at CameraOffset so it follows the view.
		transform.parent = Camera.main.transform;
		transform.localPosition = CameraOffset;
	}
	
	// Update is called once per frame
	private void LateUpdate()
	{
		// World rotation is forced back every frame so the camera's turning never swings the
		// indicator.
		transform.rotation = FixedQuat;
		
		if (renderer.material.HasProperty("_Color"))
		{
			if (FadeIn == true && Alpha < 1.0f)
			{
				Alpha = Mathf.SmoothDamp(Alpha, 1.0f, ref FadeVelocity, FadeInTime);
				renderer.enabled = true;
				// SmoothDamp only nears its target, so snap to fully shown at 0.95 and to hidden
				// at 0.05.
				if (Alpha >= 0.95f)
				{
					//Don't need to call this, the math doesn't hurt anything.
					FadeIn = false;
					Alpha = 1.0f;
				}
			}
			else if (Alpha > 0.0f)
			{
				Alpha = Mathf.SmoothDamp(Alpha, 0.0f, ref FadeVelocity, FadeOutTime);
				renderer.enabled = true;	//Still need this so our updates show.
				if (Alpha <= 0.05f)
				{
					//Don't need to call this, the math doesn't hurt anything.
					FadeIn = false;
					Alpha = 0.0f;
				}
			}
			else
			{
				renderer.enabled = false;
			}
		
			Color ModColor = renderer.material.color;
			ModColor.a = Alpha;
			renderer.material.color = ModColor;
		}
	}
	
	private Vector3 GetAttackDirection(Transform AttackTrans)
	{
		float RayEnter;
		// Horizontal plane at the attacker's height. The camera's forward ray meets it at the
		// point being looked at, and the direction runs from there to the attacker.
		Plane CameraPlane = new Plane(Vector3.up, AttackTrans.position);
		CameraPlane.Raycast(new Ray(Camera.main.transform.position, Camera.main.transform.forward), out RayEnter);
		Vector3 Target = Camera.main.transform.position + (Camera.main.transform.forward * RayEnter);
		
		//Need a level direction from someone attacking us, so zero out the Y.
		Vector3 AttackDir = AttackTrans.position - Target;
		AttackDir.y = 0.0f;
		
		return AttackDir;
	}
	
	public void AttackFrom(Transform AttackTrans)
	{
		FixedQuat = Quaternion.LookRotation(GetAttackDirection(AttackTrans));
		// Kept as Euler angles too so OnEnable rebuilds the same facing.
		FixedRotation = FixedQuat.eulerAngles;
		transform.rotation = FixedQuat;
		FadeIn = true;
	}
	
	public void SetFixedRotation(Vector3 FixedRot)
	{
		FixedRotation = FixedRot;
		FixedQuat = Quaternion.Euler(FixedRot);
		transform.rotation = FixedQuat;
	}
}
