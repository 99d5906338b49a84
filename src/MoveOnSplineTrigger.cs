using System.Collections;
using System.Collections.Generic; //For Arrays.
using UnityEngine;

/// <summary>
/// Marks spline movers entering this trigger as paused or stopped, but only instances of a prefab
/// in PrefabList.
/// </summary>
[ExecuteInEditMode]
public class MoveOnSplineTrigger : MonoBehaviour
{
	public float PauseTime = 0.0f;
	public bool AttackWhilePaused = false;
	public bool TriggerReachedEnd = false;
	public int TriggerCount = 0;
	public List<GameObject> PrefabList;

	[HideInInspector]
	public GameObject TriggerOnPrefabType = null;

	private int TriggerFired = 0;

	// Use this for initialization
	private void OnEnable()
	{
		TriggerFired = 0;
	}

	private void OnTriggerEnter(Collider Other)
	{
		MoveOnSpline Move = Other.GetComponent<MoveOnSpline>();
		foreach (GameObject Prefab in PrefabList)
		{
			if (Move != null && GameObjectInstance.CheckRefID(Other, Prefab))
			{
				//Check if we stop after X number of triggers are fired.
				if (TriggerCount != 0)
				{
					// A TriggerCount of zero means no limit. Otherwise every match raises the
					// counter, and matches after the TriggerCount-th are skipped until the object
					// is re-enabled.
					if (((++TriggerFired) > TriggerCount))
					{
						continue;
					}
				}
				if (TriggerReachedEnd)
				{
					//Move our object no more.
					Move.StopMoving();
				}
				else
				{
					// Zero never pauses. A negative value pauses with no timed resume, and a
					// positive one resumes after that many seconds.
					if (PauseTime != 0.0f)
					{
						 // Pause the spline forever, or for a given ammount of time.
						Move.PauseMoving(true, this);

						if (PauseTime > 0.0f)
						{
							StartCoroutine(UnPauseMovement(Move, PauseTime));
						}
					}
				}
			}
		}
	}

	private IEnumerator UnPauseMovement(MoveOnSpline Move, float WaitTime)
	{
		yield return new WaitForSeconds(WaitTime);

		if (Move != null)
		{
			//Check if we're playing an attack animation before we unpause.
			Animator Anim = Move.GetComponent<Animator>();
			// Hold the pause while layer 0 is in the Signature state so the attack plays out.
			while (Anim != null && Anim.GetCurrentAnimatorStateInfo(0).IsName("Signature"))
			{
				yield return null;
			}

			Move.PauseMoving(false, this);
		}
	}
}
