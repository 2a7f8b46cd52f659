// The start: does the engine's part. It builds the scene the game starts with (scPrePreMainMenu),
// runs frames on the engine stand-in, and reads a player's commands from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public const string FirstScene = "scPrePreMainMenu";

	public static int Main(string[] args)
	{
		var options = HostOptions.Parse(args);
		if (options == null)
		{
			Console.Error.WriteLine(HostOptions.Usage);
			return 2;
		}
		options.Apply();
		Start(FirstScene);
		Run(Console.In, Console.Out, options.StartFrames);
		return 0;
	}

	/// <summary>Builds the first scene as the engine does at launch.</summary>
	public static void Start(string scene)
	{
		EngineLoop.SceneBuilder = SceneTable.Build;
		EngineLoop.PrefabBuilder = SceneTable.BuildPrefab;
		SceneManagerStart(scene);
	}

	static void SceneManagerStart(string scene)
	{
		Application.LoadLevel(scene);
		EngineLoop.Step();
	}

	/// <summary>Runs the start frames, then one command a line until quit or end of input.</summary>
	public static void Run(TextReader input, TextWriter output, int startFrames)
	{
		Frames(startFrames);
		string line;
		while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			if (!Commands.Do(line, output))
				break;
		}
	}

	/// <summary>Runs frames as fast as they go, but while a request is out on the network a frame
	/// takes its 1/30 s of real time, so answers come in the game time they would take.</summary>
	public static void Frames(int count)
	{
		for (int i = 0; i < count && !EngineLoop.QuitRequested; i++)
		{
			EngineLoop.Step();
			if (WWW.InFlight > 0)
				System.Threading.Thread.Sleep(33);
		}
	}
}
