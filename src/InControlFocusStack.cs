/*
 * Routes gamepad input through a chain of focus scopes, each owning the selectable InControlKeys
 * beneath it. The static Current is the top of the chain, and each entry links to the one below
 * through Previous. Push, Pop and Swap stop the outgoing top's coroutines and start
 * ProcessInControl on the new top. That coroutine waits a frame and picks a starting selection.
 * After that, each frame it updates the control mode, clears the shared ProcessedList and
 * dispatches the controls pressed that frame. It records consumed controls so later handlers skip
 * them. Scopes can also hold Children that the shoulder bumpers cycle through, plus paged grids,
 * tab rows or key groups that the D-pad navigates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using InControl;

[DisallowMultipleComponent]
public class InControlFocusStack : MonoBehaviour
{
  // ========== Controls Mode ==========

  public enum EControlMode
  {
    None,
    GamePad,
    Touch,
  }

  // ========== Static Variables ==========

  public static InControlFocusStack Current;
  /// <summary>
  /// Shared by every scope. It starts at None and UpdateControlMode moves it to GamePad when the
  /// active device reports a change.
  /// </summary>
  private static EControlMode ControlMode;
  /// <summary>
  /// Real-time deadline shared by all scopes that throttles analog-stick steps in GetDirection.
  /// </summary>
  private static float NextDirEvent;
  /// <summary>
  /// Last device change tick seen, so that each new tick is detected once.
  /// </summary>
  private static ulong LastChangeTick;
  public static event Action OnSelectionChanged;
  public static event Action OnControlModeChanged;

  // ========== Static Properties ==========

  public static bool IsGamePadMode { get { return ControlMode == EControlMode.GamePad; } }
  public static bool ShouldShowHints { get { return IsGamePadMode; } }

  // ========== Game Controls ==========

  public delegate void GameControlsDelegate(List<InputControlType> ProcessedList);

  /// <summary>
  /// Called at the end of each frame's dispatch with the controls the focus scopes already
  /// consumed, so game code can skip them.
  /// </summary>
  public static GameControlsDelegate ProcessGameControls;

  // ========== Variables ==========

  public InControlFocusStack Parent;
  /// <summary>
  /// Children are sorted by ascending SortID, which sets the order the bumpers walk.
  /// </summary>
  public int SortID;
  public List<InControlFocusStack> Children = new List<InControlFocusStack>();
  /// <summary>
  /// When set, a stick deflection past 0.75 is dispatched as the matching D-pad control.
  /// </summary>
  public bool MapAnalogToDPad = true;
  /// <summary>
  /// When set, each control is also offered to Parent, and after this scope's pass the Previous
  /// scope runs its own pass.
  /// </summary>
  public bool PassThruUnmapped;
  public bool StartSelected;
  /// <summary>
  /// The last IsBackKey found in Awake; Action2 clicks it.
  /// </summary>
  private InControlKeys BackKey;
  /// <summary>
  /// InControlKeys on this scope's own object. Its neighbour map is used when the selected key has
  /// no mapping for a control.
  /// </summary>
  private InControlKeys SelfKey;
  public InControlKeysGroup Group;
  private PageUI Page;
  public TabUI Tabs;

  // ========== Properties ==========

  public InControlFocusStack Previous { get; private set; }
  public InControlKeys Selected { get; private set; }
  /// <summary>
  /// Index into Children of the child last pushed by SelectChildAt or by CheckStartSelectedChild.
  /// </summary>
  public int SelectedChildIdx { get; private set; }

  // ========== Private Variables ==========

  private delegate bool KeyActionDelegate(InputControlType ControlType);

  /// <summary>
  /// Keys under this object, inactive ones included, whose nearest enclosing scope is this one.
  /// </summary>
  private List<InControlKeys> KeyList = new List<InControlKeys>();
  /// <summary>
  /// Scope-level actions per control; each delegate returns whether it consumed the control.
  /// </summary>
  private Dictionary<InputControlType, KeyActionDelegate> KeyMap = new Dictionary<InputControlType, KeyActionDelegate>();
  /// <summary>
  /// Static so that every scope in one frame's pass, including the Parent and Previous
  /// pass-through, sees which controls are already consumed.
  /// </summary>
  private static List<InputControlType> ProcessedList = new List<InputControlType>();

  // ========== Unity Functions ==========

  private void Awake()
  {
    SelfKey = GetComponent<InControlKeys>();

    // Null entries are dropped before Parent links are set and before sorting, since both would
    // dereference them.
    Children.RemoveAll(Child => Child == null);
    Children.ForEach(Child => Child.Parent = this);

    SortChildren();

    // Bumpers move between sibling child scopes and bubble up to the parent at either end.
    AddKeyAction(InputControlType.LeftBumper, K => SelectPrevChild());
    AddKeyAction(InputControlType.RightBumper, K => SelectNextChild());

    KeyList = new List<InControlKeys>(GetComponentsInChildren<InControlKeys>(true));
    KeyList.Remove(SelfKey);
    // GetFocusStack checks the key's own object first. So keys of a nested scope, including that
    // scope's own key, are excluded.
    KeyList.RemoveAll(Key => GetFocusStack(Key) != this);

    BackKey = null;

    for (int i = 0; i < KeyList.Count; i++)
    {
      InControlKeys Keys = KeyList[i];

      if (!Keys)
      {
        continue;
      }

      if (Keys.UseShortCut)
      {
        // Keys is declared inside the loop, so each lambda captures its own key. The shortcut then
        // selects that key from anywhere in this scope, and a later key with the same ShortCutKey
        // replaces an earlier one.
        AddKeyAction(Keys.ShortCutKey, K => SetSelection(Keys));
      }

      if (Keys.IsBackKey)
      {
        // If several keys are marked, the last one in KeyList wins.
        BackKey = Keys;
      }
    }

    Page = GetComponent<PageUI>();

    if (Page)
    {
      // When both a page and a key group exist, the group's D-pad actions registered below replace
      // these, because AddKeyAction overwrites.
      AddKeyAction(InputControlType.DPadUp, K => ProcessPageAction(K));
      AddKeyAction(InputControlType.DPadDown, K => ProcessPageAction(K));
      AddKeyAction(InputControlType.DPadLeft, K => ProcessPageAction(K));
      AddKeyAction(InputControlType.DPadRight, K => ProcessPageAction(K));
    }

    // Tab labels get InControlKeys here so the tab logic can select and match them.
    EnsureTabKeys();

    if (Group)
    {
      AddKeyAction(InputControlType.DPadUp, K => ProcessGroupAction(K));
      AddKeyAction(InputControlType.DPadDown, K => ProcessGroupAction(K));
      AddKeyAction(InputControlType.DPadLeft, K => ProcessGroupAction(K));
      AddKeyAction(InputControlType.DPadRight, K => ProcessGroupAction(K));
    }

    if (BackKey)
    {
      AddKeyAction(InputControlType.Action2, K => AutoClick(BackKey));
    }
  }

  private void Start()
  {
  }

  /// <summary>
  /// Registers or overwrites the action for a control, so the last registration for each control
  /// wins.
  /// </summary>
  private void AddKeyAction(InputControlType ControlType, KeyActionDelegate Action)
  {
    if (KeyMap.ContainsKey(ControlType))
    {
      KeyMap[ControlType] = Action;
    }
    else
    {
      KeyMap.Add(ControlType, Action);
    }
  }

  private void OnEnable()
  {
    // A child scope only registers with its parent here; SelectChildAt or CheckStartSelectedChild
    // puts it on the chain later. A root scope is pushed at once.
    if (Parent)
    {
      Parent.AddChild(this);
    }
    else
    {
      InControlFocusStack.Push(this);
    }
  }

  private void OnDisable()
  {
    if (Parent)
    {
      Parent.RemoveChild(this);
    }

    // Clearing the selection lets CheckStartSelected choose a StartSelected key again when the
    // scope next starts.
    Selected = null;

    // Pop does nothing if this scope is not on the chain.
    InControlFocusStack.Pop(this);

    OnSelectionChanged.Raise();
  }

  // ========== Private Functions ==========

  private bool IsSelected(GameObject Obj)
  {
    return Obj && Obj.GetComponent<InControlKeys>() == Selected;
  }

  private bool IsSelected(Component Comp)
  {
    return Comp && Comp.GetComponent<InControlKeys>() == Selected;
  }

  /// <summary>
  /// Turns one stick axis into -1, 0 or 1. Past ±0.75 it returns a step and blocks further steps on
  /// either axis for 0.25 s of unscaled real time. Holding the stick at 0.9 yields 1, then 0 until
  /// the delay passes, then 1 again.
  /// </summary>
  private int GetDirection(float AxisVal)
  {
    float CurTime = Time.realtimeSinceStartup;

    if (NextDirEvent < CurTime)
    {
      if (AxisVal > 0.75f)
      {
        NextDirEvent = CurTime + (0.25f);
        return 1;
      }
      else if (AxisVal < -0.75f)
      {
        NextDirEvent = CurTime + (0.25f);
        return -1;
      }
    }

    return 0;
  }

  /// <summary>
  /// Dispatches one control, checking in order the selected key's neighbour map, this scope's own
  /// key's map, and this scope's action delegates. A neighbour move always counts as consumed; a
  /// delegate consumes the control only when it returns true.
  /// </summary>
  private void ProcessControl(InputControlType ControlType)
  {
    // Already processed?
    if (ProcessedList.Contains(ControlType))
    {
      return;
    }

    if (Selected && Selected.KeyMap.ContainsKey(ControlType))
    {
      ProcessedList.Add(ControlType);

      SetSelection(Selected.KeyMap[ControlType]);
    }
    else if (SelfKey && SelfKey.KeyMap.ContainsKey(ControlType))
    {
      ProcessedList.Add(ControlType);

      SetSelection(SelfKey.KeyMap[ControlType]);
    }
    else if (KeyMap.ContainsKey(ControlType))
    {
      bool Processed = KeyMap[ControlType](ControlType);

      if (Processed)
      {
        ProcessedList.Add(ControlType);
      }
    }

    if (PassThruUnmapped && Parent)
    {
      Parent.ProcessControl(ControlType);
    }
  }

  private void ProcessControls(IEnumerable<InputControlType> ControlTypeEnumerable)
  {
    InputDevice InputDevice = InputManager.ActiveDevice;

    foreach (InputControlType ControlType in ControlTypeEnumerable)
    {
      // Only controls pressed this frame are dispatched.
      if (InputDevice.GetControl(ControlType).WasPressed)
      {
        ProcessControl(ControlType);
      }
    }
  }

  private void ProcessKeys(InControlKeys Keys)
  {
    if (Keys)
    {
      ProcessControls(Keys.KeyMap.Keys);
    }
  }

  private bool ProcessClickIf(InControlKeys Keys, bool Condition)
  {
    if (Keys && Condition)
    {
      // The click goes through Unity's SendMessage, so any component on the key's object with an
      // OnClick method handles it, and a missing receiver is not an error.
      Keys.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
      return true;
    }

    return false;
  }

  private void ProcessKeyMappings()
  {
    InputDevice InputDevice = InputManager.ActiveDevice;

    ProcessControls(KeyMap.Keys);
    ProcessKeys(Selected);
    ProcessKeys(SelfKey);

    if (MapAnalogToDPad)
    {
      Vector2 Direction = InputDevice.LeftStick.Vector;
      int DirY = GetDirection(Direction.y);
      int DirX = GetDirection(Direction.x);

      if (DirY != 0)
      {
        // Vertical wins on a diagonal: a Y step arms the shared delay before X is read, so DirX is
        // then 0.
        InputControlType ControlType = (DirY > 0 ? InputControlType.DPadUp : InputControlType.DPadDown);
        ProcessControl(ControlType);
      }
      else if (DirX != 0)
      {
        InputControlType ControlType = (DirX > 0 ? InputControlType.DPadRight : InputControlType.DPadLeft);
        ProcessControl(ControlType);
      }
    }

    if (InputDevice.Action1.WasPressed)
    {
      // Action1 clicks the selected key unless a mapping already consumed it this frame. It is
      // recorded as consumed only if a key was selected.
      if (!ProcessedList.Contains(InputControlType.Action1) && ProcessClickIf(Selected, true))
      {
        ProcessedList.Add(InputControlType.Action1);
      }
    }

    if (PassThruUnmapped && Previous)
    {
      // The scope below runs its own full pass and skips controls consumed above. A stick step
      // already read above is not read again below, because the delay is shared.
      Previous.ProcessKeyMappings();
    }
  }

  /// <summary>
  /// Keeps an existing selection; otherwise takes the first StartSelected key in KeyList. No event
  /// is raised here, because ProcessInControl raises one afterwards.
  /// </summary>
  private void CheckStartSelected()
  {
    if (Selected)
    {
      return;
    }

    for (int i = 0; i < KeyList.Count; i++)
    {
      InControlKeys Keys = KeyList[i];

      if (Keys && Keys.StartSelected)
      {
        Selected = Keys;

        break;
      }
    }
  }

  /// <summary>
  /// Pushes the first child scope marked StartSelected on top of this one.
  /// </summary>
  private void CheckStartSelectedChild()
  {
    for (int i = 0; i < Children.Count; i++)
    {
      if (Children[i] && Children[i].StartSelected)
      {
        SelectedChildIdx = i;

        InControlFocusStack.Push(Children[i]);

        break;
      }
    }
  }

  private IEnumerator ProcessInControl()
  {
    yield return null;

    // Setup runs one frame after the push.
    EnsurePageKeys();
    CheckStartSelected();
    CheckStartSelectedChild();

    if (Page)
    {
      // Count matches no direction, so the page and group actions keep the current item, or fall
      // back to the first one, and bring it into view.
      ProcessPageAction(InputControlType.Count);
    }

    if (Group)
    {
      ProcessGroupAction(InputControlType.Count);
    }

    OnSelectionChanged.Raise();

    while (true)
    {
      yield return null;

      UpdateControlMode();

      // Consumption lasts one frame because the list is cleared at the start of each pass.
      ProcessedList.Clear();

      ProcessKeyMappings();

      // Game Controls
      if (ProcessGameControls != null)
      {
        ProcessGameControls(ProcessedList);
      }
    }
  }

  /// <summary>
  /// This method only ever switches to GamePad: when the active device is not InputDevice.Null and
  /// its LastChangeTick differs from the last one seen. Other modes come through SetControlMode.
  /// </summary>
  private void UpdateControlMode()
  {
    InputDevice InputDevice = InputManager.ActiveDevice;

    EControlMode NewMode = ControlMode;

    if (InputDevice != InputDevice.Null && InputDevice.LastChangeTick != LastChangeTick)
    {
      LastChangeTick = InputDevice.LastChangeTick;
      NewMode = EControlMode.GamePad;
    }

    if (NewMode != ControlMode)
    {
      SetControlMode(NewMode);
    }
  }

  private bool AutoClick(InControlKeys Keys)
  {
    // The key itself is the click condition, so a missing or destroyed key returns false.
    return ProcessClickIf(Keys, Keys);
  }

  /// <summary>
  /// Returns false only for a missing or inactive key. If this scope has a parent and the key's
  /// object is one of the parent's child scopes, the parent switches focus to that child instead.
  /// Otherwise the key becomes Selected when CanSelect is set, and AutoClick keys are clicked even
  /// when they cannot be selected.
  /// </summary>
  private bool SetSelection(InControlKeys Keys)
  {
    if (!Keys || !Keys.IsActive())
    {
      return false;
    }

    if (Keys && Parent)
    {
      InControlFocusStack Stack = Keys.GetComponent<InControlFocusStack>();
      int StackIdx = Parent.Children.IndexOf(Stack);

      if (StackIdx != -1)
      {
        return Parent.SelectChildAt(StackIdx);
      }
    }

    if (!Keys || Keys.CanSelect)
    {
      Selected = Keys;

      OnSelectionChanged.Raise();
    }

    if (Keys && Keys.AutoClick)
    {
      AutoClick(Keys);
    }

    return true;
  }

  /// <summary>
  /// Up and Down call NextActive and PrevActive from outside the list ends (-1 and Items.Count);
  /// Left and Right start from the current index. An unselected group gives -1, which the clamp
  /// turns into item 0. The control counts as consumed only when the index changed.
  /// </summary>
  private bool ProcessGroupAction(InputControlType ControlType)
  {
    if (!Group)
    {
      return false;
    }

    int Idx = Group.Items.IndexOf(Selected);
    int OldIdx = Idx;

    switch (ControlType)
    {
      case InputControlType.DPadUp:
      {
        Idx = Group.NextActive(-1);

        break;
      }
      case InputControlType.DPadDown:
      {
        Idx = Group.PrevActive(Group.Items.Count);

        break;
      }
      case InputControlType.DPadLeft:
      {
        Idx = Group.PrevActive(Idx);

        break;
      }
      case InputControlType.DPadRight:
      {
        Idx = Group.NextActive(Idx);

        break;
      }
      default:
      {
        break;
      }
    }

    Idx = Mathf.Clamp(Idx, 0, Group.Items.Count - 1);

    SetSelection(Group.Items[Idx]);

    return (Idx != OldIdx);
  }

  /// <summary>
  /// Lays the page items out as a grid: each page holds NumItemsPerPage items in two rows of
  /// RowWidth, and columns continue across pages. For 18 items at 8 per page, RowWidth is 4, with 3
  /// pages and 12 columns. Item 13 is row (13 % 8) / 4 = 1 and column 13 % 4 + 1 * 4 = 5. Right
  /// moves it to column 6, which is page 1, in-page column 2, giving index 1 * 4 + 2 + 8 = 14.
  /// </summary>
  private bool ProcessPageAction(InputControlType ControlType)
  {
    if (!Page)
    {
      return false;
    }

    // While a tab label is selected, the tab row handles the control first. It returns false for a
    // vertical move, which then continues here with PageIdx -1.
    if (Tabs && Tabs.TabList.Find(Tab => IsSelected(Tab.Label)) != null && ProcessTabAction(ControlType))
    {
      return true;
    }

    if (Page.PageItems.Count == 0)
    {
      return false;
    }

    int PageIdx = Page.PageItems.IndexOf(Selected ? Selected.gameObject : null);

    int RowWidth = (Page.NumItemsPerPage >> 1);
    int TotalPages = Mathf.CeilToInt((float)Page.PageItems.Count / Page.NumItemsPerPage);
    int ColMax = (TotalPages) * RowWidth;
    // Row count of the current page only: with 18 items the last page holds 2, so it has one row.
    int RowMax = (Page.PageItems.Count - (PageIdx / Page.NumItemsPerPage) * Page.NumItemsPerPage > RowWidth ? 2 : 1);

    int OldCol = PageIdx % RowWidth + ((PageIdx / Page.NumItemsPerPage) * RowWidth);
    int OldRow = (PageIdx % Page.NumItemsPerPage) / RowWidth;

    int NewCol = OldCol;
    int NewRow = OldRow;

    switch (ControlType)
    {
      case InputControlType.DPadUp:
      {
        NewRow--;
        break;
      }
      case InputControlType.DPadDown:
      {
        NewRow++;
        break;
      }
      case InputControlType.DPadLeft:
      {
        NewCol--;
        break;
      }
      case InputControlType.DPadRight:
      {
        NewCol++;
        break;
      }
      default:
      {
        break;
      }
    }

    if (PageIdx != -1)
    {
      // With an item selected, moving above or below the page's rows hands the control to the tab
      // row.
      if (NewRow < 0 || NewRow >= RowMax)
      {
        return ProcessTabAction(ControlType);
      }
    }

    NewCol = Mathf.Clamp(NewCol, 0, ColMax - 1);
    NewRow = Mathf.Clamp(NewRow, 0, RowMax - 1);

    // The clamped global column picks the page and then becomes a column within it.
    int NewPageIdx = NewCol / RowWidth;

    NewCol %= RowWidth;
    
    PageIdx = NewRow * RowWidth + NewCol + NewPageIdx * Page.NumItemsPerPage;
    // This clamp catches cells past the end of a short last page.
    PageIdx = Mathf.Clamp(PageIdx, 0, Page.PageItems.Count - 1);

    NewPageIdx = PageIdx / Page.NumItemsPerPage;

    // Scrolls the page view to the first item of the target's page before selecting it.
    Page.ItemIndex = NewPageIdx * Page.NumItemsPerPage;

    Page.UpdatePage();

    SetSelection(Page.PageItems[PageIdx].GetComponent<InControlKeys>());

    // Starting from index -1, OldCol comes out negative when RowWidth is above 1, so landing on
    // any item reports the control as consumed.
    bool Result = (PageIdx == -1 || NewCol != OldCol || NewRow != OldRow);

    return Result;
  }

  /// <summary>
  /// Tabs form rows of MaxTabsPerRow, at most two rows. With 6 tabs at 4 per row, tab 5 is row 1,
  /// column 1; Right gives index 1 * 4 + 2 = 6, which is clamped to 5.
  /// </summary>
  private bool ProcessTabAction(InputControlType ControlType)
  {
    if (!Tabs)
    {
      return false;
    }

    int TabIdx = Tabs.TabList.FindIndex(Tab => Tab.Label && IsSelected(Tab.Label));

    int ColMax = Mathf.Min(Tabs.TabList.Count, Tabs.MaxTabsPerRow);
    int RowMax = (Tabs.TabList.Count > Tabs.MaxTabsPerRow ? 2 : 1);

    int NewCol = TabIdx % Tabs.MaxTabsPerRow + (TabIdx / Tabs.TabList.Count) * Tabs.MaxTabsPerRow;
    int NewRow = Mathf.Max(0, TabIdx / Tabs.MaxTabsPerRow);
    
    int OldCol = NewCol;
    int OldRow = NewRow;

    switch (ControlType)
    {
      case InputControlType.DPadUp:
      {
        NewRow--;
        break;
      }
      case InputControlType.DPadDown:
      {
        NewRow++;
        break;
      }
      case InputControlType.DPadLeft:
      {
        NewCol--;
        break;
      }
      case InputControlType.DPadRight:
      {
        NewCol++;
        break;
      }
      default:
      {
        break;
      }
    }

    // With a tab selected, a move off its row is refused so the page grid can take it. With
    // several tabs and no tab selected, the column clamps to 0, so moving up off the page grid
    // selects tab 0.
    if (TabIdx != -1 && NewRow != OldRow)
    {
      return false;
    }

    NewCol = Mathf.Clamp(NewCol, 0, ColMax - 1);
    NewRow = Mathf.Clamp(NewRow, 0, RowMax - 1);

    TabIdx = NewRow * Tabs.MaxTabsPerRow + NewCol;
    TabIdx = Mathf.Clamp(TabIdx, 0, Tabs.TabList.Count - 1);

    SetSelection(Tabs.TabList[TabIdx].Label.GetComponent<InControlKeys>());

    return true;
  }

  private void AddChild(InControlFocusStack Child)
  {
    // Keeps Children free of duplicates and re-sorted by SortID.
    if (Child && !Children.Contains(Child))
    {
      Children.Add(Child);
      SortChildren();
    }
  }

  private void RemoveChild(InControlFocusStack Child)
  {
    if (Children.Contains(Child))
    {
      Children.Remove(Child);
    }
  }

  private void SortChildren()
  {
    Children.Sort((InControlFocusStack A, InControlFocusStack B) =>
    {
      return A.SortID.CompareTo(B.SortID);
    });
  }

  /// <summary>
  /// If this scope is on the chain, every scope above it is popped first, so the chosen child
  /// replaces whichever sibling had focus. Push then ignores a child already on the chain.
  /// </summary>
  private bool SelectChildAt(int Idx)
  {
    if (Idx >= 0 && Idx < Children.Count)
    {
      SelectedChildIdx = Mathf.Clamp(Idx, 0, Children.Count - 1);

      if (InControlFocusStack.Contains(this))
      {
        while (InControlFocusStack.Current != this)
        {
          InControlFocusStack.Pop(InControlFocusStack.Current);
        }
      }

      InControlFocusStack.Push(Children[SelectedChildIdx]);

      return true;
    }

    return false;
  }

  /// <summary>
  /// At the first or last child the request bubbles to the parent, so the bumpers cross nested
  /// groups of siblings.
  /// </summary>
  private bool SelectPrevChild()
  {
    if (SelectChildAt(SelectedChildIdx - 1))
    {
      return true;
    }

    if (Parent && Parent.SelectPrevChild())
    {
      return true;
    }

    return false;
  }

  private bool SelectNextChild()
  {
    if (SelectChildAt(SelectedChildIdx + 1))
    {
      return true;
    }

    if (Parent && Parent.SelectNextChild())
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// Page items get an InControlKeys if they lack one, so they can be selected and matched by
  /// IsSelected. This runs at coroutine setup, not in Awake.
  /// </summary>
  private void EnsurePageKeys()
  {
    if (!Page)
    {
      return;
    }

    foreach (GameObject PageItem in Page.PageItems)
    {
      InControlKeys Keys = PageItem.GetComponent<InControlKeys>();
      if (!Keys) Keys = PageItem.AddComponent<InControlKeys>();

      if (!Keys)
      {
        Debug.Log("Failed to find or add InControlKeys component.");
      }
    }
  }

  private void EnsureTabKeys()
  {
    if (!Tabs)
    {
      return;
    }

    foreach (TabUI.TabInfo Tab in Tabs.TabList)
    {
      if (!Tab.Label)
      {
        continue;
      }

      GameObject TabObj = Tab.Label.gameObject;
      InControlKeys Keys = TabObj.GetComponent<InControlKeys>();
      if (!Keys) Keys = TabObj.AddComponent<InControlKeys>();

      if (!Keys)
      {
        Debug.Log("Failed to find or add InControlKeys component.");
      }
    }
  }

  
  // ========== Static Functions ==========

  public static bool Contains(InControlFocusStack Stack)
  {
    // Walks down from Current through the Previous links; a null scope is never found.
    InControlFocusStack Scan = Current;

    while (Scan && Stack)
    {
      if (Scan == Stack)
      {
        return true;
      }

      Scan = Scan.Previous;
    }

    return false;
  }

  /// <summary>
  /// Returns the nearest InControlFocusStack on the key's object or its ancestors, or null.
  /// </summary>
  public static InControlFocusStack GetFocusStack(InControlKeys Keys)
  {
    InControlFocusStack Stack = null;
    Transform Trans = (Keys ? Keys.transform : null);

    while (Trans && !Stack)
    {
      Stack = Trans.GetComponent<InControlFocusStack>();
      Trans = Trans.parent;
    }

    return Stack;
  }

  /// <summary>
  /// Null or already-chained scopes are ignored, so each scope appears on the chain at most once.
  /// The old top's coroutines are stopped, so it stops dispatching input.
  /// </summary>
  public static void Push(InControlFocusStack Stack)
  {
    if (Stack && !Contains(Stack))
    {
      if (Current)
      {
        Current.StopAllCoroutines();
      }

      Stack.Previous = Current;
      Current = Stack;

      Current.StartCoroutine(Current.ProcessInControl());
    }
  }

  /// <summary>
  /// Current jumps to the popped scope's Previous, so popping a scope below the top drops every
  /// scope above it too. The new top is restarted only if its object is active in the hierarchy,
  /// since a coroutine cannot start on an inactive object.
  /// </summary>
  public static void Pop(InControlFocusStack Stack)
  {
    if (Stack && Contains(Stack))
    {
      if (Current)
      {
        Current.StopAllCoroutines();
      }

      Current = Stack.Previous;

      Stack.StopAllCoroutines();
      Stack.Previous = null;

      if (Current && Current.gameObject.activeInHierarchy)
      {
        Current.StartCoroutine(Current.ProcessInControl());
      }
    }
  }

  /// <summary>
  /// Replaces the top scope with this one and keeps the rest of the chain under it; the replaced
  /// scope is unlinked and stopped.
  /// </summary>
  public static void Swap(InControlFocusStack Stack)
  {
    if (Stack && !Contains(Stack))
    {
      if (Current)
      {
        Stack.Previous = Current.Previous;
        Current.Previous = null;
        Current.StopAllCoroutines();
      }
      else
      {
        Stack.Previous = null;
      }

      Current = Stack;
      Current.StartCoroutine(Current.ProcessInControl());
    }
  }

  /// <summary>
  /// Lets outside code select a key through the scope that owns it, subject to SetSelection's
  /// active and CanSelect checks.
  /// </summary>
  public static void TrySelect(InControlKeys Keys)
  {
    InControlFocusStack Stack = GetFocusStack(Keys);

    if (Stack)
    {
      Stack.SetSelection(Keys);
    }
  }

  public static void SetControlMode(EControlMode NewMode)
  {
    // The event is raised only on an actual change.
    if (ControlMode != NewMode)
    {
      ControlMode = NewMode;

      OnControlModeChanged.Raise();
    }
  }

  /// <summary>
  /// Raises OnControlModeChanged without changing the mode, so listeners such as InControlHint
  /// re-check the pause state.
  /// </summary>
  public static void NotifyPauseChange()
  {
    OnControlModeChanged.Raise();
  }
}
