/*
 * Spawns enemies on a fixed timetable from the SpawnData array, apart from SpawnGroup. Start
 * queues each entry with a positive Count at its StartTime. Update advances a clock that stops
 * while the game is paused and spawns every entry whose time has come, re-queuing it Delay seconds
 * later until its Count runs out. Entries without a positive Delay spawn once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Class for spawning AI enemies in the Arena (and maybe other maps?)

public class SpawnManager : MonoBehaviour {

    [System.Serializable]
    public class SpawnDatum
    {
        public string Description;
        public GameObject Prefab;
        public Spline Path;
        public float PathOffset;
        public float StartTime;
        public float Delay;
        public int Count;
    }

    public SpawnDatum[] SpawnData;

    private float ElapsedTime;

    private class PriorityQueue<TKey, TValue>
    {
        /// <summary>
        /// Maps each priority to a FIFO queue; SortedDictionary keeps the lowest key first, and an
        /// emptied queue is removed so that IsEmpty stays accurate.
        /// </summary>
        private SortedDictionary<TKey, Queue<TValue>> Queues;

        public PriorityQueue()
        {
            Queues = new SortedDictionary<TKey, Queue<TValue>>();
        }

        public bool IsEmpty()
        {
            return Queues.Count == 0;
        }

        public TValue Dequeue()
        {
            if (IsEmpty())
            {
                throw new System.Exception("PriorityQueue is empty!");
            }
            // Only the first, lowest-key entry is visited. Removing it from the dictionary raises
            // no enumeration error because the method returns right after.
            foreach (KeyValuePair<TKey, Queue<TValue>> PriorityQueue in Queues)
            {
                TValue Value = PriorityQueue.Value.Dequeue();

                if (PriorityQueue.Value.Count == 0)
                {
                    Queues.Remove(PriorityQueue.Key);
                }
                return Value;
            }
            throw new System.Exception("PriorityQueue Count was invalid!");
        }

        public void Enqueue(TKey Key, TValue Value)
        {
            if (!Queues.ContainsKey(Key))
            {
                Queues.Add(Key, new Queue<TValue>());
            }
            Queues[Key].Enqueue(Value);
        }

        public TKey PeekPriority()
        {
            if (IsEmpty())
            {
                throw new System.Exception("PriorityQueue is empty!");
            }
            // Returns the lowest key without removing anything.
            foreach (KeyValuePair<TKey, Queue<TValue>> PriorityQueue in Queues)
            {
                if (PriorityQueue.Value.Count > 0)
                {
                    return PriorityQueue.Key;
                }
            }
            throw new System.Exception("PriorityQueue Count was invalid!");
        }
    }

    private PriorityQueue<float, SpawnDatum> SpawnQueue;

	// Use this for initialization
	void Start ()
    {
        SpawnQueue = new PriorityQueue<float, SpawnDatum>();
        for (int Idx = 0; Idx < SpawnData.Length; Idx++)
        {
            if (SpawnData[Idx].Count > 0)
            {
                SpawnQueue.Enqueue(SpawnData[Idx].StartTime, SpawnData[Idx]);
            }
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (Game.Instance.Paused == false) {
            ElapsedTime += Time.deltaTime;

            float NextSpawnPrio = 0.0f;
            // Several entries can spawn in one frame when their times have all passed. Re-queuing
            // at the old priority plus Delay keeps the schedule from drifting: StartTime 2, Delay
            // 0.5 and Count 3 spawn at 2.0, 2.5 and 3.0 even if frames land late.
            while (SpawnQueue.IsEmpty() == false
                && (NextSpawnPrio = SpawnQueue.PeekPriority()) <= ElapsedTime) {
                SpawnDatum Datum = SpawnQueue.Dequeue();

                SpawnWithOffset(Datum, Datum.PathOffset);
                Debug.Log(string.Format("Spawn {0} at Time {1}", Datum.Description, ElapsedTime));
                // Count is decremented on the SpawnDatum instance held in SpawnData itself.
                Datum.Count--;
                if (Datum.Delay > 0.0f && Datum.Count > 0) {
                    SpawnQueue.Enqueue(NextSpawnPrio + Datum.Delay, Datum);
                }
            }
        }
    }

    /// <summary>
    /// OverrideSpline, when given, replaces the datum's path. A spawned object without EnemyAI is
    /// still reported to the game but gets no path.
    /// </summary>
    private GameObject SpawnWithOffset(SpawnDatum Datum, float PathOffset, Spline OverrideSpline = null)
    {
        GameObject SpawnedObj = GameObjectInstance.SpawnInstance(Datum.Prefab);
        if(SpawnedObj != null)
        {
            EnemyAI Enemy = SpawnedObj.GetComponent<EnemyAI>();
            if (Enemy != null)
            {
                if(OverrideSpline)
                {
                    Enemy.SetSpline(OverrideSpline, PathOffset);
                }
                else
                {
                    Enemy.SetSpline(Datum.Path, PathOffset);
                }
            }

            Game.Instance.NotifySpawned(SpawnedObj);
        }
        return SpawnedObj;
    }
}
