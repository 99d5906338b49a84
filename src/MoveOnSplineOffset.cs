/*
 * Keeps an object a fixed distance ahead of or behind a MoveOnSpline on the same spline. It
 * repositions in LateUpdate, so it follows where the parent moved in that frame's Update.
 */
using UnityEngine;
using SplineUtilities;

public class MoveOnSplineOffset : MonoBehaviour 
{
	public MoveOnSpline ParentMoveOn;
	public float OffsetUnits;
	private float SplineLength;
	private float UnitsToSpline;

	void Start()
	{
		CheckSplineLength();
	}

	void CheckSplineLength()
	{
		if (ParentMoveOn && ParentMoveOn.Spline && SplineLength != ParentMoveOn.Spline.Length)
		{
			SplineLength = ParentMoveOn.Spline.Length;
			if (SplineLength != 0.0f)
			{
				UnitsToSpline = 1.0f / SplineLength;
			}
		}
	}

	public void UpdatePosition()
	{
		if (ParentMoveOn && ParentMoveOn.Spline)
		{
			CheckSplineLength();
			// OffsetUnits is converted to spline fraction; for example, 5 units on a 50-unit
			// spline adds 0.1.
			float ElapsedTime = ParentMoveOn.ElapsedTime + OffsetUnits * UnitsToSpline;
			transform.position = ParentMoveOn.Spline.GetPositionOnSpline(ElapsedTime);
			transform.rotation = ParentMoveOn.Spline.GetOrientationOnSpline(ElapsedTime);
		}
	}

	void LateUpdate()
	{
		UpdatePosition();
	}
}
