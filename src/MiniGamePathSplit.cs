/*
 * Data placed on a spline: the branches offered at its end, with the distance along each branch
 * for its marker, and how many ambushes to enable on this spline.
 */
using UnityEngine;

public class MiniGamePathSplit : MonoBehaviour
{
	[System.Serializable]
	public class SplitDatum
	{
		public Spline Path;
		public float ChooseDirDist;
	}


	/// Public Vars
	public SplitDatum[] PathSplits;
	/// <summary>
	/// Read by MiniGameAmbush.EnableRandomAmbush.
	/// </summary>
	public int RandomAmbushCount = 1;
}
