using UnityEngine;
using System.Collections;

/*
 * ItemButton class:
 *  Used by HUD to display status of unlocked item slot buttons.
 */
public class ItemButton : MonoBehaviour
{
	public int              ItemSlotID;         // Item Slot ID to get the item from.
    public UISprite         Cooldown;           // Cooldown overlay
    public UISprite         Pressed;            // Pressed overlay
    public UILabel          DurationLabel;      // Duration text
    public UILabel          ItemCount;          // Item count text
    public UISprite         ItemIcon;           // Item Icon
    public GameObject       UnlockedFX;         // Unlocked FX
    public InventoryItem    HotKeyItem;         // Assign directly if qualifies.

    private bool            ForceUpdate;        // Flag used to ignore checking for item count or slot changes.
    private int             CountDisplayed;     // The current item count displayed

    // Currently bound item.
    public InventoryItem    InvItem { get; private set; }

    // Is locked?
    public bool             Locked { get; private set; }

    private void Awake()
    {
        // A slot with a directly assigned HotKeyItem starts unlocked; otherwise it stays locked
        // until OnItemSlotUnlocked checks the save.
        Locked          = ( HotKeyItem ) ? false : true;    // Default value.
        ForceUpdate     = true;                             // Force update on first awake.
        OnPress(false);                                     // Make sure pressed overlay is hidden.
    }

	// Use this for initialization
	void Start()
    {
        Game.Instance.OnItemUsed                += OnItemUsed;                  // Register for item used event.
        Game.Instance.OnItemPickup              += OnItemPickup;                // Register for pickup item event.
        Game.Instance.OnItemsLoaded             += OnItemsLoaded;               // Register for items loaded event.
        Game.Instance.OnItemSlotUnlocked        += OnItemSlotUnlocked;

        // Called by hand so Locked is correct before the first item refresh below, which clears
        // the item when locked.
        OnItemSlotUnlocked( false );                                            // Check if this slot is unlocked.
        OnItemsLoaded();                                                        // Force refresh on inventory item icon.
	}

    void OnItemSlotUnlocked( bool ShowFX )
    {
        // Slot IDs are zero-based, so with 3 slots unlocked, IDs 0 to 2 are open and 3 and up are
        // locked.
        Locked = ( ItemSlotID >= GameSave.Instance.GetItemSlotsUnlocked() );
        // Makes the next Update rebind and redraw even if the slot's item has not changed.
        ForceUpdate = true;
    }

    void OnClick()
    {
        // Clicks are ignored while any menu is open.
        if (Game.Instance.Hud.IsAnyMenuOpen() == false)
        {
            // (07-29-2014) If empty, open the inventory screen (was consolidating use and tooltip buttons into one action)
            if (InvItem == null)
            {
                Game.Instance.Hud.OpenMenu(HudUI.MenuType.Inventory);
                return;
            }
            else if (InvItem.ItemCount == 0)
            {
                Game.Instance.Hud.OpenMenu(HudUI.MenuType.Inventory);
                return;
            }

            Game.Instance.UseItem( InvItem );
        }
    }

    // (07-29-2014) Handle press event
    void OnPress( bool IsPressed )
    {
        if ( Pressed )
            Pressed.gameObject.SetActive( IsPressed );
    }

    void OnItemUsed( InventoryItem Item )
    {
        if ( Item == InvItem )
        {
            // Refresh item count.
            SetInvItem(InvItem);
        }
    }

    void OnItemPickup( InventoryItem Item )
    {
        if ( Item == InvItem )
        {
            // Refresh item count.
            SetInvItem( InvItem );
        }
    }

    /// <summary>
    /// A HotKeyItem binds by its own UID and ignores the slot assignment in the save.
    /// </summary>
    private void OnItemsLoaded()
    {
        InventoryItem NewItem;
        if ( HotKeyItem )
        {
            if ( Game.Instance.Items.TryGetValue( HotKeyItem.UID, out NewItem ) )
            {
                SetInvItem( NewItem );
            }
        }
        else if ( Game.Instance.Items.TryGetValue( GameSave.Instance.GetSlotItemID( ItemSlotID ), out NewItem ) )
        {
            SetInvItem( NewItem );
        }
    }

    /// <summary>
    /// Rebinds the item and redraws icon and count; also restarts the cooldown and duration
    /// coroutines, which need an active object to run.
    /// </summary>
    void SetInvItem(InventoryItem Item)
    {
        // Override item to be null if this item slot is locked.
        if ( Locked ) Item = null;

        // Set new inventory item.
        InvItem = Item;

        // Make sure item icon and count are enabled.
        if ( InvItem )
        {
            ItemIcon.spriteName = InvItem.ItemIcon;
            ItemIcon.MakePixelPerfect();
            ItemIcon.enabled = true;
            ItemCount.text = InvItem.ItemCount.ToString();
            CountDisplayed = InvItem.ItemCount;
            ItemCount.enabled = true;
        }
        else
        {
            ItemIcon.enabled = false;
            ItemCount.enabled = false;
        }

        // Done after the item branch so the lock icon replaces whatever that branch set, even with
        // no item.
        if ( Locked )
        {
            ItemIcon.enabled = true;
            ItemIcon.spriteName = "Lock";
            ItemIcon.MakePixelPerfect();
        }

        // Each call starts new coroutines without stopping earlier ones; the earlier ones end once
        // their loop condition fails.
        if ( gameObject.activeInHierarchy )
        {
            StartCoroutine( UpdateCooldown() );
            StartCoroutine( UpdateDuration() );
        }
    }

    /// <summary>
    /// Runs every frame while the cooldown is active, then clears the overlay; a null item ends it
    /// at once.
    /// </summary>
    IEnumerator UpdateCooldown()
    {
        if (Cooldown)
        {
            // Decrease cooldown overlay.
            while (InvItem && InvItem.CooldownActive)
            {
                Cooldown.fillAmount = InvItem.CooldownPct;
                yield return null;
            }

            // Make reset the cooldown overlay.
            Cooldown.fillAmount = 0.0f;
        }
    }

    IEnumerator UpdateDuration()
    {
        if (DurationLabel)
        {
            // Decrease duration counter.
            while (InvItem && (InvItem.ShowEffectTimer && InvItem.EffectActive))
            {
                // Whole seconds from 1 up, tenths below: 3.7 shows "3", 0.45 shows ".4 ".
                if (InvItem.EffectTimer >= 1.0f)
                {
                    DurationLabel.text = string.Format("{0}", (int)InvItem.EffectTimer);
                }
                else
                {
                    DurationLabel.text = string.Format(".{0} ", (int)(InvItem.EffectTimer * 10.0f));
                }

                yield return null;
            }
            DurationLabel.text = string.Empty;
        }
    }

    void Update()
    {
        InventoryItem   Item;

        // Check if bound item has changed.
        Game.Instance.Items.TryGetValue(GameSave.Instance.GetSlotItemID(ItemSlotID), out Item);

        // Hotkey buttons skip slot polling; their item comes only from OnItemsLoaded and the use
        // and pickup events.
        if (HotKeyItem == null && (InvItem != Item || ForceUpdate))
        {
            ForceUpdate = false; // Make sure ForceUpdate is off since we already did it.
            SetInvItem(Item);
        }

        // Check if item count has changed.
        if (InvItem && CountDisplayed != InvItem.ItemCount)
        {
            ItemCount.text = InvItem.ItemCount.ToString();
        }
    }
}
