// Stand-in for the Unity engine (UnityEngine.Debug): log lines go to the console (warnings and errors prefixed so they
// stand out) and to the callbacks registered through Application.RegisterLogCallback; lines drawn are ignored.
using System;

namespace UnityEngine
{
	public sealed class Debug
	{

		internal static void Write(LogType type, object message)
		{
			Write(type, message, string.Empty);
		}

		internal static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			string prefix;
			switch (type)
			{
				case LogType.Warning: prefix = "WARNING: "; break;
				case LogType.Error: prefix = "ERROR: "; break;
				case LogType.Assert: prefix = "ASSERT: "; break;
				case LogType.Exception: prefix = "EXCEPTION: "; break;
				default: prefix = string.Empty; break;
			}
			Console.WriteLine(prefix + text);
			Application.RaiseLog(text, stackTrace ?? string.Empty, type);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context object is ignored here. In Unity it only ties the console entry to that
		/// object in the editor.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }

		public static void LogException(Exception exception) { LogException(exception, null); }

		public static void LogException(Exception exception, Object context)
		{
			if (exception == null) { Write(LogType.Exception, "Null exception"); return; }
			Write(LogType.Exception, exception, exception.StackTrace);
		}

		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }

		/// <summary>
		/// Only prints a line. Unity pauses the editor here.
		/// </summary>
		public static void Break() { Console.WriteLine("Debug.Break"); }
	}
}
