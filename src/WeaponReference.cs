using UnityEngine;


/// <summary>
/// Holds a link to a Weapon prefab and does nothing else with it.
/// </summary>
public class WeaponReference : MonoBehaviour
{
  public Weapon WeaponPrefab;

}
