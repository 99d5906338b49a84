using System;
using System.IO;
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
		typeof(SaveSystemJson).GetField("Loaded", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		typeof(SaveSystemJson).GetField("Dict", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new System.Collections.Generic.Dictionary<string, object>());
		typeof(AudioController).GetField("CategoryVolumes", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new System.Collections.Generic.Dictionary<string, float>());
		Console.SetOut(Out);
		Program.Start();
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

	public void Dispose()
	{
		Console.SetOut(Console0);
		Engine.Reset();
		File.Delete(PrefsPath);
	}
}
