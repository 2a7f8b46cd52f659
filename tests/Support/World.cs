// Test helper: drives the engine stand-in's one static world, as the start does.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class World
{
	/// <summary>A fresh data folder and no objects left from an earlier test.</summary>
	public static void Reset()
	{
		foreach (GameObject go in EngineLoop.AllGameObjects().Where(g => g.transform.parent == null).ToList())
			UnityEngine.Object.DestroyImmediate(go);
		FreshStatics();
		string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		EngineLoop.DataFolder = data;
		EngineLoop.ResourcesFolder = Path.Combine(HostOptions.ProjectFolder, "Resources");
		EngineLoop.SceneBuilder = SceneTable.Build;
		EngineLoop.PrefabBuilder = SceneTable.BuildPrefab;
		EngineLoop.QuitRequested = false;
	}

	/// <summary>The game's per-run statics that a new program start has fresh and that the game
	/// itself never clears: back to their initial values.</summary>
	static void FreshStatics()
	{
		foreach (string name in new[] { "PersistentPlayerData.m_Initialised" })
		{
			string[] parts = name.Split('.');
			FieldInfo f = typeof(CorePersistent).Assembly.GetType(parts[0]).GetField(parts[1], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		}
	}

	/// <summary>Runs frames until the condition holds (false after maxFrames, or after the
	/// wall-clock limit when frames wait on a real server).</summary>
	public static bool StepUntil(Func<bool> condition, int maxFrames = 3000, int maxSeconds = 30)
	{
		var clock = Stopwatch.StartNew();
		for (int i = 0; i < maxFrames && clock.Elapsed.TotalSeconds < maxSeconds; i++)
		{
			if (condition())
				return true;
			EngineLoop.Step();
			Thread.Sleep(i % 10 == 0 ? 1 : 0);
		}
		return condition();
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			EngineLoop.Step();
	}
}
