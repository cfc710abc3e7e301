// Stand-in for Unity's UnityEngine.Time: the player loop's clock, with a fixed frame length so runs repeat.
namespace UnityEngine
{
    public class Time
    {
        public static float time { get { return (float)(EngineCore.s_InFixedTimeStep ? EngineCore.s_FixedTime : EngineCore.s_Time); } }
        public static float deltaTime { get { return EngineCore.s_InFixedTimeStep ? EngineCore.s_FixedDeltaTime : EngineCore.s_DeltaTime; } }
        public static float timeSinceLevelLoad { get { return (float)(EngineCore.s_Time - EngineCore.s_LevelLoadTime); } }
        /// <summary>
        /// Inside a fixed step this still gives the frame's unscaled time; in Unity, it gives the
        /// fixed step's unscaled time there.
        /// </summary>
        public static float unscaledTime { get { return (float)EngineCore.s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return EngineCore.s_UnscaledDeltaTime; } }
        public static float fixedTime { get { return (float)EngineCore.s_FixedTime; } }
        public static int frameCount { get { return EngineCore.s_FrameCount; } }

        // Derived from the frame count, so that runs repeat.
        public static float realtimeSinceStartup { get { return EngineCore.s_FrameCount * EngineCore.FrameDeltaTime; } }

        public static float fixedDeltaTime
        {
            get { return EngineCore.s_FixedDeltaTime; }
            set { EngineCore.s_FixedDeltaTime = value < 0.0001f ? 0.0001f : value; }
        }

        public static float timeScale
        {
            get { return EngineCore.s_TimeScale; }
            set
            {
                if (value < 0f || value > 100f)
                {
                    Debug.LogError("Time.timeScale is out of range. The value must be between 0.0 and 100.");
                    return;
                }
                EngineCore.s_TimeScale = value;
            }
        }
    }
}
