using UnityEngine;

/// <summary>
///   <para>A weapon's shot where it hits; as a damage instigator it marks weapon damage.</para>
/// </summary>
public class WeaponImpact : MonoBehaviour
{

}
