using UnityEngine;

public class ItemSlotUI : MonoBehaviour
{
	/// <summary>
	/// At most one slot is selected across all instances; SetInvItem only writes into the selected
	/// slot.
	/// </summary>
	public static ItemSlotUI	ActiveSlot;
	
	public int			ItemSlotID;		// Item Slot ID to get the item from.
	public UISprite		ItemIcon;		// Item Icon
	public GameObject	SelectedObj;	// Selected Object

    private bool        ForceUpdate;    // Flag used to ignore checking for item count or slot changes.

    // Currently bound item.
	public InventoryItem	BoundItem { get; private set; }

    // Is this slot locked?
    public bool             Locked { get; private set; }

	// Use this for initialization
	void Awake()
	{
		BoundItem       = null;     // Default value.
        Locked          = true;     // Default value.
        ForceUpdate     = true;     // Force update on first awake.
	}

    void Start()
    {
        Game.Instance.OnItemSlotUnlocked    += OnItemSlotUnlocked;      // Register for item slot unlocked event.
        OnItemSlotUnlocked( false );                                    // Check if this slot is unlocked.
    }

    void OnItemSlotUnlocked( bool ShowFX )
    {
        Locked = ( ItemSlotID >= GameSave.Instance.GetItemSlotsUnlocked() );
        ForceUpdate = true;
    }
	
	/// <summary>
	/// Clicking the selected slot deselects it; clicking another marks the old one dirty so its
	/// highlight turns off next Update.
	/// </summary>
	void OnClick()
	{
        // Do nothing if locked.
        if ( Locked )   return;

		// If there is an active slot, mark it as "dirty" and wait for it to update.
		if ( ActiveSlot )
			ActiveSlot.ForceUpdate = true;
		
		// Select/deselect this slot
		ActiveSlot = ( ActiveSlot != this ) ? this : null;
		
		// Refresh this slot's display visuals.
		ForceUpdate = true;
	}

	// Check for updates to this slot item assignment.
	void Update()
	{
		InventoryItem	Item;
		
		// Check if bound item has changed.
		Game.Instance.Items.TryGetValue( GameSave.Instance.GetSlotItemID(ItemSlotID), out Item );
		
		// Refresh visuals if anything changed or if dirty flag is set. (07-22-2014) Always set the icon it should be (could handle globally)
		if ( BoundItem != Item || ForceUpdate )
		{
			ForceUpdate = false;	// Make sure ForceUpdate is off since we already did it.
			BoundItem = Item;
            // Locked slots always show "Lock"; an unlocked empty slot hides the icon entirely.
            ItemIcon.spriteName = ( BoundItem && !Locked ) ? BoundItem.ItemIcon : "Lock";
            ItemIcon.MakePixelPerfect();
			ItemIcon.gameObject.SetActive( BoundItem || Locked );
			
			if ( SelectedObj )
				SelectedObj.SetActive( ActiveSlot == this );
		}
	}
	
	/// <summary>
	/// Has no effect unless this slot is unlocked and selected. A null item stores an empty ID,
	/// which clears the slot.
	/// </summary>
	public void SetInvItem( InventoryItem InItem )
	{
        if ( !Locked && ActiveSlot == this )
        {
            GameSave.Instance.SetSlotItemID( ItemSlotID, ( InItem ) ? InItem.UID : string.Empty );

            // Clear selection.
            ActiveSlot = null;

            // Force refresh of visuals.
            ForceUpdate = true;
        }
	}
}
