// Stand-in for Unity's engine (UnityEngine): colliders, rigidbodies and ray/sphere queries over the scene's sphere and box colliders.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		/// <summary>
		/// Colliders other than sphere and box never hit or overlap in this stub, unlike Unity,
		/// where every collider shape takes part.
		/// </summary>
		internal virtual bool Raycast(Ray ray, out float distance) { distance = 0; return false; }
		internal virtual bool Overlaps(Vector3 center, float radius) { return false; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}
		public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * WorldRadius * 2); } }

		internal override bool Raycast(Ray ray, out float distance)
		{
			Vector3 oc = ray.origin - transform.TransformPoint(center);
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r;
			float disc = b * b - c;
			distance = 0;
			if (disc < 0) return false;
			float sq = Mathf.Sqrt(disc);
			distance = -b - sq;
			// A ray starting inside the sphere hits its far side here, whereas Unity reports no
			// hit on a collider the ray begins in.
			if (distance < 0) distance = -b + sq;
			return distance >= 0;
		}
		internal override bool Overlaps(Vector3 p, float r)
		{
			return Vector3.Distance(p, transform.TransformPoint(center)) <= r + WorldRadius;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 e = size * 0.5f;
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}

		// Slab test in the box's local space; the ray parameter stays the world distance.
		internal override bool Raycast(Ray ray, out float distance)
		{
			Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			distance = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < lo[i] || o[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
				tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
			}
			if (tmax < tmin || tmax < 0) return false;
			// As with spheres, a ray starting inside the box hits its far face here, where Unity
			// reports no hit.
			distance = tmin >= 0 ? tmin : tmax;
			return true;
		}
		internal override bool Overlaps(Vector3 p, float r)
		{
			Vector3 l = transform.InverseTransformPoint(p), lo = center - size * 0.5f, hi = center + size * 0.5f;
			Vector3 closest = new Vector3(Mathf.Clamp(l.x, lo.x, hi.x), Mathf.Clamp(l.y, lo.y, hi.y), Mathf.Clamp(l.z, lo.z, hi.z));
			return Vector3.Distance(transform.TransformPoint(closest), p) <= r;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool isKinematic;
		public bool useGravity = true;
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f)
		{
			explosionPosition.y -= upwardsModifier;
			Vector3 d = transform.position - explosionPosition;
			float m = d.magnitude;
			if (m > explosionRadius) return;
			// Applies the force as an immediate velocity change (force / mass), whereas Unity's
			// default ForceMode.Force spreads it over the physics step.
			velocity += d.normalized * explosionForce * (1 - m / explosionRadius) / mass;
		}
		/// <summary>
		/// Divides by mass rather than the inertia tensor and acts at once; Simulate never turns
		/// bodies by angularVelocity, while Unity does.
		/// </summary>
		public void AddRelativeTorque(Vector3 torque) { angularVelocity += transform.TransformDirection(torque) / mass; }
	}

	public class Collision
	{
		public Collider collider;
	}

	public class ControllerColliderHit
	{
		public Collider collider;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.GetComponent<Rigidbody>() : null; } }
	}

	public struct LayerMask
	{
		static readonly Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
		// Project layers are not known here: a new name takes the next user layer (from 8).
		public static int NameToLayer(string layerName)
		{
			int i;
			// Unity gives -1 for a name not in the project's layers; here a layer number is always
			// returned.
			if (!layers.TryGetValue(layerName, out i)) layers[layerName] = i = layers.Count + 3;
			return i;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = ~0;
		static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
		static HashSet<KeyValuePair<Collider, Collider>> colliding = new HashSet<KeyValuePair<Collider, Collider>>();

		// Moves non-kinematic bodies by their velocity (and gravity where used) and sends OnTriggerEnter/Stay/Exit for
		// overlapping pairs where one is a trigger and one has a Rigidbody. A moving body that meets a solid collider
		// gets OnCollisionEnter (both sides) and stops falling while they touch; there is no other response.
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody rb in (Rigidbody[])Object.FindObjectsOfType(typeof(Rigidbody)))
				if (!rb.isKinematic)
				{
					if (rb.useGravity) rb.velocity += new Vector3(0, -9.81f, 0) * dt;
					rb.velocity *= Mathf.Clamp01(1 - rb.drag * dt);
					rb.transform.position += rb.velocity * dt;
				}
			var list = new List<Collider>(Colliders(AllLayers));
			var now = new HashSet<KeyValuePair<Collider, Collider>>();
			var solid = new HashSet<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < list.Count; i++)
				for (int j = i + 1; j < list.Count; j++)
				{
					Collider a = list[i], b = list[j];
					if ((a.isTrigger || b.isTrigger) && (Body(a) != null || Body(b) != null) && Body(a) != Body(b) && Touch(a, b))
						now.Add(new KeyValuePair<Collider, Collider>(a, b));
					else if (!a.isTrigger && !b.isTrigger && (Moving(a) || Moving(b)) && Body(a) != Body(b) && Touch(a, b))
						solid.Add(new KeyValuePair<Collider, Collider>(a, b));
				}
			foreach (var p in now) Notify(p, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var p in touching)
				if (!now.Contains(p)) Notify(p, "OnTriggerExit");
			touching = now;
			foreach (var p in solid)
			{
				foreach (Collider c in new[] { p.Key, p.Value })
					if (Moving(c) && Body(c).velocity.y < 0) Body(c).velocity = new Vector3(Body(c).velocity.x, 0, Body(c).velocity.z);
				if (!colliding.Contains(p))
				{
					// Only OnCollisionEnter is sent in this stub; Unity also sends OnCollisionStay
					// and OnCollisionExit.
					p.Key.SendMessage("OnCollisionEnter", new Collision { collider = p.Value }, SendMessageOptions.DontRequireReceiver);
					if (p.Key != null && p.Value != null) p.Value.SendMessage("OnCollisionEnter", new Collision { collider = p.Key }, SendMessageOptions.DontRequireReceiver);
				}
			}
			colliding = solid;
		}
		static bool Moving(Collider c) { return Body(c) != null && !Body(c).isKinematic; }
		static Rigidbody Body(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
				if (t.GetComponent<Rigidbody>() != null) return t.GetComponent<Rigidbody>();
			return null;
		}
		static bool Touch(Collider a, Collider b)
		{
			SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
			if (sa != null) return b.Overlaps(sa.bounds.center, sa.bounds.extents.x);
			if (sb != null) return a.Overlaps(sb.bounds.center, sb.bounds.extents.x);
			Bounds x = a.bounds, y = b.bounds;
			return Mathf.Abs(x.center.x - y.center.x) <= x.extents.x + y.extents.x && Mathf.Abs(x.center.y - y.center.y) <= x.extents.y + y.extents.y
				&& Mathf.Abs(x.center.z - y.center.z) <= x.extents.z + y.extents.z;
		}
		static void Notify(KeyValuePair<Collider, Collider> p, string message)
		{
			if (p.Key == null || p.Value == null) return;
			p.Key.SendMessage(message, p.Value, SendMessageOptions.DontRequireReceiver);
			if (p.Key != null && p.Value != null) p.Value.SendMessage(message, p.Key, SendMessageOptions.DontRequireReceiver);
		}
		internal static void Reset() { touching.Clear(); colliding.Clear(); }

		static IEnumerable<Collider> Colliders(int layerMask)
		{
			foreach (Collider c in (Collider[])Object.FindObjectsOfType(typeof(Collider)))
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
		}

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
			{
				float d;
				if (c.Raycast(ray, out d) && d <= maxDistance)
					hits.Add(new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c });
			}
			return hits.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool any = false;
			foreach (RaycastHit h in RaycastAll(ray, maxDistance, layerMask))
				if (!any || h.distance < hitInfo.distance) { hitInfo = h; any = true; }
			return any;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			var found = new List<Collider>();
			foreach (Collider c in Colliders(layerMask))
				if (c.Overlaps(position, radius)) found.Add(c);
			return found.ToArray();
		}
	}
}
