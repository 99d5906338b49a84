using System;
using UnityEngine;
using System.Collections; //For Arrays.

[RequireComponent(typeof(Rigidbody))]
public class Pickup : MonoBehaviour
{
	public string PickupType;
	public int PickupValue = 0;
	public Color PickupColor = Color.white;

	public string PickupSound;

	public bool AutoPickupOn = true;

	//Only valid for spells.
	public Spell SpellPrefab = null;

	public Rune RunePrefab = null;
	
	public InventoryItem ItemPrefab = null;

	private void Start()
	{
		// All drops live on the Drops layer.
		gameObject.layer = LayerMask.NameToLayer("Drops");

		// Unity objects convert to bool, so this is true when no rune is set. Runes never
		// auto-collect. Equipment waits for a touch, and everything else collects after
		// AutoPickupDelay.
		if (RunePrefab == false)
		{
			if (AutoPickupOn == true)
			{
				//Auto-Pickup if we're not an item.
				if (ItemPrefab != null && (ItemPrefab.Type == InventoryItem.ItemType.Equipment))
				{
					//We will wait until someone clicks us.
					return;
				}
				else
				{
					StartCoroutine(AutoPickup());
				}
			}
		}
	}
	
	public void OnInputTouched()
	{
		// Only a true result from PickupItem consumes the drop. Mana first flies to the HUD bar,
		// and the rest are destroyed at once after hiding their floating text.
		if (Game.Instance.PickupItem(this) == true)
		{
			if (PickupType == "Mana")
			{
				StartCoroutine(PlayManaAnim());
			}
			else
			{
				FloatingLabel Text = GetComponent<FloatingLabel>();
				if (Text != null)
				{
					Text.HideFloatingText();
				}
				Destroy(this.gameObject);
			}
		}
	}
	
	private IEnumerator AutoPickup()
	{
		yield return new WaitForSeconds(Game.Instance.Settings.AutoPickupDelay);
		
		OnInputTouched();
	}
	
	private IEnumerator PlayManaAnim()
	{
		//Convert our Hud position into a position in world space.  Use the plane that goes through the drop to calculate the distance.
		Vector3 ScreenPos = Game.Instance.Hud.HudCam.WorldToScreenPoint(Game.Instance.Hud.ManaFill.transform.position);
		ScreenPos.z = 0.0f;
		Ray R = Camera.main.ScreenPointToRay(ScreenPos);
		
		Plane P = new Plane(Camera.main.transform.forward, Camera.main.transform.position + (Camera.main.transform.forward * 20.0f));
		float RDist;
		P.Raycast(R, out RDist);
		Vector3 GoalPos = R.GetPoint(RDist);
		
		Vector3 OrigPos = transform.position;
		
		//Disable our colliders so we can't click on ourselves.
		Collider[] AllCol = GetComponentsInChildren<Collider>(true);
		foreach (Collider Col in AllCol)
		{
			Col.enabled = false;
		}
		
		//No gravity, just move up to the goal position.
		Rigidbody RB = GetComponent<Rigidbody>();
		if (RB != null)
		{
			RB.useGravity = false;
		}
		
		float TweenDuration = 0.5f;
		float TweenElapsed = 0.0f;
		//Move ourselves up.
		while (TweenElapsed < TweenDuration)
		{
			TweenElapsed += Time.deltaTime;
			// SmoothStep clamps its input, so an elapsed time past 0.5 still lands exactly on
			// GoalPos.
			transform.position = Vector3.Lerp(OrigPos, GoalPos, Mathf.SmoothStep(0, 1.0f, TweenElapsed / TweenDuration));
			yield return null;	//Wait until next frame.
		}
		
		Destroy(gameObject);
	}
	
	private void SetLayerRecursive(Transform Trans, int Layer)
	{
		if (Trans != null)
		{
			Trans.gameObject.layer = Layer;
			foreach (Transform TransChild in Trans)
			{
				SetLayerRecursive(TransChild, Layer);
			}
		}
	}
	
	/// <summary>
	/// Returns the first match found or null. "Spell" matches any pickup with a SpellPrefab,
	/// whatever its PickupType.
	/// </summary>
	public static Pickup FindType(string Type)
	{
		Pickup[] AllPickups = FindObjectsOfType(typeof(Pickup)) as Pickup[];
		foreach (Pickup Obj in AllPickups)
		{
			//Spell is a special case.  We actually need to look at the prefab type to deterimine if we're a Spell.
			if (Obj != null)
			{
				if (Type == "Spell" && Obj.SpellPrefab != null)
				{
					return Obj;
				}
				else if (Obj.PickupType == Type)
				{
					return Obj;
				}
			}
		}
		return null;
	}
}
