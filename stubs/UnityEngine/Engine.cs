// Stand-in for Unity's engine (UnityEngine): the player loop (Engine, for the host and tests), Time, Application, Debug, Screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static Action<string> SceneBuilder;
		public static float FrameTime = 1f / 30f;

		static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, bool>> loads = new List<KeyValuePair<string, bool>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static int buildingPrefab, loading;

		internal static void Register(GameObject go)
		{
			if (buildingPrefab > 0) return;
			go.inScene = true;
			objects.Add(go);
		}
		internal static List<GameObject> SceneObjects() { return new List<GameObject>(objects); }
		internal static List<GameObject> SceneRoots() { return objects.FindAll(g => g.transform.parent == null); }

		internal static IEnumerable<Transform> Tree(Transform t)
		{
			yield return t;
			foreach (Transform c in t.children.ToArray())
				foreach (Transform d in Tree(c)) yield return d;
		}

		// Components (or GameObjects) of a type in the given trees, as an array of that type.
		internal static Array Collect(Type type, IEnumerable<GameObject> roots, bool includeInactive, bool recurse = true)
		{
			var found = new List<object>();
			foreach (GameObject root in roots)
				foreach (Transform t in recurse ? Tree(root.transform) : new[] { root.transform })
				{
					if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
					if (type == typeof(GameObject)) { found.Add(t.gameObject); continue; }
					foreach (Component c in t.gameObject.components)
						if (type.IsInstanceOfType(c)) found.Add(c);
				}
			Array r = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) r.SetValue(found[i], i);
			return r;
		}

		internal static Component CreateComponent(Type type, GameObject go)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = go;
			go.components.Add(c);
			return c;
		}

		static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			string key = type.FullName + ":" + name + ":" + withArg;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int n = m.GetParameters().Length;
					if (m.Name == name && (n == 0 || (withArg && n == 1)) && !m.ContainsGenericParameters)
					{
						if (found == null || n == 1) found = m;
					}
				}
			methods[key] = found;
			return found;
		}

		static object Invoke(MethodInfo m, object target, object arg)
		{
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.ToString());
			}
			catch (ArgumentException e)
			{
				Debug.LogError(e.Message);
			}
			return null;
		}

		internal static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, false);
			if (m == null) return;
			IEnumerator routine = Invoke(m, mb, null) as IEnumerator;
			if (routine != null) mb.StartCoroutine(routine);
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MethodInfo m = c is MonoBehaviour ? FindMethod(c.GetType(), name, true) : null;
				if (m == null) continue;
				received = true;
				IEnumerator routine = Invoke(m, c, value) as IEnumerator;
				if (routine != null) ((MonoBehaviour)c).StartCoroutine(routine);
			}
			return received;
		}

		internal static void Enable(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.isEnabled && !mb.enableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.enableCalled = true;
				Call(mb, "OnEnable");
			}
		}

		internal static void Disable(MonoBehaviour mb)
		{
			if (!mb.enableCalled) return;
			mb.enableCalled = false;
			Call(mb, "OnDisable");
		}

		// Runs Awake/OnEnable (or OnDisable) down a tree whose active state changed.
		internal static void SetTreeActive(GameObject root, bool active)
		{
			if (loading == 0) Visit(root, active);
		}
		static void Visit(GameObject go, bool active)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				if (active)
				{
					if (go.activeInHierarchy) Enable(mb);
				}
				else
				{
					Disable(mb);
					StopCoroutines(mb);
				}
			}
			foreach (Transform t in go.transform.children.ToArray())
				if (t.gameObject.activeSelf) Visit(t.gameObject, active);
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == (object)mb) co.done = true;
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (comp is Transform) go = comp.gameObject;
			if (go != null)
			{
				var tree = new List<Transform>(Tree(go.transform));
				if (go.inScene && go.activeInHierarchy) SetTreeActive(go, false);
				foreach (Transform t in tree)
					foreach (Component c in t.gameObject.components.ToArray())
						DestroyComponent(c);
				go.transform.Attach(null);
				foreach (Transform t in tree)
				{
					t.gameObject.destroyed = true;
					objects.Remove(t.gameObject);
				}
			}
			else if (comp != null)
			{
				DestroyComponent(comp);
				comp.gameObject.components.Remove(comp);
			}
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Disable(mb);
				StopCoroutines(mb);
				if (mb.awoken) Call(mb, "OnDestroy");
			}
			c.destroyed = true;
		}

		public static void LoadScene(string name, bool additive = false)
		{
			if (!additive)
			{
				foreach (GameObject go in SceneRoots())
					if (!go.keepOnLoad) DestroyNow(go);
				Application.loadedLevelName = name;
				Time.timeSinceLevelLoad = 0;
			}
			if (SceneBuilder == null) return;
			int first = objects.Count;
			loading++;
			try { SceneBuilder(name); }
			finally { loading--; }
			// As a scene file would: every object exists with its fields set before the first Awake.
			foreach (GameObject go in objects.GetRange(first, objects.Count - first))
				if (go.transform.parent == null && go.activeSelf && !go.destroyed) SetTreeActive(go, true);
		}
		internal static void QueueLoad(string name, bool additive) { loads.Add(new KeyValuePair<string, bool>(name, additive)); }

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}
		static bool Runs(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.isEnabled && mb.awoken && mb.gameObject.activeInHierarchy;
		}

		/// <summary>
		/// Each step runs only Start, Update, coroutines and LateUpdate; FixedUpdate methods, which
		/// Unity calls on its fixed timestep, are never called here.
		/// </summary>
		public static void Step()
		{
			Time.Advance(FrameTime);
			Input.BeginFrame();
			Physics.Simulate(Time.deltaTime);
			List<MonoBehaviour> list = Behaviours();
			foreach (MonoBehaviour mb in list)
				if (Runs(mb) && !mb.started)
				{
					mb.started = true;
					Call(mb, "Start");
				}
			foreach (MonoBehaviour mb in list)
				if (Runs(mb) && mb.started) Call(mb, "Update");
			foreach (Coroutine co in coroutines.ToArray())
				if (co.Ready) co.Resume();
			coroutines.RemoveAll(co => co.done);
			foreach (MonoBehaviour mb in list)
				if (Runs(mb) && mb.started) Call(mb, "LateUpdate");
			for (int i = 0; i < destroys.Count; i++)
			{
				if (destroys[i].Value > Time.time) continue;
				Object obj = destroys[i].Key;
				destroys.RemoveAt(i--);
				DestroyNow(obj);
			}
			while (loads.Count > 0)
			{
				var load = loads[0];
				loads.RemoveAt(0);
				LoadScene(load.Key, load.Value);
			}
			Input.EndFrame();
		}

		public static void Run(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds - FrameTime * 0.5f;
			while (Time.realtimeSinceStartup < end) Step();
		}

		public static void Reset()
		{
			foreach (GameObject go in SceneRoots()) DestroyNow(go);
			objects.Clear();
			coroutines.Clear();
			destroys.Clear();
			loads.Clear();
			Resources.Clear();
			Time.Reset();
			Input.Reset();
			Physics.Reset();
			Application.loadedLevelName = "";
			Social.Active = null;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float timeScale = 1f;

		/// <summary>
		/// Time moves by the step the caller passes (FrameTime per Step), so realtimeSinceStartup
		/// is simulated time rather than Unity's wall clock.
		/// </summary>
		internal static void Advance(float dt)
		{
			frameCount++;
			realtimeSinceStartup += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
		}
		internal static void Reset()
		{
			time = deltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }
		/// <summary>
		/// Always true in this stub; Unity gives false outside play mode in the editor.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// The folder the program runs from, not Unity's game data folder.
		/// </summary>
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		/// <summary>
		/// Only stored; Step always advances by FrameTime whatever is set here.
		/// </summary>
		public static int targetFrameRate { get; set; }
		public static void LoadLevel(string name) { Engine.QueueLoad(name, false); }
		public static void LoadLevelAdditive(string name) { Engine.QueueLoad(name, true); }
		/// <summary>
		/// OpenURL and Quit only log a line in this stub; Unity opens the address or closes the
		/// player.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { Debug.Log("Application.Quit"); }
		static Application() { loadedLevelName = ""; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>
		/// The context object is ignored here.
		/// </summary>
		public static void Log(object message, Object context) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 960 by 640 unless code assigns these fields; Unity reports the real screen
		/// size.
		/// </summary>
		public static int width = 960;
		public static int height = 640;
	}
}
