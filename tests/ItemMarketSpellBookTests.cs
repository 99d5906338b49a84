/*
 * Checks market purchases, item and equipment slots and the spell book, driving menus by click
 * paths through a Session and reading the Game and GameSave singletons. Each test buys with a set
 * coin or gem balance, often exactly what the purchases cost, so that a zero balance proves every
 * buy went through. Several tests end with Session.Restart to prove the state was saved. Billing
 * purchases are never paid, so gems only ever come from AddGems.
 */
using UnityEngine;
using Xunit;

public class ItemMarketSpellBookTests
{
	const string HealthPotion = "8e3c5a71-2f4b-4c1d-9e6a-7b2d0c9f1a53";
	const string RobeOfVigor = "24ad7f91-6b75-4dcf-b1ce-24a1fa22bef8";
	const string WandOfMortality = "3e9b1c7a-5d2f-4a8e-b6c1-7f0d2a9e4c58";
	const string WizardOutfit = "3cfc95c2-bc85-4431-8526-b304bb9c5487";
	const string HealthRow = "1. MarketButton - Health Potion";

	[Fact]
	public void PotionFromItemSlotHealsOnceThenOpensTheMarket()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			// Choosing the potion row while ItemSlot0 is picked places the potion in slot 0.
			S.Do("click ButtonStore", "click ItemSlot0", "click " + HealthRow, "click MenuInv/ButtonClose");
			Assert.Equal(HealthPotion, GameSave.Instance.GetSlotItemID(0));
			S.ToLevel01FromMenu(Wait: 1);
			InventoryItem Potion = Game.Instance.GetInventoryItem(HealthPotion);
			Game.Instance.Health = 40f;
			S.Do("click ItemButton0");
			// The potion heals 50, from 40 to 90, and uses up the only potion.
			Assert.Equal(90f, Game.Instance.Health);
			Assert.Equal(0, GameSave.Instance.GetItemCount(Potion));
			Assert.True(Potion.CooldownActive);

