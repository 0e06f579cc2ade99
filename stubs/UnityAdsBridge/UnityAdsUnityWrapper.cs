// Stand-in for the game's Java wrapper around the Unity Ads SDK (com.torralio.unityadsunitywrapper.UnityAdsUnityWrapper),
// reached through AndroidJavaClass: no placement is ever filled unless a test's own call makes it ready, and
// events reach the "UnityAdsUnityWrapper" object by message on a later frame, as the native side sends them.
using System.Collections.Generic;
using StandIns;

namespace com.torralio.unityadsunitywrapper
{
    public static class UnityAdsUnityWrapper
    {
        private const string ListenerObject = "UnityAdsUnityWrapper";
        /// <summary>The placement the no-argument calls mean.</summary>
        public const string DefaultPlacementId = "video";

        private static readonly HashSet<string> readyPlacements = new HashSet<string>();
        private static bool initialized;
        private static bool debugMode;

        /// <summary>For tests: the placement is filled, so it reports ready and can be shown (to its end) once.</summary>
        public static void MakeReadyForTest(string placementId)
        {
            readyPlacements.Add(placementId);
            if (initialized)
            {
                LaterCalls.SendLater(ListenerObject, "OnAdReady", placementId);
            }
        }

        public static bool AndroidUnityAdsIsSupported()
        {
            return true;
        }

        public static bool AndroidUnityAdsIsInitialized()
        {
            return initialized;
        }

        public static bool AndroidUnityAdsDebugMode()
        {
            return debugMode;
        }

        public static string AndroidUnityAdsGetVersion()
        {
            return "stand-in";
        }

        public static void AndroidUnityAdsInitialize(string gameId, bool testMode)
        {
            initialized = true;
            debugMode = testMode;
            foreach (string placementId in readyPlacements)
            {
                LaterCalls.SendLater(ListenerObject, "OnAdReady", placementId);
            }
        }

        public static bool AndroidUnityAdsIsReady(string placementId)
        {
            return initialized && readyPlacements.Contains(placementId);
        }

        /// <summary>Plays a ready placement to its end (it is used up); otherwise reports a show error.</summary>
        public static void AndroidUnityAdsShowAd(string placementId)
        {
            if (AndroidUnityAdsIsReady(placementId))
            {
                readyPlacements.Remove(placementId);
                LaterCalls.SendLater(ListenerObject, "OnAdStarted", placementId);
                LaterCalls.SendLater(ListenerObject, "OnAdFinished", placementId + "|COMPLETED");
                return;
            }
            LaterCalls.SendLater(ListenerObject, "OnAdError", "SHOW_ERROR: placement " + placementId + " is not ready");
            LaterCalls.SendLater(ListenerObject, "OnAdFinished", placementId + "|ERROR");
        }

        public static void AndroidUnityAdsSetDebugMode(bool testMode)
        {
            debugMode = testMode;
        }

        public static string AndroidUnityAdsGetPlacementState(string placementId)
        {
            if (!initialized)
            {
                return "NotAvailable";
            }
            return readyPlacements.Contains(placementId) ? "Ready" : "NoFill";
        }

        public static string AndroidUnityAdsGetPlacementState()
        {
            return AndroidUnityAdsGetPlacementState(DefaultPlacementId);
        }
    }
}
