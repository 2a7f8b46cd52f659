// Stand-in for the Unity engine (UnityEngine.AudioSource, AudioClip, AudioListener, AudioRolloffMode): kept as state in
// memory, no sound is made. A source counts as playing for its clip's length (at its pitch) unless it loops.
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}

	public sealed class AudioClip : Object
	{
		// Stand-in: no sound data is read, so the length can be set; 1 second by default.
		float m_Length = 1f;

		public float length
		{
			get { return m_Length; }
			set { m_Length = value; }
		}
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		AudioClip m_Clip;
		float m_Pitch = 1f;
		// Runtime state, not copied by Instantiate.
		[NonSerialized] bool m_Playing;
		[NonSerialized] bool m_Paused;
		[NonSerialized] float m_Time;            // position in the clip, seconds
		[NonSerialized] float m_OneShotLeft;     // seconds of PlayOneShot sound still to run
		[NonSerialized] float m_LastStamp = -1f;

		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		public bool ignoreListenerPause { get; set; }

		// Audio runs in real time, not game time.
		static float Now { get { return Time.realtimeSinceStartup; } }

		// Brings the play position up to now. A source that plays on awake counts as started the first time it is
		// looked at, if it has a clip then.
		void Advance()
		{
			float now = Now;
			if (m_LastStamp < 0f && playOnAwake && m_Clip != null && enabled && gameObject.activeInHierarchy)
				m_Playing = true;
			if (m_LastStamp >= 0f && now <= m_LastStamp) return;
			float dt = m_LastStamp < 0f ? 0f : now - m_LastStamp;
			m_LastStamp = now;
			if (dt <= 0f || (AudioListener.pause && !ignoreListenerPause)) return;
			float step = dt * Mathf.Abs(m_Pitch);
			if (m_OneShotLeft > 0f)
				m_OneShotLeft = Mathf.Max(0f, m_OneShotLeft - step);
			if (!m_Playing || m_Paused) return;
			if (m_Clip == null)
			{
				m_Playing = false;
				return;
			}
			m_Time += step;
			float l = m_Clip.length;
			if (m_Time >= l)
			{
				if (loop && l > 0f)
					m_Time %= l;
				else
				{
					m_Playing = false;
					m_Time = 0f;
				}
			}
		}

		public AudioClip clip
		{
			get { return m_Clip; }
			set
			{
				Advance();
				if (m_Clip == value) return;
				m_Clip = value;
				m_Playing = false;
				m_Paused = false;
				m_Time = 0f;
			}
		}

		public float pitch
		{
			get { return m_Pitch; }
			set { Advance(); m_Pitch = value; }
		}

		public float time
		{
			get { Advance(); return m_Time; }
			set { Advance(); m_Time = value; }
		}

		public bool isPlaying
		{
			get
			{
				Advance();
				return (m_Playing && !m_Paused) || m_OneShotLeft > 0f;
			}
		}

		public void Play()
		{
			Advance();
			if (m_Clip == null) return;
			m_Playing = true;
			m_Paused = false;
			m_Time = 0f;
		}

		public void Stop()
		{
			Advance();
			m_Playing = false;
			m_Paused = false;
			m_Time = 0f;
			m_OneShotLeft = 0f;
		}

		public void Pause()
		{
			Advance();
			if (m_Playing) m_Paused = true;
		}

		public void UnPause()
		{
			Advance();
			m_Paused = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			Advance();
			if (clip == null) return;
			m_OneShotLeft = Mathf.Max(m_OneShotLeft, clip.length);
		}
	}
}
