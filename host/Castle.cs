// A level's castle and its allies as a scene places them: the spire, the defenses on the castle items' models, two
// cannons on the walls, Gabeuscus, the gryphon with the spots it drops biscuit bombs on, the castle's health bar
// (a tap starts a repair) and the repair dialog; and the hazards: falling rocks, and a snowstorm in the snow forest.
using UnityEngine;

static partial class Scenes
{
	/// <summary>
	/// The wall trigger is centred 5 up and 10 tall, so it spans from the castle's origin up to 10;
	/// the spire at 14 stands above it.
	/// </summary>
	static void CastleAndAllies(Castle CastleComp, HudUI Hud, GameObject UiRoot, Spline Path)
	{
		GameObject CastleObj = CastleComp.gameObject;
		BoxCollider Walls = CastleObj.AddComponent<BoxCollider>();
		Walls.isTrigger = true;
		Walls.center = new Vector3(0, 5, 0);
		Walls.size = new Vector3(14, 10, 8);
		GameObject Spire = Child(CastleObj, "Spire");
		Spire.transform.localPosition = new Vector3(0, 14, 0);
		Spire.AddComponent<CastleSpire>();
		Spire.AddComponent<SphereCollider>().isTrigger = true;

		GameSettings Settings = Load<GameSettings>("GameSettings");
		// Each thorn item's model must already be a child of the castle named like the item, or
		// Find returns null and the next line throws. Game multiplies every hit on the castle by
		// all active CastleDefense multipliers under it, so with both models shown a hit of 100
		// becomes 100 × 0.9 × 0.8 = 72.
		foreach (InventoryItem Thorns in new[] { Settings.CastleThornItemL1, Settings.CastleThornItemL2 })
		{
			Transform Model = CastleObj.transform.Find(Thorns.ItemName);
			Model.gameObject.AddComponent<CastleDefense>().DamageMultiplier = Thorns == Settings.CastleThornItemL1 ? 0.9f : 0.8f;
		}

		CastleComp.HealthBarObj = Button(UiRoot, "CastleHealthBar");
		Hud.RepairDlg = Ui<RepairDialog>(UiRoot, "RepairDialog", false);
		Hud.RepairDlg.ButtonBuy = Button(Hud.RepairDlg.gameObject, "ButtonBuy");
		Hud.RepairDlg.ButtonClose = Button(Hud.RepairDlg.gameObject, "ButtonClose");

		// Left cannon at x -6 and right at x 6, both 8 up and 3 forward of the castle, each aim
		// tilted 45 degrees upward; both load the same cannon ball prefab.
		Cannon[] Cannons = new Cannon[2];
		for (int Side = 0; Side < 2; Side++)
		{
			Cannons[Side] = Ui<Cannon>(CastleObj, Side == 0 ? "CannonLeft" : "CannonRight");
			Cannons[Side].transform.localPosition = new Vector3(Side == 0 ? -6 : 6, 8, 3);
			// The cannon's controller names its layer BaseLayer.
			Cannons[Side].gameObject.AddComponent<Animator>().currentState = new AnimatorStateInfo { stateName = "BaseLayer.Idle", length = 1 };
			Cannons[Side].AimTransform = Child(Cannons[Side].gameObject, "Aim").transform;
			Cannons[Side].AimTransform.rotation = Quaternion.Euler(-45, 0, 0);
			Cannons[Side].CannonBallPrefab = Load<GameObject>("Castle/CannonBall");
		}

		Gabeuscus Gabe = Child(CastleObj, "Gabeuscus").AddComponent<Gabeuscus>();
		Gabe.transform.localPosition = new Vector3(0, 9, 2);
		Gabe.RockPrefab = Load<GameObject>("Castle/GabeuscusRock");
		// Both arm chains branch from the one chest bone, whose spine chain is built once; each
		// wrist sits 1 to its side and 2 up from its elbow.
		GameObject Chest = Bones(Gabe.gameObject, "root_bn/spine_00_bn/spine_01_bn/spine_02_bn/chest_bn");
		Bones(Chest, "clav_lt_bn/shoulder_lt_bn/elbow_lt_bn/wrist_lt_bn").transform.localPosition = new Vector3(-1, 2, 0);
		Bones(Chest, "clav_rt_bn/shoulder_rt_bn/elbow_rt_bn/wrist_rt_bn").transform.localPosition = new Vector3(1, 2, 0);
		CastleComp.GabuscusObject = Gabe.gameObject;

		// The gryphon is a scene root, not a child of the castle; Game launches it from the
		// castle's position when a bomb spot has no free cannon.
		GameObject GryphonObj = Root("Gryphon");
		GryphonObj.transform.position = new Vector3(0, 5, 0);
		GryphonObj.AddComponent<Rigidbody>();
		GryphonObj.AddComponent<Animator>();
		GryphonObj.AddComponent<MoveOnSpline>().Speed = 0.5f;
		GryphonObj.AddComponent<BoxCollider>();
		ToBlank.Add(GryphonObj.AddComponent<Gryphon>());
		GryphonObj.GetComponent<Gryphon>().BombPrefab = Load<GameObject>("Castle/BiscuitBomb");

		// Spots 0 and 1 (x -8 and x 0) name the left cannon as their launcher and spot 2 (x 8) the
		// right one; each is a trigger sphere of radius 2 with a Marker child.
		Vector3[] Spots = { new Vector3(-8, 0, 24), new Vector3(0, 0, 20), new Vector3(8, 0, 24) };
		for (int Idx = 0; Idx < Spots.Length; Idx++)
		{
			GameObject Spot = Root("BombLoc" + Idx);
			Spot.transform.position = Spots[Idx];
			Spot.AddComponent<SphereCollider>().radius = 2;
			Spot.GetComponent<SphereCollider>().isTrigger = true;
			BiscuitBombLoc Loc = Spot.AddComponent<BiscuitBombLoc>();
			Loc.LaunchCannon = Cannons[Idx < 2 ? 0 : 1];
			Loc.Path = Path;
			Child(Spot, "Marker");
		}
	}

