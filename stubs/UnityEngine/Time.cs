// Stand-in for the Unity engine's Time (frame clock driven by EngineHost), written for this project's build.

namespace UnityEngine
{
    public static class Time
    {
        internal static bool inFixedStep;
        private static float timeScaleValue = 1f;

        // The clock adds up in double so that long runs keep their precision.
        internal static double timeValue;

        public static float time
        {
            get { return (float)timeValue; }
        }

        public static int frameCount { get; internal set; }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : EngineHost.FrameTime * timeScaleValue; }
        }

        public static float unscaledDeltaTime
        {
            get { return EngineHost.FrameTime; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get { return timeScaleValue; }
            set { timeScaleValue = value < 0f ? 0f : value; }
        }

        internal static void ResetClock()
        {
            timeValue = 0.0;
            frameCount = 0;
            inFixedStep = false;
            timeScaleValue = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
