/*
 * Holds a count limit and a list of items, with no behaviour of its own.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryItemCountUpgrade : MonoBehaviour
{
    public int ItemCountLimit = 0;
    public List<InventoryItem> ItemList = new List<InventoryItem>();
}
