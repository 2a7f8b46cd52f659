// Stand-in for the Unity engine (UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider):
// simple shapes from their sizes and the transform, used by the Physics stand-in for queries and trigger messages.
// A box is taken as the axis-aligned box of its bounds, a capsule as a segment with a radius; a mesh collider has no
// mesh data here and is a point at its transform.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool m_Enabled = true;

		public Collider()
		{
			Physics.s_Dirty = true;
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isTrigger { get; set; }

		// The rigidbody on this object or the nearest parent that has one.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; (object)t != null; t = t.m_Parent)
				{
					Rigidbody rb = t.m_GameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		// Takes part in physics now: enabled, on an active object, not destroyed.
		internal bool IsLive
		{
			get { return !m_Destroyed && m_Enabled && (object)gameObject != null && gameObject.activeInHierarchy; }
		}

		internal virtual PhysicsShape GetShape()
		{
			Vector3 p = transform.position;
			return PhysicsShape.Box(p, p);
		}

		public Bounds bounds
		{
			get
			{
				PhysicsShape s = GetShape();
				Bounds b = new Bounds();
				b.SetMinMax(s.BoundsMin, s.BoundsMax);
				return b;
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			return bounds.ClosestPoint(position);
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float t;
			Vector3 n;
			Vector3 d = ray.direction.normalized;
			if (!IsLive || !GetShape().Raycast(ray.origin, d, maxDistance, 0f, out t, out n)) return false;
			hitInfo = new RaycastHit(this, ray.origin + d * t, n, t);
			return true;
		}

		// Largest absolute component of the world scale: how far a radius is stretched.
		internal float MaxScale()
		{
			Vector3 s = transform.lossyScale;
			return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override PhysicsShape GetShape()
		{
			Transform t = transform;
			Vector3 e = size * 0.5f;
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 max = -min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
				Vector3 w = t.TransformPoint(corner);
				min = Vector3.Min(min, w);
				max = Vector3.Max(max, w);
			}
			return PhysicsShape.Box(min, max);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override PhysicsShape GetShape()
		{
			Vector3 c = transform.TransformPoint(center);
			return PhysicsShape.Capsule(c, c, radius * MaxScale());
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;   // 0 = X, 1 = Y, 2 = Z axis

		internal override PhysicsShape GetShape()
		{
			Transform t = transform;
			Vector3 axis = direction == 0 ? Vector3.right : (direction == 2 ? Vector3.forward : Vector3.up);
			Vector3 s = t.lossyScale;
			float axisScale = Mathf.Abs(direction == 0 ? s.x : (direction == 2 ? s.z : s.y));
			float radiusScale = direction == 0 ? Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))
				: (direction == 2 ? Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)) : Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z)));
			float r = radius * radiusScale;
			float half = Mathf.Max(0f, height * axisScale * 0.5f - r);
			Vector3 c = t.TransformPoint(center);
			Vector3 dir = t.rotation * axis;
			return PhysicsShape.Capsule(c - dir * half, c + dir * half, r);
		}
	}

	public class MeshCollider : Collider
	{
		public bool convex { get; set; }
	}
}
