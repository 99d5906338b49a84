/*
 * Animates gold pickups: CoUpdate spawns a copy of TextUpdateObject with the amount, moves it
 * toward DestinationObject, and on arrival adds the amount to a running total and shows the master
 * panel. Update then counts the shown number up to that total, holds the panel, fades it, and
 * clears the total shortly after it has faded. The total, count and master panel are static and
 * shared by all instances; the first instance to start registers itself on Game and sets them up.
 * Both paths re-place the display when the camera aspect changes.
 */
using UnityEngine;
using System.Collections;
 
public class GoldUI : MonoBehaviour
{
	public GameObject DestinationObject;
	public GameObject TextUpdateObject;
	public GameObject MasterPanelObject;

	private float CameraAspect;
	[HideInNormalInspector]
	private static float CumulativeTotal;
	[HideInNormalInspector]
	private static float TempNumber;
	[HideInNormalInspector]
	private static string GoldText;
	[HideInNormalInspector]
	private static float MasterAlpha;
	[HideInNormalInspector]
	private static UIPanel MasterPanel;
	[HideInNormalInspector]
	private static UILabel MasterLabel;
	[HideInNormalInspector]
	public float LastUpdateTime;
	
	private float CollectSpeed;
	public float CollectDuration = 1.25f;
	public float MinCollectRate = 100.0f;

	void Start()
	{
		CollectSpeed = 1.0f/CollectDuration;
		// MinCollectRate now holds the configured rate times CollectDuration, so the count moves
		// at least the configured rate per second; with the defaults it becomes 125, and a total
		// of 1000 moves at 800 per second, finishing in 1.25 seconds.
		MinCollectRate = MinCollectRate / CollectSpeed;

		if ( !Game.Instance.GoldUI )
		{
			Game.Instance.GoldUI = this;
			if ( Camera.main )
			{
				CameraAspect = Camera.main.aspect;
			}
			MasterPanel = MasterPanelObject.GetComponent<UIPanel>();
			MasterLabel = MasterPanelObject.GetComponentInChildren<UILabel>();
			TextUpdateObject.GetComponent<UIPanel>().alpha = 0.0f;
			MasterPanel.alpha = 0.0f;
			MasterAlpha = 0.0f;

			transform.position = DestinationObject.transform.position;
		}
		
		if ( Game.Instance.InGame )
		{
			TextUpdateObject.SetActive( true );
			MasterPanelObject.SetActive( true );
		}
		else
		{
			TextUpdateObject.SetActive( false );
			MasterPanelObject.SetActive( false );
		}
	}

	void OnEnable()
	{
		if ( Game.Instance.InGame )
		{
			TextUpdateObject.SetActive( true );
			MasterPanelObject.SetActive( true );
		}
		else
		{
			TextUpdateObject.SetActive( false );
			MasterPanelObject.SetActive( false );
		}
	}
	
	void Update()
	{
		if ( 0.0f < MasterAlpha )
		{
			LastUpdateTime = Time.time;
			if(TempNumber != CumulativeTotal)
			{
				TempNumber = Mathf.MoveTowards(TempNumber, CumulativeTotal, Mathf.Max(MinCollectRate, CumulativeTotal) * CollectSpeed * Time.deltaTime);
			}
			
			// MasterAlpha is exactly 2 only between an arrival and the start of the fade, so the
			// text changes only while counting.
			if(MasterAlpha == 2.0f)
			{
				GoldText = "Gold +"+ Mathf.Ceil( TempNumber ).ToString();
				MasterLabel.text = GoldText;
			}
			
			// Fading starts once the count reaches the total; the panel stays fully visible until
			// MasterAlpha drops under 1, so it holds about a second and then fades.
			if(TempNumber == CumulativeTotal)
			{
				MasterAlpha -= Time.deltaTime;
				MasterPanel.alpha = Mathf.Min( MasterAlpha, 1.0f );
			}
			
			// Near-zero alpha snaps to hidden and resets the count for the next pickup.
			if(MasterAlpha < 0.1f)
			{
				MasterAlpha = 0.0f;
				MasterPanel.alpha = MasterAlpha;
				TempNumber = 0.0f;
			}
		}	
		
		// LastUpdateTime advances only while the master panel shows, so the total is cleared 0.1
		// seconds after the panel has gone.
		if ( Time.time > LastUpdateTime + 0.1f )
		{
			CumulativeTotal = 0.0f;
		}

		if ( Camera.main && ( CameraAspect != Camera.main.aspect ) && DestinationObject )
		{
			transform.position = DestinationObject.transform.position;
			CameraAspect = Camera.main.aspect;
		}
	}
	
