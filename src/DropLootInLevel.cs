/*
 * At Start, points the listed spawn groups and one destructable at a loot table. The prefab table
 * is applied first, and a LootTable on this same object, when present, overwrites it, so the local
 * table wins.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropLootInLevel : MonoBehaviour
{
    public LootTable LootTablePrefabToUse;

    public List<SpawnGroup> DropOnSpawnGroup;

    public Destructable DropOnDestructable;

    void Start()
    {
        // Found a loot table in yourselft, use that.
        LootTable Local = GetComponent<LootTable>();

        // Use the set prefab,
        if (LootTablePrefabToUse)
        {
            foreach (SpawnGroup Group in DropOnSpawnGroup)
            {
                if(Group)
                {
                    // Each group receives the same prefab reference; no instance is created here.
                    Group.GroupLootTable = LootTablePrefabToUse;
                }
            }
            if (DropOnDestructable != null)
            {
                DropOnDestructable.Drops = LootTablePrefabToUse;
            }
        }
        // Local loot table found, use yourself
        if (Local)
        {
            if (DropOnSpawnGroup != null)
            {
                foreach (SpawnGroup Group in DropOnSpawnGroup)
                {
                    if(Group)
                    {
                        Group.GroupLootTable = Local;
                    }
                }
            }
            if (DropOnDestructable != null)
            {
                DropOnDestructable.Drops = Local;
            }
        }
    }
}
