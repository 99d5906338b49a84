/*
 * Builds a fading ribbon mesh on a separate object created in Start, from points fed in through
 * AddPoint. AddPoint keeps moving the newest point, and appends a new one once input is beyond
 * MinVertexDistance. Update drops expired points and rebuilds the mesh whenever RebuildMesh is
 * set.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicTrailMesh : MonoBehaviour
{
	public Material TrailMat;
	
	public float MinVertexDistance = 10; // min distance between vertices
	public float LifeTime = 0.2f; //life time of points
	public float StartWidth = 20;
	public float EndWidth = 1;
	
	public GameObject MeshObj;
	
	public class TrailPoint
	{
		public float TimeCreated;
		public Vector3 Position;
		public TrailPoint(Vector3 Pos, float Time)
		{
			Position = Pos;
			TimeCreated = Time;
		}
	}
	
	Vector3 LastPosition = Vector3.zero;
	List<TrailPoint> Points = new List<TrailPoint>();
	/// <summary>
	/// Newest point; each AddPoint call moves it and refreshes its time until a newer point is
	/// appended.
	/// </summary>
	TrailPoint CurPoint;
	
	
	
	bool RebuildMesh;
	
	void Start()
	{
		//create and assign the mesh obj
		MeshObj = new GameObject("TrailMesh");
		MeshObj.AddComponent<MeshFilter>();
		MeshObj.AddComponent<MeshRenderer>();
		MeshObj.renderer.material = TrailMat;
		MeshObj.layer = gameObject.layer;
	}
	
	float GetTime()
	{
		return Time.realtimeSinceStartup;
	}
	
	//will be updated on the end
	public void AddPoint(Vector3 Point)
	{
		// The first call adds two points at one spot: one stays fixed and the other tracks later
		// input, giving a segment.
		if (Points.Count > 0)
		{
			CurPoint.Position = Point;
			CurPoint.TimeCreated = GetTime();
			RebuildMesh = true;
			
			// Squared distances skip a square root; with MinVertexDistance 10, a point is appended
			// only once input is over 10 units from LastPosition.
			float DistSQ = MinVertexDistance * MinVertexDistance;
			float LastDistSQ = (LastPosition - Point).sqrMagnitude;
			if (LastDistSQ > DistSQ)
			{
				LastPosition = Point;
				Points.Add(new TrailPoint(Point, GetTime()));
				CurPoint = Points[Points.Count - 1];
				RebuildMesh = true;
			}
		}
		else
		{
			LastPosition = Point;
			Points.Add(new TrailPoint(Point, GetTime()));
			Points.Add(new TrailPoint(Point, GetTime()));
			CurPoint = Points[Points.Count - 1];
			RebuildMesh = true;
		}
	}
	
	void Update()
	{
		//remove old points
		int PointsToRemove = 0;
		// Points are in creation order, so expired ones form a prefix and the scan stops at the
		// first live point.
		for (int i = 0; i < Points.Count; i++)
		{
			if (GetTime() - Points[i].TimeCreated > LifeTime)
				PointsToRemove++;
			else
				break;
		}
		
		if(PointsToRemove > 0)
		{
			Points.RemoveRange(0, PointsToRemove);
			RebuildMesh = true;
		}
		
		if(RebuildMesh)
		{
			RebuildMesh = false;
			Mesh TrailMesh = MeshObj.GetComponent<MeshFilter>().mesh;
			TrailMesh.Clear();
			
			if(Points.Count > 1)
			{
			
				float invLifeTime = 1f / LifeTime;
				Vector3[] NewVertices = new Vector3[Points.Count * 2];
				Vector2[] NewUVs = new Vector2[Points.Count * 2];
				int[] NewTriangles = new int[(Points.Count - 1) * 6];
				Color[] clrs = new Color[Points.Count * 2];
				for (int i=0; i < Points.Count ; i++)
				{
					// With LifeTime 0.2, a point 0.05 s old gives 0.25: width 15.25 between 20 and
					// 1, alpha 0.75.
					float Percent = (GetTime() - Points[i].TimeCreated) * invLifeTime;
					
					float Width = Mathf.Lerp(StartWidth, EndWidth, Percent);
					
					//get the dir
					Vector3 ScreenDir = Vector3.zero;
					if (i == 0)
					{
						ScreenDir = Points[1].Position - Points[0].Position;
					}
					else
					{
						ScreenDir = Points[i].Position - Points[i - 1].Position;
					}
					
					// Crossing the segment direction with forward gives a sideways offset in the
					// XY plane, and each point gets a vertex half the width to either side.
					Vector3 Perpendicular = Vector3.Cross(ScreenDir, Vector3.forward).normalized;
					
					NewVertices[i * 2] = Points[i].Position + Perpendicular * Width * .5f;
					NewVertices[i * 2 + 1] = Points[i].Position + (-Perpendicular) * Width * .5f;
					
					Color clr = Color.white;
					clr.a = 1 - Percent;
					clrs[i * 2] = clrs[i * 2 + 1] = clr;
					
					NewUVs[i * 2] = new Vector2(0, 0);
					NewUVs[i * 2 + 1] = new Vector2(1, 1);
					
					if(i > 0)
					{
						// Segment i-1 to i is a quad of two triangles over vertices 2i-2 to 2i+1.
						NewTriangles[(i - 1) * 6] = i * 2 - 2;
						NewTriangles[(i - 1) * 6 + 1] = i * 2  - 1;
						NewTriangles[(i - 1) * 6 + 2] = i * 2;
						
						NewTriangles[(i - 1) * 6 + 3] = i * 2 + 1;
						NewTriangles[(i - 1) * 6 + 4] = i * 2;
						NewTriangles[(i - 1) * 6 + 5] = i * 2 - 1;
					}
			
				}
			
				TrailMesh.vertices = NewVertices;
				TrailMesh.colors = clrs;
				TrailMesh.uv = NewUVs;
				TrailMesh.triangles = NewTriangles;
			}
				
		}
		
		
	}
}
