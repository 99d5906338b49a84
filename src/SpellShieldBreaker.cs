/*
 * After the Spell's damage delay, draws a LightningBolt beam from 60 units above the target down
 * to the target, then plays an optional hit sound there. The beam is destroyed after BeamDuration
 * seconds.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Spell))]
public class SpellShieldBreaker : MonoBehaviour
{
	public float BeamDuration = 1;
	public float StartWidth = 1;
	public float EndWidth = 1;
	public Color StartColor = Color.white;
	public Color EndColor = Color.white;
	public Material BeamMat;
	public Vector2 BeamTexScale = Vector2.one;
	public AudioClip HitSound;

	private void OnSpellCast(GameObject Target)
	{
		StartCoroutine(SpawnBeam(Target));
	}

	private IEnumerator SpawnBeam(GameObject Target)
	{
		yield return new WaitForSeconds(GetComponent<Spell>().SpellDamageDelay);

		var Beam = new GameObject("ShieldBreakerBeam").AddComponent<LightningBolt>();
		// Parenting makes the beam follow the target, and destroying the target also removes the
		// beam.
		Beam.transform.parent = Target.transform;
		Beam.transform.localPosition = new Vector3(0, 60, 0);
		Beam.renderer.material = BeamMat;
		Beam.TextureScale = BeamTexScale;
		Beam.LineRend.SetWidth(StartWidth, EndWidth);
		Beam.LineRend.SetColors(StartColor, EndColor);

		// Both ends are transforms: the beam's own, offset 60 up, and the target's.
		Beam.SetEndPoints(Beam.transform, Target.transform);
		Destroy(Beam.gameObject, BeamDuration);

		if (HitSound)
		{
			AudioController.Play(HitSound.name, Target.transform);
		}
	}
}
