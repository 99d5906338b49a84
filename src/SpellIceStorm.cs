/*
 * After the spell's SpellDamageDelay, places an IceStormSphere at the target's position, carrying
 * this component's settings and the base Spell.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Spell))]
public class SpellIceStorm : MonoBehaviour {
    public float DamageDuration = 3.0f;
    public float DamagePerSecMin = 8.34f;
    public float DamagePerSecMax = 16.67f;
    public float SpeedMod = 0.5f;
    public float SpeedModDuration = 10.0f;

    void OnSpellCast(GameObject Target) {
        StartCoroutine(SpawnIceStormSphere(Target));
    }

    IEnumerator SpawnIceStormSphere(GameObject Target) {
        yield return new WaitForSeconds(GetComponent<Spell>().SpellDamageDelay);

        IceStormSphere Sphere = new GameObject("IceStormSphere").AddComponent<IceStormSphere>();
        Sphere.DamageDuration = DamageDuration;
        // A zero SpellRadius still yields a 0.1 radius.
        Sphere.DamageRadius = Mathf.Max(0.1f, GetComponent<Spell>().SpellRadius);
        Sphere.IceStorm = this;
        Sphere.BaseSpell = GetComponent<Spell>();
        Sphere.transform.position = Target.transform.position;

        // Kinematic without gravity, so trigger events fire while the sphere stays in place.
        Rigidbody RB = Sphere.gameObject.AddComponent<Rigidbody>();
        
        if(RB) {
            RB.useGravity = false;
            RB.isKinematic = true;
        }
    }
}
