// Stand-in for the Unity engine (UnityEngine.Time): time advances by a fixed step each frame (EngineLoop.Step), so a
// run is quick and repeatable.
namespace UnityEngine
{
	/// <summary>
	/// The engine loop sets these clock fields. fixedDeltaTime starts at the 1/30 s frame step
	/// rather than the engine's default of 0.02 s.
	/// </summary>
	public sealed class Time
	{
		internal const float FrameStep = 1f / 30f;

		internal static float s_Time;
		internal static float s_UnscaledTime;
		internal static float s_DeltaTime;
		internal static float s_UnscaledDeltaTime;
		internal static float s_FixedTime;
		internal static float s_Realtime;
		internal static float s_LevelLoadTime;
		internal static int s_FrameCount;
		internal static bool s_InFixedUpdate;
		static float s_TimeScale = 1f;
		static float s_FixedDeltaTime = FrameStep;

		public static float time { get { return s_InFixedUpdate ? s_FixedTime : s_Time; } }
		public static float deltaTime { get { return s_InFixedUpdate ? s_FixedDeltaTime : s_DeltaTime; } }
		public static float realtimeSinceStartup { get { return s_Realtime; } }
		public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }
		public static int frameCount { get { return s_FrameCount; } }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
		}

		public static float maximumDeltaTime { get; set; } = 1f / 3f;
	}
}
