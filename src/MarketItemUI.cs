/*
 * Drives one market entry. SetInvItem binds an inventory item and redraws every widget from it,
 * then decides whether the buy button or a status banner shows. A click or the buy button goes
 * through BuyItem. BuyItem either buys the item, opens the in-app purchase panel for gem-priced
 * items, or raises the parent MarketUI's dialog offering to cover missing coins with gems; that
 * dialog is answered through OnConfirm or OnCancel. After a purchase, ItemCountAdds keeps the
 * owned count current until MarketUI delivers the items, and the parent is notified. Clicking,
 * buying and disabling the entry mark the item as seen in the save data.
 */
using UnityEngine;

public class MarketItemUI : MonoBehaviour
{
	public GameObject ButtonBuy;
	public GameObject ButtonInfo;
	public GameObject StatusObj;
	public UILabel StatusLabel;
	public UISprite StatusIcon;
	public UISprite StatusBackground;
	public UILabel BuyLabel;
	public UISprite BuySprite;
	public UILabel DescLabel;
	public UILabel NameLabel;
	public UILabel OwnedLabel;
	public UILabel QuantityLabel;
	public UISprite BackgroundSprite;
	public UISprite IconSprite;
	public UISprite IconSpriteShadow;
	public UISprite NewSprite;
	public UISprite CapUpgradeSprite;
	public GameObject CoinObj;
	public GameObject GemObj;
	public GameObject ProhpetGemObj;

	public InventoryItem InvItem {get; private set;}
	/// <summary>
	/// Units bought while the market is open that are not yet part of the saved ItemCount. It is
	/// reset when a different item is bound and by MarketUI when the market closes.
	/// </summary>
	public int ItemCountAdds;
	public MarketUI MarketComp {get; private set;}
	
	/// <summary>
	/// Preview effect instance, created at most once per entry; later SetInvItem calls keep the
	/// existing one even if the bound item changes.
	/// </summary>
	private GameObject ItemEffect;
	
	private bool Dragging = false;
	private bool Sticky		= false;
	private Transform DragTrans;
	
	void Start()
	{
		// Walks up the hierarchy; with no MarketUI above, MarketComp stays null and the
		// market-only steps in BuyItem and OnBuyItemSuccess are skipped.
		MarketComp = NGUITools.FindInParents<MarketUI>(gameObject);
		if (ButtonBuy) UIEventListener.Get(ButtonBuy).onClick+= OnButtonClick;
		if (ButtonInfo) UIEventListener.Get(ButtonInfo).onClick+= OnButtonClick;
	}
	
	void OnDisable()
	{
		// Disabling the entry counts as having seen the item, but only while a Game instance
		// exists.
		if(Game.HasInstance) {
			GameSave.Instance.SetItemSeen(InvItem, true);
			Game.Instance.NotifyItemSeen();
		}
	}
	
	void OnClick()
	{
		// When a slot is active and the item is usable, clicking assigns it to that slot;
		// otherwise the description panel opens.
		if (InvItem && InvItem.CanUse && ItemSlotUI.ActiveSlot)
		{
			ItemSlotUI.ActiveSlot.SetInvItem(InvItem);
		}
		else
		{
			Game.Instance.Hud.ShowItemDesc(InvItem);
			SetInvItem(InvItem);	// refresh desc background color
		}
		
		GameSave.Instance.SetItemSeen(InvItem, true);
		Game.Instance.NotifyItemSeen();
	}
	
	void OnButtonClick(GameObject GameObj)
	{
		if(GameObj == ButtonBuy){
			BuyItem();
		}else if(GameObj == ButtonInfo){
			Game.Instance.Hud.ShowItemDesc(InvItem);
			SetInvItem(InvItem);	// refresh desc background color
		}
		
		GameSave.Instance.SetItemSeen(InvItem, true);
		Game.Instance.NotifyItemSeen();
	}
	
	void OnBuyItemSuccess()
	{
		// Unlockable purchases add nothing to the count; stackable ones add the bundle size, e.g.
		// 3 owned plus a 5-pack shows 8 until delivery.
		if (InvItem.CanUnlock) {
			SetInvItem(InvItem);
		} else {
			ItemCountAdds += InvItem.ItemSellQuantity;
			SetInvItem(InvItem);
		}
		
		if (MarketComp) {
			// MarketUI queues or unlocks the item and then refreshes every entry, including this
			// one.
			MarketComp.NotifyItemPurchased(InvItem);
		}
		
		GameSave.Instance.SetItemSeen(InvItem, true);
		Game.Instance.NotifyItemSeen();
	}
	
