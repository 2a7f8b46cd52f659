// The player's commands, one a line: click NAME [right], type NAME TEXT, key KEYCODE, wait N, scene NAME, dump, quit.
// NAME#N names the N-th active object of that name, in the order dump lists them.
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
			{
				// An object's name may hold spaces (an enemy "Tainted Badger_0"); "right" after it is
				// the right mouse button.
				string name = parts.Length > 2 ? arg + " " + parts[2] : arg ?? "";
				bool right = name.EndsWith(" right");
				if (right)
					name = name.Substring(0, name.Length - " right".Length);
				GameObject go = Named(name);
				if (go == null)
					return NotFound(name, output);
				Click(go, right ? 1 : 0);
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
				Input.SimulateTyping(line.Substring(line.IndexOf(' ') + 1));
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

	/// <summary>A click on the object: on a UI object as the UI camera sends it; on a thing of the game
	/// world (outside the UI, on a layer of its own: an enemy's EnemyClickable ring, the Ground...) the
	/// mouse button (0 left, 1 right) is pressed where the main camera shows it, so the game's own
	/// raycast finds it.</summary>
	static void Click(GameObject go, int button)
	{
		if (go.layer != 0 && go.layer != LayerMask.NameToLayer("NGUI") && NGUITools.FindInParents<UIRoot>(go) == null && Camera.main != null)
		{
			Vector3 screen = Camera.main.WorldToScreenPoint(go.transform.position);
			Input.SimulateMouse(button, new Vector2(screen.x, screen.y));
		}
		else
			UICamera.SimulateClick(go);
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

	/// <summary>The screen: each active object, indented under its parent, with its label's text.</summary>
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
		text.Append(' ', depth * 2).Append(t.name);
		UILabel label = t.GetComponent<UILabel>();
		if (label != null && label.enabled)
			text.Append(" \"").Append(label.text).Append('"');
		text.Append('\n');
		for (int i = 0; i < t.childCount; i++)
			Write(t.GetChild(i), depth + 1, text);
	}
}
