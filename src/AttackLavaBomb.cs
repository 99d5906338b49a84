/*
 * Registers itself as its EnemyAI's attack. On attack it plays the enemy's attack effects and
 * waits out the damage delay, with the enemy's damage effects timed to match. It also holds bolt
 * and sphere spawning: spheres parented to a target deal damage per second, and through their
 * trigger callback they can arc to further CastleSpire objects. Those arcs are tracked in the root
 * sphere's HitTargets.
 */
using UnityEngine;
using System.Collections;

[RequireComponent( typeof( EnemyAI ) )]
public class AttackLavaBomb : MonoBehaviour
{
	public Material LightningMat;
	public GameObject ElectrifiedPrefab;

	public float StartWidth = 1.0f;
	public float EndWidth = 1.0f;
	public Color StartColor = Color.white;
	public Color EndColor = Color.white;
	public float BoltDuration = 1.0f;
	public float EffectDuration = 4.0f;
	public int DamagePrimary = 1;
	public int DamageSecondary = 1;
	public float SphereRadius = 1.0f;
	public float SphereScaleTime = 1.0f;
	public int MaxChainLength = 2;

	private EnemyAI Enemy;

	// Use this for initialization
	void Start()
	{
		Enemy = GetComponent<EnemyAI>();
		if( Enemy )
		{
			Enemy.AttackComponent = this;
		}
	}

	void OnAttack()
	{
		Enemy.PlayAttackEffects();
		StartCoroutine( SpawnLightning( Game.Instance.PlayerObject ) );
	}

	private IEnumerator SpawnLightning( GameObject Target )
	{
		// Any of the three enrage conditions stretches the wait by EnrageAnimMult, and the
		// damage-effects coroutine on the enemy gets the same delay.
		if( Game.Instance.EnragedByDefault || Game.Instance.TeleportStarted || Enemy.Enraged )
		{
			Enemy.StartCoroutine( Enemy.PlayDamageEffects( Enemy.AttackDamageDelay * Enemy.EnrageAnimMult ) );
			yield return new WaitForSeconds( Enemy.AttackDamageDelay * Enemy.EnrageAnimMult );
		}
		else
		{
			Enemy.StartCoroutine( Enemy.PlayDamageEffects( Enemy.AttackDamageDelay ) );
			yield return new WaitForSeconds( Enemy.AttackDamageDelay );
		}
	}

	// Better to spawn a bolt when parented so that it will destroy right after the sphere does...
	private void SpawnBolt( Transform TransFrom, Transform TransTo, Transform ParentTo )
	{
		LightningBolt NewBolt = new GameObject( "LightningBolt" ).AddComponent<LightningBolt>();
		NewBolt.renderer.material = LightningMat;
		NewBolt.LineRend.SetWidth( StartWidth, EndWidth );
		NewBolt.LineRend.SetColors( StartColor, EndColor );
		NewBolt.SetEndPoints( TransFrom, TransTo );

		// Parented bolts follow their sphere, while unparented ones are destroyed after
		// BoltDuration.
		if( ParentTo )
		{
			NewBolt.transform.parent = ParentTo;
			NewBolt.transform.localPosition = Vector3.zero;
		}
		else
		{
			Destroy( NewBolt.gameObject, BoltDuration );
		}
	}

	private void SpawnArcSphere( GameObject Target, LightningSphere ParentSphere )
	{
		LightningSphere NewSphere = new GameObject( "LightningSphere" ).AddComponent<LightningSphere>();
		NewSphere.TriggerEnterEvent += new System.Action<LightningSphere, Collider>( ArcSphereCollision );
		NewSphere.ScaleFrom = 0.1f;
		NewSphere.ScaleTo = SphereRadius;
		NewSphere.ScaleDuration = SphereScaleTime;
		NewSphere.transform.parent = Target.transform;
		NewSphere.transform.localPosition = Vector3.zero;
		NewSphere.ParentSphere = ParentSphere;
		NewSphere.DestroyAfterTime = EffectDuration;
		NewSphere.Instigator = Enemy;

		// The enrage test scales damage. For example, DamageSecondary 2 while enraged gives 3 per
		// second.
		float Mult = 1.0f;
		if( Game.Instance.EnragedByDefault || Game.Instance.TeleportStarted || Enemy.Enraged )
		{
			Mult = 1.5f;
		}

		if( ParentSphere )
		{
			// ChainLen counts hops from the first sphere: 0, then 1, then 2.
			NewSphere.ChainLen = ParentSphere.ChainLen + 1;
			NewSphere.DamagePerSec = DamageSecondary * Mult;
		}
		else
		{
			NewSphere.ChainLen = 0;
			NewSphere.DamagePerSec = DamagePrimary * Mult;
		}

		// Recentres on the collider's bounds so the sphere sits mid-body rather than at the pivot.
		if( Target.collider )
		{
			NewSphere.transform.position = Target.collider.bounds.center;
		}

		if (ElectrifiedPrefab)
		{
			GameObject ElectrifiedObj = Instantiate( ElectrifiedPrefab, NewSphere.transform.position, NewSphere.transform.rotation ) as GameObject;
			ElectrifiedObj.transform.parent = NewSphere.transform;
			ElectrifiedObj.transform.localPosition = Vector3.zero;
		}
	}

	public void ArcSphereCollision( LightningSphere ArcSphere, Collider Other )
	{
		GameObject OtherObj = Other.gameObject;

		// See if we should be allowed to hit the target...
		bool CanHitTarget = ArcSphere.ChainLen < MaxChainLength && OtherObj.GetComponent<CastleSpire>();
		LightningSphere RootSphere = ArcSphere;
		while( RootSphere.ParentSphere )
		{
			RootSphere = RootSphere.ParentSphere;
		}

		// With MaxChainLength 2, only spheres at ChainLen 0 or 1 pass CanHitTarget, so a branch is
		// at most three spheres deep. The root's list blocks repeat hits on one object.
		if( CanHitTarget && !RootSphere.HitTargets.Contains( OtherObj ) )
		{
			RootSphere.HitTargets.Add( OtherObj );

			SpawnBolt( ArcSphere.transform, OtherObj.transform, ArcSphere.transform );
			SpawnArcSphere( OtherObj, ArcSphere );
		}
	}
}
