// Stand-in for the Unity engine (UnityEngine.Input): there is no device; nothing is pressed unless the host
// presses it (SimulateKeyPress / SimulateMouse). A press is down and held for one frame and released at the
// frame's end, so GetKeyUp sees it in the next frame; a mouse button pressed with SimulateMousePress stays held
// (and the mouse moves with SimulateMouseMove) until SimulateMouseRelease.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_Kept = new HashSet<KeyCode>();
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

		// Stand-in only: text typed on the keyboard outside an input field, as the game reads it from
		// inputString in the next frame's Update (upper and lower case kept).
		public static void SimulateTyping(string text)
		{
			s_InputString += text;
		}

		// Stand-in only: the mouse moves to the position (screen pixels) and the button is clicked there.
		public static void SimulateMouse(int button, Vector2 position)
		{
			s_MousePosition = new Vector3(position.x, position.y, 0f);
			SimulateKeyPress(MouseKey(button));
		}

		// Stand-in only: the mouse moves to the position (screen pixels) and the button goes down there and stays held.
		public static void SimulateMousePress(int button, Vector2 position)
		{
			SimulateMouse(button, position);
			s_Kept.Add(MouseKey(button));
		}

		// Stand-in only: the mouse moves to the position (screen pixels), a held button staying held.
		public static void SimulateMouseMove(Vector2 position)
		{
			s_MousePosition = new Vector3(position.x, position.y, 0f);
		}

		// Stand-in only: the mouse moves to the position and the held button is released there (GetMouseButtonUp
		// sees it in the next frame).
		public static void SimulateMouseRelease(int button, Vector2 position)
		{
			SimulateMouseMove(position);
			KeyCode key = MouseKey(button);
			if (s_Kept.Remove(key))
			{
				s_Held.Remove(key);
				s_Up.Add(key);
			}
		}

		// The frame's presses (but the buttons kept held) become releases, seen by GetKeyUp in the next frame.
		private static void OnEndFrame()
		{
			s_Held.ExceptWith(s_Kept);
			s_Up = s_Held;
			s_Held = new HashSet<KeyCode>(s_Kept);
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

		public static bool anyKey { get { return s_Held.Count > 0; } }

		public static bool anyKeyDown { get { return s_Down.Count > 0; } }

		public static string inputString { get { return s_InputString; } }

		public static int touchCount { get { return 0; } }

		public static Touch[] touches { get { return s_NoTouches; } }

		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.");
		}

		public static Vector3 acceleration { get { return Vector3.zero; } }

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
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}
}
