/*
 * Turns the children's local positions into formation offsets. Each child becomes a pair of depth
 * from z and side from x, and the pairs are sorted front to back. Depth is then measured from the
 * frontmost child, and when CenterOnPath is set, side is shifted by the average x.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnFormation : MonoBehaviour {

	public bool CenterOnPath = true;

	static int SortFrontToBack(Vector2 A, Vector2 B) 
	{
		
		// Higher z comes first. Ties go to the smaller absolute side offset, so the member nearest
		// the center leads.
		if(A.x != B.x)
		{
			return B.x.CompareTo (A.x);
		}
		else
		{
			return Mathf.Abs(A.y).CompareTo(Mathf.Abs (B.y));
		}
	}

	public int GetFormationCount()
	{
		return transform.childCount;
	}

	public List<Vector2> GetFormationOffsets()
	{
		List<Vector2> OffsetList = new List<Vector2>();
		float combinedX = 0.0f;
		float CenterDif = 0.0f;
		foreach(Transform child in transform)
		{
			combinedX += child.localPosition.x;
			OffsetList.Add(new Vector2(child.localPosition.z,child.localPosition.x));
		}
		
		OffsetList.Sort(SortFrontToBack);
		
		if(CenterOnPath && OffsetList.Count > 0)
		{
			CenterDif = combinedX / OffsetList.Count;
		}
		// Looping from the end keeps OffsetList[0] unchanged until last, because every entry is
		// measured against it, and at i = 0 it becomes zero itself. Z values 4, 2 and 0 give
		// depths 0, 2 and 4.
		for(int i = OffsetList.Count-1; i >= 0; --i)
		{
			Vector2 Tempy = OffsetList[i];
			Tempy.x = Mathf.Abs (Tempy.x - OffsetList[0].x);
			if(CenterOnPath)
			{
				Tempy.y -= CenterDif;
			}
			OffsetList[i] = Tempy;
		}

		return OffsetList;
	}
}
