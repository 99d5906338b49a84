/*
 * Holds one spell's configuration and runtime state: cooldown and interrupt timers, cast
 * statistics, and gesture byte patterns built in Awake. CastSpell requires a target (or
 * CastNoTarget) and no active interrupt. It then broadcasts OnSpellCast to every component on this
 * GameObject, starts the cooldown, and plays the animation, sound and cast effects. Finally it
 * either launches a projectile whose hit event applies damage, or schedules an impact effect and a
 * delayed damage coroutine. Update counts both timers down each frame. Cooldown and damage buffs
 * apply only after SetCaster has marked a player caster, and Game.Instance supplies the global
 * cooldown, stat values and player object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Spell : MonoBehaviour {
    public int SlotID { get; set; }
    public int OverrideSpellID = -1;
    /// <summary>
    /// Resolves to SpellID unless OverrideSpellID holds something other than -1.
    /// </summary>
    public int SpellKey { get { return OverrideSpellID == -1 ? SpellID : OverrideSpellID; } }
    public int CastCount { get; set; }
    public bool UnlockFinished { get; set; }

    /// <summary>
    /// True while the timer set by OnInterrupt is still running; CastSpell, DoSpellDamage and
    /// projectile hits all check it.
    /// </summary>
    public bool Interrupted { get { return InterruptTimer > 0.0f; } }
    public bool IsSpellAOE { get { return SpellRadius != 0.0f; } }
    public bool IsFireWall { get { return SpellID == 6; } }
    /// <summary>
    /// While NoCooldownDuration is active the spell reads as ready. Otherwise, if the global
    /// cooldown has more time left than this spell's own timer, the global fraction is reported.
    /// Example: CooldownDuration 0.5 with a 0.8 player multiplier gives a 0.4 s full duration, so a
    /// timer of 0.2 reports 0.5.
    /// </summary>
    public float CooldownPct { get {
            if(Game.Instance.NoCooldownDuration > 0.0f) {
                return 0.0f;
            }

            if(Game.Instance.GlobalCooldown > CooldownTimer) {
                return Game.Instance.GlobalCooldown / Game.Instance.GlobalCooldownDuration;
            }

            return CooldownTimer / (CooldownDuration * CooldownBuffMult);
        } }
    /// <summary>
    /// Game's cooldown multiplier affects only spells whose caster SetCaster identified as the
    /// player; all others use 1.
    /// </summary>
    private float CooldownBuffMult { get { return IsPlayerCaster ? Game.Instance.CooldownDurationMult : 1.0f; } }
    public float SpellCooldownTimer { get { return CooldownTimer; } }

    public int StatCast { get; set; }
    public int StatQueued { get; set; }
    public int StatCD { get; set; }
    public int StatOOM { get; set; }

	public int SpellID;
	public string SpellName;
	public string SpellDesc;
	public string SpellCastSound;
	public string SpellGestureSound;
	public int SpellGestureMaxError;
	public List<string> SpellGestureList = new List<string>();
	public int GestureErrorDel = 1;
	public int GestureErrorIns = 1;
	public int GestureErrorSub = 1;
	public string SpellStrokeIcon;
	public string SpellBookIcon;
	public string SpellBookInSlotIcon;
	public string SpellBookOutlineIcon;
	public string AnimName;
	public string AnimEndName;
	public bool IsChannelSpell;
	public int ManaCost;
	/// <summary>
	/// Seconds left on this spell's own cooldown; zero means ready, and only TriggerCooldown raises
	/// it above zero.
	/// </summary>
	private float CooldownTimer = 0.0f;
	public float CooldownDuration = 0.5f;
    public float SpellDamage = 0.0f;
    public float SpellDamageAOEMin = 0.0f;
    public float SpellDamageDelay = 0.0f;
    public float SpellProjectileDelay = 0.0f;
    public float SpellRadius = 0.0f;
	public GameObject SpellEffectPrefab;
	public GameObject SpellCastEffect;
    public GameObject SpellProjectileEffect;
	public GameObject SpellImpactEffect;
    public GameObject SpellCastleImpactEffect;
	public bool CastNoTarget;
    public Game.DeathType DeathStyle;

    /// <summary>
    /// Seconds left in the current interrupt; each OnInterrupt call replaces it rather than
    /// extending it.
    /// </summary>
    private float InterruptTimer = 0.0f;
    private bool IsPlayerCaster;

	/// <summary>
	/// Filled in Awake with two patterns per non-empty SpellGestureList entry, one for each flag
	/// value passed to GestureFromString, so three non-empty strings give six patterns.
	/// </summary>
	[HideInInspector]
	public List<byte[]> GestureList = new List<byte[]>();

    //loot drop
    public GameObject DropPrefab;
    public Material ModelMaterial;


    void Awake() {
        SlotID = -1;

        foreach(string gesture in SpellGestureList) {
            if(!string.IsNullOrEmpty(gesture)) {
                GestureList.Add(SpellGesture.GestureFromString(gesture, false));
                GestureList.Add(SpellGesture.GestureFromString(gesture, true));
            }
        }

        UnlockFinished = false;
        ResetStats();
    }
	
	void Update () {
		if(CooldownTimer > 0.0f) {
			// The timer counts down to zero from the buffed duration set by TriggerCooldown.
			CooldownTimer = Mathf.Max(CooldownTimer - Time.deltaTime, 0.0f);
		}

        if(InterruptTimer > 0.0f) {
            InterruptTimer = Mathf.Max(0.0f, InterruptTimer - Time.deltaTime);

            // Residue below 0.01 s is snapped to zero so the interrupt ends on this frame.
            if(InterruptTimer < 0.01f) {
                InterruptTimer = 0.0f;
            }
        }
	}

    public void SetCaster(GameObject GameObj) {
        // A null caster, or one with no Player component on itself or its children, makes the
        // spell use unbuffed cooldown and damage.
        IsPlayerCaster = GameObj != null && GameObj.GetComponentInChildren<Player>() != null;
    }

    public void ResetStats() {
        StatCast = 0;
        StatQueued = 0;
        StatCD = 0;
        StatOOM = 0;
    }

	public void TriggerCooldown() {
		// While the global cooldown is running no per-spell timer is set, so CooldownPct reports
		// the global fraction instead.
		if(Game.Instance.GlobalCooldown <= 0.0f) {
			CooldownTimer = CooldownDuration * CooldownBuffMult;
		}
	}

    public void CastSpell(GameObject Caster, GameObject Target) {
        AnimatorEx AnimState = Caster != null ? Caster.GetComponent<AnimatorEx>() : null;

        // Without a target a targeted spell does nothing, and an interrupted spell returns before
        // counting the cast or starting the cooldown.
        if((Target != null) || CastNoTarget) {
            if(Interrupted) {
                return;
            }

            StatCast++;
            CastCount++;

            // Effect components such as SpellChainLightning receive the caster for no-target
            // spells and the target otherwise; the empty OnSpellCast below makes Spell itself a
            // receiver too.
            SendMessage("OnSpellCast", CastNoTarget ? Caster : Target, SendMessageOptions.DontRequireReceiver);

            TriggerCooldown();

            if(AnimState) {
                AnimState.CycleBool(AnimName);
            }

            if(!string.IsNullOrEmpty(SpellCastSound)) {
                AudioController.Play(SpellCastSound, transform);
            }

            PlayCastEffects();

            // Projectile spells take their damage from OnProjectileHitTarget. Otherwise the impact
            // effect starts 0.2 s before the damage lands, or at once if SpellDamageDelay is 0.2
            // or less.
            if(Target != null) {
                if(SpellProjectileEffect != null) {
                    StartCoroutine(PlayProjectileEffects(Caster, Target, SpellProjectileDelay));
                }
                else {
                    StartCoroutine(PlayImpactEffectsDelay(Target, SpellDamageDelay - 0.2f));

                    if(SpellDamage > 0.0f) {
                        StartCoroutine(DoSpellDamage(Target));
                    }
                }
            }

            if(IsChannelSpell) {
                Game.Instance.ChannelSpell = this;
            }
        }
    }

    void OnSpellCast(GameObject Target) {}

    /// <summary>
    /// Adds the player's damage percentages plus the value of the first SpellCast-proc spell-damage
    /// buff whose TryProc succeeds; at most one such buff adds per call. Example: 20 base with
    /// stats of 0.1 and 0.15 gives round(20 × 1.25) = 25.
    /// </summary>
    int GetSpellDamage() {
        float DamageMod = 0.0f;

        if(IsPlayerCaster) {
            DamageMod += Game.Instance.GetStatValue(BuffStat.DamagePct);
            DamageMod += Game.Instance.GetStatValue(BuffStat.DamageSpellPct);

            IEnumerable<BuffInfo> DamageMods = Game.Instance.ActiveBuffList.Where(Buff => Buff.ProcType == BuffProc.SpellCast && Buff.StatType == BuffStat.DamageSpellPct);

            foreach(BuffInfo DamageMod2 in DamageMods) {
                if(DamageMod2.TryProc()) {
                    DamageMod += DamageMod2.StatValue;
                    break;
                }
            }
        }

        return Mathf.RoundToInt(SpellDamage * (1.0f + DamageMod));
    }

    IEnumerator DoSpellDamage(GameObject Target) {
        // An interrupt at the start skips the wait; the Interrupted checks below then decide
        // whether any damage is sent.
        if(!Interrupted) {
            yield return new WaitForSeconds(SpellDamageDelay);
        }

        int ModDamage = GetSpellDamage();

        // For these two IDs the buffed figure is replaced by base damage times Game's fire
        // modifier, rounded up: 10 × 1.25 = 12.5 gives 13.
        if(SpellID == 5 || SpellID == /*Fire wall*/ 6) {
            ModDamage = (int)Mathf.Ceil(SpellDamage * Game.Instance.FireDamageMod);
        }

        // Area damage applies unless the target is the player object. Enemies within SpellRadius
        // take damage falling linearly from ModDamage at the centre to SpellDamageAOEMin at the
        // edge, truncated to int: 30 and 10 over radius 4 at distance 2 gives 20.
        if(IsSpellAOE && Target != Game.Instance.PlayerObject) {
            EnemyAI[] AllTargets = FindObjectsOfType(typeof(EnemyAI)) as EnemyAI[];

            foreach(EnemyAI Targ in AllTargets) {
                float Dist = Vector3.Distance(Targ.transform.position, Target.transform.position);

                if(Dist <= SpellRadius) {
                    float Damage = Mathf.Lerp(ModDamage, SpellDamageAOEMin, Dist / SpellRadius);

                    if(Targ.CanTakeDamage && !Interrupted) {
                        Targ.SendMessage("TakeDamage", Game.MakeDamageInfo((int)Damage, this, Game.DeathType.Fall));
                    }
                }
            }

            if(!Interrupted) {
                // Destructables in range take the full ModDamage with no falloff.
                Destructable[] AllDestr = FindObjectsOfType(typeof(Destructable)) as Destructable[];

                foreach(Destructable Targ in AllDestr) {
                    float Dist = Vector3.Distance(Targ.transform.position, Target.transform.position);

                    if(Dist <= SpellRadius) {
                        Targ.TakeDamage(Game.MakeDamageInfo(ModDamage, this, Game.DeathType.Fall));
                    }
                }
            }
        }
        else {
            if(!Interrupted) {
                Target.SendMessage("TakeDamage", Game.MakeDamageInfo(ModDamage, this, Game.DeathType.Fall));
            }
        }
    }

	void PlayCastEffects() {
		if(SpellCastEffect != null) {
            // A cast effect already inside the player's hierarchy is restarted by toggling it off
            // and on; otherwise a copy is spawned at the player's origin.
            if(SpellCastEffect.transform.IsChildOf(Game.Instance.PlayerObject.transform)) {
                SpellCastEffect.SetActive(false);
                SpellCastEffect.SetActive(true);
            }
            else {
			    GameObject SpawnedEffect = Instantiate(SpellCastEffect) as GameObject;

			    if(SpawnedEffect) {
				    SpawnedEffect.transform.parent = Game.Instance.PlayerObject.transform;
				    SpawnedEffect.transform.localPosition = Vector3.zero;
			    }
            }
		}
	}

    IEnumerator PlayProjectileEffects(GameObject Caster, GameObject Target, float Delay) {
        if(SpellProjectileEffect != null) {
            if(Delay > 0.0f) {
                yield return new WaitForSeconds(Delay);
            }

            // Spawns at the caster's position and rotation once the optional delay has passed.
            Vector3 SpawnPos = Caster.transform.position;
            Quaternion SpawnRot = Caster.transform.rotation;

            GameObject Spawned = Instantiate(SpellProjectileEffect, SpawnPos, SpawnRot) as GameObject;

            if(Spawned) {
                Projectile Proj = Spawned.GetComponentInChildren<Projectile>();

                if(Proj) {
                    // When the Projectile sits on a child, it is detached and the spawned wrapper
                    // destroyed, leaving only the projectile.
                    if(Proj.transform != Spawned.transform) {
                        Proj.transform.parent = null;
                        Destroy(Spawned);
                    }

                    Proj.InitProjectile(Caster.transform.forward, Target.transform);
                    // Damage for projectile spells is applied when this event fires.
                    Proj.EventHitTarget += OnProjectileHitTarget;
                }
            }
        }
    }

    void PlayImpactEffects(Transform Trans) {
        if(Trans) {
            // The castle impact effect replaces the normal one when the target carries Player or
            // DarkWizard, and is then placed at that target's parent.
            if(SpellImpactEffect || SpellCastleImpactEffect) {
                GameObject ImpactPrefab = SpellImpactEffect;

                if(SpellCastleImpactEffect) {
                    if(Trans.GetComponent<Player>() || Trans.GetComponent<DarkWizard>()) {
                        ImpactPrefab = SpellCastleImpactEffect;
                        Trans = Trans.parent;
                    }
                }

                if(ImpactPrefab) {
                    GameObject SpawnedEffect = Instantiate(ImpactPrefab) as GameObject;

                    if(SpawnedEffect) {
                        SpawnedEffect.transform.position = Trans.position;

		                // Reuses a TimedDestroy the prefab may already carry, so the spawned
		                // effect removes itself after its particles finish.
		                TimedDestroy DestroyTimer = SpawnedEffect.GetComponent<TimedDestroy>();
		                if (!DestroyTimer) DestroyTimer = SpawnedEffect.AddComponent<TimedDestroy>();
                        DestroyTimer.Delay = 15.0f;
		                DestroyTimer.WaitForParticles = true;
                    }
                }
            }
        }
    }

    IEnumerator PlayImpactEffectsDelay(GameObject Target, float Delay) {
        if(Delay > 0.0f) {
            yield return new WaitForSeconds(Delay);
        }

        PlayImpactEffects(Target.transform);
    }

    void OnProjectileHitTarget(Projectile Proj, GameObject TargetObj) {
        // Projectile damage is sent only when SpellImpactEffect is assigned and no interrupt is
        // active.
        if(TargetObj && SpellImpactEffect && !Interrupted) {
            TargetObj.SendMessage("TakeDamage", Game.MakeDamageInfo(GetSpellDamage(), this, Game.DeathType.Fall));

            PlayImpactEffects(TargetObj.transform);
        }
    }

    public void OnInterrupt(float InterruptTime) {
        InterruptTimer = InterruptTime;
    }
}
