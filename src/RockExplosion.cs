/*
 * Damages enemies and destructible objects that touch its trigger, with damage falling off by
 * distance. It plays a random explosion clip at a random pitch, then removes itself in two timed
 * stages. Start launches two independent coroutines. One strips the rigidbody and collider after
 * DamageDuration, which ends further trigger hits. The other fades the child renderers and then
 * destroys the object. HitPlayer applies the same falloff to the player when another component
 * calls it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RockExplosion : MonoBehaviour {

	public float MinDamage;
	public float MaxDamage;
	public float DamageRadius;
	public float FadeOutAfter;
	public float FadeOutDuration;
	public float DamageDuration;
	private List<Renderer> ObjList;

	AudioSource AudioList;
	public List<AudioClip> ExplosionSounds;
	public EnemyAI Instigator;
	// Use this for initialization
	void Start () {
		ObjList = new List<Renderer>(GetComponentsInChildren<Renderer>() );
		StartCoroutine(FadeObjectsOut());
		StartCoroutine( DestroyCollider() );
		

		//PLAy Sound
		
		gameObject.audio.pitch = Random.Range (0.5f, 1.5f);
		// The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
		// Count-1. An empty list throws here.
		audio.PlayOneShot(ExplosionSounds[Random.Range(0,ExplosionSounds.Count)]);
	} 

	public void OnTriggerEnter(Collider MrTouchey)
	{

		EnemyAI EnemyRef = MrTouchey.GetComponent<EnemyAI>();
		// The instigating enemy gets no damage as an enemy. It falls through to the else branch,
		// where it is checked for a Destructable like any non-enemy.
		if(EnemyRef && Instigator != EnemyRef)
		{
						float dist = Vector3.Distance(transform.position, EnemyRef.transform.position);
						// Lerp clamps its fraction to 0..1, so damage runs from MaxDamage at the
						// center to MinDamage at DamageRadius and beyond. For example, Max 50, Min
						// 10, radius 10 and distance 5 give 30, which is then truncated to an int.
						float damage = Mathf.Lerp(MaxDamage, MinDamage, dist / DamageRadius);
			EnemyRef.TakeDamage(Game.MakeDamageInfo((int)damage, this, Game.DeathType.Fall));
		}
		else
		{

			Destructable DestructableRef = MrTouchey.GetComponent<Destructable>();
			if(DestructableRef)
			{
				float dist = Vector3.Distance(transform.position, DestructableRef.transform.position);
				float damage = Mathf.Lerp(MaxDamage, MinDamage, dist / DamageRadius);
				DestructableRef.TakeDamage(Game.MakeDamageInfo((int)damage, this,  Game.DeathType.Fall));
				Destroy(DestructableRef.rigidbody);
			}
		}
	}
	public void HitPlayer()
	{
		float dist = Vector3.Distance(transform.position, 
		                              Game.Instance.PlayerObject.transform.position);
		float damage = Mathf.Lerp(MaxDamage, MinDamage, dist / DamageRadius);
		Game.Instance.PlayerTakeDamage(Game.MakeDamageInfo((int)damage, this,
		               Game.DeathType.Fall), false);
		print (damage);
	}
	/// <summary>
	/// Removing the physics components after DamageDuration stops OnTriggerEnter, which bounds how
	/// long the explosion can hurt.
	/// </summary>
	IEnumerator DestroyCollider()
	{
		yield return new WaitForSeconds(DamageDuration);
		Destroy(gameObject.rigidbody);
		Destroy(gameObject.collider);
	}
	IEnumerator FadeObjectsOut()
	{
		yield return new WaitForSeconds(FadeOutAfter);

		float Delay = FadeOutDuration;
		float Alpha = 1.0f;
		while(Delay > 0)
		{
			// Alpha tracks the remaining time: with FadeOutDuration 2 and 0.5 s left it is 0.25.
			// Only enabled renderers whose material has _Color are touched, and ren.material gives
			// each renderer its own material instance.
			Alpha = Delay / FadeOutDuration;
			foreach(Renderer ren in ObjList)
			{
				if(ren.enabled == true &&  ren.material.HasProperty("_Color"))
				{
					Color TempColor = ren.material.color;
					TempColor.a = Alpha;
					ren.material.color = TempColor;
				}
			}
			Delay -= Time.deltaTime;
			// Clamping to zero ends the loop at the next check, so the last alpha written is small
			// but above zero before the object is destroyed.
			if(Delay < 0) { Delay = 0; }
			yield return 0;

		}
		Destroy(gameObject);
	}
}
