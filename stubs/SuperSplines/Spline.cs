// Stand-in for SuperSplines (spline path plug-in): a path that runs straight from node to node through the
// child objects that carry a SplineNode, parametrised 0..1 by arc length.
using System.Collections.Generic;
using UnityEngine;

public class SplineNode : MonoBehaviour
{
	public float CustomValue;
}

public class Spline : MonoBehaviour
{
	public float Length
	{
		get
		{
			List<SplineNode> Nodes = GetNodes();
			float Sum = 0.0f;
			for (int Idx = 1; Idx < Nodes.Count; Idx++)
			{
				Sum += Vector3.Distance(Nodes[Idx - 1].transform.position, Nodes[Idx].transform.position);
			}
			return Sum;
		}
	}

	public GameObject AddSplineNode()
	{
		GameObject Node = new GameObject("SplineNode");
		Node.AddComponent<SplineNode>();
		Node.transform.parent = transform;
		Node.transform.localPosition = Vector3.zero;
		return Node;
	}

	public Vector3 GetPositionOnSpline(float Param)
	{
		List<SplineNode> Nodes = GetNodes();
		if (Nodes.Count == 0)
		{
			return transform.position;
		}
		int Idx;
		float T;
		FindSegment(Nodes, Param, out Idx, out T);
		// Nodes are joined by straight lines in this stub, while SuperSplines can also interpolate
		// curves (Hermite, Bézier, B-spline).
		return Vector3.Lerp(Nodes[Idx].transform.position, Nodes[Idx + 1].transform.position, T);
	}

	public Vector3 GetTangentToSpline(float Param)
	{
		List<SplineNode> Nodes = GetNodes();
		if (Nodes.Count < 2)
		{
			return Vector3.zero;
		}
		int Idx;
		float T;
		FindSegment(Nodes, Param, out Idx, out T);
		return Nodes[Idx + 1].transform.position - Nodes[Idx].transform.position;
	}

	public Quaternion GetOrientationOnSpline(float Param)
	{
		Vector3 Tangent = GetTangentToSpline(Param);
		return Tangent != Vector3.zero ? Quaternion.LookRotation(Tangent) : transform.rotation;
	}

	public float GetCustomValueOnSpline(float Param)
	{
		List<SplineNode> Nodes = GetNodes();
		if (Nodes.Count == 0)
		{
			return 0.0f;
		}
		int Idx;
		float T;
		FindSegment(Nodes, Param, out Idx, out T);
		return Mathf.Lerp(Nodes[Idx].CustomValue, Nodes[Idx + 1].CustomValue, T);
	}

	// The parameter in Start..End of the point on the path nearest Point.
	public float GetClosestPointParam(Vector3 Point, int Iterations = 5, float Start = 0.0f, float End = 1.0f, float Step = 0.01f)
	{
		// Iterations and Step are ignored in this stub, which projects Point onto each straight
		// segment once; SuperSplines uses them for its stepwise search.
		List<SplineNode> Nodes = GetNodes();
		float Total = Length;
		if (Nodes.Count < 2 || Total <= 0.0f)
		{
			return Start;
		}
		float Best = Start;
		float BestDistSqr = float.MaxValue;
		float Walked = 0.0f;
		for (int Idx = 1; Idx < Nodes.Count; Idx++)
		{
			Vector3 A = Nodes[Idx - 1].transform.position;
			Vector3 Segment = Nodes[Idx].transform.position - A;
			float SegLength = Segment.magnitude;
			float T = SegLength > 0.0f ? Mathf.Clamp(Vector3.Dot(Point - A, Segment) / (SegLength * SegLength), 0.0f, 1.0f) : 0.0f;
			float Param = Mathf.Clamp((Walked + T * SegLength) / Total, Start, End);
			float DistSqr = (GetPositionOnSpline(Param) - Point).sqrMagnitude;
			if (DistSqr < BestDistSqr)
			{
				BestDistSqr = DistSqr;
				Best = Param;
			}
			Walked += SegLength;
		}
		return Best;
	}

	List<SplineNode> GetNodes()
	{
		List<SplineNode> Nodes = new List<SplineNode>();
		for (int Idx = 0; Idx < transform.childCount; Idx++)
		{
			SplineNode Node = transform.GetChild(Idx).GetComponent<SplineNode>();
			if (Node)
			{
				Nodes.Add(Node);
			}
		}
		return Nodes;
	}

	// Segment index (to Idx + 1) and the fraction along it at Param of the whole length; one node gives segment 0 to itself.
	static void FindSegment(List<SplineNode> Nodes, float Param, out int Idx, out float T)
	{
		if (Nodes.Count == 1)
		{
			Nodes.Add(Nodes[0]);
		}
		float Total = 0.0f;
		for (int Seg = 1; Seg < Nodes.Count; Seg++)
		{
			Total += Vector3.Distance(Nodes[Seg - 1].transform.position, Nodes[Seg].transform.position);
		}
		float Target = Mathf.Clamp(Param, 0.0f, 1.0f) * Total;
		for (Idx = 0; Idx < Nodes.Count - 2; Idx++)
		{
			float SegLength = Vector3.Distance(Nodes[Idx].transform.position, Nodes[Idx + 1].transform.position);
			if (Target <= SegLength)
			{
				break;
			}
			Target -= SegLength;
		}
		float Last = Vector3.Distance(Nodes[Idx].transform.position, Nodes[Idx + 1].transform.position);
		T = Last > 0.0f ? Mathf.Clamp(Target / Last, 0.0f, 1.0f) : 0.0f;
	}
}
