// Stand-in for Unity's engine (UnityEngine): Input set by the host, Social with a local platform, Gizmos, Handheld and attributes.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static bool mouseHeld, mousePressed, mouseDown;

		public static Vector3 mousePosition { get; private set; }
		public static Vector3 acceleration { get; private set; }
		/// <summary>
		/// Fixed at 0 here, as GetAxis is below, unlike Unity, which reports live touches and
		/// configured axes; GetMouseButton also answers only for button 0.
		/// </summary>
		public static int touchCount { get { return 0; } }
		public static bool anyKeyDown { get { return down.Count > 0 || mouseDown; } }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static float GetAxis(string axisName) { return 0f; }

		public static void SetKey(KeyCode key, bool isDown)
		{
			if (isDown && held.Add(key)) pressed.Add(key);
			if (!isDown && held.Remove(key)) released.Add(key);
		}
		public static void SetAcceleration(Vector3 value) { acceleration = value; }
		public static void SetMouse(Vector3 position, bool isDown)
		{
			mousePosition = position;
			if (isDown && !mouseHeld) mousePressed = true;
			mouseHeld = isDown;
		}

		// Edges seen by this frame: what was pressed or released since the last frame.
		internal static void BeginFrame()
		{
			down.Clear(); down.UnionWith(pressed); pressed.Clear();
			up.Clear(); up.UnionWith(released); released.Clear();
			mouseDown = mousePressed; mousePressed = false;
		}
		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			mouseDown = false;
		}
		internal static void Reset()
		{
			held.Clear(); pressed.Clear(); released.Clear(); EndFrame();
			mouseHeld = mousePressed = false;
			mousePosition = Vector3.zero;
			acceleration = Vector3.zero;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static Matrix4x4 matrix { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie: " + path + " (" + controlMode + ")");
			// Logs and returns true at once without playing anything, whereas Unity plays the
			// movie full screen.
			return true;
		}
	}

	public abstract class PropertyAttribute : Attribute { }
	public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	public sealed class MultilineAttribute : PropertyAttribute { }
	public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	public sealed class HideInInspector : Attribute { }
	public sealed class SerializeField : Attribute { }
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class DisallowMultipleComponent : Attribute { }

	// AddComponent adds the required component first when the object lacks it.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public static class Social
	{
		/// <summary>
		/// Null until the host sets it, so localUser and the calls below throw; Unity supplies a
		/// default platform.
		/// </summary>
		public static ISocialPlatform Active { get; set; }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void LoadAchievements(Action<IAchievement[]> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
	}
}
