// Test helper: starts the game server stand-in (stubs/GameServer, built with the tests) as a separate process on a
// free loopback port with a fresh data folder, waits until it answers, and stops it when the tests are done.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

public sealed class GameServerFixture : IDisposable
{
	readonly Process m_Process;
	readonly string m_DataFolder;

	/// <summary>The API address, as the start's --api setting gives it (ends in '/').</summary>
	public readonly string Url;

	public GameServerFixture()
	{
		// The tests' own build configuration (tests/bin/CONFIG/net10.0/) is the one the server was built in.
		DirectoryInfo testsOutput = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
		string dll = Path.Combine(HostOptions.ProjectFolder, "stubs", "GameServer", "bin", testsOutput.Parent.Name, testsOutput.Name, "GameServer.dll");
		if (!File.Exists(dll))
			throw new FileNotFoundException("The game server stand-in is not built", dll);

		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();

		m_DataFolder = Path.Combine(Path.GetTempPath(), "game-server-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(m_DataFolder);
		Url = "http://127.0.0.1:" + port + "/";

		var start = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
		foreach (string arg in new[] { dll, "--port", port.ToString(), "--data", m_DataFolder })
			start.ArgumentList.Add(arg);
		m_Process = Process.Start(start);
		m_Process.OutputDataReceived += (s, e) => { };
		m_Process.ErrorDataReceived += (s, e) => { };
		m_Process.BeginOutputReadLine();
		m_Process.BeginErrorReadLine();

		using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) })
		{
			var clock = Stopwatch.StartNew();
			while (true)
			{
				if (m_Process.HasExited)
					throw new InvalidOperationException("The game server stand-in exited with code " + m_Process.ExitCode);
				try
				{
					if (client.GetAsync(Url + "api/server-time.json").Result.IsSuccessStatusCode)
						break;
				}
				catch (AggregateException) { }
				if (clock.Elapsed.TotalSeconds > 60)
				{
					Dispose();
					throw new TimeoutException("The game server stand-in did not answer on " + Url);
				}
				Thread.Sleep(100);
			}
		}
	}

	/// <summary>The server goes down (as one stopped in the middle of a play); Dispose still clears it away.</summary>
	public void Stop()
	{
		if (!m_Process.HasExited)
		{
			m_Process.Kill(true);
			m_Process.WaitForExit(10000);
		}
	}

	public void Dispose()
	{
		Stop();
		m_Process.Dispose();
		try { Directory.Delete(m_DataFolder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
	}
}
