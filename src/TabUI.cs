/*
 * Builds a bordered NGUI panel and its row of tabs from sprites of one atlas. UpdateLayout places
 * the corners, edges and fill, which live in their own fields, then UpdateTopLayout returns every
 * tab sprite and label to the pools and rebuilds the tab strip from TabList. The first
 * MaxTabsPerRow tabs run along the top edge and later ones are mirrored along the bottom.
 * SelectTab marks one tab active, shows only its page and reruns the layout. OnEnable selects the
 * first tab, which also creates the labels that Start then hooks for clicks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TabUI : MonoBehaviour
{
    [System.Serializable]
    public class TabInfo
    {
        public string       Name;
        public GameObject   PageObj;
        public bool         Active;
        /// <summary>
        /// Set by UpdateTopLayout to the pooled label for this tab; Start reads it to attach the
        /// click handler.
        /// </summary>
        public UILabel      Label;
    }

    public float    Width;
    public float    Height;
    public Vector2  CornerSize;
    public Vector2  TabCornerSize;
    public Vector2  TabJoinSize;
    public Vector2  LabelColSize;
    public Vector2  LabelOffset = Vector2.zero;
    public int      Depth = 0;
    /// <summary>
    /// Tabs at indexes below this go in the top row; a longer TabList adds a bottom row.
    /// </summary>
    public int      MaxTabsPerRow = 4;

    public UIAtlas  Atlas = null;
    public UIFont   Font = null;

    public Color    FillColor = Color.white;
    public string   NameCornerTL;
    public string   NameCornerTR;
    public string   NameCornerBL;
    public string   NameCornerBR;
    public string   NameEdgeT;
    public string   NameEdgeB;
    public string   NameEdgeL;
    public string   NameEdgeR;
    public string   NameFill;
    public string   NameTabCenterA;
    public string   NameTabCenterI;
    public string   NameTabCornerAcL;
    public string   NameTabCornerAcR;
    public string   NameTabCornerInL;
    public string   NameTabCornerInR;
    public string   NameTabJoinInIn;
    public string   NameTabJoinAcIn;
    public string   NameTabJoinInAc;

    public List<TabInfo> TabList = new List<TabInfo>();

    /// <summary>
    /// Frame pieces are kept across layouts and reused through EnsureSprite rather than pooled.
    /// </summary>
    public UISprite CornerTL;
    public UISprite CornerTR;
    public UISprite CornerBL;
    public UISprite CornerBR;
    public UISprite EdgeT;
    public UISprite EdgeB;
    public UISprite EdgeL;
    public UISprite EdgeR;
    public UISprite Fill;
    
    /// <summary>
    /// Tab-strip widgets now shown; each UpdateTopLayout first deactivates them and moves them to
    /// the pooled lists.
    /// </summary>
    public List<UISprite>  ActiveSprites = new List<UISprite>();
    public List<UISprite>  PooledSprites = new List<UISprite>();

    public List<UILabel>   ActiveLabels  = new List<UILabel>();
    public List<UILabel>   PooledLabels  = new List<UILabel>();
    
    public bool HasTabRowTop
    {
        get
        {
            return TabList.Count > 0;
        }
    }
    
    public bool HasTabRowBottom
    {
        get
        {
            // e.g. 5 tabs with MaxTabsPerRow 4 give a bottom row holding one tab.
            return TabList.Count > MaxTabsPerRow;
        }
    }

	// Use this for initialization
	void Start()
    {
		foreach(TabInfo Info in TabList)
        {
            // Copied to a local so each click closure selects its own tab.
            string TabName = Info.Name;
            // Info.Label is already set here because OnEnable, which runs before Start, laid out
            // the tabs through SelectTab.
            UIEventListener.Get(Info.Label.gameObject).onClick += (GameObject GamObj) => { SelectTab(TabName); };
        }
	}
    
    void OnEnable()
    {
        if(TabList.Count > 0)
        {
            SelectTab(TabList[0].Name);
        }
    }

    string GetTabJoinSpriteName(TabInfo PrevTab, TabInfo Tab)
    {
        string Ret;
        // The active side picks the join: active then inactive, inactive then active, or two
        // inactive tabs.
        if(PrevTab.Active)
        {
            Ret = NameTabJoinAcIn;
        }
        else if(Tab.Active)
        {
            Ret = NameTabJoinInAc;
        }
        else
        {
            Ret = NameTabJoinInIn;
        }

        return Ret;
    }

    public void UpdateTopLayout()
    {
        float HalfWidth  = Width  * 0.5f;
        float HalfHeight = Height * 0.5f;
        Vector3 Pos = new Vector3(-HalfWidth, HalfHeight, 0f);

        Vector3 Size = new Vector3(CornerSize.x, CornerSize.x, 1f);
        UIWidget.Pivot Pivot = UIWidget.Pivot.TopLeft;

        ReleaseActiveLabels();
        ReleaseActiveSprites();

        int TabsInRow  = Mathf.Min(TabList.Count, MaxTabsPerRow); //<< clamp to max

        float CornerWidth  = TabCornerSize.x;
        float JoinWidth    = TabJoinSize.x + 2f; //<< extra px for tiny gap

        // Fixed pieces are the two row corners plus a join between each pair of tabs, and the
        // centers share what is left. E.g. Width 400, corner 20, join 10 and 4 tabs: JoinWidth 12,
        // fixed 40 + 36 = 76, remainder 324, CenterWidth 81 + 2 = 83.
        float TotalFixedWidth   = (CornerWidth * 2) + ((JoinWidth * (TabsInRow - 1)));
        float TotalCenterWidth  = Width - TotalFixedWidth;
        float CenterWidth       = Mathf.RoundToInt(TotalCenterWidth / TabsInRow) + 2; //<< extra px for tiny gap

        // When corners and joins alone fill the width, centers are skipped and the joins are
        // widened to span the gap between the corners.
        if(CenterWidth <= 0f)
        {
            JoinWidth = Mathf.RoundToInt((Width - (CornerWidth * 2)) / (TabsInRow - 1)) + 2; //<< extra px for tiny gap
        }

        for(int TabIdx = 0; TabIdx < TabList.Count; ++TabIdx)
        {
            TabInfo Tab     = TabList[TabIdx];
            // Clamped so tab 0 refers to itself; PrevTab is only read for tabs that do not start a
            // row.
            TabInfo PrevTab = TabList[Mathf.Max(0, TabIdx - 1)];
            float   LabelOffsetDir = 0f;

            if((TabIdx % MaxTabsPerRow) == 0)
            {
                Size.x = CornerWidth;
                UISprite RowLeftCorner = GetPooledSprite();
                EnsureSprite(string.Format("Tab{0}Left", TabIdx), ref RowLeftCorner, (Tab.Active ? NameTabCornerAcL : NameTabCornerInL));
                SetLayout(RowLeftCorner, 0f, Pos, Size, Pivot, (Depth + 1));
                // SetLayout's MakePixelPerfect can replace the scale, so the row height is
                // reapplied while its width is kept; that height is negative on the bottom row.
                RowLeftCorner.transform.localScale = new Vector3(RowLeftCorner.transform.localScale.x, Size.y, 1f);
                // Each piece advances Pos by its width minus 1 so neighbouring pieces overlap by
                // one unit.
                Pos.x += Size.x - 1;

                LabelOffsetDir = -1f;
            }
            else
            {
                Size.x = JoinWidth;
                UISprite TabJoin = GetPooledSprite();
                EnsureSprite(string.Format("Tab{0}Left", TabIdx), ref TabJoin, GetTabJoinSpriteName(PrevTab, Tab));
                SetLayout(TabJoin, 0f, Pos, Size, Pivot, (Depth + 1));
                TabJoin.transform.localScale = new Vector3(TabJoin.transform.localScale.x + 1f, Size.y, 1f);
                Pos.x += Size.x - 1;
            }

            if(CenterWidth > 0f)
            {
                Size.x = CenterWidth;
                UISprite TabCenter = GetPooledSprite();
                EnsureSprite(string.Format("Tab{0}Center", TabIdx), ref TabCenter, (Tab.Active ? NameTabCenterA : NameTabCenterI));
                SetLayout(TabCenter, 0f, Pos, Size, Pivot, (Depth + 1));
                TabCenter.transform.localScale = new Vector3(Size.x, Size.y, 1f);
                Pos.x += Size.x - 1;
            }

            // The last tab of a full row, or the last tab overall, closes the row with a right
            // corner; Pos does not advance past it.
            if((TabIdx % MaxTabsPerRow) == (TabsInRow - 1) || TabIdx == TabList.Count - 1)
            {
                Size.x = CornerWidth;
                UISprite TabCornerRight = GetPooledSprite();
                EnsureSprite(string.Format("Tab{0}Right", TabIdx), ref TabCornerRight, (Tab.Active ? NameTabCornerAcR : NameTabCornerInR));
                SetLayout(TabCornerRight, 0f, Pos, Size, Pivot, (Depth + 1));
                TabCornerRight.transform.localScale = new Vector3(TabCornerRight.transform.localScale.x, Size.y, 1f);

                // Labels shift 8 units left on a row's first tab and 8 right on its last, and stay
                // centered otherwise; a row's only tab ends with +1.
                LabelOffsetDir = 1f;
            }

            {
                // The label anchors at the right end of the last piece placed before any right
                // corner, then drops by 40% of the row height. The sign of Size.y mirrors that
                // drop on the bottom row.
                Vector3 NewPos = Pos;

                NewPos.x += LabelOffsetDir * 8f + LabelOffset.x;
                NewPos.y -= (Size.y * 0.4f) + LabelOffset.y;
                
                UILabel TabLabel = GetPooledLabel();
                EnsureLabel(string.Format("Tab{0}", TabIdx), ref TabLabel, Tab.Name);
                // Labels draw at Depth + 2, above the tab sprites at Depth + 1 and the frame at
                // Depth.
                SetLayout(TabLabel, 0f, NewPos, new Vector3(48f, 48f, 1f), UIWidget.Pivot.Center, (Depth + 2));
                Tab.Label = TabLabel;

                // A trigger BoxCollider sized LabelColSize lets the label take the clicks hooked
                // in Start; a collider left from an earlier pass is reused.
                BoxCollider Collider = TabLabel.gameObject.GetComponent<BoxCollider>();
                if(!Collider)
                {
                    Collider = TabLabel.gameObject.AddComponent<BoxCollider>();
                }
                if(Collider)
                {
                    Collider.isTrigger  = true;
                    Collider.size       = LabelColSize;
                }
            }

            //<< end of the top row, so go back to the left at the bottom, then apply a negative scale in y.
            if(TabIdx == (MaxTabsPerRow - 1))
            {
                Pos.x = -HalfWidth;
                Pos.y = -HalfHeight;
                // Negating the height also flips the scale of every later tab sprite and the label
                // offset.
                Size.y = -Size.y;
            }
        }
    }

    void SelectTab(string TabName)
    {
        if(!string.IsNullOrEmpty(TabName))
        {
            foreach(TabInfo Tab in TabList)
            {
                // Every tab whose Name matches becomes active and shows its page; all others hide
                // theirs.
                Tab.Active = (Tab.Name == TabName);

                if(Tab.PageObj)
                {
                    Tab.PageObj.SetActive(Tab.Active);
                }
            }

            // The layout runs at once and again one frame later through DelayUpdateLayout.
            StartCoroutine(DelayUpdateLayout());
            UpdateLayout();
        }
    }

    IEnumerator DelayUpdateLayout()
    {
        yield return null;
        UpdateLayout();
    }

    public void UpdateLayout()
    {
        // Half sizes are rounded to whole units so the frame pieces land on integer positions.
        float HalfWidth  = Mathf.RoundToInt(Width  * 0.5f);
        float HalfHeight = Mathf.RoundToInt(Height * 0.5f);
        Vector3 Pos = new Vector3(-HalfWidth, HalfHeight, 0f);

        Vector3 Size = new Vector3(CornerSize.x, CornerSize.x, 1f);

        EnsureSprite("CornerTL", ref CornerTL, NameCornerTL);
        // Each corner sits one CornerSize in from its panel corner with its pivot on the inner
        // side, so it reaches out to the edge; e.g. CornerTL's bottom-right is at (-HalfWidth +
        // cx, HalfHeight - cy).
        Pos.x = -HalfWidth + CornerSize.x;
        Pos.y = HalfHeight - CornerSize.y;
        SetLayout(CornerTL, 0f, Pos, Size, UIWidget.Pivot.BottomRight);

        Pos.x = 0f;
        // Top and bottom edges are rotated -90 degrees, so their y scale is a horizontal length:
        // Width less both corners plus 1 unit of overlap, e.g. 400 - 40 + 1 = 361.
        Size.y = Width - (CornerSize.x * 2f) + 1f;
        EnsureSprite("EdgeT", ref EdgeT, NameEdgeT);
        SetLayout(EdgeT, -90f, Pos, Size, UIWidget.Pivot.Right);
        // Reapplied after SetLayout because its MakePixelPerfect call can reset the scale.
        EdgeT.transform.localScale = new Vector3(EdgeT.transform.localScale.x, Size.y, 1f);

        Pos.x = HalfWidth - CornerSize.x;
        Size = new Vector3(CornerSize.x, CornerSize.x, 1f);
        EnsureSprite("CornerTR", ref CornerTR, NameCornerTR);
        SetLayout(CornerTR, 0f, Pos, Size, UIWidget.Pivot.BottomLeft);

        Pos.x = -HalfWidth + CornerSize.x;
        Pos.y = -HalfHeight + CornerSize.y;
        EnsureSprite("CornerBL", ref CornerBL, NameCornerBL);
        SetLayout(CornerBL, 0f, Pos, Size, UIWidget.Pivot.TopRight);

        Pos.x = 0f;
        Size.y = Width - (CornerSize.x * 2f) + 1f;
        EnsureSprite("EdgeB", ref EdgeB, NameEdgeB);
        SetLayout(EdgeB, -90f, Pos, Size, UIWidget.Pivot.Left);
        EdgeB.transform.localScale = new Vector3(EdgeB.transform.localScale.x, Size.y, 1f);

        Pos.x = HalfWidth - CornerSize.x;
        Size = new Vector3(CornerSize.x, CornerSize.x, 1f);
        EnsureSprite("CornerBR", ref CornerBR, NameCornerBR);
        SetLayout(CornerBR, 0f, Pos, Size, UIWidget.Pivot.TopLeft);

        //<< sides
        Pos.x = -HalfWidth + CornerSize.x;
        Pos.y = 0f;
        // The side edges are not rotated and span Height less both corners plus 1.
        Size.y = Height - (CornerSize.y * 2f) + 1f;
        EnsureSprite("EdgeL", ref EdgeL, NameEdgeL);
        SetLayout(EdgeL, 0f, Pos, Size, UIWidget.Pivot.Right);
        EdgeL.transform.localScale = new Vector3(EdgeL.transform.localScale.x, Size.y, 1f);

        Pos.x = HalfWidth - CornerSize.x;
        EnsureSprite("EdgeR", ref EdgeR, NameEdgeR);
        SetLayout(EdgeR, 0f, Pos, Size, UIWidget.Pivot.Left);
        EdgeR.transform.localScale = new Vector3(EdgeR.transform.localScale.x, Size.y, 1f);

        //<< fill
        Pos = Vector3.zero;
        // The fill covers the inside and is clamped at zero for panels narrower or shorter than
        // two corners.
        Size.x = Mathf.Max(0f, Width  - (CornerSize.x * 2f) + 1f);
        Size.y = Mathf.Max(0f, Height - (CornerSize.y * 2f) + 1f);
        EnsureSprite("Fill", ref Fill, NameFill);
        SetLayout(Fill, 0f, Pos, Size, UIWidget.Pivot.Center);
        if(Fill)
        {
            Fill.color = FillColor;
            Fill.type  = UISprite.Type.Sliced;
        }

        // The tab strip is rebuilt after the frame on every layout pass.
        UpdateTopLayout();

        // The nearest parent panel is refreshed so the changed widgets are redrawn.
        UIPanel Panel = NGUITools.FindInParents<UIPanel>(gameObject);
        if(Panel)
        {
            Panel.Refresh();
        }
    }

    UILabel GetPooledLabel()
    {
        UILabel Label = null;

        // Takes the oldest pooled label, or lets EnsureLabel create one when the pool is empty,
        // then marks it active.
        if(PooledLabels.Count > 0)
        {
            Label = PooledLabels[0];
            PooledLabels.RemoveAt(0);
        }

        EnsureLabel("Pooled", ref Label, string.Empty);
        ActiveLabels.Add(Label);
        Label.gameObject.SetActive(true);
        return Label;
    }

    void ReleaseActiveLabels()
    {
        // Destroyed labels fail this check and so drop out of both lists.
        foreach(UILabel Spr in ActiveLabels)
        {
            if(Spr)
            {
                Spr.name = "Label - Pooled";
                Spr.gameObject.SetActive(false);
                PooledLabels.Add(Spr);
            }
        }

        ActiveLabels.Clear();
    }
    
    void EnsureLabel(string Name, ref UILabel Label, string Text)
    {
        if(!Label)
        {
            // A widget is only created when none is passed in, so pooled and field-held widgets
            // are reused.
            Label = NGUITools.AddWidget<UILabel>(gameObject);
        }

        Label.font = Font;
        Label.name = string.Format("Label - {0}", Name);
        Label.text = Text;
    }
    
    UISprite GetPooledSprite()
    {
        UISprite Sprite = null;

        if(PooledSprites.Count > 0)
        {
            Sprite = PooledSprites[0];
            PooledSprites.RemoveAt(0);
        }

        // An empty pool leaves Sprite null, so EnsureSprite creates a new widget.
        EnsureSprite("Pooled", ref Sprite, string.Empty);
        ActiveSprites.Add(Sprite);
        Sprite.gameObject.SetActive(true);
        return Sprite;
    }

    void ReleaseActiveSprites()
    {
        foreach(UISprite Spr in ActiveSprites)
        {
            if(Spr)
            {
                Spr.name = "Sprite - Pooled";
                Spr.gameObject.SetActive(false);
                PooledSprites.Add(Spr);
            }
        }
        
        ActiveSprites.Clear();
    }

    void EnsureSprite(string Label, ref UISprite Sprite, string SpriteName)
    {
        if(!Sprite)
        {
            Sprite = NGUITools.AddWidget<UISprite>(gameObject);
        }

        Sprite.atlas = Atlas;
        Sprite.name  = string.Format("Sprite - {0}", Label);

        Sprite.spriteName = SpriteName;
    }

    /// <summary>
    /// Frame pieces use this overload and draw at the base Depth.
    /// </summary>
    void SetLayout(UIWidget Widget, float Rot, Vector3 Pos, Vector3 Size, UIWidget.Pivot Pivot)
    {
        SetLayout(Widget, Rot, Pos, Size, Pivot, Depth);
    }
    
    void SetLayout(UIWidget Widget, float Rot, Vector3 Pos, Vector3 Size, UIWidget.Pivot Pivot, int WidgetDepth)
    {
        if(Widget)
        {
            // Z is forced to 0 whatever Pos holds.
            Widget.transform.localPosition = new Vector3(Pos.x, Pos.y, 0f); //FIGHT YOU.
            Widget.transform.localRotation = Quaternion.Euler(0f, 0f, Rot);
            // Size is applied as the transform scale, which is how these widgets are sized.
            Widget.transform.localScale    = Size;
            Widget.pivot = Pivot;
            Widget.depth = WidgetDepth;

            // Only sprites are made pixel perfect, which may change the scale just set; callers
            // reapply the stretched axis afterwards.
            if(Widget as UISprite)
            {
                Widget.MakePixelPerfect();
            }
        }
    }
}
