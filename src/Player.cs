using UnityEngine;
using System.Collections; //For Arrays.

public class Player : MonoBehaviour
{
	public GameObject ManaBallObject = null;
	public GameObject SummonEffectStart = null;
	public GameObject SummonEffectEnd = null;
	public GameObject SummonEffectBeam = null;
	public GameObject SummonEffectRune = null;
	public GameObject SummonEffectLorlanix = null;
	public GameObject LevelUpEffect = null;
	public ParticleSystem KillStreakEffect = null;
	public GameObject EnragePrefab = null;
	public AudioClip SummonSound = null;
	
	public float RotSpeed = 90.0f;
	public WeaponReference[] Wands = null;

	/// <summary>
	/// Update turns toward this at RotSpeed degrees per second, so at 90 a 180-degree turn takes 2
	/// seconds.
	/// </summary>
	public Quaternion DesiredRotation
	{
		get;
		set;
	}

	private void Start ()
	{
		DesiredRotation = transform.rotation;
		Game.Instance.PlayerObject = gameObject;
		Game.Instance.ManaBallObject = ManaBallObject;
		Game.Instance.SummonEffectStart = SummonEffectStart;
		Game.Instance.SummonEffectEnd = SummonEffectEnd;
		Game.Instance.SummonEffectBeam = SummonEffectBeam;
		Game.Instance.EnragePrefab = EnragePrefab;
		
		StartCoroutine(AdjustPosition());
		
		StartCoroutine(StartCharge());
	}

	// Update is called once per frame
	private void Update()
	{
		if (transform.rotation != DesiredRotation)
		{
			transform.rotation = Quaternion.RotateTowards(transform.rotation, DesiredRotation, RotSpeed * Time.deltaTime);
		}
	}
	
	/// <summary>
	/// Polls each frame until CastleObject has a Castle, then sits under it at LorlanixOffset
	/// height. Without a castle this never ends.
	/// </summary>
	private IEnumerator AdjustPosition()
	{
		//Wait for our castle height.
		bool Adjusted = false;
		while (Adjusted == false)
		{
			yield return null;
			
			//Adjust us so we're somewhat centered on the castle.
			Castle CastleComp = (Game.Instance.CastleObject != null) ? Game.Instance.CastleObject.GetComponentInChildren<Castle>() : null;
			if (CastleComp != null)
			{
				transform.parent = Game.Instance.CastleObject.transform;
				transform.localPosition = new Vector3(0.0f, CastleComp.LorlanixOffset, 0.0f);
				Adjusted = true;
			}
		}
	}
	
	private IEnumerator StartCharge()
	{
		//Give the game time to initialize.
		yield return new WaitForSeconds(0.1f);
		
		AnimatorEx AnimComp = GetComponent<AnimatorEx>();
		if (AnimComp != null)
		{
			AnimComp.CycleBool("Charge");
		}				
	}
	
	public void TakeDamage(Game.DamageInfo Info)
	{
		Game.Instance.PlayerTakeDamage(Info, false);
	}
	
	private void ShowWand()
	{
		//Show our wand based off our weapon.
		Weapon CurWep = Game.Instance.WeaponManager.EquippedWeapon.Weapon;
		// With no equipped weapon nothing changes. Otherwise only wands whose prefab UID matches
		// stay active.
		for (int ii = 0; CurWep != null && ii < Wands.Length; ii++)
		{
			if (Wands[ii] != null)
			{
				Wands[ii].gameObject.SetActive(Wands[ii].WeaponPrefab.UID == CurWep.UID);	
			}
		}
	}

	private void HideWand()
	{
		//Disable all our wands.
		for (int ii = 0; ii < Wands.Length; ii++)
		{
			if (Wands[ii] != null)
			{
				Wands[ii].gameObject.SetActive(false);
			}
		}
	}
}
