/*
 * Drives the tutorial overlay. It gathers the character objects, restarts the skip-button tweens
 * when enabled, places the pointing finger, and shows the gamepad hint for one hint type. While
 * the finger is visible in game but outside the HUD bounds, Update shows an arrow at the HUD edge
 * turned toward the finger and hides it otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialPanel : MonoBehaviour
{
	public GameObject TutorialPopup;
	public UILabel DialogBox;
	public UISprite DialogBackground;
	public GameObject DialogChatBubblePointer;
	public GameObject SkipTutorialButtonTop;
	public GameObject SkipTutorialButtonBottom;
	public GameObject Gabeuscus;
	public GameObject Gryphon;
	public GameObject ShopKeeper;
	public GameObject Lorlanix;
	public GameObject LorlanixRobe;
	public GameObject WhiteWizard;
	public GameObject TutorialFinger;
	public GameObject FingerTip;
	public UITexture DisplayImage;

	/// <summary>
	/// Filled in Awake with the six character objects, in the order they are declared.
	/// </summary>
	[HideInNormalInspector]
	public List<GameObject> TutorialCharacters;

	// Tutorial Try spells
	public SpellSlotUI SpellSlot01;
	public SpellSlotUI SpellSlot02;
	public SpellSlotUI SpellSlot03;
	public SpellSlotUI SpellSlot04;

	// Touch screen UI stuff
	public GameObject OffScreenArrow;
	public GameObject HintLAnalog;
	public GameObject HintLAnalogRTrigger;
	public GameObject HintRAnalogClick;
	public GameObject HintLTriggerLAnalogRAnalogClick;
	public GameObject HintLTriggerLAnalogRTrigger;
	public GameObject HintLTriggerLAnalogButtonB;
	public GameObject HintButtonA;
	public GameObject HintButtonB;
	public GameObject HintBackShop;
	public GameObject HintBackSpells;

	Bounds FingerBounds;

	float LastTimeActivated = 0;

	void Awake()
	{
		TutorialCharacters.Add(Gabeuscus);
		TutorialCharacters.Add(Gryphon);
		TutorialCharacters.Add(ShopKeeper);
		TutorialCharacters.Add(Lorlanix);
		TutorialCharacters.Add(LorlanixRobe);
		TutorialCharacters.Add(WhiteWizard);
		
		if (OffScreenArrow)
			OffScreenArrow.SetActive(false);
	}
	
	/// <summary>
	/// Reset runs only when more than one second has passed since the stored time.
	/// </summary>
	void OnEnable()
	{
		if (Time.realtimeSinceStartup > LastTimeActivated + 1)
		{
			ResetTweens(true);
		}
		
		// Stamped on every enable. For example, enabling at 10.0 and again at 10.6 skips the tween
		// reset the second time.
		LastTimeActivated = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// The bottom skip button may be unassigned; its tween is then treated as missing and only
	/// logged.
	/// </summary>
	void ResetTweens(bool Forward)
	{
		UITweener T = SkipTutorialButtonTop.transform.parent.GetComponent<UITweener>();
		SkipTween(T, Forward);

		T = SkipTutorialButtonBottom ? SkipTutorialButtonBottom.transform.parent.GetComponent<UITweener>() : null;
		SkipTween(T, Forward);
	}

	/// <summary>
	/// Plays in the given direction, rewinds to its start, and enables the tween so it runs again
	/// from the beginning.
	/// </summary>
	void SkipTween(UITweener SkipTween, bool Forward)
	{
		if (SkipTween != null)
		{
			SkipTween.Play(Forward);
			SkipTween.Reset();
			SkipTween.enabled = true;
		}
		else
		{
			Debug.Log("No skip button tween!");
		}
	}
	
	void Update()
	{
		if (TutorialFinger.activeSelf)
		{
			// Bounds are in HUD-local space, the same space as the finger tip's local position
			// used below.
			FingerBounds = NGUIMath.CalculateRelativeWidgetBounds(Game.Instance.Hud.transform);
			if (!FingerBounds.Contains(Game.Instance.TutorialPanel.FingerTip.transform.localPosition) && Game.Instance.InGame)
			{
				OffScreenArrow.SetActive(true);
				
				// Moved to the centre first so that its world position serves as the origin of the
				// direction vector.
				OffScreenArrow.transform.localPosition = Vector3.zero;
				
				
				Vector3 FingerPos = Game.Instance.TutorialPanel.FingerTip.transform.localPosition;
				
				Vector3 Direction = OffScreenArrow.transform.position - Game.Instance.TutorialPanel.FingerTip.transform.position;
				if (Direction != Vector3.zero)
				{
					// Angle of the vector between the finger tip and the HUD centre, in degrees
					// about the screen axis.
					float Angle = Mathf.Atan2(Direction.y, Direction.x) * Mathf.Rad2Deg;
					
					OffScreenArrow.transform.rotation = Quaternion.AngleAxis(Angle, Vector3.forward);
				}

				// X is pulled 5 units inside the bounds and Y may sit 5 units outside. For
				// example, with bounds of -500..500, a finger at x 700 puts the arrow at x 495.
				float X = Mathf.Clamp(FingerPos.x, FingerBounds.min.x + 5, FingerBounds.max.x - 5);
				float Y = Mathf.Clamp(FingerPos.y, FingerBounds.min.y - 5, FingerBounds.max.y + 5);
				
				OffScreenArrow.transform.localPosition = new Vector3(X, Y, 0);
			}
			else
			{
				if (OffScreenArrow.activeSelf)
					OffScreenArrow.SetActive(false);
			}
		}
		else
		{
			if (OffScreenArrow.activeSelf)
				OffScreenArrow.SetActive(false);
		}
	}
	
	public void SetFingerPosition(Vector3 Pos)
	{
		// Z is zeroed to keep the finger on the UI plane.
		Pos.z = 0;
		FingerTip.transform.localPosition = Pos;
	}

	/// <summary>
	/// At most one hint object ends up active, the one matching the type. Unassigned hints are
	/// skipped.
	/// </summary>
	public void SetHintType(TutorialEvent.GamePadHintType HintType)
	{
		SafeSetActive(HintLAnalog, HintType == TutorialEvent.GamePadHintType.LAnalog);
		SafeSetActive(HintLAnalogRTrigger, HintType == TutorialEvent.GamePadHintType.LAnalog_RTrigger);
		SafeSetActive(HintRAnalogClick, HintType == TutorialEvent.GamePadHintType.RAnalogClick);
		SafeSetActive(HintLTriggerLAnalogRAnalogClick, HintType == TutorialEvent.GamePadHintType.LTrigger_LAnalog_RAnalogClick);
		SafeSetActive(HintLTriggerLAnalogRTrigger, HintType == TutorialEvent.GamePadHintType.LTrigger_LAnalog_RTrigger);
		SafeSetActive(HintLTriggerLAnalogButtonB, HintType == TutorialEvent.GamePadHintType.LTrigger_LAnalog_ButtonB);
		SafeSetActive(HintButtonA, HintType == TutorialEvent.GamePadHintType.ButtonA);
		SafeSetActive(HintButtonB, HintType == TutorialEvent.GamePadHintType.ButtonB);
		SafeSetActive(HintBackShop, HintType == TutorialEvent.GamePadHintType.Back_Shop);
		SafeSetActive(HintBackSpells, HintType == TutorialEvent.GamePadHintType.Back_Spells);
	}

	void SafeSetActive(GameObject GameObj, bool Value)
	{
		if (GameObj)
			GameObj.SetActive(Value);
	}
}
