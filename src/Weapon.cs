using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's weapon. Its components handle the "OnWeaponFire" message: WeaponStartEffect plays
/// the shot and relays the impact, and each WeaponDamageMod beside it applies its effect.
/// </summary>
public class Weapon : MonoBehaviour
{
  public string UID = string.Empty;

  public enum EventType
  {
    WeaponStart,
    WeaponImpact
  }

  public enum StartType
  {
    Instant,
    Projectile
  }

  public class FireEvent
  {
    public GameObject Caster;
    public GameObject Target;
    public Transform SourceTransform;
    public EventType Event;
    public string Tag;
  }

  /// <summary>
  /// One line per damage mod that describes itself.
  /// </summary>
  public string GetDamageDesc()
  {
    List<string> descs = new List<string>();
    foreach (WeaponDamageMod mod in GetComponents<WeaponDamageMod>())
    {
      string desc = mod.GetDamageDesc();
      if (!string.IsNullOrEmpty(desc))
      {
        descs.Add(desc);
      }
    }

    return string.Join("\n", descs.ToArray());
  }

  public static FireEvent MakeWeaponFireEvent(GameObject caster, GameObject target, Transform sourceTransform, MonoBehaviour sender, EventType type, string tag)
  {
    FireEvent e = new FireEvent();
    e.Caster = caster;
    e.Target = target;
    e.SourceTransform = sourceTransform;
    e.Event = type;
    e.Tag = tag;
    return e;
  }
}
