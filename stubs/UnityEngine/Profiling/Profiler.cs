// Stand-in for Unity's UnityEngine.Profiling.Profiler: memory sizes from what the stand-in holds.
using System;

namespace UnityEngine.Profiling
{
    public sealed class Profiler
    {
        // The memory the stand-in's own process has allocated.
        public static long GetTotalAllocatedMemoryLong() { return GC.GetTotalMemory(false); }

        public static long GetRuntimeMemorySizeLong(Object o)
        {
            if (o is Texture2D t)
                return (long)t.width * t.height * 4;
            if (o is TextAsset text)
                return text.bytes.Length;
            return 0;
        }
    }
}
