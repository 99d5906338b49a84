/*
 * Stops a caravan at points along a path to play a short scripted beat, and lets the castle be
 * moved onto a chosen path. Each trigger files itself under its spline in a shared static table
 * and starts inactive. MoveCastleTo later wakes every trigger on one spline and reparents the
 * castle. When a caravan enters, HandleTrigger pauses it, frames the camera, turns the Lorlanix
 * toward it, drops loot, and waits on dialog and any castle teleport. It then shows results at the
 * path's end or resumes the caravan.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[RequireComponent(typeof(SphereCollider))]
[RequireComponent(typeof(PlaceOnSpline))]
public class MiniGameLorlanixTrigger : MonoBehaviour 
{
	public Transform CastleTrans;
	private static Dictionary<Spline, List<MiniGameLorlanixTrigger>> TriggerDict = new Dictionary<Spline, List<MiniGameLorlanixTrigger>>();
	public string DialogSoundID;
	public bool TeleportCastle;
	public Transform CameraTrans;
	public LootTable Loot;
	public Transform LootTrans;
	public bool EndOfPath = false;

	void Awake()
	{
		PlaceOnSpline POS = GetComponent<PlaceOnSpline>();
		if (TriggerDict.ContainsKey(POS.Spline))
		{
			TriggerDict[POS.Spline].Add(this);
		}
		else
		{
			TriggerDict.Add(POS.Spline, new List<MiniGameLorlanixTrigger>() {this});
		}
		// Stays hidden until MoveCastleTo activates the triggers for this spline.
		gameObject.SetActive(false);
	}

	void OnTriggerEnter(Collider Other)
	{
		MiniGameCaravan Caravan = Other.GetComponent<MiniGameCaravan>();
		if (Caravan)
		{
			StartCoroutine(HandleTrigger(Caravan));
		}
	}

	IEnumerator HandleTrigger(MiniGameCaravan Caravan)
	{
		Caravan.PauseMoving(true);

		if (CameraTrans)
		{
			MiniGameCamera Cam = Camera.main.GetComponent<MiniGameCamera>();
			if (Cam)
			{
				Cam.SetCamFixedLoc(CameraTrans, 0.3f);
			}
		}

		MiniGame.Instance.Lorlanix.LookToward(Caravan.transform);

		List<Pickup> DropList = new List<Pickup>();

		if (Loot)
		{
			Loot.DropLootAt(LootTrans ? LootTrans : transform);
		}

		if (!string.IsNullOrEmpty(DialogSoundID))
		{
			AudioObject AudioObj = AudioController.Play(DialogSoundID);
			yield return new WaitForSeconds(AudioObj.timeUntilEnd);
		}

		if (TeleportCastle)
		{
			yield return StartCoroutine(MiniGame.Instance.Castle.Teleport());
		}

		while (DropList.Count > 0)
		{
			DropList.Remove(null);
			yield return null;
		}

		if (EndOfPath)
		{
			MiniGame.Instance.ShowResults();
		}
		else
		{
			Caravan.PauseMoving(false);
		}
	}

	public static void MoveCastleTo(Spline Path)
	{
		if (TriggerDict.ContainsKey(Path))
		{
			List<MiniGameLorlanixTrigger> Triggers = TriggerDict[Path];
			for (int Index = 0; Index < Triggers.Count; ++Index)
			{
				// The Unity null check skips triggers that have been destroyed but are still
				// listed.
				if (Triggers[Index])
				{
					Triggers[Index].gameObject.SetActive(true);
				}
				if (Triggers[Index] && Triggers[Index].CastleTrans)
				{
					Transform CastleTrans = MiniGame.Instance.Castle.transform;
					// If several triggers on the path set CastleTrans, the last one in the list
					// wins.
					CastleTrans.parent = Triggers[Index].CastleTrans;
					CastleTrans.localPosition = Vector3.zero;
					CastleTrans.localRotation = Quaternion.identity;
				}
			}
		}
	}
}
