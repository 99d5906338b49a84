/*
 * Shows a "new" marker on a shop tab when any MarketUI or EquipUI under TabPageObj, inactive ones
 * included, reports new items. It rechecks whenever the game raises OnItemSeen and one frame after
 * each enable.
 */
using UnityEngine;
using System.Collections;

public class ShopTabNewStatus : MonoBehaviour
{	
    public GameObject NewStatusObj = null;
    public GameObject TabPageObj = null;

	// Use this for initialization
	void Start ()
	{
		Game.Instance.OnItemSeen += CheckStatus;
	}
	
	void OnEnable()
	{
		StartCoroutine(DelayCheckStatus());
	}
	
	IEnumerator DelayCheckStatus()
	{
		// Deferring by a frame lets other objects enabled at the same time run their OnEnable
		// before the pages are queried.
		yield return null;
		CheckStatus();
	}
	
	void CheckStatus()
	{
		if(NewStatusObj && TabPageObj)
		{
			bool IsNew = false;
			
			MarketUI[] MarketPage = TabPageObj.GetComponentsInChildren<MarketUI>(true);
			foreach(MarketUI TabPage in MarketPage)
			{
				if(TabPage.HasNewItems())
				{
					IsNew = true;
					break;
				}
			}
			
			// Each break leaves only its own loop, so the equip pages are still scanned after a
			// market page has set IsNew.
			EquipUI[] EquipPage = TabPageObj.GetComponentsInChildren<EquipUI>(true);
			foreach(EquipUI TabPage in EquipPage)
			{
				if(TabPage.HasNewItems())
				{
					IsNew = true;
					break;
				}
			}
			
			NewStatusObj.SetActive(IsNew);
		}
	}
}
