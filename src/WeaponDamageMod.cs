using UnityEngine;

/// <summary>
///   <para>Base of the weapon components that add an effect to its shots and describe it.</para>
/// </summary>
public class WeaponDamageMod : MonoBehaviour
{
  public virtual string GetDamageDesc()
  {
    return string.Empty;
  }

  public virtual void OnWeaponFire(Weapon.FireEvent e)
  {

  }
}
