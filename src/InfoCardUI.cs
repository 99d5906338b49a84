/*
 * Runs an info card for an enemy, a spell or an inventory item. Start turns the card's enemy model
 * into a pure visual by stripping its particles, colliders, attack components and EnemyAI, wires
 * up the close and info buttons, and applies the lock state. The lock state (HasSeen) comes from
 * save data: seen enemy info, an unlocked spell, or a nonzero item count. While locked, the model
 * materials are painted black and the labels blanked, and the original label text is cached so it
 * can be restored later. OnEnable restarts the tweens, keeps the Animator running while time is
 * paused, and runs UpdateLock again one frame later.
 */
using UnityEngine;
using System.Collections;

public class InfoCardUI : MonoBehaviour
{
	public EnemyAI.EnemyType EnemyType;
	public string AnimToPlay;
	public bool IsSpellInfo;
	public int SpellID = -1;
	public InventoryItem InvItem;
	public bool DestroyParticlesOnStart = true;

	public GameObject ButtonClose;
	public GameObject ButtonInfo;
	public GameObject DescObj;
	public GameObject DetailsObj;
	public GameObject LockObj;
	public UILabel LabelName;
	public UILabel LabelDesc;

	public GameObject SpellBookObj;
	public GameObject DarkRuneObj;
	public GameObject SnowRuneObj;

	/// <summary>
	/// When true, DetailsObj is shown only once the subject is seen. When false, it stays visible
	/// but darkened while locked.
	/// </summary>
	public bool HideDetailsObjWhenLocked = false;
	/// <summary>
	/// Captured only while still empty, so the designer-set text survives the blanking done for
	/// locked cards.
	/// </summary>
	private string OriginalLabelName;
	private string OriginalLabelDesc;
	/// <summary>
	/// Gates the info button; written by UpdateLock.
	/// </summary>
	private bool HasSeen = false;
	
	void Start()
	{
		EnemyAI EnemyComp = GetComponentInChildren<EnemyAI>();
		if ( EnemyComp )
		{
			if ( DestroyParticlesOnStart )
			{
				// Each particle system is cleared first so no live particles linger, then the
				// component is destroyed at the end of the frame.
				ParticleSystem[] Particles = EnemyComp.gameObject.GetComponentsInChildren<ParticleSystem>();
				foreach ( ParticleSystem Particle in Particles )
				{
					if ( Particle )
					{
						Particle.Clear();
						GameObject.Destroy(Particle);
					}
				}
			}

			Collider[] Colliders = EnemyComp.gameObject.GetComponentsInChildren<Collider>();
			foreach ( Collider Child in Colliders )
			{
				Destroy(Child);
			}

			// SafeDestroy skips components that this enemy does not have.
			SafeDestroy( EnemyComp.GetComponent<AttackChainLightning>() );
			SafeDestroy( EnemyComp.GetComponent<AttackIceNova>() );
			SafeDestroy( EnemyComp.GetComponent<AttackNightShield>() );
			SafeDestroy( EnemyComp.GetComponent<AttackTornado>() );
			SafeDestroy( EnemyComp.GetComponent<PlaySoundDelayed>() );

			// EnemyAI is removed last because the lines above reach the other components through
			// it.
			GameObject.Destroy(EnemyComp);
		}

		if ( ButtonClose )
		{
			UIEventListener.Get(ButtonClose).onClick += OnButtonClick;
		}
		if ( ButtonInfo )
		{
			UIEventListener.Get(ButtonInfo).onClick += OnButtonClick;
		}

		UpdateLock();
	}

	void OnEnable()
	{
		// AnimToPlay names a bool parameter on the child Animator.
		if ( !string.IsNullOrEmpty(AnimToPlay) )
		{
			Animator CardAnimator = GetComponentInChildren<Animator>();
			if ( CardAnimator )
			{
				CardAnimator.SetBool( AnimToPlay, true );
			}
		}

		// Coroutines stop when the object is disabled, so both are started again on every enable.
		StartCoroutine( RealtimeAnim() );
		StartCoroutine( DelayedUpdateLock() );
		if ( DescObj )
		{
			if ( LabelName && string.IsNullOrEmpty(OriginalLabelName) )
			{
				OriginalLabelName = LabelName.text;
			}
			if ( LabelDesc && string.IsNullOrEmpty(OriginalLabelDesc) )
			{
				OriginalLabelDesc = LabelDesc.text;
			}

			Renderer[] Renderers = DescObj.GetComponentsInChildren<Renderer>();
			// DescObj locking depends only on EnemyType, so spell and item cards always show their
			// description unlocked.
			if ( EnemyType != EnemyAI.EnemyType.None && !GameSave.Instance.HasSeenEnemyInfo(EnemyType) )
			{
				foreach ( Renderer Child in Renderers )
				{
					foreach ( Material Mat in Child.materials )
					{
						// Reading Renderer.materials gives per-renderer material instances, so
						// darkening here does not touch shared assets. Materials without a _Color
						// property are switched to the Diffuse shader so a color can be set.
						if ( Mat.HasProperty("_Color") )
						{
							Mat.color = Color.black;
						}
						else
						{
							Mat.shader = Shader.Find("Diffuse");
							Mat.color = Color.black;
						}
					}
				}

				if ( LabelName )
				{
					LabelName.text = string.Empty;
				}
				if ( LabelDesc )
				{
					LabelDesc.text = string.Empty;
				}
				if ( LockObj )
				{
					LockObj.SetActive(true);
				}
			}
			else
			{
				foreach ( Renderer Child in Renderers )
				{
					foreach ( Material Mat in Child.materials )
					{
						Mat.color = Color.white;
					}
				}

				if ( LabelName )
				{
					LabelName.text = OriginalLabelName;
				}
				if ( LabelDesc )
				{
					LabelDesc.text = OriginalLabelDesc;
				}
				if ( LockObj )
				{
					LockObj.SetActive(false);
				}
			}
		}

		// Each tweener is reset and replayed forward so the card animates in on every enable.
		UITweener[] Twins = GetComponentsInChildren<UITweener>();
		foreach ( UITweener Child in Twins )
		{
			Child.Reset();
			Child.Play(true);
		}
    }

