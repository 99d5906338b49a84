/*
 * A dialog for buying a chosen quantity of one inventory item. SetInvItem must run first: it
 * resets the count to 1, greys the item out and hides Buy when the player's level is too low or
 * the item is at its count limit, and fills in the name, icon and pack size. UpdateBuyCount
 * refreshes the owned-after-purchase total and the price, which GetBulkCost splits into coins and
 * gems, then lays out the currency icons and resizes the Buy button. BuyItem deducts the cost,
 * delivers the items through WarpItems and closes, or opens IAPPanel when the player cannot afford
 * it.
 */
using UnityEngine;

public class QuickBuyUI : MonoBehaviour
{	
	public GameObject IAPPanel = null;
	public GameObject ButtonBuy = null;
	public GameObject ButtonClose = null;
	public GameObject ButtonAdd = null;
	public GameObject ButtonSub = null;
	public UILabel NameLabel = null;
	public UILabel OwnedLabel = null;
	public UILabel QuantityLabel = null;
	public UISprite IconSprite = null;
	
	public GameObject CoinObj = null;
	public GameObject GemObj = null;
	public UILabel CoinLabel = null;
	public UILabel GemLabel = null;
	public UILabel PlusLabel = null;
	public BoxCollider BuyBoxCol = null;
	
	public GameObject BuyBackground = null;
	public GameObject BuyBorder = null;
	
	private InventoryItem InvItem = null;
	/// <summary>
	/// This counts packs to buy; each pack holds ItemSellQuantity units.
	/// </summary>
	private int ItemBuyCount = 0;
		
	// Use this for initialization
	void Start ()
	{
        if (ButtonBuy)
        {
            UIEventListener.Get(ButtonBuy).onClick += OnButtonClick;
        }
        if (ButtonClose)
        {
            UIEventListener.Get(ButtonClose).onClick += OnButtonClick;
        }
        if (ButtonAdd)
        {
            UIEventListener.Get(ButtonAdd).onClick += OnButtonClick;
        }
        if (ButtonSub)
        {
            UIEventListener.Get(ButtonSub).onClick += OnButtonClick;
        }
	}

	void OnButtonClick(GameObject GameObj)
	{
        if (GameObj == ButtonClose)
        {
            gameObject.SetActive(false);
        }
        else if (GameObj == ButtonAdd)
        { 
			// The count is capped at ItemCountLimit when that limit is positive; a limit of 0 or
			// less means no cap. This reads InvItem, so SetInvItem must have run.
			ItemBuyCount = InvItem.ItemCountLimit > 0 ? Mathf.Min(InvItem.ItemCountLimit, ItemBuyCount + 1) : ItemBuyCount + 1;
			UpdateBuyCount();
		}
		else if(GameObj == ButtonSub)
		{
			// The count never goes below 1.
			ItemBuyCount = Mathf.Max(1, ItemBuyCount - 1);
			UpdateBuyCount();
		}
		else if(GameObj == ButtonBuy)
		{
			BuyItem();
		}
	}
	
