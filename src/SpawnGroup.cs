/*
 * Drives a group of enemy spawn points. On enable it turns legacy link fields into Trigger entries
 * and counts the enemies that the group and its nested groups will produce. It then links nested
 * groups so their damage and death notices bubble upward, and starts one pause-aware coroutine per
 * child SpawnNode. Hits and kills arrive through NotifyTakeDamage and NotifyDied; each call checks
 * this group's active triggers, which switch on other SpawnGroup objects, then forwards the notice
 * to any parent group that subscribed. Deactivating the GameObject stops its coroutines, and
 * enabling it again restarts counting, triggers and spawning from scratch.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class SpawnGroup : MonoBehaviour {
    [System.Serializable]
    public enum TriggerType {
        OnDamage,
        OnPercentDead,
    }

    [System.Serializable]
    public class Trigger {
        public TriggerType Type;
        [Range(0.0f, 1.0f)]
        public float PctDead;
        public float OrTimer;
        public SpawnGroup EnableGroup;
        /// <summary>
        /// Handle to the running OrTimer coroutine, set by ResetTriggers so a damage or percent
        /// trigger that fires first can stop the timer.
        /// </summary>
        public StoppableCoroutine TimerFunc;
        /// <summary>
        /// The damage and percent checks skip a trigger whose flag is false; the OrTimer path does
        /// not look at it.
        /// </summary>
        public bool TriggerEnabled;

        public Trigger()
        {
            TriggerEnabled = true;
        }
    }

    public List<Trigger> TriggerList = new List<Trigger>();
    /// <summary>
    /// Rebuilt as a copy by ResetTriggers, so firing removes entries here without touching
    /// TriggerList.
    /// </summary>
    private List<Trigger> ActiveTriggerList = new List<Trigger>(); // All triggers are added to this list when this SpawnGroup is enabled

    [HideInInspector]
    public float StartupDelay;
    [HideInInspector]
    public float RespawnDelay;

    [HideInInspector]
    public Spline Path;
    [HideInInspector]
    public bool ChildrenWithoutPaths;

    // legacy values used for upgrading...
    [HideInInspector]
    public SpawnGroup EnableGroupOnDamage;
    [HideInInspector]
    public SpawnGroup EnableGroupOnAllDead;

    [HideInInspector]
    public SpawnGroup EnableGroupOnPctDead;
    [HideInInspector]
    public float PctDeadThreshold;

    [HideInInspector]
    public bool OutputDebugToLog = true;

    [HideInInspector]
    [Multiline]
    public string Note;

    [HideInInspector]
    public List<SpawnNode> Nodes = new List<SpawnNode>(); // Child SpawnNodes

    // Include nodes for the groups with custom paths so we can ignore those nodes when calculating groups without defined paths
    [HideInInspector]
    public List<SpawnNode> OverridePaths = new List<SpawnNode>(); // List of any SpawnNode with a Path defined
    [HideInInspector]
    public bool ShowOverridePathsFoldout = true;

    [HideInInspector]
    public bool HasDisabledNodes;

    [HideInInspector]
    public bool HasZeroCountNodes;

    [HideInInspector]
    public bool AllDead;

    [HideInInspector]
    public Color GroupColor = Color.white;

    [HideInNormalInspector]
    public bool SpawningStarted;

    [HideInNormalInspector]
    public EnemyAI LastUnitSpawned;

    /// <summary>
    /// Counted up by NotifyDied, including deaths forwarded from nested groups; it is a float so
    /// NotifyDied's ratio uses float division.
    /// </summary>
    public float NumKilled { get; private set; }

    /// <summary>
    /// Set in OnEnable from CalculateNumInGroup&lt;EnemyAI&gt;, so it includes nested groups'
    /// enemies.
    /// </summary>
    public float NumInGroup { get; private set; }

    [HideInNormalInspector]
    public bool CountEnemiesInList = true;
    [HideInNormalInspector]
    public LootTable GroupLootTable;


    /// <summary>
    /// Order matters here. Legacy fields must become triggers before ResetTriggers copies
    /// TriggerList, and the count is taken before any spawn so kill ratios use the full planned
    /// size. When CountEnemiesInList is set, the count also refreshes Nodes, which DoSpawns then
    /// iterates.
    /// </summary>
    void OnEnable() {
        ConvertTriggers();
        ResetTriggers();
        NumInGroup = CalculateNumInGroup<EnemyAI>();
        NumKilled = 0;
        RegisterSubGroupEvents();

        StartCoroutine(DoSpawns());
    }

    void OnDisable() {

    }

    /// <summary>
    /// Unhooks every handler from this group's own two events, including the parent groups'
    /// handlers that RegisterSubGroupEvents attached.
    /// </summary>
    void OnDestroy() {
        if (NotifyTakeDamageEvent != null) {
            System.Delegate[] AllDelegates = NotifyTakeDamageEvent.GetInvocationList();
            foreach (System.Delegate D in AllDelegates) {
                NotifyTakeDamageEvent -= (System.Action<EnemyAI>)D;
            }
        }
        if (NotifyDiedEvent != null) {
            System.Delegate[] AllDelegates = NotifyDiedEvent.GetInvocationList();
            foreach (System.Delegate D in AllDelegates) {
                NotifyDiedEvent -= (System.Action<EnemyAI>)D;
            }
        }
    }

    /// <summary>
    /// Editor gizmo: a sphere in GroupColor, plus a yellow line and a half-transparent sphere
    /// toward the legacy EnableGroupOnAllDead target. Once ConvertTriggers has cleared that field,
    /// only the group sphere is drawn.
    /// </summary>
    void OnDrawGizmosSelected() {
        Gizmos.color = GroupColor;
        Gizmos.DrawSphere(transform.position, 2f);
        if (EnableGroupOnAllDead) {
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(transform.position, EnableGroupOnAllDead.transform.position);
            Color NodeColor = EnableGroupOnAllDead.GroupColor;
            NodeColor.a = 0.5f;
            Gizmos.color = NodeColor;
            Gizmos.DrawSphere(EnableGroupOnAllDead.transform.position, 1f);
        }
    }

    /// <summary>
    /// Moves each set legacy link into TriggerList and nulls the field, so repeated calls from
    /// OnEnable and every CalculateNumInGroup add each link once. The all-dead link becomes an
    /// OnPercentDead trigger at 1.0. Returns true if anything was converted.
    /// </summary>
    public bool ConvertTriggers() {
        bool ConvertTriggers = false;
        if (EnableGroupOnDamage) {
            Trigger NewTrig = new Trigger();
            NewTrig.Type = SpawnGroup.TriggerType.OnDamage;
            NewTrig.EnableGroup = EnableGroupOnDamage;
            TriggerList.Add(NewTrig);
            EnableGroupOnDamage = null;
            ConvertTriggers = true;
        }
        if (EnableGroupOnPctDead) {
            Trigger NewTrig = new Trigger();
            NewTrig.Type = SpawnGroup.TriggerType.OnPercentDead;
            NewTrig.PctDead = PctDeadThreshold;
            NewTrig.EnableGroup = EnableGroupOnPctDead;
            TriggerList.Add(NewTrig);
            EnableGroupOnPctDead = null;
            ConvertTriggers = true;
        }
        if (EnableGroupOnAllDead) {
            Trigger NewTrig = new Trigger();
            NewTrig.Type = SpawnGroup.TriggerType.OnPercentDead;
            NewTrig.PctDead = 1.0f;
            NewTrig.EnableGroup = EnableGroupOnAllDead;
            TriggerList.Add(NewTrig);
            EnableGroupOnAllDead = null;
            ConvertTriggers = true;
        }
        return ConvertTriggers;
    }

    private void ResetTriggers() {
        // A copy, not an alias: firing removes entries from ActiveTriggerList, while TriggerList
        // must stay whole for the next enable.
        ActiveTriggerList = new List<Trigger>(TriggerList);
        for (int Idx = 0; Idx < ActiveTriggerList.Count; Idx++) {
            Trigger T = ActiveTriggerList[Idx];
            if (T != null && T.OrTimer > 0) {
                T.TimerFunc = this.StartStoppableCoroutine(TimerTrigger(T));
            }
        }
    }

    //-------------------------------------------------------------------------
    private IEnumerator TimerTrigger(Trigger Trig) {
        // Waits in unpaused game time from enable, counting the group's StartupDelay first. For
        // example, StartupDelay 2 and OrTimer 5 fire about 7 seconds after enable if nothing else
        // fired first.
        yield return StartCoroutine(GameWaitForSeconds(StartupDelay + Trig.OrTimer));
        // The Contains check keeps a trigger that has already fired from switching its group on a
        // second time.
        if (ActiveTriggerList.Contains(Trig)) {
            ActiveTriggerList.Remove(Trig);
            if (Trig.EnableGroup) {
                Trig.EnableGroup.gameObject.SetActive(true);
            }
        }
    }

    //-------------------------------------------------------------------------
    private void CheckOnDamageTriggers() {
        // Walks backwards so RemoveAt does not shift entries not yet visited. Every enabled
        // OnDamage trigger fires on the first hit and stops its timer.
        for (int Idx = ActiveTriggerList.Count - 1; Idx >= 0; Idx--) {
            Trigger T = ActiveTriggerList[Idx];
            if (T.TriggerEnabled && T != null && T.Type == TriggerType.OnDamage) {
                ActiveTriggerList.RemoveAt(Idx);
                if (T.TimerFunc != null) {// stop the OnTimer trigger
                    T.TimerFunc.Stop();
                }
                if (T.EnableGroup) {
                    T.EnableGroup.gameObject.SetActive(true);
                }
            }
        }
    }

    //-------------------------------------------------------------------------
    private void CheckOnPctDeadTriggers(float PctDead) {
        // Fires each enabled OnPercentDead trigger whose threshold the fraction has reached. For
        // example, with 8 in the group the 2nd kill gives 0.25, firing a 0.25 trigger but not a
        // 0.5 one.
        for (int Idx = ActiveTriggerList.Count - 1; Idx >= 0; Idx--) {
            Trigger T = ActiveTriggerList[Idx];
            if (T.TriggerEnabled && T != null && T.Type == TriggerType.OnPercentDead && PctDead >= T.PctDead) {
                ActiveTriggerList.RemoveAt(Idx);
                if (T.TimerFunc != null) {// stop the OnTimer trigger
                    T.TimerFunc.Stop();
                }
                if (T.EnableGroup) {
                    T.EnableGroup.gameObject.SetActive(true);
                }
            }
        }
    }

    //-------------------------------------------------------------------------
    private void RegisterSubGroupEvents() {
        // Only direct children are scanned; deeper groups are reached by the recursive call, so a
        // group sitting under a child without a SpawnGroup is not linked here. Removing before
        // adding keeps each handler subscribed once, even though this runs again on every enable.
        foreach (Transform Child in transform) {
            SpawnGroup ChildGroup = Child.GetComponent<SpawnGroup>();
            if (ChildGroup) {
                ChildGroup.NotifyTakeDamageEvent -= NotifyTakeDamage;
                ChildGroup.NotifyTakeDamageEvent += NotifyTakeDamage;

                ChildGroup.NotifyDiedEvent -= NotifyDied;
                ChildGroup.NotifyDiedEvent += NotifyDied;

                ChildGroup.RegisterSubGroupEvents(); // and recurse...
            }
        }
    }

    /// <summary>
    /// Keeps Nodes equal to the SpawnNode components on direct children. It drops destroyed entries
    /// and ones moved elsewhere, then appends new children after the kept ones, so existing order
    /// is preserved.
    /// </summary>
    public void CheckNodeList() {
        for (int Idx = Nodes.Count - 1; Idx >= 0; Idx--) {
            SpawnNode Node = Nodes[Idx];
            if (!Node || Node.transform.parent != transform) {
                Nodes.RemoveAt(Idx);
            }
        }

        foreach (Transform Child in transform) {
            SpawnNode Node = Child.GetComponent<SpawnNode>();
            if (Node && !Nodes.Contains(Node)) {
                Nodes.Add(Node);
            }
        }
    }

    //-------------------------------------------------------------------------
    public int CalculateNumInGroup<T>() where T : Component {
        int Count = 0;
        OverridePaths = new List<SpawnNode>();
        if (CountEnemiesInList) {
            ChildrenWithoutPaths = false;
            HasDisabledNodes = false;
            HasZeroCountNodes = false;
            ConvertTriggers();
            CheckNodeList();

            foreach (SpawnNode Node in Nodes) {
                // Final-beast nodes are left out of the count, and a Formation caps the slots at
                // its formation count.
                if (Node && !Node.IsFinalBeast) {
                    int NodeCount = Node.Count;
                    if (Node.Count <= 0) {
                        HasZeroCountNodes = true;
                    }
                    if (Node.Formation) {
                        NodeCount = Mathf.Min(Node.Count, Node.Formation.GetFormationCount());
                    }
                    for (int NodeIdx = 0; NodeIdx < NodeCount; NodeIdx++) {
                        // Slots past the end reuse the last prefab, matching GetPrefab: Count 5
                        // with prefabs [A, B] checks A, B, B, B, B. An empty list gives -1 and
                        // counts nothing.
                        int PrefabIdx = Mathf.Min(NodeIdx, Node.Prefabs.Count - 1);
                        if (PrefabIdx >= 0 && PrefabIdx < Node.Prefabs.Count) {
                            GameObject EnemyPrefab = Node.Prefabs[PrefabIdx];
                            if (EnemyPrefab && EnemyPrefab.GetComponent<T>()) {
                                Count++;
                            }
                        }
                    }
                }
                // Path flags and OverridePaths are updated for every node, final-beast ones
                // included.
                if (Path) {
                    Node.HasParentPath = true;
                }
                else {
                    Node.HasParentPath = false;
                }
                if (!Node.Path) {
                    ChildrenWithoutPaths = true;
                }
                else {
                    OverridePaths.Add(Node);
                }
                if (!Node.gameObject.activeSelf) {
                    HasDisabledNodes = true;
                }
            }
            foreach (Transform Child in transform) {
                SpawnGroup ChildGroup = Child.GetComponent<SpawnGroup>();
                if (ChildGroup) {
                    // Each child group also rebuilds its own flags and OverridePaths during this
                    // call.
                    Count += ChildGroup.CalculateNumInGroup<T>();
                }
            }
        }
        return Count;
    }

    /// <summary>
    /// True if any ancestor at any height has a SpawnGroup, even across objects without one.
    /// </summary>
    public bool IsNestedGroup() {
        for (Transform T = transform.parent; T; T = T.parent) {
            if (T.GetComponent<SpawnGroup>()) {
                return true;
            }
        }
        return false;
    }

    public SpawnGroup GetTopParentGroup() {
        SpawnGroup TopGroup = this;
        SpawnGroup ParentGroup = this;
        // Climbs only while each parent also has a SpawnGroup and stops at the first gap. For
        // groups A > plain object > C, C returns itself, although IsNestedGroup is true for it.
        for (Transform T = transform; T && ParentGroup; T = T.parent, ParentGroup = T ? T.GetComponent<SpawnGroup>() : null) {
            TopGroup = ParentGroup;
        }
        return TopGroup;
    }
    //-------------------------------------------------------------------------
    float DistanceToSplineDelay(float Dist, float Speed, Spline Path) {
        // Seconds a unit at Speed needs to cover Dist; for example, 10 units at speed 5 gives 2.
        return (Dist / Speed);
    }

    //-------------------------------------------------------------------------
    void SpawnPrefab(SpawnNode Node, float PathOffset, int SpawnIdx) {
        GameObject Prefab = Node.GetPrefab(SpawnIdx);
        if (!Prefab) {
            Debug.LogError(string.Format("DoSpawns: Missing prefab on SpawnNode[{2}] {0} in SpawnGroup {1}", Node, this, SpawnIdx));
            return;
        }

        // Find closest point on the Path...
        float SplineParam = 0.0f;
        // Starts at the path point nearest the node when SpawnNearNode is set; otherwise at
        // parameter 0.
        if (Node.SpawnNearNode && Node.Path) {
            SplineParam = Node.Path.GetClosestPointParam(Node.transform.position);
        }

        GameObject NewObject = GameObjectInstance.SpawnInstance(Prefab);
        if (NewObject) {
            SpawningStarted = true;
            // The enemy is looked up in children here for loot and EnemiesSpawned, which then
            // receives null if none is found. The back-references to this group and node below use
            // the root's EnemyAI only.
            EnemyAI NewEnemy = NewObject.GetComponentInChildren<EnemyAI>();
            LastUnitSpawned = NewEnemy;
            Node.EnemiesSpawned.Add(NewEnemy);
            if (NewEnemy && NewEnemy.Drops) {
                NewEnemy.Drops.AppendLoot(GroupLootTable);
            }
            NewObject.SetActive(true);
            MoveOnSpline Move = NewObject.GetComponent<MoveOnSpline>();
            if (Move) {
                // PathOffset is the formation's y offset, or 0 without a formation.
                Move.SetSpline(Node.Path, PathOffset, Move.Speed, SplineParam, WrapMode.Once);
            }
            else {
                Debug.LogError(string.Format("DoSpawns: Missing MoveOnSpline component on Prefab {0}", Prefab));
            }
            EnemyAI Enemy = NewObject.GetComponent<EnemyAI>();
            if (Enemy) {
                Enemy.SpawnGroup = this;
                Enemy.SpawnNode = Node;
            }

            Game.Instance.NotifySpawned(NewObject);

            if (Node.EffectsPrefab) {
                Instantiate(Node.EffectsPrefab, NewObject.transform.position, NewObject.transform.rotation);
            }
        }
    }

    //-------------------------------------------------------------------------
    IEnumerator GameWaitForSeconds(float Delay) {
        // Pause-aware wait. For a positive Delay it yields at least one frame, stalls without
        // counting while Game.Instance.Paused, and subtracts only unpaused frame times. For
        // example, 0.05 seconds at 60 fps ends after about three or four unpaused frames. A Delay
        // of 0 or less ends at once without yielding.
        while (Delay > 0)
        {
            yield return null; // do this to ensure the Pause works
            while (Game.Instance.Paused) {
                yield return null;
            }
            Delay -= Time.deltaTime;
        }
    }

    //-------------------------------------------------------------------------
    IEnumerator DoSpawnNode(SpawnNode Node) {
        // Runs one node's spawns. A node is logged and skipped when neither it nor the group has a
        // path.
        if (!Node) {
            Debug.LogError(string.Format("DoSpawns: null SpawnNode in SpawnGroup {1}", Node, this));
            yield break;
        }
        else if (!Node.Path && !Path) {
            Debug.LogError(string.Format("DoSpawns: Missing path on SpawnNode {0} in SpawnGroup {1}", Node, this));
            yield break;
        }
        if (!Node.Path && Path) {
            // The group path is written into the node itself, so from then on the node counts as
            // having its own path, for example for OverridePaths on the next CalculateNumInGroup.
            Node.Path = Path;
        }

        // Wait for StartupDelay before starting the first spawn
        if (!Node.RandomStartup && Node.StartupDelay > 0f) {
            yield return StartCoroutine(GameWaitForSeconds(Node.StartupDelay));
        }
        // A random startup replaces the fixed delay. The range is rounded to whole milliseconds,
        // and Random.Range(int, int) excludes the upper bound, so x 1.0 and y 2.5 wait 1.000 to
        // 2.499 seconds. This wait comes on top of the group's StartupDelay.
        if (Node.RandomStartup) {
            int Range1 = Mathf.RoundToInt(Node.StartupDelayRange.x * 1000.0f);
            int Range2 = Mathf.RoundToInt(Node.StartupDelayRange.y * 1000.0f);
            float StartupDelayRange = Random.Range(Range1, Range2)/1000f;
            yield return StartCoroutine(GameWaitForSeconds(StartupDelayRange));
        }
        if (Node.Formation) {
            // Each offset's x is a distance along the path, turned into a time at the prefab's
            // speed; y is passed on as PathOffset.
            List<Vector2> Offsets = Node.Formation.GetFormationOffsets();

            // Iterate over offset array and use SpawnDelay to account for changes to Delays...
            int NumToSpawn = Mathf.Min(Node.Count, Offsets.Count);
            // LastDelay sums the waits so far, so each unit waits only the remainder: x offsets 0,
            // 4 and 10 at speed 2 give waits of 0, 2 and 3. An offset behind the previous one
            // gives a negative Delay, spawns at once and adds nothing to LastDelay.
            float LastDelay = 0;
            for (int Idx = 0; Idx < NumToSpawn; Idx++) {
                GameObject Prefab = Node.GetPrefab(Idx);
                MoveOnSpline Move = Prefab.GetComponent<MoveOnSpline>();
                // A prefab without MoveOnSpline is skipped without spawning, and its offset adds
                // no wait.
                if (!Move) {
                    Debug.LogError(string.Format("DoSpawns: Missing MoveOnSpline component on Prefab {0}", Prefab));
                    continue;
                }
                float Delay = DistanceToSplineDelay(Offsets[Idx].x, Move.Speed, Node.Path) - LastDelay;
                if (Delay > 0) {
                    yield return StartCoroutine(GameWaitForSeconds(Delay));
                }
                LastDelay += Mathf.Max(Delay, 0f);
                SpawnPrefab(Node, Offsets[Idx].y, Idx);
            }
        }
        else {
            for (int Idx = 0; Idx < Node.Count; Idx++) {
                SpawnPrefab(Node, 0, Idx);
                // Wait for RespawnDelay before starting the next spawn
                float Delay = Node.RespawnDelay > 0 ? Node.RespawnDelay : RespawnDelay;
                if (!Node.RandomRespawn && Delay > 0) {
                    yield return StartCoroutine(GameWaitForSeconds(Delay));
                }
                // A random respawn ignores both fixed delays and uses the same millisecond
                // rounding as the random startup.
                if (Node.RandomRespawn) {
                    int Range1 = Mathf.RoundToInt(Node.RespawnDelayRange.x * 1000.0f);
                    int Range2 = Mathf.RoundToInt(Node.RespawnDelayRange.y * 1000.0f);
                    float RespawnDelayRange = Random.Range(Range1, Range2)/1000f;
                    yield return StartCoroutine(GameWaitForSeconds(RespawnDelayRange));
                }
            }
        }
    }

    //-------------------------------------------------------------------------
    IEnumerator DoSpawns() {
        // Waits one frame before anything else, then drops this group from
        // Game.Instance.SpawnGroupRefs.
        yield return null;

        if (Game.Instance.SpawnGroupRefs != null) {
            Game.Instance.SpawnGroupRefs.Remove(this);
        }

        // Wait for SpawnGroup.StartupDelay before starting spawning thread...
        if (StartupDelay > 0) {
            yield return StartCoroutine(GameWaitForSeconds(StartupDelay));
        }

        // Spawn objects from each Node with a Coroutine per Node
        foreach (SpawnNode Node in Nodes) {
            // Nodes run concurrently, each in its own coroutine, so their delays are all measured
            // from the same moment.
            StartCoroutine(DoSpawnNode(Node));
        }
    }

    /// <summary>
    /// Parent groups subscribe here through RegisterSubGroupEvents. Raising it passes the hit up
    /// one level, and each parent's NotifyTakeDamage raises its own event in turn.
    /// </summary>
    private event System.Action<EnemyAI> NotifyTakeDamageEvent;
    public void NotifyTakeDamage(EnemyAI Enemy) {
        CheckOnDamageTriggers();
        if (NotifyTakeDamageEvent != null) {
            NotifyTakeDamageEvent(Enemy);
        }
    }

    private event System.Action<EnemyAI> NotifyDiedEvent;
    /// <summary>
    /// A kill counts toward this group and, through NotifyDiedEvent, toward every ancestor group
    /// linked above it, each checking its own triggers against its own total. If NumInGroup is 0,
    /// the float division gives infinity, so every enabled OnPercentDead trigger fires.
    /// </summary>
    public void NotifyDied(EnemyAI Enemy) {
        NumKilled++;
        float PctDead = NumKilled / NumInGroup;
        CheckOnPctDeadTriggers(PctDead);

        if (NumKilled >= NumInGroup) {
            AllDead = true;
        }
        if (NotifyDiedEvent != null) {
            NotifyDiedEvent(Enemy);
        }
    }
}
