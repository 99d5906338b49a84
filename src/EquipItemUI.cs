/*
 * Drives one row of the equipment shop: it shows an InventoryItem's name, icon, price, lock state,
 * ownership and equipped state, and turns button clicks into purchases or equip-slot changes.
 * SetInvItem reads the save and Game to work out each state and sets the widgets to match. The
 * click handlers change data, save, call SetInvItem again and ask the parent EquipUI to refresh. A
 * failed coin purchase opens the parent's modal dialog priced in gems, and OnConfirm or OnCancel
 * finish that flow.
 */
using UnityEngine;
using System;

public class EquipItemUI : MonoBehaviour
{
    public GameObject ButtonBuy;
    public GameObject ButtonEquip;
    public GameObject ButtonInfo;
    public GameObject StatusObj;

    public UILabel StatusLabel;
    public UISprite StatusIcon;
    public UISprite StatusBackground;

    public UILabel DescLabel;
    public UILabel NameLabel;
    public UISprite IconSprite;
    public UISprite NewSprite;

    public UISprite CapUpgradeSprite;

    public UnityEngine.GameObject CoinObj;
    public UnityEngine.GameObject GemObj;
    public UnityEngine.GameObject ProhpetGemObj;

    public UnityEngine.GameObject EquippedObj;

    public UILabel EquipLabel;
    public UILabel BuyLabel;
    public UISprite BuySprite;

    public InventoryItem InvItem { get; private set; }
    /// <summary>
    /// Found in Start, or on demand by the preview methods if they run first; stays null when no
    /// EquipUI parent exists.
    /// </summary>
    public EquipUI EquipComp {get; private set;}

    void Start()
    {
        EquipComp = NGUITools.FindInParents<EquipUI>(gameObject);
        UIEventListener.Get(ButtonBuy).onClick += OnButtonClick;
        UIEventListener.Get(ButtonEquip).onClick += OnButtonClick;
        if (ButtonInfo) { UIEventListener.Get(ButtonInfo).onClick += OnButtonClick; }
    }


    /// <summary>
    /// Marks the item seen whenever the row is hidden, but only while a Game instance exists.
    /// </summary>
    void OnDisable()
    {
        if (Game.HasInstance)
        {
            GameSave.Instance.SetItemSeen(InvItem, true);
            Game.Instance.NotifyItemSeen();
        }
    }


    /// <summary>
    /// NGUI message for a click on the row itself, also reached through the info button. It
    /// previews the item, opens the HUD description with ClearPreviewItem as its callback, and
    /// redraws the row.
    /// </summary>
    void OnClick()
    {
        PreviewItem();
        Game.Instance.Hud.ShowItemDesc(InvItem, () => { ClearPreviewItem(); });
        SetInvItem(InvItem);
    }


    void OnButtonClick(GameObject GameObj)
    {
        if (GameObj == ButtonBuy)
        {
            if (InvItem && InvItem.Purchase())
            {
                OnBuySuccess();

            }
            else
            {   
                // Gem-priced items have no cheaper fallback, so a failed purchase opens the
                // purchase panel. With no item, neither branch runs.
                if (InvItem && (InvItem.ItemCostType == InventoryItem.CostType.Gems || InvItem.ItemCostType == InventoryItem.CostType.ProphetGems))
                {
                    if (EquipComp && EquipComp.IAPPanel) { EquipComp.IAPPanel.SetActive(true); }
                }
                else if (InvItem && EquipComp && EquipComp.ModalDialog)
                {
                    // Offers to cover the shortfall in gems. With a cost of 1500, 1200 coins and
                    // 120 coins per gem, coinDif is 300, and 300/120 = 2.5 rounds up to 3 gems;
                    // integer division would give 2.
                    int coinDif = InvItem.ItemCost - GameSave.Instance.GetCoins();
                    int gemCost = (int)Mathf.Ceil((float)coinDif / Game.Instance.Settings.CoinsPerGem);

                    if (EquipComp.ModalDialog.ConfirmButton)
                    {
                        // The price goes on the first UILabel under the confirm button, inactive
                        // children included.
                        UILabel[] labels = EquipComp.ModalDialog.ConfirmButton.GetComponentsInChildren<UILabel>(true);

                        UILabel Label = labels.Length > 0 ? labels[0] : null;

                        if (Label)
                        {
                            Label.text = gemCost.ToString("N0");
                        }
                    }

                    // OnConfirm and OnCancel below take the UIDialog as their argument.
                    EquipComp.ModalDialog.SetCallback(gameObject);
                    EquipComp.ModalDialog.SetText(String.Format("You need {0:N0} more coins to purchase this item.", coinDif));
                    EquipComp.ModalDialog.gameObject.SetActive(true);
                }
            }
        }
        else if (GameObj == ButtonEquip)
        {
            if (InvItem)
            {
                // A slot holds one UID. Clicking the item already in its slot empties the slot;
                // any other item replaces the slot's UID and sets the achievement status.
                string uid = Game.Instance.GetEquipSlot(InvItem.EquipmentSlot);

                if (uid == InvItem.UID)
                {
                    Game.Instance.SetEquipSlot(InvItem.EquipmentSlot, string.Empty);
                    ButtonEquip.GetComponentInChildren<UILabel>().text = "Equip";
                }
                else
                {
			        Wizards.Achievement.SetStatus("wizards.achv.dressedtokill", 1); 
                    Game.Instance.SetEquipSlot(InvItem.EquipmentSlot, InvItem.UID);
                }

                // After the slot change, the data is saved, this row is redrawn, the model preview
                // is updated and the parent is refreshed.
                GameSave.Instance.SaveGame();

                SetInvItem(InvItem);

                EquipItem();

                if (EquipComp) { EquipComp.RefreshItems(); }
            }
        }
        else if (GameObj == ButtonInfo)
        {
            OnClick();
        }

        // Runs after every button, whichever branch was taken.
        GameSave.Instance.SetItemSeen(InvItem, true);
        Game.Instance.NotifyItemSeen();
    }


