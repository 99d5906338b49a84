/*
 * Tags each spawned clone with the instance ID of the object it was cloned from, so clones of one
 * source can be matched later. SpawnInstance clones the object, adds the component if it is
 * missing, then stores the ID; CheckRefID uses Get to find the tag on either object.
 */
using UnityEngine;

public class GameObjectInstance : MonoBehaviour {

	public int RefID { get; private set; }

	public static GameObject SpawnInstance (Object Original) {
		GameObject Spawn = (GameObject)GameObject.Instantiate(Original);
		if (Spawn) {
			GameObjectInstance Instance = Spawn.GetComponent<GameObjectInstance>();
			if (!Instance) Instance = Spawn.AddComponent<GameObjectInstance>();
			if (Instance) {
				// The ID is the object passed in, so cloning a tagged clone overwrites its copied
				// tag with that clone's own ID.
				Instance.RefID = Original.GetInstanceID();
			}
		}
		return Spawn;
	}
	
	public static GameObject SpawnInstance (Object Original, Vector3 Position, Quaternion Rotation) {
		GameObject Spawn = (GameObject)GameObject.Instantiate(Original, Position, Rotation);
		if (Spawn) {
			GameObjectInstance Instance = Spawn.GetComponent<GameObjectInstance>();
			if (!Instance) Instance = Spawn.AddComponent<GameObjectInstance>();
			if (Instance) {
				Instance.RefID = Original.GetInstanceID();
			}
		}
		return Spawn;
	}
	
	public static bool CheckRefID (Object ObjA, Object ObjB) {
		GameObjectInstance InstA = Get(ObjA);
		GameObjectInstance InstB = Get(ObjB);
		if (InstA && InstB) {
			return (InstA.RefID == InstB.RefID);
		}
		else if (InstA && ObjB) {
			return (InstA.RefID == ObjB.GetInstanceID());
		}
		else if (InstB && ObjA) {
			return (InstB.RefID == ObjA.GetInstanceID());
		}
		else {
			// Two untagged objects never match, even the same object twice.
			return false;
		}
	}
	
	public static GameObjectInstance Get (Object Obj) {
		GameObjectInstance Instance = Obj as GameObjectInstance;
		if (Instance) {
			return Instance;
		}
		// A component resolves to its GameObject, so any component on a clone finds the tag.
		GameObject GameObj = Obj as GameObject != null
			? Obj as GameObject
			: Obj as Component != null
				? (Obj as Component).gameObject
				: null;
		if (GameObj) {
			return GameObj.GetComponent<GameObjectInstance>();
		}
		return null;
	}
}
