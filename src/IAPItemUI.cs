/*
 * Displays one store product (icon, name, description and price) and starts its purchase. On
 * enable, the labels come from GoogleIAB item info when the store has it, or else from a built-in
 * fallback table, and the buy button is hidden if neither source knows the product. Clicking buy
 * either grants the product at once (when Game.Instance.NoMarketCost is set) or hands the product
 * ID to GoogleIAB.Purchase. The static NotifyPurchaseComplete turns an SKU into a gem grant, saves
 * the game and notifies the game of the gem change.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAPItemUI : MonoBehaviour
{
	public string ProductID;
	public UILabel LabelCost;
	public UILabel LabelDesc;
	public UILabel LabelName;
	public GameObject ButtonBuy;
	
	public UISprite ItemIcon;
	private static Dictionary<string, int> ti;

	private Dictionary<string,string> IconDict = new Dictionary<string, string>();

    /// <summary>
    /// Name, description and price shown when the store returns no info for the product, keyed by
    /// product ID.
    /// </summary>
    private Dictionary<string, IAPItemDesc> FallbackItems = new Dictionary<string, IAPItemDesc>()
    {
        { "wizards.iap.handfulofgems", new IAPItemDesc(@"Handful of Gems", @"Contains 50 gems.", 0.99f) },
        { "wizards.iap.pileofgems", new IAPItemDesc(@"Pile of Gems", @"Contains 175 gems.", 1.99f) },
        { "wizards.iap.sackofgems", new IAPItemDesc(@"Sack of Gems", @"Contains 500 gems.", 4.99f) },
        { "wizards.iap.sacksofgems", new IAPItemDesc(@"Sacks of Gems", @"Contains 1125 gems.", 9.99f) },
        { "wizards.iap.crateofgems", new IAPItemDesc(@"Crate of Gems", @"Contains 2500 gems.", 19.99f) },
        { "wizards.iap.chestofgems", new IAPItemDesc(@"Chest of Gems", @"Contains 6500 gems.", 49.99f) }
    };

	void Start()
	{
		// Start runs once per component, so these Add calls never hit a duplicate key.
		IconDict.Add("wizards.iap.handfulofgems", "IAPGemHandful");
		IconDict.Add("wizards.iap.pileofgems", "IAPGemPile");
		IconDict.Add("wizards.iap.sackofgems", "IAPGemBag");
		IconDict.Add("wizards.iap.sacksofgems", "IAPGemBags");
		IconDict.Add("wizards.iap.chestofgems", "IAPGemChest");
		IconDict.Add("wizards.iap.crateofgems", "IAPGemCrate");
	
		string SpriteName;
		// Product IDs missing from the map leave the icon sprite as it was set in the scene.
		if ( IconDict.TryGetValue(ProductID, out SpriteName) )
		{
			ItemIcon.spriteName = SpriteName;
			ItemIcon.MakePixelPerfect();
		}
		
		if ( ButtonBuy )
		{
			UIEventListener.Get(ButtonBuy).onClick += OnButtonClick;
		}
	}

	void OnEnable()
	{
        bool UseFallback = true;

		// The first-tier product is looked up under its .v2 ID. The field itself is overwritten,
		// so later enables and purchases also use .v2, and NotifyPurchaseComplete accepts both
		// IDs.
		if ( ProductID == "wizards.iap.handfulofgems" )
		{
			ProductID = "wizards.iap.handfulofgems.v2";
		}

		GoogleIABItem Item = GoogleIAB.Instance().GetItemInfo(ProductID);
		if ( Item != null )
		{
			// F2 always gives two decimals, for example 4.99 becomes "$4.99" and 5 becomes
			// "$5.00".
			LabelCost.text = string.Format("${0:F2}", Item.price);
			LabelDesc.text = Item.description;
			// The store title carries the game's name in parentheses, and this removes it so only
			// the product name is shown.
			LabelName.text = Item.title.Replace(" (Lorlanix Adventures: Wizards)", string.Empty);

			ButtonBuy.SetActive(true);
            UseFallback = false;
		}
		else
		{
			// Labels are blanked and the button hidden first; the fallback block below may then
			// fill them back in.
			LabelCost.text = string.Empty;
			LabelDesc.text = string.Empty;
			LabelName.text = string.Empty;

			ButtonBuy.SetActive(false);
		}

        // The fallback applies only when the store gave nothing. It overwrites the blanked labels
        // and shows the buy button again.
        if ( UseFallback && FallbackItems.ContainsKey(ProductID) )
        {
            IAPItemDesc FallbackItem = FallbackItems[ProductID];
            LabelCost.text = string.Format("${0:F2}", FallbackItem.Price);
            LabelDesc.text = FallbackItem.Desc;
            LabelName.text = FallbackItem.Name;

            ButtonBuy.SetActive(true);
        }
	}
	
	void OnButtonClick(GameObject GameObj)
	{
		if ( GameObj == ButtonBuy )
		{
			// NoMarketCost skips the store entirely and grants the product straight away.
			if (Game.Instance.NoMarketCost)
			{
				NotifyPurchaseComplete(ProductID);
			}
			else
			{
				GoogleIAB.Instance().Purchase(ProductID, GoogleIAB.PurchaseType.PURCHASE_INAPP);
			}
		}
	}

	/// <summary>
	/// Each known SKU adds its gems, saves straight away, then calls NotifyGemPickup(0). Unknown
	/// SKUs are logged by the line above and otherwise ignored. The gem counts match the fallback
	/// descriptions, for example a pile gives 175.
	/// </summary>
	public static void NotifyPurchaseComplete( string SKU )
	{
		Debug.Log(string.Format("NotifyPurchaseComplete:  SKU={0}",SKU));

		switch ( SKU )
		{
			// The prophet SKU grants one prophet gem through a separate save counter, not regular
			// gems.
			case "wizards.iap.prophetgem":
				GameSave.Instance.AddGemsProphet(1);
				GameSave.Instance.SaveGame();
				Game.Instance.NotifyGemPickup(0);
				break;
			case "wizards.iap.handfulofgems":
			case "wizards.iap.handfulofgems.v2":
				GameSave.Instance.AddGems(50);
				GameSave.Instance.SaveGame();
				Game.Instance.NotifyGemPickup(0);
				break;
			case "wizards.iap.pileofgems":
				GameSave.Instance.AddGems(175);
				GameSave.Instance.SaveGame();
				Game.Instance.NotifyGemPickup(0);
				break;
			case "wizards.iap.sackofgems":
				GameSave.Instance.AddGems(500);
				GameSave.Instance.SaveGame();
				Game.Instance.NotifyGemPickup(0);
				break;
			case "wizards.iap.sacksofgems":
				GameSave.Instance.AddGems(1125);
				GameSave.Instance.SaveGame();
				Game.Instance.NotifyGemPickup(0);
				break;
			case "wizards.iap.crateofgems":
				GameSave.Instance.AddGems(2500);
				GameSave.Instance.SaveGame();
				Game.Instance.NotifyGemPickup(0);
				break;
			case "wizards.iap.chestofgems":
				GameSave.Instance.AddGems(6500);
				GameSave.Instance.SaveGame();
				Game.Instance.NotifyGemPickup(0);
				break;
			default:
				break;
		}
	}
}
