// The mini game, loaded on top of MiniGame_Loader: the caravan drives a path that splits in three (a tap picks the
// branch); the left branch holds a checkpoint and an ambush of zombies, the left and right branches end at a reward
// that drops loot and opens the results, the middle one at Lorlanix's castle.
// The camera takes taps; the HUD holds the attack buttons, the retry dialog and the results.
using UnityEngine;
using TouchScript.Layers;

static partial class Scenes
{
	/// <summary>
	/// Everything in the mini game hangs under the one MiniGame root, with MiniGameSave made first.
	/// </summary>
	static void MiniGameMaster()
	{
		GameObject Master = Root("MiniGame");
		Ui<MiniGameSave>(Master, "MiniGameSave");
		// The start path ends at z 40, where all three branches begin, so the caravan carries on
		// from its end onto the chosen branch; every split has a ChooseDirDist of 10.
		Spline Start = Path(Master, "Path01", new Vector3(0, 0, 0), new Vector3(0, 0, 40));
		Spline Left = Path(Master, "PathLeft", new Vector3(0, 0, 40), new Vector3(-30, 0, 70), new Vector3(-30, 0, 150));
		Spline Right = Path(Master, "PathRight", new Vector3(0, 0, 40), new Vector3(30, 0, 70), new Vector3(30, 0, 150));
		Spline ToCastle = Path(Master, "PathCastle", new Vector3(0, 0, 40), new Vector3(0, 0, 120));
		MiniGamePathSplit Split = Start.gameObject.AddComponent<MiniGamePathSplit>();
		Split.PathSplits = new[] { new MiniGamePathSplit.SplitDatum() { Path = Left, ChooseDirDist = 10 }, new MiniGamePathSplit.SplitDatum() { Path = Right, ChooseDirDist = 10 },
			new MiniGamePathSplit.SplitDatum() { Path = ToCastle, ChooseDirDist = 10 } };
		MiniGameConversation Convo = Start.gameObject.AddComponent<MiniGameConversation>();
		// A single voice line, MiniGameConvo01, plays at SplinePos 0.5 of the start path.
		Convo.DialogList = new System.Collections.Generic.List<MiniGameConversation.TriggerDatum>() { new MiniGameConversation.TriggerDatum() { SplinePos = 0.5f, SoundID = "MiniGameConvo01" } };

		MiniGameCaravan Caravan = Ui<MiniGameCaravan>(Master, "Caravan");
		Caravan.Spline = Start;
		Caravan.Speed = 10;
		// WrapMode.Once runs the path a single time instead of looping it.
		Caravan.Wrap = WrapMode.Once;
		Caravan.ChooseDirPrefab = Load<GameObject>("MiniGame/ChooseDir");
		Caravan.HammerProjPrefab = Load<GameObject>("MiniGame/Hammer");
		Caravan.TrebProjPrefab = Load<GameObject>("MiniGame/TrebProj");
		Caravan.gameObject.AddComponent<SphereCollider>();
		Caravan.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		Caravan.DangerRing = Child(Caravan.gameObject, "DangerRing", false);
		// Two trigger rings ride with the caravan, radius 8 inside radius 16.
		Caravan.DangerRingInner = Ring(Caravan.gameObject, "DangerRingInner", 8);
		Caravan.DangerRingOuter = Ring(Caravan.gameObject, "DangerRingOuter", 16);
		// Each name must be a public Animator field of MiniGameCaravan; any other name makes
		// GetField return null and SetValue throw.
		foreach (string Name in new[] { "GabeAnim", "GryphAnim", "HorseAnim", "WagonAnim" })
		{
			typeof(MiniGameCaravan).GetField(Name).SetValue(Caravan, Child(Caravan.gameObject, Name).AddComponent<Animator>());
		}
		// The camera follows this point, 2 above the caravan and pitched 45 degrees down.
		GameObject Target = Child(Caravan.gameObject, "CameraTarget");
		Target.transform.localPosition = new Vector3(0, 2, 0);
		Target.transform.localRotation = Quaternion.Euler(45, 0, 0);

		Place<MiniGameCheckpoint>(Master, "Checkpoint", Left, 20);
		MiniGameAmbush Ambush = Place<MiniGameAmbush>(Master, "Ambush", Left, 40);
		// The ambush waits 40 units along the left branch, after the checkpoint at 20. Its zombies
		// walk from 20 left and 10 ahead of it to 2 left of it, a line about 20.6 long (√(18² +
		// 10²)), so the halt at 19 stops them just short of the end.
		Vector3 Stop = Ambush.transform.position;
		SpawnGroup Group = Wave(Master, "AmbushGroup", Path(Master, "AmbushPath", Stop + new Vector3(-20, 0, 10), Stop + new Vector3(-2, 0, 0)), Load<GameObject>("Enemies/Zombie"), 2, false);
		Ambush.ActivateOnAmbush = new[] { Group.gameObject };
		MoveOnSplineTrigger Halt = Place<MoveOnSplineTrigger>(Master, "AmbushHalt", Group.Path, 19);
		Halt.PauseTime = -1;
		Halt.PrefabList = new System.Collections.Generic.List<GameObject>() { Load<GameObject>("Enemies/Zombie") };
		// Besides coins and gems, a reward may hold the wand, and holds one of the treasures, each as likely (one already found
		// drops nothing).
		MiniGameSettings Finds = Load<GameObject>("MiniGameSettings").GetComponent<MiniGameSettings>();
		foreach (Spline Branch in new[] { Left, Right })
		{
			// Substring(4) drops the Path prefix, so PathLeft gives RewardLeft and PathRight gives
			// RewardRight; both sit 110 units along their branch.
			MiniGameReward Reward = Place<MiniGameReward>(Master, "Reward" + Branch.name.Substring(4), Branch, 110);
			Reward.Loot = Reward.gameObject.AddComponent<LootTable>();
			LootGroup Drops = new LootGroup();
			Drops.Drops.Add(new LootDatum() { Prefab = Load<GameObject>("Pickups/Coin"), DropCnt = 50 });
			Drops.Drops.Add(new LootDatum() { Prefab = Load<GameObject>("Pickups/Gem"), DropCnt = 2 });
			Drops.Drops.Add(new LootDatum() { Prefab = Finds.WandItem.gameObject, DropPct = 0.2f });
			Reward.Loot.Groups.Add(Drops);
			LootGroup Treasures = new LootGroup() { DropMethod = LootGroup.LootMethod.ChanceSingle };
			foreach (InventoryItem Treasure in Finds.TreasureItems)
			{
				// With four treasures each gets 0.25; an empty list adds no entries, so no
				// division by zero happens.
				Treasures.Drops.Add(new LootDatum() { Prefab = Treasure.gameObject, DropPct = 1f / Finds.TreasureItems.Length });
			}
			Reward.Loot.Groups.Add(Treasures);
		}
		LorlanixCastle(Master, ToCastle);

		// The MainMenuCamera tag lets Camera.main find it, and the TouchScript CameraLayer lets it
		// take taps.
		GameObject CamObj = Child(Master, "Main Camera");
		CamObj.tag = "MainCamera";
		CamObj.AddComponent<Camera>();
		CamObj.AddComponent<CameraLayer>();
		ToBlank.Add(CamObj.AddComponent<MiniGameTouchEvents>());
		CamObj.AddComponent<MiniGameCamera>().CameraTarget = Target.transform;

		GameObject UiRoot = UiCamera("UI Root");
		MiniGameHudUI Hud = Ui<MiniGameHudUI>(UiRoot, "MiniGameHud");
		// Each name must be a public field of MiniGameHudUI, or GetField returns null and SetValue
		// throws.
		foreach (string Name in new[] { "ButtonGabe01", "ButtonGabe02", "ButtonGryph01", "ButtonGryph02" })
		{
			typeof(MiniGameHudUI).GetField(Name).SetValue(Hud, Button(Hud.gameObject, Name));
		}
		Hud.RetryObj = Child(Hud.gameObject, "RetryDialog", false);
		// Retry and Quit reach MiniGameSave as messages: LoadCheckPoint and OpenMainMenu.
		UIEventListener.Get(Button(Hud.RetryObj, "ButtonRetry")).onClick = Obj => MiniGameSave.Instance.SendMessage("LoadCheckPoint");
		UIEventListener.Get(Button(Hud.RetryObj, "ButtonQuit")).onClick = Obj => MiniGameSave.Instance.SendMessage("OpenMainMenu");
		MiniGameResultsUI Results = Ui<MiniGameResultsUI>(Hud.gameObject, "Results", false);
		Results.gameObject.AddComponent<PauseWhileEnabled>();
		// The results get no treasure effects, and one slot per treasure item, Treasure0 up to the
		// count minus one.
		Results.TreasureFX = new GameObject[0];
		Results.TreasureGrid = Child(Results.gameObject, "TreasureGrid").AddComponent<UIGrid>();
		for (int Idx = 0; Idx < Finds.TreasureItems.Length; Idx++)
		{
			Child(Results.TreasureGrid.gameObject, "Treasure" + Idx, false);
		}
		Results.DialogPanel = Child(Results.gameObject, "DialogPanel").AddComponent<UIPanel>();
		// The same fade-in as the game over dialog: from alpha 0, then FadeInFinished on the
		// results object.
		TweenAlpha Fade = Results.DialogPanel.gameObject.AddComponent<TweenAlpha>();
		Fade.from = 0f;
		Fade.eventReceiver = Results.gameObject;
		Fade.callWhenFinished = "FadeInFinished";
		// Each label name must be a public UILabel field of MiniGameResultsUI.
		foreach (string Name in new[] { "LabelKilled", "LabelCoins", "LabelGems", "LabelTime", "LabelTotalKilled", "LabelTotalCoins", "LabelTotalGems", "LabelTotalTime" })
		{
			typeof(MiniGameResultsUI).GetField(Name).SetValue(Results, Child(Results.gameObject, Name).AddComponent<UILabel>());
		}
		UIEventListener.Get(Button(Results.gameObject, "ButtonMainMenu")).onClick = Obj => MiniGameSave.Instance.SendMessage("OpenMainMenu");
		Hud.ResultsObj = Results.gameObject;
	}

