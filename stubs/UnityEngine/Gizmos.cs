// Stand-in for the Unity engine's Gizmos and TextAnchor: editor drawing that this build keeps as no-ops, written for this project's build.
using System;

namespace UnityEngine
{
    public sealed class Gizmos
    {
        public static Color color { get; set; }

        static Gizmos()
        {
            color = Color.white;
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        LowerLeft = 6,
        LowerRight = 8
    }
}
