// The level HUD's parts beside its menus: the teleport's speed-up dialog with its gem shop.
using UnityEngine;

static partial class Scenes
{
	static void LevelHudParts(HudUI Hud, TeleportButton Teleport)
	{
		// A second tap on a running teleport opens this dialog: stop, close, or pay to speed the countdown.
		TeleportDialog Dlg = Ui<TeleportDialog>(Hud.gameObject, "TeleportDialog", false);
		GameObject DlgObj = Dlg.gameObject;
		Dlg.ButtonBuy = Button(DlgObj, "ButtonBuy");
		Dlg.ButtonClose = Button(DlgObj, "ButtonClose");
		Dlg.ButtonStop = Button(DlgObj, "ButtonStop");
		Dlg.BuyBoxCol = Dlg.ButtonBuy.GetComponent<BoxCollider>();
		Dlg.CoinObj = Child(Dlg.ButtonBuy, "Coin");
		Dlg.CoinLabel = Child(Dlg.CoinObj, "CoinLabel").AddComponent<UILabel>();
		Dlg.GemObj = Child(Dlg.ButtonBuy, "Gem");
		Dlg.GemLabel = Child(Dlg.GemObj, "GemLabel").AddComponent<UILabel>();
		Dlg.PlusLabel = Child(Dlg.ButtonBuy, "PlusLabel").AddComponent<UILabel>();
		Dlg.IAPPanel = Child(DlgObj, "IAPPanel", false);
		foreach (string Product in new[] { "handfulofgems", "pileofgems", "sackofgems" })
		{
			Ui<IAPItemUI>(Dlg.IAPPanel, Product).ProductID = "wizards.iap." + Product;
		}
		Button(Dlg.IAPPanel, "ButtonClose").AddComponent<ToggleActive>().Target = Dlg.IAPPanel;
		Teleport.ModalDialog = Dlg;
	}
}
