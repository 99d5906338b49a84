/*
 * One spell-slot button. It is locked when its index is at or beyond the number of slots unlocked
 * in the save. Clicks toggle the shared static ActiveSlot, and SetSpell writes only into the
 * active, unlocked slot. Update polls Game for the slot's spell and redraws when it changes or
 * when ForceUpdate is set.
 */
using UnityEngine;

public class SpellSlotUI : MonoBehaviour
{
	public static SpellSlotUI	ActiveSlot;

	public int					SpellSlotID;
	public UISprite				SpellIcon;
	public GameObject			SelectedObj;

	bool						ForceUpdate;
	
	
	public Spell					BoundSpell { get; private set; }
	public bool						Locked { get; private set; }
	
	// Use this for initialization
	void Awake()
	{
		BoundSpell = null;
		Locked = true;
		ForceUpdate = true;

		Game.Instance.OnSpellSlotUnlocked += OnSpellSlotUnlocked;
		OnSpellSlotUnlocked(false);
	}
	
	void OnSpellSlotUnlocked(bool ShowFX)
	{
		// With 2 slots unlocked, IDs 0 and 1 are open and 2 onward stay locked.
		Locked = SpellSlotID >= GameSave.Instance.GetSpellSlotsUnlocked();
		ForceUpdate = true;
	}
	
	void OnClick()
	{
		if (Locked)
		{
  		}
		else
		{
			// Always disable old one when toggling
			if (ActiveSlot)
			{
				// Makes the previous slot redraw so its selection marker turns off.
				ActiveSlot.ForceUpdate = true;
			}
  			// Clicking the active slot again deselects it.
  			ActiveSlot = (ActiveSlot != this ? this : null);
			ForceUpdate = true;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		Spell NewSpell = Game.Instance.GetSpellInSlot(SpellSlotID);
		if (BoundSpell != NewSpell || ForceUpdate)
		{
			ForceUpdate = false;
			BoundSpell = NewSpell;
			SpellIcon.spriteName = (BoundSpell && !Locked ? BoundSpell.SpellStrokeIcon : "Lock");
			SpellIcon.MakePixelPerfect();
			
			// Hidden only when unlocked and empty; locked slots show the lock.
			SpellIcon.gameObject.SetActive(Locked || BoundSpell != null);
			
			if (SelectedObj)
			{
				SelectedObj.SetActive(ActiveSlot == this);
			}
		}
	}
	
	public void SetSpell(Spell InSpell)
	{
		if (!Locked && ActiveSlot == this)
		{
			Game.Instance.SetSpellSlot(SpellSlotID, InSpell);
			ActiveSlot = null;
			ForceUpdate = true;
		}
	}
}