	void UpdateOwnedLabel()
	{
		if (OwnedLabel)
		{
			// Only usable or capped items show a count; a cap formats as owned over limit, e.g. 2
			// owned of 5 gives "2 / 5".
			if (InvItem && (InvItem.CanUse || InvItem.ItemCountLimit > 0))
			{
				if (InvItem.ItemCountLimit > 0) OwnedLabel.text = string.Format("{0:N0} / {1}", GetOwnedCount(), InvItem.ItemCountLimit);
				else OwnedLabel.text = string.Format("{0:N0}", GetOwnedCount());
			}
			else OwnedLabel.text = string.Empty;
		}
	}
	
	public void SetInvItem(InventoryItem Item)
	{
		// Rebinding the same item keeps pending adds, so refreshes after a purchase still count
		// them.
		if (Item != InvItem) ItemCountAdds = 0;
		
		// save item
		InvItem = Item;
		
		// update stuff
		if (InvItem)
		{
			// check level req
			bool LevelLocked = false;
			// Locked combines the player level, an optional InventoryUnlockable gate and the
			// item's special lock.
			if (InvItem.GetComponent<InventoryUnlockable>() && !InvItem.GetComponent<InventoryUnlockable>().CanUnlockItem()) LevelLocked = true;
			bool Locked = GameSave.Instance.GetLevel() < Item.LevelRequired || LevelLocked || Item.CheckIfSpecialLocked();
			// show buy only for...
			bool CanBuy = (!Locked &&																// level requirement
						   (Item.ItemCountLimit <= 0 || GetOwnedCount() < Item.ItemCountLimit) &&	// item count requirement
						   (Item.CanBuyInGame || !Game.Instance.InGame));
			// determine status colors
			Color StatusColor = Item.CanUse ? new Color(0.75f, 0f, 0f, 1f) : new Color(0.207f, 0.18f, 1f, 1f);
			
			if (ButtonBuy) ButtonBuy.SetActive(CanBuy);
			if (StatusObj)
			{
				StatusObj.SetActive(!CanBuy);
				if (!CanBuy)
				{
					if (StatusLabel)
					{
						// Being in a run with an item not sold in-game shows Out of Stock even if
						// the item is also locked.
						if (Game.Instance.InGame && !Item.CanBuyInGame) StatusLabel.text = "Out of Stock";
						else StatusLabel.text = Locked ? "Locked" : "Owned";
					}
					if (StatusIcon) StatusIcon.gameObject.SetActive(Locked);
					if (StatusBackground)
					{
						StatusBackground.color = Color.white;
						StatusBackground.spriteName = "SlotButtonLocked";
					}
				}
			}
			if (BackgroundSprite) BackgroundSprite.color = StatusColor;
			if (IconSprite)
			{
				// Locked items draw greyed out; the shadow keeps its own color.
				IconSprite.color = Locked ? new Color(.5f,.5f,.5f,1) : Color.white;
				IconSprite.spriteName = InvItem.ItemIcon;
				IconSprite.MakePixelPerfect();
				IconSprite.transform.rotation = Quaternion.Euler(0, 0, InvItem.ItemIconRot);
			}
			if (IconSpriteShadow)
			{
				IconSpriteShadow.spriteName = InvItem.ItemIcon;
				IconSpriteShadow.MakePixelPerfect();
				IconSpriteShadow.transform.rotation = Quaternion.Euler(0, 0, InvItem.ItemIconRot);
			}
			if (DescLabel) DescLabel.text = InvItem.ItemDesc;
			if (NameLabel)
			{
				NameLabel.color = Locked ? new Color(.5f,.5f,.5f,1) : Color.white;
				NameLabel.text = InvItem.ItemName;
			}
			// A cost of zero or less reads FREE; otherwise it is digit-grouped, e.g. 1,500.
			if (BuyLabel) BuyLabel.text = InvItem.ItemCost > 0 ? InvItem.ItemCost.ToString("N0") : "FREE";
			if (QuantityLabel)
			{
				// Only bundles larger than one show a quantity, e.g. "x5".
				if (InvItem.ItemSellQuantity > 1) QuantityLabel.text = string.Format("x{0}", InvItem.ItemSellQuantity);
				else QuantityLabel.text = string.Empty;
			}
			if (BuySprite)
			{
				BuySprite.spriteName = InvItem.GetCostTypeSpriteName();
				BuySprite.MakePixelPerfect();
			}
			if (CapUpgradeSprite)
			{
				CapUpgradeSprite.gameObject.SetActive(InvItem.gameObject.GetComponent<InventoryItemCountUpgrade>() != null);
			}
			if (NewSprite)
			{
				// The new badge needs the item both unseen and unlocked.
				NewSprite.gameObject.SetActive(!GameSave.Instance.GetItemSeen(InvItem) && !Locked);    
			}

			if (CoinObj && GemObj)
			{
				// Exactly one currency marker is shown; any cost type other than Gems or
				// ProphetGems falls back to coins.
				if (InvItem.ItemCostType == InventoryItem.CostType.Gems)
				{
					CoinObj.SetActive(false);
					GemObj.SetActive(true);
					ProhpetGemObj.SetActive(false);
				}
				else if (InvItem.ItemCostType == InventoryItem.CostType.ProphetGems)
				{
					CoinObj.SetActive(false);
					GemObj.SetActive(false);
					ProhpetGemObj.SetActive(true);
				}
				else
				{
					CoinObj.SetActive(true);
					GemObj.SetActive(false);
					ProhpetGemObj.SetActive(false);
				}
			}
			
			// Preview Effect
			if (InvItem.MarketEffectPrefab && !ItemEffect)
			{
				ItemEffect = (GameObject)Instantiate(InvItem.MarketEffectPrefab);
				// Parenting with zero position, unit scale and identity rotation places the effect
				// on this entry.
				ItemEffect.transform.parent = transform;
				ItemEffect.transform.localPosition = Vector3.zero;
				ItemEffect.transform.localScale = Vector3.one;
				ItemEffect.transform.localRotation = Quaternion.identity;
			}
			
			UpdateOwnedLabel();
		}
	}
	
