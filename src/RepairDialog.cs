/*
 * A dialog offering to pay to expedite a repair. The price comes from game settings and is split
 * into coins and gems by GetExpediteCost. The labels and the Buy button size are set from that
 * split once, in Start. Buy deducts the cost and raises OnExpedited, or opens IAPPanel when the
 * player cannot afford it. Close only raises OnClosed; this component never hides itself.
 */
using UnityEngine;

public class RepairDialog : MonoBehaviour
{	
    /// <summary>
    /// Raised on Close; whoever listens is left to dismiss the dialog.
    /// </summary>
    public event System.Action OnClosed;
    /// <summary>
    /// Raised only after both currencies have been deducted.
    /// </summary>
    public event System.Action OnExpedited;

	public GameObject IAPPanel = null;
	public GameObject ButtonBuy = null;
	public GameObject ButtonClose = null;


	public GameObject CoinObj = null;
	public GameObject GemObj = null;
	public UILabel CoinLabel = null;
	public UILabel GemLabel = null;
	public UILabel PlusLabel = null;
	public BoxCollider BuyBoxCol = null;
	
	public GameObject BuyBackground = null;
	public GameObject BuyBorder = null;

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

		// The labels reflect the balances at the moment Start runs; BuyExpedite recomputes the
		// split from the balances at click time.
		UpdateBuyCost();
	}

    public InventoryItem InvItem
    {
        get;
        set;
    }
	
	void OnButtonClick(GameObject GameObj)
	{
        if (GameObj == ButtonClose)
        {
            if (OnClosed != null)
            {
                OnClosed();
            }
        }
		else if(GameObj == ButtonBuy)
		{
			BuyExpedite();
		}
	}
	

	void GetExpediteCost(out int CoinCost, out int GemCost)
	{        
        // Both outputs start at the full setting value, and the cost type then decides the split.
        int TotalCost = Game.Instance.Settings.RepairExpediteCost;
		CoinCost = TotalCost;
		GemCost = TotalCost;
		
		if(Game.Instance.Settings.RepairExpediteCostType == InventoryItem.CostType.Coins)
		{
			// For example, a cost of 300 with 120 coins at 60 coins per gem gives 120 coins plus 3
			// gems.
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
		else if(Game.Instance.Settings.RepairExpediteCostType == InventoryItem.CostType.Gems)
		{
			// A gem price keeps the full total in GemCost. Any other cost type charges the full
			// total in both currencies.
			CoinCost = 0;
		}
	}

	void UpdateBuyCost()
	{
		int CoinCost;
		int GemCost;
		
		GetExpediteCost(out CoinCost, out GemCost);
				
		if(CoinLabel)
		{
			CoinLabel.text = CoinCost.ToString("N0");
		}
		if(GemLabel)
		{
			GemLabel.text = GemCost.ToString("N0");
		}
		
		Vector3 Pos = Vector3.zero;
		if(CoinCost != 0 && GemCost != 0)
		{
			// Both currencies: a 274-wide button with both icons and the plus sign.
			Pos = new Vector3(274, 48, 1);
			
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
			// One currency: a 148-wide button with its single icon at x = -40.
			Pos = new Vector3(148, 48, 1);
			if(PlusLabel)
			{
				PlusLabel.gameObject.SetActive(false);
			}
			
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
			BuyBoxCol.size = Pos;
        }
        if (BuyBorder)
        {
            BuyBorder.transform.localScale = Pos;
        }
        if (BuyBackground)
        {
            // The collider, border and background all take the same size vector here.
            BuyBackground.transform.localScale = Pos;
        }
    }
	
	void BuyExpedite()
	{	
		int CoinCost;
		int GemCost;

		GetExpediteCost(out CoinCost, out GemCost);
		
		// The freshly computed split is checked against both balances before anything is deducted.
		bool CanBuy = GameSave.Instance.GetCoins() >= CoinCost && GameSave.Instance.GetGems() >= GemCost;
        if (CanBuy)
        {
            GameSave.Instance.AddCoins(-CoinCost);
            GameSave.Instance.AddGems(-GemCost);
            Game.Instance.NotifyCoinPickup(0);
            Game.Instance.NotifyGemPickup(0);
			
			// The event is raised only when something is subscribed.
			if(OnExpedited != null)
			{
				OnExpedited();
			}
		}
		else if(IAPPanel)
		{
			IAPPanel.SetActive(true);
		}
	}
}
