/*
 * Shows one spell-book entry for SpellID and refreshes its name, cost and icons whenever any spell
 * is unlocked. A click either assigns that spell to the currently active slot or opens its
 * description.
 */
using UnityEngine;

public class SpellUI : MonoBehaviour
{
    public int SpellID = -1;

    public Spell BoundSpell
    {
        get;
        private set;
    }

    public UILabel  SpellCost;
    public UILabel  SpellName;
	public UISprite SpellIconBook;
	public UISprite SpellIconStroke;

    bool Sticky;
    Transform DragTrans;

	// Use this for initialization
	void Start()
    {
        Game.Instance.OnSpellUnlocked += UpdateBoundSpell;
        // Run once at start so the entry is correct before any unlock event arrives; the handler
        // ignores both arguments.
        UpdateBoundSpell(null, false);
	}

    void UpdateBoundSpell(Spell Sp, bool SkipAnim)
    {
        // The event's spell is unused: the entry always reloads its own SpellID, so a spell not
        // yet known shows the Unknown placeholder.
        BoundSpell = Game.Instance.GetSpell(SpellID);

        if(BoundSpell)
        {
            if(SpellCost)
            {
                SpellCost.text = BoundSpell.ManaCost.ToString();
            }
            SpellName.text = BoundSpell.SpellName;
			if(SpellIconBook)
			{
				SpellIconBook.color      = Color.white;
				SpellIconBook.spriteName = BoundSpell.SpellBookIcon;
				SpellIconBook.MakePixelPerfect();
			}
            SpellIconStroke.spriteName = BoundSpell.SpellStrokeIcon;
            SpellIconStroke.MakePixelPerfect();

            // A known spell enlarges the stroke icon's parent to 1.2; the placeholder branch
            // resets it to 1.
            SpellIconStroke.transform.parent.transform.localScale = Vector3.one * 1.2f;
        }
        else
        {
            if(SpellCost)
            {
                SpellCost.text = "N/A";
            }
            SpellName.text = "Unknown";
			if(SpellIconBook)
			{
				// Unknown spells show a placeholder book icon tinted black at half alpha.
				SpellIconBook.color      = new Color(0f, 0f, 0f, 0.5f);
				SpellIconBook.spriteName = "MagicMissileDefault";
				SpellIconBook.MakePixelPerfect();
			}
            SpellIconStroke.spriteName = "blank_spell_book";
            SpellIconStroke.MakePixelPerfect();

            SpellIconStroke.transform.parent.transform.localScale = Vector3.one * 1f;
        }
    }
	
	void OnClick()
    {
        // While a slot is being filled, the click assigns this entry's spell to it, even when that
        // spell is null.
        if(SpellSlotUI.ActiveSlot)
        {
            SpellSlotUI.ActiveSlot.SetSpell(BoundSpell);
        }
        else
        {
            Game.Instance.Hud.ShowSpellDesc(BoundSpell);
        }
    }
}