    void OnBuySuccess()
    {
        // ItemCount is assigned the sell quantity rather than added to, and AddItem receives the
        // same quantity for the save.
        InvItem.ItemCount = InvItem.ItemSellQuantity;

        GameSave.Instance.AddItem(InvItem, InvItem.ItemSellQuantity, "Blank");
        GameSave.Instance.SaveGame();

        GameSave.Instance.SetItemSeen(InvItem, true);
        Game.Instance.NotifyItemSeen();

        SetInvItem(InvItem);

        if (EquipComp) { EquipComp.RefreshItems(); }
    }

    /// <summary>
    /// These preview helpers may run before Start, so each looks up EquipComp when it is unset.
    /// Each does nothing unless a parent EquipUI with a ModelPreview exists.
    /// </summary>
    public void EquipItem()
    {
        EquipComp = EquipComp ?? NGUITools.FindInParents<EquipUI>(gameObject);

        if (EquipComp && EquipComp.ModelPreview)
        {
            EquipComp.ModelPreview.UpdatePreview(true);
            EquipComp.UpdateEquippedLabel();
        }
    }

    public void PreviewItem()
    {
        EquipComp = EquipComp ?? NGUITools.FindInParents<EquipUI>(gameObject);

        if (EquipComp && EquipComp.ModelPreview)
        {
            EquipComp.ModelPreview.PreviewItem(InvItem);
            EquipComp.ModelPreview.UpdatePreview(true);
            EquipComp.UpdateEquippedLabel();
        }
    }

    public void ClearPreviewItem()
    {
        EquipComp = EquipComp ?? NGUITools.FindInParents<EquipUI>(gameObject);

        if (EquipComp && EquipComp.ModelPreview)
        {
            EquipComp.ModelPreview.ClearPreviewItem(InvItem);
            EquipComp.ModelPreview.UpdatePreview(true);
            EquipComp.UpdateEquippedLabel();
        }
    }

