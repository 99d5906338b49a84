/*
 * Drives one offscreen arrow. Each frame it converts its enemy's world position to HUD space, and
 * if that point lies outside the manager's ScreenBounds, it shows the arrow and skull, points the
 * arrow and moves it toward the screen edge. When the enemy is on screen, both sprites are hidden.
 * The object destroys itself once Tracking is off, the manager or enemy is gone, or the enemy's
 * health is zero or less.
 */
using UnityEngine;

public class OffscreenEnemyUI : MonoBehaviour
{	
	private Vector3 EnemyHUDPosition = Vector3.zero;
	
	[HideInInspector]
	public bool Tracking = false;

	[HideInInspector]
	public OffscreenEnemyManagerUI OffScreenManager = null;

	[HideInInspector]
	public EnemyAI Enemy = null;

	public GameObject ArrowSprite = null;
	public GameObject SkullIconSprite = null;
	
	// Update is called once per frame
	void Update ()
	{
		if(Tracking && OffScreenManager && Enemy && Enemy.Health > 0)
		{
			EnemyHUDPosition = Game.Instance.Hud.WorldToHudLocalPos(Enemy.transform.position);
			if(!OffScreenManager.ScreenBounds.Contains(EnemyHUDPosition))
			{
				
				if(!NGUITools.GetActive(ArrowSprite))
				{
					NGUITools.SetActive(ArrowSprite, true);
				}
				if(!NGUITools.GetActive(SkullIconSprite))
				{
					NGUITools.SetActive(SkullIconSprite, true);
				}
				// The object is reset to the parent origin first, so the direction below is
				// measured from that origin rather than from last frame's clamped spot.
				gameObject.transform.localPosition = Vector3.zero;
				Vector3 ToVec = (gameObject.transform.position - EnemyHUDPosition);
				if(ToVec != Vector3.zero)
				{
					// Atan2 gives the angle of ToVec in degrees; for example, ToVec (0, 1) gives
					// 90 and (-1, 0) gives 180.
					float rot = Mathf.Atan2(ToVec.y,ToVec.x)*Mathf.Rad2Deg;
					gameObject.transform.rotation = Quaternion.AngleAxis(rot, Vector3.forward);
				}
				
				// X is held 5 units inside the bounds, while Y may go up to 5 units past them.
				float XPos = Mathf.Clamp(EnemyHUDPosition.x, OffScreenManager.ScreenBounds.min.x + 5, OffScreenManager.ScreenBounds.max.x - 5);
				float YPos = Mathf.Clamp(EnemyHUDPosition.y, OffScreenManager.ScreenBounds.min.y - 5, OffScreenManager.ScreenBounds.max.y + 5);
				gameObject.transform.localPosition = new Vector3(XPos,YPos,0);
				
				// The skull is given the HUD's own rotation so it stays upright while the arrow it
				// sits under is rotated.
				SkullIconSprite.transform.eulerAngles = Game.Instance.Hud.transform.eulerAngles;
			}
			else
			{
				NGUITools.SetActive(ArrowSprite, false);
				NGUITools.SetActive(SkullIconSprite, false);
			}
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
