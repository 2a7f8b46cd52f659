// Stand-in for the Unity engine (UnityEngine.Gradient, GradientColorKey, GradientAlphaKey): colour and alpha keys
// blended linearly between keys, as the engine's blend mode does.
using System;

namespace UnityEngine
{
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	[Serializable]
	public class Gradient
	{
		/// <summary>
		/// Both key arrays are private and nothing here ever replaces them, because this stub has
		/// no colorKeys, alphaKeys or SetKeys as Unity has, so Evaluate always gives opaque white.
		/// </summary>
		private GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		private GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		private static GradientColorKey[] Sorted(GradientColorKey[] keys)
		{
			GradientColorKey[] k = (GradientColorKey[])(keys ?? new GradientColorKey[0]).Clone();
			Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
			return k;
		}

		private static GradientAlphaKey[] Sorted(GradientAlphaKey[] keys)
		{
			GradientAlphaKey[] k = (GradientAlphaKey[])(keys ?? new GradientAlphaKey[0]).Clone();
			Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
			return k;
		}

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			int n = m_ColorKeys.Length;
			if (n > 0)
			{
				if (time <= m_ColorKeys[0].time)
				{
					c = m_ColorKeys[0].color;
				}
				else if (time >= m_ColorKeys[n - 1].time)
				{
					c = m_ColorKeys[n - 1].color;
				}
				else
				{
					for (int i = 0; i < n - 1; i++)
					{
						if (time <= m_ColorKeys[i + 1].time)
						{
							float span = m_ColorKeys[i + 1].time - m_ColorKeys[i].time;
							float t = span > 0f ? (time - m_ColorKeys[i].time) / span : 1f;
							c = Color.Lerp(m_ColorKeys[i].color, m_ColorKeys[i + 1].color, t);
							break;
						}
					}
				}
			}
			float alpha = 1f;
			int m = m_AlphaKeys.Length;
			if (m > 0)
			{
				if (time <= m_AlphaKeys[0].time)
				{
					alpha = m_AlphaKeys[0].alpha;
				}
				else if (time >= m_AlphaKeys[m - 1].time)
				{
					alpha = m_AlphaKeys[m - 1].alpha;
				}
				else
				{
					for (int i = 0; i < m - 1; i++)
					{
						if (time <= m_AlphaKeys[i + 1].time)
						{
							float span = m_AlphaKeys[i + 1].time - m_AlphaKeys[i].time;
							float t = span > 0f ? (time - m_AlphaKeys[i].time) / span : 1f;
							alpha = Mathf.Lerp(m_AlphaKeys[i].alpha, m_AlphaKeys[i + 1].alpha, t);
							break;
						}
					}
				}
			}
			c.a = alpha;
			return c;
		}
	}
}
