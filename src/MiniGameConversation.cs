/*
 * Holds a list of timed dialogue lines for the spline on the same object. Awake registers each
 * instance in a static per-spline dictionary. When Debug is set, the editor draws a blue sphere at
 * each line's position. The caravan picks one conversation per spline at random and plays each
 * line as it passes SplinePos.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Spline))]
public class MiniGameConversation : MonoBehaviour 
{
	[System.Serializable]
	public class TriggerDatum
	{
		public string Desc;
		/// <summary>
		/// Same units as the caravan's ElapsedTime, and the value is passed to GetPositionOnSpline
		/// for the gizmo.
		/// </summary>
		public float SplinePos;
		public string SoundID;
	}


	/// Public Vars
	public bool Debug;
	public string Desc;
	public List<TriggerDatum> DialogList;


	/// Static Private Vars
	static private Dictionary<Spline, List<MiniGameConversation>> ConversationDict = new Dictionary<Spline, List<MiniGameConversation>>();

	/// Functions

	void Awake()
	{
		Spline Key = GetComponent<Spline>();
		if (ConversationDict.ContainsKey(Key))
		{
			ConversationDict[Key].Add(this);
		}
		else
		{
			ConversationDict.Add(Key, new List<MiniGameConversation>(){this});
		}
	}
	void OnDrawGizmos()
	{
		if (Debug)
		{
			float DebugRadius = 0.5f;
			Gizmos.color = Color.blue;
			Spline Path = GetComponent<Spline>();


			if (Path)
			{
				for (int Idx=0; Idx<DialogList.Count; ++Idx)
				{
					Vector3 Position = Path.GetPositionOnSpline(DialogList[Idx].SplinePos);
					Gizmos.DrawSphere(Position, DebugRadius);
				}
			}
		}
	}
}
