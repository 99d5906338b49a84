/*
 * Holds one spawn point's settings and prefab list for its parent SpawnGroup, which reads these
 * fields and records spawned enemies in EnemiesSpawned. With RandomSpawnOrder set, Awake shuffles
 * Prefabs once.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnNode : MonoBehaviour {
    public int Count;
    public float StartupDelay;
    public bool RandomStartup;
    public bool RandomRespawn;
    public Vector2 StartupDelayRange;
    public Vector2 RespawnDelayRange;
    public float RespawnDelay;

    public Spline Path;
    public bool HasParentPath;
    public SpawnFormation Formation;

    public GameObject EffectsPrefab;
    public bool RandomSpawnOrder;
    public bool SpawnNearNode;
    public bool NodeFoldout;

    [HideInNormalInspector]
    public bool IsFinalBeast;

    public List<GameObject> Prefabs = new List<GameObject>();

    public List<EnemyAI> EnemiesSpawned = new List<EnemyAI>();

    void Awake() {
        if (RandomSpawnOrder) {
            RandomizeList(ref Prefabs);
        }
    }

    /// <summary>
    /// Fisher–Yates shuffle: the int Random.Range excludes its upper bound, so each step swaps
    /// position Size with any index from 0 to Size.
    /// </summary>
    void RandomizeList(ref List<GameObject> InList) {
        int Size = InList.Count;
 
        while (Size > 1) {
            Size--;
            int RandomPos = Random.Range (0, Size + 1);
            GameObject Temp = InList[RandomPos];
            InList[RandomPos] = InList[Size];
            InList[Size] = Temp;
        }
    }

    /// <summary>
    /// Clamps to the last prefab, so 3 prefabs serve index 7 from slot 2; an empty list returns
    /// null.
    /// </summary>
    public GameObject GetPrefab(int Idx) {
        Idx = Mathf.Min(Idx, Prefabs.Count - 1);
        return Idx >= 0 ? Prefabs[Idx] : null;
    }
}