	// Lorlanix on his castle, and the stop beside it where the castle path ends: he hands out loot and the castle teleports away.
	static void LorlanixCastle(GameObject Master, Spline ToCastle)
	{
		Ui<MiniGameCastle>(Master, "LorlanixCastle");
		Ui<MiniGameLorlanix>(Master, "Lorlanix");
		// The stop is 50 units along the castle path. Its castle spot is 15 to the right and 10
		// ahead, and its camera spot 10 up and 15 behind.
		MiniGameLorlanixTrigger Stop = Place<MiniGameLorlanixTrigger>(Master, "LorlanixStop", ToCastle, 50);
		Stop.CastleTrans = Child(Stop.gameObject, "CastleSpot").transform;
		Stop.CastleTrans.position = Stop.transform.position + new Vector3(15, 0, 10);
		Stop.CameraTrans = Child(Stop.gameObject, "CameraSpot").transform;
		Stop.CameraTrans.position = Stop.transform.position + new Vector3(0, 10, -15);
		// The castle spot is placed first because the camera turns toward it; from the offsets the
		// look direction is (15, -10, 25).
		Stop.CameraTrans.rotation = Quaternion.LookRotation(Stop.CastleTrans.position - Stop.CameraTrans.position);
		Stop.DialogSoundID = "MiniGameLorlanix01";
		Stop.TeleportCastle = true;
		Stop.EndOfPath = true;
		Stop.Loot = Stop.gameObject.AddComponent<LootTable>();
		LootGroup Drops = new LootGroup();
		// Lorlanix gives 30 coins, against 50 coins and 2 gems at each branch reward.
		Drops.Drops.Add(new LootDatum() { Prefab = Load<GameObject>("Pickups/Coin"), DropCnt = 30 });
		Stop.Loot.Groups.Add(Drops);
	}

