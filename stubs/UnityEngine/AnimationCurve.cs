// Stand-in for the Unity engine (UnityEngine.AnimationCurve, Keyframe, WrapMode): a keyed curve evaluated with
// cubic Hermite segments over the keys' tangents, as the engine does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}

	public struct Keyframe
	{
		private float m_Time;
		private float m_Value;
		private float m_InTangent;
		private float m_OutTangent;

		public Keyframe(float time, float value)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = 0f;
			m_OutTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}

	[Serializable]
	public class AnimationCurve
	{
		private List<Keyframe> m_Keys = new List<Keyframe>();
		/// <summary>
		/// Nothing sets these, so every curve holds its first and last values outside its keys,
		/// while Unity's AnimationCurve exposes preWrapMode and postWrapMode to pick looping or
		/// ping-pong.
		/// </summary>
		private WrapMode m_PreWrapMode = WrapMode.ClampForever;
		private WrapMode m_PostWrapMode = WrapMode.ClampForever;

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		// A copy of the keys, sorted by time.
		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set
			{
				m_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
				SortKeys();
			}
		}

		public int length { get { return m_Keys.Count; } }

		public Keyframe this[int index]
		{
			get { return m_Keys[index]; }
		}

		private void SortKeys()
		{
			// Stable: keys at the same time keep their order.
			Keyframe[] arr = m_Keys.ToArray();
			float[] times = new float[arr.Length];
			int[] order = new int[arr.Length];
			for (int i = 0; i < arr.Length; i++)
			{
				times[i] = arr[i].time;
				order[i] = i;
			}
			Array.Sort(order, (a, b) =>
			{
				int c = times[a].CompareTo(times[b]);
				return c != 0 ? c : a.CompareTo(b);
			});
			m_Keys.Clear();
			foreach (int i in order)
			{
				m_Keys.Add(arr[i]);
			}
		}

		// Adds the key in time order; -1 (and nothing added) when a key already sits at that time.
		public int AddKey(Keyframe key)
		{
			for (int i = 0; i < m_Keys.Count; i++)
			{
				if (m_Keys[i].time == key.time)
				{
					return -1;
				}
				if (m_Keys[i].time > key.time)
				{
					m_Keys.Insert(i, key);
					return i;
				}
			}
			m_Keys.Add(key);
			return m_Keys.Count - 1;
		}

		// Adds a key whose tangents follow the neighbouring keys (smooth).
		public int AddKey(float time, float value)
		{
			int index = AddKey(new Keyframe(time, value));
			if (index != -1)
			{
				SmoothTangents(index, 0f);
			}
			return index;
		}

		/// <summary>
		/// The weight argument is not used in this stub, which always averages the slopes to the
		/// neighbouring keys and gives end keys a flat tangent, while Unity applies the weight.
		/// </summary>
		public void SmoothTangents(int index, float weight)
		{
			Keyframe k = m_Keys[index];
			float slope = 0f;
			if (index > 0 && index < m_Keys.Count - 1)
			{
				Keyframe p = m_Keys[index - 1];
				Keyframe n = m_Keys[index + 1];
				float s0 = (k.value - p.value) / Math.Max(k.time - p.time, 1E-06f);
				float s1 = (n.value - k.value) / Math.Max(n.time - k.time, 1E-06f);
				slope = (s0 + s1) * 0.5f;
			}
			k.inTangent = slope;
			k.outTangent = slope;
			m_Keys[index] = k;
		}

		public float Evaluate(float time)
		{
			int count = m_Keys.Count;
			if (count == 0)
			{
				return 0f;
			}
			if (count == 1)
			{
				return m_Keys[0].value;
			}
			Keyframe first = m_Keys[0];
			Keyframe last = m_Keys[count - 1];
			float start = first.time;
			float end = last.time;
			float span = end - start;
			if (time < start)
			{
				if (span <= 0f || !Wraps(m_PreWrapMode))
				{
					return first.value;
				}
				time = WrapTime(time, start, span, m_PreWrapMode);
			}
			else if (time > end)
			{
				if (span <= 0f || !Wraps(m_PostWrapMode))
				{
					return last.value;
				}
				time = WrapTime(time, start, span, m_PostWrapMode);
			}
			for (int i = 0; i < count - 1; i++)
			{
				Keyframe k0 = m_Keys[i];
				Keyframe k1 = m_Keys[i + 1];
				if (time <= k1.time)
				{
					return Hermite(k0, k1, time);
				}
			}
			return last.value;
		}

		private static bool Wraps(WrapMode mode)
		{
			return mode == WrapMode.Loop || mode == WrapMode.PingPong;
		}

		private static float WrapTime(float time, float start, float span, WrapMode mode)
		{
			if (mode == WrapMode.Loop)
			{
				return start + Mathf.Repeat(time - start, span);
			}
			return start + Mathf.PingPong(time - start, span);
		}

		private static float Hermite(Keyframe k0, Keyframe k1, float time)
		{
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k1.value;
			}
			// An infinite tangent makes a stepped segment.
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float m0 = k0.outTangent * dt;
			float m1 = k1.inTangent * dt;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * m0 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * m1;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}
}
