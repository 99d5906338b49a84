/*
 * Lists equippable inventory items as cards parented under this object and shows the names of the
 * worn chest, main-hand, tabard and belt items. Enabling the component loads items and calls
 * RefreshItems, which destroys the old cards, rebuilds them through PopulateItems, updates the
 * model preview and then sets the name labels. A purchased upgrade triggers the same refresh
 * through a Game event. HasNewItems applies the same filter and upgrade substitution as
 * PopulateItems to report whether any item is unseen. While the time scale is zero, a coroutine
 * steps the preview model's Animator by real time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EquipUI : MonoBehaviour
{
	public GameObject		CardPrefab;
	public UILabel			EquippedLabel;
	public UILabel			RobeItemLabel;
	public UILabel			BeltItemLabel;
	public UILabel			TabardItemLabel;
	public UILabel			WandItemLabel;
	public EquipModels		ModelPreview;
	public GameObject		ModelObj;
	public UIDialog			ModalDialog;
	public GameObject		IAPPanel;
	public PageUI			Page;
	/// <summary>
	/// Only items whose EquipmentSlot is in this list get a card or count toward HasNewItems.
	/// </summary>
	public List<InventoryItem.EquipmentType>	ShowTypes = new List<InventoryItem.EquipmentType >();

	/// <summary>
	/// Cards built by PopulateItems; also used there to skip items that already have a card.
	/// </summary>
	private List<EquipItemUI> ItemList = new List<EquipItemUI>( );

	void Awake ( )
	{
		string MapName = Game.Instance.MapName;
		if ( null == MapName )
			MapName = string.Empty;
	}
	
	// Use this for initialization
	void Start ()
	{
		Game.Instance.OnItemUpgradePurchased += OnItemUpgradePurchased;
	}
	
	void OnEnable()
	{
		if ( ModelObj )
		{
			StartCoroutine( RealtimeAnim( ModelObj ) );
		}
		Game.Instance.LoadItems();
		RefreshItems();
	}

	public bool HasNewItems( )
	{
		bool ShowBadge = false;
		foreach ( InventoryItem InvItem in Game.Instance.Items.Values )
		{
			// An item qualifies if it can be equipped, its slot is listed in ShowTypes, and it is
			// either not hidden or has a nonzero ItemCount.
			bool bCanShowItem = InvItem.CanEquip && ShowTypes.Contains( InvItem.EquipmentSlot ) && ( !InvItem.Hidden || InvItem.ItemCount > 0 );
			if ( !bCanShowItem )
				continue;
			
			InventoryItem EquipmentItem = InvItem;
			// For an owned item with an upgraded version, the seen check is made on the upgrade
			// after that version, which is the card PopulateItems would show.
			if ( GameSave.Instance.GetItemCount( InvItem ) > 0 )
			{
				InventoryItem UpgradableItem = InvItem.GetUpgradedItem();
				if ( UpgradableItem )
				{
					EquipmentItem = UpgradableItem.GetNextItemUpgrade();
				}
			}
			if ( !GameSave.Instance.GetItemSeen( EquipmentItem ) )
			{
				ShowBadge = true;
				// One unseen item is enough to show the badge, so the scan stops here.
				break;
			}
		}
		return ShowBadge;
	}

	void PopulateItems ( )
	{
		foreach ( InventoryItem InvItem in Game.Instance.Items.Values )
		{
			bool bCanShowItem = InvItem.CanEquip && ShowTypes.Contains( InvItem.EquipmentSlot ) && ( !InvItem.Hidden || InvItem.ItemCount > 0 );
			if ( !bCanShowItem )
				continue;
			
			InventoryItem EquipmentItem = InvItem;
			if ( GameSave.Instance.GetItemCount( InvItem ) > 0 )
			{
				InventoryItem UpgradableItem = InvItem.GetUpgradedItem();
				if ( UpgradableItem )
				{
					InventoryUpgradable UpgradableComponent = InvItem.GetComponent<InventoryUpgradable>();
					// When the upgrade component reports the previous version as equipped, the
					// slot is switched to the upgraded item's UID and the game is saved at once.
					if ( UpgradableComponent && UpgradableComponent.PreviousEquippedVersion( UpgradableItem ) )
					{
						Game.Instance.SetEquipSlot( InvItem.EquipmentSlot, UpgradableItem.UID );
						GameSave.Instance.SaveGame();
					}
					EquipmentItem = UpgradableItem.GetNextItemUpgrade();
				}
			}

			// Two owned items can lead to the same upgrade; this keeps that upgrade to a single
			// card.
			if ( ItemList.Find( x => x && x.InvItem == EquipmentItem ) )
				continue;

			GameObject NewCardObj = Instantiate( CardPrefab ) as GameObject;
			if ( NewCardObj )
			{
				NewCardObj.name = string.Format( "EquipItem{0}", EquipmentItem.SortID );
				NewCardObj.transform.parent = this.transform;
				NewCardObj.transform.localPosition = Vector3.zero;
				NewCardObj.transform.localScale = Vector3.one;

				bool IsEquipped = Game.Instance.GetEquipSlot( EquipmentItem.EquipmentSlot ) == EquipmentItem.UID;
                EquipItemUI EquipItem = NewCardObj.GetComponent<EquipItemUI>();
				if ( EquipItem )
				{
					EquipItem.SetInvItem( EquipmentItem );
					ItemList.Add( EquipItem );
				}
			}
		}
		
		// Either layout component on this object repositions the new cards.
		UIGrid Grid = GetComponent<UIGrid>();
		if ( Grid )
		{
			Grid.Reposition( null );
		}

		UITable Table = GetComponent<UITable>();
		if ( Table )
		{
			Table.Reposition( );
		}
		
		if ( Page )
		{
			// The pager's list is rebuilt from ItemList, skipping destroyed entries, before
			// UpdatePage runs.
			Page.PageItems.Clear();
			foreach ( EquipItemUI ItemUI in ItemList )
			{
				if ( ItemUI )
				{
					Page.PageItems.Add( ItemUI.gameObject );
				}
			}
			Page.UpdatePage( );
		}
	}
	
	public void RefreshItems ( )
	{
		foreach ( Transform child in transform )
		{
            EquipItemUI ChildCard = child.GetComponent< EquipItemUI >();
			if ( ChildCard )
			{
				// Destroy takes effect at the end of the frame, so the card is deactivated first
				// to hide it right away.
				ChildCard.gameObject.SetActive(false);
				Destroy( ChildCard.gameObject );
			}
		}
		// Cleared before PopulateItems so its duplicate check sees only cards from this rebuild.
		ItemList.Clear();

		PopulateItems( );
		if ( ModelPreview )
		{
			ModelPreview.UpdatePreview( true );
		}
		UpdateEquippedLabel( );
	}
	
	public void OnItemUpgradePurchased ( InventoryItem Item )
	{
		RefreshItems( );
	}

	void AppendEquippedItemName ( InventoryItem.EquipmentType EquipSlot )
	{
		// The worn item is read from the preview model's slots when there is one, else from Game;
		// an unknown or empty UID gives no item and blanks the label.
		string UID = ModelPreview ? ModelPreview.GetEquipSlot( EquipSlot ) : Game.Instance.GetEquipSlot( EquipSlot );
		InventoryItem Equipped = Game.Instance.GetInventoryItem( UID );
		UILabel TextBox = null;
		switch ( EquipSlot )
		{
            case InventoryItem.EquipmentType.Chest: TextBox = RobeItemLabel; break;
			case InventoryItem.EquipmentType.Belt: TextBox = BeltItemLabel; break;
			case InventoryItem.EquipmentType.Tabard: TextBox = TabardItemLabel; break;
            case InventoryItem.EquipmentType.MainHand: TextBox = WandItemLabel; break;
			default: TextBox = null; break;
		}
		if ( TextBox )
		{
			TextBox.text = Equipped ? Equipped.ItemName : string.Empty;
		}
	}

	public void UpdateEquippedLabel ( )
	{
		// A slot with no matching label field is ignored by AppendEquippedItemName.
		AppendEquippedItemName( InventoryItem.EquipmentType.Chest );
		AppendEquippedItemName( InventoryItem.EquipmentType.MainHand );
		AppendEquippedItemName( InventoryItem.EquipmentType.Tabard );
		AppendEquippedItemName( InventoryItem.EquipmentType.Belt );
	}

	IEnumerator RealtimeAnim ( GameObject GameObj )
	{
		float LastRealTime = Time.realtimeSinceStartup;
		Animator AnimComp = GameObj ? GameObj.GetComponentInChildren<Animator>( ) : null;
		if ( AnimComp )
		{
			AnimComp.SetTrigger( "Pose" );
		}
		// The loop ends when this component is disabled or the Animator is destroyed; with no
		// Animator it ends at once.
		while ( enabled && AnimComp )
		{
			yield return null;
			float RealDeltaTime = Time.realtimeSinceStartup - LastRealTime;
			LastRealTime = Time.realtimeSinceStartup;

			// The Animator runs by itself while game time moves, so it is stepped by real elapsed
			// time only when the time scale is exactly zero.
			if ( 0.0f == Time.timeScale )
				AnimComp.Update( RealDeltaTime );
		}
	}
}
