using UnityEngine;
using System.Collections;

public class TutorialCheckTornadoMovement : MonoBehaviour {

	public TutorialEvent TutorialToSendMessageTo;
	public string CompletedMessage;
	public float MovementAmountNeeded = 10;
	
	void Start () {
		Game.Instance.OnSpellCast += CheckTornadoCast;

	}

	void Update () {
	
	}


	public void CheckTornadoCast(Spell Sp)
	{
		if (Sp.SpellID == 4)
		{
			// Unsubscribe first so a second tornado cast cannot start another monitor.
			Game.Instance.OnSpellCast -= CheckTornadoCast;
			StartCoroutine(MonitorTornadoMovement());
		}
	}

	IEnumerator MonitorTornadoMovement()
	{
		//wait a couple seconds in case of having moved the mouse offscreen into a zone to cast the spell (which it will be)
		yield return new WaitForSeconds(2);

		TornadoMovement Tornado = FindObjectOfType(typeof(TornadoMovement)) as TornadoMovement;
		// A destroyed tornado is falsy, so the loop also ends when it is gone; if none is found
		// the step completes at once.
		while (Tornado && Tornado.TornadoMovementAccum < MovementAmountNeeded)
		{
			yield return null;
		}

		TutorialToSendMessageTo.TutorialCompletedMessage (CompletedMessage);
		gameObject.SetActive(false);
	}

}
