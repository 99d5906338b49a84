// A level scene: the castle with the player on it, the camera that takes touches and strokes, the HUD, the spell
// manager, and spawn groups that send enemies (Resources/Enemies) down a path at the castle.
using UnityEngine;
using TouchScript.Layers;
using TouchScript.Gestures;

static partial class Scenes
{
	static void Level(string MapName, int LevelIdx)
	{
		GameObject Ground = Root("Ground");
		Ground.layer = 12;
		BoxCollider Floor = Ground.AddComponent<BoxCollider>();
		Floor.size = new Vector3(200, 0.1f, 200);

		GameObject CastleRoot = Root("CastleRoot");
		Castle CastleComp = Ui<Castle>(CastleRoot, "Castle");
		Ui<Player>(Root("Player"), "Lorlanix").Wands = new WeaponReference[0];

		GameObject UiRoot = UiCamera("UI Root");
		HudUI Hud = HudMenus(UiRoot);

		GameObject CamRig = Root("CameraRig");
		GameObject CamObj = Child(CamRig, "Main Camera");
		CamObj.tag = "MainCamera";
		CamObj.transform.position = new Vector3(0, 18, -22);
		CamObj.transform.rotation = Quaternion.LookRotation(new Vector3(0, -18, 42));
		CamObj.AddComponent<Camera>();
		CamObj.AddComponent<CameraLayer>();
		CamObj.AddComponent<MetaGesture>();
		CamObj.AddComponent<GestureRecognized>();
		SpellGesture Gesture = CamObj.AddComponent<SpellGesture>();
		Gesture.HudCam = Hud.HudCam;
		Gesture.ShowGestureDebug = true;

		InitGame Init = Ui<InitGame>(Root("InitGame"), "Init");
		Init.DropManaPrefab = Load<GameObject>("Pickups/Mana");
		Init.StarDropPrefab = Load<GameObject>("Pickups/Star");

		GameObject Spawns = Root("SpawnGroups");
		Spline Path = Child(Spawns, "Path").AddComponent<Spline>();
		foreach (Vector3 Point in new[] { new Vector3(0, 0, 60), new Vector3(-6, 0, 35), new Vector3(0, 0, 8) })
		{
			Path.AddSplineNode().transform.position = Point;
		}
		GameObject Zombie = Load<GameObject>("Enemies/Zombie");
		SpawnGroup Wave1 = Wave(Spawns, "Wave01", Path, Zombie, 3 + LevelIdx, true);
		SpawnGroup Wave2 = Wave(Spawns, "Wave02", Path, Zombie, 4 + LevelIdx, false);
		SpawnGroup.Trigger Next = new SpawnGroup.Trigger();
		Next.Type = SpawnGroup.TriggerType.OnPercentDead;
		Next.PctDead = 1.0f;
		Next.EnableGroup = Wave2;
		Wave1.TriggerList.Add(Next);

		if (MapName == "SnowForest" && LevelIdx < 2)
		{
			Ui<Tutorial>(Root("Tutorial"), "Tutorial");
		}
		Ui<InControlUpdateMan>(Root("InControl"), "UpdateMan");
	}

	static SpawnGroup Wave(GameObject Parent, string Name, Spline Path, GameObject Prefab, int Count, bool Active)
	{
		SpawnGroup Group = Child(Parent, Name, Active).AddComponent<SpawnGroup>();
		Group.Path = Path;
		SpawnNode Node = Child(Group.gameObject, "Node").AddComponent<SpawnNode>();
		Node.Count = Count;
		Node.StartupDelay = 1;
		Node.RespawnDelay = 3;
		Node.Prefabs.Add(Prefab);
		return Group;
	}
}
