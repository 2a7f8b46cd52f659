// The start's settings: the data folder and the addresses of the game's web API and download server.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class HostOptions
{
	public const string Usage = "usage: dotnet run --project host -- [--data DIR] [--api URL] [--download URL] [--resources DIR] [--frames N] < commands.txt";

	public string DataFolder = Path.Combine(Path.GetTempPath(), "game-data");
	public string ApiUrl = "http://localhost:5080/";
	public string DownloadUrl = "http://localhost:5080/downloads";
	public string ResourcesFolder = Path.Combine(ProjectFolder, "Resources");
	public int StartFrames = 400;

	/// <summary>The API address set in the first scene's CorePersistent (an inspector setting).</summary>
	public static string CurrentApiUrl;

	public static HostOptions Parse(string[] args)
	{
		var o = new HostOptions();
		for (int i = 0; i < args.Length; i++)
		{
			string value = i + 1 < args.Length ? args[i + 1] : null;
			switch (args[i])
			{
				case "--data": o.DataFolder = value; break;
				case "--api": o.ApiUrl = value; break;
				case "--download": o.DownloadUrl = value; break;
				case "--resources": o.ResourcesFolder = value; break;
				case "--frames": o.StartFrames = int.Parse(value); break;
				default: return null;
			}
			if (value == null)
				return null;
			i++;
		}
		return o;
	}

	public void Apply()
	{
		Directory.CreateDirectory(DataFolder);
		EngineLoop.DataFolder = Path.GetFullPath(DataFolder);
		EngineLoop.ResourcesFolder = ResourcesFolder;
		CurrentApiUrl = ApiUrl;
		// The code picks its download base from fixed names; each is pointed at the download setting.
		foreach (string name in new[] { Constants.DOWNLOAD_LIVE_URL, Constants.DOWNLOAD_QA_URL, Constants.DOWNLOAD_DEV_URL, "http://game-downloads.example" })
			WWW.HostMap[name] = DownloadUrl.TrimEnd('/');
	}

	/// <summary>The project's folder (the one holding Game.csproj), found from the program's own.</summary>
	public static readonly string ProjectFolder = FindProject();

	static string FindProject()
	{
		for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
			if (File.Exists(Path.Combine(dir.FullName, "Game.csproj")))
				return dir.FullName;
		return Directory.GetCurrentDirectory();
	}
}
