// The level HUD's parts beside its menus: the teleport's speed-up dialog with its gem shop, the near-death overlay,
// the checkbox that opens and closes the HUD's menu, and the coin and gem counters; the spell manager's banners; and
// where level-up loot drops.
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

		// A red overlay fades in as health falls below the threshold; under half of it a warning shows too.
		NearDeathEffectUI NearDeath = Ui<NearDeathEffectUI>(Hud.gameObject, "NearDeathEffect");
		NearDeath.HealthPercentageThreshold = 0.4f;
		NearDeath.NearDeathEffectTexture = Child(NearDeath.gameObject, "Overlay", false).AddComponent<UISprite>();
		NearDeath.HealthWarning = Child(NearDeath.gameObject, "HealthWarning", false).AddComponent<UILabel>();
		NearDeath.HealthWarning.text = "Health low!";

		// The HUD's menu button is a checkbox: checked opens the options menu, unchecked closes it.
		Hud.ButtonHudMenu.AddComponent<UICheckbox>();
		Hud.ButtonHudMenu.AddComponent<OpenHudCheckboxUI>().MenuType = HudUI.MenuType.Pause;

		// The coin and gem counters, on their own panel: shown for a while after each pickup, then faded out.
		CoinGemUI Counters = Ui<CoinGemUI>(Hud.gameObject, "CoinGem");
		Counters.gameObject.AddComponent<UIPanel>();
		Counters.CoinObject = Child(Counters.gameObject, "Coins");
		Counters.CoinLabel = Child(Counters.CoinObject, "CoinLabel").AddComponent<UILabel>();
		Counters.GemObject = Child(Counters.gameObject, "Gems");
		Counters.GemLabel = Child(Counters.GemObject, "GemLabel").AddComponent<UILabel>();
	}

	// The spell manager's banners: a header, and the label that flies to the HUD (the kills, the weapon's name, the slot).
	static void Banners(SpellManager Spells)
	{
		foreach (string[] Banner in new[] { new[] { "UnlockKillstreak", "Killstreak!", "Label - Kills" },
			new[] { "UnlockWeapon", "New Weapon!", "Label - Weapon" }, new[] { "UnlockSpellSlot", "New Spell Slot!", "Label - Slot" } })
		{
			GameObject Obj = Child(Spells.gameObject, Banner[0], false);
			Child(Obj, "Label - Header").AddComponent<UILabel>().text = Banner[1];
			Child(Obj, Banner[2]).AddComponent<UILabel>();
			typeof(SpellManager).GetField(Banner[0]).SetValue(Spells, Obj);
		}
	}

	// Where the rewards of a level-up drop: in front of the castle.
	static void LevelUpLootSpot()
	{
		GameObject Spot = Root("LevelUpLoot");
		Spot.transform.position = new Vector3(0, 1, 12);
		Spot.AddComponent<LevelUpLoot>();
	}
}
