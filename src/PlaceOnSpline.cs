using System.Collections;
using UnityEngine;

public class PlaceOnSpline : MonoBehaviour
{
	public Spline Spline = null;

	//Even though we're updating the world in the helper class.  We need to be able to update through code as well.
	public float Position = 0.0f;
	public bool  PosInUnits = false;

	/// <summary>
	/// Position is in world units, so 5 on a 20-unit spline gives 0.25. It re-places only when the
	/// length changes and is nonzero, and loops until stopped.
	/// </summary>
	public IEnumerator UpdatePosInUnits()
	{
		PosInUnits = true;
		float OldLength = 0.0f;
		while (true)
		{
			if (OldLength != Spline.Length && Spline.Length != 0.0f)
			{
				//We could move the object manually for Position, but...
				//This is much more elegant, the only drawback is that expensive call to compute the total length of the spline.
				float UnitsToSpline = 1.0f / Spline.Length;
				transform.position = Spline.GetPositionOnSpline(Position * UnitsToSpline);
				transform.rotation = Spline.GetOrientationOnSpline(Position * UnitsToSpline);
				
				OldLength = Spline.Length;
			}
			yield return null;	//Wait till the next library update.
		}
	}
}
