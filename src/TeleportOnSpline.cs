/*
 * Moves any MoveOnSpline entering this trigger onto Destination's spline at its position, keeping
 * offset and speed, played once.
 */
using UnityEngine;

public class TeleportOnSpline : MonoBehaviour
{
	public PlaceOnSpline Destination;

	private void OnTriggerEnter(Collider Other)
	{
		if (Destination)
		{
			var Mos = Other.GetComponent<MoveOnSpline>();
			if (Mos)
			{
				Mos.SetSpline(Destination.Spline, Mos.Offset, Mos.Speed, Destination.Position, WrapMode.Once);
			}
		}
	}
}
