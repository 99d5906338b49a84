/*
 * Turns a cast into chain lightning. After a fixed delay it draws bolts from both of the player's
 * wrists to the target and attaches a growing LightningSphere there. Each sphere reports trigger
 * contacts to ArcSphereCollision, which adds a parented bolt and a child sphere on each new valid
 * target until MaxChainLength is reached. The root sphere holds the shared hit list and the
 * looping sound, and every sphere is set to last DamageDuration seconds.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Spell))]
public class SpellChainLightning : MonoBehaviour {
	public Material LightningMat;
	public GameObject ElectrifiedPrefab;
	public AudioClip LightningArcSound;
	public AudioClip LightningEndSound;
	public AudioClip LightningLoopSound;
	public Vector2 BoltTexScale = Vector2.one;
	public float StartWidth = 1.0f;
	public float EndWidth = 1.0f;
	public Color StartColor = Color.white;
	public Color EndColor = Color.white;
	public float BoltDuration = 1.0f;
	public int DamagePrimary = 1;
	public int DamageSecondary = 1;
	public float DamageDuration = 5.0f;
	public float SphereRadius = 1.0f;
	public float SphereScaleTime = 1.0f;
	public int MaxChainLength = 2;

	void OnSpellCast(GameObject Target) {
        StartCoroutine(SpawnLightning(Target));
	}

    IEnumerator SpawnLightning(GameObject Target) {
        // A target destroyed during the delay cancels the spell.
        yield return new WaitForSeconds(1.125f);
        if(!Target) {
            yield break;
        }

        Transform Trans = Game.Instance.PlayerObject.transform;
        // Transform.Find with a bare name searches only the direct children of the player object.
        Transform LeftHand = Trans.Find("wrist_lt_bn");
        Transform RightHand = Trans.Find("wrist_rt_bn");

		SpawnBolt(LeftHand, Target.transform, null);
		SpawnBolt(RightHand, Target.transform, null);

		SpawnArcSphere(Target, null);
    }

	void SpawnBolt(Transform TransFrom, Transform TransTo, Transform ParentTo) {
		GameObject BoltObj = new GameObject("LightningBolt");
		LightningBolt Bolt = BoltObj.AddComponent<LightningBolt>();
		Bolt.renderer.material = LightningMat;
		Bolt.TextureScale = BoltTexScale;
		Bolt.LineRend.SetWidth(StartWidth, EndWidth);
		Bolt.LineRend.SetColors(StartColor, EndColor);

		Bolt.SetEndPoints(TransFrom, TransTo);

		// Chained bolts follow their sphere, while the two hand bolts from the root are destroyed
		// after BoltDuration.
		if(ParentTo) {
			Bolt.transform.parent = ParentTo;
			Bolt.transform.localPosition = Vector3.zero;
		}
		else {
			Destroy(Bolt.gameObject, BoltDuration);
		}
	}

	void SpawnArcSphere(GameObject Target, LightningSphere ParentSphere) {

		float SizeAdjust = 1.0f;

		// One specific equipped chest item enlarges the sphere by 5%.
		if(GameSave.Instance.GetEquipSlot(InventoryItem.EquipmentType.Chest) == "90d9d450-d431-4847-8738-9257a5e9bc0a") {
			SizeAdjust = 1.05f;
		}

		GameObject SphereObj = new GameObject("LightningSphere");
		LightningSphere ArcSphere = SphereObj.AddComponent<LightningSphere>();
		ArcSphere.TriggerEnterEvent += ArcSphereCollision;
		ArcSphere.ScaleFrom = 0.1f;
		ArcSphere.ScaleTo = SphereRadius * SizeAdjust;
		ArcSphere.ScaleDuration = SphereScaleTime;
		ArcSphere.transform.parent = Target.transform;
		ArcSphere.transform.localPosition = Vector3.zero;
		ArcSphere.ParentSphere = ParentSphere;
		ArcSphere.DestroyAfterTime = DamageDuration;

		// Child spheres extend the chain depth by one and inherit the host enemy. Only the root
		// records its target as hit, starts the loop sound and gets the end sound.
		if(ParentSphere) {
			ArcSphere.ChainLen = ParentSphere.ChainLen + 1;
			ArcSphere.DamagePerSec = DamageSecondary;
			ArcSphere.HostEnemy = ParentSphere.HostEnemy;
		}
		else {
			ArcSphere.LightningEndSound = LightningEndSound;
			ArcSphere.ChainLen = 0;
			ArcSphere.DamagePerSec = DamagePrimary;
			ArcSphere.HostEnemy = Target ? Target.GetComponent<EnemyAI>() : null;
			ArcSphere.AddHitTarget(Target);
			if(LightningLoopSound) {
				ArcSphere.LightningLoop = AudioController.Play(LightningLoopSound.name, transform);
			}
		}
		// Centring on the collider bounds puts the sphere mid-body rather than at the object's
		// pivot.
		if(Target.collider) {
			ArcSphere.transform.position = Target.collider.bounds.center;
		}

		if(ElectrifiedPrefab) {
            GameObject ElectrifiedObj = Instantiate(ElectrifiedPrefab, ArcSphere.transform.position, ArcSphere.transform.rotation) as GameObject;
            ElectrifiedObj.transform.parent = ArcSphere.transform;
            ElectrifiedObj.transform.localPosition = Vector3.zero;
		}
	}

    bool IsValidTarget(GameObject Target) {
        // Only enemies, destructables and castle spires can receive a chain.
        if(Target && (Target.GetComponent<EnemyAI>() || Target.GetComponent<Destructable>() || Target.GetComponent<CastleSpire>())) {
            return true;
        }

        return false;
    }

	public void ArcSphereCollision(LightningSphere ArcSphere, Collider Other) {
		GameObject OtherObj = Other.gameObject;
		// With MaxChainLength 2, spheres at depth 0 and 1 can chain but a depth-2 sphere cannot.
		// The root's HitTargets list stops any object from being chained twice.
		bool IsValid = ArcSphere.ChainLen < MaxChainLength && IsValidTarget(OtherObj);
		LightningSphere ParentSphere = ArcSphere.TopParentSphere;

		if(IsValid && !ParentSphere.HitTargets.Contains(OtherObj)) {
			if(LightningArcSound) {
				AudioController.Play(LightningArcSound.name, ArcSphere.transform);
			}
			ParentSphere.AddHitTarget(OtherObj);
			SpawnBolt(ArcSphere.transform, OtherObj.transform, ArcSphere.transform);
			SpawnArcSphere(OtherObj, ArcSphere);
		}
	}
}
