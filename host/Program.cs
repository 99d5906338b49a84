// The start program: does Unity's part. Loads the first scene, runs frames at the engine's fixed step and turns
// typed commands (one a line on standard input) into the input a user would give; the game's Debug.Log lines are the output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using TouchScript;
using InControl;

public static class Program
{
	static void Main()
	{
		Start();
		string Line;
		while ((Line = Console.ReadLine()) != null && Run(Line))
		{
		}
	}

	public static void Start()
	{
		Engine.SceneBuilder = Scenes.Build;
		Engine.LoadScene(Scenes.First);
	}

	// One typed line; false once the user quits.
	public static bool Run(string Line)
	{
		Line = Line.Trim();
		if (Line.Length == 0 || Line.StartsWith("#"))
		{
			return true;
		}
		Console.WriteLine("> " + Line);
		string[] Args = Line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string Rest = Line.Substring(Args[0].Length).Trim();
		try
		{
			return Command(Args, Rest);
		}
		catch (Exception Ex)
		{
			Debug.LogError(Ex.ToString());
			return true;
		}
	}

	// Runs one command; false ends the program.
	static bool Command(string[] Args, string Rest)
	{
		switch (Args[0])
		{
		case "wait":	Engine.Run(Args.Length > 1 ? ParseFloat(Args[1]) : 1f); break;
		case "click":	Click(Rest); break;
		case "tap":		Stroke(new[] { Rest }); break;
		case "stroke":	Stroke(Rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
		case "key":		Key(Rest); break;
		case "tilt":	Input.SetAcceleration(Vector(Args.Length > 1 ? Args[1] : "0,0,-1")); break;
		case "stick":	InputManager.SetLeftStick(Point(Args.Length > 1 ? Args[1] : "0,0")); break;
		case "type":	Type(Args.Length > 1 ? Args[1] : "", Args.Length > 2 ? Rest.Substring(Args[1].Length).Trim() : ""); break;
		case "list":	List(); break;
		case "quit":	return false;
		default:		Console.WriteLine("? commands: wait S | click Name | tap x,y | stroke x,y x,y ... | key Name | tilt x,y,z | stick x,y | type Name text | list | quit"); break;
		}
		return true;
	}

	static float ParseFloat(string Text)
	{
		return float.Parse(Text, CultureInfo.InvariantCulture);
	}

	// An active object by name, or by the end of its path ("Level01/TeleportButton"); clickable ones first.
	static GameObject Find(string Name)
	{
		GameObject Found = null;
		foreach (GameObject Obj in UnityEngine.Object.FindObjectsOfType<GameObject>())
		{
			if ((Path(Obj) + "/").EndsWith("/" + Name.Trim('/') + "/") && (!Found || (!Clickable(Found) && Clickable(Obj))))
			{
				Found = Obj;
			}
		}
		if (!Found)
		{
			Console.WriteLine("? no active object " + Name);
		}
		return Found;
	}

	static string Path(GameObject Obj)
	{
		return Obj.transform.parent ? Path(Obj.transform.parent.gameObject) + "/" + Obj.name : Obj.name;
	}

	// What NGUI's camera could hit and would tell: an object with a listener or OnClick receiver, whose collider (if any) is on.
	static bool Clickable(GameObject Obj)
	{
		Collider Col = Obj.GetComponent<Collider>();
		if (Col && !Col.enabled)
		{
			return false;
		}
		foreach (MonoBehaviour Comp in Obj.GetComponents<MonoBehaviour>())
		{
			if (Comp is UIEventListener || Comp is UIButton || Comp is UICheckbox)
			{
				return true;
			}
		}
		return Has(Obj, "OnClick");
	}

	static bool Has(GameObject Obj, string Method)
	{
		foreach (MonoBehaviour Comp in Obj.GetComponents<MonoBehaviour>())
		{
			for (Type T = Comp.GetType(); T != typeof(MonoBehaviour); T = T.BaseType)
			{
				if (T.GetMethod(Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null)
				{
					return true;
				}
			}
		}
		return false;
	}

	// A tap on a widget as NGUI's camera sends it: press, release, then the click.
	static void Click(string Name)
	{
		GameObject Obj = Find(Name);
		if (!Obj)
		{
			return;
		}
		if (!Clickable(Obj))
		{
			Console.WriteLine("? " + Name + " can't be clicked");
			return;
		}
		UICamera.Notify(Obj, "OnPress", true);
		UICamera.Notify(Obj, "OnPress", false);
		UICamera.Notify(Obj, "OnClick", null);
		Engine.Step();
	}

	// A finger put down at the first point, moved through the others one a frame, and lifted.
	static void Stroke(string[] Points)
	{
		if (Points.Length == 0)
		{
			return;
		}
		Vector2 Pos = Point(Points[0]);
		Input.SetMouse(Pos, true);
		int Id = TouchManager.Instance.BeginTouch(Pos);
		Engine.Step();
		for (int Idx = 1; Idx < Points.Length; Idx++)
		{
			Pos = Point(Points[Idx]);
			Input.SetMouse(Pos, true);
			TouchManager.Instance.MoveTouch(Id, Pos);
			Engine.Step();
		}
		Input.SetMouse(Pos, false);
		TouchManager.Instance.EndTouch(Id);
		Engine.Step();
	}

	static Vector2 Point(string Text)
	{
		string[] XY = Text.Split(',');
		return new Vector2(ParseFloat(XY[0]), ParseFloat(XY[1]));
	}

	static Vector3 Vector(string Text)
	{
		string[] XYZ = Text.Split(',');
		return new Vector3(ParseFloat(XYZ[0]), ParseFloat(XYZ[1]), ParseFloat(XYZ[2]));
	}

	// A key (KeyCode name) or a gamepad control (InControl.InputControlType name) held for one frame.
	static void Key(string Name)
	{
		InputControlType Control;
		KeyCode Code;
		if (Enum.TryParse(Name, true, out Control))
		{
			InputManager.SetPressed(Control, true);
			Engine.Step();
			InputManager.SetPressed(Control, false);
			Engine.Step();
		}
		else if (Enum.TryParse(Name, true, out Code))
		{
			Input.SetKey(Code, true);
			Engine.Step();
			Input.SetKey(Code, false);
			Engine.Step();
		}
		else
		{
			Console.WriteLine("? no key or control " + Name);
		}
	}

	// Text typed into a UIInput field.
	static void Type(string Name, string Text)
	{
		GameObject Obj = Find(Name);
		UIInput Field = Obj ? Obj.GetComponent<UIInput>() : null;
		if (Field)
		{
			Field.text = Text;
			Engine.Step();
		}
		else if (Obj)
		{
			Console.WriteLine("? " + Name + " is no text field");
		}
	}

	// What is on screen for a user: the clickable widgets, the text fields, the labels, and the touchable world objects at their screen points.
	static void List()
	{
		Camera Cam = Camera.main;
		List<string> Lines = new List<string>();
		foreach (GameObject Obj in UnityEngine.Object.FindObjectsOfType<GameObject>())
		{
			if (Obj.GetComponent<UIInput>())
			{
				Lines.Add("  " + Path(Obj) + "  [text: " + Obj.GetComponent<UIInput>().text + "]");
			}
			else if ((Has(Obj, "OnInputTouched") || Obj.GetComponent<MiniGamePathSelect>()) && Cam)
			{
				Collider Col = Obj.GetComponent<Collider>();
				Vector3 Screen = Cam.WorldToScreenPoint(Col ? Col.bounds.center : Obj.transform.position);
				Lines.Add(string.Format(CultureInfo.InvariantCulture, "  {0}  [tap {1:0},{2:0}]", Path(Obj), Screen.x, Screen.y));
			}
			else if (Clickable(Obj))
			{
				bool Focused = InControlFocusStack.Current && InControlFocusStack.Current.Selected && InControlFocusStack.Current.Selected.gameObject == Obj;
				Lines.Add("  " + Path(Obj) + (Focused ? "  [focus]" : ""));
			}
			else if (Obj.GetComponent<UILabel>() && Obj.GetComponent<UILabel>().text.Length > 0)
			{
				Lines.Add("  " + Path(Obj) + "  [label: " + Obj.GetComponent<UILabel>().text.Replace("\n", " / ") + "]");
			}
		}
		Lines.Sort(StringComparer.Ordinal);
		Console.WriteLine(string.Format("-- {0}: {1} objects to click or tap", Application.loadedLevelName, Lines.Count));
		foreach (string Text in Lines)
		{
			Console.WriteLine(Text);
		}
	}
}
