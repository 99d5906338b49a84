/*
 * A dialog charging a gem fee for shipping. On enable it asks the game for the fee and shows it.
 * Buy deducts the fee (nothing when NoMarketCost is set), reports the payment, unpauses and hides.
 * If the fee is unaffordable, it opens IAPPanel and keeps the dialog up. Close unpauses and hides
 * without paying.
 */
using UnityEngine;

public class ShippingUI : MonoBehaviour
{	
	public GameObject ButtonClose = null;
 	public GameObject ButtonBuy = null;

	public UILabel LabelCost = null;
	public GameObject IAPPanel = null;
	
	private int CostProphetGems = 0;
	// Use this for initialization
	void Start ()
	{
        if (ButtonClose)
        {
            UIEventListener.Get(ButtonClose).onClick += OnButtonClick;
        }
        if (ButtonBuy)
        {
            UIEventListener.Get(ButtonBuy).onClick += OnButtonClick;
        }
	}
	
	void OnEnable()
	{
		// The fee is fetched once per enable, so it stays fixed while the dialog is open.
		Game.Instance.GetShippingFee(out CostProphetGems);
		if(LabelCost)
		{
			LabelCost.text = CostProphetGems.ToString("N0");
		}
	}
	
	void OnButtonClick(GameObject GameObj)
	{
        if (GameObj == ButtonClose)
        {
            Game.Instance.SetPaused(false, gameObject);
            gameObject.SetActive(false);
        }
        else if (GameObj == ButtonBuy)
        {
            // The label still shows the fetched fee even when NoMarketCost makes the actual charge
            // 0.
            int Cost = Game.Instance.NoMarketCost ? 0 : CostProphetGems;
            if (GameSave.Instance.GetGems() < Cost)
            {
                if (IAPPanel)
                {
                    IAPPanel.SetActive(true);
                }
            }
            else
            {
                GameSave.Instance.AddGems(-Cost);
                Game.Instance.NotifyGemPickup(0);
                // The payment is reported before the dialog unpauses and deactivates itself.
                Game.Instance.PaidShippingFee();
                Game.Instance.SetPaused(false, gameObject);
                gameObject.SetActive(false);
            }
        }
	}

}
