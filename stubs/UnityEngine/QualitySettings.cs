// Stand-in for the Unity engine (UnityEngine.QualitySettings, QualityLevel, RenderSettings, SleepTimeout, Cursor): the
// settings are kept in memory so the code reads back what it set; nothing is drawn with them.
namespace UnityEngine
{
	// The engine's old quality enum (the index of a level in QualitySettings.names).
	public enum QualityLevel
	{
		Fastest = 0,
		Fast = 1,
		Simple = 2,
		Good = 3,
		Beautiful = 4,
		Fantastic = 5
	}

	public sealed class QualitySettings : Object
	{
		static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

		public static string[] names { get { return (string[])s_Names.Clone(); } }

		public static QualityLevel currentLevel { get; set; } = QualityLevel.Good;
	}

	public sealed class RenderSettings : Object
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity { get; set; } = 0.01f;
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static Material skybox { get; set; }
	}

	// Values for Screen.sleepTimeout.
	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public class Cursor
	{
		public static bool visible { get; set; } = true;
	}
}
