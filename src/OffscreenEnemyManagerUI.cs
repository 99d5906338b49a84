/*
 * Spawns one arrow indicator per enemy handed to TrackEnemyOffscreen, parented under this object,
 * and keeps the HUD widget bounds that those indicators test against. Start registers this
 * component on the game singleton, and Update recomputes ScreenBounds every frame so it follows
 * HUD layout changes.
 */
using UnityEngine;

public class OffscreenEnemyManagerUI : MonoBehaviour   
{
	public GameObject OffscreenArrowGroup = null;
	[HideInInspector]
	public Bounds ScreenBounds = new Bounds();
	
	// Use this for initialization
	void Start ()
	{
		Game.Instance.OffscreenEnemyManager = this;
		ScreenBounds = NGUIMath.CalculateRelativeWidgetBounds(Game.Instance.Hud.transform);
	}
	
	public void TrackEnemyOffscreen(EnemyAI Enemy)
	{
		// The clone is activated explicitly, so the template itself can stay inactive in the
		// scene.
		GameObject OffscreenArrow = (GameObject) Instantiate(OffscreenArrowGroup);
		OffscreenArrow.SetActive(true);
		OffscreenEnemyUI UiArrowController = OffscreenArrow.GetComponent<OffscreenEnemyUI>();
		// After reparenting, position, rotation and scale are reset so the arrow starts at this
		// object's origin with no leftover transform.
		OffscreenArrow.transform.parent = gameObject.transform;
		OffscreenArrow.transform.localPosition = Vector3.zero;
		OffscreenArrow.transform.localEulerAngles = Vector3.zero;
		OffscreenArrow.transform.localScale = Vector3.one;
		UiArrowController.Enemy = Enemy;
		UiArrowController.OffScreenManager = this;
		UiArrowController.Tracking = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		ScreenBounds = NGUIMath.CalculateRelativeWidgetBounds(Game.Instance.Hud.transform);
	}
}
