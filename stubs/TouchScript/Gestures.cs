// Stand-in for the TouchScript input library (TouchScript, TouchScript.Gestures, TouchScript.Events): pan and flick gestures, written for this project's build.
using System;
using UnityEngine;
using TouchScript.Events;
using TouchScript.Gestures;

namespace TouchScript.Events
{
    public class GestureStateChangeEventArgs : EventArgs
    {
        public GestureStateChangeEventArgs(Gesture.GestureState state, Gesture.GestureState previousState)
        {
            State = state;
            PreviousState = previousState;
        }

        public Gesture.GestureState State { get; private set; }
        public Gesture.GestureState PreviousState { get; private set; }
    }
}

namespace TouchScript.Gestures
{
    /// <summary>
    /// A gesture recognised from touches. There are no touches headless: the Simulate methods of the
    /// gestures move them through their states, raising StateChanged with the gesture as sender.
    /// </summary>
    public abstract class Gesture : MonoBehaviour
    {
        public enum GestureState
        {
            Possible,
            Began,
            Changed,
            Ended,
            Cancelled,
            Failed,
            Recognized = Ended,
        }

        private GestureState state = GestureState.Possible;

        public event EventHandler<GestureStateChangeEventArgs> StateChanged;

        public GestureState State
        {
            get { return state; }
        }

        public GestureState PreviousState { get; private set; }

        protected void SetState(GestureState value)
        {
            PreviousState = state;
            state = value;
            if (StateChanged != null)
                StateChanged(this, new GestureStateChangeEventArgs(state, PreviousState));
            if (state == GestureState.Ended || state == GestureState.Cancelled || state == GestureState.Failed)
                state = GestureState.Possible;
        }
    }

    /// <summary>A drag: Began, then Changed once per move with that move's delta, then Ended.</summary>
    public class PanGesture : Gesture
    {
        public Vector3 LocalDeltaPosition { get; private set; }
        public Vector3 WorldDeltaPosition { get; private set; }

        public void SimulateBegin()
        {
            LocalDeltaPosition = Vector3.zero;
            WorldDeltaPosition = Vector3.zero;
            SetState(GestureState.Began);
        }

        /// <summary>One move of the drag; begins the pan first when it has not begun.</summary>
        public void SimulateMove(Vector3 localDelta)
        {
            if (State != GestureState.Began && State != GestureState.Changed)
                SimulateBegin();
            LocalDeltaPosition = localDelta;
            WorldDeltaPosition = localDelta;
            SetState(GestureState.Changed);
        }

        public void SimulateEnd()
        {
            LocalDeltaPosition = Vector3.zero;
            WorldDeltaPosition = Vector3.zero;
            SetState(GestureState.Ended);
        }

        /// <summary>A whole drag: begin, one move per delta, end.</summary>
        public void SimulatePan(params Vector3[] localDeltas)
        {
            SimulateBegin();
            foreach (Vector3 delta in localDeltas)
                SimulateMove(delta);
            SimulateEnd();
        }
    }

    /// <summary>A quick swipe: recognised at once (Ended) with the swipe's screen vector and time.</summary>
    public class FlickGesture : Gesture
    {
        public Vector2 ScreenFlickVector { get; private set; }
        public float ScreenFlickTime { get; private set; }

        public void SimulateFlick(Vector2 screenVector, float time)
        {
            ScreenFlickVector = screenVector;
            ScreenFlickTime = time;
            SetState(GestureState.Ended);
        }
    }
}
