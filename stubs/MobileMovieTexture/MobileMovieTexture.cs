// Stand-in for the Mobile Movie Texture plug-in (MMT.MobileMovieTexture, a video player on a texture): a video is a
// device part, so nothing is decoded or drawn; a movie counts as playing from Play() until its length has passed on the
// engine clock (or Stop()), so a splash screen waiting for its end moves on.
using UnityEngine;

namespace MMT
{
	public class MobileMovieTexture : MonoBehaviour
	{
		// Seconds a movie plays for in this stand-in.
		public float m_length = 5f;

		bool m_Playing;
		float m_StartTime;

		public bool IsPlaying
		{
			get
			{
				if (m_Playing && Time.time - m_StartTime >= m_length)
				{
					m_Playing = false;
				}
				return m_Playing;
			}
		}

		public void Play()
		{
			m_Playing = true;
			m_StartTime = Time.time;
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}
}
