// Stand-in for the Unity engine (UnityEngine.RPCAttribute, Ping, AndroidJavaException): legacy networking and
// platform names that the code names outside platform-only blocks. No network traffic is made.
using System;

namespace UnityEngine
{
	// Marks a method callable by the engine's legacy networking; only a marker here.
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute
	{
	}

	// No ping is sent here: it is done at once and reports a failed ping (time -1).
	public sealed class Ping
	{
		public Ping(string address)
		{
			ip = address;
		}

		public string ip { get; private set; }
		public bool isDone { get { return true; } }
		public int time { get { return -1; } }
	}

	// Thrown by calls into Java on Android; nothing here calls Java.
	public sealed class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}
}
