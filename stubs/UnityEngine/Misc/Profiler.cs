// Stand-in for UnityEngine.Profiler: memory figures come from the .NET garbage collector (Unity engine replacement for running the game outside Unity).
using System;

namespace UnityEngine
{
    public static class Profiler
    {
        static uint Clamp(long bytes)
        {
            return bytes < 0 ? 0u : (bytes > uint.MaxValue ? uint.MaxValue : (uint)bytes);
        }

        public static uint GetTotalAllocatedMemory()
        {
            return Clamp(GC.GetTotalMemory(false));
        }
    }
}
