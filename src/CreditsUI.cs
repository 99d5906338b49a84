/*
 * Plays a scrolling credits roll built from a JSON resource whose top level maps category names to
 * objects, each mapping a credit heading to a list of names. On enable, ShowCredits starts the
 * music and fades a centred message in and out. It then lays out labels one beneath another,
 * starting below the centre. After the first heading and its name block fade in at the centre, it
 * starts UpdateLabels, which scrolls every active label upward each frame and returns labels that
 * have gone off the top to a pool. The roll ends by deactivating the object, either when it
 * finishes or on a background click, and OnDisable then stops the music and pools every label.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CreditsUI : MonoBehaviour {

    public UIFont LabelFont;

    public Vector3 HeaderScale = new Vector3(96, 96, 1);
    public Vector3 FooterScale = new Vector3(48, 48, 1);
    /// <summary>
    /// Units per second that UpdateLabels moves each label upward; 64 * 6 is 384.
    /// </summary>
    public float ScrollSpeed = 64 * 6;
    public float Spacing = 64;
    public GameObject Background;

    public string MusicName = "FinalBattleLoop";

    private UIPanel Panel;
    /// <summary>
    /// Most recently placed label. The next label goes directly beneath it, and when this is null
    /// layout restarts at y = -512.
    /// </summary>
    private UILabel LastLabel;
    private AudioObject AudioObj;
    /// <summary>
    /// Set once ShowCredits has placed every entry; after that, UpdateLabels deactivates the object
    /// as soon as no labels remain.
    /// </summary>
    private bool DoneProcessing;

    /// <summary>
    /// Labels in use are kept here; hidden labels wait in PooledLabels so later entries reuse them
    /// instead of creating new widgets.
    /// </summary>
    private List<UILabel> ActiveLabels = new List<UILabel>();
    private List<UILabel> PooledLabels = new List<UILabel>();

    private void OnEnable() {
        Panel = GetComponent<UIPanel>();
        if (Background) {
            UIEventListener.Get(Background).onClick += OnBackgroundClick;
        }
        // Because the coroutine starts here, each activation replays the credits from the
        // beginning.
        StartCoroutine(ShowCredits());
    }

    /// <summary>
    /// Deactivating the object also stops its coroutines; the music fades out over half a second
    /// and every label is pooled, so the next run starts empty.
    /// </summary>
    private void OnDisable() {
        if (AudioObj) {
            AudioObj.Stop(0.5f);
            AudioObj = null;
        }
        ReleaseAllToPool();
    }

    /// <summary>
    /// Ends the credits early through the same deactivation path used when the roll finishes.
    /// </summary>
    private void OnBackgroundClick(GameObject GameObj) {
        if (gameObject.activeSelf) {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reuses the oldest pooled label, or else creates one with the credits font, a 980 line width
    /// and shrink-to-fit. A new label is named after the active count, so it becomes Label003 when
    /// three labels are active. The label is activated and added to ActiveLabels; it can be null
    /// only if widget creation fails.
    /// </summary>
    private UILabel GetPooledLabel() {
        UILabel Label = null;
        if (PooledLabels.Count > 0) {
            Label = PooledLabels[0];
            PooledLabels.RemoveAt(0);
        }

        if (!Label) {
            Label = NGUITools.AddWidget<UILabel>(gameObject);
            if (Label) {
                Label.name = string.Format("Label{0:D3}", ActiveLabels.Count);
                Label.font = LabelFont;
                Label.shrinkToFit = true;
                Label.lineWidth = 980;
            }
        }
        if (Label) {
            Label.gameObject.SetActive(true);
            ActiveLabels.Add(Label);
        }
        return Label;
    }

    private void ReleaseToPool(UILabel Label) {
        if (Label) {
            // Clears LastLabel so that layout never measures from a label that has gone back to
            // the pool.
            if (LastLabel == Label) {
                LastLabel = null;
            }
            Label.gameObject.SetActive(false);
            ActiveLabels.Remove(Label);
            PooledLabels.Add(Label);
        }
    }

    private void ReleaseAllToPool() {
        // Destroyed entries are dropped first because ReleaseToPool ignores null, and a null at
        // index 0 would keep the loop from ever shrinking the list.
        ActiveLabels.RemoveAll(Label => Label == null);
        while (ActiveLabels.Count > 0) {
            ReleaseToPool(ActiveLabels[0]);
        }
    }

    private IEnumerator ShowCredits() {
        // Stops without showing anything if the resource is missing or its JSON top level is not
        // an object.
        TextAsset JsonTxt = Resources.Load("WizardsCredits", typeof(TextAsset)) as TextAsset;
        if (!JsonTxt) {
            yield break;
        }

        var CategoryDict = MiniJSON.Json.Deserialize(JsonTxt.text) as Dictionary<string, object>;
        if (CategoryDict == null) {
            yield break;
        }

        ReleaseAllToPool();
        if (!string.IsNullOrEmpty(MusicName)) {
            AudioObj = AudioController.PlayMusic(MusicName);
        }

        yield return new WaitForSeconds(0.25f);

        {
            // The message fades in over 2 s and stays fully shown for 3 more seconds. It then
            // fades out over 2 s, and the 3 s wait leaves it transparent for 1 s before it is
            // pooled.
            UILabel Special = GetPooledLabel();
            Special.text = "I want to give all my Indiegogo Campaign Supporters\n a VERY SPECIAL THANKS, without whom this game\n couldn't have been possible to make.\n\nBless Your Face!\n\nJordan Sample";
            Special.pivot = UIWidget.Pivot.Center;
            Special.transform.localPosition = Vector3.zero;
            Special.transform.localScale = FooterScale;
            Special.alpha = 0;

            TweenAlpha.Begin(Special.gameObject, 2.0f, 1.0f);
            yield return new WaitForSeconds(5.0f);
            TweenAlpha.Begin(Special.gameObject, 2.0f, 0.0f);

            yield return new WaitForSeconds(3.0f);
            ReleaseToPool(Special);
            Special = null;
        }

        DoneProcessing = false;
        LastLabel = null;

        Vector3 LabelPos = new Vector3(0, -512, 0);
        // The first category gets no heading label, and its first credit appears at the centre
        // instead of scrolling in from below.
        bool IsFirstCategory = true;
        foreach (var Category in CategoryDict) {
            // Create category label.
            if (!IsFirstCategory) {
                // A new label's top is placed Spacing below the bottom of LastLabel, whose pivot
                // is Top. For example, a label at y = -600 that is 96 tall, with Spacing 64, puts
                // the next top at -760.
                if (LastLabel) {
                    LabelPos.y = LastLabel.transform.localPosition.y;
                    LabelPos.y -= NGUIMath.CalculateRelativeWidgetBounds(transform, LastLabel.transform).size.y;
                    LabelPos.y -= Spacing;
                } else {
                    LabelPos.y = -512;
                }
                UILabel CatLabel = GetPooledLabel();
                CatLabel.pivot = UIWidget.Pivot.Top;
                CatLabel.transform.localScale = HeaderScale;
                // The two leading newlines add extra space above the category name inside the
                // label itself.
                CatLabel.text = string.Format("\n\n{0}", Category.Key);
                CatLabel.transform.localPosition = LabelPos;

                LastLabel = CatLabel;
            }

            var CreditDict = Category.Value as Dictionary<string, object>;
            if (CreditDict != null) {
                foreach (var Credit in CreditDict) {
                    if (LastLabel) {
                        LabelPos.y = LastLabel.transform.localPosition.y;
                        LabelPos.y -= NGUIMath.CalculateRelativeWidgetBounds(transform, LastLabel.transform).size.y;
                        LabelPos.y -= Spacing;
                    } else {
                        LabelPos.y = -512;
                    }
                    UILabel Header = GetPooledLabel();
                    // The heading is bottom-pivoted and lowered by its own height, so its top sits
                    // at the computed y and its bottom is where the top-pivoted footer starts.
                    Header.pivot = UIWidget.Pivot.Bottom;
                    Header.transform.localScale = HeaderScale;
                    Header.text = Credit.Key;

                    LabelPos.y -= NGUIMath.CalculateRelativeWidgetBounds(transform, Header.transform).size.y;
                    Header.transform.localPosition = LabelPos;

                    UILabel Footer = GetPooledLabel();
                    Footer.pivot = UIWidget.Pivot.Top;
                    Footer.transform.localPosition = LabelPos;
                    Footer.transform.localScale = FooterScale;

                    // Each credit value is read as a list of strings and shown one name per line.
                    List<string> NameList = new List<string>(((Credit.Value as IList).Cast<string>()));
                    Footer.text = string.Join("\n", NameList.ToArray());

                    LastLabel = Footer;

                    // Both labels of the first credit sit at the centre and fade in. Clearing
                    // LastLabel makes the next label start again at -512. After 3 s the fade
                    // components are removed and scrolling begins.
                    if (IsFirstCategory) {
                        // Delay scrolling until first category is fully shown.
                        IsFirstCategory = false;
                        LastLabel = null;
                        Header.transform.localPosition = Vector3.zero;
                        Footer.transform.localPosition = Vector3.zero;
                        Header.alpha = 0;
                        Footer.alpha = 0;
                        TweenAlpha.Begin(Header.gameObject, 2.0f, 1.0f);
                        TweenAlpha.Begin(Footer.gameObject, 2.0f, 1.0f);
                        yield return new WaitForSeconds(3.0f);
                        Destroy(Header.GetComponent<TweenAlpha>());
                        Destroy(Footer.GetComponent<TweenAlpha>());
                        StartCoroutine(UpdateLabels());
                    }

                    // Layout pauses until the newest label is visible in the panel, so labels are
                    // created only as the roll reaches them; when LastLabel is null the wait is
                    // skipped.
                    yield return null;
                    // Wait until the last created label is visibile.
                    while (LastLabel && !Panel.IsVisible(LastLabel)) {
                        yield return null;
                    }
                }
            }
            yield return null;
        }
        DoneProcessing = true;
    }

    /// <summary>
    /// Runs for as long as the object stays enabled. Idx advances only when the current label stays
    /// active, because removing an entry shifts the next one into the same slot.
    /// </summary>
    private IEnumerator UpdateLabels() {
        while (true) {
            yield return null;
            for (int Idx = 0; Idx < ActiveLabels.Count; ) {
                UILabel Label = ActiveLabels[Idx];
                if (Label) {
                    Vector3 LabelPos = Label.transform.localPosition;
                    LabelPos.y += ScrollSpeed * Time.deltaTime;
                    Label.transform.localPosition = LabelPos;

                    // Requiring y > 0 means only labels that have scrolled off the top are pooled,
                    // not labels still waiting below the panel.
                    if (LabelPos.y > 0 && !Panel.IsVisible(Label)) {
                        ReleaseToPool(Label);
                    } else {
                        ++Idx;
                    }
                } else {
                    ActiveLabels.RemoveAt(Idx);
                }
            }
            // Deactivating the object triggers OnDisable, which stops the music and this
            // coroutine.
            if (DoneProcessing && ActiveLabels.Count <= 0) {
                gameObject.SetActive(false);
            }
        }
    }
}
