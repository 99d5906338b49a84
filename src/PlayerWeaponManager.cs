using UnityEngine;
using System.Collections; //For Arrays.
using System.Collections.Generic; //For Dictionaries.

public class PlayerWeaponManager : MonoBehaviour
{
	public bool OutputDebugToLog = false;
	
	public EquippedWeaponDatum EquippedWeapon { get; private set; }

	/// <summary>
	/// EquippedWeapon always holds a weapon, so equip requests can compare UIDs straight away.
	/// </summary>
	private void Awake()
	{
		//Default weapon.
		EquippedWeapon = new EquippedWeaponDatum("default", SpawnWeapon(null));
	}

	private void Start()
	{
		transform.parent = Game.Instance.transform; //Need this to happen later so the player doesn't eat this component.
	}

	public bool EquipInventoryWeapon(string itemUID)
	{
		if (OutputDebugToLog)
		{
			Debug.Log(string.Format("WeaponEquipRequest: {0} {1}", Game.Instance.GetInventoryItem(itemUID), itemUID));
		}
		
		// Returns false for an empty UID, an unknown item, a non-weapon, or a weapon with no
		// prefab. Returns true once equipped or if already equipped.
		if (string.IsNullOrEmpty(itemUID))
		{
			return false;
		}

		InventoryItem item = Game.Instance.GetInventoryItem(itemUID);
		if (!item)
		{
			return false;
		}

		InventoryWeapon weaponItem = item.GetComponent<InventoryWeapon>();
		if (!weaponItem || !weaponItem.WeaponPrefab)
		{
			return false;
		}

		// if this weapon is already equipped, do nothing
		if (EquippedWeapon.Weapon.UID == weaponItem.WeaponPrefab.UID)
		{
			return true;
		}

		// destroy the currently equipped weapon
		Destroy(EquippedWeapon.Weapon.gameObject);

		// spawn a new weapon
		EquippedWeapon = new EquippedWeaponDatum(itemUID, SpawnWeapon(weaponItem.WeaponPrefab));
		EquippedWeapon.Weapon.gameObject.SetActive(true);
		// Moved from the manager to the inventory item after spawning, and activated in case the
		// prefab is inactive.
		EquippedWeapon.Weapon.transform.parent = item.transform;

		return true;
	}

	public bool IsInventoryWeapon(string uid)
	{
		InventoryItem item = Game.Instance.GetInventoryItem(uid);

		if (!item || !item.GetComponent<InventoryWeapon>())
		{
			return false;
		}
		return true;
	}

	public bool TryGetWeaponName(string itemUID, out string name)
	{
		// On failure name stays empty.
		name = string.Empty;
		InventoryItem item = Game.Instance.GetInventoryItem(itemUID);
		if (!item)
		{
			return false;
		}

		name = item.ItemName;
		return true;
	}
	
	//Function is really kind of debug only.
	private Weapon SpawnWeapon(Weapon prefab)
	{
		Weapon wpnObj = null;
		
		// Weapon is a Unity object, so this tests for an assigned prefab.
		if (prefab)
		{
			wpnObj = Instantiate(prefab) as Weapon;
		}
		else
		{
			//Shouldn't ever need this in the real game.
			GameObject obj = new GameObject();
			obj.AddComponent<Weapon>();
			wpnObj = obj.GetComponent<Weapon>();
		}

		if (wpnObj)
		{
			//Just setting the parent so we can keep track of the FX.
			wpnObj.transform.parent = transform;
		}

		return wpnObj;
	}

	public class EquippedWeaponDatum
	{
		public EquippedWeaponDatum(string itemUID, Weapon w)
		{
			ItemUID = itemUID;
			Weapon = w;
		}

		public string ItemUID { get; private set; }
		public Weapon Weapon { get; private set; }
	}
}
