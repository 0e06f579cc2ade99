// Stand-in for the TouchScript input library (TouchScript, TouchScript.Gestures, TouchScript.Events): pan and flick gestures, written for this project's build.
using System;
using UnityEngine;
using TouchScript.Events;
using TouchScript.Gestures;

namespace TouchScript.Events
{
    public class GestureStateChangeEventArgs : EventArgs
    {
        public Gesture.GestureState State { get; private set; }
    }
}

namespace TouchScript.Gestures
{
    /// <summary>
    /// A gesture recognised from touches. There are no touches headless, so StateChanged never fires.
    /// </summary>
    public abstract class Gesture : MonoBehaviour
    {
        public enum GestureState
        {
            Changed,
            Ended,
        }

        public event EventHandler<GestureStateChangeEventArgs> StateChanged;
    }

    /// <summary>A drag: Changed once per move with that move's delta, then Ended.</summary>
    public class PanGesture : Gesture
    {
        public Vector3 LocalDeltaPosition { get; private set; }
    }

    /// <summary>A quick swipe: recognised at once (Ended) with the swipe's screen vector and time.</summary>
    public class FlickGesture : Gesture
    {
        public Vector2 ScreenFlickVector { get; private set; }
        public float ScreenFlickTime { get; private set; }
    }
}
