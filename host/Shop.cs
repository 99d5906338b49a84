// The HUD's market (items, equipment, gems) with its dialogs, the spell book, and the item slots of the level HUD:
// the objects and references a scene gives their scripts. The rows and cards are prefabs under Resources/UI.
using UnityEngine;

static partial class Scenes
{
	static GameObject[] Catalogue(string Group)
	{
		Transform Parent = Load<GameObject>("GameSettings").transform.Find(Group);
		GameObject[] Objs = new GameObject[Parent.childCount];
		for (int Idx = 0; Idx < Objs.Length; Idx++)
		{
			Objs[Idx] = Parent.GetChild(Idx).gameObject;
		}
		return Objs;
	}

	static UIDialog Dialog(GameObject Parent, string Name)
	{
		UIDialog Dlg = Ui<UIDialog>(Parent, Name, false);
		Dlg.DialogLabel = Child(Dlg.gameObject, "DialogLabel").AddComponent<UILabel>();
		Dlg.DialogTitle = Child(Dlg.gameObject, "DialogTitle").AddComponent<UILabel>();
		Dlg.ConfirmButton = Button(Dlg.gameObject, "ConfirmButton");
		Child(Dlg.ConfirmButton, "Label").AddComponent<UILabel>();
		Dlg.CancelButton = Button(Dlg.gameObject, "CancelButton");
		return Dlg;
	}

	// The market menu: tabs for its pages, the item slots a usable item is put into, the gem shop, and the
	// shipping fee and quick-buy dialogs the HUD opens.
	static GameObject Market(HudUI Hud)
	{
		GameObject Menu = Child(Hud.gameObject, "MenuInv", false);
		Menu.AddComponent<PauseWhileEnabled>();
		GameObject Gems = Child(Menu, "Gems");
		foreach (string Product in new[] { "handfulofgems", "pileofgems", "sackofgems" })
		{
			Ui<IAPItemUI>(Gems, Product).ProductID = "wizards.iap." + Product;
		}

		MarketUI Items = Ui<MarketUI>(Menu, "SubPageItems");
		Items.Page = Items.gameObject.AddComponent<PageUI>();
		Items.Page.NumItemsPerPage = 20;
		Items.Page.ButtonPrevPage = Child(Menu, "ButtonPrevItems", false);
		Items.Page.ButtonNextPage = Child(Menu, "ButtonNextItems", false);
		Items.ShowUseable = Items.ShowUnlocks = true;
		Items.ItemPrefab = Load<GameObject>("UI/MarketItem");
		Items.ModalDialog = Dialog(Menu, "ModalDialog");
		Items.IAPPanel = Gems;
		for (int Slot = 0; Slot < 2; Slot++)
		{
			Ui<ItemSlotUI>(Menu, "ItemSlot" + Slot).ItemSlotID = Slot;
		}

		EquipUI Equip = Ui<EquipUI>(Menu, "Equipment");
		Equip.ShowTypes.Add(InventoryItem.EquipmentType.Chest);
		Equip.ShowTypes.Add(InventoryItem.EquipmentType.MainHand);
		Equip.ShowTypes.Add(InventoryItem.EquipmentType.Outfit);
		Equip.CardPrefab = Load<GameObject>("UI/EquipItem");
		Equip.ModalDialog = Items.ModalDialog;
		Equip.IAPPanel = Gems;
		Equip.ModelPreview = Ui<EquipModels>(Menu, "ModelPreview");
		foreach (GameObject ItemObj in Catalogue("Items"))
		{
			InventoryItem Item = ItemObj.GetComponent<InventoryItem>();
			if (Item.CanEquip)
			{
				EquipModels.ModelDatum Model = new EquipModels.ModelDatum();
				Model.ModelObj = Child(Equip.ModelPreview.gameObject, Item.ItemName, false);
				Model.ModelItem = Item;
				Equip.ModelPreview.Models.Add(Model);
			}
		}

		TabUI Tabs = Ui<TabUI>(Menu, "Tabs");
		foreach (GameObject Page in new[] { Items.gameObject, Equip.gameObject, Gems })
		{
			TabUI.TabInfo Tab = new TabUI.TabInfo();
			Tab.Name = Page.name;
			Tab.PageObj = Page;
			Tabs.TabList.Add(Tab);
		}
		ShopTabNewStatus NewStatus = Tabs.gameObject.AddComponent<ShopTabNewStatus>();
		NewStatus.NewStatusObj = Child(Tabs.gameObject, "New", false);
		NewStatus.TabPageObj = Menu;

		ShippingUI Shipping = Ui<ShippingUI>(Hud.gameObject, "Shipping", false);
		Shipping.ButtonBuy = Button(Shipping.gameObject, "ButtonBuy");
		Shipping.ButtonClose = Button(Shipping.gameObject, "ButtonClose");
		Shipping.IAPPanel = Gems;
		Hud.ShippingObj = Shipping.gameObject;
		Hud.QuickBuy = Ui<QuickBuyUI>(Hud.gameObject, "QuickBuy", false);
		Hud.QuickBuy.IAPPanel = Gems;
		Hud.DescDialog = Dialog(Hud.gameObject, "DescDialog");
		return Menu;
	}

