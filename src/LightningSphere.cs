/*
 * Grows a trigger sphere around its parent object and damages that parent once per second until it
 * expires. Update lerps the collider radius, counts DestroyAfterTime down and sends TakeDamage to
 * the host. It ends on timeout, when the host enemy's health is gone, or when the host
 * destructable shows its damage model; EndOfLife then destroys the sphere after its particles die.
 * Trigger entries go to TriggerEnterEvent subscribers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(SphereCollider))]
public class LightningSphere : MonoBehaviour
{
    //Delegates ------------------------------
    public event System.Action<LightningSphere, Collider> TriggerEnterEvent;
    //Public Data Members --------------------
    public float ScaleFrom;
    public float ScaleTo = 1.0f;
    public float ScaleDuration = 1.0f;
    public int ChainLen;
    public float DamagePerSec;
    public float DestroyAfterTime;      // Counts down; once it reaches 0, plays end-of-life animation and deletes.
    public Component Instigator;
    public LightningSphere ParentSphere;
    public EnemyAI HostEnemy;
    public GameObject HostObject;
    public Destructable HostDestructable;
    public List<GameObject> HitTargets;
    public AudioClip LightningEndSound;
    public AudioObject LightningLoop;

    //Public Properites ----------------------
    public LightningSphere TopParentSphere
    {
        get
        {
            // Goes up one link only: the parent sphere if set, otherwise this sphere.
            return ParentSphere ?? this;
        }
    }
    //Private Data Members -------------------
    private float _lastTimeDamaged = 0;
	private float DamageAccum;
    private float ScaleElapsed;
    private SphereCollider SphereCol;
    private int NumShattered;
    private bool ShuttingDown;

    //Built ins ------------------------------
    void Awake()
    {
        // Damage is credited to this sphere unless another component is assigned afterward.
        Instigator = this;
        HostEnemy = null;
        HitTargets = new List<GameObject>();
        SphereCol = GetComponent<SphereCollider>();
		SphereCol.radius = ScaleFrom;
		SphereCol.isTrigger = true;
        NumShattered = 0;
        ShuttingDown = false;
    }

    void Start()
    {
        ScaleElapsed = 0.0f;
        // Start needs a parent transform; that parent is the object damaged and checked for a
        // damage model.
        HostObject =  transform.parent.gameObject;
        HostDestructable = HostObject.GetComponent<Destructable>();
    }

    void OnDestroy()
    {
        if(LightningLoop)
        {
            LightningLoop.Stop();
        }
        if (TriggerEnterEvent != null)
        {
            foreach (System.Delegate D in TriggerEnterEvent.GetInvocationList())
            {
                TriggerEnterEvent -= D as System.Action<LightningSphere, Collider>;
            }
        }
    }

    void Update()
    {
        if (!Game.Instance.Paused)
        {
            //Animate------------------------------
            ScaleElapsed = Mathf.Min(ScaleElapsed + Time.deltaTime, ScaleDuration);
            // Zero duration leaves the radius at ScaleFrom. With ScaleFrom 0, ScaleTo 1 and
            // duration 1, the radius is 0.5 after half a second.
            if (ScaleDuration != 0.0f)
                SphereCol.radius = Mathf.Lerp(ScaleFrom, ScaleTo, ScaleElapsed / ScaleDuration);
            //Do over time damage------------------------------
            if (DestroyAfterTime > 0)
            {
                DestroyAfterTime = Mathf.Max(0, DestroyAfterTime - Time.deltaTime);
            }
            // A DestroyAfterTime of zero, including one left at its default, ends the sphere on
            // its first unpaused frame.
            if (DestroyAfterTime == 0 ||
                 (HostEnemy && HostEnemy.Health <= 0) ||
                 (HostDestructable && HostDestructable.ShowDamageModel))
            {
                //Die.
                if (!ShuttingDown)
                {
                    if (LightningEndSound)
                    {
                        AudioController.Play(LightningEndSound.name, transform);
                    }
                    ShuttingDown = true;
                    StartCoroutine(EndOfLife());
                }
            }
            else if(Time.time > _lastTimeDamaged + 1.0f)
            {
                _lastTimeDamaged = Time.time;
                // DamagePerSec is truncated before modifiers. For an enemy host with 10.7 damage
                // per second and bonuses of 0.2 and 0.1, 10 × 1.3 rounds to 13; other hosts take
                // the truncated 10.
                int Damage = (int)DamagePerSec;
                if (HostEnemy)
                {
                    float statModDamage = 0f; // Attack of the caster
                    statModDamage += Game.Instance.GetStatValue(BuffStat.DamagePct);
                    statModDamage += Game.Instance.GetStatValue(BuffStat.DamageSpellPct);
                    Damage = Mathf.RoundToInt(Damage * (1f + statModDamage));
                }
                HostObject.SendMessage("TakeDamage", Game.MakeDamageInfo(Damage, Instigator, Game.DeathType.Fall));
            }
        }
    }

    public void AddHitTarget(GameObject GameObj)
    {
        HitTargets.Add(GameObj);
        EnemyAI Enemy = GameObj.GetComponent<EnemyAI>();
        if(Enemy && Enemy.NovaPrison)
        {
            NumShattered += 1;
            // The achievement is set only when the second such enemy is added.
            if(NumShattered == 2)
            {
                Wizards.Achievement.SetStatus("wizards.achv.electricice", 1.0f);
            }
        }
    }

    //Send new targets to our parent sphere for it to manage.
    void OnTriggerEnter(Collider Other)
    {
        EnemyAI parentEnemy = transform.parent ? transform.parent.GetComponent<EnemyAI>() : null;
        // A shielded parent enemy stops the sphere from reporting new targets.
        if (parentEnemy && parentEnemy.Shield > 0)
        {
            return;
        }

        if (TriggerEnterEvent != null)
        {
            TriggerEnterEvent(this, Other);
        }
    }

    private IEnumerator EndOfLife()
    {
        ParticleSystem[] ParticleSystems = GetComponentsInChildren<ParticleSystem>();
        foreach(ParticleSystem PS in ParticleSystems)
        {
            if(PS)
            {
                PS.Stop();
                PS.enableEmission = false;
            }
        }
        int NumAlive = 0;
        // Polls once per frame until no child particle system is alive; systems destroyed in the
        // meantime count as dead.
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
}
