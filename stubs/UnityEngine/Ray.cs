// Stand-in for the Unity engine (UnityEngine.Ray, UnityEngine.Ray2D): a start point and a unit direction.
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Ray and Ray2D keep an origin and a direction that both the constructor and the setter
	/// normalize, and GetPoint walks that direction from the origin, as the engine does.
	/// </summary>
	public struct Ray
	{
		private Vector3 m_Origin;
		private Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin
		{
			get { return m_Origin; }
			set { m_Origin = value; }
		}

		public Vector3 direction
		{
			get { return m_Direction; }
			set { m_Direction = value.normalized; }
		}

		public Vector3 GetPoint(float distance)
		{
			return m_Origin + m_Direction * distance;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", m_Origin, m_Direction);
		}
	}

	public struct Ray2D
	{
		private Vector2 m_Origin;
		private Vector2 m_Direction;

		public Ray2D(Vector2 origin, Vector2 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector2 origin
		{
			get { return m_Origin; }
			set { m_Origin = value; }
		}

		public Vector2 direction
		{
			get { return m_Direction; }
			set { m_Direction = value.normalized; }
		}

		public Vector2 GetPoint(float distance)
		{
			return m_Origin + m_Direction * distance;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", m_Origin, m_Direction);
		}
	}
}
