// The player's commands, one a line: click NAME [right], press NAME [right], move NAME, release [NAME], type NAME TEXT,
// key KEYCODE, keys TEXT, wait N, scene NAME, dump, quit. NAME#N names the N-th active object of that name, in the
// order dump lists them; NAME X Y Z (click, press, move, release) is the point at that offset in the object's own
// space, X Y Z alone a point of the world.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Commands
{
	/// <summary>Does one command; false ends the run.</summary>
	public static bool Do(string line, TextWriter output)
	{
		string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		string arg = parts.Length > 1 ? parts[1] : null;
		switch (parts[0])
		{
			case "click":
			case "press":
			case "move":
			case "release":
			{
				// An object's name may hold spaces (an enemy "Tainted Badger_0"); "right" after it is
				// the right mouse button.
				string rest = parts.Length > 2 ? arg + " " + parts[2] : arg ?? "";
				bool right = rest.EndsWith(" right") || rest == "right";
				if (right)
					rest = rest.Substring(0, Math.Max(0, rest.Length - " right".Length));
				GameObject go = null;
				Vector3 point = Vector3.zero;
				if ((rest.Length > 0 || parts[0] != "release") && !Target(rest, out go, out point))
					return NotFound(rest, output);
				if (parts[0] == "click")
					Click(go, point, right ? 1 : 0);
				else if (parts[0] == "press")
					Press(go, point, right ? 1 : 0);
				else if (rest.Length > 0)
					Move(go, point);
				if (parts[0] == "release")
				{
					Input.SimulateMouseRelease(s_Button, Input.mousePosition);
					UICamera.SimulateRelease();
				}
				break;
			}
			case "type":
			{
				GameObject go = Named(arg);
				if (go == null)
					return NotFound(arg ?? "", output);
				UICamera.SimulateSubmit(go, parts.Length > 2 ? parts[2] : "");
				break;
			}
			case "key":
				Input.SimulateKeyPress((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
				break;
			case "keys":
				// Typed outside an input field (what Input.inputString gives the game).
				Input.SimulateTyping(parts.Length > 1 ? line.Substring(line.IndexOf(' ') + 1) : "");
				break;
			case "wait":
				Program.Frames(int.Parse(arg));
				return true;
			case "scene":
				Application.LoadLevel(arg);
				break;
			case "dump":
				output.Write(Dump());
				return true;
			case "quit":
				return false;
			default:
				output.WriteLine("unknown command: " + line);
				return true;
		}
		Program.Frames(1);
		return true;
	}

	static int s_Button;

	/// <summary>The object and the world point named: NAME, NAME X Y Z (that offset in the object's own space) or
	/// X Y Z (a point of the world, no object); false when the name is not on screen.</summary>
	static bool Target(string text, out GameObject go, out Vector3 point)
	{
		string[] words = text.Split(' ');
		float[] xyz = new float[3];
		int n = words.Length;
		bool offset = n >= 3 && Enumerable.Range(n - 3, 3).All(i => float.TryParse(words[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out xyz[i - n + 3]));
		string name = offset ? string.Join(" ", words.Take(n - 3)) : text;
		point = new Vector3(xyz[0], xyz[1], xyz[2]);
		go = name.Length > 0 ? Named(name) : null;
		if (go != null)
			point = offset ? go.transform.TransformPoint(point) : go.transform.position;
		return go != null || (offset && name.Length == 0);
	}

	/// <summary>Whether the object is a thing of the game world (outside the UI, on a layer of its own), which the
	/// main camera shows; a world point (no object) is too.</summary>
	static bool InWorld(GameObject go)
	{
		return go == null || go.layer != 0 && go.layer != LayerMask.NameToLayer("NGUI") && NGUITools.FindInParents<UIRoot>(go) == null && Camera.main != null;
	}

	static Vector2 ScreenPoint(Vector3 point)
	{
		Vector3 screen = Camera.main != null ? Camera.main.WorldToScreenPoint(point) : Input.mousePosition;
		return new Vector2(screen.x, screen.y);
	}

	/// <summary>The mouse button (0 left, 1 right) goes down at the point and stays held: on a UI object the UI
	/// camera sends its press too.</summary>
	static void Press(GameObject go, Vector3 point, int button)
	{
		s_Button = button;
		Vector2? ui = InWorld(go) ? null : UICamera.SimulatePress(go, point);
		Input.SimulateMousePress(button, ui ?? ScreenPoint(point));
	}

	/// <summary>The mouse moves to the point, a held button staying held (a UI object pressed is dragged).</summary>
	static void Move(GameObject go, Vector3 point)
	{
		bool world = InWorld(go);
		Vector2 ui = UICamera.SimulateMove(world ? null : go, point);
		Input.SimulateMouseMove(world ? ScreenPoint(point) : ui);
	}

	/// <summary>A click on the object at the point: on a UI object as the UI camera sends it; on a thing of the
	/// game world (outside the UI, on a layer of its own: an enemy's EnemyClickable ring, the Ground...) or a
	/// point of the world the mouse button (0 left, 1 right) is pressed where the main camera shows it, so the
	/// game's own raycast finds it.</summary>
	static void Click(GameObject go, Vector3 point, int button)
	{
		if (InWorld(go))
			Input.SimulateMouse(button, ScreenPoint(point));
		else
			UICamera.SimulateClick(go, point);
	}

	/// <summary>A name not on screen: said, and the run goes on with the next command.</summary>
	static bool NotFound(string name, TextWriter output)
	{
		output.WriteLine("not found: " + name);
		return true;
	}

	/// <summary>The active object of that name (or path), as the player sees it on screen: NAME#N is the
	/// N-th of that name in the order dump lists them (NAME alone the first); null when there is none.</summary>
	public static GameObject Named(string name)
	{
		if (string.IsNullOrEmpty(name))
			return null;
		int n = 1;
		int hash = name.LastIndexOf('#');
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n))
			name = name.Substring(0, hash);
		else
			n = 1;
		string[] path = name.Trim('/').Split('/');
		return OnScreen().Where(go => IsAt(go.transform, path, name[0] == '/')).Skip(n - 1).FirstOrDefault();
	}

	static bool IsAt(Transform t, string[] path, bool rooted)
	{
		for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
			if (t == null || t.name != path[i])
				return false;
		return !rooted || t == null;
	}

	/// <summary>The active objects in the order dump lists them.</summary>
	static IEnumerable<GameObject> OnScreen()
	{
		var stack = new Stack<Transform>(EngineLoop.AllGameObjects().Where(g => g.transform.parent == null && g.activeInHierarchy).Select(g => g.transform).Reverse());
		while (stack.Count > 0)
		{
			Transform t = stack.Pop();
			if (!t.gameObject.activeInHierarchy)
				continue;
			yield return t.gameObject;
			for (int i = t.childCount - 1; i >= 0; i--)
				stack.Push(t.GetChild(i));
		}
	}

	/// <summary>The screen: each active object, indented under its parent, with its label's text, slider's value, checkbox's tick or
	/// a see-through widget's alpha.</summary>
	public static string Dump()
	{
		var text = new StringBuilder("scene " + Application.loadedLevelName + "\n");
		foreach (GameObject go in EngineLoop.AllGameObjects().Where(g => g.transform.parent == null && g.activeInHierarchy).ToList())
			Write(go.transform, 0, text);
		return text.ToString();
	}

	static void Write(Transform t, int depth, StringBuilder text)
	{
		if (!t.gameObject.activeInHierarchy)
			return;
		// A widget whose component is turned off is not drawn: its line is left out, and its children
		// (drawn on their own) stand in its place.
		UIWidget[] widgets = t.GetComponents<UIWidget>();
		if (widgets.Length > 0 && widgets.All(w => !w.enabled))
		{
			for (int i = 0; i < t.childCount; i++)
				Write(t.GetChild(i), depth, text);
			return;
		}
		text.Append(' ', depth * 2).Append(t.name);
		UILabel label = t.GetComponent<UILabel>();
		if (label != null && label.enabled)
			text.Append(" \"").Append(label.text).Append('"');
		// Where a slider's thumb stands, and whether a checkbox is ticked.
		UISlider slider = t.GetComponent<UISlider>();
		if (slider != null)
			text.Append(" [").Append(slider.sliderValue.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)).Append(']');
		UICheckbox checkbox = t.GetComponent<UICheckbox>();
		if (checkbox != null)
			text.Append(checkbox.isChecked ? " [x]" : " [ ]");
		// A widget drawn see-through (a message fading out): its alpha.
		UIWidget faded = widgets.FirstOrDefault(w => w.enabled && w.alpha < 1f);
		if (faded != null)
			text.Append(" alpha ").Append(faded.alpha.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
		// The clips a model plays (a fighter's swing, run or idle).
		Animation animation = t.GetComponent<Animation>();
		if (animation != null && animation.isPlaying)
			text.Append(" (").Append(string.Join(",", animation.Cast<AnimationState>().Where(s => animation.IsPlaying(s.name)).Select(s => s.name))).Append(')');
		// Where a thing of the game world stands, as the player sees it (a point for `click X Y Z`).
		if (t.GetComponent<Collider>() != null && InWorld(t.gameObject))
			text.Append(" @ ").Append(string.Join(" ", new[] { t.position.x, t.position.y, t.position.z }.Select(v => v.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture))));
		text.Append('\n');
		for (int i = 0; i < t.childCount; i++)
			Write(t.GetChild(i), depth + 1, text);
	}
}
