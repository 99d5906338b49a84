/*
 * Flies a rigidbody projectile that homes on Target, freezes while the game is paused, and on
 * reaching its target or a ProjectileBlock stops, lets its particles die out and destroys itself.
 * Start launches it along its forward axis, so InitProjectile must set the direction before Start
 * runs; Update steers each frame; OnTriggerEnter raises EventHitTarget and calls Shutdown, which
 * starts EndOfLife only once.
 */
using System;
using UnityEngine;
using System.Collections; //For Arrays.

[RequireComponent(typeof (Rigidbody))]
public class Projectile : MonoBehaviour
{
	public Transform Target;
	public float Accel;
	public float MinSpeed;
	public float MaxSpeed;
	public float TrackingStrength;
	public string HitSound;

	public event Action<Projectile, GameObject> EventHitTarget;

	private Vector3 Accel3D;
	private Rigidbody RB;
	private bool ShuttingDown;
	private bool LocalPaused;
	private Vector3 PauseVel;

	private void Start()
	{
		RB = GetComponent<Rigidbody>();
		RB.useGravity = false;
		RB.velocity = MinSpeed * transform.forward;
		Accel3D = RB.velocity.normalized * Accel;
		ShuttingDown = false;
	}

	public void InitProjectile(Vector3 Dir, Transform Trans = null)
	{
		transform.rotation = Quaternion.LookRotation(Dir);
		Target = Trans;
	}

	// Update is called once per frame
	private void Update()
	{
		// Acts only on changes of pause state: velocity is stored on pausing and restored on
		// resuming.
		if (LocalPaused != Game.Instance.Paused)
		{
			if (Game.Instance.Paused == true)
			{
				PauseVel = RB.velocity;
				RB.velocity = Vector3.zero;
			}
			else
			{
				RB.velocity = PauseVel;
			}
			LocalPaused = Game.Instance.Paused;
			SetParticlePaused(LocalPaused);
		}
		
		if (LocalPaused == false && Target != null && ShuttingDown == false)
		{
			Vector3 TargetCenter = Target.position; 
			BoxCollider TargetBox = Target.GetComponent<BoxCollider>();
			if (TargetBox != null)
			{
				TargetCenter = Target.TransformPoint(TargetBox.center);
			}
			Vector3 DirToTarget = TargetCenter - transform.position;
			// Steering grows with speed: TrackingStrength 2 at speed 5 gives an acceleration of 10
			// units/s² toward the target's box center.
			Accel3D = TrackingStrength * RB.velocity.magnitude * (DirToTarget).normalized;
			RB.velocity = RB.velocity + (Accel3D * Time.deltaTime);
		
			// The squared compare avoids a square root: speed 12 against MaxSpeed 10 gives 144 >
			// 100, so velocity is rescaled to length 10.
			if (RB.velocity.sqrMagnitude > MaxSpeed * MaxSpeed)
			{
				RB.velocity = RB.velocity.normalized * MaxSpeed;
			}
			
			if (RB.velocity != Vector3.zero)
			{
				transform.rotation = Quaternion.LookRotation(RB.velocity);
			}
		}
	}
	
	private void SetParticlePaused(bool Pause)
	{
		ParticleSystem[] Systems = GetComponentsInChildren<ParticleSystem>();
		
		foreach (ParticleSystem Sys in Systems)
		{
			if (Sys != null)
			{
				if (Pause == true)
				{
					Sys.Pause();
				}
				else
				{
					Sys.Play();
				}
			}
		}
	}

	private void OnDestroy()
	{
		if (EventHitTarget != null)
		{
			// Unsubscribes each handler still attached to the event.
			foreach (Delegate del in EventHitTarget.GetInvocationList())
			{
				EventHitTarget -= del as Action<Projectile, GameObject>;
			}
		}
	}

	private void OnTriggerEnter(Collider Other)
	{
		if (ShuttingDown == false)
		{
			ProjectileBlock PB = Other.GetComponent<ProjectileBlock>(); 
			if (PB != null)
			{
				Shutdown();
			}
			else if (Target != null && Other.gameObject == Target.gameObject)
			{
				if (string.IsNullOrEmpty(HitSound) == false) 
				{
					AudioController.Play(HitSound);
				}

				// Target is cleared only when a handler was invoked; Shutdown runs either way, and
				// ShuttingDown then stops steering.
				if (EventHitTarget != null)
				{
					EventHitTarget(this, Target.gameObject);
				
					Target = null;
					RB.velocity = Vector3.zero;
				}

				Shutdown();
			}
		}
	}
	
	private void Shutdown()
	{
		if (ShuttingDown == false)
		{
			RB.velocity = Vector3.zero;
			ShuttingDown = true;
			StartCoroutine(EndOfLife());
		}
	}
	
	private IEnumerator EndOfLife()
	{
		ParticleSystem[] ParticleSystems = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem PS in ParticleSystems)
		{
			if (PS != null)
			{
				PS.Stop();
				PS.enableEmission = false;
			}
		}
		
		//Now wait for all our particle systems to finish.
		int NumAlive = 0;
		// Runs at least one frame; the break keeps NumAlive at 0 or 1, and the loop ends once no
		// captured system is alive.
		do
		{
			NumAlive = 0;
			foreach (ParticleSystem PS in ParticleSystems)
			{
				if (PS != null && PS.IsAlive() == true)
				{
					NumAlive++;
					break;
				}
			}
			yield return null;
		} while (NumAlive > 0);
		
		Destroy(gameObject);	
	}
}
