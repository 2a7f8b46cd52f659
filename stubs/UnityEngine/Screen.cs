// Stand-in for the Unity engine (UnityEngine.Screen): a fixed 1024x768 window; nothing is shown.
namespace UnityEngine
{
	public sealed class Screen
	{
		static int s_Width = 1024;
		static int s_Height = 768;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static float dpi { get { return 96f; } }
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; } = -2;
		public static bool lockCursor { get; set; }
		public static bool showCursor { get; set; } = true;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width;
			s_Height = height;
			fullScreen = fullscreen;
		}
	}
}