	/// <summary>
	/// Advances the Animator by real elapsed time, but only while Time.timeScale is 0, so the card
	/// keeps animating during a pause. At 60 fps each manual step is about 0.0167 s. The loop ends
	/// once this component is disabled or the Animator is gone.
	/// </summary>
	private IEnumerator RealtimeAnim()
	{
		float LastRealTime = Time.realtimeSinceStartup;

		Animator AnimComp = GetComponentInChildren<Animator>();
		while ( enabled && AnimComp )
		{
			yield return null;
		
			float RealDeltaTime = Time.realtimeSinceStartup - LastRealTime;
			LastRealTime = Time.realtimeSinceStartup;

			if ( Time.timeScale == 0.0f )
			{
				AnimComp.Update(RealDeltaTime);
			}
		}
	}

	private IEnumerator DelayedUpdateLock()
	{
		// UpdateLock runs again one frame after enable, in addition to the call from Start.
		yield return null;

		UpdateLock();
	}

	/// <summary>
	/// The checks have a fixed precedence: enemy type, then spell ID, then inventory item. A card
	/// with none of these counts as seen. SpellID is offset by one for the save lookup, so SpellID
	/// 3 checks unlock index 2.
	/// </summary>
	private void UpdateLock()
	{
		HasSeen = true;

		if ( EnemyType != EnemyAI.EnemyType.None )
		{
			HasSeen = GameSave.Instance.HasSeenEnemyInfo(EnemyType);
		}
		else if ( SpellID != -1 )
		{
			HasSeen = GameSave.Instance.IsSpellUnlocked(SpellID - 1);
		}
		else if ( InvItem )
		{
			HasSeen = GameSave.Instance.GetItemCount(InvItem) > 0;
		}

		if ( DetailsObj )
		{
			// DetailsObj is activated before collecting renderers because GetComponentsInChildren
			// skips inactive objects by default.
			DetailsObj.SetActive(true);
			Renderer[] Renderers = DetailsObj.GetComponentsInChildren<Renderer>();

			BoxCollider Collider = GetComponent<BoxCollider>();

			if ( LabelName && string.IsNullOrEmpty(OriginalLabelName) )
			{
				OriginalLabelName = LabelName.text;
			}
			if ( LabelDesc && string.IsNullOrEmpty(OriginalLabelDesc) )
			{
				OriginalLabelDesc = LabelDesc.text;
			}

			if ( HasSeen )
			{
				foreach ( Renderer Child in Renderers )
				{
					foreach ( Material Mat in Child.materials )
					{
						Mat.color = Color.white;
					}
				}

				if ( LabelName )
				{
					LabelName.text = OriginalLabelName;
				}
				if ( LabelDesc )
				{
					LabelDesc.text = OriginalLabelDesc;
				}
			}
			else
			{
				foreach ( Renderer Child in Renderers )
				{
					foreach ( Material Mat in Child.materials )
					{
						if ( Mat.HasProperty("_Color") )
						{
							Mat.color = Color.black;
						}
						else
						{
							Mat.shader = Shader.Find("Diffuse");
							Mat.color = Color.black;
						}
					}
				}

				if ( LabelName )
				{
					LabelName.text = string.Empty;
				}
				if ( LabelDesc )
				{
					LabelDesc.text = string.Empty;
				}
			}

            if ( HideDetailsObjWhenLocked )
            {
                // Runs after the recoloring, so the materials are already set correctly whenever
                // the object is shown again.
                DetailsObj.SetActive(HasSeen);
            }
        }

		if ( LockObj )
		{
			LockObj.SetActive(!HasSeen);
		}
	}

	void OnButtonClick(GameObject GameObj)
	{
		if ( GameObj == ButtonClose )
		{
			gameObject.SetActive(false);
		}
		else if ( GameObj == ButtonInfo && DescObj && HasSeen )
		{
			DescObj.SetActive(true);
		}
	}

	private void SafeDestroy( Object Obj )
	{
		if ( Obj )
		{
			GameObject.Destroy(Obj);
		}
	}

	/// <summary>
	/// Spell IDs 5 and 7 show their rune models. Any other spell shows the spell book using that
	/// spell's material. A null spell changes nothing, labels included.
	/// </summary>
	public void SetSpellInfo( Spell InSpell )
	{
		if ( InSpell )
		{
			if ( InSpell.SpellID == 5 )
			{
				DarkRuneObj.SetActive(true);
				SnowRuneObj.SetActive(false);
				SpellBookObj.SetActive(false);
			}
			else if ( InSpell.SpellID == 7 )
			{
				DarkRuneObj.SetActive(false);
				SnowRuneObj.SetActive(true);
				SpellBookObj.SetActive(false);
			}
			else
			{
				DarkRuneObj.SetActive(false);
				SnowRuneObj.SetActive(false);
				SpellBookObj.SetActive(true);
				Renderer SpellMesh = SpellBookObj.GetComponentInChildren<Renderer>();
				if ( SpellMesh )
				{
					SpellMesh.material = InSpell.ModelMaterial;
				}
			}

			LabelName.text = InSpell.SpellName;
			LabelDesc.text = InSpell.SpellDesc;
		}
	}
}
