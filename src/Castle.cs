/*
 * Publishes the castle's selection markers, health bar and other scene objects to the Game
 * singleton at Start. It also tracks the DoorTrigger components under it, so callers can ask which
 * doors hold enemies. The castle object it registers is its parent when it has one.
 */
using UnityEngine;
using System.Collections.Generic;

public class Castle : MonoBehaviour
{
	public Animator CastleAnimComp;
    public GameObject SelectionObject;
    public GameObject SelectionObjectAOE;
    public GameObject SelectionObjectArc;
    public GameObject GabuscusObject;
	public float LorlanixOffset = 16.1f;
	public GameObject TowerEffect;
	public GameObject HealthBarObj;
	public GameObject TeleportStartPrefab;
	public GameObject TeleportEndPrefab;
    public GameObject TeleportReadyObject;
    public GameObject WrathScreenPrefab;
	public AudioClip GabuscusOpenSound;
	public AudioClip GabuscusCloseSound;
	public InstaDoomSphere DoomSphere;

	/// <summary>
	/// This list is filled from child components in Start, replacing anything it held before.
	/// </summary>
	[HideInInspector]
	public List<DoorTrigger> DoorTriggers = new List<DoorTrigger>();
	
	// Use this for initialization
	void Start ()
	{
        Game.Instance.CastleObject = transform.parent != null ? transform.parent.gameObject : gameObject;
        Game.Instance.CastleHealthBarObj = HealthBarObj;
        Game.Instance.SelectionObject = SelectionObject;
        Game.Instance.AreaOfEffectObject = SelectionObjectAOE;
        Game.Instance.SelectionObjectArc = SelectionObjectArc;
        Game.Instance.GabuscusObject = GabuscusObject;
        Game.Instance.WrathScreenPrefab = WrathScreenPrefab;
        // SelectionObject must be assigned, because its starting scale is stored as the default
        // size.
        Game.Instance.SelectionObjectDefaultSize = SelectionObject.transform.localScale;
		DoorTriggers = new List<DoorTrigger>(GetComponentsInChildren<DoorTrigger>());
	}
	
	public DoorTrigger GetRandomOccupiedDoor()
	{
		// Starting at a random index and wrapping around checks each door once. With no doors the
		// loop is skipped and null is returned, the same result as when no door has enemies.
		int OffsetIndex = Random.Range(0, DoorTriggers.Count);
		for (int N = 0; N < DoorTriggers.Count; N++)
		{
			int Index = (N + OffsetIndex) % DoorTriggers.Count;
			if (DoorTriggers[Index].HasEnemies)
			{
				return DoorTriggers[Index];
			}
		}
		return null;
	}
	
	public bool IsEnemyAtDoor(EnemyAI Enemy)
	{
		foreach (DoorTrigger doorTrigger in this.DoorTriggers)
		{
			if (doorTrigger.HasEnemy(Enemy))
			{
				return true;
			}
		}
		return false;
	}
	
	public void InstaDoom()
	{
		if (DoomSphere)
		{
			DoomSphere.gameObject.SetActive(true);
		}
	}
}
