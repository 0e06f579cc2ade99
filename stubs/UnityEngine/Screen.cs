// Stand-in for the Unity engine's Screen, SleepTimeout and the screen orientation enums (a 1280x720 landscape screen unless set), written for this project's build.
using System;

namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown = 0,
        LandscapeLeft = 3
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class Screen
    {
        private static int s_Width = 1280;
        private static int s_Height = 720;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static float dpi { get; set; }
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
        public static ScreenOrientation orientation { get; set; }

        static Screen()
        {
            dpi = 160f;
            fullScreen = true;
            sleepTimeout = SleepTimeout.SystemSetting;
            orientation = ScreenOrientation.LandscapeLeft;
        }
    }
}