    public void SetInvItem(InventoryItem Item)
    {
        InvItem = Item;

        if (InvItem)
        {
            bool bEquipUnlocked = false;

            // An InventoryUnlockable that reports it cannot unlock the item counts as locked
            // below.
            if (InvItem.GetComponent<InventoryUnlockable>() && !InvItem.GetComponent<InventoryUnlockable>().CanUnlockItem())
            {
                bEquipUnlocked = true;
            }

            bool bLocked = GameSave.Instance.GetLevel() < Item.LevelRequired || bEquipUnlocked || Item.CheckIfSpecialLocked();
            // An ItemCountLimit of 0 or less means no cap; otherwise the count must be below it,
            // so a limit of 3 with 3 owned blocks buying. While in game, the item also needs
            // CanBuyInGame.
            bool bCanBuy = !bLocked && ((Item.ItemCountLimit <= 0 || Item.ItemCount < Item.ItemCountLimit) && (Item.CanBuyInGame || !Game.Instance.InGame));
            bool bEquipped = Game.Instance.GetEquipSlot(InvItem.EquipmentSlot) == InvItem.UID;
            bool bOwned = InvItem.ItemCount > 0;

            if (StatusObj)
            {
                // The overlay shows only when the item cannot be bought. Its text takes the first
                // match among out of stock (in game, not sold in game, none owned), locked, or
                // blank.
                StatusObj.SetActive(!bCanBuy);

                if (!bCanBuy)
                {
                    if (StatusLabel)
                    {
                        if (Game.Instance.InGame && !Item.CanBuyInGame && !bOwned)
                        {
                            StatusLabel.text = "Out Of Stock";
                            StatusBackground.spriteName = "SlotButtonLocked";
                            StatusBackground.gameObject.SetActive(true);
                        }
                        else if (bLocked)
                        {
                            StatusLabel.text = "Locked";
                            StatusBackground.spriteName = "SlotButtonLocked";
                            StatusBackground.gameObject.SetActive(true);
                        }
                        else
                        {
                            StatusLabel.text = string.Empty;
                            StatusBackground.gameObject.SetActive(false);
                        }
                    }

                    if (StatusIcon)
                    {
                        StatusIcon.gameObject.SetActive(bLocked);
                    }
                }
            }

            if (IconSprite)
            {
                IconSprite.color = (bLocked) ? new Color(0.5f, 0.5f, 0.5f, 1.0f) : Color.white;
                IconSprite.spriteName = InvItem.ItemIcon;
                IconSprite.MakePixelPerfect();
                IconSprite.transform.rotation = Quaternion.Euler(0, 0, InvItem.ItemIconRot);
            }

            if (DescLabel)
            {
                DescLabel.text = InvItem.ItemDesc;
            }

            if (NameLabel)
            {
                NameLabel.color = (bLocked) ? new Color(0.5f, 0.5f, 0.5f, 1.0f) : Color.white;
                NameLabel.text = InvItem.ItemName;
            }

            BuyLabel.text = InvItem.ItemCost.ToString("N0");
            if (BuySprite) { BuySprite.spriteName = InvItem.GetCostTypeSpriteName(); }

            if (CapUpgradeSprite)
            {
                CapUpgradeSprite.gameObject.SetActive(InvItem.gameObject.GetComponent<InventoryItemCountUpgrade>() != null);
            }

            if (NewSprite)
            {
                // The new marker shows only on unlocked items not yet seen.
                NewSprite.gameObject.SetActive(!GameSave.Instance.GetItemSeen(InvItem) && !bLocked);
            }


            // One currency icon shows to match ItemCostType; any type other than the two gem types
            // shows coins.
            if (CoinObj && GemObj)
            {
                if (InvItem.ItemCostType == InventoryItem.CostType.Gems)
                {
                    CoinObj.SetActive(false);
                    GemObj.SetActive(true);
                    ProhpetGemObj.SetActive(false);
                }
                else if (InvItem.ItemCostType == InventoryItem.CostType.ProphetGems)
                {
                    CoinObj.SetActive(false);
                    GemObj.SetActive(false);
                    ProhpetGemObj.SetActive(true);

                }
                else
                {
                    CoinObj.SetActive(true);
                    GemObj.SetActive(false);
                    ProhpetGemObj.SetActive(false);
                }
            }

            // Owned items never show Buy. Only an equipped outfit keeps the equip button,
            // relabelled Unequip. Other equipped items hide the button and show EquippedObj, so
            // this row can replace them but not empty their slot.
            if (bOwned)
            {
                ButtonBuy.SetActive(false);

                if (bEquipped && InvItem.EquipmentSlot == InventoryItem.EquipmentType.Outfit)
                {
                    ButtonEquip.SetActive(true);

                    if (EquipLabel) { EquipLabel.text = "Unequip"; }

                    if (EquippedObj) { EquippedObj.SetActive(false); }
                }
                else
                {
                    ButtonEquip.SetActive(!bEquipped);

                    if (EquippedObj) { EquippedObj.SetActive(bEquipped); }
                }

                if (StatusLabel)
                {
                    StatusLabel.text = string.Empty;
                }
            }
            else
            {
                ButtonBuy.SetActive(bCanBuy);
                ButtonEquip.SetActive(false);

                if (EquippedObj) { EquippedObj.SetActive(false); }                
            }

            // Keeps the model preview in step with the equipped item each time the row is redrawn.
            if (bEquipped)
            {
                EquipItem();
            }
        }
    }

    /// <summary>
    /// Second purchase attempt from the gem offer, via Purchase(true). On success the item is added
    /// and the dialog closes; otherwise the purchase panel opens and the dialog stays up.
    /// </summary>
    public void OnConfirm(UIDialog Dialog)
    {
        if (InvItem && InvItem.Purchase(true))
        {
            OnBuySuccess();
            EquipComp.ModalDialog.gameObject.SetActive(false);
        }
        else if (EquipComp && EquipComp.IAPPanel)
        {
            EquipComp.IAPPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Closing the offer still marks the item seen.
    /// </summary>
    public void OnCancel(UIDialog Dialog)
    {
        GameSave.Instance.SetItemSeen(InvItem, true);
        EquipComp.ModalDialog.gameObject.SetActive(false);
    }
}
