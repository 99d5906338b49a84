using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game as the host runs it, in this process: a save file of the test's own, the first scene, typed commands.
public class Session : IDisposable
{
	public readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "wizards-test-" + Guid.NewGuid().ToString("N") + ".json");
	readonly TextWriter Console0 = Console.Out;
	StringWriter Out = new StringWriter();

	public Session()
	{
		Environment.SetEnvironmentVariable("WIZARDS_PREFS", PrefsPath);
		Restart();
	}

	// A new start of the program over the same save file.
	public void Restart()
	{
		Engine.Reset();
		Time.timeScale = 1f;
		PlayerPrefs.Reload();
		// What a new process starts without: the save's cache, the audio volumes, the gamepad and its focus timers.
		SetStatic(typeof(SaveSystemJson), "Loaded", false);
		SetStatic(typeof(SaveSystemJson), "Dict", new Dictionary<string, object>());
		SetStatic(typeof(AudioController), "CategoryVolumes", new Dictionary<string, float>());
		SetStatic(typeof(InControl.InputManager), "Device", null);
		SetStatic(typeof(InControlFocusStack), "NextDirEvent", 0f);
		SetStatic(typeof(InControlFocusStack), "LastChangeTick", 0UL);
		SetStatic(typeof(InControlFocusStack), "ControlMode", null);
		Console.SetOut(Out);
		Program.Start();
	}

	static void SetStatic(Type Owner, string Name, object Value)
	{
		FieldInfo Field = Owner.GetField(Name, BindingFlags.Static | BindingFlags.NonPublic);
		Field.SetValue(null, Value ?? (Field.FieldType.IsValueType ? Activator.CreateInstance(Field.FieldType) : null));
	}

	// Runs typed lines; returns what the game printed meanwhile.
	public string Do(params string[] Lines)
	{
		Out.GetStringBuilder().Clear();
		foreach (string Line in Lines)
			Program.Run(Line);
		string Text = Out.ToString();
		Console0.Write(Text);
		return Text;
	}

	// From the start to the main menu, with the terms accepted.
	public string ToMainMenu()
	{
		return Do("wait 1", "click Splash", "wait 1", "click AgreeCheckbox", "click AcceptButton");
	}

	// From the start to SnowForest level 1, the tutorial declined unless asked not to; then Wait seconds.
	public string ToLevel01(bool DeclineTutorial = true, float Wait = 0)
	{
		ToMainMenu();
		return ToLevel01FromMenu(DeclineTutorial, Wait);
	}

	// The same from the main menu.
	public string ToLevel01FromMenu(bool DeclineTutorial = true, float Wait = 0)
	{
		List<string> Lines = new List<string> { "click ButtonPlay", "click SnowForest/Level01", "click TeleportButton", "wait 3" };
		if (DeclineTutorial)
			Lines.Add("click CancelButton");
		if (Wait > 0)
			Lines.Add("wait " + Wait.ToString(CultureInfo.InvariantCulture));
		return Do(Lines.ToArray());
	}

	// Whether the object at the path is shown.
	public static bool Active(string Path)
	{
		GameObject Obj = GameObject.Find(Path);
		return Obj && Obj.activeInHierarchy;
	}

	// The spell of the data unlocked and put into the first slot.
	public static Spell UnlockInSlot(int SpellID)
	{
		Game.Instance.UnlockSpell(Game.Instance.Settings.GetComponentsInChildren<Spell>(true).First(Sp => Sp.SpellID == SpellID), true);
		Game.Instance.SetSpellSlot(0, Game.Instance.GetSpell(SpellID));
		return Game.Instance.GetSpell(SpellID);
	}

	// The typed line that taps the screen where the camera sees the point, or the object's collider.
	public string Tap(Vector3 World)
	{
		Vector3 Pos = Camera.main.WorldToScreenPoint(World);
		return string.Format(CultureInfo.InvariantCulture, "tap {0:0},{1:0}", Pos.x, Pos.y);
	}

	public string Tap(GameObject Obj)
	{
		return Tap(Obj.GetComponent<Collider>().bounds.center);
	}

	public string Tap(Component Obj)
	{
		return Tap(Obj.gameObject);
	}

	// The live enemy nearest the castle, or null.
	public EnemyAI NearestEnemy()
	{
		EnemyAI Near = null;
		foreach (EnemyAI Enemy in UnityEngine.Object.FindObjectsOfType<EnemyAI>())
			if (Enemy.Health > 0 && (!Near || Enemy.transform.position.z < Near.transform.position.z))
				Near = Enemy;
		return Near;
	}

	// A step at killing the nearest live enemy: tap it, close the info cards shown, stroke Magic Missile; or, Outright, the game kills it.
	public void KillNearest(bool Outright = false)
	{
		EnemyAI Near = NearestEnemy();
		if (!Near)
			return;
		if (Outright)
		{
			Game.Instance.KillTarget(Near.gameObject, Game.Instance);
			return;
		}
		Do(Tap(Near));
		foreach (InfoCardUI Card in UnityEngine.Object.FindObjectsOfType<InfoCardUI>())
			Do("click " + Card.name + "/ButtonClose");
		Do("stroke 300,300 400,300 500,300 600,300");
	}

	// Kills the nearest enemy each second until the level's end screen shows.
	public void ClearLevel(bool Outright = false, int Seconds = 200)
	{
		for (int Idx = 0; Idx < Seconds && !Game.Instance.GameOverUI.activeSelf; Idx++)
		{
			KillNearest(Outright);
			Do("wait 1");
		}
	}

	public void Dispose()
	{
		Console.SetOut(Console0);
		Engine.Reset();
		File.Delete(PrefsPath);
	}
}
