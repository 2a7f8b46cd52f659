// Stand-in for the NGUI 2.x UI plug-in (UICamera): the UI's event camera. There is no screen to ray-cast, so the
// host delivers the player's clicks, presses, drags and typed text through SimulateClick/SimulatePress/SimulateMove/
// SimulateRelease/SimulateSubmit, which send the same messages (OnHover, OnPress, OnSelect, OnDrag, OnDrop, OnClick,
// OnSubmit) the camera sends. lastHit.point is the world point of the object the pointer is on. A collider in front of
// the object (nearer the camera, over it) takes the click, as the camera's ray would hit it first.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification
	{
		None,
		Always,
		BasedOnDelta,
	}

	/// <summary>One pointer (the mouse or a finger) and what it is over and pressing.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public GameObject dragged;
		public float clickTime;
		public ClickNotification clickNotification = ClickNotification.Always;
		public bool pressStarted;
	}

	public static List<UICamera> list = new List<UICamera>();

	public static Vector2 lastTouchPosition = Vector2.zero;
	public static RaycastHit lastHit;
	public static UICamera current;
	public static Camera currentCamera;
	public static int currentTouchID = -1;
	public static MouseOrTouch currentTouch;
	public static bool inputHasFocus;
	public static GameObject genericEventHandler;
	public static GameObject hoveredObject;

	static GameObject mSel;
	static readonly MouseOrTouch mMouse = new MouseOrTouch();

	Camera mCam;

	public Camera cachedCamera
	{
		get
		{
			if (mCam == null) mCam = GetComponent<Camera>();
			return mCam;
		}
	}

	/// <summary>The first enabled UI camera.</summary>
	public static UICamera eventHandler
	{
		get
		{
			foreach (UICamera cam in list)
				if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy)
					return cam;
			return null;
		}
	}

	public static Camera mainCamera
	{
		get { UICamera h = eventHandler; return h != null ? h.cachedCamera : null; }
	}

	/// <summary>The object that has the focus; changing it sends OnSelect(false) to the old one and OnSelect(true) to the new.</summary>
	public static GameObject selectedObject
	{
		get { return mSel; }
		set
		{
			if (mSel == value)
				return;
			GameObject old = mSel;
			mSel = null;
			if (old != null)
				Notify(old, "OnSelect", false);
			mSel = value;
			UIInput input = mSel != null ? mSel.GetComponent<UIInput>() : null;
			inputHasFocus = input != null && input.enabled;
			if (mSel != null)
				Notify(mSel, "OnSelect", true);
		}
	}

	public static bool IsHighlighted(GameObject go)
	{
		return go != null && hoveredObject == go;
	}

	/// <summary>Sends a UI message to the object (if it is active) and to the generic event handler.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy)
			return;
		if (obj == null)
			go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		if (genericEventHandler != null && genericEventHandler != go)
		{
			if (obj == null)
				genericEventHandler.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
			else
				genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>The UI camera that draws the given layer, if any.</summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (UICamera cam in list)
		{
			Camera c = cam != null ? cam.cachedCamera : null;
			if (c != null && (c.cullingMask & mask) != 0)
				return cam;
		}
		return null;
	}

	/// <summary>Whether a click can land on the object: it is active, the UI camera of its layer (if any) is on,
	/// and its collider (if it has one) is on, as the camera's ray only hits enabled colliders.</summary>
	static bool Clickable(GameObject go)
	{
		if (go == null || !go.activeInHierarchy)
			return false;
		// The UI camera that draws the object's layer must be on to take the click.
		UICamera cam = FindCameraForLayer(go.layer);
		if (cam != null && (!cam.enabled || !cam.gameObject.activeInHierarchy))
			return false;
		Collider col = go.GetComponent<Collider>();
		if (col != null)
			return col.enabled;
		// Without a collider, a button switched off (which would turn its collider off) takes no click.
		UIButton button = go.GetComponent<UIButton>();
		if (button != null && !button.isEnabled)
			return false;
		UIImageButton image = go.GetComponent<UIImageButton>();
		return image == null || image.isEnabled;
	}

	/// <summary>The camera's ray to the object hits the nearest collider first: one that stands nearer the camera
	/// and covers the object (a popup's backdrop in front of the screen) takes the click instead.</summary>
	static GameObject HitFirst(GameObject go)
	{
		UICamera cam = FindCameraForLayer(go.layer);
		if (cam == null)
			return go;
		Transform view = cam.transform;
		float depth = view.InverseTransformPoint(go.transform.position).z;
		Ray ray = new Ray(go.transform.position - view.forward * 1000f, view.forward);
		GameObject hit = go;
		foreach (Collider c in Object.FindObjectsOfType<Collider>())
		{
			float z = view.InverseTransformPoint(c.transform.position).z;
			bool under = false;
			for (Transform t = go.transform; t != null; t = t.parent)
				under |= t == c.transform;
			if (z < depth && !under && c.gameObject.layer == go.layer && c.Raycast(ray, out RaycastHit info, 2000f))
			{
				depth = z;
				hit = c.gameObject;
			}
		}
		return hit;
	}

	static void Point(GameObject go)
	{
		Point(go, go.transform.position);
	}

	/// <summary>The pointer on the object at a world point of it; returns its screen point.</summary>
	static Vector2 Point(GameObject go, Vector3 point)
	{
		Vector2 pos = lastTouchPosition;
		UICamera handler = eventHandler;
		currentCamera = handler != null ? handler.cachedCamera : Camera.main;
		if (currentCamera != null)
		{
			Vector3 screen = currentCamera.WorldToScreenPoint(point);
			pos = new Vector2(screen.x, screen.y);
		}
		mMouse.delta = pos - mMouse.pos;
		mMouse.pos = pos;
		lastTouchPosition = pos;
		RaycastHit hit = new RaycastHit();
		hit.point = point;
		hit.normal = -go.transform.forward;
		lastHit = hit;
		currentTouchID = -1;
		currentTouch = mMouse;
		current = handler;
		return pos;
	}

	/// <summary>Stand-in only: the mouse button goes down on the object at a world point of it and stays held (hover,
	/// press, select); returns the screen point, or null when the object takes no press.</summary>
	public static Vector2? SimulatePress(GameObject go, Vector3 point)
	{
		if (!Clickable(go))
			return null;
		Vector2 pos = Point(go, point);
		Hover(go);
		mMouse.current = go;
		mMouse.pressed = go;
		mMouse.dragged = null;
		mMouse.totalDelta = Vector2.zero;
		mMouse.pressStarted = true;
		mMouse.clickNotification = ClickNotification.Always;
		Notify(go, "OnPress", true);
		selectedObject = go;
		currentTouch = null;
		current = null;
		return pos;
	}

	/// <summary>Stand-in only: the mouse moves onto the object (null: off the UI) at a world point of it; the pressed
	/// object, if any, is dragged (OnDrag with the move). Returns the screen point.</summary>
	public static Vector2 SimulateMove(GameObject go, Vector3 point)
	{
		Hover(go);
		mMouse.current = go;
		if (go == null)
			return lastTouchPosition;
		Vector2 pos = Point(go, point);
		if (mMouse.pressed != null)
		{
			currentTouch = mMouse;
			mMouse.totalDelta += mMouse.delta;
			mMouse.dragged = mMouse.pressed;
			mMouse.clickNotification = ClickNotification.None;
			Notify(mMouse.pressed, "OnDrag", mMouse.delta);
		}
		currentTouch = null;
		current = null;
		return pos;
	}

	/// <summary>Stand-in only: the held mouse button is released where the pointer is: the pressed object is told
	/// (OnPress false), the object under the pointer gets OnDrop after a drag, and a press not dragged off the
	/// object is a click.</summary>
	public static void SimulateRelease()
	{
		GameObject pressed = mMouse.pressed;
		if (pressed == null)
			return;
		currentTouch = mMouse;
		Notify(pressed, "OnPress", false);
		if (mMouse.dragged != null && mMouse.current != null && mMouse.current != pressed)
			Notify(mMouse.current, "OnDrop", pressed);
		if (mMouse.current == pressed && mMouse.clickNotification != ClickNotification.None)
		{
			mMouse.clickTime = Time.realtimeSinceStartup;
			Notify(pressed, "OnClick", null);
		}
		mMouse.pressed = null;
		mMouse.dragged = null;
		mMouse.pressStarted = false;
		currentTouch = null;
		current = null;
	}

	static void Hover(GameObject go)
	{
		if (hoveredObject == go)
			return;
		if (hoveredObject != null)
			Notify(hoveredObject, "OnHover", false);
		hoveredObject = go;
		if (go != null)
			Notify(go, "OnHover", true);
	}

	/// <summary>Stand-in only: delivers a click on the object as the UI camera would when the player taps it
	/// (hover, press, select, release, click).</summary>
	public static void SimulateClick(GameObject go)
	{
		SimulateClick(go, go != null ? go.transform.position : Vector3.zero);
	}

	/// <summary>Stand-in only: the same click at a world point of the object.</summary>
	public static void SimulateClick(GameObject go, Vector3 point)
	{
		if (!Clickable(go))
			return;
		go = HitFirst(go);
		Point(go, point);
		Hover(go);
		mMouse.current = go;
		mMouse.pressed = go;
		mMouse.totalDelta = Vector2.zero;
		mMouse.pressStarted = true;
		mMouse.clickNotification = ClickNotification.Always;
		Notify(go, "OnPress", true);
		selectedObject = go;
		Notify(go, "OnPress", false);
		if (mMouse.clickNotification != ClickNotification.None)
		{
			mMouse.clickTime = Time.realtimeSinceStartup;
			Notify(go, "OnClick", null);
		}
		mMouse.pressed = null;
		mMouse.pressStarted = false;
		currentTouch = null;
		current = null;
	}

	/// <summary>Stand-in only: the player selects the input on the object (or under it), clears it, types the text and
	/// presses Enter; the input keeps at most maxChars characters and submits as NGUI's does.</summary>
	public static void SimulateSubmit(GameObject go, string text)
	{
		if (go == null)
			return;
		UIInput input = go.GetComponent<UIInput>();
		if (input == null)
			input = go.GetComponentInChildren<UIInput>();
		if (input == null || !Clickable(input.gameObject))
			return;
		Point(input.gameObject);
		Hover(input.gameObject);
		selectedObject = input.gameObject;
		input.text = "";
		input.Type(text);
		input.Submit();
		currentTouch = null;
		current = null;
	}

	void Awake()
	{
		if (!list.Contains(this))
			list.Add(this);
	}

	void OnDestroy()
	{
		list.Remove(this);
	}
}
