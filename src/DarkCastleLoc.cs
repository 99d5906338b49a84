/*
 * Hands out spawn groups in order, then loops from LoopAtIndex once the list runs out.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DarkCastleLoc : MonoBehaviour
{
    public int LoopAtIndex;

    [HideInInspector]
    public List<SpawnGroup> SpawnGroups = new List<SpawnGroup>();
    private int LoopIndex = -1;
	
    void Awake()
    {
        // With 4 groups, a value of 9 clamps to 3; an empty list gives 0, and GetNextSpawnGroup
        // then returns null.
        LoopAtIndex = Mathf.Max(0, Mathf.Min(LoopAtIndex, SpawnGroups.Count - 1));
    }

    public SpawnGroup GetNextSpawnGroup()
    {
        if (++LoopIndex >= SpawnGroups.Count)
        {
            LoopIndex = LoopAtIndex;
        }

        return (LoopIndex >= 0 && LoopIndex < SpawnGroups.Count) ? SpawnGroups[LoopIndex] : null;
    }
}
