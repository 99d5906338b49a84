/*
 * Runs the resurrect prompt. On enable it reads the resurrect cost, shows the matching currency
 * marker and price, and starts a looping sound that stops on disable. The close button unpauses
 * and moves on to game over. The buy button spends the needed gems or prophet gems if the player
 * has enough, then resurrects and unpauses; otherwise it opens the IAP panel.
 */
using UnityEngine;

public class ResurrectUI : MonoBehaviour
{
	public GameObject ButtonClose;
	public GameObject ButtonBuyGems;
	public GameObject CoinObj;
	public GameObject GemObj;
	public GameObject GemProphetObj;
	public UILabel LabelGems;
	public GameObject IAPPanel;
	
	private CostTypeValue ResurrectCost;
	private AudioObject ResurrectAO;
	
	void Start()
	{
		if (ButtonClose) UIEventListener.Get(ButtonClose).onClick+= OnButtonClick;
		if (ButtonBuyGems) UIEventListener.Get(ButtonBuyGems).onClick+= OnButtonClick;
	}
	
	void OnEnable()
	{
		Game.Instance.GetResurrectCost(out ResurrectCost);

		CoinObj.SetActive(ResurrectCost.CostType == InventoryItem.CostType.Coins);
		GemObj.SetActive(ResurrectCost.CostType == InventoryItem.CostType.Gems);
		GemProphetObj.SetActive(ResurrectCost.CostType == InventoryItem.CostType.ProphetGems);

		if (LabelGems) LabelGems.text = ResurrectCost.CostValue.ToString("N0");
		if (Application.isPlaying) ResurrectAO = AudioController.Play("ResurrectLoop");
	}
	
	void OnDisable()
	{
		if (Application.isPlaying && ResurrectAO) ResurrectAO.Stop();
	}
	
	void OnButtonClick(GameObject GameObj)
	{
		if(GameObj == ButtonClose)
		{
			Game.Instance.SetPaused(false, gameObject);
			gameObject.SetActive(false);
			Game.Instance.ShowGameOver();
		}
		else if(GameObj == ButtonBuyGems)
		{
			// NoMarketCost makes resurrection free, e.g. a cost of 3 becomes 0, so any balance
			// passes.
			int ResurrectCostValue = Game.Instance.NoMarketCost ? 0 : ResurrectCost.CostValue;

			// Only the two gem cost types have branches; for any other cost type the buy button
			// does nothing.
			if (ResurrectCost.CostType == InventoryItem.CostType.ProphetGems)
			{
				// A balance equal to the cost is enough; the amount is subtracted before Resurrect
				// runs.
				if (GameSave.Instance.GetGemsProphet() < ResurrectCostValue)
				{
					if (IAPPanel) IAPPanel.SetActive(true);		
				}
				else
				{
					GameSave.Instance.AddGemsProphet(-ResurrectCostValue);
					Game.Instance.NotifyGemPickup(0);
					Game.Instance.Resurrect();
					Game.Instance.SetPaused(false, gameObject);
					gameObject.SetActive(false);
				}
			}
			else if (ResurrectCost.CostType == InventoryItem.CostType.Gems)
			{
				if (GameSave.Instance.GetGems() < ResurrectCostValue)
				{
					if (IAPPanel) IAPPanel.SetActive(true);		
				}
				else
				{
					GameSave.Instance.AddGems(-ResurrectCostValue);
					Game.Instance.NotifyGemPickup(0);
					Game.Instance.Resurrect();
					Game.Instance.SetPaused(false, gameObject);
					gameObject.SetActive(false);
				}
			}
		}
	}
}
