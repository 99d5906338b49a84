/*
 * Runs one enemy that travels along a spline toward the castle, then attacks it, takes damage and
 * dies. Update is the per-frame core: it skips everything while the game is paused or a meteor
 * spawn is running. Otherwise it rebuilds SpeedMod from stun, prison, running, enrage and slow
 * state, advances the spline position and counts down the freeze, damage-multiplier, stun and
 * interrupt timers. Coroutines do the timed work (attack loops, enrage and run cycles, crumbling,
 * turtle shielding, meteor spawning, death disposal) and talk to Update only through shared flags
 * such as InAttack, Running, RunningPaused, Crumbled, StunTimer and TurtleShielding. Damage always
 * enters through TakeDamage, which calls Died on the hit that takes Health to zero or below.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TouchScript.Gestures;
using TouchScript;
using TouchScript.Layers;
using SplineUtilities;

public class EnemyAI : MoveOnSpline 
{
    /// <summary>
    /// The Enable* objects are existing children that are switched off and on again to restart
    /// them; the Spawn*, *Prefab and Effect fields are instantiated as new objects.
    /// </summary>
    public GameObject EnableAttackEffect = null;
    public GameObject SpawnAttackEffect = null;
    public GameObject DeathPrefab = null;
    public GameObject DamagePrefab = null;
    public GameObject EnableWalkEffect = null;
    public GameObject EnragePrefab = null;
    public GameObject RockStormPrefab = null;
    public GameObject MeteorPrefab = null;
    public GameObject SpawnEffectPrefab = null;
    public GameObject DeathEffectPrefab = null;
    public GameObject TempShieldEffect = null;
    
    public bool CanTakeDamage = true;
    public bool CanAttackWhileMovementPaused = false;
    public bool CanBeEnraged = true;
	public bool CanBeSlowed = true;
    /// <summary>
    /// Only spell casters take interrupts through OnInterrupt, and only they are registered with
    /// the offscreen enemy manager in Start.
    /// </summary>
    public bool IsSpellCaster = false;
	/// <summary>
	/// An immortal enemy still runs the rest of TakeDamage, but its damage is zeroed and the hint
	/// sound plays.
	/// </summary>
	public bool Immortal = false;    
    /// <summary>
    /// Takes effect only when DeathPrefab is also set: it hides the skinned mesh and deals
    /// AttackDamage within AttackRadius through CauseRadialDamage.
    /// </summary>
    public bool CauseDamageOnDeath = false;
    /// <summary>
    /// A suicide attacker deals 987654321 damage to itself instead of attacking; TakeDamage shows
    /// "Suicide!" for that value.
    /// </summary>
    public bool SuicideAttack = false;
    /// <summary>
    /// When EnragePrefab is also set, Start begins the walk/enrage/run cycle through RunCooldown.
    /// </summary>
    public bool RunByDefault = false;

    public float TornadoThrowHealthPct = 1;
    /// <summary>
    /// Animator bool that PlayAttackAnim sets for a single frame.
    /// </summary>
    public string AttackAnim = "Attack01";
    /// <summary>
    /// Seconds WaitThenFall waits after death before gravity is turned on.
    /// </summary>
    public float FallDelay = 2;
    /// <summary>
    /// While running, SpeedMod grows by deltaTime * RunSpeed * 2 each frame, up to 18.
    /// </summary>
    public float RunSpeed = 1;
    /// <summary>
    /// TurtleShield picks a random pause length between these two values.
    /// </summary>
    public float TurtleShieldDurationMin = 10;
    public float TurtleShieldDurationMax = 20;

    /// <summary>
    /// When set, both attack loops send it "OnAttack" in place of the built-in attack effects and
    /// castle damage.
    /// </summary>
    public Component AttackComponent { get; set; }

    /// <summary>
    /// Start copies the configured value into HealthMax, so the inspector value is the full health.
    /// </summary>
    public int Health = 1;
    int HealthMax = 1;
    /// <summary>
    /// DoEnrageEffects multiplies this by 5, so the "ENRAGE!" text appears 5 units above the enemy.
    /// </summary>
    Vector3 DamageTextOffset = new Vector3(0, 1.0f, 0);
    public int Xp = 5;

    public enum EnemyType
    {
        None,
        Zombie,
        ZombieHulk,
        ZombieKaze,
        NecroChainLightning,
        NecroFireWall,
        NecroIceStorm,
        NecroNightShield,
        NecroTornado,
        BeastDark,
        BeastSnow,
        DarkWizard,
        ZombieSkeleton,
        ZombieGhoul,
        RockGolem
    }
    public EnemyType Type;
    
    /// <summary>
    /// Example: Health 30 with HealthMax 120 gives 0.25.
    /// </summary>
    public float HealthPct { get { return (float)Health / (float)HealthMax; } }

    /// <summary>
    /// True while an attack loop runs. Update does no spline movement while it is set, and it stops
    /// a second AttackWhileMovementPaused from starting.
    /// </summary>
    private bool InAttack = false;

    [HideInInspector]
    public bool Enraged { get { return EnragedBacking; } set { if(!CanBeEnraged) EnragedBacking = false; else EnragedBacking = value;}}
    private bool EnragedBacking = false;
    /// <summary>
    /// Scales the damage delay during enrage so hits land sooner; a 1.5 s AttackDamageDelay becomes
    /// about 1.0 s.
    /// </summary>
    public float EnrageAnimMult { get { return 0.666667f; } }

    [HideInInspector]
    public int Shield = 0;
    [HideInInspector]
    public int ShieldMax = 0;
    [HideInInspector]
    public GameObject ShieldEffect = null;
    [HideInInspector]
    public GameObject ShieldBurstPrefab = null;
    /// <summary>
    /// Returns 0 when ShieldMax is 0 rather than dividing by zero.
    /// </summary>
    public float ShieldPct { get { if (ShieldMax > 0) return (float)Shield / (float)ShieldMax; return 0; } }

    [HideInNormalInspector]
    public bool Running = false;
    /// <summary>
    /// True during the 2.75 s wind-up before a run; Update holds SpeedMod at 0 for that time.
    /// </summary>
    private bool RunningPaused = false;
    public float RunDuration = 15;
    public float WalkDuration = 10;

    /// <summary>
    /// Counts down in Update and stops movement while positive. It is cleared at once if the enemy
    /// dies.
    /// </summary>
    public float StunTimer { get; private set;}

    /// <summary>
    /// Only spell casters set it; CanAttack stays false while it is positive.
    /// </summary>
    float InterruptTimer = 0;

    /// <summary>
    /// Multiplies incoming damage in TakeDamage. Update puts it back to 1 when DamageMultTimer runs
    /// out.
    /// </summary>
    float DamageMult = 1;
    [HideInInspector]
    public float FreezeAmount = 0;
    [HideInInspector]
    public float FreezeRate = 0;
    [HideInInspector]
    public int NumIceNova = 0;
    [HideInInspector]
    public IcePrison NovaPrison = null;
    float DamageMultTimer = 0;

    public int AttackDamage;
    public float AttackDamageDelay = 0;
    public float AttackDelay;
    public float AttackRadius;
    /// <summary>
    /// Each landed hit passes these to Game as a cooldown debuff and a timed damage multiplier; the
    /// multiplier needs both values above zero.
    /// </summary>
    public float CooldownDebuf = 0;
    public float DamageMultDebuf = 0;
    public float DamageMultDebufDuration = 0;

    /// <summary>
    /// Shared by every instance. OnEnable adds the enemy and OnDisable removes it, so the list
    /// holds only enabled enemies.
    /// </summary>
    public static List<EnemyAI> AllEnemies = new List<EnemyAI>();
    public SpawnGroup SpawnGroup { get; set; }

    public SpawnNode SpawnNode;
    protected Animator Anim;

    /// <summary>
    /// A child effect created once while any enrage source is active. When none is active its
    /// particles are stopped and the reference is dropped.
    /// </summary>
    private GameObject EnrageObject;

    public LootTable Drops;

    public Transform SelectTrans;
    public Transform HealthTrans;

    public string VisibleSoundName;
    Renderer RenderComp;
    /// <summary>
    /// Lets the visible sound play only the first time the renderer becomes visible.
    /// </summary>
    bool FirstVisible;
    /// <summary>
    /// While true, spline movement stops, stuns are ignored and no second crumble starts; Crumble
    /// clears it at the end.
    /// </summary>
    bool Crumbled = false;
    public float CrumbleDuration = 0.0f;
    public GameObject EnableAssembleEffect = null;
    public GameObject EnableCrumbleEffect = null;
    public float DisolveDelay = 2;
    public float DisolveTime = 1;
    /// <summary>
    /// A thrown skeleton is not crumbled by damage.
    /// </summary>
    public bool Thrown { get; set; }
    /// <summary>
    /// Limits the "XX" double-damage text to once per second per enemy.
    /// </summary>
    float LastShowXXTime = 0;
    public Material DisolveMatFire = null;
    public Material DisolveMatIce = null;

    /// <summary>
    /// Holds the damage amount only while the float text is chosen; it is set back to -1 afterward.
    /// </summary>
    private float LastDamageTaken = -1;
    private float DefaultEnragedDamageMult;

    private int LastSpellDamageType;

    private float MovementSpeed;
    /// <summary>
    /// Set by ApplyIceEffect; Update quarters SpeedMod while it is true.
    /// </summary>
    private bool Slowed;
    /// <summary>
    /// Rebuilt every frame in Update; it scales MoveSpeed and, in most states, the animator speed.
    /// </summary>
    private float SpeedMod = 1;

    /// <summary>
    /// While true, Update skips all per-frame logic. Start sets it before MeteorSpawn begins, so
    /// the first frame is already skipped.
    /// </summary>
    public bool MeteorSpawning = false;
    /// <summary>
    /// While true, TakeDamage zeroes all damage.
    /// </summary>
    public bool TurtleShielding = false;

    #region Timed Enemies
    //Instance Var
    GameObject AttackMarkerInst = null;
    //OffscreenAttack Component
    OffscreenAttack AttackMarkerOA = null;

    #endregion

    /// <summary>
    /// Created by OnRockStunned; Update destroys it once StunTimer reaches zero.
    /// </summary>
    private GameObject StunFX;
    public string EnemyHintSoundName;

    /// <summary>
    /// Creates empty child anchors when none are assigned, so SelectTrans (1 unit up) and
    /// HealthTrans (3 units up) are never null after Awake.
    /// </summary>
    void Awake()
    {
	    if (SelectTrans == null)
	    {
		    SelectTrans = new GameObject().transform;
		    SelectTrans.parent = this.transform;
		    SelectTrans.localPosition = new Vector3(0, 1, 0);
	    }
	    if (HealthTrans == null)
	    {
		    HealthTrans = new GameObject().transform;
		    HealthTrans.parent = this.transform;
		    HealthTrans.localPosition = new Vector3(0, 3, 0);
	    }
    }
    
    /// <summary>
    /// Start gravity off so the body stays on the spline; WaitThenFall turns it on after death.
    /// </summary>
    protected virtual void Start() 
	{
	    RenderComp = GetComponentInChildren<SkinnedMeshRenderer>();
        FirstVisible = false;
        Anim = GetComponent<Animator>();
        // From here on HealthPct uses the starting Health as its maximum.
        HealthMax = Health;
        Shield = 0;
        Crumbled = false;
        Thrown = false;
        GetRigidbody().useGravity = false;
        StunTimer = 0;

        if (EnragePrefab && RunByDefault)
            StartCoroutine(RunCooldown());

        if (RockStormPrefab)
        {
            MeteorSpawning = true;
            StartCoroutine(MeteorSpawn());
        }

        if (IsSpellCaster)
            Game.Instance.OffscreenEnemyManager.TrackEnemyOffscreen(this);
	}

    /// <summary>
    /// Registration follows enable state, so a disabled enemy is not in AllEnemies.
    /// </summary>
    void OnEnable()
    {
        AllEnemies.Add( this );
    }

    void OnDisable()
    {
        AllEnemies.Remove( this );
    }

    /// <summary>
    /// Branch order matters. A game pause freezes the animator. A meteor spawn skips the frame
    /// without touching Anim.speed. In every other case the rest of the frame sets Anim.speed
    /// again.
    /// </summary>
    void Update() 
    {
        // MoveWhilePaused lets an enemy keep acting during a game pause.
        if (Game.Instance.Paused && !MoveWhilePaused)
        {
            if (Anim)
                Anim.speed = 0;
        }
        else if (!MeteorSpawning)
        {
            if (!FirstVisible && RenderComp && RenderComp.isVisible)
            {
                FirstVisible = true;
                if (!string.IsNullOrEmpty(VisibleSoundName))
                    AudioController.Play(VisibleSoundName, transform);
            }

            // Example: FreezeRate 2 with three novas and no shield adds 6 per second; with no
            // novas it removes 2 per second.
            if (FreezeAmount < Health && !NovaPrison)
            {
                float DeltaFreeze = FreezeRate * Time.deltaTime * (NumIceNova > 0 && Shield <= 0 ? NumIceNova : -1);
                FreezeAmount = Mathf.Max(0, FreezeAmount + DeltaFreeze);
            }

            if (DamageMultTimer > 0)
            {
                DamageMultTimer -= Time.deltaTime;
                if (DamageMultTimer <= 0)
                {
                    DamageMult = 1;
                }
            }

            // Stun, prison and run wind-up come first and give 0. A running enemy keeps adding to
            // its previous SpeedMod, so after a wind-up at 0 it ramps by 2 per second with
            // RunSpeed 1 and reaches the cap of 18 after 9 s.
            if (NovaPrison || StunTimer > 0 || RunningPaused)
                SpeedMod = 0;
            else if (Running && !RunningPaused)
            {
                SpeedMod += Time.deltaTime * RunSpeed * 2;
                SpeedMod = Mathf.Clamp(SpeedMod, 0, 18);
            }
            else
                SpeedMod = 1;

            // When not running, any enrage source sets a fixed speed of 1.5.
            if (!Running)
            {    
                if (Game.Instance.EnragedByDefault || Game.Instance.TeleportStarted || Enraged)
                {
                    SpeedMod = 1.5f;
                }
            }

            // Example: an enraged walk of 1.5 drops to 0.375 while slowed.
            if (Slowed)
                SpeedMod *= 0.25f;

            // A dead enemy gets 1 so its death animation plays at normal speed, since Anim.speed
            // follows SpeedMod.
            if (Health <= 0)
                SpeedMod = 1;

            if (Anim)
            {
                // While running unslowed and unstunned the animator stays at 1; only the movement
                // speed follows the ramp.
                if (Running && !Slowed && StunTimer <= 0)
                    Anim.speed = 1;
                else
                    Anim.speed = SpeedMod;
            }

            // Creates the enrage effect once, only while alive and only if Game supplies a prefab.
            if (Game.Instance.TeleportStarted || Game.Instance.EnragedByDefault || Enraged)
            {
                if (Health > 0 && !EnrageObject && Game.Instance.EnragePrefab)
                {
                    EnrageObject = Instantiate(Game.Instance.EnragePrefab, transform.position, transform.rotation) as GameObject;
                    EnrageObject.transform.parent = this.transform;
                    EnrageObject.transform.localPosition = Vector3.zero;
                }
            }
            if (!Game.Instance.TeleportStarted && EnrageObject && !Game.Instance.EnragedByDefault && !Enraged)
            {
                Game.Instance.StopAllParticles(EnrageObject);
                EnrageObject = null;
            }

            // Movement needs a spline, not at the end, not paused, alive, not attacking, not
            // crumbled and not in the rising animation.
            if (Spline && !ReachedEnd && !PauseMovement && Health > 0 && !InAttack && !Crumbled && !IsRising())
            {
                ElapsedTime += Time.deltaTime * MoveSpeed * SpeedMod;

                // Wrap the time value if necessary and convert it to a value between 0 and 1.
                float splinePointInterpolationValue = SplineUtils.WrapValue(ElapsedTime, 0.0f, 1.0f, Wrap);

                // Check to see if value has wrapped. If so, reset the progress speed.
                ReachedEnd = (splinePointInterpolationValue == 1.0f);

                // Set The Position
                Vector3 Tan = Spline.GetTangentToSpline(splinePointInterpolationValue);
                // The tangent is normalized so the side offset keeps its full length.
                Tan.Normalize();

                // Cross(up, tangent) is the horizontal vector to the right of the travel
                // direction, used to shift the enemy into its lane.
                Vector3 OffsetRight = Vector3.Cross(Vector3.up, Tan);

                float CustomValue = Spline.GetCustomValueOnSpline(splinePointInterpolationValue);
                // A custom spline value of 0 means no limit; otherwise it caps the offset, so
                // Offset 3 with a custom value of 2 gives 2.
                float TargetOffset = (CustomValue == 0) ?  Offset : Mathf.Min(CustomValue, Offset);

                transform.position = Spline.GetPositionOnSpline(splinePointInterpolationValue) + TargetOffset  * OffsetRight;

                // Set The Rotation
                transform.rotation = Spline.GetOrientationOnSpline(splinePointInterpolationValue);
                
                // ReachedEnd then blocks this branch, so OnReachedEnd runs once.
                if (ReachedEnd)
                {
                    OnReachedEnd();
                }
            }
            else if (PauseMovement && !InAttack)
            {
                // InAttack is set here before the coroutine starts so the next frame does not
                // start a second attack loop.
                if (CanAttackWhileMovementPaused || (PauseTrigger && PauseTrigger.AttackWhilePaused))
                {
                    InAttack = true;
                    StartCoroutine(AttackWhileMovementPaused());
                }
            }
            
            // The stun effect stays only while the stun lasts and is removed on the first frame
            // after it ends.
            if (StunTimer > 0)
            {
                if (Health <= 0)
                    StunTimer = 0;
                else
                    StunTimer = Mathf.Max(0, StunTimer - Time.deltaTime);
            }
            else if (StunFX)
            {
                Destroy(StunFX);
            }
            
            if (InterruptTimer > 0)
            {
                if (Health <= 0)
                    InterruptTimer = 0;
                else
                    InterruptTimer = Mathf.Max(0, InterruptTimer - Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Adds a Rigidbody when none exists, so callers always get one.
    /// </summary>
    Rigidbody GetRigidbody()
    {
        Rigidbody rigidbody = GetComponent<Rigidbody>();
        if (!rigidbody)
        {
            rigidbody = (Rigidbody)gameObject.AddComponent("Rigidbody");
        }
        return rigidbody;
    }

    /// <summary>
    /// Dead enemies cannot be selected as targets.
    /// </summary>
    private void OnInputTouched()
    {
        if (Health > 0)
        {
            Game.Instance.OnTargetSelected(this.gameObject, true);
        }
    }

    /// <summary>
    /// Switching off first restarts the effect even when it was already active.
    /// </summary>
    private void SetWalkEffectActive(bool Enable)
    {
        if (EnableWalkEffect)
        {
            EnableWalkEffect.SetActive(false);
            EnableWalkEffect.SetActive(Enable);
        }
    }
    
    /// <summary>
    /// Called once by Update when the spline end is reached; the castle attack then runs until
    /// death.
    /// </summary>
    protected override void OnReachedEnd()
    {
        StartCoroutine(AttackUntilDead());
    }

    /// <summary>
    /// Runs on both pause and resume and swaps the Idle and Walk animator bools to match. With an
    /// EnragePrefab it also starts StartEnrage(-1), which keeps re-enraging while movement stays
    /// paused.
    /// </summary>
    protected override void OnPauseMoving()
    {
        if (!Anim)
        {
            Anim = GetComponent<Animator>();
        }

        if (PauseMovement)
        {
            if (Anim)
            {
                Anim.SetBool("Idle", true);
                Anim.SetBool("Walk", false);
                SetWalkEffectActive(false);
            }
        }
        else if (Anim)
        {
            Anim.SetBool("Idle", false);
            Anim.SetBool("Walk", true);
            SetWalkEffectActive(true);
        }

        if (EnragePrefab)
            StartCoroutine(StartEnrage(-1));
    }    
	/// <summary>
	/// Drops any player selection of this enemy. It walks when it has a new spline and idles when
	/// it has none.
	/// </summary>
	protected override void OnSplineChanged()
    {
        Game.Instance.OnTargetDeselected(this.gameObject);

        if (!Anim)
        {
            Anim = GetComponent<Animator>();
        }

        if (Spline)
        {
            if (Anim)
            {
                Anim.SetBool("Idle", false);
                Anim.SetBool("Walk", true);
                SetWalkEffectActive(true);
            }
        }
        else
        {
            if (Anim)
            {
                Anim.SetBool("Idle", true);
                Anim.SetBool("Walk", false);
                SetWalkEffectActive(false);
            }
        }
    }
    /// <summary>
    /// Keeps the bool set for exactly one frame so it acts as a trigger; it only works when run
    /// through StartCoroutine.
    /// </summary>
    public IEnumerator PlayOneShot(string AnimName)
    {
        if (!Anim)
        {
            Anim = GetComponent<Animator>();
        }

        if (Anim)
        {
            Anim.SetBool(AnimName, true);
            yield return null;
            Anim.SetBool(AnimName, false);
        }
    }

    /// <summary>
    /// Works with squared distances to avoid square roots. Other enemies and destructables must be
    /// strictly inside Radius, and the enemy never damages itself.
    /// </summary>
    void CauseRadialDamage(Vector3 Position, float Damage, float Radius)
    {
        float SqrRadius = Radius * Radius;

        EnemyAI[] Enemies = FindObjectsOfType(typeof(EnemyAI)) as EnemyAI[];
        foreach (EnemyAI Enemy in Enemies)
        {
            if (Enemy && Enemy != this)
            {
                if ((Position - Enemy.transform.position).sqrMagnitude < SqrRadius)
                {
                    Enemy.TakeDamage(Game.MakeDamageInfo((int)Damage, this, Game.DeathType.Fall));
                }
            }
        }

        Destructable[] Destructables = FindObjectsOfType(typeof(Destructable)) as Destructable[];
        foreach (Destructable Destructable in Destructables)
        {
            if (Destructable)
            {
                if ((Position - Destructable.transform.position).sqrMagnitude < SqrRadius)
                {
                    Destructable.TakeDamage(Game.MakeDamageInfo((int)Damage, this, Game.DeathType.Fall));
                }
            }
        }

        // The bonus is added to the squared radius: Radius 5 gives 25 + 100 = 125, so the castle
        // is hit out to about 11.2 units.
        float CastleRadiusBonus = 100;
        if ((Position - Game.Instance.CastleObject.transform.position).sqrMagnitude < SqrRadius + CastleRadiusBonus)
        {
            Game.Instance.PlayerTakeDamage(Game.MakeDamageInfo((int)Damage, this, Game.DeathType.Fall), false);
        }
    }

    /// <summary>
    /// Restarts the crumble effect, plays the crumble and waits CrumbleDuration. If the enemy is
    /// still alive it reassembles and waits for the Idle state. Crumbled is cleared only at the
    /// end, so movement stays blocked for the whole sequence.
    /// </summary>
    IEnumerator Crumble()
    {
        if (EnableCrumbleEffect)
        {
            EnableCrumbleEffect.SetActive(false);
            EnableCrumbleEffect.SetActive(true);
        }

        yield return StartCoroutine(PlayOneShot("Crumble"));
        yield return new WaitForSeconds(CrumbleDuration);

        if (Health > 0)
        {
            if (EnableCrumbleEffect)
            {
                Game.Instance.StopAllParticles(EnableCrumbleEffect);
            }

            if (EnableAssembleEffect)
            {
                EnableAssembleEffect.SetActive(false);
                EnableAssembleEffect.SetActive(true);
            }

            StartCoroutine(PlayOneShot("CrumbleEnd"));

            yield return StartCoroutine(WaitForAnimState("ZombieLayer.Idle"));            
        }

        Crumbled = false;
    }

    /// <summary>
    /// Always waits at least one frame, then keeps waiting until layer 0 is in the named state; it
    /// needs Anim to be set.
    /// </summary>
    IEnumerator WaitForAnimState(string AnimState)
    {
        AnimatorStateInfo Info;
        do
        {
            yield return null;
            Info = Anim.GetCurrentAnimatorStateInfo(0);
        }
        while (!Info.IsName(AnimState));
    }

    /// <summary>
    /// Update calls this to keep the enemy still while its rise animation plays; it needs Anim to
    /// be set.
    /// </summary>
    public bool IsRising()
    {
        return Anim.GetCurrentAnimatorStateInfo(0).IsName("ZombieLayer.Rising");
    }

    /// <summary>
    /// PlayAttackAnim and the effects below both check CanAttack, so an interrupted caster shows
    /// nothing.
    /// </summary>
    public void PlayAttackEffects()
    {
        StartCoroutine(PlayAttackAnim());

        if (CanAttack())
        {
            if (EnableAttackEffect)
            {
                EnableAttackEffect.SetActive(false);
                EnableAttackEffect.SetActive(true);
            }

            if (SpawnAttackEffect)
            {
                GameObject Spawned = Instantiate(SpawnAttackEffect) as GameObject;
                if (Spawned)
                {
                    Spawned.transform.parent = this.transform;
                }
            }
        }    
    }   
    
    /// <summary>
    /// After the delay it checks again that the enemy is alive and allowed to attack, so a kill or
    /// interrupt during the wind-up cancels the hit. Enraged damage is multiplied by 1.5 and
    /// rounded, so 10 becomes 15.
    /// </summary>
    public IEnumerator PlayDamageEffects(float Delay)
    {
        yield return new WaitForSeconds(Delay);
        if (gameObject && Health > 0 && CanAttack())
        {
            float EnragedMult = 1;
            if (Game.Instance.EnragedByDefault || Game.Instance.TeleportStarted || Enraged)
                EnragedMult = 1.5f;

            Game.Instance.PlayerTakeDamage(Game.MakeDamageInfo(Mathf.RoundToInt(AttackDamage * EnragedMult), this, Game.DeathType.Fall), false);
            
            if (Type == EnemyType.BeastDark || Type == EnemyType.BeastSnow)
                Game.Instance.BeastAttacked = true;
            
            if (CooldownDebuf > 0)
                Game.Instance.ApplyCooldownDebuf(CooldownDebuf);
            
            if (DamageMultDebuf > 0 && DamageMultDebufDuration > 0)
                Game.Instance.ApplyDamageMult(DamageMultDebuf, DamageMultDebufDuration);

            if (DamagePrefab)
            {
                GameObject Spawned = (GameObject)Instantiate(DamagePrefab);
                if (Spawned)
                {
                    // For an enemy with a RockStormPrefab the damage effect appears 40 units above
                    // the castle.
                    Spawned.transform.position = RockStormPrefab ? Game.Instance.CastleObject.transform.position + new Vector3(0, 40, 0) : Game.Instance.CastleObject.transform.position;
                }
            }
        }
    }

    /// <summary>
    /// Everything here depends on DeathPrefab. The death object is made a child, raised 2 units
    /// when a RockStormPrefab is set, and that case also triggers the RockGolemExplode component.
    /// </summary>
    void PlayDeathEffects()
    {
        if (DeathPrefab)
        {
            GameObject DeathObject = Instantiate(DeathPrefab, transform.position, transform.rotation) as GameObject;
            if (DeathObject)
            {
                DeathObject.transform.parent = gameObject.transform;
                DeathObject.transform.localPosition = RockStormPrefab ? new Vector3(0, 2, 0) : Vector3.zero;
                
                if (CauseDamageOnDeath)
                {
                    GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
                    CauseRadialDamage(transform.position, AttackDamage, AttackRadius);
                }

                if (RockStormPrefab)
                {
                    RockGolemExplode Explode = GetComponent<RockGolemExplode>();
                    Explode.Explode();
                }
            }
        }
    }

    IEnumerator PlayAttackAnim()
    {
        if (CanAttack())
        {
            Anim.SetBool(AttackAnim, true);
            yield return null;
            Anim.SetBool(AttackAnim, false);
        }
    }

    /// <summary>
    /// Attacks the castle while spline movement is paused. Each pass waits for game pause, an
    /// inactive castle or an interrupt to clear, attacks, then waits up to AttackDelay. The loop
    /// ends when movement has resumed, and returning to Idle during the wait cuts it short.
    /// InAttack is cleared at the end so Update can move the enemy again.
    /// </summary>
    public IEnumerator AttackWhileMovementPaused()
    {
        InAttack = true;
        if (SuicideAttack)
        {
            if (RockStormPrefab)
                yield return new WaitForSeconds(2);

            TakeDamage(Game.MakeDamageInfo(987654321, this, Game.DeathType.Fall));
            yield break;
        }

        // Pulses Idle and lets the transition finish before the first attack.
        yield return StartCoroutine(PlayOneShot("Idle"));
        while (Anim && Anim.IsInTransition(0))
            yield return null;
        
        while (Anim && gameObject && Health > 0)
        {
            while (Game.Instance.Paused || !Game.Instance.CastleObject.activeSelf || !CanAttack())
                yield return null;

            if (AttackComponent)
            {
                AttackComponent.SendMessage("OnAttack");
            }
            else
            {
                PlayAttackEffects();

                if (Game.Instance.EnragedByDefault || Game.Instance.TeleportStarted || Enraged)
                {
                    StartCoroutine(PlayDamageEffects(AttackDamageDelay * EnrageAnimMult));
                }
                else
                {
                    StartCoroutine(PlayDamageEffects(AttackDamageDelay));
                }
            }
            
            // Wait polled per frame rather than with WaitForSeconds, so a resumed enemy back in
            // Idle can leave early.
            float WaitUntilTime = Time.time + AttackDelay;
            while (Time.time < WaitUntilTime)
            {
	            AnimatorStateInfo Info = Anim.GetCurrentAnimatorStateInfo(0);
                if (!PauseMovement && Info.IsName("Idle"))
                    break;
                    
                yield return null; 
            }
            
            if (!PauseMovement)
                break;
        }
        
        InAttack = false;
    }

    /// <summary>
    /// The castle attack once the spline end is reached. Half the time an enemy with an
    /// EnragePrefab enrages once. Then it attacks every AttackDelay seconds until it dies, waiting
    /// out game pause, an inactive castle, prison or stun.
    /// </summary>
    public IEnumerator AttackUntilDead()
    {
        float EnrageChance=Random.Range(0f, 1f);
        if (EnragePrefab && EnrageChance >= 0.5f)
            StartCoroutine(StartEnrage(1));

        // Suicide attackers without a RockStormPrefab kill themselves at once.
        if (SuicideAttack && !RockStormPrefab)
        {
            if (RockStormPrefab)
                yield return new WaitForSeconds(2);
            
            TakeDamage(Game.MakeDamageInfo(987654321, this, Game.DeathType.Fall));
            yield break;
        }

        Anim.SetBool("Walk", false);
        Anim.SetBool("Idle", true);
        SetWalkEffectActive(false);

        yield return null;
            
        // RockStorm suicide attackers reach this point after switching to idle and wait 2 seconds
        // before killing themselves.
        if (SuicideAttack)
        {
            if (RockStormPrefab)
                yield return new WaitForSeconds(2);

            TakeDamage(Game.MakeDamageInfo(987654321, this, Game.DeathType.Fall));
            yield break;
        }
        
        while (Anim && Anim.IsInTransition(0))
            yield return null;

        while (Anim && gameObject && Health > 0)
        {
            // Interrupts are not waited on here. CanAttack instead suppresses the effects and
            // damage inside PlayAttackEffects and PlayDamageEffects.
            while (Game.Instance.Paused || !Game.Instance.CastleObject.activeSelf || (NovaPrison || StunTimer > 0))
                yield return null;
            
            if (AttackComponent)
            {
                AttackComponent.SendMessage("OnAttack");
            }
            else
            {
                PlayAttackEffects();

                if (Game.Instance.EnragedByDefault || Game.Instance.TeleportStarted || Enraged)
                {
                    StartCoroutine(PlayDamageEffects(AttackDamageDelay * EnrageAnimMult));
                }
                else
                {
                    StartCoroutine(PlayDamageEffects(AttackDamageDelay));
                }
            }

            yield return new WaitForSeconds(AttackDelay);
        }
    }

    /// <summary>
    /// Waits out any game pause, waits FallDelay, waits out a pause again, then turns on gravity
    /// and destroys the object one second later.
    /// </summary>
    public IEnumerator WaitThenFall()
    {          
        while (Game.Instance.Paused)
            yield return null;

        yield return new WaitForSeconds(FallDelay);
        
        while (Game.Instance.Paused)
            yield return null;
                
        GetRigidbody().useGravity = true;
        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }
    
    /// <summary>
    /// A crumbled skeleton ignores stuns, and an enemy with a RockStormPrefab has any stun cleared
    /// instead.
    /// </summary>
    public void OnStunned(float StunTime)
    {
        if (Type == EnemyType.ZombieSkeleton && Crumbled)
            return;
        
        if(!RockStormPrefab)
            StunTimer = StunTime;
        else
            StunTimer = 0;
    }

    /// <summary>
    /// Same rules as OnStunned, and it also adds the rock-stun effect from Settings once; Update
    /// removes it when the stun ends.
    /// </summary>
    public void OnRockStunned(float StunTime)
    {
        if (Type == EnemyType.ZombieSkeleton && Crumbled)
            return;
        
        if(!RockStormPrefab)
        {
            StunTimer = StunTime;
            
            if(Game.Instance.Settings.GabuscusRockStunEffect && !StunFX)
            {
                StunFX = (GameObject)Instantiate(Game.Instance.Settings.GabuscusRockStunEffect);
                StunFX.transform.parent = transform;
                StunFX.transform.localPosition = Vector3.zero;
                StunFX.transform.localEulerAngles = Vector3.zero;
            }
        }
        else
            StunTimer = 0;
    }
    
    public void OnMortality()
    {

    }

    public void OnInterrupt(float InterruptTime)
    {
        if (IsSpellCaster)
            InterruptTimer = InterruptTime;
    }

    /// <summary>
    /// Only spell casters can be blocked, and only while an interrupt is running.
    /// </summary>
    private bool CanAttack()
    {
        return !IsSpellCaster || InterruptTimer <= 0;
    }

    /// <summary>
    /// Steps run in order: filters, multipliers, shield, immunities, prison or crumble override,
    /// on-fire proc, health and lifesteal, feedback, then death. Reaching zero or below returns at
    /// the top on later hits, so Died runs at most once through this path.
    /// </summary>
    public void TakeDamage(Game.DamageInfo Info)
    {
        if(Type == EnemyType.ZombieSkeleton && Info.IsInstigatorType(typeof(WeaponImpact)))
            return;
        
        if (Health <= 0)//Clamp to prevent iceblock exploit
            return;

        if (CanTakeDamage)
        {
	        // Incoming damage is scaled by DamageMult and truncated toward zero.
	        int ModDamage = (int)(Info.Damage * DamageMult);
            // Snow beasts take damage only from the Fire spell.
            if (Type == EnemyType.BeastSnow)
            {
                Spell Instigator = Info.Instigator as Spell;
                if (!Instigator || Instigator.SpellID != Game.SpellType.Fire)//Only fire
                    ModDamage = 0;
            }

	        if (Game.Instance.DoubleDamageDuration > 0)
	            ModDamage *= 2;
            
	        // Shield example: Shield 20 and a 15 NightShield hit become 35, so the whole shield
	        // goes and 15 passes through. Any other hit while a shield is up deals no health
	        // damage at all; Shield 5 and a 15 hit leave Shield 0 and 0 damage.
	        if (Shield > 0)
	        {
                Spell Instigator = Info.Instigator as Spell;
                if (Instigator && Instigator.SpellID == Game.SpellType.NightShield)
                {
                    ModDamage += Shield;
                }
	            int AbsorbedDamage = Mathf.Min(Shield, ModDamage);
	            Shield -= AbsorbedDamage;
	            ModDamage -= AbsorbedDamage;
	            
	            if (Shield <= 0 && ShieldEffect)
	            {
	                Destroy(ShieldEffect);
	                
	                if (ShieldBurstPrefab)
	                {
	                    GameObject ShieldBurst = Instantiate(ShieldBurstPrefab, transform.position, transform.rotation) as GameObject;
	                    if (ShieldBurst)
	                    {
	                        ShieldBurst.transform.parent = transform;
	                        ShieldBurst.transform.localPosition = Vector3.zero;
	                    }
	                }
	            }

	            if (!Instigator || Instigator.SpellID != Game.SpellType.NightShield)
                    ModDamage = 0;
	        }

            if (Immortal || TurtleShielding)
            {
                ModDamage = 0;
                PlayEnemyHint();
            }

            // Any hit from something other than the holding prison sets damage to the remaining
            // Health. This comes after the immunity step, so it replaces an earlier zero.
            if (NovaPrison && Info.Instigator != NovaPrison)
            {
                ModDamage = this.Health;
            }
            else if (Type == EnemyType.ZombieSkeleton && !Thrown && CanCrumble(Info))
            {
                ModDamage = 0;
                PlayEnemyHint();

                Spell Instigator = Info.Instigator as Spell;
                if (!Crumbled)
                {
                    if (!Instigator || Instigator.SpellID != Game.SpellType.Holy)
                    {
                        Crumbled = true;
                        StartCoroutine(Crumble());
                    }
                }
            }

            // At most one on-fire effect per hit: the loop stops at the first buff whose proc
            // succeeds.
            if(ModDamage > 0)
            {
                IEnumerable<BuffInfo> SetOnFire = Game.Instance.ActiveBuffList.Where((Buff) => Buff.ProcType == BuffProc.EnemyTakeDamage && Buff.StatType == BuffStat.SetOnFire); 
                foreach(BuffInfo Buff in SetOnFire)
                {
                    if (Buff.TryProc())
                    {
                        GameObject DotPrefabObject = Instantiate(Game.Instance.Settings.SetOnFirePrefab) as GameObject;
                        if (DotPrefabObject)
                        {
                            DotPrefabObject.transform.parent = transform;
                            DotPrefabObject.transform.localPosition = Vector3.zero;
                        }
                        break;
                    }
                }
            }

            Health -= ModDamage;
            float LifeStealPct = Game.Instance.GetStatValue(BuffStat.LifeStealPct);
            if (LifeStealPct > 0)
            {
                // Rounded up: 15 damage at 0.1 heals 2.
                int LifeStealAmt = Mathf.CeilToInt(ModDamage * LifeStealPct);
                Game.Instance.PlayerHealDamage(LifeStealAmt);
            }

            LastDamageTaken = ModDamage;
            // Normal amounts show as numbers scaled by min(2, (100 + d) / 100): 50 gives 1.5 and
            // anything from 100 up gives 2. The fixed large values map to their own labels, and
            // any other large amount shows "Death!".
            if (LastDamageTaken < 99999)
            {
                float Size = LastDamageTaken;
                float ScreenSize = Mathf.Min(2, (100 + Size) / 100.0f);
                Game.Instance.ShowFloatText(LastDamageTaken.ToString(), transform.position, Color.yellow, ScreenSize);
            }
            else if (LastDamageTaken == 987654321)
            {
                Game.Instance.ShowFloatText("Suicide!", transform.position, Color.red, 1);
            }
            else if (LastDamageTaken == 87654321)
            {
                Game.Instance.ShowFloatText("Thrown!", transform.position, Color.yellow, 1);
            }
            else if (Game.Instance.InstaKill && (int)LastDamageTaken == 9999999)
            {
                Game.Instance.ShowFloatText("InstaKill!", transform.position, Color.yellow, 1);
            }
            else
            {
                Game.Instance.ShowFloatText("Death!", transform.position, Color.yellow, 1);
            }
            LastDamageTaken = -1;

            if (Game.Instance.DoubleDamageDuration > 0 && Time.time - LastShowXXTime > 1)
            {
                LastShowXXTime = Time.time;
                Game.Instance.ShowFloatText("XX", transform.position, Color.red, 1);
            }

            if (Health > 0)
                Game.Instance.ShowTimedHealthBar(this, 2);

            if (SpawnGroup)
                SpawnGroup.NotifyTakeDamage(this);

            // An enemy with a RockStormPrefab starts a turtle shield on every hit that reaches
            // here, even a zero hit; TurtleShield ignores calls while one is already active.
            if (RockStormPrefab)
                StartCoroutine(TurtleShield());
        }

        if (Health <= 0)
        {
            Died(Info);
        }
    }

    /// <summary>
    /// A stunned skeleton, and hits from a BiscuitBomb, an InstaDoomSphere or the inventory item
    /// with this fixed UID, deal damage normally instead of crumbling it.
    /// </summary>
    private bool CanCrumble(Game.DamageInfo Info)
    {
        if (StunTimer > 0)
            return false;

        if (Info.IsInstigatorType(typeof(BiscuitBomb)))
            return false;

        InventoryItem Instigator = Info.Instigator as InventoryItem;
        if (Instigator && Instigator.UID == "1bbf696d-858f-4bae-b828-e376141219a0")
            return false;

        if (Info.IsInstigatorType(typeof(InstaDoomSphere)))
            return false;

        return true;
    }

    /// <summary>
    /// Keeps the Death bool set until the animator's next state is Death, so the transition is not
    /// missed; the bool is then cleared.
    /// </summary>
    IEnumerator EnsureDeathAnim()
    {
        if (!Anim)
        {
            Anim = GetComponent<Animator>();
        }

        if (Anim)
        {
            Anim.SetBool("Death", true);
            while (!Anim.GetNextAnimatorStateInfo(0).IsName("Death"))
                yield return null;
            Anim.SetBool("Death", false);
        }
    }

    /// <summary>
    /// Particle effects stop first. Tornado kills skip the death effects. The spawn group and any
    /// prison are notified. The collider is removed, and the body is disposed of by dissolve or by
    /// falling according to DeathType. Both disposal paths destroy the object.
    /// </summary>
    public void Died(Game.DamageInfo Info)
    {
        TurnOffParticles();

        if (RockStormPrefab)
        {
            StartCoroutine(RockStormDeath());
        }

        bool DiedFromTornado = Info.Instigator && Info.Instigator.GetType() == typeof(TornadoMovement);
        if(!DiedFromTornado)
        {
	        PlayDeathEffects();
        }
        
        if (SpawnGroup)
            SpawnGroup.NotifyDied(this);
        
        if (NovaPrison)
        {
            NovaPrison.NotifyDied(this);
        }
        
        // Loot needs a kill from another source and no mini-game. RollCount starts at 1 and each
        // AddLootRoll buff adds its value, so one buff worth 2 gives three drops through the
        // pre-decrement loop.
        if(Info.Instigator != this && Drops && !MiniGame.HasInstance)
        {
            int RollCount = 1;
            IEnumerable<BuffInfo> AddRollBuffs = Game.Instance.ActiveBuffList.Where((Buff) => Buff.StatType == BuffStat.AddLootRoll);
            foreach (BuffInfo Buff in AddRollBuffs)
            {
                RollCount += (int)Buff.StatValue;
            }

            while (--RollCount >= 0)
                Drops.DropLootAt(transform, null);
        }
        
        Destroy(GetComponent<BoxCollider>());
        StartCoroutine(EnsureDeathAnim());
        Game.Instance.NotifyDied(gameObject);

        if (Info.DeathType == Game.DeathType.IceDisolve)
        {
            StartCoroutine(PlayDisolve(DisolveMatIce));
        }
        else if (Info.DeathType == Game.DeathType.FireDisolve)
        {
            StartCoroutine(PlayDisolve(DisolveMatFire));
        }
        else if (Info.DeathType == Game.DeathType.Disolve)
        {
            StartCoroutine(PlayDisolve(null));
        }
        else
        {
            StartCoroutine(WaitThenFall());
        }

        // Sent to this object and all its children; receivers are optional.
        BroadcastMessage("OnDeath", SendMessageOptions.DontRequireReceiver);
    }

    void TurnOffParticles()
    {
        ParticleSystem[] ParticleSystems = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem PS in ParticleSystems)
        {
            if (PS)
                PS.Stop();
        }
    }

    /// <summary>
    /// After DisolveDelay the optional material is applied; null keeps the current one. _Cutoff
    /// then rises from 0 to 1 over DisolveTime, floored at 0.1 s, so DisolveTime 2 gives 0.5 per
    /// second. The object is destroyed whether or not the shader has _Cutoff.
    /// </summary>
    IEnumerator PlayDisolve(Material DisolveMat)
    {
        yield return new WaitForSeconds(DisolveDelay);
        Renderer Rend = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
        if (Rend)
        {
            if (DisolveMat)
            {
                Rend.material = DisolveMat;
            }

            if (Rend.material.HasProperty("_Cutoff"))
            {
                float CutOff = 0;
                float CutOffRate = 1.0f / Mathf.Max(0.1f, DisolveTime);
                while (gameObject && Rend && CutOff < 1)
                {
                    CutOff = Mathf.Min(CutOff + CutOffRate * Time.deltaTime, 1);
                    Rend.material.SetFloat("_Cutoff", CutOff);
                    yield return null;
                }
            }
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// The SpeedMod parameter hides the field of the same name and goes to the inherited
    /// SpeedModifier; the field itself is only quartered through Slowed. The tint is the same for
    /// all renderers, and the color read last before tinting is the one restored.
    /// </summary>
    public IEnumerator ApplyIceEffect(float SpeedMod, float Duration)
    {
        if (CanBeSlowed)
        {
            Slowed = true;
            Color MainColor = Color.white;
            List<Renderer> Renderers = new List<Renderer>(gameObject.GetComponentsInChildren<SkinnedMeshRenderer>());
            foreach (Renderer Rend in Renderers)
            {
                if (Rend && Rend.material.HasProperty("_Color"))
                {
                    MainColor = Rend.material.GetColor("_Color");
                    Rend.material.SetColor("_Color", new Color(0, 0.5f, 1, 1));
                }
            }

            this.SpeedModifier = SpeedMod;
            yield return new WaitForSeconds(Duration);
            Slowed = false;
            this.SpeedModifier = 1;

            foreach (Renderer Rend in Renderers)
            {
                if (Rend && Rend.material.HasProperty("_Color"))
                {
                    Rend.material.SetColor("_Color", MainColor);
                }
            }
        }
    }

    /// <summary>
    /// Stops any current run first. With a count it plays that many enrage effects 10 s apart. With
    /// -1 it repeats every 10 s while movement is paused, then enrages once more if not running.
    /// Either way it ends by starting DoRunningBehavior.
    /// </summary>
    public IEnumerator StartEnrage(int EnrageCount = -1)
    {
        Running = false;
        float ReEnrageDelay = 10;
        if(EnrageCount != -1)
        {
            while(EnrageCount > 0 && Health > 0)
            {
                yield return StartCoroutine(DoEnrageEffects());
                EnrageCount--;
                if (EnrageCount > 0)
                    yield return new WaitForSeconds(ReEnrageDelay);
            }
        }
        else
        {            
            while(PauseMovement && Health > 0)
            {
                yield return StartCoroutine(DoEnrageEffects());
                yield return new WaitForSeconds(ReEnrageDelay);
            }

            if (!Running)
                yield return StartCoroutine(DoEnrageEffects());
        }
        
        StartCoroutine(DoRunningBehavior());
    }

    /// <summary>
    /// Fires the signature trigger, spawns an unparented enrage effect and shows "ENRAGE!"; it does
    /// nothing for a dead enemy.
    /// </summary>
    IEnumerator DoEnrageEffects()
    {            
        if (Health > 0)
        {
            Anim.SetTrigger("PlaySignature");
            GameObject EnrageObj = (GameObject)Instantiate(EnragePrefab);
            EnrageObj.transform.position = transform.position;
            Game.Instance.ShowFloatText("ENRAGE!", transform.position + DamageTextOffset * 5, Color.red, 1);

            yield return null;
        }
    }

    /// <summary>
    /// One run: a 2.75 s wind-up with speed held at 0, then running for RunDuration or until the
    /// spline end. After that it stops and hands over to RunCooldown, which makes the cycle repeat.
    /// A pause, death or cancelled run at either check exits without stopping or rescheduling.
    /// </summary>
    IEnumerator DoRunningBehavior()
    {
        if(!ReachedEnd && !Running && Health > 0)
        {
            Running = true;
            RunningPaused = true;
            yield return new WaitForSeconds(2.75f);

            float RunningTime = Time.time + RunDuration;        
            RunningPaused = false;

            if(!Running || PauseMovement || Health <= 0)
                yield break;     

            Anim.SetTrigger("EnrageToRun");

            while(Time.time < RunningTime && !ReachedEnd)
            {
                yield return null;
            }

            if(!Running || PauseMovement || Health <= 0)
                yield break;    

            Anim.SetTrigger("StopRunning");
            Running = false;

            StartCoroutine(RunCooldown());
        }
    }

    /// <summary>
    /// Only RunByDefault enemies cycle: walk for WalkDuration, then a single enrage that leads into
    /// the next run.
    /// </summary>
    IEnumerator RunCooldown()
    {
        if (!ReachedEnd && RunByDefault && Health > 0)
        {
            yield return new WaitForSeconds(WalkDuration);
            StartCoroutine(StartEnrage(1));
        }
    }

    /// <summary>
    /// Pauses the enemy behind a temporary shield for a random time, fades the shield, then
    /// resumes. If the enemy is at the spline end once no shield is active, it kills itself.
    /// </summary>
    IEnumerator TurtleShield()
    {
        if (Health > 0 && !TurtleShielding)
        {
            TurtleShielding = true;
            GameObject TempShield = (GameObject)Instantiate(TempShieldEffect, transform.position, Quaternion.identity);
            
            PauseMoving(true);
            yield return new WaitForSeconds(Random.Range(TurtleShieldDurationMin, TurtleShieldDurationMax));

            List<Renderer> TempShieldRenList = new List<Renderer>(TempShield.GetComponentsInChildren<Renderer>());
            yield return StartCoroutine(FadeTempShield(TempShieldRenList));

            Destroy(TempShield);

            TurtleShielding = false;
            PauseMoving(false);
        }

        if (ReachedEnd && !TurtleShielding)
        {
            TakeDamage(Game.MakeDamageInfo(987654321, this, Game.DeathType.Fall));
        }
    }

    /// <summary>
    /// Keeps the enemy hidden, paused and immune to damage until the meteor dropped from 50 units
    /// above explodes. It then shows the enemy behind a temporary shield for 3 s plus the fade
    /// before normal play resumes. The meteor's FallingRockExplode component is expected to be
    /// present.
    /// </summary>
    IEnumerator MeteorSpawn()
    {
        CanTakeDamage = false;
        PauseMoving(true);
        List<Renderer> RenList = new List<Renderer>(gameObject.GetComponentsInChildren<Renderer>());
        foreach(Renderer Ren in RenList)
        {
            Ren.enabled = false;
        }              

        GameObject Spawned = (GameObject)Instantiate(MeteorPrefab, transform.position, Quaternion.identity);
        if(Spawned)
        {
            FallingRockExplode FallingRock = Spawned.GetComponent<FallingRockExplode>();
            Spawned.transform.position = transform.position + new Vector3(0, 50, 0);
            FallingRock.Instigator = this; 

            while(!FallingRock.Exploded)
                yield return null;

            if(SpawnEffectPrefab)
            {
                GameObject SpawnEffect = (GameObject)Instantiate(SpawnEffectPrefab);
                SpawnEffect.transform.position = transform.position;
            } 
        }

        foreach(Renderer Ren in RenList)
        {
            Ren.enabled = true;
        }    

        GameObject TempShield = (GameObject)Instantiate(TempShieldEffect, transform.position, Quaternion.identity);
        List<Renderer> TempShieldRenList = new List<Renderer>(TempShield.GetComponentsInChildren<Renderer>());
        yield return new WaitForSeconds(3);
        yield return StartCoroutine(FadeTempShield(TempShieldRenList));

        Destroy(TempShield);

        PauseMoving(false);        
        MeteorSpawning = false;
        CanTakeDamage = true;
    }

    /// <summary>
    /// Alpha drops by 0.5 per second, so the fade ends after about 2 s, within the 3 s limit.
    /// </summary>
    IEnumerator FadeTempShield(List<Renderer> RenList)
    {
        float TimeStarted = Time.time + 3;
        float Alpha = 1;
        while (TimeStarted > Time.time && Alpha > 0)
        {
            foreach (Renderer Ren in RenList)
            {
                Color TempColor = Ren.material.color;
                TempColor.a = Alpha;
                Ren.material.color = TempColor;
            }

            Alpha -= Time.deltaTime * 0.5f;
            yield return null;
        }
    }

    /// <summary>
    /// Dying at the spline end puts a rock storm of radius 10 on the castle; dying elsewhere puts
    /// it at the enemy's own position.
    /// </summary>
    IEnumerator RockStormDeath()
    {
        if (ReachedEnd)
        {
            GameObject RockStorm = (GameObject)Instantiate(RockStormPrefab, Game.Instance.CastleObject.transform.position, Quaternion.identity);
            RockStorm.GetComponent<RockStormManager>().Radius = 10;
        }
        else
        {
            GameObject RockStorm = (GameObject)Instantiate(RockStormPrefab, transform.position, Quaternion.identity);
        }

        if (DeathEffectPrefab)
        {
            GameObject DeathEffect = (GameObject)Instantiate(DeathEffectPrefab, transform.position, Quaternion.identity);
        }
        
        yield return null;
    }

    /// <summary>
    /// Plays only when a hint sound name is set; TakeDamage calls it when damage is blocked.
    /// </summary>
    void PlayEnemyHint()
    {
        if(!string.IsNullOrEmpty(EnemyHintSoundName))
        {
            Game.Instance.PlayEnemyHint(EnemyHintSoundName);
        }
    }
}