	public IEnumerator CoUpdate( float GoldValue, Vector3 Position )
	{
		GameObject GoldUIInstance = ( GameObject )Instantiate( TextUpdateObject );

		if ( GoldUIInstance )
		{
			float Alpha = 2.0f;
			float ScaleMult = 0.25f;
			GoldUIInstance.transform.parent = gameObject.transform.parent;
			GoldUIInstance.transform.localPosition = transform.localPosition;
			GoldUIInstance.transform.localScale = Vector3.one;
			
			if ( DestinationObject )
			{
				GoldUIInstance.transform.position = DestinationObject.transform.position;
			}
			else
			{
				Debug.LogWarning( "DESTINATION OBJECT FOR GOLDUI MISSING, WILL NOT SHOW GOLD PICKUPS" );
			}

			Vector3 FinalPosition = GoldUIInstance.transform.localPosition;
			UILabel GoldLabel = GoldUIInstance.GetComponentInChildren<UILabel>();
			Vector3 CurrentPosition = Position;
			UIPanel ParentPanel = GoldUIInstance.GetComponent<UIPanel>();
			// The label's starting scale is kept so the pop-in grows back to it.
			Vector2 Scale = ( Vector2 )( GoldLabel ? GoldLabel.transform.localScale : GetComponent<UIPanel>().transform.localScale );
			if ( ParentPanel )
			{
				ParentPanel.alpha = 0.0f;
			}
			if( GoldUIInstance )
			{
				GoldLabel.text = GoldLabel ? "+"+ GoldValue.ToString( ) : "-";
			}
			while ( 0.0f < Alpha )
			{
				if ( ( CameraAspect != Camera.main.aspect ) && DestinationObject )
				{
					transform.position = DestinationObject.transform.position;
					FinalPosition = transform.localPosition;
					CameraAspect = Camera.main.aspect;
				}

				if ( ParentPanel )
				{
					ParentPanel.alpha = Mathf.Min( Alpha, 1.0f );
				}
				if ( ScaleMult < 1.0f && GoldLabel )
				{
					// Grows from a quarter size to full at 3 per second, taking 0.25 seconds.
					ScaleMult += Time.deltaTime * 3.0f;
					GoldLabel.transform.localScale = Scale * Mathf.Min( 1.0f, ScaleMult );
				}
				if( CurrentPosition != FinalPosition )
				{
					// Moves up to 20 local units per frame; within 20 of the end the popup counts
					// as arrived.
					CurrentPosition = Vector3.MoveTowards( CurrentPosition, FinalPosition, 20.0f );
					if ( ParentPanel )
					{
						ParentPanel.transform.localPosition = CurrentPosition;
					}
					if( Vector3.Distance( CurrentPosition, FinalPosition ) < 20.0f )
					{
						// Arrival hands the amount to the master display: the total grows,
						// MasterAlpha at 2 restarts counting in Update, and the popup is
						// destroyed; Alpha at zero ends this loop.
						CumulativeTotal += GoldValue;
						Alpha = 0.0f;
						MasterAlpha = 2.0f;
						MasterPanel.alpha = 1.0f;
						CurrentPosition = FinalPosition;
						Destroy( GoldUIInstance );
					}
				}
				yield return null;
			}
		}
	}
}
