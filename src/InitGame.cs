/*
 * Configures the game at scene load. It caps the frame rate, hands the scene's drop prefabs to the
 * Game instance and counts every enemy the level can spawn. CalculateEnemiesTotal seeds
 * ProcessGroup with every SpawnGroup in the scene and with the targets of PrefabTriggers that fire
 * on spawn groups. ProcessGroup then follows trigger links to reach further groups.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Wizards;

public class InitGame : MonoBehaviour
{
    public GameObject DropManaPrefab;
    public GameObject DropSpellPrefab;
    public GameObject StarDropPrefab;
    [HideInInspector]
    public Rune RunePrefab;

    [HideInInspector]
    public List<GameObject> DestructableDrops = new List<GameObject>();
    public InventoryItem ArtifactItemDrop;

    //called before anything else
	void Awake ()
    {
        Application.targetFrameRate = 60;
	}

	void Start ()
    {
        Game GameInst = Game.Instance;
        if (GameInst)
        {
            // Falls back to the rune prefab's object when no star drop prefab is assigned.
            if (!StarDropPrefab && RunePrefab)
            {
                StarDropPrefab = RunePrefab.gameObject;
            }

            GameInst.DropManaPrefab = DropManaPrefab;
            GameInst.DropSpellPrefab = DropSpellPrefab;

            GameInst.EnemiesTotal = CalculateEnemiesTotal();
            GameInst.StarDropPrefab = StarDropPrefab;
            GameInst.ArtifactItemDrop = ArtifactItemDrop;
        }
        else
        {
            Debug.Log("Failed to create Game Instance!");
        }

        
	}

    void ProcessGroup(ref int NumTotal, ref List<SpawnGroup> KnownGroups, SpawnGroup Group)
    {
        // Counting starts from the top parent group, and KnownGroups stops any group from being
        // counted twice or recursion from looping on trigger cycles.
        Group = Group ? Group.GetTopParentGroup() : Group;
        if (Group && !KnownGroups.Contains(Group))
        {
            KnownGroups.Add(Group);
            NumTotal += Group.CalculateNumInGroup<EnemyAI>();			

			foreach( SpawnGroup.Trigger t in Group.TriggerList )
			{
				ProcessGroup( ref NumTotal, ref KnownGroups, t.EnableGroup );
			}

			// Direct child groups are not added to KnownGroups here; only their triggers are
			// followed to reach further groups.
			foreach( Transform t in Group.transform )
			{
				SpawnGroup childGroup = t.GetComponent<SpawnGroup>();
				if( childGroup )
				{
					foreach( SpawnGroup.Trigger childTrigger in childGroup.TriggerList )
					{
						ProcessGroup( ref NumTotal, ref KnownGroups, childTrigger.EnableGroup );
					}
				}
			}
        }
    }

    int CalculateEnemiesTotal()
    {
        List<SpawnGroup> KnownGroups = new List<SpawnGroup>();
        int NumTotal = 0;
        SpawnGroup[] GroupList = FindObjectsOfType(typeof(SpawnGroup)) as SpawnGroup[];
        foreach( SpawnGroup Group in GroupList )
		{
			ProcessGroup( ref NumTotal, ref KnownGroups, Group );
		}
        
        // Find any more groups Prefab Triggers target
        PrefabTrigger[] TriggerRefs = FindObjectsOfType(typeof(PrefabTrigger)) as PrefabTrigger[];
        foreach( PrefabTrigger PrefabRef in TriggerRefs )
        {
            if (PrefabRef.TriggerOnSpawnGroup && PrefabRef.Target)
            {
                ProcessGroup(ref NumTotal, ref KnownGroups, PrefabRef.Target.GetComponent<SpawnGroup>());
            }
        }

        // KnownGroups holds each top parent group reached, once.
        Game.Instance.SpawnGroupRefs = KnownGroups;
        return NumTotal;
    }
}
