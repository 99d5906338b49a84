/*
 * Builds and maintains the market grid. On enable it reloads items, redraws existing entries and
 * spawns a MarketItemUI for each visible item, then lays them out and hands them to an optional
 * pager. Entries report purchases through NotifyItemPurchased. It unlocks unlockable items at once
 * and otherwise adds the bought quantities to PurchasedItems, keyed by item UID. DeliverPurchased
 * hands those quantities to Game.WarpItems when the close button is clicked or the market is
 * disabled. SellOnly can limit purchases to one item.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MarketUI : MonoBehaviour
{
	public List<InventoryItem.ItemType> ShowTypes = new List<InventoryItem.ItemType>();
	public GameObject ItemPrefab;
	public GameObject CloseButton;
	public UIScrollBar ScrollBar;
	public UIDialog ModalDialog;
	public GameObject IAPPanel;
	public PageUI Page;
	public bool ShowUseable;
	public bool ShowUnlocks;
	private InventoryItem SellOnlyItem;
	/// <summary>
	/// Pending quantities by item UID, e.g. buying a 5-pack twice stores 10; emptied on enable and
	/// after delivery.
	/// </summary>
	private Dictionary<string, int> PurchasedItems = new Dictionary<string, int>();
	List<MarketItemUI> ItemList = new List<MarketItemUI>();
	
	void Awake()
	{
		string CurLevel = Game.Instance.MapName;
		CurLevel = (CurLevel != null ? CurLevel : string.Empty);
		
		// The inspector flags extend the type filter without adding duplicates.
		if (ShowUseable && !ShowTypes.Contains(InventoryItem.ItemType.Consumable))
			ShowTypes.Add(InventoryItem.ItemType.Consumable);
		if (ShowUnlocks && !ShowTypes.Contains(InventoryItem.ItemType.Unlockable))
			ShowTypes.Add(InventoryItem.ItemType.Unlockable);
	}
	
	void Start()
	{
		if (CloseButton) UIEventListener.Get(CloseButton).onClick+= OnButtonClick;
	}
	
	void OnEnable()
	{
		// Anything still pending from an earlier session is dropped before items are reloaded and
		// the entries rebuilt.
		PurchasedItems.Clear();
		Game.Instance.LoadItems();
		RefreshItems();
		Analytics.LogEvent("MarketEnter",
						   new AnalyticDimensions {
							{ "Level", Application.loadedLevelName },
							{ "Coins", GameSave.Instance.GetCoins() },
							{ "Gems", GameSave.Instance.GetGems() }
						   }
						  );
	}
	
	void OnDisable()
	{
		DeliverPurchased();
		// Delivery runs before the pending counts are reset, so the entries fall back to the saved
		// counts.
		foreach (MarketItemUI Item in ItemList) Item.ItemCountAdds = 0;
	}
	
	void OnApplicationQuit()
	{
		foreach (MarketItemUI Item in ItemList) Item.ItemCountAdds = 0;
	}
	
	public bool HasNewItems()
	{
		bool Result = false;
		// Uses the same selection as PopulateItems and returns true at the first shown item that
		// is unlocked and not yet seen.
		List<InventoryItem> SortedItems = new List<InventoryItem>(Game.Instance.Items.Values.ToList());
		SortedItems = SortedItems.OrderBy(id => id.SortID).ToList();
		
		foreach (InventoryItem Item in SortedItems)
		{
			bool ShowType = ShowTypes.Contains(Item.Type) && !Item.Hidden;
			if (!ShowType || Item.ItemSellQuantity < 1) continue;
			
			// Find Owned Item or Upgraded Item
			InventoryItem ShownItem = Item;
			// For an owned item the next upgrade step is shown instead, found through its upgraded
			// item.
			if (GameSave.Instance.GetItemCount(Item) > 0)
			{
				InventoryItem UpgradedItem = Item.GetUpgradedItem();
				if (UpgradedItem) ShownItem = UpgradedItem.GetNextItemUpgrade();
			}
			
			bool LevelLocked = false;
			if (ShownItem.GetComponent<InventoryUnlockable>() && !ShownItem.GetComponent<InventoryUnlockable>().CanUnlockItem()) LevelLocked = true;
			
			if (GameSave.Instance.GetLevel() >= ShownItem.LevelRequired && !LevelLocked && !ShownItem.CheckIfSpecialLocked() &&
				!GameSave.Instance.GetItemSeen(ShownItem))
			{
				Result = true;
				break;
			}
		}
		return Result;
	}
	
	void PopulateItems()
	{
		bool InGame = Game.Instance.InGame;
		List<InventoryItem> SortedItems = new List<InventoryItem>(Game.Instance.Items.Values.ToList());
		SortedItems = SortedItems.OrderBy(id => id.SortID).ToList();
		
		foreach (InventoryItem Item in SortedItems)
		{
			InventoryItem ShownItem;
			bool ShowType = ShowTypes.Contains(Item.Type) && !Item.Hidden;
			if (!ShowType || Item.ItemSellQuantity < 1) continue;
			
			// Find Owned Item or Upgraded Item
			ShownItem = Item;
			if (GameSave.Instance.GetItemCount(Item) > 0)
			{
				InventoryItem UpgradedItem = Item.GetUpgradedItem();
				if (UpgradedItem) ShownItem = UpgradedItem.GetNextItemUpgrade();
			}
			
			// Create Item
			if (ItemList.Find(x => ((x) && x.InvItem == ShownItem))) continue;
			if (ItemPrefab)
			{
				GameObject ItemObj;
				
				ItemObj = Instantiate(ItemPrefab, transform.position, transform.rotation) as GameObject;
				if (ItemObj)
				{
					// Names take the form "SortID. MarketButton - ItemName", e.g. "3. MarketButton
					// - Wand".
					ItemObj.name = string.Format("{0}. MarketButton - {1}", ShownItem.SortID, ShownItem.ItemName);
					ItemObj.transform.parent = transform;
					ItemObj.transform.localScale = Vector3.one;

					MarketItemUI ItemUI = ItemObj.GetComponent<MarketItemUI>();
					if (ItemUI)
					{
						ItemUI.SetInvItem(ShownItem);
						ItemList.Add(ItemUI);
					}
				}
			}
		}
		
		// Either a UIGrid or a UITable on this object lays the new entries out.
		UIGrid Grid = GetComponent<UIGrid>();
		if (Grid) Grid.Reposition(null);

		// if you want to use UITable instead of UIGrid
		UITable Grid2 = GetComponent<UITable>();
		if (Grid2) Grid2.Reposition();
		
		if (Page) {
			// The pager list is rebuilt from ItemList each time, leaving out destroyed entries.
			Page.PageItems.Clear();

			foreach(MarketItemUI ItemUI in ItemList)
			{
				if (ItemUI) Page.PageItems.Add(ItemUI.gameObject); 	
			}

			Page.UpdatePage();
		}
	}
	
	public void RefreshItems()
	{
		// Existing entries redraw with their current items first, so lock, owned and badge states
		// update before new entries are added.
		foreach (Transform Child in transform)
		{
			MarketItemUI ItemUI = Child.GetComponent<MarketItemUI>();
			if (ItemUI)
			{
				ItemUI.SetInvItem(ItemUI.InvItem);
			}
		}
		
		PopulateItems();
	}

	void OnButtonClick(GameObject GameObj)
	{
		if (GameObj == CloseButton)
		{
			Analytics.LogEvent("MarketExit",
							   new AnalyticDimensions {
								{ "Level", Application.loadedLevelName },
								{ "Coins", GameSave.Instance.GetCoins() },
								{ "Gems", GameSave.Instance.GetGems() }
							   }
							  );
			DeliverPurchased();
		}
	}
	
	public void NotifyItemPurchased(InventoryItem Item)
	{
		// Achievements are set whenever the saved counts of particular item UIDs are positive,
		// checked on every purchase.
		if (GameSave.Instance.GetItemCount("1de025e3-f54d-48c9-ae93-14710111349d") > 0)
		{
			Wizards.Achievement.SetStatus("wizards.achv.wandme", 1f);
		}
		if (GameSave.Instance.GetItemCount("72b2cdc8-8227-4b38-840c-900364f909ea") > 0 &&
			GameSave.Instance.GetItemCount("d58de07e-31bf-4711-9069-7e7e5b14ddca") > 0)
		{
			Wizards.Achievement.SetStatus("wizards.achv.doubleup", 1f);
		}

		if (Item)
		{
			// Unlockables take effect immediately; other items wait in PurchasedItems and
			// accumulate for repeat buys.
			if (Item.CanUnlock)
			{
				Game.Instance.UnlockItem(Item, true);
			}
			else if (!PurchasedItems.ContainsKey(Item.UID))
			{
				PurchasedItems.Add(Item.UID, Item.ItemSellQuantity);
			}
			else
			{
				PurchasedItems[Item.UID] += Item.ItemSellQuantity;
			}

			RefreshItems();
		}
	}
	
	public void DeliverPurchased()
	{
		if (PurchasedItems.Count > 0)
		{
			// A copy is passed, so clearing the pending map afterwards leaves the delivered
			// quantities intact.
			Game.Instance.WarpItems(new Dictionary<string, int>(PurchasedItems));
			PurchasedItems.Clear();
		}
	}
	
	public void SellOnly(InventoryItem InvItem)
	{
		SellOnlyItem = InvItem;
	}
	
	public bool CanSellItem(InventoryItem Item)
	{
		// With no restriction, or a null item, everything passes; otherwise only an item with the
		// same UID passes.
		if (SellOnlyItem && Item && SellOnlyItem.UID.CompareTo(Item.UID) != 0)
			return false;
		
		return true;
	}
}
