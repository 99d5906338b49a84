/*
 * Drives a cannon that either launches a Gryphon at a bomb location or fires a projectile at an
 * enemy, dealing splash damage where the projectile lands. On Start the cannon adds itself to the
 * game's cannon list and hides. Launch and ShootAt mark it as the game's active cannon and run a
 * coroutine that sets an animator flag, waits 1.167 seconds, fires, then waits for the animator to
 * return to its Idle state before hiding again. The active-cannon slot is cleared only if no other
 * cannon has taken it in the meantime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Cannon : MonoBehaviour
{
	public Transform AimTransform;
	public GameObject FireEffect;
	public string CannonFireSoundID = "CannonFire";
	public string CannonHitSoundID = "CannonHit";
	public string CastleDoorAnim;
	public GameObject CannonBallPrefab;
	public GameObject CannonBallDamagePrefab;

	private Animator AnimComp;
		
	// Use this for initialization
	void Awake ()
	{
		AnimComp = GetComponent<Animator>();
	}
	
	void Start()
	{
		Game.Instance.Cannons.Add(this);
		gameObject.SetActive(false);
	}
	
	public void Launch(Gryphon Gryphon, BiscuitBombLoc BombLoc)
	{
		Game.Instance.ActiveCannon = this;
		StartCoroutine(DoLaunch(Gryphon, BombLoc));
	}
	
	private IEnumerator DoLaunch(Gryphon Gryphon, BiscuitBombLoc BombLoc)
	{
		if (Gryphon && Gryphon.OpenSound)
		{
			AudioController.Play(Gryphon.OpenSound.name, AimTransform);
		}

		if (AnimComp)
		{
			AnimComp.SetBool("Launch", true);
		}
		
		yield return new WaitForSeconds(1.167f);
		
		if (AnimComp)
		{
			AnimComp.SetBool("Launch", false);
		}
		if (FireEffect)
		{
			FireEffect.SetActive(false);
			FireEffect.SetActive(true);
		}
		if (Gryphon)
		{
			// The gryphon starts one unit ahead of the aim point along the aim direction.
			Vector3 LaunchPos = AimTransform.position + (AimTransform.forward.normalized);
			Gryphon.Target = BombLoc.gameObject;
			// Turning the object off and on makes its enable-time setup run again before Launch is
			// called.
			Gryphon.gameObject.SetActive(false);
			Gryphon.gameObject.SetActive(true);
			Gryphon.Launch(LaunchPos, AimTransform.rotation);
		}
		
		while (AnimComp && !AnimComp.GetCurrentAnimatorStateInfo(0).IsName("BaseLayer.Idle"))
		{
			yield return null;
		}
		
		if (FireEffect)
		{
			FireEffect.SetActive(false);
		}

		if (Game.Instance.ActiveCannon == this)
		{
			Game.Instance.ActiveCannon = null;
		}
		gameObject.SetActive(false);
	}
		
	public void ShootAt(EnemyAI Enemy)
	{		
		Game.Instance.ActiveCannon = this;
		StartCoroutine(DoShootAt(Enemy));
	}
	/// <summary>
	/// Without an Animator no ball is fired; the cannon just clears its active slot and hides.
	/// </summary>
	private IEnumerator DoShootAt(EnemyAI Enemy)
	{
		if (AnimComp)
		{
			AnimComp.SetBool("Shoot", true);
			
			if (!string.IsNullOrEmpty(CannonFireSoundID))
			{
				AudioController.Play(CannonFireSoundID, transform);
			}
		
			yield return new WaitForSeconds(1.167f);
			
			AnimComp.SetBool("Shoot", false);
			if (FireEffect)
			{
				FireEffect.SetActive(false);
				FireEffect.SetActive(true);
			}
			
			if (CannonBallPrefab && Enemy)
			{
				Vector3 SpawnPos = AimTransform.position + AimTransform.forward.normalized;
				GameObject Spawned = Instantiate(CannonBallPrefab, SpawnPos, Quaternion.identity) as GameObject;
				if (Spawned)
				{
					Projectile Proj = Spawned.GetComponent<Projectile>();
					if (Proj)
					{
						// Subscribing to the projectile's hit event is what makes the splash
						// damage below happen where the ball lands.
						Proj.EventHitTarget += CannonHitTarget;
						Proj.InitProjectile(AimTransform.forward.normalized, Enemy.transform);
					}
				}
			}
			
			while (!AnimComp.GetCurrentAnimatorStateInfo(0).IsName("BaseLayer.Idle"))
			{
				yield return null;
			}
			
			if (FireEffect)
			{
				FireEffect.SetActive(false);
			}
		}
		if (Game.Instance.ActiveCannon == this)
		{
			Game.Instance.ActiveCannon = null;
		}
		gameObject.SetActive(false);
	}
	
	private void CannonHitTarget(Projectile Proj, GameObject Target)
	{
		if (Target)
		{
			if (!string.IsNullOrEmpty(CannonHitSoundID))
			{
				AudioController.Play(CannonHitSoundID, Target.transform);
			}
			
			if (CannonBallDamagePrefab)
			{
				Instantiate(CannonBallDamagePrefab, Target.transform.position, Target.transform.rotation);
			}
			
			float ExtraDamage = Game.Instance.GetStatValue(BuffStat.DamagePct) + Game.Instance.GetStatValue(BuffStat.DamageCastlePct);
			
			float MinD = Game.Instance.Settings.CastleCannonDamageMin * (1.0f + ExtraDamage);
			float MaxD = Game.Instance.Settings.CastleCannonDamageMax * (1.0f + ExtraDamage);
			float DamageRadius = Game.Instance.Settings.CastleCannonDamageRadius;
			
			EnemyAI[] Enemies = FindObjectsOfType(typeof(EnemyAI)) as EnemyAI[];
			foreach (EnemyAI E in Enemies)
			{
				float Dist = Vector3.Distance(E.transform.position, Target.transform.position);
				if (Dist <= DamageRadius)
				{
					// Damage falls linearly from MaxD at the impact point to MinD at the edge of
					// the radius. With minimum 10, maximum 30, a 50% bonus and radius 5, an enemy
					// 2.5 away takes Lerp(45, 15, 0.5) = 30.
					float FinalDamage = Mathf.Lerp(MaxD, MinD, Dist / DamageRadius);
					if (E.CanTakeDamage)
					{
						E.SendMessage("TakeDamage", Game.MakeDamageInfo(Mathf.RoundToInt(FinalDamage), this, Game.DeathType.Fall));
					}
				}
			}
		}
	}
}
