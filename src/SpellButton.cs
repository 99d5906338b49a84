/*
 * Drives one HUD spell slot button. Each frame it asks the game for the spell in slot SpellSlotID,
 * rebinds its icon and mana-cost label when that spell changes, and tints the widgets when mana is
 * short or the global cooldown runs. Locking comes from the OnSpellSlotUnlocked event, which
 * recomputes Locked and sets ForceUpdate so the next Update reapplies the visuals. An empty,
 * unlocked slot pulses its cooldown sprite while some spell with SlotID -1 has finished unlocking.
 * That flag lives in SpellAvailable, fed by the OnSpellUnlocked event and by a scan of all spells.
 */
using UnityEngine;
using System.Collections;

public class SpellButton : MonoBehaviour
{
	public Spell BoundSpell
    {
        get;
        private set;
    }

    public int SpellSlotID = 0;

    public UISprite Background;
    public UISprite Cooldown;
    public UILabel  SpellCost;
    public UISprite SpellGlow;
    public UISprite SpellIcon;

    public Color DefaultBGColor;

    public GameObject ForcedRemoveFX;
    public GameObject UnlockedFX;
		
    public bool Locked { get; private set; }

    /// <summary>
    /// Set by the slot-unlock handler so Update rebinds and re-enables the widgets even when the
    /// slot's spell has not changed.
    /// </summary>
    bool ForceUpdate;
    /// <summary>
    /// Cached result of CheckSpellAvailable; Update clears it every frame a spell is bound, so a
    /// later empty state rescans.
    /// </summary>
    bool SpellAvailable;

	// Use this for initialization
	void Awake()
    {
        // Captured before any tinting so Update can restore the background after a mana or
        // cooldown tint; white when no background is assigned.
        DefaultBGColor = Background ? Background.color : Color.white;

        BoundSpell  = null;
        // Slots start locked, so SetSlotEnabled shows the lock icon until OnSpellSlotUnlocked
        // recomputes Locked.
        Locked      = true;
        SetSlotEnabled(false);
        
        if(Game.Instance)
        {
            Game.Instance.OnSpellSlotUnlocked += OnSpellSlotUnlocked;
        }
	}
	
    void OnEnable()
    {
        CheckSpellAvailable();
        Game.Instance.OnSpellUnlocked += SpellUnlockedUpdate;
    }
    
    void OnDisable()
    {
        if(Game.HasInstance)
        {
            Game.Instance.OnSpellUnlocked -= SpellUnlockedUpdate;
        }
    }
    
    void OnSpellSlotUnlocked(bool ShowFX)
    {
        // Slot IDs count from zero: with 2 slots unlocked, IDs 0 and 1 are open and 2 and above
        // stay locked.
        Locked = SpellSlotID >= GameSave.Instance.GetSpellSlotsUnlocked();
        ForceUpdate = true;
    }

    void OnClick()
    {
        HudUI hud = Game.Instance.Hud;
        // Clicks do nothing while any menu is open; a bound spell is cast through the gamepad
        // spell path, an empty slot opens the spells menu.
        if(hud && !hud.IsAnyMenuOpen())
        {
            if(BoundSpell)
            {
                Game.Instance.OnGamePadSpell(BoundSpell);
            }
            else
            {
                hud.OpenMenu(HudUI.MenuType.Spells);
            }
        }
    }

    void SetSlotEnabled(bool Enable)
    {
        // A locked slot can never be enabled; the lock sprite is then drawn in SpellIcon while the
        // other widgets stay hidden. SpellCost is the only widget checked for null here.
        if(Locked)
        {
            Enable = false;
        }

        Cooldown.enabled = Enable;
        SpellGlow.enabled = Enable;
        SpellIcon.enabled = Enable;
        if(SpellCost)
        {
            SpellCost.enabled = Enable;
        }

        if(!Enable && Locked)
        {
            SpellIcon.enabled = true;
            SpellIcon.spriteName = "Lock";
            SpellIcon.MakePixelPerfect();
        }
    }

    void SetGlowEnabled(bool Enable)
    {
        // The color is reset to white only on the off-to-on change, so repeated calls while lit
        // leave it as is.
        if(Enable && !SpellGlow.enabled)
        {
            SpellGlow.enabled = true;
            SpellGlow.color = Color.white;
        }
        else if(!Enable && SpellGlow.enabled)
        {
            SpellGlow.enabled  = false;
        }
    }

