// Stand-in for the Unity engine (UnityEngine.Physics, RaycastHit, Collision): queries against the enabled colliders of
// active objects taken as simple shapes (boxes as axis-aligned boxes, spheres, capsules), and, after each fixed update,
// the trigger and collision messages for colliders that begin, go on or stop overlapping. There is no solver: bodies
// pass through each other.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		Collider m_Collider;
		Vector3 m_Point;
		Vector3 m_Normal;
		float m_Distance;

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			m_Collider = collider;
			m_Point = point;
			m_Normal = normal;
			m_Distance = distance;
		}

		public Collider collider { get { return m_Collider; } }
		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		/// <summary>
		/// Always the collider's transform in this stub. Unity gives the attached rigidbody's
		/// transform when there is one, so the two differ for a collider on a child of a body.
		/// </summary>
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
	}

	// What one side of a collision is told about the other side.
	public class Collision
	{
		/// <summary>
		/// Only the other collider, its rigidbody and the relative velocity are kept. This stub has
		/// no contact points, contactCount or impulse, unlike Unity's Collision.
		/// </summary>
		readonly Collider m_Collider;
		readonly Rigidbody m_Rigidbody;
		readonly Vector3 m_RelativeVelocity;

		internal Collision(Collider other, Vector3 relativeVelocity)
		{
			m_Collider = other;
			m_Rigidbody = other.attachedRigidbody;
			m_RelativeVelocity = relativeVelocity;
		}

		public Collider collider { get { return m_Collider; } }
		public Rigidbody rigidbody { get { return m_Rigidbody; } }
		public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
		public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject; } }
		public Transform transform { get { return m_Rigidbody != null ? m_Rigidbody.transform : m_Collider.transform; } }
	}

	// A collider's shape in world space: an axis-aligned box (Min..Max), or a segment A-B with a radius (a sphere when
	// A == B, otherwise a capsule).
	internal struct PhysicsShape
	{
		public bool IsBox;
		public Vector3 A, B;
		public float Radius;

		public static PhysicsShape Box(Vector3 min, Vector3 max)
		{
			PhysicsShape s = new PhysicsShape();
			s.IsBox = true;
			s.A = min;
			s.B = max;
			return s;
		}

		public static PhysicsShape Capsule(Vector3 a, Vector3 b, float radius)
		{
			PhysicsShape s = new PhysicsShape();
			s.A = a;
			s.B = b;
			s.Radius = radius;
			return s;
		}

		public Vector3 BoundsMin
		{
			get { return IsBox ? A : Vector3.Min(A, B) - new Vector3(Radius, Radius, Radius); }
		}

		public Vector3 BoundsMax
		{
			get { return IsBox ? B : Vector3.Max(A, B) + new Vector3(Radius, Radius, Radius); }
		}

		static Vector3 Clamp(Vector3 p, Vector3 min, Vector3 max)
		{
			return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
		}

		internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float l = Vector3.Dot(ab, ab);
			if (l <= 0f) return a;
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
		}

		// Distance from a point to the shape's surface (0 or less inside).
		public float Distance(Vector3 p)
		{
			if (IsBox) return (Clamp(p, A, B) - p).magnitude;
			return (ClosestOnSegment(A, B, p) - p).magnitude - Radius;
		}

		public bool OverlapsSphere(Vector3 c, float r)
		{
			return Distance(c) <= r;
		}

		public bool Overlaps(PhysicsShape o)
		{
			if (IsBox && o.IsBox)
				return A.x <= o.B.x && B.x >= o.A.x && A.y <= o.B.y && B.y >= o.A.y && A.z <= o.B.z && B.z >= o.A.z;
			if (IsBox) return o.Overlaps(this);
			if (o.IsBox)
			{
				// Closest points of a convex box and a segment, by alternating projection.
				Vector3 p = (A + B) * 0.5f;
				for (int i = 0; i < 8; i++)
					p = ClosestOnSegment(A, B, Clamp(p, o.A, o.B));
				return (Clamp(p, o.A, o.B) - p).magnitude <= Radius;
			}
			return SegmentDistance(A, B, o.A, o.B) <= Radius + o.Radius;
		}

		static float SegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
		{
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
			float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
			float s, t;
			if (a <= 1e-9f && e <= 1e-9f) return r.magnitude;
			if (a <= 1e-9f)
			{
				s = 0f;
				t = Mathf.Clamp01(f / e);
			}
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e <= 1e-9f)
				{
					t = 0f;
					s = Mathf.Clamp01(-c / a);
				}
				else
				{
					float b = Vector3.Dot(d1, d2);
					float denom = a * e - b * b;
					s = denom != 0f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
					t = (b * s + f) / e;
					if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
					else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
				}
			}
			return ((p1 + d1 * s) - (p2 + d2 * t)).magnitude;
		}

		// Ray (unit direction d) against the shape grown by inflate; a ray starting inside does not hit, as in the engine.
		public bool Raycast(Vector3 o, Vector3 d, float maxDistance, float inflate, out float t, out Vector3 normal)
		{
			t = 0f;
			normal = Vector3.zero;
			if (IsBox)
			{
				// A sphere cast against a box tests the box grown by the radius on every axis,
				// which is square at its edges and corners. Near an edge it can therefore report a
				// hit, with a point off the collider, where Unity's rounded sphere sweep would
				// miss.
				Vector3 min = A - new Vector3(inflate, inflate, inflate), max = B + new Vector3(inflate, inflate, inflate);
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				int axis = -1;
				for (int i = 0; i < 3; i++)
				{
					float oi = o[i], di = d[i];
					if (Mathf.Abs(di) < 1e-9f)
					{
						if (oi < min[i] || oi > max[i]) return false;
						continue;
					}
					float t1 = (min[i] - oi) / di, t2 = (max[i] - oi) / di;
					if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
					if (t1 > tmin) { tmin = t1; axis = i; }
					if (t2 < tmax) tmax = t2;
					if (tmin > tmax) return false;
				}
				if (axis < 0 || tmin < 0f || tmin > maxDistance) return false;
				t = tmin;
				Vector3 n = Vector3.zero;
				n[axis] = d[axis] > 0f ? -1f : 1f;
				normal = n;
				return true;
			}
			float r = Radius + inflate;
			Vector3 ba = B - A, oa = o - A;
			float baba = Vector3.Dot(ba, ba);
			float hit = -1f;
			if (baba > 1e-9f)
			{
				float bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa), rdoa = Vector3.Dot(d, oa), oaoa = Vector3.Dot(oa, oa);
				float qa = baba - bard * bard, qb = baba * rdoa - baoa * bard, qc = baba * oaoa - baoa * baoa - r * r * baba;
				float h = qb * qb - qa * qc;
				if (h >= 0f && qa > 1e-9f)
				{
					float tc = (-qb - Mathf.Sqrt(h)) / qa;
					float y = baoa + tc * bard;
					if (y > 0f && y < baba) hit = tc;
				}
				if (hit < 0f)
				{
					hit = SphereHit(o, d, A, r);
					float hb = SphereHit(o, d, B, r);
					if (hb >= 0f && (hit < 0f || hb < hit)) hit = hb;
				}
			}
			else
				hit = SphereHit(o, d, A, r);
			if (hit < 0f || hit > maxDistance || Distance(o) - inflate <= 0f) return false;
			t = hit;
			Vector3 p = o + d * t;
			normal = (p - ClosestOnSegment(A, B, p)).normalized;
			return true;
		}

		static float SphereHit(Vector3 o, Vector3 d, Vector3 c, float r)
		{
			Vector3 oc = o - c;
			float b = Vector3.Dot(oc, d), cc = Vector3.Dot(oc, oc) - r * r;
			float h = b * b - cc;
			if (h < 0f) return -1f;
			float t = -b - Mathf.Sqrt(h);
			return t >= 0f ? t : -1f;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		internal static bool s_Dirty = true;
		static int s_CacheFrame = -1;
		static readonly List<Collider> s_Colliders = new List<Collider>();
		static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
		static readonly bool[] s_IgnoreLayers = new bool[32 * 32];
		static readonly HashSet<long> s_IgnorePairs = new HashSet<long>();

		// Pairs overlapping after the last step: key -> (lower id collider, higher id collider, trigger pair?)
		static Dictionary<long, Contact> s_Contacts = new Dictionary<long, Contact>();

		struct Contact
		{
			public Collider A, B;
			public bool Trigger;
		}

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			EngineLoop.AfterFixedUpdate += Step;
		}

		static long PairKey(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			if (x > y) { int t = x; x = y; y = t; }
			return ((long)x << 32) | (uint)y;
		}

		static void Refresh()
		{
			if (!s_Dirty && s_CacheFrame == Time.frameCount) return;
			s_Dirty = false;
			s_CacheFrame = Time.frameCount;
			s_Colliders.Clear();
			s_Bodies.Clear();
			foreach (GameObject go in EngineLoop.AllGameObjects())
			{
				s_Colliders.AddRange(go.GetComponents<Collider>());
				Rigidbody rb = go.GetComponent<Rigidbody>();
				if (rb != null) s_Bodies.Add(rb);
			}
		}

		// The colliders that take part now.
		internal static IEnumerable<Collider> LiveColliders()
		{
			Refresh();
			Collider[] all = s_Colliders.ToArray();
			foreach (Collider c in all)
				if (c.IsLive) yield return c;
		}

		// Lowest point of a body's solid colliders and the middle of their extent.
		internal static bool BodyExtent(Rigidbody body, out float bottom, out Vector3 centre)
		{
			bottom = float.MaxValue;
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
			bool any = false;
			foreach (Collider c in body.GetComponentsInChildren<Collider>())
			{
				if (!c.IsLive || c.isTrigger || c.attachedRigidbody != body) continue;
				PhysicsShape s = c.GetShape();
				min = Vector3.Min(min, s.BoundsMin);
				max = Vector3.Max(max, s.BoundsMax);
				any = true;
			}
			bottom = min.y;
			centre = (min + max) * 0.5f;
			return any;
		}

		static bool InMask(Collider c, int layerMask)
		{
			return (layerMask & (1 << c.gameObject.layer)) != 0;
		}

		// ---- queries ----

		static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return false;
			bool found = false;
			float best = maxDistance;
			foreach (Collider c in LiveColliders())
			{
				if (!InMask(c, layerMask)) continue;
				float t;
				Vector3 n;
				if (!c.GetShape().Raycast(origin, d, best, radius, out t, out n)) continue;
				if (found && t >= best) continue;
				found = true;
				best = t;
				hitInfo = new RaycastHit(c, origin + d * t - n * radius, n, t);
			}
			return found;
		}

		internal static RaycastHit[] CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return hits.ToArray();
			foreach (Collider c in LiveColliders())
			{
				if (!InMask(c, layerMask)) continue;
				float t;
				Vector3 n;
				if (c.GetShape().Raycast(origin, d, maxDistance, radius, out t, out n))
					hits.Add(new RaycastHit(c, origin + d * t - n * radius, n, t));
			}
			return hits.ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction)
		{
			RaycastHit h;
			return Cast(origin, direction, 0f, out h, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
		{
			RaycastHit h;
			return Cast(origin, direction, 0f, out h, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit h;
			return Cast(origin, direction, 0f, out h, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Cast(origin, direction, 0f, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Cast(origin, direction, 0f, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(origin, direction, 0f, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray)
		{
			RaycastHit h;
			return Cast(ray.origin, ray.direction, 0f, out h, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, float maxDistance)
		{
			RaycastHit h;
			return Cast(ray.origin, ray.direction, 0f, out h, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, float maxDistance, int layerMask)
		{
			RaycastHit h;
			return Cast(ray.origin, ray.direction, 0f, out h, maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Cast(ray.origin, ray.direction, 0f, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Cast(ray.origin, ray.direction, 0f, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(ray.origin, ray.direction, 0f, out hitInfo, maxDistance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return CastAll(ray.origin, ray.direction, 0f, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
		{
			return CastAll(ray.origin, ray.direction, 0f, maxDistance, DefaultRaycastLayers);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			return CastAll(ray.origin, ray.direction, 0f, maxDistance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			return CastAll(origin, direction, 0f, maxDistance, layerMask);
		}

		public static bool SphereCast(Ray ray, float radius, float maxDistance, int layerMask)
		{
			RaycastHit h;
			return Cast(ray.origin, ray.direction, radius, out h, maxDistance, layerMask);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance)
		{
			return Cast(ray.origin, ray.direction, radius, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(ray.origin, ray.direction, radius, out hitInfo, maxDistance, layerMask);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(origin, direction, radius, out hitInfo, maxDistance, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return OverlapSphere(position, radius, AllLayers);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in LiveColliders())
				if (InMask(c, layerMask) && c.GetShape().OverlapsSphere(position, radius))
					list.Add(c);
			return list.ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius)
		{
			return CheckSphere(position, radius, DefaultRaycastLayers);
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask)
		{
			foreach (Collider c in LiveColliders())
				if (InMask(c, layerMask) && c.GetShape().OverlapsSphere(position, radius))
					return true;
			return false;
		}

		public static bool Linecast(Vector3 start, Vector3 end)
		{
			return Linecast(start, end, DefaultRaycastLayers);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
		{
			RaycastHit h;
			return Cast(start, end - start, 0f, out h, (end - start).magnitude, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
		{
			return Cast(start, end - start, 0f, out hitInfo, (end - start).magnitude, DefaultRaycastLayers);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			return Cast(start, end - start, 0f, out hitInfo, (end - start).magnitude, layerMask);
		}

		// ---- what collides with what ----

		public static void IgnoreCollision(Collider collider1, Collider collider2)
		{
			IgnoreCollision(collider1, collider2, true);
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (collider1 == null || collider2 == null) return;
			long key = PairKey(collider1, collider2);
			if (ignore) s_IgnorePairs.Add(key);
			else s_IgnorePairs.Remove(key);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			IgnoreLayerCollision(layer1, layer2, true);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			s_IgnoreLayers[layer1 * 32 + layer2] = ignore;
			s_IgnoreLayers[layer2 * 32 + layer1] = ignore;
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return s_IgnoreLayers[layer1 * 32 + layer2];
		}

		// ---- the physics step ----

		static void Step()
		{
			Refresh();
			float dt = Time.fixedDeltaTime;
			foreach (Rigidbody rb in s_Bodies.ToArray())
				if (rb != null) rb.Step(dt);

			// Pairs overlapping now. At least one side needs a rigidbody: any for triggers, a non-kinematic one for
			// collisions. Colliders of the same body never touch each other.
			List<Collider> live = new List<Collider>(LiveColliders());
			Dictionary<long, Contact> now = new Dictionary<long, Contact>();
			PhysicsShape[] shapes = new PhysicsShape[live.Count];
			Rigidbody[] bodies = new Rigidbody[live.Count];
			for (int i = 0; i < live.Count; i++)
			{
				shapes[i] = live[i].GetShape();
				bodies[i] = live[i].attachedRigidbody;
			}
			for (int i = 0; i < live.Count; i++)
			{
				if (bodies[i] == null) continue;
				for (int j = 0; j < live.Count; j++)
				{
					if (i == j || (bodies[j] != null && j < i)) continue;
					Collider a = live[i], b = live[j];
					if (bodies[i] == bodies[j]) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && bodies[i].isKinematic && (bodies[j] == null || bodies[j].isKinematic)) continue;
					if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					long key = PairKey(a, b);
					if (s_IgnorePairs.Contains(key) || now.ContainsKey(key)) continue;
					if (!shapes[i].Overlaps(shapes[j])) continue;
					Contact c = new Contact();
					c.A = a;
					c.B = b;
					c.Trigger = trigger;
					now[key] = c;
				}
			}

			Dictionary<long, Contact> before = s_Contacts;
			s_Contacts = now;
			foreach (KeyValuePair<long, Contact> kv in now)
			{
				Contact old;
				bool was = before.TryGetValue(kv.Key, out old) && old.Trigger == kv.Value.Trigger;
				Send(kv.Value, was ? "Stay" : "Enter");
			}
			// A pair that stopped overlapping gets Exit; one whose collider was disabled, deactivated or destroyed
			// gets nothing, as in the engine.
			foreach (KeyValuePair<long, Contact> kv in before)
			{
				if (now.ContainsKey(kv.Key)) continue;
				if (!kv.Value.A.IsLive || !kv.Value.B.IsLive) continue;
				Send(kv.Value, "Exit");
			}
		}

		static void Send(Contact c, string phase)
		{
			if (c.Trigger)
			{
				SendTo(c.A, "OnTrigger" + phase, c.B);
				SendTo(c.B, "OnTrigger" + phase, c.A);
			}
			else
			{
				Rigidbody ra = c.A.attachedRigidbody, rb = c.B.attachedRigidbody;
				Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
				SendTo(c.A, "OnCollision" + phase, new Collision(c.B, va - vb));
				SendTo(c.B, "OnCollision" + phase, new Collision(c.A, vb - va));
			}
		}

		// To the collider's object and, when the rigidbody it belongs to is on a parent, to that object too.
		static void SendTo(Collider self, string message, object arg)
		{
			if (self == null) return;
			GameObject go = self.gameObject;
			Rigidbody rb = self.attachedRigidbody;
			if (go != null && go.activeInHierarchy)
				go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (rb != null && rb.gameObject != go && rb.gameObject.activeInHierarchy)
				rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
