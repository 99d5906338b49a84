// Stand-in for SuperSplines' SplineUtilities: wraps a spline parameter into Start..End by the wrap mode.
using UnityEngine;

namespace SplineUtilities
{
	public static class SplineUtils
	{
		public static float WrapValue(float Value, float Start, float End, WrapMode Mode)
		{
			switch (Mode)
			{
				case WrapMode.Loop:
					float Range = End - Start;
					float Wrapped = (Value - Start) % Range;
					return Start + (Wrapped < 0.0f ? Wrapped + Range : Wrapped);
				case WrapMode.PingPong:
					return Start + Mathf.PingPong(Value - Start, End - Start);
				default:
					return Mathf.Clamp(Value, Start, End);
			}
		}
	}
}
