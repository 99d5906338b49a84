// The scenes the code loads by name. Unity reads them from files; here each is built as its root objects holding the
// game's own components, the references a scene would set between them, and blank placeholders for art and widgets.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

static partial class Scenes
{
	public const string First = "DownloadObb";

	static List<GameObject> Roots = new List<GameObject>();
	static List<Component> ToBlank = new List<Component>();

	// Builds the named scene with every root inactive, then wakes them all, as a scene load does.
	public static void Build(string Name)
	{
		Roots.Clear();
		ToBlank.Clear();
		switch (Name)
		{
		case "DownloadObb":		Ui<DownloadObb>(Root("DownloadObb"), "Obb"); break;
		case "IntroMain":		IntroMain(); break;
		case "MainMenu":		MainMenu(); break;
		case "LoadingScene":	Loading(); break;
		case "Tutorial":		TutorialScene(); break;
		case "MiniGame_Loader":	MiniGameLoader(); break;
		case "MiniGame_Master":	MiniGameMaster(); break;
		default:
			if (Name.StartsWith("w_sm_level") || Name.StartsWith("w_df_level"))
			{
				Level(Name.StartsWith("w_sm") ? "SnowForest" : "DarkForest", int.Parse(Name.Substring(10)) - 1);
			}
			else
			{
				Debug.LogError("Host: no scene " + Name);
			}
			break;
		}
		foreach (Component Comp in ToBlank)
		{
			Blank(Comp);
		}
		foreach (GameObject Obj in Roots.ToArray())
		{
			Obj.SetActive(true);
		}
	}

	static GameObject Root(string Name)
	{
		GameObject Obj = new GameObject(Name);
		Obj.SetActive(false);
		Roots.Add(Obj);
		return Obj;
	}

	static GameObject Child(GameObject Parent, string Name, bool Active = true)
	{
		GameObject Obj = new GameObject(Name);
		Obj.transform.parent = Parent.transform;
		Obj.transform.localPosition = Vector3.zero;
		Obj.SetActive(Active);
		return Obj;
	}

	// A child holding one of the game's components (or a widget); its unset widget and art fields get blanks at the end.
	static T Ui<T>(GameObject Parent, string Name, bool Active = true) where T : Component
	{
		T Comp = Child(Parent, Name, Active).AddComponent<T>();
		ToBlank.Add(Comp);
		return Comp;
	}

	// A button NGUI's camera can hit.
	static GameObject Button(GameObject Parent, string Name, bool Active = true)
	{
		GameObject Obj = Child(Parent, Name, Active);
		Obj.AddComponent<BoxCollider>();
		return Obj;
	}

	// The one blank helper: each unset public field of a GameObject, Transform or widget/art component type (not the
	// game's own classes) gets a blank object of its type, a child named after the field.
	static void Blank(Component Comp)
	{
		foreach (FieldInfo Field in Comp.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type T = Field.FieldType;
			if ((Field.GetValue(Comp) as UnityEngine.Object) || Field.IsInitOnly)
			{
				continue;
			}
			if (T == typeof(GameObject))
			{
				Field.SetValue(Comp, Child(Comp.gameObject, Field.Name));
			}
			else if (T == typeof(Transform))
			{
				Field.SetValue(Comp, Child(Comp.gameObject, Field.Name).transform);
			}
			else if (typeof(Component).IsAssignableFrom(T) && !T.IsAbstract && T.Assembly != typeof(HudUI).Assembly && T != typeof(Camera) && !typeof(TouchScript.Layers.TouchLayer).IsAssignableFrom(T))
			{
				Field.SetValue(Comp, Child(Comp.gameObject, Field.Name).AddComponent(T));
			}
		}
	}

	static T Load<T>(string Path) where T : UnityEngine.Object
	{
		T Res = Resources.Load(Path, typeof(T)) as T;
		if (!Res)
		{
			Debug.LogError("Host: missing resource " + Path);
		}
		return Res;
	}

	static void IntroMain()
	{
		GameObject UiRoot = UiCamera("UI Root");
		IntroMain Intro = Ui<IntroMain>(UiRoot, "Splash");
		Intro.gameObject.AddComponent<BoxCollider>();
	}

	static void Loading()
	{
		GameObject UiRoot = UiCamera("UI Root");
		Ui<LoadingPanel>(UiRoot, "LoadingPanel");
		Ui<LoadingLabelRandomize>(UiRoot, "LoadingLabel");
	}

	// The NGUI root with its camera, under which the widgets of a scene sit.
	static GameObject UiCamera(string Name)
	{
		GameObject UiRoot = Root(Name);
		UiRoot.AddComponent<UIRoot>();
		GameObject Cam = Child(UiRoot, "Camera");
		Cam.AddComponent<Camera>().orthographic = true;
		Cam.AddComponent<UICamera>();
		return UiRoot;
	}
	// Loaded on top of a level: the finger, heads, popup and the "play the tutorial?" dialog.
	static void TutorialScene()
	{
		GameObject UiRoot = Root("Tutorial UI");
		TutorialFinger Finger = Ui<TutorialFinger>(UiRoot, "TutorialFinger");
		Finger.FingerTip = Child(Finger.gameObject, "FingerTip");
		Finger.FingerTip.AddComponent<RotationFixed>();
		Finger.TutorialPopup = Child(UiRoot, "TutorialPopup");
		Finger.PopPosA = Child(UiRoot, "PopPosA").transform;
		Finger.PopPosB = Child(UiRoot, "PopPosB").transform;
		Child(Finger.TutorialPopup, "Label").AddComponent<UILabel>();
		Camera Cam = Child(UiRoot, "Camera").AddComponent<Camera>();
		Cam.orthographic = true;
		Finger.gameObject.AddComponent<FollowTarget>().Camera2D = Cam;
		FingerPaths(Finger);
		Finger.ModalDialog = Ui<UIDialog>(UiRoot, "ModalDialog", false);
		Finger.ModalDialog.ConfirmButton = Button(Finger.ModalDialog.gameObject, "ConfirmButton");
		Finger.ModalDialog.CancelButton = Button(Finger.ModalDialog.gameObject, "CancelButton");
		Finger.ModalDialog.gameObject.AddComponent<InputFocusStack>();
	}

	static void MiniGameLoader()
	{
		Ui<MiniGameLoader>(UiCamera("UI Root"), "MiniGameLoader").TweenList = new TweenAlpha[0];
	}
}
