// Stand-in for the Unity engine (UnityEngine.Profiling.Profiler): the managed memory figures come from the .NET garbage
// collector (heap reserved, bytes in use).
namespace UnityEngine.Profiling
{
	public sealed class Profiler
	{
		public static long GetMonoHeapSize()
		{
			return System.Math.Max(System.GC.GetGCMemoryInfo().HeapSizeBytes, System.GC.GetTotalMemory(false));
		}

		public static long GetMonoUsedSize()
		{
			return System.GC.GetTotalMemory(false);
		}
	}
}
