/*
 * Shows one spell's spellbook entry (mana cost, stroke icon and book icon), and a click either
 * puts the spell into a slot or clears it from one. Start subscribes to spell-unlock events and
 * binds once right away. Each binding looks the spell up by SpellID and hides the whole object
 * when Game returns none. SlotID caches the slot last drawn so Update can redraw when the spell is
 * moved elsewhere, and the static finders search every live instance.
 */
using UnityEngine;

public class SpellBookUI : MonoBehaviour
{
	public int				SpellID;
	public UILabel			SpellCost;
	public UISprite			SpellBookIcon;
	public UISprite			SpellStrokeIcon;
	public bool				AllowClearSpell;

	/// <summary>
	/// -1 means not slotted; holds BoundSpell.SlotID as of the last UpdateBookIcon, so Update can
	/// compare it against the live value.
	/// </summary>
	int						SlotID = -1;
	
	public bool				IsInSlot {
								get { return SlotID != -1; }
							}

	public Spell			BoundSpell { get; private set; }
	
	void Start()
	{
		Game.Instance.OnSpellUnlocked	+=	UpdateBoundSpell;
		UpdateBoundSpell(null, false);
	}

	/// <summary>
	/// Both parameters are ignored: every unlock event rebinds by SpellID.
	/// </summary>
	void UpdateBoundSpell(Spell Sp, bool SkipAnim)
	{
		BoundSpell = Game.Instance.GetSpell(SpellID);
		if (BoundSpell)
		{
  			SpellCost.text					=	BoundSpell.ManaCost.ToString();
			SpellStrokeIcon.spriteName		=	BoundSpell.SpellStrokeIcon;
			UpdateBookIcon();
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}		
	}
	
	/// <summary>
	/// An unslotted spell is offered to a free slot; a slotted one is cleared only when
	/// AllowClearSpell is set.
	/// </summary>
	void OnClick()
	{
		if (BoundSpell)
		{
			if (BoundSpell.SlotID == -1)
			{
				if (Game.Instance.TryPlaceSpellInSlot(BoundSpell))
				{					
  					UpdateBookIcon();
				}
			}
			else if (AllowClearSpell)
			{
				Game.Instance.ClearSpellSlot(BoundSpell.SlotID, false);
  				UpdateBookIcon();
			}
		}
	}

	void UpdateBookIcon()
	{
		if (BoundSpell)
		{
			SlotID = BoundSpell.SlotID;
			// A spell whose unlock is unfinished shows the outline icon whatever its slot.
			if (BoundSpell.UnlockFinished)
			SpellBookIcon.spriteName		=	(SlotID != -1 ? BoundSpell.SpellBookInSlotIcon : BoundSpell.SpellBookIcon);
			else
			SpellBookIcon.spriteName		=	BoundSpell.SpellBookOutlineIcon;
		}
	}

	void Update()
	{
		// Handle book status updates when spells are removed from spell slots
		if (BoundSpell && SlotID != BoundSpell.SlotID)
		{
			UpdateBookIcon();
		}
	}

	public static SpellBookUI FindWithID(int ID)
	{
		// FindObjectsOfType returns only active objects, so entries hidden for having no spell are
		// never found.
		SpellBookUI[] AllIcons = FindObjectsOfType(typeof(SpellBookUI)) as SpellBookUI[];
		foreach (SpellBookUI itr in AllIcons)
		{
			if (itr && itr.SpellID == ID)
			{
				return itr;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first instance bound to InSpell, or null if none is.
	/// </summary>
	public static SpellBookUI FindWithSpell(Spell InSpell)
	{
		SpellBookUI[] AllIcons = FindObjectsOfType(typeof(SpellBookUI)) as SpellBookUI[];
		foreach (SpellBookUI itr in AllIcons)
		{
			if (itr && itr.BoundSpell == InSpell)
			{
				return itr;
			}
		}
		return null;
	}
}
