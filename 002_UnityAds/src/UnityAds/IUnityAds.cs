/*
 * Defines the abstract ad service that platform classes implement. Callers check support,
 * initialization, version and placement state, call Initialize and then ShowAd, and subscribe to
 * the five events to learn when ads become ready, start, finish, fail or are clicked. C# lets only
 * the declaring class invoke an event, so subclasses report through the protected Raise methods.
 */
using System;
using UnityEngine;

namespace UnityAds
{
    public abstract class IUnityAds
    {
        public enum PlacementState
        {
            Ready,
            NotAvailable,
            Disabled,
            Waiting,
            NoFill
        }

        public enum AdFinishState
        {
            Error,
            Skipped,
            Completed
        }

        public enum ShowResult
        {
            Failed,
            Skipped,
            Finished
        }

        public delegate void AdReadyCallback(string placementId);
        public delegate void AdErrorCallback(string message);
        public delegate void AdStartedCallback(string placementId);
        public delegate void AdFinishedCallback(string placementId, bool shown);
        public delegate void AdClickedCallback(string placementId);

        /// <summary>
        /// Each event starts with a no-op handler, so the Raise methods can invoke it without a
        /// null check even before anyone subscribes.
        /// </summary>
        public event AdReadyCallback AdReady = delegate (string a) { };
        public event AdErrorCallback AdError = delegate (string a) { };
        public event AdStartedCallback AdStarted = delegate (string a) { };
        public event AdFinishedCallback AdFinished = delegate (string a, bool b) { };
        public event AdClickedCallback AdClicked = delegate (string a) { };

        protected void RaiseAdReady(string placementId)
        {
            AdReady(placementId);
        }

        protected void RaiseAdError(string message)
        {
            AdError(message);
        }

        protected void RaiseAdStarted(string placementId)
        {
            AdStarted(placementId);
        }

        /// <summary>
        /// shown is the only outcome detail passed on; the finish states in the enums above are not
        /// carried by this event.
        /// </summary>
        protected void RaiseAdFinished(string placementId, bool shown)
        {
            AdFinished(placementId, shown);
        }

        protected void RaiseAdClicked(string placementId)
        {
            AdClicked(placementId);
        }

        public abstract bool IsSupported { get; }

        public abstract bool IsInitialized { get; }

        public abstract string Version { get; }

        public abstract void Initialize(string gameId, bool testMode);

        public abstract bool IsReady(string placementId);

        public abstract void ShowAd(string placementId);

        public abstract bool DebugMode { get; }

        public abstract void SetDebugMode(bool testMode);

        public abstract PlacementState GetPlacementState(string placementId);

        public abstract PlacementState GetPlacementState();
    }
}