	public int GetOwnedCount()
	{
		return InvItem ? InvItem.ItemCount + ItemCountAdds : 0;
	}
		
	public void BuyItem()
	{
		// During a run the shipping fee must be paid first; the click only starts fee collection.
		if (!Game.Instance.ShippingFeePaid && Game.Instance.InGame) {
			Game.Instance.Hud.CollectShippingFee();
			return;
		}
		
		// When the market is limited to one item through SellOnly, other items are refused without
		// feedback.
		if (MarketComp && !MarketComp.CanSellItem(InvItem))
		{
			return;
		}
		
		if (InvItem && InvItem.Purchase())
		{
			OnBuyItemSuccess();
		}
		else
		{
			// A failed Purchase is routed by cost type: gem-priced items open the IAP panel, while
			// coin items get the top-up dialog.
			if (InvItem && (InvItem.ItemCostType == InventoryItem.CostType.Gems || InvItem.ItemCostType == InventoryItem.CostType.ProphetGems))
			{
				if (MarketComp && MarketComp.IAPPanel)
					MarketComp.IAPPanel.SetActive(true);
			}
			else if (InvItem && MarketComp && MarketComp.ModalDialog)
			{
				int CoinsNeeded = InvItem.ItemCost - GameSave.Instance.GetCoins();
				// The coin shortfall is converted to gems, rounded up: cost 1,000 with 250 coins
				// held and 100 coins per gem gives 750 needed, and 7.5 rounds up to 8 gems.
				int AmountToCharge = (int)Mathf.Ceil((float)CoinsNeeded/Game.Instance.Settings.CoinsPerGem);
				
				if (MarketComp.ModalDialog.ConfirmButton)
				{
					// The first label under the confirm button, inactive ones included, shows the
					// gem price.
					UILabel[] Lables = MarketComp.ModalDialog.ConfirmButton.GetComponentsInChildren<UILabel>(true);
					UILabel Label = Lables.Length > 0 ? Lables[0] : null;
					if (Label) Label.text = AmountToCharge.ToString("N0");
				}

				// The dialog is pointed at this object, whose OnConfirm and OnCancel take a
				// UIDialog.
				MarketComp.ModalDialog.SetCallback(gameObject);
				MarketComp.ModalDialog.SetText(string.Format("You need {0:N0} more coins to purchase this item.", CoinsNeeded));
				MarketComp.ModalDialog.gameObject.SetActive(true);
			}
		}
	}
	
	public void OnConfirm(UIDialog Dialog)
	{
		// The retry passes true to Purchase; on success the dialog closes, and on failure the IAP
		// panel opens while the dialog stays up.
		if (InvItem && InvItem.Purchase(true))
		{
			OnBuyItemSuccess();
			MarketComp.ModalDialog.gameObject.SetActive(false);
		}
		else if (MarketComp && MarketComp.IAPPanel)
		{
			MarketComp.IAPPanel.SetActive(true);
		}
	}
	
	public void OnCancel(UIDialog Dialog)
	{
		MarketComp.ModalDialog.gameObject.SetActive(false);
	}
}