	// A chain of bones, one child per name of the path; returns the last.
	static GameObject Bones(GameObject Parent, string Path)
	{
		// Split keeps empty segments, so a doubled or trailing slash adds a child with an empty
		// name to the chain.
		foreach (string Name in Path.Split('/'))
		{
			Parent = Child(Parent, Name);
		}
		return Parent;
	}

	/// <summary>
	/// Every map gets falling rocks from three spawns 40 up, but only DarkForest also spawns them
	/// at random, every 12 in RandomSpawnDelay.
	/// </summary>
	static void Hazards(string MapName)
	{
		FallingRockManager Rocks = Root("FallingRocks").AddComponent<FallingRockManager>();
		Rocks.FallingRockPrefab = Load<GameObject>("Hazards/FallingRock");
		Rocks.RandomSpawning = MapName == "DarkForest";
		Rocks.RandomSpawnDelay = 12;
		Rocks.TeleportSpawnDelay = 3;
		foreach (Vector3 Pos in new[] { new Vector3(0, 40, 2), new Vector3(-6, 40, 30), new Vector3(4, 40, 40) })
		{
			Child(Rocks.gameObject, "Spawn").AddComponent<FallingRockSpawn>().transform.position = Pos;
		}
		// Only SnowForest gets a snowstorm, with speed from 10 to 40, alpha from 40 to 160 and
		// particles from 20 to 80, and a RampDuration of 10.
		if (MapName == "SnowForest")
		{
			SnowstormManager Storm = Root("Snowstorm").AddComponent<SnowstormManager>();
			Storm.CardsPrefab = Load<GameObject>("Hazards/SnowCards");
			Storm.ParticleSystemPrefab = Load<GameObject>("Hazards/SnowParticles");
			Storm.MinSpeed = 10;
			Storm.MaxSpeed = 40;
			Storm.RampDuration = 10;
			Storm.MinAlpha = 40;
			Storm.MaxAlpha = 160;
			Storm.MinParticles = 20;
			Storm.MaxParticles = 80;
		}
	}
}
