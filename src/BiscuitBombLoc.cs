/*
 * A bomb placement spot that registers with the game and starts hidden. It counts enemies inside
 * its trigger, hiding its children and ignoring taps while any are present; CanSelect additionally
 * requires that no bomb occupies it.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class BiscuitBombLoc : MonoBehaviour
{
	public Spline Path;
	public Cannon LaunchCannon;
	public GameObject Bomb { get; set; }

	private int TouchingEnemies;

	void Start()
	{
		Game.Instance.BombLocations.Add(this);
		// Deactivated after registering, so the game holds references to spots that are currently
		// hidden.
		this.gameObject.SetActive(false);
	}

	void OnEnable()
	{
		TouchingEnemies = 0;
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(true);
		}
	}

	// message sent by active rigidbody (touchscript tap listener).
	public void OnInputTouched()
	{
		if (TouchingEnemies == 0)
		{
			Game.Instance.OnBombLocSelected(this);
		}
	}

	void OnTriggerEnter(Collider Other)
	{
		EnemyAI enemy = Other.GetComponent<EnemyAI>();
		if(enemy)
		{
			if (TouchingEnemies == 0)
			{
				foreach (Transform child in transform)
				{
					child.gameObject.SetActive(false);
				}
			}
			
			TouchingEnemies++;
		}
	}
	
	void OnTriggerExit(Collider Other)
	{
		EnemyAI enemy = Other.GetComponent<EnemyAI>();
		if(enemy)
		{
			// Each enemy collider adds and removes one, so the children reappear only when the
			// last one leaves.
			TouchingEnemies--;
			
			if (TouchingEnemies == 0)
			{
				foreach (Transform child in transform)
				{
					child.gameObject.SetActive(true);
				}
			}
		}
	}

	public bool CanSelect()
	{
		return (TouchingEnemies == 0) && (Bomb == null);
	}
}
