/*
 * Moves a spawned tornado and applies its damage. Update turns camera-rotated gamepad stick input,
 * or the game's tilt normal, into acceleration, integrates damped and capped velocity, and eases
 * the height toward ground found by raycasts. Enemies entering the trigger take distance-scaled
 * damage and are queued in HitList for repeat pulses. Low-health, unshielded ones near the centre
 * are thrown and deleted once off-screen. When throws run out or Duration passes, EndOfLife fades
 * tints and particles, then destroys the object. Start reads its settings from TornadoSpell, which
 * SpellTornado assigns right after instantiating.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TornadoMovement : MonoBehaviour
{
	public LayerMask layerMask;
	private Vector3 acceleration = new Vector3(0.0f, 0.0f, 0.0f);
	/// <summary>
	/// Velocity persists across frames and is multiplied by the damping each frame before
	/// acceleration is added.
	/// </summary>
	private Vector3 velocity = new Vector3(0.0f, 0.0f, 0.0f);

	/// <summary>
	/// Rays start 10 units above the tornado so ground slightly above it is still found.
	/// </summary>
	private Vector3 RayCastOffset = new Vector3(0,10,0);

	/// <summary>
	/// Squared radii let distance checks skip square roots.
	/// </summary>
	private float ThrowRadiusSqr = 0;
	private float velocitycapsqr = 0;

	private RaycastHit DownRayHit;

	private float PulseRate = 0;
	private float EndTime = 0;
	/// <summary>
	/// Counts remaining throws; Shutdown zeroes it, so the next unpaused Update starts EndOfLife.
	/// </summary>
	private int HitsLeft = 0;
	/// <summary>
	/// Set once EndOfLife starts, so it starts only once and damage logic stops while movement
	/// keeps running.
	/// </summary>
	private bool ShuttingDown = false;

	/// <summary>
	/// Straight-line distance from the spawn point, not path length, recomputed every frame.
	/// </summary>
	public float TornadoMovementAccum = 0.0f;
	private Vector3 InitialTornadoPosition;

	public SpellTornado TornadoSpell;
	public AudioClip ThrowSound;

	
	/// <summary>
	/// Pairs each enemy with the LevelDuration time of its next damage pulse. Entries are appended
	/// at now plus PulseRate, so times stay in order and only the head needs checking.
	/// </summary>
	private List<KeyValuePair<float, EnemyAI>> HitList = new List<KeyValuePair<float, EnemyAI>>();
	/// <summary>
	/// Thrown enemies are kept here so they are not hit or thrown again until dead or destroyed.
	/// </summary>
	private List<EnemyAI> ThrownList = new List<EnemyAI>();
	/// <summary>
	/// Average offset from the tornado to the enemies still queued in HitList.
	/// </summary>
	private Vector3 AttractForce;
	
	void Start()
    {
		ShuttingDown = false;
		ThrowRadiusSqr = TornadoSpell.ThrowRadius * TornadoSpell.ThrowRadius;
		PulseRate = TornadoSpell.DamagePulseRate;
		EndTime = Game.Instance.LevelDuration + TornadoSpell.Duration;
		HitsLeft = TornadoSpell.MaxVictims;
		var Box = GetComponent<SphereCollider>();
		if (Box)
		{
			Box.radius = TornadoSpell.DamageRadius;
		}
		velocitycapsqr = TornadoSpell.VelocityCap * TornadoSpell.VelocityCap;
		InitialTornadoPosition = gameObject.transform.position;
    }
    
	void Update()
    {
		if (InControlFocusStack.IsGamePadMode)
		{
			Vector3 normal = Vector3.zero;
			var inputDevice = InControl.InputManager.ActiveDevice;
			// Without stick input the normal stays zero, so the tornado coasts to a stop under
			// damping.
			if (inputDevice.LeftStick.State)
			{
				Vector2 rotator = inputDevice.LeftStick.Vector;
				Vector3 normalOfRotatorAroundY = new Vector3(rotator.x, 0f, rotator.y);
				float YRotation = Camera.main.transform.rotation.eulerAngles.y;
				// Rotating by the camera's yaw makes pushing up move the tornado away from the
				// camera along the ground plane.
				var transformationMatrixForYRotation = Matrix4x4.TRS(Vector3.zero,
					Quaternion.Euler(0f, YRotation, 0f),
					Vector3.one);
				normalOfRotatorAroundY = transformationMatrixForYRotation.MultiplyVector(normalOfRotatorAroundY);
				normal = normalOfRotatorAroundY.normalized;
			}

			acceleration = TornadoSpell.AccelerationRate * normal;
		}
		else
		{
			acceleration = TornadoSpell.AccelerationRate * Game.Instance.TiltNormal;
		}

		// Example: damping 0.975, acceleration 100 and deltaTime 0.02 add 2 per frame. Velocity
		// would settle near 2/(1-0.975)=80, so the cap of 25 applies.
		velocity = velocity * TornadoSpell.MovementDamping + acceleration * Time.deltaTime;
		if (velocity.sqrMagnitude > velocitycapsqr)
		{
			velocity = velocity.normalized * TornadoSpell.VelocityCap;
		}

		transform.position += velocity * Time.deltaTime;
		if(Physics.Raycast(transform.position+RayCastOffset, Vector3.down, out DownRayHit, Mathf.Infinity, layerMask))
		{
			if(transform.position.y < DownRayHit.point.y)
			{
				// Weighted average toward the hit point: ClimbResist 10 closes 1/11 of the gap
				// upward per frame, and FallResist 40 closes 1/41 downward.
				transform.position = ((transform.position*TornadoSpell.ClimbResist)+DownRayHit.point)/(TornadoSpell.ClimbResist+1.0f);
			}
			else
			{
				transform.position = ((transform.position*TornadoSpell.FallResist)+DownRayHit.point)/(TornadoSpell.FallResist+1.0f);
			}
		}
		else if(Physics.Raycast(transform.position+RayCastOffset*10.0f, Vector3.down, out DownRayHit, Mathf.Infinity, layerMask))
		{
			if(transform.position.y < DownRayHit.point.y)
			{
				transform.position = ((transform.position*TornadoSpell.ClimbResist)+DownRayHit.point)/(TornadoSpell.ClimbResist+1.0f);
			}
			else
			{
				transform.position = ((transform.position*TornadoSpell.FallResist)+DownRayHit.point)/(TornadoSpell.FallResist+1.0f);
			}
		}

		TornadoMovementAccum = Vector3.Distance(gameObject.transform.position, InitialTornadoPosition);

		// Movement continues while paused or shutting down; only damage and lifetime logic stop.
		if (ShuttingDown || Game.Instance.Paused)
			return;

		// Pops each entry whose pulse time has passed, damages it, and requeues it at the back if
		// still alive.
		while (HitList.Count > 0 && HitList[0].Key < Game.Instance.LevelDuration)
		{
			var Ctx = HitList[0];
			HitList.RemoveAt(0);

			ApplyDamage(Ctx.Value);
			if (Ctx.Value && Ctx.Value.Health > 0)
			{
				HitList.Add(new KeyValuePair<float,EnemyAI>(Game.Instance.LevelDuration + PulseRate, Ctx.Value));
			}
		}

		AttractForce = Vector3.zero;
		// Iterating backward keeps indices valid while removing destroyed enemies and those thrown
		// now.
		for (int i = HitList.Count-1; i >= 0; --i)
		{
			if (!HitList[i].Value || CheckThrowEnemy(HitList[i].Value))
			{
				HitList.RemoveAt(i);
			}
			else
			{
				AttractForce += HitList[i].Value.transform.position - transform.position;
			}
		}
		if (HitList.Count > 0)
		{
			// Turns the summed offsets into their average.
			AttractForce *= 1.0f / HitList.Count;
		}

		for (int i = ThrownList.Count-1; i >= 0; --i)
		{
			if (!ThrownList[i] || ThrownList[i].Health <= 0)
			{
				ThrownList.RemoveAt(i);
			}
		}

		// Running out of throws or passing EndTime both trigger the single shutdown.
		if (HitsLeft <= 0 || Game.Instance.LevelDuration > EndTime)
		{
			ShuttingDown = true;
			StartCoroutine(EndOfLife());
		}
    }

	public void Shutdown()
	{
		HitsLeft = 0;
	}

	private IEnumerator EndOfLife()
	{
		// The channel-ending coroutine runs on the Game instance, so it outlives this object.
		if (Game.Instance.ChannelSpell)
		{
			Game.Instance.StartCoroutine(Game.Instance.EndChannelSpell());
		}

		var Tweens = GetComponentsInChildren<TweenTint>();
		foreach (var Tint in Tweens)
		{
			if (Tint)
			{
				// Enabling each TweenTint starts its fade; the loop below waits while any tint is
				// still enabled.
				Tint.enabled = true;
			}
		}

		var ParticleSystems = GetComponentsInChildren<ParticleSystem>();
		foreach (var PS in ParticleSystems)
		{
			if (PS)
			{
				PS.Stop();
				PS.loop = false;
				PS.enableEmission = false;
			}
		}

		int NumAlive = 0;
		do
		{
			NumAlive = 0;
			foreach (var PS in ParticleSystems)
			{
				// Off-screen particle systems count as finished, so invisible particles do not
				// keep the object alive.
				if (PS && PS.IsAlive() && PS.renderer.isVisible)
				{
					NumAlive++;
					break;
				}
			}

			if (NumAlive <= 0)
			{
				foreach (var Tint in Tweens)
				{
					if (Tint && Tint.enabled)
					{
						NumAlive++;
						break;
					}
				}
			}

			yield return null;
		}
		while (NumAlive > 0);
		
		Destroy(gameObject);
	}

	private void ApplyDamage(EnemyAI Target)
	{
		if (Target && Target.Health > 0)
		{
			var Dist = Vector3.Distance(transform.position, Target.transform.position);
			// Damage falls linearly from DamageMax at the centre to DamageMin at DamageRadius and
			// is clamped beyond it. With 5, 2, radius 6 and distance 3 it is 3.5; a +20% buff then
			// gives RoundToInt(4.2)=4.
			var DamageAmt = Mathf.Lerp(TornadoSpell.DamageMax, TornadoSpell.DamageMin, Dist / TornadoSpell.DamageRadius);
			float DamagePct = 0;
			DamagePct += Game.Instance.GetStatValue(BuffStat.DamagePct);
			DamagePct += Game.Instance.GetStatValue(BuffStat.DamageSpellPct);
			DamageAmt = Mathf.RoundToInt(DamageAmt * (1 + DamagePct));
			Target.TakeDamage(Game.MakeDamageInfo((int)DamageAmt, this, Game.DeathType.Fall));
		}
	}

	private void OnTriggerEnter(Collider Other)
	{
		var Enemy = Other.GetComponent<EnemyAI>();
		// Thrown enemies are ignored so that flying through the trigger does not requeue them.
		if (Enemy && !ThrownList.Contains(Enemy))
		{
			ApplyDamage(Enemy);

			// An enemy thrown on entry is not queued; any other gets its next pulse PulseRate
			// later.
			if (Enemy.Health > 0 && !CheckThrowEnemy(Enemy))
			{
				HitList.Add(new KeyValuePair<float,EnemyAI>(Game.Instance.LevelDuration + PulseRate, Enemy));
			}
		}

		var Destructable = Other.GetComponent<Destructable>();
		if (Destructable)
		{
			// Destructables take one hit of DamageMax on entry and are never queued.
			Destructable.TakeDamage(Game.MakeDamageInfo((int)TornadoSpell.DamageMax, this, Game.DeathType.Fall));
		}
	}

	private void OnTriggerExit(Collider Other)
	{
		// Non-enemies yield null here, which RemoveFromHitList ignores.
		RemoveFromHitList(Other.GetComponent<EnemyAI>());
	}

	private void RemoveFromHitList(EnemyAI Enemy)
	{
		if (Enemy)
		{
			// Removes all entries for the enemy, not just the first.
			for (int i = HitList.Count-1; i >= 0; --i)
			{
				if (HitList[i].Value == Enemy)
				{
					HitList.RemoveAt(i);
				}
			}
		}
	}

	private bool CheckThrowEnemy(EnemyAI Enemy)
	{
		// Throwing requires the enemy to be alive, not yet thrown, at or below its
		// TornadoThrowHealthPct, unshielded, and within ThrowRadius horizontally.
		if (Enemy && Enemy.Health > 0 && !ThrownList.Contains(Enemy) && Enemy.HealthPct <= Enemy.TornadoThrowHealthPct && Enemy.Shield <= 0)
		{
			var Dist = Enemy.transform.position - transform.position;
			Dist.y = 0; // flatten it
			if (Dist.sqrMagnitude < ThrowRadiusSqr)
			{
				ThrowEnemy(Enemy);
				return true;
			}
		}
		return false;
	}

	private Vector3 RandomCone(Vector3 ConeNormal, float AngleDeg)
	{
		// Tilts the normal by a random angle up to AngleDeg about X, then spins it by a random
		// angle about Y.
		var Cone = Quaternion.Euler(Random.value * AngleDeg, Random.value * 360, 0) * ConeNormal;
		Cone.Normalize();
		return Cone;
	}

	private Vector3 GetThrowNormal(EnemyAI Enemy)
	{
		Vector3 ThrowNormal = Vector3.up;

		// About 30% of throws head toward the camera; the rest go upward within a 25-degree cone.
		if (Random.value < 0.3f)
		{
			ThrowNormal = Camera.main.transform.position - Enemy.transform.position;
		}
		else
		{
			ThrowNormal = RandomCone(Vector3.up, 25);
		}

		return ThrowNormal.normalized;
	}

	private void ThrowEnemy(EnemyAI Enemy)
	{
		if (Enemy && Enemy.Health > 0 && !ThrownList.Contains(Enemy) && Enemy.HealthPct <= Enemy.TornadoThrowHealthPct && Enemy.Shield <= 0)
		{
			if (ThrowSound)
			{
				AudioController.Play(ThrowSound.name, Enemy.transform);
			}

			ThrownList.Add(Enemy);
			// Each throw uses up one of MaxVictims.
			HitsLeft--;

			Enemy.PauseMoving(true, null);
			Enemy.Thrown = true;
			Enemy.TakeDamage(Game.MakeDamageInfo(87654321, this, Game.DeathType.Fall));

			var Rb = Enemy.GetComponent<Rigidbody>();
			if (Rb)
			{
				// With gravity off, the body flies straight along the throw direction.
				Rb.useGravity = false;
				Rb.velocity = GetThrowNormal(Enemy) * TornadoSpell.ThrowSpeed;
				Rb.angularVelocity = Random.onUnitSphere * TornadoSpell.ThrowSpeedRot;
				// The coroutine runs on the tornado, so it stops if the tornado is destroyed
				// first.
				StartCoroutine(DeleteWhenNotVisible(Enemy.gameObject));
			}
		}
	}

	private IEnumerator DeleteWhenNotVisible(GameObject Target)
	{
		// Waits until no camera sees the enemy's renderer, then destroys it; an object without a
		// renderer is left alone.
		while (Target && Target.renderer && Target.renderer.isVisible)
		{
			yield return null;
		}

		if (Target && Target.renderer && !Target.renderer.isVisible)
		{
			Destroy(Target);
		}
	}
}
