/*
 * Shows the coin, gem and prophet-gem totals from the save and fades their panel in for five
 * seconds after a pickup. Start subscribes ShowUI to the Game's coin and gem pickup events. ShowUI
 * refreshes the labels and sets ShowUntilTime, Update compares that time with Time.time to start
 * at most one alpha tween per direction, and TweenAlphaFinished hides the objects once a fade-out
 * ends. FadeIn and FadeOut record which tween is running.
 */
using UnityEngine;

public class CoinGemUI : MonoBehaviour
{
    public GameObject CoinObject;
    public GameObject GemObject;

    public bool AlwaysShow = false;

    UIPanel Panel;

    public UILabel CoinLabel;
    public UILabel GemLabel;
    public UILabel ProphetLabel;

    /// <summary>
    /// Game time until which the panel stays shown. A value of -1 (AlwaysShow) fails both tests in
    /// Update, so no tween runs and the objects keep their current state.
    /// </summary>
    float ShowUntilTime = 0;

    bool FadeIn = false;
    bool FadeOut = false;


    void Start()
    {
        Game.Instance.OnCoinPickup += ShowUI;
        Game.Instance.OnGemPickup += ShowUI;

        if (CoinObject)
        {
            CoinLabel = CoinObject.GetComponentInChildren<UILabel>();
        }

        if (GemObject)
        {
            GemLabel = GemObject.GetComponentInChildren<UILabel>();
        }
        
        Panel = NGUITools.FindInParents<UIPanel>(gameObject);

        ShowUI();
    }

    void OnEnable()
    {
        if (CoinLabel)
        {
            CoinLabel.text = GameSave.Instance.GetCoins().ToString("N0");
        }

        if (GemLabel)
        {
            GemLabel.text = GameSave.Instance.GetGems().ToString("N0");
        }

        if (ProphetLabel)
        {
            ProphetLabel.text = GameSave.Instance.GetGemsProphet().ToString("N0");
        }
    }

    
    /// <summary>
    /// The int is ignored; it lets this method be added to the pickup events. For example, a pickup
    /// at time 10 keeps the panel up until 15.
    /// </summary>
    void ShowUI(int DoNotUseValue = 0)
    {
        ShowUntilTime = AlwaysShow ? -1.0f : Time.time + 5.0f;

        if (CoinLabel)
        {
            CoinLabel.text = GameSave.Instance.GetCoins().ToString("N0");
        }

        if (GemLabel)
        {
            GemLabel.text = GameSave.Instance.GetGems().ToString("N0");
        }

        if (ProphetLabel)
        {
            ProphetLabel.text = GameSave.Instance.GetGemsProphet().ToString("N0");
        }
    }

    void Update()
    {
        if (ShowUntilTime > Time.time)
        {
            // A pickup during a fade-out starts a fade-in and clears FadeOut, so the finished
            // callback then leaves the objects active.
            if (!FadeIn)
            {
                FadeIn = true;
                FadeOut = false;

                if (CoinObject)
                {
                    CoinObject.SetActive(true);
                }

                if (GemObject)
                {
                    GemObject.SetActive(true);
                }

                TweenAlpha tween = TweenAlpha.Begin(Panel.gameObject, 0.25f, 1.0f);
                tween.eventReceiver = gameObject;
                tween.callWhenFinished = "TweenAlphaFinished";
            }
        }
        else if (ShowUntilTime >= 0 && !FadeOut)
        {
            FadeIn = false;
            FadeOut = true;

            TweenAlpha tween = TweenAlpha.Begin(Panel.gameObject, 0.25f, 0.0f);
            tween.eventReceiver = gameObject;
            tween.callWhenFinished = "TweenAlphaFinished";
        }
    }


    void TweenAlphaFinished()
    {
        if (FadeOut)
        {
            FadeOut = false;

            if (CoinObject)
            {
                CoinObject.SetActive(false);
            }

            if (GemObject)
            {
                GemObject.SetActive(false);
            }
        }
        else if (FadeIn)
        {
            FadeIn = false;
        }
    }
}