			Game.Instance.Health = 40f;
			// A second click with no potion left and the cooldown running does not heal; it opens
			// the item menu.
			S.Do("click ItemButton0");
			Assert.Equal(40f, Game.Instance.Health);
			Assert.True(Game.Instance.Hud.IsItemMenuOpen());
		}
	}

	[Fact]
	public void EquippedRobeRaisesHealthAndBoughtWandIsWieldedAndFires()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			// 800 coins buy the robe and the wand exactly.
			GameSave.Instance.AddCoins(800);
			S.Do("click ButtonStore", "click Label - Tab1", "click EquipItem2/ButtonBuy", "click EquipItem2/ButtonEquip");
			Assert.Equal(RobeOfVigor, GameSave.Instance.GetEquipSlot(InventoryItem.EquipmentType.Chest));
			Assert.Equal(150f, Game.Instance.HealthMax);
			S.Do("click EquipItem3/ButtonBuy", "click EquipItem3/ButtonEquip", "click MenuInv/ButtonClose");
			Assert.Equal(0, GameSave.Instance.GetCoins());

			S.ToLevel01FromMenu(Wait: 1);
			Assert.Equal(WandOfMortality, Game.Instance.WeaponManager.EquippedWeapon.ItemUID);
			// The target is set directly instead of by tapping, so the stroke goes straight to
			// that enemy.
			Game.Instance.SelectedTarget = Object.FindObjectOfType<EnemyAI>().gameObject;
			string Out = S.Do("stroke 300,300 400,300 500,300 600,300", "wait 0.5");
			// The wand's impact reports on the zombie, which is not immortal.
			Assert.Contains("Not Immortal : Zombie", Out);
		}
	}

	[Fact]
	public void BoughtOutfitIsEquippedThenUnequippedWhileTheRobeAndWandStayWorn()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			GameSave.Instance.AddCoins(700);
			S.Do("click ButtonStore", "click Label - Tab1");
			Assert.Contains("EquipItem9/NameLabel  [label: Wizard Outfit]", S.Do("list"));
			S.Do("click EquipItem9/ButtonBuy");
			Assert.Equal(0, GameSave.Instance.GetCoins());
			S.Do("click EquipItem9/ButtonEquip");
			Assert.Equal(WizardOutfit, GameSave.Instance.GetEquipSlot(InventoryItem.EquipmentType.Outfit));
			Assert.Contains("EquipItem9/ButtonEquip/EquipLabel  [label: Unequip]", S.Do("list"));
			// A second click unequips. The outfit slot empties, and the chest and main hand slots
			// hold the defaults from Settings.
			S.Do("click EquipItem9/ButtonEquip");
			Assert.Equal(string.Empty, GameSave.Instance.GetEquipSlot(InventoryItem.EquipmentType.Outfit));
			Assert.Equal(GameSave.Instance.Settings.DefaultRobe.UID, GameSave.Instance.GetEquipSlot(InventoryItem.EquipmentType.Chest));
			Assert.Equal(GameSave.Instance.Settings.DefaultWeapon.UID, GameSave.Instance.GetEquipSlot(InventoryItem.EquipmentType.MainHand));
		}
	}

	[Fact]
	public void CoinPurchaseIsDeliveredAndSavedTooFewCoinsRefusedGemsGoToBilling()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			GameSave.Instance.AddCoins(150);
			S.Do("click ButtonStore", "click " + HealthRow + "/ButtonBuy");
			// The potion costs 100, so 150 leaves 50. The second buy is refused with a shortfall
			// of 100 - 50 = 50.
			Assert.Equal(50, GameSave.Instance.GetCoins());
			Assert.Equal(1, GameSave.Instance.GetItemCount(HealthPotion));
			Assert.Contains("[label: 2]", S.Do("list"));
			string Refused = S.Do("click " + HealthRow + "/ButtonBuy", "list");
			Assert.Contains("You need 50 more coins", Refused);
			Assert.Equal(50, GameSave.Instance.GetCoins());
			// Confirming the refusal opens the gem shop.
			S.Do("click ModalDialog/ConfirmButton");
			Assert.True(Session.Active("Gems"));
			Assert.Contains("GoogleIAB: purchase of wizards.iap.pileofgems not paid", S.Do("click pileofgems/ButtonBuy"));
			Assert.Equal(0, GameSave.Instance.GetGems());
			S.Do("click MenuInv/ButtonClose");

			S.Restart();
			Assert.Equal(2, GameSave.Instance.GetItemCount(HealthPotion));
			Assert.Equal(50, GameSave.Instance.GetCoins());
		}
	}

	[Fact]
	public void ChestOfCoinsBoughtWithAGemGivesItsCoins()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			GameSave.Instance.AddGems(1);
			// One gem buys 3000 coins.
			S.Do("click ButtonStore", "click 0. MarketButton - Chest of Coins/ButtonBuy");
			Assert.Equal(0, GameSave.Instance.GetGems());
			Assert.Equal(3000, GameSave.Instance.GetCoins());
		}
	}

	[Fact]
	public void InLevelTheShippingFeeInGemsComesBeforeAnyPurchase()
	{
		using (Session S = new Session())
		{
			S.ToLevel01(Wait: 1);
			GameSave.Instance.AddCoins(100);
			S.Do("click ButtonHudStore", "click " + HealthRow + "/ButtonBuy");
			// Inside a level, the first buy asks for the shipping fee. With no gems, paying opens
			// the gem shop and no coins are taken.
			Assert.True(Game.Instance.Hud.ShippingObj.activeSelf);
			S.Do("click Shipping/ButtonBuy");
			Assert.True(Session.Active("Gems"));
			Assert.Equal(100, GameSave.Instance.GetCoins());

			GameSave.Instance.AddGems(1);
			// With a gem, the fee is paid, and then the potion takes the 100 coins.
			S.Do("click Shipping/ButtonBuy", "click " + HealthRow + "/ButtonBuy", "click MenuInv/ButtonClose");
			Assert.Equal(0, GameSave.Instance.GetGems());
			Assert.Equal(0, GameSave.Instance.GetCoins());
			Assert.Equal(2, GameSave.Instance.GetItemCount(HealthPotion));
		}
	}

	[Fact]
	public void SpellBookSlotsAnUnlockedSpellAndShowsItsCardButNotALockedOne()
	{
		using (Session S = new Session())
		{
			S.ToMainMenu();
			// The spell catalogue is read from the GameSettings prefab's Spells children.
			Transform Catalogue = (Resources.Load("GameSettings") as GameObject).transform;
			Game.Instance.UnlockSpell(Catalogue.Find("Spells/Ice Storm").GetComponent<Spell>(), true);
			S.Do("click ButtonSpellBook");
			Assert.False(Session.Active("MenuSpells/Book/Tornado"));
			// Tornado is locked: it is hidden in the book and cannot be placed in a slot.
			Assert.False(Game.Instance.TryPlaceSpellInSlot(Catalogue.Find("Spells/Tornado").GetComponent<Spell>()));
			S.Do("click Book/Ice Storm");
			// Ice Storm goes into the second slot, index 1, as spell ID 2.
			Assert.Equal(2, GameSave.Instance.GetSlotSpellID(1));

			string Card = S.Do("click SpellSlot2", "click Spells/Magic Missile", "list");
			Assert.Contains("DescDialog/DialogTitle  [label: Magic Missile]", Card);
			// Picking a spell while a slot is chosen shows its description card and clears the
			// active slot.
			Assert.Null(SpellSlotUI.ActiveSlot);

			S.Do("click MenuSpells/ButtonClose");
			S.Restart();
			Assert.Equal(2, GameSave.Instance.GetSlotSpellID(1));
		}
	}
}