	public void SetInvItem(InventoryItem Item)
	{
		InvItem = Item;
		ItemBuyCount = 1;
		if(InvItem)
		{
            bool LevelMeetsRequired = GameSave.Instance.GetLevel() >= Item.LevelRequired;
            // A count limit of 0 or less counts as unlimited.
            bool CanBuy = LevelMeetsRequired && (Item.ItemCountLimit <= 0 || Item.ItemCount < Item.ItemCountLimit);

            if (ButtonBuy)
            {
                ButtonBuy.SetActive(CanBuy);
            }
            if (IconSprite)
            {
                // Half-grey marks an item the player cannot buy yet.
                IconSprite.color = CanBuy ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1.0f);
                IconSprite.spriteName = InvItem.ItemIcon;
                IconSprite.MakePixelPerfect();
            }
            if (NameLabel)
            {
                NameLabel.color = CanBuy ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1.0f);
                NameLabel.text = InvItem.ItemName;
            }
			if(QuantityLabel)
			{
				// The pack size is shown only for multi-unit packs.
				if(InvItem.ItemSellQuantity > 1)
				{
					QuantityLabel.text = string.Format("x{0}", InvItem.ItemSellQuantity);
				}
				else
				{
					QuantityLabel.text = string.Empty;
				}
			}
			UpdateBuyCount();
		}
	}
	
	void UpdateBuyCount()
	{
		if(!InvItem)
		{
			return;
		}
		if(OwnedLabel)
		{
			if(InvItem.CanUse)
			{
				// Shows what the player would own after buying; for example, owning 2 and buying 3
				// packs of 5 shows 17. The line is left blank for items whose CanUse is false.
				OwnedLabel.text = string.Format("{0:N0}", InvItem.ItemCount + (ItemBuyCount * InvItem.ItemSellQuantity));
			}
			else
			{
				OwnedLabel.text = string.Empty;
			}
		}
		
		int CoinCost;
		int GemCost;
		GetBulkCost(out CoinCost, out GemCost);
				
		if(CoinLabel)
		{
			CoinLabel.text = CoinCost.ToString("N0");
		}
		if(GemLabel)
		{
			GemLabel.text = GemCost.ToString("N0");
		}
		
		Vector3 Pos = Vector3.zero;
		// When both currencies are due, the button is wider (224) and shows both icons and the
		// plus sign.
		if(CoinCost != 0 && GemCost != 0)
		{
			Pos = new Vector3(224, 46, 1);
			
			if(CoinObj)
			{
				CoinObj.SetActive(true);
				CoinObj.transform.localPosition = new Vector3(-85, 0, -22);
			}
			if(GemObj)
			{
				GemObj.SetActive(true);
				GemObj.transform.localPosition = new Vector3(25, 0, -22);
			}
			if(PlusLabel)
			{
				PlusLabel.gameObject.SetActive(true);
			}
		}
		else
		{
			// With one currency, the button is narrower and the single icon sits at x = -40.
			Pos = new Vector3(132, 48, 1);
			if(PlusLabel)
			{
				PlusLabel.gameObject.SetActive(false);
			}
			
			// A zero gem cost falls to the coin layout, so a free item shows a coin icon with 0.
			if(GemCost != 0)
			{
				if(CoinObj)
				{
					CoinObj.SetActive(false);
				}
				if(GemObj)
				{
					GemObj.SetActive(true);
					GemObj.transform.localPosition = new Vector3(-40, 0, -22);
				}
			}
			else
			{
				if(CoinObj)
				{
					CoinObj.SetActive(true);
					CoinObj.transform.localPosition = new Vector3(-40, 0, -22);
				}
				if(GemObj)
				{
					GemObj.SetActive(false);
				}
			}
		}

		if(BuyBoxCol)
		{
			// One vector sets both the collider size and the border scale; the background is 4
			// units smaller in x and y.
			BuyBoxCol.size = Pos;
        }
        if (BuyBorder)
        {
            BuyBorder.transform.localScale = Pos;
        }
        if(BuyBackground)
        {
			BuyBackground.transform.localScale = Pos - new Vector3(4, 4, 0);
        }
	}

	void GetBulkCost(out int CoinCost, out int GemCost)
	{
		if(InvItem)
        {
            // NoMarketCost makes the price 0. Both outputs start at the full total, and the cost
            // type then decides the split.
            int TotalCost = Game.Instance.NoMarketCost ? 0 : (InvItem.ItemCost * ItemBuyCount);
			CoinCost = TotalCost;
			GemCost = TotalCost;
			
			if(InvItem.ItemCostType == InventoryItem.CostType.Coins)
			{
				// When the player cannot cover a coin price, all their coins are spent and the
				// rest is charged in gems; for example, a cost of 250 with 100 coins at 50 coins
				// per gem gives 100 coins plus 3 gems.
				if(GameSave.Instance.GetCoins() < CoinCost)
				{
					CoinCost = GameSave.Instance.GetCoins();
					GemCost = (int)Mathf.Ceil((TotalCost - CoinCost) / Game.Instance.Settings.CoinsPerGem);
				}
				else
				{
					GemCost = 0;
				}
			}
			else if(InvItem.ItemCostType == InventoryItem.CostType.Gems)
			{
				// A gem price keeps the full total in GemCost. Any other cost type leaves the full
				// total in both currencies.
				CoinCost = 0;
			}
		}
		else
		{
			CoinCost = 0;
			GemCost = 0;
		}
	}
	
	void BuyItem()
	{	
		int CoinCost;
		int GemCost;
		
		GetBulkCost(out CoinCost, out GemCost);
		
		// The split is recomputed from the current balances; coins were capped to what the player
		// owns, but gems can still fall short.
		bool CanBuy = GameSave.Instance.GetCoins() >= CoinCost && GameSave.Instance.GetGems() >= GemCost;
        if (CanBuy)
        {
            GameSave.Instance.AddCoins(-CoinCost);
            GameSave.Instance.AddGems(-GemCost);
            Game.Instance.NotifyCoinPickup(0);
            Game.Instance.NotifyGemPickup(0);
			
			System.Collections.Generic.Dictionary<string, int> ItemsAdd = new System.Collections.Generic.Dictionary<string, int>();
			// Units granted equal pack size times packs bought, keyed by the item UID.
			ItemsAdd.Add(InvItem.UID, InvItem.ItemSellQuantity * ItemBuyCount);
			Game.Instance.WarpItems(ItemsAdd);
		
			gameObject.SetActive(false);
		}
		else if(IAPPanel)
		{
			IAPPanel.SetActive(true);
		}
	}
}
