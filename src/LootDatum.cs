/*
 * One serializable loot entry holding a prefab, DropCnt and DropPct; Clone copies all three,
 * sharing the prefab reference.
 */
using System;
using UnityEngine;


[Serializable]
public class LootDatum
{
    public GameObject Prefab;  
    public int DropCnt = 1;
    public float DropPct = 1.0f;

    public LootDatum Clone()
    {
        return new LootDatum()
        {
            DropCnt = DropCnt,
            DropPct = DropPct,
            Prefab = Prefab,
        };
    }
}
