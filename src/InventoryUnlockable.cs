/*
 * Lists the items a player must own before the attached InventoryItem can be unlocked, and checks
 * or describes that requirement.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Wizards;

[RequireComponent(typeof(InventoryItem))]
public class InventoryUnlockable : MonoBehaviour
{
    [Serializable]
    public class Datum
    {
        public int Level;
        public InventoryItem Prefab;

        public Datum Clone()
        {
            Datum NewDatum = new Datum(); 
            NewDatum.Prefab = this.Prefab;
            return NewDatum;
        }
    }
    [HideInInspector]
    public List<Datum> Datums = new List<Datum>();
    
    // Use this for initialization
    void Start ( )
    {

    }

    /// <summary>
    /// True when every datum with a prefab is owned at least once; entries without a prefab are
    /// ignored, and an empty list counts as unlocked.
    /// </summary>
    public bool CanUnlockItem()
    {
        bool ReturnValue = true;
        foreach (Datum Datum in Datums)
        {
            if (!Datum.Prefab)
            {
                continue;
            }
            if(GameSave.Instance.GetItemCount(Datum.Prefab) == 0 )
            {
                ReturnValue = false;
                break;
            }
        }
        return ReturnValue;
    }

    public string UnlockDesc()
    {
        // Lists every prefab's name regardless of ownership, and logs the result.
        string ReturnValue = "To Unlock you need : ";
        foreach (Datum Datum in Datums)
        {
            if (Datum.Prefab)
            {
                ReturnValue += "\n";
                ReturnValue += Datum.Prefab.ItemName;
            }
        }
        Debug.Log(string.Format("Unlock Desc : {0}", ReturnValue));
        return ReturnValue;
    }
}
