// Stand-in for the Unity engine (UnityEngine.ParticleSystem and the legacy ParticleEmitter, Particle): kept as state in
// memory, nothing is drawn. A system counts as playing from Play for its duration plus its particles' lifetime unless it
// loops; a legacy emitter keeps a list of particles that age with game time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		enum State { Stopped, Playing, Paused }

		// Runtime state, not copied by Instantiate.
		[NonSerialized] State m_State;
		[NonSerialized] float m_Elapsed;
		[NonSerialized] float m_LastTime = -1f;
		[NonSerialized] bool m_AwakeDone;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public Color startColor { get; set; } = Color.white;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public uint randomSeed { get; set; }

		// Brings the system up to the present game time (it is advanced lazily, when read). A system that plays on
		// awake counts as started the first time it is looked at.
		void Advance()
		{
			float now = Time.time;
			if (m_LastTime < 0f)
			{
				m_LastTime = now;
				if (!m_AwakeDone)
				{
					m_AwakeDone = true;
					if (playOnAwake && gameObject.activeInHierarchy)
					{
						m_State = State.Playing;
						m_Elapsed = 0f;
					}
				}
				return;
			}
			if (now <= m_LastTime) return;
			float dt = now - m_LastTime;
			m_LastTime = now;
			if (m_State != State.Playing) return;
			m_Elapsed += dt;
			CheckFinished();
		}

		void CheckFinished()
		{
			if (!loop && m_Elapsed >= duration + startLifetime)
				m_State = State.Stopped;
		}

		List<ParticleSystem> Targets(bool withChildren)
		{
			List<ParticleSystem> list = new List<ParticleSystem>();
			if (withChildren)
				list.AddRange(GetComponentsInChildren<ParticleSystem>(true));
			if (!list.Contains(this)) list.Insert(0, this);
			return list;
		}

		public bool isPlaying
		{
			get { Advance(); return m_State == State.Playing; }
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.Advance();
				if (ps.m_State == State.Playing) continue;
				if (ps.m_State == State.Stopped) ps.m_Elapsed = 0f;
				ps.m_State = State.Playing;
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.Advance();
				ps.m_State = State.Stopped;
				ps.m_Elapsed = 0f;
			}
		}

		// Particles are not kept one by one for a system: an emitted burst leaves nothing to read back.
		public void Emit(int count)
		{
			Advance();
		}

		public void Simulate(float t)
		{
			Simulate(t, true, true);
		}

		public void Simulate(float t, bool withChildren)
		{
			Simulate(t, withChildren, true);
		}

		// Runs the system t seconds (from its start when restart is set) and leaves it paused there, as the engine does.
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.Advance();
				ps.m_Elapsed = restart ? t : ps.m_Elapsed + t;
				ps.m_State = State.Paused;
				if (!ps.loop && ps.m_Elapsed >= ps.duration + ps.startLifetime)
					ps.m_State = State.Stopped;
			}
		}
	}

	public struct Particle
	{
		public Vector3 position { get; set; }
		public Vector3 velocity { get; set; }
		public float energy { get; set; }
		public float startEnergy { get; set; }
		public float size { get; set; }
		public float rotation { get; set; }
		public float angularVelocity { get; set; }
		public Color color { get; set; }
	}

	public sealed class ParticleEmitter : Behaviour
	{
		readonly List<Particle> m_Particles = new List<Particle>();
		[NonSerialized] float m_LastTime = -1f;
		[NonSerialized] float m_EmitDebt;   // fraction of a particle owed by continuous emission

		public bool emit { get; set; } = true;
		public float minSize { get; set; } = 0.1f;
		public float maxSize { get; set; } = 0.1f;
		public float minEnergy { get; set; } = 3f;
		public float maxEnergy { get; set; } = 3f;
		public float minEmission { get; set; } = 50f;
		public float maxEmission { get; set; } = 50f;
		public Vector3 worldVelocity { get; set; }
		public Vector3 localVelocity { get; set; }

		// Ages the particles to the present game time and, while emit is on, emits at the emission rate.
		void Advance()
		{
			float now = Time.time;
			if (m_LastTime < 0f || now <= m_LastTime)
			{
				if (m_LastTime < 0f) m_LastTime = now;
				return;
			}
			float dt = now - m_LastTime;
			m_LastTime = now;
			for (int i = m_Particles.Count - 1; i >= 0; i--)
			{
				Particle p = m_Particles[i];
				p.energy -= dt;
				if (p.energy <= 0f)
				{
					m_Particles.RemoveAt(i);
					continue;
				}
				p.position += p.velocity * dt;
				m_Particles[i] = p;
			}
			if (emit && enabled && gameObject.activeInHierarchy)
			{
				m_EmitDebt += dt * Random.Range(minEmission, maxEmission);
				int n = (int)m_EmitDebt;
				m_EmitDebt -= n;
				Add(n);
			}
		}

		void Add(int count)
		{
			Vector3 pos = transform.position;
			Vector3 vel = worldVelocity + transform.TransformDirection(localVelocity);
			for (int i = 0; i < count; i++)
			{
				Particle p = new Particle();
				p.position = pos;
				p.velocity = vel;
				p.energy = p.startEnergy = Random.Range(minEnergy, maxEnergy);
				p.size = Random.Range(minSize, maxSize);
				p.color = Color.white;
				m_Particles.Add(p);
			}
		}

		public int particleCount
		{
			get { Advance(); return m_Particles.Count; }
		}

		public Particle[] particles
		{
			get { Advance(); return m_Particles.ToArray(); }
			set
			{
				Advance();
				m_Particles.Clear();
				if (value != null) m_Particles.AddRange(value);
			}
		}

		public void Emit()
		{
			Emit(Mathf.RoundToInt(Random.Range(minEmission, maxEmission)));
		}

		public void Emit(int count)
		{
			Advance();
			Add(count);
		}

	}
}
