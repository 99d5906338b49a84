/*
 * Each attack picks an unshielded ally in range, or this enemy itself once its own shield is gone.
 * After the damage delay the target gets ShieldAmount shield and optional shield effects. With no
 * living target, and once ManaDrainIdleTime has passed since the last cast, it starts a mana
 * drain: effects and a beam toward the player that drain mana while its own shield holds.
 * ManaDrainActive and PendingShieldTarget link the two paths. A target chosen during a drain waits
 * until the drain ends, and ResetDrainEffects waits on the drain flag before reparenting its
 * effect.
 */
using UnityEngine;
using System.Collections;

[RequireComponent( typeof( EnemyAI ) )]
public class AttackNightShield : MonoBehaviour
{
	public GameObject ShieldPrefab;
	public GameObject ShieldBurstPrefab;
	public Material BeamMat;
	public GameObject NecroDrainEffect;
	public GameObject LorlanixDrainEffect;
	public string ManaDrainSoundName;

	public int ShieldAmount = 50;
	public float ManaDrainIdleTime = 20.0f;
	public float ManaDrainPerSec = 0.5f;
	public Vector2 BeamTexScale = Vector2.one;
	public float BeamWidthStart = 1.0f;
	public float BeamWidthEnd = 1.0f;
	public Color BeamColorStart = Color.white;
	public Color BeamColorEnd = Color.white;
	private bool ManaDrainActive = false;
	private float ManaDrainStartTime = 0.0f;
	private EnemyAI PendingShieldTarget = null;

	private EnemyAI Enemy;
	private LightningBolt Beam;

	void Start()
	{
		Enemy = GetComponent<EnemyAI>();
		if( Enemy )
		{
			Enemy.AttackComponent = this;
		}
		// Delays the first possible drain by ManaDrainIdleTime from start.
		ManaDrainStartTime = Time.time + ManaDrainIdleTime;
	}

	void OnAttack()
	{
		EnemyAI ChosenTarget = ChooseTarget();
		if( ChosenTarget && ChosenTarget.Health > 0 )
		{
			// During a drain the new target is only queued. A non-null PendingShieldTarget ends
			// the drain loop on its next frame, and the shield is applied there.
			if( ManaDrainActive )
			{
				// Set this target as the next target once this last one is drained...
				PendingShieldTarget = ChosenTarget;
			}
			else
			{
				Enemy.PlayAttackEffects();
				StartCoroutine( ApplyShield( ChosenTarget ) );
				// Each cast pushes the next possible drain back by the idle time.
				ManaDrainStartTime = Time.time + ManaDrainIdleTime;
			}
		}
		else
		{
			// Reached when no living target was found. A drain already running is not restarted.
			if( !ManaDrainActive && Time.time > ManaDrainStartTime )
			{
				ManaDrainActive = true;
				StartCoroutine( ManaDrain() );
			}
		}
	}

	private IEnumerator ApplyShield( EnemyAI Target )
	{
		if( Game.Instance.EnragedByDefault || Game.Instance.TeleportStarted || Enemy.Enraged )
		{
			yield return new WaitForSeconds( Enemy.AttackDamageDelay * Enemy.EnrageAnimMult );
		}
		else
		{
			yield return new WaitForSeconds( Enemy.AttackDamageDelay );
		}

		// Re-checked because the target may have died or been destroyed during the wait.
		if( Target && Target.Health > 0 )
		{
			Target.Shield = ShieldAmount;
			Target.ShieldMax = ShieldAmount;
			Target.ShieldBurstPrefab = ShieldBurstPrefab;

			if( ShieldPrefab )
			{
				GameObject SpawnedShieldObj = Instantiate( ShieldPrefab, Target.transform.position, Target.transform.rotation ) as GameObject;
				SpawnedShieldObj.transform.parent = Target.transform;
				SpawnedShieldObj.transform.localPosition = Vector3.zero;
				Target.ShieldEffect = SpawnedShieldObj;
			}
		}
	}

