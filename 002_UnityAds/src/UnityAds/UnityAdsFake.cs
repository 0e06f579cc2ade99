/*
 * Stands in for the ad service without any platform code: it reports support and readiness, keeps
 * the game id and test flag in memory, and completes every ad at once.
 */
using System;
using UnityEngine;


namespace UnityAds
{
    public class UnityAdsFake : IUnityAds
    {
        private bool testMode;
        private string gameId = string.Empty;

        public UnityAdsFake() { }

        public override bool IsSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IsInitialized
        {
            get
            {
                // True once Initialize has stored a non-empty id; Initialize("", …) leaves it
                // false, and a null id makes this Equals call throw.
                return !gameId.Equals(string.Empty);
            }
        }

        public override bool DebugMode
        {
            get
            {
                return testMode;
            }
        }

        public override string Version
        {
            get
            {
                return "fake";
            }
        }

        public override void Initialize(string gameId, bool testMode)
        {
            this.gameId = gameId;
            this.testMode = testMode;
        }

        public override bool IsReady(string placementId)
        {
            return true;
        }

        public override void ShowAd(string placementId)
        {

            // Raises started and then finished synchronously with shown true, so handlers run
            // before ShowAd returns.
            RaiseAdStarted(placementId);
            RaiseAdFinished(placementId, true);
        }

        public override void SetDebugMode(bool testMode)
        {
            this.testMode = testMode;
        }

        public override IUnityAds.PlacementState GetPlacementState(string placementId)
        {
            // Always Disabled, even though IsReady reports true.
            return IUnityAds.PlacementState.Disabled;
        }

        public override IUnityAds.PlacementState GetPlacementState()
        {
            return IUnityAds.PlacementState.Disabled;
        }
    }
}
