/*
 * A tappable bomb that, when the game allows target selection, deals one burst of buffed damage to
 * every enemy and destructable within a radius, spawns a fire prefab, hides its mesh and destroys
 * itself once its particles finish. TakeDamage goes through the same touch handler, so an attack
 * on the bomb also detonates it. Enemies entering its trigger get a highlight shader, and exiting
 * swaps back the saved shader. Detonating frees its BombLoc so that spot can take a new bomb.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(SphereCollider))]
public class BiscuitBomb : MonoBehaviour 
{
	public float Damage;
	public float DamageRadius;
	/// <summary>
	/// Set true in Explode and never reset afterwards, so repeated taps or hits cannot detonate
	/// twice.
	/// </summary>
	public bool Exploded { get; private set; }
	public GameObject DamageEffect;
	public GameObject MeshObject;

	public GameObject BiscuitBombFirePrefab;

	public BiscuitBombLoc BombLoc;

	public Shader InRangeShader;
	public Color InRangeColor;
	/// <summary>
	/// Single field overwritten by each highlighted mesh, so with several enemies in range every
	/// exit restores the shader saved last.
	/// </summary>
	private Shader OriginalShader;

	void Start()
	{
		Exploded = false;
	}

	void OnInputTouched()
	{
		if (Game.Instance.CanSelectTargets)
		{
			Explode();
		}
	}

	public void TakeDamage(Game.DamageInfo Info)
	{
		OnInputTouched();
	}

	void Explode()
	{
		int numKilled = 0;
		if (!Exploded)
		{
			Exploded = true;
			
			// Clears the location only if it still points at this bomb, leaving a location that
			// already holds a different bomb untouched.
			if (BombLoc && BombLoc.Bomb == this.gameObject)
			{
				BombLoc.Bomb = null;
				BombLoc = null;
			}

			Vector3 ExplosionOrigin = transform.position;
			// The squared radius lets the range test use sqrMagnitude without a square root; a
			// radius of 4 gives 16, so an enemy 3 units away (9) is hit.
			float DamageRadiusSqr = DamageRadius * DamageRadius;

			float DamagePct = 0.0f;
			DamagePct += Game.Instance.GetStatValue(BuffStat.DamagePct);
			// The local shadows the field, so this.Damage is the base value; base 10 with a 0.25
			// stat gives RoundToInt(12.5), which Unity rounds to the even value 12.
			int Damage = Mathf.RoundToInt(this.Damage * (1.0f + DamagePct));
			EnemyAI[] Enemies = (EnemyAI[])GameObject.FindObjectsOfType(typeof(EnemyAI));
			foreach (EnemyAI Enemy in Enemies)
			{
				if (Enemy)
				{
					float Dist = (ExplosionOrigin - Enemy.transform.position).sqrMagnitude;
					if (Dist < DamageRadiusSqr)
					{
						Enemy.TakeDamage(Game.MakeDamageInfo(
							Damage, this, Game.DeathType.Fall));
						// Health is read after the hit, so three or more enemies in range at or
						// below zero unlock the achievement.
						if(Enemy.Health <= 0)
						{
							numKilled++;
						}
					}
				}
			}
			if(numKilled >= 3)
			{
				Wizards.Achievement.SetStatus("wizards.achv.sitdigboom",1);
			}

			Destructable[] Destructables = (Destructable[])GameObject.FindObjectsOfType(typeof(Destructable));
			foreach (Destructable Destructable in Destructables)
			{
				if (Destructable)
				{
					float Dist = (ExplosionOrigin - Destructable.transform.position).sqrMagnitude;
					if (Dist < DamageRadiusSqr)
					{
						Destructable.TakeDamage(Game.MakeDamageInfo(
							Damage, this, Game.DeathType.Fall));
					}
				}
			}
			if (BiscuitBombFirePrefab)
			{
				GameObject Fire = (GameObject)Instantiate(BiscuitBombFirePrefab);
				Fire.transform.position = transform.position;
			}

			// Stopped before DamageEffect is activated, and GetComponentsInChildren skips inactive
			// objects, so any systems under that effect are not stopped.
			StopAllParticles();
			if (MeshObject)
			{
				MeshObject.SetActive(false);
			}

			if (DamageEffect)
			{
				DamageEffect.SetActive(true);
			}

			StartCoroutine(EndOfLife());
		}
	}

	void StopAllParticles()
	{
		ParticleSystem[] Particles = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem PS in Particles)
		{
			if (PS)
			{
				PS.Stop();
				PS.enableEmission = false;
			}
		}
	}

	IEnumerator EndOfLife()
	{
		yield return null; // Wait a frame
		// Collected after DamageEffect is active, so its systems are included in the alive check.
		ParticleSystem[] ParticleSystems = GetComponentsInChildren<ParticleSystem>();

		int NumAlive = 0;
		// Polls one frame at a time until no system reports IsAlive; the break stops at the first
		// live one because one is enough to keep waiting.
		do
		{
			NumAlive = 0;
			foreach (ParticleSystem PS in ParticleSystems)
			{
				if (PS && PS.IsAlive())
				{
					NumAlive++;
					break;
				}
			}
			yield return null;
		} while (NumAlive > 0);

		Destroy(gameObject);
	}

	void OnTriggerEnter(Collider Other)
	{
		EnemyAI Enemy = Other.GetComponent<EnemyAI>();
		if (Enemy)
		{
			List<SkinnedMeshRenderer> EnemyMeshes = new List<SkinnedMeshRenderer>(Other.GetComponentsInChildren<SkinnedMeshRenderer>());
			foreach (SkinnedMeshRenderer Mesh in EnemyMeshes)
			{
				if (Mesh)
				{
					OriginalShader = Mesh.material.shader;

					Mesh.material.shader = InRangeShader;
					Mesh.material.SetColor("_TintColor",InRangeColor);
					Mesh.material.SetColor("_OutlineColor",Color.white);
					Mesh.material.SetFloat("_Outline",0.0f);
				}
			}
		}
	}
	void OnTriggerExit(Collider Other)
	{
		EnemyAI Enemy = Other.GetComponent<EnemyAI>();
		if (Enemy)
		{

			List<SkinnedMeshRenderer> EnemyMeshes = new List<SkinnedMeshRenderer>(Other.GetComponentsInChildren<SkinnedMeshRenderer>());
			foreach (SkinnedMeshRenderer Mesh in EnemyMeshes)
			{
				if (Mesh)
				{
					Mesh.material.shader = OriginalShader;
				}
			}
		}
	}
	
}
