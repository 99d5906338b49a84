// Stand-in for Unity's engine (UnityEngine): components that draw, sound or animate; they keep what is set and report it back.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] mats = { new Material((Shader)null) };
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		/// <summary>
		/// isVisible here reflects only the enabled and active state; in Unity it is true only
		/// while some camera actually renders the object.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		/// <summary>
		/// The getter returns the shared first material, whereas Unity's renderer.material hands
		/// out an instanced copy; materials and sharedMaterials here are one and the same array.
		/// </summary>
		public Material material { get { return mats.Length > 0 ? mats[0] : null; } set { mats = new[] { value ?? new Material((Shader)null) }; } }
		public Material[] materials { get { return mats; } set { mats = value; } }
		public Material[] sharedMaterials { get { return mats; } set { mats = value; } }
		/// <summary>
		/// These bounds are centred on the transform with lossyScale as their size, not the
		/// world-space box of the drawn mesh that Unity reports.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public float startWidth, endWidth;
		public Color startColor = Color.white, endColor = Color.white;
		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Find always gives a new shader with that name, even for a name no shader has; Unity
		/// returns null then.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = 2000;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; props = new Dictionary<string, object>(source.props); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_ST", Vector2.zero); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_Scale", Vector2.one); } set { SetTextureScale("_MainTex", value); } }
		/// <summary>
		/// Always true here, whatever the name; Unity answers from the shader's properties.
		/// </summary>
		public bool HasProperty(string name) { return true; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetColor(string name, Color value) { props[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetFloat(string name, float value) { props[name] = value; }
		public void SetTextureOffset(string name, Vector2 value) { props[name + "_ST"] = value; }
		public void SetTextureScale(string name, Vector2 value) { props[name + "_Scale"] = value; }
		T Get<T>(string name, T fallback) { object v; return props.TryGetValue(name, out v) ? (T)v : fallback; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public enum TextureFormat { RGBA32 = 4 }

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}
		public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
		/// <summary>
		/// Apply does nothing in this stub, while Unity uploads the set pixels to the GPU; the
		/// format and mipmap arguments are ignored too.
		/// </summary>
		public void Apply() { }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public void Clear()
		{
			vertices = new Vector3[0];
			triangles = new int[0];
			uv = new Vector2[0];
			colors = new Color[0];
		}
	}

	public class MeshFilter : Component
	{
		Mesh shared;
		public Mesh sharedMesh { get { return shared; } set { shared = value; } }
		public Mesh mesh
		{
			get { if (shared == null) shared = new Mesh(); return shared; }
			set { shared = value; }
		}
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public float pitch = 1f;
		/// <summary>
		/// PlayOneShot plays nothing in this stub, and pitch is only stored.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class Animation : Behaviour
	{
		public bool isPlaying;
	}

	public struct AnimatorStateInfo
	{
		public string stateName;
		public float length;
		public bool IsName(string name) { return stateName != null && (stateName == name || stateName.EndsWith("." + name) || name.EndsWith("." + stateName)); }
	}

	public class Animator : Behaviour
	{
		public readonly List<string> triggers = new List<string>();
		public float speed = 1f;
		public AnimatorStateInfo currentState = new AnimatorStateInfo { stateName = "Base Layer.Idle", length = 1f };
		/// <summary>
		/// The state stays whatever currentState is set to: triggers are only recorded, SetBool and
		/// Update are ignored, and no transition ever happens, unlike Unity's state machine.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return currentState; }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
		public bool IsInTransition(int layerIndex) { return false; }
		public void SetBool(string name, bool value) { }
		public void SetTrigger(string name) { triggers.Add(name); }
		public void Update(float deltaTime) { }
	}

	public class ParticleSystem : Component
	{
		bool playing;
		public float duration = 5f;
		public float emissionRate = 10f;
		public bool enableEmission = true;
		public bool loop = true;
		public float startSpeed = 5f;
		public int maxParticles = 1000;
		/// <summary>
		/// particleCount is 1 while playing with emission on and 0 otherwise, not Unity's live
		/// particle count.
		/// </summary>
		public int particleCount { get { return playing && enableEmission ? 1 : 0; } }
		public float time;
		public bool isPlaying { get { return playing; } }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { playing = true; time = 0; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { playing = false; }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { playing = false; }
		public void Clear() { Clear(true); }
		/// <summary>
		/// Clear removes nothing in this stub.
		/// </summary>
		public void Clear(bool withChildren) { }
		public bool IsAlive() { return IsAlive(true); }
		/// <summary>
		/// IsAlive follows only the playing flag, so it turns false at Stop or Pause, whereas Unity
		/// keeps it true until the emitted particles have died.
		/// </summary>
		public bool IsAlive(bool withChildren) { return playing; }
		public void Simulate(float t, bool withChildren, bool restart)
		{
			playing = true;
			time = restart ? t : time + t;
		}
	}

	public class TextAsset : Object
	{
		public string text = "";
	}

	public class Font : Object { }

	public class GUIText : Behaviour
	{
		public string text = "";
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public enum DepthTextureMode { None = 0, Depth = 1 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public DepthTextureMode depthTextureMode;
		public int cullingMask = -1;

		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in (Camera[])Object.FindObjectsOfType(typeof(Camera)))
				{
					if (!c.enabled) continue;
					if (c.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		/// <summary>
		/// aspect and pixelRect always cover the full Screen, ignoring the viewport rect a Unity
		/// camera would apply.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }

		// Camera-space point (x right, y up, z forward) for a screen point at depth z.
		Vector3 ViewPoint(Vector3 screen, float z)
		{
			float nx = screen.x / Screen.width * 2 - 1, ny = screen.y / Screen.height * 2 - 1;
			float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
			return new Vector3(nx * h * aspect, ny * h, z);
		}
		Vector3 ToWorld(Vector3 v) { return transform.position + transform.rotation * v; }

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ToWorld(ViewPoint(position, position.z)); }
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ToWorld(ViewPoint(position, nearClipPlane));
			Vector3 dir = orthographic ? transform.forward : transform.rotation * ViewPoint(position, 1f);
			return new Ray(origin, dir);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * v.z;
			return new Vector3((v.x / (h * aspect) + 1) * 0.5f * Screen.width, (v.y / h + 1) * 0.5f * Screen.height, v.z);
		}
	}

	public static class GeometryUtility
	{
		// Left, right, bottom, top, near, far; normals point into the frustum.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			float w = Screen.width, h = Screen.height, n = camera.nearClipPlane, f = camera.farClipPlane;
			Vector3 p = camera.transform.position, fwd = camera.transform.forward;
			Vector3 bl = camera.ScreenToWorldPoint(new Vector3(0, 0, f)), br = camera.ScreenToWorldPoint(new Vector3(w, 0, f));
			Vector3 tl = camera.ScreenToWorldPoint(new Vector3(0, h, f)), tr = camera.ScreenToWorldPoint(new Vector3(w, h, f));
			return new[] {
				new Plane(p, tl, bl), new Plane(p, br, tr), new Plane(p, bl, br), new Plane(p, tr, tl),
				new Plane(fwd, p + fwd * n), new Plane(-fwd, p + fwd * f) };
		}

		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane pl in planes)
			{
				Vector3 n = pl.normal, e = bounds.extents;
				Vector3 corner = bounds.center + new Vector3(n.x >= 0 ? e.x : -e.x, n.y >= 0 ? e.y : -e.y, n.z >= 0 ? e.z : -e.z);
				if (pl.GetDistanceToPoint(corner) < 0) return false;
			}
			return true;
		}
	}
}
