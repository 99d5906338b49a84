/*
 * Keeps a serialized GameObject list whose Items getter never returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class SomeComponent : MonoBehaviour
{
    [SerializeField] public List<GameObject> _items;

    public List<GameObject> Items
    {
        get
        {
            // Stores a new empty list when unset, so later reads share it.
            return _items ?? (_items = new List<GameObject>());
        }
    }
}
