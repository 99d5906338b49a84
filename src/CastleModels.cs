/*
 * Shows castle model objects and fills a preview label according to the castle items in the
 * player's inventory, refreshing at Start and on each item pickup event from Game.Instance. A
 * model is shown only when its item is held with a positive count and GetUpgradedItem yields null
 * or that same item. The label instead names the upgraded forms of the base castle and thorns
 * items.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CastleModels : MonoBehaviour
{
    public UILabel PreviewLabel;
    public InventoryItem BaseCastleItem;
    public InventoryItem BaseThornsItem;
    public List<ModelDatum> Models = new List<ModelDatum>();

    [Serializable]
    public class ModelDatum
    {
        public GameObject ModelObj;
        public InventoryItem ModelItem;
    }

    void Start()
    {
        Game.Instance.OnItemPickup += OnItemPickup;
        UpdatePreview();
    }

    void OnItemPickup(InventoryItem Item)
    {
        UpdatePreview();
    }

    void UpdatePreview()
    {
        for (int i = 0; i < Models.Count; ++i)
        {
            if (Models[i].ModelObj != null
            &&  Models[i].ModelItem != null)
            {
                InventoryItem Item = Game.Instance.GetInventoryItem(Models[i].ModelItem.UID);
                if (Item != null && Item.ItemCount > 0)
                {
                    // A null upgrade counts as the item itself, which keeps the model visible; any
                    // other result hides it.
                    InventoryItem Upgraded = Item.GetUpgradedItem() ?? Item;
                    Models[i].ModelObj.SetActive( Upgraded == Item ); 
                }
                else
                {
                    Models[i].ModelObj.SetActive(false);
                }
            }
        }

        if (PreviewLabel != null)
        {
            string BaseName = string.Empty;
            string ThornsName = string.Empty;

            if (BaseCastleItem != null)
            {
                InventoryItem Item = Game.Instance.GetInventoryItem(BaseCastleItem.UID);
                // Unlike the model loop, a null upgrade here leaves the name empty.
                Item = (Item != null) ? Item.GetUpgradedItem() : null; 
                if (Item != null && Item.ItemCount > 0)
                {
                    BaseName = Item.ItemName;
                }
            }

            if (BaseThornsItem != null)
            {
                InventoryItem Item = Game.Instance.GetInventoryItem(BaseThornsItem.UID);
                Item = (Item != null) ? Item.GetUpgradedItem() : null; 
                if (Item != null && Item.ItemCount > 0)
                {
                    // With both names set, the label reads "A + B"; with no base name it starts
                    // with " + ".
                    ThornsName = string.Format(" + {0}", Item.ItemName);
                }
            }

            PreviewLabel.text = string.Format("{0}{1}", BaseName, ThornsName);
        }
    }
}
