/*
 * Places this UI object over a target by projecting the target through a 2D or 3D camera into
 * screen space, turning that point into Camera2D's world space and then into the parent's local
 * space. It can also scale the object by the target's distance from the camera. The static helpers
 * add the component if missing, configure it and run one Update at once; with UpdateOnce the
 * component disables itself after that placement.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
	public GameObject	Target;
	public Camera		Camera2D;
	public Camera		Camera3D;
	public bool			UseCamera3D;
	public bool			DisableAfterUpdate;
	public Vector3		Offset;
	public bool			EnableCamDistScale;
	public Vector2		CamDistScaleMin = new Vector2(35.0f,1.5f);
	public Vector2		CamDistScaleMax = new Vector2(80.0f,0.5f);

	private float ScreenScale;

	// Use this for initialization
	void Start ()
	{
		if ( !Camera3D )
		{
			// Falls back to the main camera when none is assigned; Update repeats this for 3D use.
			Camera3D = Camera.main;
		}
		// Scale relative to a 768-pixel-high screen; at 1536 pixels Offset is doubled.
		ScreenScale = Screen.height/768.0f;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( Target )
		{
			if ( UseCamera3D && !Camera3D )
			{
				Camera3D = Camera.main;
			}
			Camera TargetCamera = UseCamera3D ? Camera3D : Camera2D;
			if ( TargetCamera )
			{
				Vector3 TargetPos = TargetCamera.WorldToScreenPoint( Target.transform.position );
				// Only the screen x and y are kept; Camera2D then supplies the world position.
				TargetPos.z = 0.0f;
				TargetPos = Camera2D.ScreenToWorldPoint( TargetPos );
				TargetPos = transform.parent.worldToLocalMatrix.MultiplyPoint3x4( TargetPos );
				// ScreenScale is still zero when Update runs before Start, as when a static helper
				// calls it on a newly added component.
				if ( 0.0f == ScreenScale )
				{
					ScreenScale = Screen.height/768.0f;
				}
				TargetPos += Offset * ScreenScale;
				transform.localPosition = TargetPos;
				if ( EnableCamDistScale )
				{
					// Distance is clamped into the range of the x values and mapped linearly onto
					// the y values; with the defaults, 57.5 units gives 0.5 and a scale of 1.0,
					// and anything under 35 gives 1.5. A zero-width range skips scaling.
					float CamDist = CamDistScaleMax.x - CamDistScaleMin.x;
					if ( 0.0f != CamDist )
					{
						float TargetDist = ( Target.transform.position - TargetCamera.transform.position ).magnitude;
						TargetDist = Mathf.Min( CamDistScaleMax.x, Mathf.Max( CamDistScaleMin.x, TargetDist ) );
						float LerpVal = (TargetDist - CamDistScaleMin.x)/CamDist;
						transform.localScale = Vector3.one * Mathf.Lerp( CamDistScaleMin.y, CamDistScaleMax.y, LerpVal );
					}
				}
			}
		}
		if ( DisableAfterUpdate )
		{
			enabled = false;
		}
	}
	
	public static FollowTarget EnsureFollowTarget( GameObject GameObj )
	{
		if ( GameObj )
		{
			FollowTarget Comp = GameObj.GetComponent<FollowTarget>();
			// Reuses an existing component so repeated calls keep one instance.
			return Comp ? Comp : GameObj.AddComponent<FollowTarget>();			
		}
		return null;
	}
	
	public static void SetFollowTarget2D ( GameObject GameObj, GameObject TargetObj, bool UpdateOnce = false )
	{
		FollowTarget Comp = EnsureFollowTarget( GameObj );
		if ( Comp )
		{
			Comp.Target = TargetObj;
			Comp.UseCamera3D = false;
			Comp.DisableAfterUpdate = UpdateOnce;
			Comp.enabled = true;
			Comp.Update( );
		}
		
	}
	public static void SetFollowTarget2D ( GameObject GameObj, GameObject TargetObj, Vector3 Offset, bool UpdateOnce = false )
	{
		FollowTarget Comp = EnsureFollowTarget( GameObj );
		if ( Comp )
		{
			Comp.Offset = Offset;
			Comp.Target = TargetObj;
			Comp.UseCamera3D = false;
			Comp.DisableAfterUpdate = UpdateOnce;
			Comp.enabled = true;
			Comp.Update( );
		}
	}

	public static void SetFollowTarget3D ( GameObject GameObj, GameObject TargetObj, bool UpdateOnce = false )
	{
		FollowTarget Comp = EnsureFollowTarget( GameObj );
		if ( Comp )
		{
			Comp.Target = TargetObj;
			Comp.UseCamera3D = true;
			Comp.DisableAfterUpdate = UpdateOnce;
			Comp.enabled = true;
			Comp.Update( );
		}
	}
	public static void SetFollowTarget3D ( GameObject GameObj, GameObject TargetObj, Vector3 Offset, bool UpdateOnce = false  )
	{
		FollowTarget Comp = EnsureFollowTarget( GameObj );
		if ( Comp )
		{
			Comp.Offset = Offset;
			Comp.Target = TargetObj;
			Comp.UseCamera3D = true;
			Comp.DisableAfterUpdate = UpdateOnce;
			Comp.enabled = true;
			Comp.Update( );
		}
	}
}
