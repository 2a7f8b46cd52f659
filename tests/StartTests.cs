// The start: its options, the first scene, and a player's commands read one a line.
using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void StartRunsToTheMainMenuAndTheCommandsDriveAndShowTheScreen()
	{
		Fresh.Start(() =>
		{
			World.Reset();
			// Parse turns the argument pairs into options; the API URL is a local address with no
			// fixture behind it.
			HostOptions options = HostOptions.Parse(new[] { "--data", UnityEngine.EngineLoop.DataFolder, "--api", "http://127.0.0.1:9/" });
			options.Apply();
			Program.Start(Program.FirstScene);
			var screen = new StringWriter();

			Program.Run(new StringReader("click PlayButton\nwait 5\ndump\nquit\ndump\n"), screen, options.StartFrames);

			string text = screen.ToString();
			Assert.StartsWith("scene scMainMenu\n", text);
			Assert.Contains("LogInButton", text);
			Assert.Contains("m_LoginButtonText \"PLAY THE GAME\"", text);
			// Exactly one line beginning with scene means only the dump before quit wrote the
			// screen; the dump after it added nothing.
			Assert.Equal(1, System.Text.RegularExpressions.Regex.Matches(text, "^scene ", System.Text.RegularExpressions.RegexOptions.Multiline).Count);
		});
	}

	[Fact]
	public void AnUnknownOptionIsRefused()
	{
		// Null is returned both for an option missing its value and for an option Parse does not
		// know.
		Assert.Null(HostOptions.Parse(new[] { "--data" }));
		Assert.Null(HostOptions.Parse(new[] { "--colour", "red" }));
	}
}
