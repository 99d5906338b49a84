/*
 * After a one-second delay, creates an IceNovaSphere at the target's position. The sphere carries
 * this component's freeze settings and a reference back to it, plus an optional freeze visual and
 * looping sound.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Spell))]
public class SpellIceNova : MonoBehaviour {
    public GameObject FreezePrefab;
    public GameObject PrisonPrefab;
    public GameObject BurstPrefab;
    public AudioClip FreezeSound;
    public AudioClip LoopSound;

    public float FreezeDuration = 10.0f;
    public float FreezeRate = 25.0f;
    public float FreezeRadius = 1.0f;
    public float FreezeScaleTime = 1.0f;
    public float PrisonDuration = 5.0f;
    public float PrisonDamage = 5.0f;

    void OnSpellCast(GameObject Target) {
        StartCoroutine(SpawnIceNova(Target));
    }

    IEnumerator SpawnIceNova(GameObject Target) {
        yield return new WaitForSeconds(1.0f);

        SpawnIceNovaSphere(Target);
    }

    void SpawnIceNovaSphere(GameObject Target) {
        GameObject SphereObj = new GameObject("IceNovaSphere");
		IceNovaSphere Sphere = SphereObj.AddComponent<IceNovaSphere>();
        Sphere.ScaleFrom = 0.1f;
        Sphere.ScaleTo = FreezeRadius;
        Sphere.ScaleDuration = FreezeScaleTime;
        Sphere.FreezeDuration = FreezeDuration;
        Sphere.FreezeRate = FreezeRate;
        Sphere.IceNova = this;
        Sphere.transform.position = Target.transform.position;
        Sphere.FreezeSound = FreezeSound;

        // A kinematic, gravity-free Rigidbody lets the sphere's trigger contacts register without
        // physics moving it.
        Rigidbody RB = Sphere.gameObject.AddComponent<Rigidbody>();
        
        if(RB) {
            RB.useGravity = false;
            RB.isKinematic = true;
        }

        if(FreezePrefab) {
            GameObject FreezeObj = Instantiate(FreezePrefab, Sphere.transform.position, Sphere.transform.rotation) as GameObject;
            FreezeObj.transform.parent = Sphere.transform;
            FreezeObj.transform.localPosition = Vector3.zero;
        }

        if (LoopSound) {
            // The loop sound plays on this spell's transform but is handed to the sphere as
            // IceNovaLoop.
            Sphere.IceNovaLoop = AudioController.Play(LoopSound.name, transform);
        }
    }
}