	static Spline Path(GameObject Parent, string Name, params Vector3[] Points)
	{
		Spline Path = Child(Parent, Name).AddComponent<Spline>();
		foreach (Vector3 Point in Points)
		{
			// Each point becomes a spline node in the order given, in world coordinates.
			Path.AddSplineNode().transform.position = Point;
		}
		return Path;
	}

	// A trigger that the caravan (or an enemy) drives into, placed Units along a path.
	static T Place<T>(GameObject Parent, string Name, Spline Path, float Units) where T : Component
	{
		GameObject Obj = Child(Parent, Name);
		// GetPositionOnSpline takes a fraction of the length, so Units is divided by it: 20 units
		// on a path 120 long is 1/6 of the way. PlaceOnSpline gets the path and the raw Units.
		Obj.transform.position = Path.GetPositionOnSpline(Units / Path.Length);
		Obj.AddComponent<SphereCollider>().isTrigger = true;
		Obj.AddComponent<PlaceOnSpline>().Spline = Path;
		Obj.GetComponent<PlaceOnSpline>().Position = Units;
		return Obj.AddComponent<T>();
	}

	/// <summary>
	/// The ring is a trigger sphere of the given radius, carrying MiniGameDangerRing.
	/// </summary>
	static MiniGameDangerRing Ring(GameObject Caravan, string Name, float Radius)
	{
		GameObject Obj = Child(Caravan, Name);
		SphereCollider Col = Obj.AddComponent<SphereCollider>();
		Col.isTrigger = true;
		Col.radius = Radius;
		return Obj.AddComponent<MiniGameDangerRing>();
	}
}
