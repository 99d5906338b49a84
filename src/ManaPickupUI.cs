/*
 * Animates mana pickups. Each CoUpdate clones TextUpdateObject as a "+value" popup and moves it
 * toward DestinationObject. On arrival it adds the value to the static CumulativeTotal and shows
 * the shared master panel. Update counts a displayed number up to that total as "Mana +N", then
 * fades the panel. The totals, alpha and master panel are static, so all instances share them.
 * Only the first instance to start registers with Game.Instance and sets up the master panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ManaPickupUI : MonoBehaviour
{
	public GameObject DestinationObject;
	public GameObject TextUpdateObject;
	public GameObject MasterPanelObject;
	private float CameraAspect;

    [HideInNormalInspector] static float CumulativeTotal;
	[HideInNormalInspector] static float TempNumber;
	[HideInNormalInspector] public float LastUpdateTime;
	[HideInNormalInspector] private static string ManaText;
	[HideInNormalInspector] private static float MasterAlpha;
	[HideInNormalInspector] private static UIPanel MasterPanel;
	[HideInNormalInspector] private static UILabel MasterLabel;
	public float CollectDuration = 1.25f;
	private float CollectSpeed;
	public float MinCollectRate = 100;

	void Start()
	{
		// With the defaults, CollectSpeed = 1 / 1.25 = 0.8 and MinCollectRate becomes 100 / 0.8 =
		// 125.
		CollectSpeed = (1/CollectDuration);
		MinCollectRate = MinCollectRate / CollectSpeed;
	
		// Only the first instance registers and sets up the shared master panel and label.
		if ( !Game.Instance.ManaPickupUI )
		{
			Game.Instance.ManaPickupUI = this;

			if (Camera.main)
			{
				CameraAspect = Camera.main.aspect;
			}

			MasterPanel = MasterPanelObject.GetComponent<UIPanel>();
			MasterLabel = MasterPanelObject.GetComponentInChildren<UILabel>();
			TextUpdateObject.GetComponent<UIPanel>().alpha = (0);
			MasterPanel.alpha = 0;
			MasterAlpha = 0.0f;
			transform.position = DestinationObject.transform.position;
		}


		// The popup template and master panel are active only during gameplay. OnEnable repeats
		// this check.
		if ( Game.Instance.InGame )
		{
			TextUpdateObject.SetActive(true);
			MasterPanelObject.SetActive(true);
		}
		else
		{
			TextUpdateObject.SetActive(false);
			MasterPanelObject.SetActive(false);
		}
	}

	private void OnEnable()
	{
		if ( Game.Instance.InGame )
		{
			TextUpdateObject.SetActive(true);
			MasterPanelObject.SetActive(true);
		}
		else
		{
			TextUpdateObject.SetActive(false);
			MasterPanelObject.SetActive(false);
		}
	}

	void Update ()
	{
		if (MasterAlpha > 0.0f)
		{
			// This is refreshed while the master panel is visible, which keeps CumulativeTotal
			// from being reset below.
			LastUpdateTime = Time.time;

			if ( TempNumber != CumulativeTotal )
			{
				// The step is max(125, total) * 0.8 per second. Small totals climb at least 100
				// per second, and larger ones finish in about 1.25 s, for example 500 climbs at
				// 400 per second.
				TempNumber = Mathf.MoveTowards(TempNumber, CumulativeTotal, Mathf.Max(MinCollectRate, CumulativeTotal) * CollectSpeed * Time.deltaTime);
			}

			// The text updates only while MasterAlpha is exactly 2, that is, before the fade
			// starts.
			if(MasterAlpha == 2)
			{
				ManaText = "Mana +" + Mathf.Ceil(TempNumber).ToString();
				MasterLabel.text = ManaText;
			}
			// The fade starts only after the displayed number has reached the total.
			if( TempNumber == CumulativeTotal)
			{
				MasterAlpha -= Time.deltaTime;
				MasterPanel.alpha = Mathf.Min(MasterAlpha, 1);
			}
			// Near-zero alpha snaps to hidden and restarts the displayed count from 0.
			if ( MasterAlpha < 0.1f )
			{
				MasterAlpha = 0.0f;
				MasterPanel.alpha = MasterAlpha;
				TempNumber = 0;
			}
		}

		// Once the master panel has been idle for more than 0.1 s, the total resets, so the next
		// pickups count from zero.
		if (Time.time > LastUpdateTime + 0.100f )
		{
			CumulativeTotal = 0;
        }


		// Changing the aspect ratio moves the destination anchor, so this object is re-aligned to
		// it.
		if ( Camera.main && CameraAspect != Camera.main.aspect  &&  DestinationObject )
		{
			transform.position = DestinationObject.transform.position;
			CameraAspect = Camera.main.aspect;
		}
	}

	/// <summary>
	/// Must be run with StartCoroutine. Position is the popup's starting local position, and
	/// ManaValue is added to the shared total once the popup arrives.
	/// </summary>
	public IEnumerator CoUpdate( float ManaValue, Vector3 Position )
	{
		GameObject ManaUIInstance = (GameObject)Instantiate(TextUpdateObject);

		if ( ManaUIInstance )
		{
			float Alpha = 2;

			float ScaleMult = 0.25f;

			ManaUIInstance.transform.parent = gameObject.transform.parent;
			ManaUIInstance.transform.localPosition = transform.localPosition;
			ManaUIInstance.transform.localScale = Vector3.one;

			if ( DestinationObject )
			{
				ManaUIInstance.transform.position = DestinationObject.transform.position;
			}
			else
			{
				Debug.LogWarning("DESTINATION OBJECT FOR GOLDUI MISSING, WILL NOT SHOW GOLD PICKUPS");
			}
			// The target is the destination's position, expressed in the parent's local space.
			Vector3 FinalPosition = ManaUIInstance.transform.localPosition;
			UILabel ManaLabel = ManaUIInstance.GetComponentInChildren<UILabel>();
			Vector3 CurrentPosition = Position;
			UIPanel ParentPanel = ManaUIInstance.GetComponent<UIPanel>();
			Vector2 Scale = (ManaLabel ? ManaLabel.transform.localScale : GetComponent<UIPanel>().transform.localScale);

			if ( ParentPanel )
			{
			
				ParentPanel.alpha = 0;
			}
			if ( ManaUIInstance )
			{

				ManaLabel.text = (ManaLabel?"+" + ManaValue.ToString():"-" );
			}


			while ( Alpha > 0.0f  )
			{

				// When the aspect changes mid-flight, the target is recomputed from this object
				// after re-aligning it.
				if ( CameraAspect != Camera.main.aspect && DestinationObject )
				{
					transform.position = DestinationObject.transform.position;
					FinalPosition = transform.localPosition;
					CameraAspect = Camera.main.aspect;
				}
				if(ParentPanel)
				{	
					ParentPanel.alpha = Mathf.Min(Alpha, 1);
				}
				if(ScaleMult < 1.0f && ManaLabel)
				{

					// ScaleMult grows from 0.25 by 3 per second, so the label reaches full scale
					// after 0.25 s.
					ScaleMult += Time.deltaTime *3;
					ManaLabel.transform.localScale = Scale * Mathf.Min(1, ScaleMult);
				}

				if ( CurrentPosition != FinalPosition )
				{
					// The popup moves a fixed 20 units per frame, independent of frame time. A
					// popup 100 units away arrives in about 5 frames.
					CurrentPosition = Vector3.MoveTowards(CurrentPosition, FinalPosition, 20);
					if(ParentPanel)
					{
						ParentPanel.transform.localPosition = CurrentPosition;
					}
					
					// Within 20 units the popup counts as arrived. It adds its value, ends its own
					// loop by zeroing Alpha, and is destroyed.
					if ( Vector3.Distance(CurrentPosition, FinalPosition) < 20 )
					{
						CumulativeTotal += ManaValue;
						Alpha = 0;

						// Setting MasterAlpha to 2 makes Update count toward the new total and
						// refresh the label.
						MasterAlpha = 2.0f;
						MasterPanel.alpha = 1.0f;

						CurrentPosition = FinalPosition;
						Destroy(ManaUIInstance);
					}
				}

				yield return null;
			}
		}
    }
}
