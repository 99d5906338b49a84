using UnityEngine;

/// <summary>
/// One threshold of a kill streak, created and driven by KillstreakManager from its Datums.
/// </summary>
public class Killstreak : MonoBehaviour
{
    public enum RewardType
    {
        XP,
        Mana,
        Coins,
        Gems
    }
    public int Kills;
    public RewardType Reward;
    public int RewardAmount;
    public string SoundEffect;

    private int mKills;

    public bool Enabled
    {
        get;
        private set;
    }

    public int NumCompleted
    {
        get;
        private set;
    }

    // Use this for initialization
    void Awake()
    {
        mKills = 0;
    }

    // Use this for initialization
    void Start()
    {
    }
    
    //Add to our kill count and notify controller if we have reached the threshold.
    public void AddKill(EnemyAI killed)
    {
        // Once a streak fires it stays disabled until Reset, so each threshold pays out at most
        // once per streak window.
        if(!Enabled) return;
        mKills += 1;
        // Equality rather than >=, since the count is zeroed and Enabled is cleared right after
        // the threshold is hit.
        if(mKills == Kills)
        {
            // The reward is claimed before the completion notice, so the manager sees the payout
            // first.
            ClaimReward(killed);
            NotifyComplete(killed);
            mKills = 0;
            Enabled = false;
        }
    }
    //Reset our counts.
    public void Reset()
    {
        mKills = 0;
        Enabled = true;
    }
    
    private void ClaimReward(EnemyAI killed)
    {
        Game.Instance.KillstreakManager.SpawnKillstreakReward(this, killed);
    }

    private void NotifyComplete(EnemyAI Killed)
    {
        NumCompleted += 1;
        Game.Instance.KillstreakManager.NotifyKillstreakComplete(this, Killed);
    }
}