	private IEnumerator ManaDrain()
	{
		// Needs a MeshRenderer on this object or a child. Its bounds centre is the point both
		// drain effects aim from or toward.
		Vector3 MyCenter = gameObject.GetComponentInChildren<MeshRenderer>().bounds.center;

		if( NecroDrainEffect )
		{
			NecroDrainEffect.SetActive( false );
			NecroDrainEffect.SetActive( true );
			NecroDrainEffect.transform.position = MyCenter;
			NecroDrainEffect.transform.rotation = Quaternion.LookRotation( Game.Instance.PlayerObject.transform.position - MyCenter );
		}
		if( LorlanixDrainEffect )
		{
			LorlanixDrainEffect.SetActive( false );
			LorlanixDrainEffect.SetActive( true );
			// The player-side effect is moved under the player for the drain, and
			// ResetDrainEffects moves it back.
			LorlanixDrainEffect.transform.parent = Game.Instance.PlayerObject.transform;
			LorlanixDrainEffect.transform.localPosition = new Vector3( 0.0f, 0.8f, 0.0f );
			LorlanixDrainEffect.transform.rotation = Quaternion.LookRotation( MyCenter - LorlanixDrainEffect.transform.position );
		}
		// The beam object is created once and reused afterwards by toggling it active.
		if( !Beam )
		{
			Beam = new GameObject( "ManaDrainBeam" ).AddComponent<LightningBolt>();
			Beam.transform.parent = transform;
			Beam.transform.localPosition = Vector3.zero;
			Beam.renderer.material = BeamMat;
			Beam.TextureScale = BeamTexScale;
			Beam.LineRend.SetWidth( BeamWidthStart, BeamWidthEnd );
			Beam.LineRend.SetColors( BeamColorStart, BeamColorEnd );
			Beam.SetEndPoints( transform, Game.Instance.PlayerObject.transform );
		}
		else
		{
			Beam.gameObject.SetActive( true );
			Beam.SetEndPoints( transform, Game.Instance.PlayerObject.transform );
		}

		// Start up the beam drain sound if we have one...
		AudioObject DrainSoundObj = null;
		if (!string.IsNullOrEmpty(ManaDrainSoundName))
		{
			DrainSoundObj = AudioController.Play(ManaDrainSoundName, transform);
		}

		float DrainAccum = 0.0f;
		// Drains until this enemy dies, its shield breaks, or a shield target is queued.
		while( Enemy && Enemy.Health > 0 && Enemy.Shield > 0 && !PendingShieldTarget )
		{
			// Accumulates fractional mana. At 0.5 per second, about two seconds pass before the
			// total exceeds 1, then 1 point is drained and the remainder is kept.
			DrainAccum += ManaDrainPerSec * Time.deltaTime;
			if( DrainAccum > 1.0f )
			{
				int DrainAmount = (int)DrainAccum;
				DrainAccum -= DrainAmount;
				Game.Instance.DrainMana( DrainAmount );
			}
			yield return null;
		}

		// Stop the beam drain sound if we have one...
		if ( DrainSoundObj )
		{
			DrainSoundObj.Stop();
		}

		// Effects stop before the beam hides. ManaDrainActive is cleared last, which releases the
		// final wait in ResetDrainEffects.
		StartCoroutine( ResetDrainEffects() );
		Beam.gameObject.SetActive( false );
		if( PendingShieldTarget )
		{
			Enemy.PlayAttackEffects();
			StartCoroutine( ApplyShield( PendingShieldTarget ) );
			ManaDrainStartTime = Time.time + ManaDrainIdleTime;
			PendingShieldTarget = null;
		}
		ManaDrainActive = false;
	}

	private IEnumerator ResetDrainEffects()
	{
		Game.Instance.StopAllParticles( NecroDrainEffect );
		Game.Instance.StopAllParticles( LorlanixDrainEffect );

		// Reset the parent back on the lorlanix effect since its parented to the lich...
		if( LorlanixDrainEffect )
		{
			ParticleSystem[] ParticleSystems = LorlanixDrainEffect.GetComponentsInChildren<ParticleSystem>();
			int NumAlive = 0;
			// Polls once per frame until no child particle system is alive. The break stops after
			// the first live one, which is enough to keep looping.
			do
			{
				NumAlive = 0;
				foreach( ParticleSystem ps in ParticleSystems )
				{
					if( ps && ps.IsAlive() )
					{
						NumAlive++;
						break;
					}
				}
				yield return null;
			}
			while( NumAlive > 0 );

			// If a new drain has begun meanwhile, the effect stays on the player until that drain
			// ends.
			while( ManaDrainActive )
			{
				yield return null;
			}

			LorlanixDrainEffect.transform.parent = transform;
		}
	}

	private EnemyAI ChooseTarget()
	{
		if( Enemy.Shield <= 0 )
		{
			return Enemy;
		}

		EnemyAI Best = null;
		float BestScore = 0.0f;
		// Own shield is up at this point, so this enemy skips itself through the Shield check.
		EnemyAI[] Enemies = FindObjectsOfType( typeof( EnemyAI ) ) as EnemyAI[];
		for( int i = 0; i < Enemies.Length; ++i )
		{
			EnemyAI Other = Enemies[i];
			if( Other.Shield > 0 || 
				Other.Type == EnemyAI.EnemyType.ZombieKaze ||
				Other.Type == EnemyAI.EnemyType.BeastDark ||
				Other.Type == EnemyAI.EnemyType.BeastSnow ||
				Other.Type == EnemyAI.EnemyType.ZombieSkeleton )
			{
				continue;
			}

			Vector3 VToEnemy = Other.transform.position - transform.position;
			float Dist = VToEnemy.magnitude;
			if( Dist <= Enemy.AttackRadius )
			{
				// Higher scores are better targets because they are in front of us and farther away...
				float FrontDot = Vector3.Dot( transform.forward, VToEnemy.normalized ) + 1.0f;
				float Score = FrontDot * Dist;
				if( Score > BestScore )
				{
					BestScore = Score;
					Best = Other;
				}
			}
		}

		return Best;
	}
}
