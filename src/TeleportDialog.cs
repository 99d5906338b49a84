/*
 * Shows the teleport modal's buttons and the expedite price, and reports the player's choice
 * through three events that the teleport button subscribes to. The price may be in coins, gems, or
 * both: when coins run short, the rest is charged in gems. The layout widens to show both
 * currencies with a plus sign, or narrows to show one.
 */
using UnityEngine;

public class TeleportDialog : MonoBehaviour
{
	public GameObject IAPPanel;
	public GameObject ButtonBuy;
	public GameObject ButtonClose;
	public GameObject ButtonStop;
	public GameObject CoinObj;
	public GameObject GemObj;
	public UILabel CoinLabel;
	public UILabel GemLabel;
	public UILabel PlusLabel;
	public BoxCollider BuyBoxCol;
	public GameObject BuyBackground;
	public GameObject BuyBorder;

	public event System.Action OnTeleportClosed;
	public event System.Action OnTeleportExpedited;
	public event System.Action OnTeleportStopped;

	void Start()
	{
		if (ButtonBuy)
			UIEventListener.Get(ButtonBuy).onClick += OnButtonClick;
		if (ButtonClose)
			UIEventListener.Get(ButtonClose).onClick += OnButtonClick;
		if (ButtonStop)
			UIEventListener.Get(ButtonStop).onClick += OnButtonClick;

		
		// UpdateBuyCost is private and only called here, so the shown price reflects the balance
		// at Start. BuyExpedite recomputes the price at click time.
		UpdateBuyCost();
	}

	void OnButtonClick(GameObject GameObj)
	{
		if (GameObj == ButtonClose)
		{
			if (OnTeleportClosed != null) OnTeleportClosed();
		}
		else if (GameObj == ButtonStop)
		{
			if (OnTeleportStopped != null) OnTeleportStopped();
		}
		else if (GameObj == ButtonBuy)
		{
			BuyExpedite();
		}
	}

	/// <summary>
	/// Example with a coin cost of 100, a balance of 40 and 10 coins per gem: CoinCost is 40 and
	/// GemCost is ceil(60 / 10) = 6. A gem cost type charges the full cost in gems. Any other type
	/// leaves both coins and gems at the full cost.
	/// </summary>
	void GetExpediteCost(out int CoinCost, out int GemCost)
	{
		int Cost = Game.Instance.Settings.TeleportExpediteCost;
		CoinCost = Cost;
		GemCost = Cost;

		// Dynamic coin/gem
		if (Game.Instance.Settings.TeleportExpediteCostType == InventoryItem.CostType.Coins)
		{
			if (GameSave.Instance.GetCoins() < CoinCost)
			{
				CoinCost = GameSave.Instance.GetCoins();
				GemCost = Mathf.CeilToInt((Cost - CoinCost) / Game.Instance.Settings.CoinsPerGem);
			}
			else
			{
				// No gems required
				GemCost = 0;
			}
		}
		// Just use gems
		else if (Game.Instance.Settings.TeleportExpediteCostType == InventoryItem.CostType.Gems)
		{
			CoinCost = 0;
		}
	}

	void UpdateBuyCost()
	{
		int CoinCost, GemCost;
		GetExpediteCost(out CoinCost, out GemCost);

		// Update label
		if (CoinLabel) CoinLabel.text = CoinCost.ToString("N0");
		if (GemLabel) GemLabel.text = GemCost.ToString("N0");

		Vector3 NewBounds = Vector3.zero;
		// With one currency or neither, the gem icon shows if gems are due; otherwise the coin
		// icon shows, even when the coin cost is 0.
		if (CoinCost != 0 && GemCost != 0)// Both
		{
			// Expand buy background
			NewBounds = new Vector3(274f, 48f, 1f);

			 // Show the pluses
			if (CoinObj) {
				CoinObj.SetActive(true);
				CoinObj.transform.localPosition = new Vector3(-85, 0, -22);
			}
			if (GemObj) {
				GemObj.SetActive(true);
				GemObj.transform.localPosition = new Vector3(25, 0, -22);
			}
			if (PlusLabel)
				PlusLabel.gameObject.SetActive(true);
		}
		else // Either
		{
			// Shrink buy background
			NewBounds = new Vector3(148f, 46f, 1f);

			// Hide the pluses
			if (PlusLabel) PlusLabel.gameObject.SetActive(false);

			// Hide the unneeded
			if (GemCost != 0)
			{
				if (CoinObj)
					CoinObj.SetActive(false);
				if (GemObj)
				{
					GemObj.SetActive(true);
					GemObj.transform.localPosition = new Vector3(-40, 0, -22);
				}
			}
			else
			{
				if (CoinObj)
				{
					CoinObj.SetActive(true);
					CoinObj.transform.localPosition = new Vector3(-40, 0, -22);
				}
				if (GemObj)
					GemObj.SetActive(false);
			}
		}

		// Set size
		if (BuyBoxCol) BuyBoxCol.size = NewBounds;
		if (BuyBorder) BuyBorder.transform.localScale = NewBounds;
		if (BuyBackground) BuyBackground.transform.localScale = NewBounds;
	}

	/// <summary>
	/// Charges both amounts only if the player holds enough of each. Otherwise, it opens the
	/// purchase panel if one is assigned.
	/// </summary>
	void BuyExpedite()
	{
		int CoinCost, GemCost;
		GetExpediteCost(out CoinCost, out GemCost);

		bool Success = GameSave.Instance.GetCoins() >= CoinCost && GameSave.Instance.GetGems() >= GemCost;
		if (Success)
		{
			GameSave.Instance.AddCoins(-CoinCost);
			GameSave.Instance.AddGems(-GemCost);

			Game.Instance.NotifyCoinPickup(0);
			Game.Instance.NotifyGemPickup(0);

			if (OnTeleportExpedited != null) OnTeleportExpedited();
		}
		else if (IAPPanel)
		{
			IAPPanel.SetActive(true);
		}
	}
}
