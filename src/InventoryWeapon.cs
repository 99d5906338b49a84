/*
 * Links an inventory item to a weapon prefab, gives the UIDs of both, and spawns active copies of
 * the weapon. When BuildAutoTooltips is set, Start spawns one copy only to copy its damage text
 * into the item's description, then destroys it.
 */
using UnityEngine;

[RequireComponent(typeof(InventoryItem))]
public class InventoryWeapon : MonoBehaviour
{
    public Weapon WeaponPrefab;
    public bool BuildAutoTooltips;

    public string WeaponUID
    {
        get
        {
            if (WeaponPrefab)
                return WeaponPrefab.UID;
            // With no prefab assigned, the UID is an empty string rather than null.
            return string.Empty;
        }
    }

    public string ItemUID
    {
        get
        {
            return GetComponent<InventoryItem>().UID;
        }
    }

    void Start()
    {
        if (BuildAutoTooltips)
        {
            //Auto Spawn it and check.
            Weapon SpawnWeapon = this.SpawnWeapon();
            if (SpawnWeapon)
            {
                GetComponent<InventoryItem>().ItemDesc = SpawnWeapon.GetDamageDesc();
                // Destroy only takes effect at the end of the frame, so the copy is deactivated
                // first to keep it from acting until then.
                SpawnWeapon.gameObject.SetActive(false);
                Destroy(SpawnWeapon.gameObject);
            }
        }

    }

    public Weapon SpawnWeapon()
    {
        Weapon SpawnedWeapon = null;
        if(WeaponPrefab)
        {
            SpawnedWeapon = Instantiate(WeaponPrefab) as Weapon;
            SpawnedWeapon.gameObject.SetActive(true);
        }
        return SpawnedWeapon;
    }
}
