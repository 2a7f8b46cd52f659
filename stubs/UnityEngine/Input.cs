// Stand-in for the Unity engine (UnityEngine.Input): there is no device; nothing is pressed unless the host
// presses it (SimulateKeyPress / SimulateMouse). A press is down and held for one frame and released at the
// frame's end, so GetKeyUp sees it in the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		private static string s_InputString = string.Empty;
		private static Vector3 s_MousePosition = Vector3.zero;
		private static readonly Touch[] s_NoTouches = new Touch[0];

		static Input()
		{
			EngineLoop.EndFrame += OnEndFrame;
		}

		// Stand-in only: a key press the game sees from the next frame's Update on.
		public static void SimulateKeyPress(KeyCode key)
		{
			s_Down.Add(key);
			s_Held.Add(key);
			s_Up.Remove(key);
			s_InputString += TypedText(key);
		}

		// Stand-in only: the mouse moves to the position (screen pixels) and the button is clicked there.
		public static void SimulateMouse(int button, Vector2 position)
		{
			s_MousePosition = new Vector3(position.x, position.y, 0f);
			SimulateKeyPress(MouseKey(button));
		}

		// The frame's presses become releases, seen by GetKeyUp in the next frame.
		private static void OnEndFrame()
		{
			s_Up = new HashSet<KeyCode>(s_Held);
			s_Held.Clear();
			s_Down.Clear();
			s_InputString = string.Empty;
		}

		private static string TypedText(KeyCode key)
		{
			if (key >= KeyCode.A && key <= KeyCode.Z)
			{
				return ((char)key).ToString();
			}
			if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9)
			{
				return ((char)('0' + (key - KeyCode.Alpha0))).ToString();
			}
			if (key >= KeyCode.Keypad0 && key <= KeyCode.Keypad9)
			{
				return ((char)('0' + (key - KeyCode.Keypad0))).ToString();
			}
			switch (key)
			{
			case KeyCode.Space: return " ";
			case KeyCode.Return:
			case KeyCode.KeypadEnter: return "\n";
			case KeyCode.Backspace: return "\b";
			}
			if ((int)key > 32 && (int)key < 127)
			{
				return ((char)key).ToString();
			}
			return string.Empty;
		}

		private static KeyCode MouseKey(int button)
		{
			if (button < 0 || button > 6)
			{
				throw new ArgumentException("Invalid mouse button index.");
			}
			return KeyCode.Mouse0 + button;
		}

		// The engine's key names ("a", "1", "space", "left shift", "[1]", "f1", "mouse 0", ...).
		private static KeyCode KeyFromName(string name)
		{
			if (name == null)
			{
				throw new ArgumentException("Input Key named:  is unknown");
			}
			string n = name.ToLowerInvariant();
			if (n.Length == 1)
			{
				char c = n[0];
				if (c >= 'a' && c <= 'z')
				{
					return KeyCode.A + (c - 'a');
				}
				if (c >= '0' && c <= '9')
				{
					return KeyCode.Alpha0 + (c - '0');
				}
				if (c > ' ' && c < 127)
				{
					return (KeyCode)c;
				}
			}
			if (n.Length == 3 && n[0] == '[' && n[2] == ']' && n[1] >= '0' && n[1] <= '9')
			{
				return KeyCode.Keypad0 + (n[1] - '0');
			}
			if (n.Length >= 2 && n[0] == 'f')
			{
				int f;
				if (int.TryParse(n.Substring(1), out f) && f >= 1 && f <= 15)
				{
					return KeyCode.F1 + (f - 1);
				}
			}
			if (n.StartsWith("mouse "))
			{
				int m;
				if (int.TryParse(n.Substring(6), out m) && m >= 0 && m <= 6)
				{
					return KeyCode.Mouse0 + m;
				}
			}
			switch (n)
			{
			case "backspace": return KeyCode.Backspace;
			case "tab": return KeyCode.Tab;
			case "clear": return KeyCode.Clear;
			case "return": return KeyCode.Return;
			case "pause": return KeyCode.Pause;
			case "escape": return KeyCode.Escape;
			case "space": return KeyCode.Space;
			case "delete": return KeyCode.Delete;
			case "up": return KeyCode.UpArrow;
			case "down": return KeyCode.DownArrow;
			case "right": return KeyCode.RightArrow;
			case "left": return KeyCode.LeftArrow;
			case "insert": return KeyCode.Insert;
			case "home": return KeyCode.Home;
			case "end": return KeyCode.End;
			case "page up": return KeyCode.PageUp;
			case "page down": return KeyCode.PageDown;
			case "enter": return KeyCode.KeypadEnter;
			case "[.]": return KeyCode.KeypadPeriod;
			case "[/]": return KeyCode.KeypadDivide;
			case "[*]": return KeyCode.KeypadMultiply;
			case "[-]": return KeyCode.KeypadMinus;
			case "[+]": return KeyCode.KeypadPlus;
			case "equals": return KeyCode.KeypadEquals;
			case "numlock": return KeyCode.Numlock;
			case "caps lock": return KeyCode.CapsLock;
			case "scroll lock": return KeyCode.ScrollLock;
			case "right shift": return KeyCode.RightShift;
			case "left shift": return KeyCode.LeftShift;
			case "right ctrl": return KeyCode.RightControl;
			case "left ctrl": return KeyCode.LeftControl;
			case "right alt": return KeyCode.RightAlt;
			case "left alt": return KeyCode.LeftAlt;
			case "right cmd": return KeyCode.RightCommand;
			case "left cmd": return KeyCode.LeftCommand;
			case "help": return KeyCode.Help;
			case "print screen": return KeyCode.Print;
			case "sys req": return KeyCode.SysReq;
			case "break": return KeyCode.Break;
			case "menu": return KeyCode.Menu;
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		public static bool GetKey(KeyCode key)
		{
			return s_Held.Contains(key);
		}

		public static bool GetKey(string name)
		{
			return GetKey(KeyFromName(name));
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_Down.Contains(key);
		}

		public static bool GetKeyDown(string name)
		{
			return GetKeyDown(KeyFromName(name));
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return s_Up.Contains(key);
		}

		public static bool GetKeyUp(string name)
		{
			return GetKeyUp(KeyFromName(name));
		}

		// The keys behind the default input manager's buttons.
		private static KeyCode[] ButtonKeys(string buttonName)
		{
			switch (buttonName)
			{
			case "Fire1": return new[] { KeyCode.LeftControl, KeyCode.Mouse0 };
			case "Fire2": return new[] { KeyCode.LeftAlt, KeyCode.Mouse1 };
			case "Fire3": return new[] { KeyCode.LeftShift, KeyCode.Mouse2 };
			case "Jump": return new[] { KeyCode.Space };
			case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Space };
			case "Cancel": return new[] { KeyCode.Escape };
			case "Horizontal": return new[] { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.A, KeyCode.D };
			case "Vertical": return new[] { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.W, KeyCode.S };
			}
			throw new ArgumentException("Input Button " + buttonName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
		}

		public static bool GetButton(string buttonName)
		{
			foreach (KeyCode k in ButtonKeys(buttonName))
			{
				if (GetKey(k))
				{
					return true;
				}
			}
			return false;
		}

		public static bool GetButtonDown(string buttonName)
		{
			foreach (KeyCode k in ButtonKeys(buttonName))
			{
				if (GetKeyDown(k))
				{
					return true;
				}
			}
			return false;
		}

		public static bool GetButtonUp(string buttonName)
		{
			foreach (KeyCode k in ButtonKeys(buttonName))
			{
				if (GetKeyUp(k))
				{
					return true;
				}
			}
			return false;
		}

		// Horizontal/Vertical from the arrow keys and WASD (no smoothing: a held key gives the full value);
		// the mouse and joystick axes stay at zero.
		public static float GetAxisRaw(string axisName)
		{
			switch (axisName)
			{
			case "Horizontal":
				return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
			case "Vertical":
				return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
			case "Mouse X":
			case "Mouse Y":
			case "Mouse ScrollWheel":
				return 0f;
			}
			throw new ArgumentException("Input Axis " + axisName + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
		}

		public static float GetAxis(string axisName)
		{
			return GetAxisRaw(axisName);
		}

		public static bool GetMouseButton(int button)
		{
			return GetKey(MouseKey(button));
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(MouseKey(button));
		}

		public static bool GetMouseButtonUp(int button)
		{
			return GetKeyUp(MouseKey(button));
		}

		public static Vector3 mousePosition { get { return s_MousePosition; } }

		public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }

		public static bool mousePresent { get { return true; } }

		public static bool anyKey { get { return s_Held.Count > 0; } }

		public static bool anyKeyDown { get { return s_Down.Count > 0; } }

		public static string inputString { get { return s_InputString; } }

		public static int touchCount { get { return 0; } }

		public static Touch[] touches { get { return s_NoTouches; } }

		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.");
		}

		public static bool touchSupported { get { return false; } }

		public static bool multiTouchEnabled { get; set; }

		public static bool simulateMouseWithTouches { get; set; }

		public static Vector3 acceleration { get { return Vector3.zero; } }

		public static int accelerationEventCount { get { return 0; } }

		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }

		public static IMECompositionMode imeCompositionMode { get; set; }

		public static string compositionString { get { return string.Empty; } }

		public static Vector2 compositionCursorPos { get; set; }

		public static Compass compass { get { return s_Compass; } }

		public static Gyroscope gyro { get { return s_Gyro; } }

		private static readonly Compass s_Compass = new Compass();
		private static readonly Gyroscope s_Gyro = new Gyroscope();

		public static void ResetInputAxes()
		{
			s_Held.Clear();
			s_Down.Clear();
			s_Up.Clear();
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum DeviceOrientation
	{
		Unknown,
		Portrait,
		PortraitUpsideDown,
		LandscapeLeft,
		LandscapeRight,
		FaceUp,
		FaceDown
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		Landscape = 3,
		LandscapeRight = 4,
		AutoRotation = 5
	}

	public enum IMECompositionMode
	{
		Auto,
		On,
		Off
	}

	public struct AccelerationEvent
	{
		public Vector3 acceleration { get { return Vector3.zero; } }
		public float deltaTime { get { return 0f; } }
	}

	// No compass on this machine: disabled, readings stay at zero.
	public class Compass
	{
		public bool enabled { get; set; }
		public float magneticHeading { get { return 0f; } }
		public float trueHeading { get { return 0f; } }
		public float headingAccuracy { get { return 0f; } }
		public Vector3 rawVector { get { return Vector3.zero; } }
		public double timestamp { get { return 0.0; } }
	}

	// No gyroscope on this machine: readings stay at rest.
	public class Gyroscope
	{
		public bool enabled { get; set; }
		public float updateInterval { get; set; }
		public Vector3 rotationRate { get { return Vector3.zero; } }
		public Vector3 rotationRateUnbiased { get { return Vector3.zero; } }
		public Vector3 gravity { get { return Vector3.zero; } }
		public Vector3 userAcceleration { get { return Vector3.zero; } }
		public Quaternion attitude { get { return Quaternion.identity; } }
	}
}
