// Stand-in for the Unity engine (UnityEngine.Animation, AnimationState, AnimationClip and their enums): the legacy
// animation component kept as state in memory. Nothing is posed or drawn; a state's time runs with Time.time (scaled
// by its speed), and a clip that does not loop stops once its length has passed. A clip's events (AnimationEvent) are
// sent to the animation's object as its time passes theirs, each frame while it plays.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum AnimationBlendMode
	{
		Blend = 0,
		Additive = 1
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
		BasedOnRenderers = 1,
		BasedOnClipBounds = 2,
		BasedOnUserBounds = 3
	}

	public sealed class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
	}

	public sealed class AnimationClip : Object
	{
		readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

		public AnimationEvent[] events { get { return m_Events.ToArray(); } }

		public void AddEvent(AnimationEvent evt)
		{
			m_Events.Add(evt);
		}

		// Stand-in: an asset's length is not read from animation data, so it can be set; 1 second by default.
		float m_Length = 1f;

		public float length
		{
			get { return m_Length; }
			set { m_Length = value; }
		}

		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; } = true;
	}

	[Serializable]
	public sealed class AnimationState
	{
		internal Animation m_Owner;
		// What is playing is not copied by Instantiate.
		[NonSerialized] internal bool m_Enabled;
		[NonSerialized] internal float m_Time;
		[NonSerialized] internal float m_Weight;
		[NonSerialized] internal float m_TargetWeight;
		[NonSerialized] internal float m_FadeSpeed;     // weight per second towards m_TargetWeight; 0 = no fade running
		[NonSerialized] internal bool m_StopWhenFaded;
		[NonSerialized] internal bool m_Queued;         // waiting for the others to finish (QueueMode.CompleteOthers)
		[NonSerialized] internal float m_QueuedFade;
		WrapMode m_WrapMode;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			m_Owner = owner;
			this.clip = clip;
			this.name = name;
			m_WrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
			speed = 1f;
		}

		// As in the engine, a state reference tests as true while it exists (src/ writes `anim[name] == true`).
		public static implicit operator bool(AnimationState state)
		{
			return state != null;
		}

		public string name { get; set; }
		public AnimationClip clip { get; private set; }
		public float speed { get; set; }
		public int layer { get; set; }
		public AnimationBlendMode blendMode { get; set; }

		public float length { get { return clip != null ? clip.length : 0f; } }

		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { m_WrapMode = value; }
		}

		public bool enabled
		{
			get { m_Owner.Advance(); return m_Enabled; }
			set
			{
				m_Owner.Advance();
				m_Enabled = value;
				if (value && m_Weight <= 0f && m_FadeSpeed == 0f)
					m_Weight = 1f;
			}
		}

		public float time
		{
			get { m_Owner.Advance(); return m_Time; }
			set { m_Owner.Advance(); m_Time = value; }
		}

		public float normalizedTime
		{
			get { float l = length; return l > 0f ? time / l : 0f; }
			set { time = value * length; }
		}

		public float weight
		{
			get { m_Owner.Advance(); return m_Weight; }
			set { m_Owner.Advance(); m_Weight = value; m_FadeSpeed = 0f; }
		}

		internal WrapMode EffectiveWrapMode
		{
			get { return m_WrapMode != WrapMode.Default ? m_WrapMode : m_Owner.wrapMode; }
		}

		internal bool Loops
		{
			get
			{
				WrapMode w = EffectiveWrapMode;
				return w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever;
			}
		}

		internal void FadeTo(float target, float fadeLength, bool stopWhenFaded)
		{
			m_TargetWeight = target;
			m_StopWhenFaded = stopWhenFaded;
			if (fadeLength <= 0f)
			{
				m_Weight = target;
				m_FadeSpeed = 0f;
				if (stopWhenFaded && target <= 0f)
					StopNow();
			}
			else
			{
				m_FadeSpeed = Mathf.Abs(target - m_Weight) / fadeLength;
				if (m_FadeSpeed == 0f && stopWhenFaded && target <= 0f)
					StopNow();
			}
		}

		// Sends the clip's events whose times lie in [from, to) (of each lap of a looping clip) to the animation's object.
		void FireEvents(float from, float to)
		{
			if (clip == null || to <= from) return;
			AnimationEvent[] events = clip.events;
			float l = length;
			bool laps = Loops && l > 0f;
			for (float lap = laps ? Mathf.Floor(from / l) * l : 0f; lap < to; lap += l)
			{
				foreach (AnimationEvent e in events)
					if (lap + e.time >= from && lap + e.time < to)
						m_Owner.gameObject.SendMessage(e.functionName, e, SendMessageOptions.DontRequireReceiver);
				if (!laps) break;
			}
		}

		internal void StopNow()
		{
			m_Enabled = false;
			m_Time = 0f;
			m_Weight = 0f;
			m_FadeSpeed = 0f;
			m_StopWhenFaded = false;
		}

		// Runs the state forward by dt seconds of game time.
		internal void Step(float dt)
		{
			if (!m_Enabled) return;
			float before = m_Time;
			m_Time += dt * speed;
			FireEvents(before, m_Time);
			if (m_FadeSpeed > 0f)
			{
				m_Weight = Mathf.MoveTowards(m_Weight, m_TargetWeight, m_FadeSpeed * dt);
				if (m_Weight == m_TargetWeight)
				{
					m_FadeSpeed = 0f;
					if (m_StopWhenFaded && m_TargetWeight <= 0f)
					{
						StopNow();
						return;
					}
				}
			}
			float l = length;
			if (!Loops && (speed >= 0f ? m_Time >= l : m_Time <= 0f))
				StopNow();
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		// The animations that have played a clip with events: brought up to date at each frame's end, so the events
		// come at their times even when nothing reads the animation.
		static readonly List<Animation> s_WithEvents = new List<Animation>();

		static Animation()
		{
			EngineLoop.EndFrame += () =>
			{
				foreach (Animation a in s_WithEvents.ToArray())
					if (a == null) s_WithEvents.Remove(a);
					else a.Advance();
			};
		}

		List<AnimationState> m_States = new List<AnimationState>();   // copied (with their owner) by Instantiate
		[NonSerialized] float m_LastTime = -1f;
		[NonSerialized] bool m_AutoPlayDone;

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }
		public AnimationCullingType cullingType { get; set; }

		// Brings every state up to the present game time (states are advanced lazily, when read).
		internal void Advance()
		{
			float now = Time.time;
			if (m_LastTime < 0f)
			{
				m_LastTime = now;
				if (!m_AutoPlayDone)
				{
					m_AutoPlayDone = true;
					if (playAutomatically && clip != null)
						Play();
				}
				return;
			}
			// Time.time reads the fixed-step clock inside FixedUpdate, which can lag the frame clock: never step back.
			if (now <= m_LastTime) return;
			float dt = now - m_LastTime;
			m_LastTime = now;
			if (!enabled) return;
			for (int i = 0; i < m_States.Count; i++)
				m_States[i].Step(dt);
			StartQueued();
		}

		void StartQueued()
		{
			for (int i = 0; i < m_States.Count; i++)
			{
				AnimationState s = m_States[i];
				if (!s.m_Queued) continue;
				bool othersPlaying = false;
				// Waits for the other clips of its layer (a clip looping on another layer does not hold it back).
				foreach (AnimationState o in m_States)
					if (o != s && o.m_Enabled && !o.m_Queued && o.layer == s.layer) othersPlaying = true;
				if (othersPlaying) continue;
				s.m_Queued = false;
				StartState(s, s.m_QueuedFade, PlayMode.StopSameLayer, true);
			}
		}

		void WatchEvents(AnimationState s)
		{
			if (s.clip != null && s.clip.events.Length > 0 && !s_WithEvents.Contains(this))
				s_WithEvents.Add(this);
		}

		AnimationState Find(string name)
		{
			if (name == null) return null;
			foreach (AnimationState s in m_States)
				if (s.name == name) return s;
			return null;
		}

		public AnimationState this[string name]
		{
			get { Advance(); return Find(name); }
		}

		public bool isPlaying
		{
			get
			{
				Advance();
				foreach (AnimationState s in m_States)
					if (s.m_Enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			Advance();
			AnimationState s = Find(name);
			return s != null && s.m_Enabled;
		}

		void StartState(AnimationState s, float fadeLength, PlayMode mode, bool fadeOthers)
		{
			foreach (AnimationState o in m_States)
			{
				if (o == s || !o.m_Enabled) continue;
				if (mode == PlayMode.StopAll || o.layer == s.layer)
				{
					if (fadeOthers)
						o.FadeTo(0f, fadeLength, true);
					else
						o.StopNow();
				}
			}
			if (!s.m_Enabled)
			{
				s.m_Enabled = true;
				if (!fadeOthers) s.m_Weight = 1f;
			}
			WatchEvents(s);
			if (fadeOthers)
				s.FadeTo(1f, fadeLength, false);
			else
			{
				s.m_Weight = 1f;
				s.m_FadeSpeed = 0f;
			}
		}

		public bool Play()
		{
			return Play(PlayMode.StopSameLayer);
		}

		public bool Play(PlayMode mode)
		{
			Advance();
			if (clip == null) return false;
			if (Find(clip.name) == null)
				m_States.Add(new AnimationState(this, clip, clip.name));
			return Play(clip.name, mode);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		public bool Play(string animation, PlayMode mode)
		{
			Advance();
			AnimationState s = Find(animation);
			if (s == null) return false;
			s.m_Queued = false;
			StartState(s, 0f, mode, false);
			return true;
		}

		public void CrossFade(string animation)
		{
			CrossFade(animation, 0.3f, PlayMode.StopSameLayer);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
		}

		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			Advance();
			AnimationState s = Find(animation);
			if (s == null) return;
			s.m_Queued = false;
			StartState(s, fadeLength, mode, true);
		}

		public AnimationState CrossFadeQueued(string animation)
		{
			return CrossFadeQueued(animation, 0.3f, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength)
		{
			return CrossFadeQueued(animation, fadeLength, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			return CrossFadeQueued(animation, fadeLength, queue, PlayMode.StopSameLayer);
		}

		// The queued clip uses the state of that name (no separate clone state is made): PlayNow restarts it at once,
		// CompleteOthers starts it when the other clips of its layer have stopped.
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode)
		{
			Advance();
			AnimationState s = Find(animation);
			if (s == null) return null;
			if (queue == QueueMode.PlayNow)
			{
				s.m_Queued = false;
				s.m_Time = 0f;
				StartState(s, fadeLength, mode, true);
			}
			else
			{
				s.m_Queued = true;
				s.m_QueuedFade = fadeLength;
				StartQueued();
			}
			return s;
		}

		public void Blend(string animation)
		{
			Blend(animation, 1f, 0.3f);
		}

		public void Blend(string animation, float targetWeight)
		{
			Blend(animation, targetWeight, 0.3f);
		}

		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			Advance();
			AnimationState s = Find(animation);
			if (s == null) return;
			if (!s.m_Enabled)
			{
				if (targetWeight <= 0f) return;
				s.m_Enabled = true;
				s.m_Weight = 0f;
			}
			WatchEvents(s);
			s.FadeTo(targetWeight, fadeLength, true);
		}

		public void Stop()
		{
			Advance();
			foreach (AnimationState s in m_States)
			{
				s.m_Queued = false;
				s.StopNow();
			}
		}

		public void Stop(string name)
		{
			Advance();
			AnimationState s = Find(name);
			if (s == null) return;
			s.m_Queued = false;
			s.StopNow();
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			Advance();
			AnimationState s = Find(newName);
			if (s != null) m_States.Remove(s);
			m_States.Add(new AnimationState(this, clip, newName));
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = Find(name);
			return s != null ? s.clip : null;
		}

		public IEnumerator GetEnumerator()
		{
			Advance();
			return m_States.ToArray().GetEnumerator();
		}
	}
}
