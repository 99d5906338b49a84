/*
 * Turns single-finger taps on world objects into events. On touch begin it raycasts from the main
 * camera and remembers the highest-priority object under the finger. On touch end it fires only if
 * that same object is still under the finger, sending an OnInputTouched message to the object and
 * raising the OnInputTouched event. Touches with more than one point go to the cancel handler and
 * are otherwise ignored.
 */
using UnityEngine;
using TouchScript.Events;
using TouchScript;
using TouchScript.Gestures;
using TouchScript.Hit;

public class MiniGameTouchEvents : MonoBehaviour 
{
	public event System.Action<GameObject> OnInputTouched;
	private GameObject PressObj;

	void Start () 
	{
		if (TouchManager.Instance)
		{
			TouchManager.Instance.TouchesBegan += OnTouchesBegan;
			TouchManager.Instance.TouchesEnded += OnTouchesEnded;
			TouchManager.Instance.TouchesMoved += OnTouchesMoved;
			TouchManager.Instance.TouchesCancelled += OnTouchesCancelled;
		}
	}
	
	void OnDestroy()
	{
		if (TouchManager.Instance)
		{
			TouchManager.Instance.TouchesBegan -= OnTouchesBegan;
			TouchManager.Instance.TouchesEnded -= OnTouchesEnded;
			TouchManager.Instance.TouchesMoved -= OnTouchesMoved;
			TouchManager.Instance.TouchesCancelled -= OnTouchesCancelled;
		}
		// Drops every subscriber to the event as this component goes away.
		if (OnInputTouched != null)
		{
			foreach (var del in OnInputTouched.GetInvocationList())
			{
				OnInputTouched -= del as System.Action<GameObject>;
			}
		}
	}

	private void OnTouchesBegan(object sender, TouchEventArgs e) 
	{
		if (!enabled)
		{
			return;
		}
		// Multi-touch is not treated as a tap, and PressObj is left unchanged here.
		if (e.TouchPoints.Count > 1)
		{
			OnTouchesCancelled(sender, e);
			return;
		}

		foreach (var touch in e.TouchPoints)
		{
			PressObj = GetBestWorldObj(touch);
		}
	}

	private void OnTouchesMoved(object sender, TouchEventArgs e) 
	{
		if (!enabled)
		{
			return;
		}
		if (e.TouchPoints.Count > 1)
		{
			OnTouchesCancelled(sender, e);
			return;
		}
	}
	
	private void OnTouchesEnded(object sender, TouchEventArgs e) 
	{
		if (!enabled)
		{
			return;
		}
		if (e.TouchPoints.Count > 1)
		{
			OnTouchesCancelled(sender, e);
			return;
		}

		foreach (var touch in e.TouchPoints)
		{
			// Press and release must land on the same object, so dragging off it before lifting
			// gives no tap.
			if (PressObj && CheckHitObj(touch, PressObj))
			{
				PressObj.SendMessage("OnInputTouched", SendMessageOptions.DontRequireReceiver);
				if (OnInputTouched != null) { OnInputTouched(PressObj); }
			}
		}
	}
	
	private void OnTouchesCancelled(object sender, TouchEventArgs e) 
	{
		if (!enabled)
		{
			return;
		}
	}

	private bool CheckHitObj(TouchScript.TouchPoint Point, GameObject HitObj)
	{
		if (Point.Layer.Camera == Camera.main)
		{
			Ray touchRay = Camera.main.ScreenPointToRay(Point.Position);
			RaycastHit[] Hits = Physics.RaycastAll(touchRay);
			foreach (RaycastHit Hit in Hits)
			{
				if (Hit.transform.gameObject == HitObj)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Ranks every object the ray passes through, not just the nearest. From highest to lowest:
	/// MiniGamePathSelect 7, Player 6, Pickup 5, a selectable BiscuitBombLoc 4, BiscuitBomb 3,
	/// EnemyAI 2, Destructable 1, anything else 0. For example, a ray through an EnemyAI and a
	/// Pickup returns the Pickup. On equal priority the first hit seen is kept, because the
	/// comparison is strict.
	/// </summary>
	private GameObject GetBestWorldObj(TouchPoint Point)
	{
		if (Point.Layer && Point.Layer.Camera == Camera.main)
		{
			Ray touchRay = Camera.main.ScreenPointToRay(Point.Position);
			RaycastHit[] Hits = Physics.RaycastAll(touchRay);
			GameObject Best = null;
			int BestPriority = -1;
			foreach (RaycastHit Hit in Hits)
			{
				int Priority = 0;
				GameObject HitObj = Hit.transform.gameObject;

				if (HitObj.GetComponent<Pickup>() != null)
				{
					Priority = 5;
				}
				else if (HitObj.GetComponent<BiscuitBombLoc>() != null && HitObj.GetComponent<BiscuitBombLoc>().CanSelect())
				{
					Priority = 4;
				}
				else if (HitObj.GetComponent<BiscuitBomb>() != null)
				{
					Priority = 3;
				}
				else if (HitObj.GetComponent<EnemyAI>() != null)
				{
					Priority = 2;
				}
				else if (HitObj.GetComponent<Destructable>() != null)
				{
					Priority = 1;
				}
				else if (HitObj.GetComponent<Player>() != null)
				{
					Priority = 6;
				}
				else if (HitObj.GetComponent<MiniGamePathSelect>() != null)
				{
					Priority = 7;
				}

				if (Priority > BestPriority)
				{
					BestPriority = Priority;
					Best = HitObj;
				}
			}
			// Objects with none of the listed components score 0, so a ray that hits only such
			// objects yields null.
			if (BestPriority > 0)
			{
				return Best;
			}
		}
		return null;
	}
}
