// Stand-in for the Unity engine (UnityEngine.Screen): a fixed 1024x768 window; nothing is shown.
namespace UnityEngine
{
	public sealed class Screen
	{
		static int s_Width = 1024;
		static int s_Height = 768;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static int sleepTimeout { get; set; } = -2;
		public static bool lockCursor { get; set; }

	}
}
