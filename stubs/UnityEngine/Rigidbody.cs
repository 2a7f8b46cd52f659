// Stand-in for the Unity engine (UnityEngine.Rigidbody, RigidbodyConstraints, ForceMode): kept as state. There is no
// solver: each physics step a non-kinematic body is moved by its velocity (frozen axes held still), and gravity pulls it
// only while there is a static or kinematic collider beneath it to land on, where it stops (with none, it does not fall).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezePosition = 14,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	public class Rigidbody : Component
	{
		// How far below the body's lowest point a surface still counts as standing on it, and how far up it may be
		// pushed out of a surface it sank into.
		const float GroundSkin = 0.01f;
		const float StepUp = 0.5f;

		bool m_Sleeping;

		public Rigidbody()
		{
			Physics.s_Dirty = true;
		}

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public RigidbodyConstraints constraints { get; set; }

		public bool freezeRotation
		{
			get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set
			{
				if (value) constraints |= RigidbodyConstraints.FreezeRotation;
				else constraints &= ~RigidbodyConstraints.FreezeRotation;
			}
		}

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}

		public void WakeUp() { m_Sleeping = false; }
		public void Sleep() { m_Sleeping = true; }

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		public void AddForce(float x, float y, float z, ForceMode mode)
		{
			AddForce(new Vector3(x, y, z), mode);
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			float m = mass > 0f ? mass : 1f;
			float dt = Time.fixedDeltaTime;
			switch (mode)
			{
				case ForceMode.Force: velocity += force / m * dt; break;
				case ForceMode.Acceleration: velocity += force * dt; break;
				case ForceMode.Impulse: velocity += force / m; break;
				case ForceMode.VelocityChange: velocity += force; break;
			}
			m_Sleeping = false;
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force);
		}

		// The push falls off linearly to nothing at the radius (a radius of 0 pushes at full force at any distance);
		// the upwards modifier moves the explosion's centre down by that much.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 pos = position;
			Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 dir = pos - from;
			float dist = (pos - explosionPosition).magnitude;
			if (explosionRadius > 0f && dist > explosionRadius) return;
			float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
			Vector3 n = dir.sqrMagnitude > 0f ? dir.normalized : Vector3.up;
			AddForce(n * explosionForce * scale, mode);
		}

		// Sweeps the body's colliders along direction: each as a sphere (a capsule from both its ends, a box as the
		// largest sphere inside it). Gives every other collider hit, once, at its nearest distance.
		public RaycastHit[] SweepTestAll(Vector3 direction, float maxDistance)
		{
			Dictionary<Collider, RaycastHit> hits = new Dictionary<Collider, RaycastHit>();
			foreach (Collider own in GetComponentsInChildren<Collider>())
			{
				if (!own.IsLive || own.attachedRigidbody != this) continue;
				PhysicsShape s = own.GetShape();
				Vector3[] origins;
				float r;
				if (s.IsBox)
				{
					Vector3 e = (s.B - s.A) * 0.5f;
					origins = new Vector3[] { s.A + e };
					r = Mathf.Min(e.x, Mathf.Min(e.y, e.z));
				}
				else
				{
					origins = new Vector3[] { s.A, s.B };
					r = s.Radius;
				}
				foreach (Vector3 o in origins)
				{
					foreach (RaycastHit h in Physics.CastAll(o, direction, r, maxDistance, Physics.DefaultRaycastLayers))
					{
						if (h.collider.attachedRigidbody == this) continue;
						RaycastHit old;
						if (!hits.TryGetValue(h.collider, out old) || h.distance < old.distance)
							hits[h.collider] = h;
					}
				}
			}
			return new List<RaycastHit>(hits.Values).ToArray();
		}

		// One physics step of dt seconds (called by the Physics stand-in).
		internal void Step(float dt)
		{
			if (isKinematic || m_Destroyed || !gameObject.activeInHierarchy) return;
			Vector3 v = velocity;
			RigidbodyConstraints c = constraints;
			if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;

			float bottom = 0f, ground = 0f;
			bool hasGround = useGravity && (c & RigidbodyConstraints.FreezePositionY) == 0 && FindGround(out bottom, out ground);
			if (hasGround)
			{
				bool standing = bottom - ground <= GroundSkin;
				if (standing && v.y <= 0f)
					v.y = 0f;
				else
					v += Physics.gravity * dt;
			}
			else if (useGravity && (c & RigidbodyConstraints.FreezePositionY) == 0 && v.y < 0f)
				v.y = 0f;

			Vector3 move = v * dt;
			if (hasGround && bottom + move.y < ground)
			{
				// Lands on (or is pushed back out of) the surface beneath.
				move.y = ground - bottom;
				if (v.y < 0f) v.y = 0f;
			}
			if (move != Vector3.zero)
				transform.position = transform.position + move;
			if (drag > 0f)
				v *= Mathf.Max(0f, 1f - drag * dt);
			velocity = v;
		}

		// The lowest point of this body's solid colliders and the top of the highest static or kinematic collider under
		// it (no higher than StepUp above that point).
		bool FindGround(out float bottom, out float ground)
		{
			bottom = 0f;
			ground = float.MinValue;
			Vector3 centre;
			if (!Physics.BodyExtent(this, out bottom, out centre)) return false;
			foreach (Collider other in Physics.LiveColliders())
			{
				if (other.isTrigger) continue;
				Rigidbody rb = other.attachedRigidbody;
				if (rb == this || (rb != null && !rb.isKinematic)) continue;
				if (Physics.GetIgnoreLayerCollision(gameObject.layer, other.gameObject.layer)) continue;
				PhysicsShape s = other.GetShape();
				Vector3 mn = s.BoundsMin, mx = s.BoundsMax;
				if (centre.x < mn.x || centre.x > mx.x || centre.z < mn.z || centre.z > mx.z) continue;
				if (mx.y > bottom + StepUp) continue;
				if (mx.y > ground) ground = mx.y;
			}
			return ground > float.MinValue;
		}
	}
}