	// The spell book: the spell slots, a page of spell cards, and the book's entries that put a spell into the
	// first free slot.
	static GameObject SpellBook(GameObject HudObj)
	{
		GameObject Menu = Child(HudObj, "MenuSpells", false);
		Menu.AddComponent<PauseWhileEnabled>();
		for (int Slot = 0; Slot < 4; Slot++)
		{
			Ui<SpellSlotUI>(Menu, "SpellSlot" + Slot).SpellSlotID = Slot;
		}
		PageUI Page = Ui<PageUI>(Menu, "Spells");
		Page.NumItemsPerPage = 4;
		Page.ButtonPrevPage = Button(Menu, "ButtonPrevPage");
		Page.ButtonNextPage = Button(Menu, "ButtonNextPage");
		Page.PageObj = Page.gameObject;
		GameObject Book = Child(Menu, "Book");
		foreach (GameObject SpellObj in Catalogue("Spells"))
		{
			Spell Sp = SpellObj.GetComponent<Spell>();
			SpellUI Card = Ui<SpellUI>(Page.gameObject, Sp.SpellName);
			Card.SpellID = Sp.SpellID;
			Card.SpellName = Child(Card.gameObject, "SpellName").AddComponent<UILabel>();
			Page.PageItems.Add(Card.gameObject);
			Ui<SpellBookUI>(Book, Sp.SpellName).SpellID = Sp.SpellID;
		}
		return Menu;
	}

	// In a level: the player's weapon manager and the castle's models of the castle items owned.
	static void Equipment(Player Wizard, Castle CastleComp)
	{
		Wizard.gameObject.AddComponent<PlayerWeaponManager>();
		CastleModels Models = CastleComp.gameObject.AddComponent<CastleModels>();
		foreach (GameObject ItemObj in Catalogue("Items"))
		{
			InventoryItem Item = ItemObj.GetComponent<InventoryItem>();
			if (Item.Type == InventoryItem.ItemType.Castle)
			{
				CastleModels.ModelDatum Model = new CastleModels.ModelDatum();
				Model.ModelObj = Child(CastleComp.gameObject, Item.ItemName, false);
				Model.ModelItem = Item;
				Models.Models.Add(Model);
			}
		}
	}

	// The level HUD's item slots: a tap uses the item the slot holds.
	static void ItemSlots(HudUI Hud)
	{
		Hud.ItemSlotsGrid = Child(Hud.gameObject, "ItemSlots").AddComponent<UIGrid>();
		Hud.MainMenuDisableList.Add(Hud.ItemSlotsGrid.gameObject);
		Hud.ItemButtonA = Ui<ItemButton>(Hud.ItemSlotsGrid.gameObject, "ItemButton0");
		Hud.ItemButtonB = Ui<ItemButton>(Hud.ItemSlotsGrid.gameObject, "ItemButton1");
		Hud.ItemButtonB.ItemSlotID = 1;
	}
}
