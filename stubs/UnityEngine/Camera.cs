// Stand-in for the Unity engine (UnityEngine.Camera): keeps the camera's settings; the screen/viewport/world
// conversions are plain projection math of the camera's transform and field of view (or orthographic size) over
// Screen.width/height. Nothing is rendered.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float depth;
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;

		float m_Aspect = -1f;

		// The first enabled camera tagged "MainCamera" in an active object.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in EngineLoop.AllGameObjects())
				{
					if (go == null || !go.activeInHierarchy || !go.CompareTag("MainCamera")) continue;
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled) return cam;
				}
				return null;
			}
		}

		public Rect pixelRect
		{
			get
			{
				float w = (object)targetTexture != null ? targetTexture.width : Screen.width;
				float h = (object)targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}

		public float aspect
		{
			get
			{
				if (m_Aspect > 0f) return m_Aspect;
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
			set { m_Aspect = value; }
		}

		// Nothing is drawn.
		public void Render() { }

		// ---- projection ----

		float TanHalfFov { get { return (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0); } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float x, y;
			if (orthographic)
			{
				x = local.x / (orthographicSize * aspect);
				y = local.y / orthographicSize;
			}
			else
			{
				float z = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
				x = local.x / (z * TanHalfFov * aspect);
				y = local.y / (z * TanHalfFov);
			}
			return new Vector3((x + 1f) * 0.5f, (y + 1f) * 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float x = position.x * 2f - 1f;
			float y = position.y * 2f - 1f;
			float z = position.z;
			Vector3 local;
			if (orthographic)
				local = new Vector3(x * orthographicSize * aspect, y * orthographicSize, z);
			else
				local = new Vector3(x * z * TanHalfFov * aspect, y * z * TanHalfFov, z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			float w = p.width > 0f ? p.width : 1f;
			float h = p.height > 0f ? p.height : 1f;
			return new Vector3((position.x - p.x) / w, (position.y - p.y) / h, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 onNear = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic)
				return new Ray(onNear, transform.forward);
			return new Ray(onNear, (onNear - transform.position).normalized);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
