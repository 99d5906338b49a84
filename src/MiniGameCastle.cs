/*
 * Registers the castle with MiniGame. Teleport is a coroutine that spawns a start effect and
 * counts TeleportDuration down each frame. In the last three seconds it stops the start effect's
 * particles and spawns the end effect, and when the timer reaches zero it hides the castle.
 */
using UnityEngine;
using System.Collections;

public class MiniGameCastle : MonoBehaviour
{
	public GameObject TeleportStartPrefab;
	public GameObject TeleportEndPrefab;
	public GameObject TeleportReadyObject;

	public float LorlanixOffset = 16.1f;
	public float TeleportDuration = 10f;

	// Use this for initialization
	void Start ()
	{
		MiniGame.Instance.Castle = this;
	}
	
	public IEnumerator Teleport()
	{
		GameObject TeleportStartEffect = null;
		GameObject TeleportEndEffect = null;
		if (TeleportStartPrefab)
		{
			TeleportStartEffect = Instantiate(TeleportStartPrefab, transform.position, transform.rotation) as GameObject;
		}


		// Loop until timer runs out.
		float TeleportTimer = TeleportDuration;
		// Scales both the countdown rate and the end-effect threshold. At 1 the timer runs in
		// plain seconds.
		float TeleportTimerMult = 1f;
		while(TeleportTimer > 0f)
		{
			// Clamped at zero so the check below sees exactly 0 and ends the loop.
			TeleportTimer = Mathf.Max(0f, TeleportTimer - Time.deltaTime * TeleportTimerMult);
			// With TeleportDuration 10, the end effect appears once the timer drops below 3, about
			// 7 seconds in. After it exists, this branch no longer runs.
			if (!TeleportEndEffect && TeleportTimer < 3 * TeleportTimerMult)
			{
				Game.Instance.StopAllParticles(TeleportStartEffect);
				if (TeleportEndPrefab)
				{
					TeleportEndEffect = Instantiate(TeleportEndPrefab, transform.position, transform.rotation) as GameObject;
				}
			}

			if (TeleportTimer <= 0f)
			{
				gameObject.SetActive(false);
				yield break;
			}

			yield return null;
		}
	}
}
