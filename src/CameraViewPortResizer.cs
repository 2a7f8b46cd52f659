/*
 * On screens narrower than m_AspectRatio, shrinks the camera viewport height and rescales its y
 * once at Start. Wider screens keep the rect unchanged.
 */
using UnityEngine;

public class CameraViewPortResizer : MonoBehaviour 
{
	public float m_AspectRatio = 1.5f;

	// Use this for initialization
	void Start () 
	{
		Camera _Camera = gameObject.GetComponent<Camera>();

		if(_Camera != null){
			float _AspectRatio = (float)Screen.width / (float)Screen.height;

			if(_AspectRatio < m_AspectRatio)
			{
				float _Y = ((m_AspectRatio / _AspectRatio - 1) / 2 + 1) * _Camera.rect.y;
				// For example, a target of 1.5 on a 4:3 screen (1.333) scales the height by 1.333
				// / 1.5, about 0.889.
				float _Height = _AspectRatio / m_AspectRatio * _Camera.rect.height;

				_Camera.rect = new Rect(_Camera.rect.x, _Y, _Camera.rect.width, _Height);
			}
		}
	}
}
