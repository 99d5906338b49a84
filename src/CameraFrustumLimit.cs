using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class CameraFrustumLimit : MonoBehaviour
{
	public float Aspect = 16.0f / 9.0f;
	public float FOV = 60.0f;
	public float NearPlane = 1.0f;
	public float FarPlane = 10.0f;
	public float MinHeight;
	public float MaxHeight;
	public bool Clipped = false;

	public List<float> ZoomHeights = new List<float>();
	private Camera cam;
	private float HFOV;
	
	public Plane[] FrustumPlanes = new Plane[6];
	public Plane MinPlane, MaxPlane;
	public Plane[] ZoomPlanes = new Plane[4];
	private float ZoomPlaneHeight;
	private bool[] ClippedZoom = new bool[4];
	
	//camera corners. Used for debug drawing
	private Vector3 NearTL, NearTR, NearBL, NearBR;
	private Vector3 FarTL, FarTR, FarBL, FarBR;
	private Vector3 ZoomTL, ZoomBL, ZoomTR, ZoomBR;
	private Vector3 TopZoomTL, TopZoomBL, TopZoomTR, TopZoomBR;
	
	private bool ClippedLeft = false, ClippedRight = false, ClippedTop = false, ClippedBottom = false;
	private bool ClippedMin = false, ClippedMax = false;
	
	private List<Vector3> ClipPosList = new List<Vector3>();
	private List<Color> ClipColorList = new List<Color>();
	
	//returns the size of the GameView
	static Vector2 GetMainGameViewSize()
	{
		System.Type T = System.Type.GetType("UnityEditor.GameView,UnityEditor");
		System.Reflection.MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
		System.Object Res = GetSizeOfMainGameView.Invoke(null,null);
		return (Vector2)Res;
	}
	
	// Use this for initialization
	void Awake ()
	{
		if (MaxHeight < MinHeight)
		{
			MaxHeight = transform.position.y - 1f;
		}
		MaxHeight = Mathf.Min(MaxHeight, transform.position.y);
		if (ZoomHeights.Count < 1)
		{
			ZoomHeights.Add(MinHeight);
		}
		ZoomHeights.Sort();
		ZoomHeights.Reverse();
		BuildFrustum();
	}

	void BuildFrustum()
	{
		HFOV = 2.0f * Mathf.Atan(Mathf.Tan(FOV * 0.5f * Mathf.Deg2Rad) * Aspect) * Mathf.Rad2Deg;
		
		float Tan_HFOV_2 = Mathf.Tan(HFOV * Mathf.Deg2Rad * 0.5f);
		float Tan_VFOV_2 = Mathf.Tan(FOV * Mathf.Deg2Rad * 0.5f);
		
		//near and far horizontal extents
		float NearExtentsHorz = Tan_HFOV_2 * NearPlane;
		float FarExtentsHorz = Tan_HFOV_2 * FarPlane;
		
		//near and far vertical extents
		float NearExtentsVert = Tan_VFOV_2 * NearPlane;
		float FarExtentsVert = Tan_VFOV_2 * FarPlane;
		
		NearTL = new Vector3(-NearExtentsHorz, NearExtentsVert, NearPlane);
		FarTL = new Vector3(-FarExtentsHorz, FarExtentsVert, FarPlane);
		
		NearTR = new Vector3(NearExtentsHorz, NearExtentsVert, NearPlane);
		FarTR = new Vector3(FarExtentsHorz, FarExtentsVert, FarPlane);
		
		NearBL = new Vector3(-NearExtentsHorz, -NearExtentsVert, NearPlane);
		FarBL = new Vector3(-FarExtentsHorz, -FarExtentsVert, FarPlane);
		
		NearBR = new Vector3(NearExtentsHorz, -NearExtentsVert, NearPlane);
		FarBR = new Vector3(FarExtentsHorz, -FarExtentsVert, FarPlane);
		
		//build the planes :)
		FrustumPlanes[0] = MakePlane(NearTR, NearTL, NearBL); //near plane
		FrustumPlanes[1] = MakePlane(NearTL, FarTL, FarBL); //left plane
		FrustumPlanes[2] = MakePlane(FarTR, NearTR, NearBR); //right plane
		FrustumPlanes[3] = MakePlane(NearTL, NearTR, FarTR); //top plane
		FrustumPlanes[4] = MakePlane(FarBL, FarBR, NearBR); //bottom plane
		FrustumPlanes[5] = MakePlane(FarTL, FarTR, FarBR); //far plane
		
		Vector3 UpVecInv = transform.InverseTransformDirection(Vector3.up);
		Vector3 WorldMinVec = transform.InverseTransformPoint(new Vector3(0f, MinHeight, 0f));
		
		//find the points that determine the "zoom in" limits :)
		LinePlaneIntersection(out ZoomTL, NearTL, (FarTL - NearTL).normalized, UpVecInv, WorldMinVec);
		LinePlaneIntersection(out ZoomBL, NearBL, (FarBL - NearBL).normalized, UpVecInv, WorldMinVec);
		LinePlaneIntersection(out ZoomTR, NearTR, (FarTR - NearTR).normalized, UpVecInv, WorldMinVec);
		LinePlaneIntersection(out ZoomBR, NearBR, (FarBR - NearBR).normalized, UpVecInv, WorldMinVec);
		
		WorldMinVec = transform.InverseTransformPoint(new Vector3(0f, MaxHeight, 0f));
		
		//find the points that determine the "zoom out" limits :)
		LinePlaneIntersection(out TopZoomTL, NearTL, (FarTL - NearTL).normalized, UpVecInv, WorldMinVec);
		LinePlaneIntersection(out TopZoomBL, NearBL, (FarBL - NearBL).normalized, UpVecInv, WorldMinVec);
		LinePlaneIntersection(out TopZoomTR, NearTR, (FarTR - NearTR).normalized, UpVecInv, WorldMinVec);
		LinePlaneIntersection(out TopZoomBR, NearBR, (FarBR - NearBR).normalized, UpVecInv, WorldMinVec);
		
		//build the min Zoom planes from the min points
		ZoomPlanes[0] = MakeZoomPlane(ZoomTL, ZoomTR); //top plane
		ZoomPlanes[1] = MakeZoomPlane(ZoomTR, ZoomBR); //right plane
		ZoomPlanes[2] = MakeZoomPlane(ZoomBR, ZoomBL); //bottom plane
		ZoomPlanes[3] = MakeZoomPlane(ZoomBL, ZoomTL); //left plane
		
		ZoomPlaneHeight = MinHeight;
		
		//easy zoom plane clips
		MinPlane = new Plane(Vector3.up, new Vector3(0f, MinHeight, 0f));
		MaxPlane = new Plane(Vector3.down, new Vector3(0f, MaxHeight, 0f));
	}
	
	void BuildZoomPlanes(float ZoomHeight)
	{
		if (ZoomPlaneHeight != ZoomHeight)
		{
			ZoomPlaneHeight = ZoomHeight;
			
			Vector3 OtherZoomTL, OtherZoomTR, OtherZoomBR, OtherZoomBL;
			Vector3 UpVecInv = transform.InverseTransformDirection(Vector3.up);
			Vector3 WorldMinVec = transform.InverseTransformPoint(new Vector3(0f, ZoomPlaneHeight, 0f));
			
			//find the points that determine the "zoom in" limits :)
			LinePlaneIntersection(out OtherZoomTL, NearTL, (FarTL - NearTL).normalized, UpVecInv, WorldMinVec);
			LinePlaneIntersection(out OtherZoomBL, NearBL, (FarBL - NearBL).normalized, UpVecInv, WorldMinVec);
			LinePlaneIntersection(out OtherZoomTR, NearTR, (FarTR - NearTR).normalized, UpVecInv, WorldMinVec);
			LinePlaneIntersection(out OtherZoomBR, NearBR, (FarBR - NearBR).normalized, UpVecInv, WorldMinVec);
		
			//build the min Zoom planes from the min points
			ZoomPlanes[0] = MakeZoomPlane(OtherZoomTL, OtherZoomTR); //top plane
			ZoomPlanes[1] = MakeZoomPlane(OtherZoomTR, OtherZoomBR); //right plane
			ZoomPlanes[2] = MakeZoomPlane(OtherZoomBR, OtherZoomBL); //bottom plane
			ZoomPlanes[3] = MakeZoomPlane(OtherZoomBL, OtherZoomTL); //left plane
		}
	}
	
	void OnDrawGizmosSelected()
	{	
		cam = Camera.main;
		Matrix4x4 DefaultMatrix = Gizmos.matrix;
		Gizmos.matrix = transform.localToWorldMatrix;
		if (cam == null)
		{
			return;
		}
		
		BuildFrustum();
		
		Gizmos.color = Color.white;
		Gizmos.DrawLine(NearTL, NearTR);
		Gizmos.DrawLine(NearTR, NearBR);
		Gizmos.DrawLine(NearBR, NearBL);
		Gizmos.DrawLine(NearBL, NearTL);
		
		Gizmos.DrawLine(FarTL, FarTR);
		Gizmos.DrawLine(FarTR, FarBR);
		Gizmos.DrawLine(FarBR, FarBL);
		Gizmos.DrawLine(FarBL, FarTL);
		
		Gizmos.DrawLine(NearTL, FarTL);
		Gizmos.DrawLine(NearTR, FarTR);
		Gizmos.DrawLine(NearBL, FarBL);
		Gizmos.DrawLine(NearBR, FarBR);
		
		Gizmos.color = (ClippedLeft) ? (Color.red) : (Color.white);
		Gizmos.DrawSphere((NearTL + NearBL + ZoomTL + ZoomBL) * 0.25f, 0.5f);
		Gizmos.color = (ClippedRight) ? (Color.red) : (Color.white);
		Gizmos.DrawSphere((NearTR + NearBR + ZoomTR + ZoomBR) * 0.25f, 0.5f);
		Gizmos.color = (ClippedTop) ? (Color.red) : (Color.white);
		Gizmos.DrawSphere((NearTL + NearTR + ZoomTL + ZoomTR) * 0.25f, 0.5f);
		Gizmos.color = (ClippedBottom) ? (Color.red) : (Color.white);
		Gizmos.DrawSphere((NearBL + NearBR + ZoomBL + ZoomBR) * 0.25f, 0.5f);
		Gizmos.color = (ClippedMin) ? (Color.red) : (Color.white);
		Gizmos.DrawSphere((ZoomTL + ZoomTR + ZoomBL + ZoomBR) * 0.25f, 0.5f);
		Gizmos.color = (ClippedMax) ? (Color.red) : (Color.white);
		Gizmos.DrawSphere((TopZoomTL + TopZoomTR + TopZoomBL + TopZoomBR) * 0.25f, 0.5f);
		
		Gizmos.color = (ClippedZoom[0]) ? (Color.red) : (Color.white);
		Gizmos.DrawSphere((ZoomTL + ZoomTR) * 0.5f, 0.5f);
		Gizmos.color = (ClippedZoom[1]) ? (Color.red) : (Color.white);
		Gizmos.DrawSphere((ZoomTR + ZoomBR) * 0.5f, 0.5f);
		Gizmos.color = (ClippedZoom[2]) ? (Color.red) : (Color.white);
		Gizmos.DrawSphere((ZoomBR + ZoomBL) * 0.5f, 0.5f);
		Gizmos.color = (ClippedZoom[3]) ? (Color.red) : (Color.white);
		Gizmos.DrawSphere((ZoomBL + ZoomTL) * 0.5f, 0.5f);
			
		Gizmos.color = Color.red;
		Gizmos.DrawLine(ZoomTL, ZoomTR);
		Gizmos.DrawLine(ZoomTR, ZoomBR);
		Gizmos.DrawLine(ZoomBR, ZoomBL);
		Gizmos.DrawLine(ZoomBL, ZoomTL);
		
		Gizmos.DrawLine(TopZoomTL, TopZoomTR);
		Gizmos.DrawLine(TopZoomTR, TopZoomBR);
		Gizmos.DrawLine(TopZoomBR, TopZoomBL);
		Gizmos.DrawLine(TopZoomBL, TopZoomTL);
		
		Gizmos.matrix = DefaultMatrix;
		for (int C = 0; C < ClipPosList.Count - 1; C += 2)
		{
			Gizmos.color = ClipColorList[C + 1];
			Gizmos.DrawLine(ClipPosList[C], ClipPosList[C + 1]);
		}
		
		if (ClipPosList.Count > 20)
		{
			ClipPosList.Clear();
			ClipColorList.Clear();
		}
	}
	
	//builds a plane when provided three points that define it
	Plane MakePlane(Vector3 A, Vector3 B, Vector3 C)
	{
		A = transform.TransformPoint(A);
		B = transform.TransformPoint(B);
		C = transform.TransformPoint(C);
		return new Plane(A, B, C);
	}
	
	//makes an edge plane whose normal is the edge direction
	Plane MakeEdgePlane(Vector3 A, Vector3 B)
	{
		A = transform.TransformPoint(A);
		B = transform.TransformPoint(B);
		return new Plane((B - A).normalized, A);
	}
	
	//makes a zoom plane. The normal is always world up crossed against the edge direction. The point on the plane is the first point provided.
	Plane MakeZoomPlane(Vector3 A, Vector3 B)
	{
		A = transform.TransformPoint(A);
		B = transform.TransformPoint(B);
		Vector3 Normal = Vector3.Cross(Vector3.up, (B - A).normalized);
		return new Plane(Normal, A);
	}
	
	//given a point, this calculates how far the point is "inside" the min / max limit
	public float CalcZoomPct(Vector3 Pt)
	{
		float ZoomSize = MaxHeight - MinHeight;
		if (ZoomSize != 0)
		{
			return (MaxHeight - Pt.y) / ZoomSize;
		}
		return 0.0f;
	}
	
	public Vector3 GetZoomPosition(Transform ZoomTrans, float ZoomPct)
	{
		float ZoomSize = MaxHeight - MinHeight;
		Vector3 WorldZoomVec = new Vector3(0f, MaxHeight - (ZoomSize * ZoomPct), 0f);
		
		Vector3 NewCamPos;
		if (LinePlaneIntersection(out NewCamPos, ZoomTrans.position, ZoomTrans.forward, Vector3.up, WorldZoomVec))
		{
			return NewCamPos;
		}
		return ZoomTrans.position;
	}
	
	//the Euclidean method. Takes a point and pushes it back against the plane normal scaled by how far the point is into the plane.
	bool ClipPointAgainstPlane(ref Vector3 Pt, Plane P)
	{
		float Dist = P.GetDistanceToPoint(Pt); //positive values mean that its in the halfspace represented by the plane.
		if (Dist < 0.0f) //if less than zero, it means its in the negative halfspace.
		{
			Pt = Pt + (-P.normal * Dist);
			return true;
		}
		return false;
	}
	
	//finds intersections and "pulls" the endpoint out along it.
	bool ClipLineAgainstPlane(Vector3 PtA, ref Vector3 PtB, Plane P)
	{
		float Dist = P.GetDistanceToPoint(PtB);
		if (Dist < 0.0f)
		{
			Vector3 NewPoint;
			
			Vector3 PointOnPlane = P.normal * -P.distance;
			
			if (LinePlaneIntersection(out NewPoint, PtA, (PtB - PtA).normalized, P.normal, PointOnPlane))
			{
				PtB = NewPoint;
				return true;
			}
		}
		return false;
	}
	
	public Vector3 ClipPosition(Vector3 OldPos, Vector3 NewPos, bool ZoomLocked)
	{	
		//requested new camera position
		Vector3 CamPos = NewPos;
		
		if (ZoomLocked)
		{
			BuildZoomPlanes(OldPos.y);
			for (int P = 0; P < ZoomPlanes.Length; P++)
			{
				ClippedZoom[P] = ClipPointAgainstPlane(ref CamPos, ZoomPlanes[P]);
			}

			ClippedMin = (ClipPointAgainstPlane(ref CamPos, MinPlane));
			ClippedMax = (ClipPointAgainstPlane(ref CamPos, MaxPlane));
		}
		else
		{
			ClipPointAgainstPlane(ref CamPos, FrustumPlanes[0]);
			
			//we project the world position onto each plane
			ClippedLeft = ClipPointAgainstPlane(ref CamPos, FrustumPlanes[1]);
			ClippedRight = ClipPointAgainstPlane(ref CamPos, FrustumPlanes[2]);
			ClippedTop = ClipPointAgainstPlane(ref CamPos, FrustumPlanes[3]);
			ClippedBottom = ClipPointAgainstPlane(ref CamPos, FrustumPlanes[4]);
			
			ClipPointAgainstPlane(ref CamPos, FrustumPlanes[5]);
			
			BuildZoomPlanes(MinHeight);
			for (int P = 0; P < ZoomPlanes.Length; P++)
			{
				ClippedZoom[P] = ClipPointAgainstPlane(ref CamPos, ZoomPlanes[P]);
			}

			ClippedMin = (ClipPointAgainstPlane(ref CamPos, MinPlane));
			ClippedMax = (ClipPointAgainstPlane(ref CamPos, MaxPlane));
		}
		
		//if we hit either the MinPlane or the MaxPlane, we need to reclip against our horizontal planes :)
		if (ClippedMin || ClippedMax)
		{
			for (int P = 0; P < ZoomPlanes.Length; P++)
			{
				ClippedZoom[P] = ClipPointAgainstPlane(ref CamPos, ZoomPlanes[P]);
			}
		}

		Clipped =  (ClippedLeft || ClippedRight || ClippedTop || ClippedBottom || ClippedMin || ClippedMax);
		return CamPos;
	}
	
	// get the intersection between a line and a plane. 
    // If the line and plane are not parallel, the function outputs true, otherwise false.
    public static bool LinePlaneIntersection(out Vector3 intersection, Vector3 linePoint, Vector3 lineVec, Vector3 planeNormal, Vector3 planePoint)
	{
        float length;
        float dotNumerator;
        float dotDenominator;
        Vector3 vector;
		intersection = Vector3.zero;

        //calculate the distance between the linePoint and the line-plane intersection point
        dotNumerator = Vector3.Dot((planePoint - linePoint), planeNormal);
        dotDenominator = Vector3.Dot(lineVec, planeNormal);
 
        //line and plane are not parallel
        if(dotDenominator != 0.0f)
        {
            length =  dotNumerator / dotDenominator;
     
            //create a vector from the linePoint to the intersection point
            vector = (Vector3.Normalize(lineVec) * length);
     
            //get the coordinates of the line-plane intersection point
            intersection = linePoint + vector;
     
            return true;
        }
      	//output not valid
        else
        {
            return false;
        }
    }
}
