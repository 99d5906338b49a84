/*
 * Splits PageItems into pages of NumItemsPerPage entries and shows only the page that starts at
 * ItemIndex. UpdatePage toggles item visibility, repositions an attached UITable or UIGrid, and
 * shows each page button only when there is a page in its direction. While enabled, the component
 * claims Game.Instance.ActiveMenuPageUI every frame; on disable it releases that slot and hides
 * all items and buttons. GoToPage and GoToSpellPage rewind to the first page, then step forward
 * until the matching item is visible.
 */
using UnityEngine;
using System.Collections.Generic;

public class PageUI : MonoBehaviour
{	
	public GameObject PageObj = null;
	public List<GameObject> PageItems = new List<GameObject>();
	public GameObject ButtonPrevPage = null;
	public GameObject ButtonNextPage = null;
	
	public UIPanel Panel = null;
	
	public int NumItemsPerPage = 0;
	public int ItemIndex = 0;
	
	void Awake()
	{
		ItemIndex = 0;
		UpdatePage();
	}
	
	// Use this for initialization
	void Start ()
	{
        if (ButtonNextPage)
        {
            UIEventListener.Get(ButtonNextPage).onClick += OnNextPageClick;
        }
        if (ButtonPrevPage)
        {
            UIEventListener.Get(ButtonPrevPage).onClick += OnPrevPageClick;
        }
	}
	
	void OnEnable ()
	{
        Game.Instance.ActiveMenuPageUI = this;
		ItemIndex = 0;
		UpdatePage();
	}

    void Update()
    {
        // It reclaims the slot every frame, so the most recently updated page wins if another page
        // also claims it.
        if (Game.Instance.ActiveMenuPageUI != this)
        {
            Game.Instance.ActiveMenuPageUI = this;
        }
    }
		
    void OnDisable()
    {
		// The slot is released only if this page still owns it, so a page that took over is not
		// cleared.
		if(Game.HasInstance && Game.Instance.ActiveMenuPageUI == this)
        {
			Game.Instance.ActiveMenuPageUI = null;
		}
        for (int PageIdx = 0; PageIdx < PageItems.Count; ++PageIdx)
        {
            GameObject PageItem = PageItems[PageIdx];
            if (PageItem)
            {
                PageItem.SetActive(false);
            }
        }

        if (ButtonPrevPage)
        {
            ButtonPrevPage.SetActive(false);
        }

        if (ButtonNextPage)
        {
            ButtonNextPage.SetActive(false);
        }
	}

	public void GoToPage(InventoryItem InvItem)
	{
		int MaxTry = 0;
		// The loop is capped at 100 steps so it ends even if the button never hides.
		while(ButtonPrevPage.activeSelf && MaxTry < 100)
		{
			OnPrevPageClick(ButtonPrevPage);
			++MaxTry;
		}

		GameObject ItemObj = null;
		// If several entries match, the last match is kept.
		foreach(GameObject ChildObj in PageItems)
		{
			MarketItemUI MrktItem = ChildObj.GetComponent<MarketItemUI>();
			if(MrktItem && MrktItem.InvItem.UID == InvItem.UID)
			{	
				ItemObj = MrktItem.gameObject;
			}
		}

		MaxTry = 0;
		// Steps one page at a time until the target item is active, stopping once Next hides on
		// the last page.
		while(ButtonNextPage.activeSelf && !ItemObj.activeSelf && MaxTry < 100)
		{
			OnNextPageClick(ButtonNextPage);
			++MaxTry;
		}
	}

	public void GoToSpellPage(Spell Sp)
	{		
		int MaxTry = 0;
		while(ButtonPrevPage.activeSelf && MaxTry < 100)
		{
			OnPrevPageClick(ButtonPrevPage);
			++MaxTry;
		}
		
		GameObject ItemObj = null;
		foreach(GameObject ChildObj in PageItems)
		{
			SpellUI MrktItem = ChildObj.GetComponent<SpellUI>();
			if(MrktItem && MrktItem.SpellID == Sp.SpellID)
			{	
				ItemObj = MrktItem.gameObject;
			}
		}
		
		MaxTry = 0;
		while(ButtonNextPage.activeSelf && !ItemObj.activeSelf && MaxTry < 100)
		{
			OnNextPageClick(ButtonNextPage);
			++MaxTry;
		}
	}

    void OnNextPageClick(GameObject GameObj)
	{
		int Offset = 0;
        if (NumItemsPerPage != 0)
        {
            // Offset is the start index of the trailing partial page; for example, 10 items at 4
            // per page gives 10 - 2 = 8. With NumItemsPerPage 0, it stays 0.
            Offset = (PageItems.Count - (PageItems.Count % NumItemsPerPage));   
		}
		ItemIndex  = Mathf.Min(ItemIndex + NumItemsPerPage, Offset);
		UpdatePage();
	}
	
	void OnPrevPageClick(GameObject GameObj)
	{
		// ItemIndex never drops below 0.
		ItemIndex  = Mathf.Max(0, ItemIndex - NumItemsPerPage);
		UpdatePage();
	}
	
	public void UpdatePage()
	{
		int ItemStart = ItemIndex;
		// The range is inclusive; for example, ItemIndex 4 at 4 per page shows items 4 to 7.
		int ItemEnd = ItemIndex + NumItemsPerPage - 1;
		
		for(int PageIdx = 0; PageIdx < PageItems.Count; ++PageIdx)
		{
			GameObject PageItem = PageItems[PageIdx];
			if(PageItem)
			{
				PageItem.SetActive(PageIdx >= ItemStart && PageIdx <= ItemEnd);
			}
		}
		
		// The layout is redone after toggling so the table or grid arranges only the items now
		// active.
		UITable Table = PageObj ? PageObj.GetComponent<UITable>() : null;
		if(Table)
		{
			Table.Reposition();
		}
		
		UIGrid Grid = PageObj ? PageObj.GetComponent<UIGrid>() : null;
		if(Grid)
		{
			Grid.Reposition(null);
		}
		
		if(ButtonPrevPage)
		{
			ButtonPrevPage.SetActive(ItemIndex != 0);
		}
		
		if(ButtonNextPage)
		{
			// ItemEnd is reused as the start of the last page; for example, 10 items at 4 per page
			// gives ceil(2.5) = 3, then (3 - 1) * 4 = 8, so Next hides at ItemIndex 8.
			ItemEnd = (int)Mathf.Max(0, ((Mathf.Ceil((float)PageItems.Count / NumItemsPerPage) ) - 1) * NumItemsPerPage);
			ButtonNextPage.SetActive(ItemIndex != ItemEnd);
		}
		
		if(Panel)
		{
			Panel.LateRefresh();
		}
	}
	
}
