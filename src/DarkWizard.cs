/*
 * Runs a boss that moves its parent castle between three locations, enabling a spawn group at
 * each, shielding itself and casting spells at the player. BattleLogic drives each pass as a
 * coroutine: pick a location, relocate, enable spawns, recast the shield, cast while shielded,
 * then channel a teleport. A positive NumIceNova interrupts the teleport, after which the boss
 * keeps casting until TeleportAfterDamageX health is lost. OnSpawned and OnDied keep the enemy
 * list and the attack spell pool in step with spawned beasts, and Update only eases rotation
 * toward DesiredRotation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DarkWizard : EnemyAI
{
    /// <summary>
    /// Start overwrites these with objects named CastleLoc01 to CastleLoc03 found anywhere under
    /// the root, or with null when none is found.
    /// </summary>
    public GameObject CastleLoc01;
    public GameObject CastleLoc02;
    public GameObject CastleLoc03;

    public Spell SpellNightShield;
    public Spell SpellMagicMissile;
    public Spell SpellFireExplosion;
    public Spell SpellIceNova;

    /// <summary>
    /// Minimum level time between actions such as shielding an ally; it is also the first delay
    /// after each relocation.
    /// </summary>
    public float ActionCooldown = 1;
    public float AttackCooldown = 5;
    /// <summary>
    /// Spell delay used when the shield is down at cast time, as in the loop after an interrupted
    /// teleport.
    /// </summary>
    public float AttackCooldownNoShield = 5;
    public float TeleportCastTime;
    public int TeleportAfterDamageX;

    public float ShieldEnemyRadius = 15;
    public int ShieldEnemyAmount = 50;
    public GameObject ShieldEnemyPrefab;
    public GameObject ShieldEnemyBurstPrefab;

    public int HealthFor1Star;
    public int HealthFor2Star;

    private GameObject CastleObject;
    /// <summary>
    /// PickTeleportLoc's count of relocations and its last chosen location index, 0 to 2.
    /// </summary>
    private int TeleportCount;
    private int TeleportIndex;
    private bool TeleportInterupted;
    private Quaternion DesiredRotation;
    /// <summary>
    /// Degrees per second; a 180 degree turn takes 2 seconds.
    /// </summary>
    private float RotSpeed = 90;

    /// <summary>
    /// Attack pool for CheckCastSpell. SpellNightShield is never in it, and List.Remove drops a
    /// single occurrence.
    /// </summary>
    private List<Spell> SpellList = new List<Spell>();
    private List<EnemyAI> EnemyList = new List<EnemyAI>();
    private SpawnGroup CurrentGroup;

    protected override void Start()
    {
        CastleLoc01 = FindCastleLoc("CastleLoc01");
        CastleLoc02 = FindCastleLoc("CastleLoc02");
        CastleLoc03 = FindCastleLoc("CastleLoc03");

        SetSpellCaster(SpellNightShield, gameObject);
        SetSpellCaster(SpellMagicMissile, gameObject);
        SetSpellCaster(SpellFireExplosion, gameObject);
        SetSpellCaster(SpellIceNova, gameObject);

        SpellList.Add(SpellMagicMissile);
        SpellList.Add(SpellFireExplosion);
        SpellList.Add(SpellIceNova);

        // Castle is the parent object, we need to move that around
        CastleObject = transform.parent.gameObject;

        // Starting from the current facing keeps Update still until RotateTowardPlayer sets a
        // target.
        DesiredRotation = transform.rotation;

        Game.Instance.OnSpawned += OnSpawned;
        Game.Instance.OnDied += OnDied;

        Game.Instance.DarkWizard = this;
        Game.Instance.DarkWizardLevel = true;

        base.Start();

        // The coroutine checks Health only at the top of each pass, so it ends at the first pass
        // that starts with Health at zero or less.
        StartCoroutine(BattleLogic());
    }

    void SetSpellCaster(Spell Sp, GameObject GameObj)
    {
        if (Sp)
        {
            Sp.SetCaster(GameObj);
        }
    }

    void Update()
    {
        if (!Game.Instance.Paused)
        {
            if (transform.rotation != DesiredRotation)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, DesiredRotation, RotSpeed * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Depth-first search: it checks Parent's direct children by name with Transform.Find, then
    /// recurses into each child in order, returning the first match or null.
    /// </summary>
    Transform FindTransRecursive(Transform Parent, string TransName)
    {
        Transform ResultTrans = null;

        if (Parent)
        {
            ResultTrans = Parent.Find(TransName);
            if (!ResultTrans)
            {
                foreach (Transform Child in Parent)
                {
                    ResultTrans = FindTransRecursive(Child, TransName);
                    if (ResultTrans)
                    {
                        break;
                    }
                }
            }
        }

        return ResultTrans;
    }

    GameObject FindCastleLoc(string LocName)
    {
        if (!string.IsNullOrEmpty(LocName))
        {
            Transform Trans = FindTransRecursive(transform.root, LocName);
            if (Trans)
            {
                return Trans.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Lower remaining health earns more stars: dead gives 3, below HealthFor2Star gives 2, below
    /// HealthFor1Star gives 1, and anything else gives 0. With thresholds 1000 and 500, health 700
    /// earns 1 and health 300 earns 2.
    /// </summary>
    public int GetStarsEarned()
    {
        if (Health <= 0)
        {
            return 3;
        }
        else if (Health < HealthFor2Star)
        {
            return 2;
        }
        else if (Health < HealthFor1Star)
        {
            return 1;
        }
        return 0;
    }

    void OnSpawned(GameObject Spawned)
    {
        if (Spawned)
        {
            EnemyAI Enemy = Spawned.GetComponentInChildren<EnemyAI>();
            if (Enemy)
            {
                EnemyList.Add(Enemy);
                // While it lives, a dark beast withdraws Fire Explosion and a snow beast withdraws
                // Ice Nova; OnDied adds them back.
                switch (Enemy.Type)
                {
                    case EnemyAI.EnemyType.BeastDark:
                        SpellList.Remove(SpellFireExplosion);
                        break;

                    case EnemyAI.EnemyType.BeastSnow:
                        SpellList.Remove(SpellIceNova);
                        break;
                }
            }
        }
    }
    void OnDied(GameObject Died)
    {
        if (Died)
        {
            EnemyAI Enemy = Died.GetComponentInChildren<EnemyAI>();
            if (Enemy)
            {
                EnemyList.Remove(Enemy);
                switch (Enemy.Type)
                {
                    case EnemyAI.EnemyType.BeastDark:
                        SpellList.Add(SpellFireExplosion);
                        break;

                    case EnemyAI.EnemyType.BeastSnow:
                        SpellList.Add(SpellIceNova);
                        break;
                }
            }
        }
    }

    void RotateTowardPlayer()
    {
        Vector3 Direction = Game.Instance.PlayerObject.transform.position - transform.position;
        // Zeroing the height difference keeps the turn to yaw only.
        Direction.y = 0;

        Quaternion Rot = Quaternion.LookRotation(Direction);
        DesiredRotation = Rot;
    }

    /// <summary>
    /// The first three calls return locations 1, 2 and 3 in order. Later calls step 1 or 2 places
    /// ahead with equal odds, wrapped by modulo 3, so the same location never comes up twice in a
    /// row. From index 2, a step of 2 gives 4 % 3 = 1.
    /// </summary>
    GameObject PickTeleportLoc()
    {
        if (++TeleportCount > 3)
        {
            TeleportIndex += (Random.value < 0.5f) ? 1 : 2;
            TeleportIndex %= 3;
        }
        else
        {
            TeleportIndex = TeleportCount - 1;
        }

        switch (TeleportIndex)
        {
            case 0: return CastleLoc01;
            case 1: return CastleLoc02;
        }
        return CastleLoc03;
    }

    /// <summary>
    /// Channels the teleport for TeleportCastTime of level time and only records in
    /// TeleportInterupted whether it was cut short; the next BattleLogic pass does the actual
    /// relocation.
    /// </summary>
    IEnumerator TryToTeleport()
    {
        TeleportInterupted = false;

        float TeleportEndTime = Game.Instance.LevelDuration + TeleportCastTime;

        // The trigger bool is set for one frame and then cleared, so the animator sees a single
        // pulse.
        Anim.SetBool("Teleport", true);

        yield return null;
        Anim.SetBool("Teleport", false);

        while (!TeleportInterupted && Game.Instance.LevelDuration < TeleportEndTime)
        {
            yield return null;

            // A positive NumIceNova on any checked frame interrupts the channel.
            TeleportInterupted = TeleportInterupted || NumIceNova > 0;
        }

        Anim.SetBool("TeleportEnd", true);

        yield return null;
        Anim.SetBool("TeleportEnd", false);

        // Waits for the animator to leave the teleport states while still watching for
        // interruption; once interrupted, the next loop waits for those same states to end without
        // further checks.
        AnimatorStateInfo Info = Anim.GetCurrentAnimatorStateInfo(0);
        while (!TeleportInterupted && (Info.IsName("Teleport.TeleportEnd") || Info.IsName("Teleport.TeleportLoop")))
        {
            yield return null;

            TeleportInterupted = TeleportInterupted || NumIceNova > 0;
            Info = Anim.GetCurrentAnimatorStateInfo(0);
        }
        while (TeleportInterupted && (Info.IsName("Teleport.TeleportEnd") || Info.IsName("Teleport.TeleportLoop")))
        {
            yield return null;
            Info = Anim.GetCurrentAnimatorStateInfo(0);
        }
    }

    /// <summary>
    /// Gives the target a full shield of ShieldEnemyAmount and attaches the optional effect at its
    /// origin, stored in ShieldEffect; null or dead targets are skipped.
    /// </summary>
    void ApplyShield(EnemyAI Target)
    {
        if (Target && Target.Health > 0)
        {
            Target.Shield = ShieldEnemyAmount;
            Target.ShieldMax = ShieldEnemyAmount;
            Target.ShieldBurstPrefab = ShieldEnemyBurstPrefab;
            if (ShieldEnemyPrefab)
            {
                GameObject Effect = Instantiate(ShieldEnemyPrefab, Target.transform.position, Target.transform.rotation) as GameObject;
                Effect.transform.parent = Target.transform;
                Effect.transform.localPosition = Vector3.zero;

                Target.ShieldEffect = Effect;
            }
        }
    }

    /// <summary>
    /// Despite its names, this keeps the unshielded enemy that is farthest away within
    /// ShieldEnemyRadius, using plain distance. Beasts and the two zombie types are skipped, and an
    /// enemy at distance 0 never wins. With enemies 5 and 12 away and a radius of 15, it picks the
    /// one at 12.
    /// </summary>
    EnemyAI ChooseShieldTarget()
    {
        EnemyAI Closest = null;
        float LastClosest = 0;
        for(int i = 0; i < EnemyList.Count; ++i)
        {
            EnemyAI Enemy = EnemyList[i];
            if(Enemy && Enemy.Shield <= 0)
            {
                if (Enemy.Type == EnemyAI.EnemyType.BeastDark
                    || Enemy.Type == EnemyAI.EnemyType.BeastSnow
                    || Enemy.Type == EnemyAI.EnemyType.ZombieKaze
                    || Enemy.Type == EnemyAI.EnemyType.ZombieSkeleton)
                {
                        continue;
                }

                Vector3 Dist = Enemy.transform.position - transform.position;
                float Sqr = Dist.magnitude;
                if (Sqr <= ShieldEnemyRadius && Sqr > LastClosest)
                {
                    LastClosest = Sqr;
                    Closest = Enemy;
                }
            }
        }
        return Closest;
    }

    /// <summary>
    /// The times are passed by ref so BattleLogic's loops keep them across frames. While shielded,
    /// shielding an ally comes first and costs only ActionCooldown. Otherwise, once NextSpellTime
    /// passes, spells are tried in random order without repeats, and the first with
    /// SpellCooldownTimer at or below zero is cast. If none is ready, NextSpellTime stays unchanged
    /// and the next frame tries again.
    /// </summary>
    void CheckCastSpell(ref float NextActionTime, ref float NextSpellTime)
    {
        if (Game.Instance.LevelDuration > NextActionTime)
        {
            if (Shield > 0)
            {
                EnemyAI Target = ChooseShieldTarget();
                if (Target && Target.Health > 0)
                {
                    NextActionTime = Game.Instance.LevelDuration + ActionCooldown;
                    ApplyShield(Target);
                    return;
                }
            }

            if (Game.Instance.LevelDuration > NextSpellTime)
            {
                List<Spell> SpellsToUse = new List<Spell>(SpellList);

                while (SpellsToUse.Count > 0)
                {
                    int RandomSpellIdx = Random.Range(0, SpellsToUse.Count);
                    Spell SpellToCast = SpellsToUse[RandomSpellIdx];
                    if (SpellToCast && SpellToCast.SpellCooldownTimer <= 0)
                    {
                        NextSpellTime = Game.Instance.LevelDuration + ((Shield > 0) ? AttackCooldown : AttackCooldownNoShield);
                        SpellToCast.CastSpell(gameObject, Game.Instance.PlayerObject);
                        break;
                    }

                    SpellsToUse.RemoveAt(RandomSpellIdx);
                }
            }
        }
    }

    void EnableSpawnGroup(GameObject GameObj)
    {
        // Disable previous Loc
        if (CurrentGroup)
        {
            CurrentGroup.gameObject.SetActive(false);
        }

        DarkCastleLoc Loc = (GameObj) ? GameObj.GetComponent<DarkCastleLoc>() : null;
        if (Loc)
        {
            CurrentGroup = Loc.GetNextSpawnGroup();
            if (CurrentGroup)
            {
                // Toggling off and then on forces a fresh activation even if the group was already
                // active, so its OnEnable handlers run again.
                CurrentGroup.gameObject.SetActive(false);
                CurrentGroup.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Yields each frame while the game is paused; callers nest it with yield return
    /// StartCoroutine.
    /// </summary>
    IEnumerator BlockWhilePaused()
    {
        while (Game.Instance.Paused)
        {
            yield return null;
        }
    }

    IEnumerator BattleLogic()
    {
        while (Health > 0)
        {
            // Wait if Paused
            yield return StartCoroutine(BlockWhilePaused());

            GameObject TeleportLoc = PickTeleportLoc();
            if (TeleportLoc)
            {
                // Move the Castle to the new location
                CastleObject.transform.parent = TeleportLoc.transform;
                CastleObject.transform.localPosition = Vector3.zero;
                CastleObject.transform.localRotation = Quaternion.identity;

                // Activate the next spawn group at this location
                EnableSpawnGroup(TeleportLoc);

                // Add Shield back
                SpellNightShield.CastSpell(gameObject, gameObject);

                /*
                 * HACK - The first spawn group wasnt being activated right away, so we're
                 * just waiting a bit (Requires 2 frame waits though)
                 */
                if (TeleportCount == 1)
                {
                    yield return null;
                    yield return null;
                }

                RotateTowardPlayer();

                // Do something, get Attacked, timeout
                float NextActionTime = Game.Instance.LevelDuration + ActionCooldown;
                float NextSpellTime = Game.Instance.LevelDuration + AttackCooldown;

                // Wait until the shield is up
                while (Shield <= 0)
                {
                    yield return StartCoroutine(BlockWhilePaused());
                }

                // Keep Casting until we are Attacked, waiting AttackCooldown inbetween casts
                while (Shield > 0)
                {
                    CheckCastSpell(ref NextActionTime, ref NextSpellTime);
                    yield return null;
                }

                // Start Teleporting
                yield return StartCoroutine(TryToTeleport());

                // After teleport is done wait until X Damage is done then start over
                if (TeleportInterupted)
                {
                    // With Health 800 and TeleportAfterDamageX 100, casting continues until Health
                    // falls below 700.
                    int TeleportHealth = Health - TeleportAfterDamageX;

                    while (Health >= TeleportHealth)
                    {
                        CheckCastSpell(ref NextActionTime, ref NextSpellTime);
                        yield return null;
                    }
                }
            }
            yield return null;
        }
    }
}