    void SetWidgetColor(UIWidget Widget, Color Col)
    {
        if(Widget)
        {
            Widget.color = Col;
        }
    }

    void SetBackgroundColor(Color Col)
    {
        if(Background)
        {
            Background.color = Col;
        }
    }

    void SpellUnlockedUpdate(Spell Sp, bool SkipAnim)
    {
        // The unlock may still be animating, so a coroutine waits until the spell reports
        // UnlockFinished before updating the flag.
        StartCoroutine(WaitForSpellUnlock(Sp));        
    }

    IEnumerator WaitForSpellUnlock(Spell Sp)
    {
        while(!Sp.UnlockFinished)
        {
            yield return null;
        }

        SpellAvailable = Sp.SlotID == -1;
    }

    bool CheckSpellAvailable()
    {
        if(SpellAvailable)
        {
            return true;
        }

        // Any spell with SlotID -1 whose unlock has finished sets the flag, which then stays true
        // until a spell is bound.
        foreach(Spell Sp in Game.Instance.Spells.Values)
        {
            if(Sp && Sp.SlotID == -1 && Sp.UnlockFinished)
            {
                SpellAvailable = true;
            }
        }

        return SpellAvailable;
    }

    // Update is called once per frame
    void Update()
    {
        Spell SpellInSlot = Game.Instance.GetSpellInSlot(SpellSlotID);

        if(BoundSpell != SpellInSlot || ForceUpdate)
        {
            ForceUpdate = false;
            // When the spell leaving this slot is the one the game reports as removed by the
            // tornado, the effect object is switched off and on to restart it before rebinding.
            if(ForcedRemoveFX && BoundSpell && BoundSpell == Game.Instance.SpellRemovedByTornado)
            {
                ForcedRemoveFX.SetActive(false); //<< because NGUI, bleh.
                ForcedRemoveFX.SetActive(true);
            }

            BoundSpell = SpellInSlot;
            
            if(BoundSpell)
            {
                if(SpellCost)
                {
                    SpellCost.text = BoundSpell.ManaCost.ToString();
                }
                SpellIcon.spriteName = BoundSpell.SpellStrokeIcon;
                SpellIcon.MakePixelPerfect();
                SetSlotEnabled(true);
            }
            else
            {
                SetSlotEnabled(false);
            }
        }

		if(BoundSpell)
        {
            SpellAvailable = false;

            SetGlowEnabled(BoundSpell == Game.Instance.QueuedSpell);

            // Unaffordable spells get a 50% grey icon and cost and a 75%-alpha grey background;
            // e.g. ManaCost 30 with Mana 20 takes the else branch.
            if(Game.Instance.Mana >= BoundSpell.ManaCost)
            {
                SetWidgetColor(SpellIcon, Color.white);
                SetWidgetColor(SpellCost, Color.white);
                SetBackgroundColor(DefaultBGColor);
            }
            else
            {
                Color ColTint = new Color(0.5f, 0.5f, 0.5f, 1f);
                SetWidgetColor(SpellIcon, ColTint);
                SetWidgetColor(SpellCost, ColTint);

                ColTint.a = 0.75f;
                SetBackgroundColor(ColTint);
            }

            if(Cooldown)
            {
                // A running global cooldown turns the overlay red and greys the spell even when
                // mana suffices, overriding the colors set just above.
                if(Game.Instance.GlobalCooldown > 0f)
                {
                    SetWidgetColor(Cooldown, new Color(1f, 0f, 0f, 0.625f));

                    Color ColTint = new Color(0.5f, 0.5f, 0.5f, 1f);
                    SetWidgetColor(SpellIcon, ColTint);
                    SetWidgetColor(SpellCost, ColTint);

                    ColTint.a = 0.75f;
                    SetBackgroundColor(ColTint);
                }
                else
                {
                    SetWidgetColor(Cooldown, new Color(1f, 1f, 1f, 0.75f));
                }

                Cooldown.fillAmount = BoundSpell.CooldownPct;
            }
        }
        else if(!Locked && !SpellInSlot && CheckSpellAvailable())
        {
            // Empty unlocked slot with a spell ready to assign: the full overlay blinks, its alpha
            // bouncing between 0 and 0.375 (PingPong over 0 to 0.25, times 1.5).
            Cooldown.enabled      = true;
            Cooldown.fillAmount   = 1f;
            Cooldown.alpha        = Mathf.PingPong(Time.time, 0.25f) * 1.5f;
        }
	}
}
