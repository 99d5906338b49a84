/*
 * Keeps a camera position inside a rectangle at a fixed height. The corners come from the four
 * offsets after forcing the rotation to 180 degrees about Y, and each edge becomes a plane whose
 * normal runs along that edge. ClipPosition pushes a position onto every plane it lies behind,
 * then pins its height.
 */
using UnityEngine;

public class CameraBounds : MonoBehaviour 
{
	public float CameraHeight;
	public float CameraNorth;
	public float CameraEast;
	public float CameraSouth;
	public float CameraWest;
	
	private Vector3 PointNW;
	private Vector3 PointNE;
	private Vector3 PointSE;
	private Vector3 PointSW;

	private Plane[] EdgePlanes = new Plane[4];

	void Awake()
	{
		BuildBounds();
	}

	void BuildBounds()
	{
		// This rotation negates X and Z, so a CameraNorth of 10 yields corners at world z = -10.
		transform.rotation = Quaternion.Euler(0.0f,180.0f,0.0f);
		
		PointNW = transform.TransformDirection(new Vector3(CameraWest, CameraHeight, CameraNorth));
		PointNE = transform.TransformDirection(new Vector3(CameraEast, CameraHeight, CameraNorth));
		PointSE = transform.TransformDirection(new Vector3(CameraEast, CameraHeight, CameraSouth));
		PointSW = transform.TransformDirection(new Vector3(CameraWest, CameraHeight, CameraSouth));
		
		EdgePlanes[0] = MakeEdgePlane(PointNW, PointNE);
		EdgePlanes[1] = MakeEdgePlane(PointNE, PointSE);
		EdgePlanes[2] = MakeEdgePlane(PointSE, PointSW);
		EdgePlanes[3] = MakeEdgePlane(PointSW, PointNW);
	}

	void OnDrawGizmosSelected() 
	{
		// Rebuilding here keeps the editor outline current while offsets change outside play mode.
		BuildBounds();

		Gizmos.color = Color.red;
		
		Gizmos.DrawLine (PointNW, PointNE);
		Gizmos.DrawLine (PointNE, PointSE);
		Gizmos.DrawLine (PointSE, PointSW);
		Gizmos.DrawLine (PointSW, PointNW);
	}

	Plane MakeEdgePlane(Vector3 A, Vector3 B)
	{
		// Plane through A with normal pointing toward B, so points past A in B's direction have
		// positive distance and are kept.
		return new Plane((B-A).normalized, A);
	}

	bool ClipPointAgainstPlane(ref Vector3 Pt, Plane P)
	{
		// A negative distance means behind the plane; moving by -normal*Dist lands exactly on it,
		// so a Dist of -2 shifts the point 2 units along the normal.
		float Dist = P.GetDistanceToPoint(Pt);
		
		// if our distance is less than zero, point lies behind plane. Clip it!
		if (Dist < 0.0f)
		{
			// new point = Pt point minus distance * normal
			Pt = Pt - P.normal*Dist;
			return true;
		}
		
		return false;
	}

	public Vector3 ClipPosition(Vector3 OldPos, Vector3 NewPos)
	{
		Vector3 TestPt = NewPos;
	
		// Planes are applied in turn, so a point beyond a corner is corrected by two adjacent
		// edges.
		ClipPointAgainstPlane(ref TestPt, EdgePlanes[0]);
		ClipPointAgainstPlane(ref TestPt, EdgePlanes[1]);
		ClipPointAgainstPlane(ref TestPt, EdgePlanes[2]);
		ClipPointAgainstPlane(ref TestPt, EdgePlanes[3]);

		// If we made it this far, we're in bounds.
		TestPt.y = CameraHeight; // be safe.
		
		return TestPt;
	}
}
