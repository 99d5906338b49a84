/*
 * Counts kills made within a timed window and turns them into streak rewards. Start builds one
 * child Killstreak for each Datum and records the largest threshold. AddKill passes every kill to
 * each streak. A streak that reaches its threshold calls back into SpawnKillstreakReward and then
 * NotifyKillstreakComplete. Update runs the cooldown down and, once it reaches zero, resets every
 * streak, both counters and the particle effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KillstreakManager : MonoBehaviour
{
    [Serializable]
    public class Datum
    {
        public int Kills;
        public Killstreak.RewardType Reward;
        public int RewardAmount;
        public string SoundEffect;
        public Datum Clone()
        {
            return new Datum()
            {
                Kills = Kills,
                Reward = Reward,
                RewardAmount = RewardAmount,
                SoundEffect = SoundEffect
            };
        }
    }
    /// <summary>
    /// Gates only rewards and completion feedback; streaks keep counting kills and completing while
    /// it is false.
    /// </summary>
    public bool Enabled = false;
    /// <summary>
    /// Length of the kill window in seconds; ResetCooldown copies it into mCooldownTimer.
    /// </summary>
    public float KillTimer = 10.0f;

    /// <summary>
    /// Streak definitions copied onto runtime Killstreak objects in Start, so later edits to this
    /// list do not reach the spawned streaks.
    /// </summary>
    [HideInInspector]
    public List<Datum> Datums = new List<Datum>();
    public Pickup ManaPickup;
    public Pickup CoinPickup;
    public Pickup GemPickup;

    private List<Killstreak> mKillstreaks = new List<Killstreak>();
    /// <summary>
    /// Seconds left before Update resets every streak; it never drops below zero.
    /// </summary>
    private float mCooldownTimer;
    /// <summary>
    /// Kills since the last reset; zero marks the first kill of a new run in AddKill.
    /// </summary>
    private int mKillCount;
    /// <summary>
    /// Largest Kills threshold among the spawned streaks; stays zero when Datums is empty.
    /// </summary>
    private int mMaxKillstreak;
    /// <summary>
    /// Threshold of the last streak that completed while enabled; decides whether the next
    /// completion is announced.
    /// </summary>
    private int mLastKillNotifyCount;
    /// <summary>
    /// Taken from the player in Start and null when there is no Game instance, player or effect;
    /// every use checks it.
    /// </summary>
    private ParticleSystem KillStreakFX;

    void Awake()
    {
        mCooldownTimer = 0.0f;
        mKillCount = 0;
        mMaxKillstreak = 0;
        mLastKillNotifyCount = 0;
    }

    // Use this for initialization
    void Start()
    {
        if (Game.HasInstance)
        {
            GameObject PlayerObj = Game.Instance.PlayerObject;

            if (PlayerObj)
            {
                Player P = PlayerObj.GetComponent<Player>();
                if (P)
                {
                    KillStreakFX = P.KillStreakEffect;
                }
                if (KillStreakFX)
                {
                    // Emission starts off and is only switched on by a completed streak.
                    KillStreakFX.enableEmission = false;
                }
            }
        }
        foreach (Datum DatumKilStreak in Datums)
        {
            // A null prefab makes SpawnKillstreak build a bare GameObject with a Killstreak,
            // parented to this manager.
            Killstreak StreakPrefab = SpawnKillstreak(null);
            StreakPrefab.Kills = DatumKilStreak.Kills;
            StreakPrefab.Reward = DatumKilStreak.Reward;
            StreakPrefab.RewardAmount = DatumKilStreak.RewardAmount;
            StreakPrefab.SoundEffect = DatumKilStreak.SoundEffect;
            StreakPrefab.gameObject.transform.parent = transform;
            StreakPrefab.gameObject.SetActive(true);
            StreakPrefab.name = string.Format("{0}-Killstreak", StreakPrefab.Kills);
            mKillstreaks.Add(StreakPrefab);
            // Reset sets Enabled to true; without it the new streak would ignore every kill,
            // because Enabled starts false.
            StreakPrefab.Reset();
            // Example: Datums with Kills 3, 5 and 10 leave mMaxKillstreak at 10.
            if (StreakPrefab.Kills > mMaxKillstreak)
            {
                mMaxKillstreak = StreakPrefab.Kills;
            }
        }
        ResetCooldown();
    }
    
    void Update()
    {
        // With KillTimer 10 and no kills, the timer reaches zero after about 10 seconds and the
        // next frame resets everything, which refills the timer. A KillTimer of zero or less makes
        // this reset happen every frame.
        if (mCooldownTimer > 0.0f)
        {
            mCooldownTimer = Mathf.Max(0.0f, mCooldownTimer - Time.deltaTime);
        }
        else
        {
            ResetKillstreaks();
        }
    }

    //Notify all of our killstreaks of our new kill and then reset the cooldown.
    public void AddKill(EnemyAI killed)
    {
        // Only the first kill of a run refills the timer. Later kills do not extend it, so the
        // window runs from that first kill unless a completed streak refills it.
        if(mKillCount == 0)
        {
            ResetCooldown();
        }
        mKillCount += 1;
        // Each streak counts on its own. With thresholds 3 and 5, the third kill completes the
        // 3-kill streak, which then ignores kills until the next reset, while the 5-kill streak
        // keeps counting.
        foreach(Killstreak KS in mKillstreaks)
        {
            KS.AddKill(killed);
        }
    }
    
    //Called from one of the killstreaks when it has reached it's set number of kills.
    public void NotifyKillstreakComplete(Killstreak Streak, EnemyAI Killed)
    {
        // Returns before changing anything, so while disabled the cooldown is not refilled and
        // mLastKillNotifyCount stays unchanged.
        if(!Enabled) return;
        // Only a threshold at least as high as the last announced one gets the sound and message.
        // If 3 and then 5 complete, both are announced; a lower threshold completing after a
        // higher one is silent.
        if(Streak.Kills >= mLastKillNotifyCount)
        {
            if (!string.IsNullOrEmpty(Streak.SoundEffect))
            {
                AudioController.Play(Streak.SoundEffect);
            }
            Vector3 killstreakPos = new Vector3(0,
                                                Streak.Kills + 2,
                                                0);
            Game.Instance.KillstreakUI.UpdateKillstreak(string.Format("New KillStreak: {0} Kills!", Streak.Kills));
        }
        // Completing a lower streak refills the window for the next one. Completing the largest
        // lets the timer run out, and then everything resets.
        if(Streak.Kills < mMaxKillstreak)
        {
            ResetCooldown();
        }
        if (KillStreakFX)
        {
            KillStreakFX.enableEmission = true;
            // The effect grows with the streak: a 5-kill streak gives an emission rate of 10 and a
            // start speed of 5.
            KillStreakFX.emissionRate = Streak.Kills * 2;
            KillStreakFX.startSpeed = Streak.Kills;
        }
        mLastKillNotifyCount = Streak.Kills;
    }

    public void SpawnKillstreakReward(Killstreak killstreak, EnemyAI enemy)
    {
        // Nothing is given while disabled, for a missing streak or enemy, or for a zero or
        // negative amount.
        if(!Enabled) return;
        if(!killstreak || !enemy) return;
        if(killstreak.RewardAmount <= 0) return;
        Vector3 pos = new Vector3(0, killstreak.Kills, 0);
        if(killstreak.Reward == Killstreak.RewardType.XP)
        {
            // The message shows the value AddXp returns rather than RewardAmount.
            int xp = Game.Instance.AddXp(killstreak.RewardAmount);
            Game.Instance.KillstreakUI.UpdateKillstreak(string.Format("{0} Kill Bonus : +{1:N0} XP", killstreak.Kills, xp));
        }
        else
            if(killstreak.Reward == Killstreak.RewardType.Mana)
            {
                // If a pickup prefab is missing, that reward is skipped with no message. The
                // pickup reward types each spawn at the enemy and carry RewardAmount as their
                // value.
                if (ManaPickup)
                {
                    Pickup p = Instantiate(ManaPickup) as Pickup;
                    if(p )
                    {
                        p.PickupValue = killstreak.RewardAmount;
                        p.transform.position = enemy.transform.position;
                        Game.Instance.KillstreakRewardUI.UpdateKillstreak(string.Format("+{0:N0} Mana", killstreak.RewardAmount), new Color(4.0f / 255.0f, 247.0f / 255.0f, 1.0f));
                        Game.Instance.PlaceSpawnedPickup(p.gameObject, enemy.transform.position);
                    }
                }
            }
            else
                if(killstreak.Reward == Killstreak.RewardType.Coins)
                {
                    if(CoinPickup)
                    {
                        Pickup p = Instantiate(CoinPickup) as Pickup;
                        if(p )
                        {
                            p.PickupValue = killstreak.RewardAmount;
                            p.transform.position = enemy.transform.position;
                            Game.Instance.KillstreakRewardUI.UpdateKillstreak(string.Format("+{0:N0} Gold", killstreak.RewardAmount), new Color(1.0f, 1.0f, 0.0f));
                            Game.Instance.PlaceSpawnedPickup(p.gameObject, enemy.transform.position);
                        }
                    }
                }
                else
                    if(killstreak.Reward == Killstreak.RewardType.Gems)
                    {
                        if(GemPickup)
                        {
                            Pickup p = Instantiate(GemPickup) as Pickup;
                            if(p )
                            {
                                p.PickupValue = killstreak.RewardAmount;
                                p.transform.position = enemy.transform.position;
                            // Gems are announced with floating text placed Kills units below the
                            // player's position, rather than through the reward UI used for mana
                            // and coins.
                            ShowFloatingText(string.Format("{0} Kill Bonus : +{1:N0} Gems", killstreak.Kills, killstreak.RewardAmount),
                                             Game.Instance.PlayerObject.transform.position - pos, new Color(1.0f, 134f/255f, 134f/255f));
                                Game.Instance.PlaceSpawnedPickup(p.gameObject, enemy.transform.position);
                            }
                        }
                    }
    }

    /// <summary>
    /// Re-enables every streak, zeroes both counters and refills the timer, so Update does not
    /// reset again on the next frame.
    /// </summary>
    private void ResetKillstreaks()
    {
        foreach(Killstreak KS in mKillstreaks)
        {
            KS.Reset();
        }
        mKillCount = 0;
        mLastKillNotifyCount = 0;
        ResetCooldown();
        if (KillStreakFX)
        {
            KillStreakFX.enableEmission = false;
        }
    }

    private void ResetCooldown()
    {
        mCooldownTimer = KillTimer;
    }

    /// <summary>
    /// Timed banner: waits 2 s, plays the sound, waits 1 s, scales the HUD in and fills its header
    /// and kill labels. After 2 more seconds it fades the header and sends the kill label toward
    /// the level label, growing it over 0.65 s, then hides and restores the HUD.
    /// </summary>
    private IEnumerator KillstreakHUD(Killstreak killstreak)
    {
        GameObject killstreakHUD = Game.Instance.SpellMan.UnlockKillstreak;
        if (killstreakHUD && killstreak.Kills > 0)
        {
            //Wait for the kill object to destroy itself.
            yield return new WaitForSeconds(2.0f);
            if (!string.IsNullOrEmpty(killstreak.SoundEffect))
            {
                AudioController.Play(killstreak.SoundEffect);
            }
            yield return new WaitForSeconds(1.0f);
            killstreakHUD.transform.localPosition = Vector3.zero;
            killstreakHUD.SetActive(true);
            TweenScale.Begin(killstreakHUD, 0.35f, Vector3.one);

            Transform headerTrans = killstreakHUD.transform.Find("Label - Header");
            UILabel headerLabel = headerTrans ? headerTrans.GetComponent<UILabel>() : null;
            if (headerLabel)
            {
                headerLabel.color = Color.white;
            }
            Transform killTrans = killstreakHUD.transform.Find("Label - Kills");
            UILabel killLabel = killTrans ? killTrans.GetComponent<UILabel>() : null;
            if (killLabel)
            {
                killLabel.text = killstreak.Kills.ToString() + " Kills!";
            }

            yield return new WaitForSeconds(2.0f);

            if (headerTrans)
            {
                TweenAlpha.Begin(headerTrans.gameObject, 0.35f, 0.0f);
            }
            if (killTrans)
            {
                Vector3 origLabelScale = killTrans.localScale;
                if (Game.Instance.Hud.LevelLabel)
                {
                    Vector3 destPos = Game.Instance.Hud.LevelLabel.transform.position;
                    // The level label's world position is converted into the kill label parent's
                    // local space, so it can serve as the tween target.
                    destPos = killTrans.parent.worldToLocalMatrix.MultiplyPoint3x4(destPos);
                    TweenPosition.Begin(killTrans.gameObject, 0.65f, destPos);
                }
                TweenScale.Begin(killTrans.gameObject, 0.65f, new Vector3(24.0f, 24.0f, 1.0f));
                yield return new WaitForSeconds(0.65f);
                killstreakHUD.SetActive(false);
                killstreakHUD.transform.localScale = origLabelScale;
                killTrans.localPosition = Vector3.zero;
                killTrans.localScale = origLabelScale;

            }
            // Once the run has reached the largest threshold, all streaks reset as soon as the
            // banner ends, without waiting for the timer.
            if (mKillCount >= mMaxKillstreak)
            {
                ResetKillstreaks();
            }
            yield return null;
        }

    }

    /// <summary>
    /// Clones the prefab when one is given, or else builds an empty GameObject with a Killstreak.
    /// Either result is parented to this manager.
    /// </summary>
    private Killstreak SpawnKillstreak(Killstreak prefab)
    {
        Killstreak NewKillstreak = null;
        if(prefab)
        {
            NewKillstreak = Instantiate(prefab) as Killstreak;
        }
        else
        {
            GameObject KillstreakGO = new GameObject();
            KillstreakGO.AddComponent<Killstreak>();
            NewKillstreak = KillstreakGO.GetComponent<Killstreak>();
        }
        if(NewKillstreak)
        {
            NewKillstreak.transform.parent = transform;
        }
        return NewKillstreak;
    }

    /// <summary>
    /// Clones the spell manager's floating-text template under it, converts the world position to
    /// HUD-local coordinates, and sets the colour and text of the first child label. Does nothing
    /// without a spell manager or an instantiated object.
    /// </summary>
    public void ShowFloatingText(string text, Vector3 position, Color color)
    {
        if (!Game.Instance.SpellMan)
            return;
        GameObject floatingTextObj = Instantiate(Game.Instance.SpellMan.FloatKillstreakTextUI) as GameObject;
        if(!floatingTextObj)
            return;
        floatingTextObj.SetActive(true);
        floatingTextObj.transform.parent = Game.Instance.SpellMan.transform;
        floatingTextObj.transform.localScale = Vector3.one;
        floatingTextObj.transform.localPosition = Game.Instance.Hud.WorldToHudLocalPos(position);
        UILabel textLabel = floatingTextObj.GetComponentInChildren<UILabel>();
        if(textLabel)
        {
            textLabel.color = color;
            textLabel.text = text;
        }
    }
}
