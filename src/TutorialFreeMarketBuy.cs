using UnityEngine;
using System.Collections;

/// <summary>
/// Makes one shop item free until the wanted quantity is bought, then puts the item's settings back
/// and reports the purchase.
/// </summary>
public class TutorialFreeMarketBuy : MonoBehaviour
{
	public TutorialGroup TutorialGroup;
	public bool FreeBuy; // if false then user has to buy this item
	public InventoryItem ItemToBuyFree;
	public int QuantityToBuyFree;
	public string SendMessageOnItemsBought;
	public GameObject ObjectToSendMessageTo;
	public string SubPageName = "SubPageItems";
	
	private int CurrentCount;
	private InventoryItem InvItem;
	private bool CanBuyInGame;
	private bool PagesFlipped = false;
	private bool ItemsBought = false;
	private int OriginalCountLimit;
	private int OriginalCost;
	
	private void OnEnable()
	{
		if(FreeBuy)
		{
			// The setting is stored before it is changed so OnDisable can put it back even if the
			// purchase never finishes.
			CanBuyInGame = ItemToBuyFree.CanBuyInGame; // save setting
			InvItem = Game.Instance.GetInventoryItem(ItemToBuyFree.UID);
			StartCoroutine(MakeItemFree());
		}		
		else
			ItemsBought = true;
		
		// The page flip runs for both free and paid buys.
		StartCoroutine(DoPageFlip());
	}
	
	private void OnDisable()
	{
		if(FreeBuy && ItemToBuyFree)
		{
			ItemToBuyFree.CanBuyInGame = CanBuyInGame;
		}
		if(FreeBuy && InvItem && !ItemsBought)
		{
			InvItem.ItemCountLimit = OriginalCountLimit;
			InvItem.CanUnlock = false;
			InvItem.ItemCost = OriginalCost;
			InvItem.CanBuyInGame = CanBuyInGame;
		}
	}
	
	private void Update()
	{
		if(TutorialGroup && TutorialGroup.TutorialCompleted)
		{
			gameObject.SetActive(false);
		}
	}

	private void OnApplicationQuit()
	{
		// Writes the count from before the free items back only when the game object is gone and
		// the group is not complete, so freebies from an unfinished lesson are not kept in the
		// save.
		if(TutorialGroup && !Game.Instance &&!TutorialGroup.TutorialCompleted && InvItem)
		{
			InvItem.ItemCount = CurrentCount;
			GameSave.Instance.SaveGame();
		}
	}
	private IEnumerator MakeItemFree()
	{
		// The target is measured from the current count; for example 3 owned and QuantityToBuyFree
		// 2 waits for 5.
		CurrentCount = InvItem.ItemCount;
		OriginalCountLimit = InvItem.ItemCountLimit;
		OriginalCost = InvItem.ItemCost;
		
		// A limit of zero means no purchase cap, so the free quantity can always be bought.
		InvItem.ItemCountLimit = 0; // set to 0 so you can buy infinite amt of item
		InvItem.CanBuyInGame = true;
		InvItem.CanUnlock = true;
		InvItem.ItemCost = 0; // set cost to 0
		// Nothing sets this back afterwards.
		Game.Instance.ShippingFeePaid = true; // set to true so you aren't charged a shipping fee
		
		var Market = Game.Instance.ActiveMenuPageUI != null ? Game.Instance.ActiveMenuPageUI.GetComponentInChildren<MarketUI>() : null;
		if(Market) // if this is active update it with new settings
		{
			Market.RefreshItems();
		}
		
		// Waits with no timeout; if the item is never bought, OnDisable puts the settings back.
		while(InvItem.ItemCount < CurrentCount + QuantityToBuyFree)
			yield return null; // wait until item has been bought
				
		// set back to original settings
		InvItem.ItemCountLimit = OriginalCountLimit;
		// Unlocking is turned off afterwards no matter what it was before.
		InvItem.CanUnlock = false;
		InvItem.ItemCost = OriginalCost;
		InvItem.CanBuyInGame = CanBuyInGame;
		
		if(Market) // refresh market
		{
			Market.Page.UpdatePage();
			Market.RefreshItems();
		}
		
		ItemsBought = true;
		
		// A TutorialEvent gets the message directly; any other receiver gets a SendMessage that
		// may go unhandled.
		var TutEvent = ObjectToSendMessageTo.GetComponent<TutorialEvent>();
		if(TutEvent)
		{
			TutEvent.TutorialCompletedMessage(SendMessageOnItemsBought);
		}
		else
		{
			ObjectToSendMessageTo.SendMessage(SendMessageOnItemsBought, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private IEnumerator DoPageFlip()
	{
		var start = Time.realtimeSinceStartup;
		while(Game.Instance == null || Game.Instance.ActiveMenuPageUI == null || Game.Instance.ActiveMenuPageUI.gameObject.name.ToString() != SubPageName)
			yield return null;
				
		if(Game.Instance && Game.Instance.ActiveMenuPageUI != null)
		{
			Game.Instance.ActiveMenuPageUI.GoToPage(ItemToBuyFree);
		}
		PagesFlipped = true;
	}
}
