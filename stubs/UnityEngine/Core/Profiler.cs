// Stand-in for UnityEngine.Profiling.Profiler (Unity engine): memory figures from the .NET garbage
// collector (the "mono" heap) and the process.
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetMonoUsedSizeLong()
        {
            return GC.GetTotalMemory(false);
        }

        public static long GetMonoHeapSizeLong()
        {
            return Math.Max(GC.GetTotalMemory(false), GC.GetGCMemoryInfo().HeapSizeBytes);
        }

        public static long GetTotalAllocatedMemoryLong()
        {
            return Environment.WorkingSet;
        }

        public static long GetTotalReservedMemoryLong()
        {
            using (var process = System.Diagnostics.Process.GetCurrentProcess())
            {
                return Math.Max(Environment.WorkingSet, process.PrivateMemorySize64);
            }
        }
    }
}
