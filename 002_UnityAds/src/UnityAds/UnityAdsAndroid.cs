/*
 * Bridges the ad service to a Java class on Android. Queries and commands go out as static JNI
 * calls through a short-lived AndroidJavaClass. Results come back as string messages to a listener
 * component that Initialize creates; its events feed the private handlers here, which convert the
 * strings and re-raise the base-class events. Initialize must run before any callbacks can arrive,
 * since only it creates and wires the listener.
 */
using System;
using UnityEngine;

namespace UnityAds
{
    public class UnityAdsAndroid : IUnityAds
    {
        /// <summary>
        /// Set only by Initialize; holds the component whose events drive the private On handlers
        /// below.
        /// </summary>
        private UnityAdsAndroidListner adListner;
        private static readonly string androidUnityAdsClassName = "com.torralio.unityadsunitywrapper.UnityAdsUnityWrapper";

        public UnityAdsAndroid() { }

        public override bool IsSupported
        {
            get
            {
                bool go = false;

                // Each query creates and disposes its own AndroidJavaClass, so no Java reference
                // is kept between calls.
                using (AndroidJavaClass adXClass = new AndroidJavaClass(androidUnityAdsClassName))
                {
                    go = adXClass.CallStatic<bool>("AndroidUnityAdsIsSupported");
                }

                return go;
            }
        }

        public override bool IsInitialized
        {
            get
            {
                bool go = false;
                using (AndroidJavaClass aa = new AndroidJavaClass(androidUnityAdsClassName))
                {
                    go = aa.CallStatic<bool>("AndroidUnityAdsIsInitialized");
                }

                return go;
            }
        }

        public override bool DebugMode
        {
            get
            {
                bool go = false;
                using (AndroidJavaClass aa = new AndroidJavaClass(androidUnityAdsClassName))
                {
                    go = aa.CallStatic<bool>("AndroidUnityAdsDebugMode");
                }
                return go;
            }
        }

        public override string Version
        {
            get
            {
                string go = string.Empty;
                using (AndroidJavaClass aa = new AndroidJavaClass(androidUnityAdsClassName))
                {
                    go = aa.CallStatic<string>("AndroidUnityAdsGetVersion");
                }
                return go;
            }
        }

        /// <summary>
        /// These handlers run when the listener raises its events; they log and forward unchanged,
        /// except OnAdFinished, which decodes its message.
        /// </summary>
        private void OnAdReady(string placementId)
        {
            Debug.Log("UnityAdsAndroid.OnAdReady");
            RaiseAdReady(placementId);
        }

        private void OnAdError(string message)
        {
            Debug.Log("UnityAdsAndroid.OnAdError");
            RaiseAdError(message);
        }

        private void OnAdStarted(string placementId)
        {
            Debug.Log("UnityAdsAndroid.OnAdStarted");
            RaiseAdStarted(placementId);
        }

        /// <summary>
        /// The message packs placement and finish state as "placementId|state". For
        /// "video|COMPLETED" the split gives ["video", "COMPLETED"] and shown is true, and
        /// "video|Skipped" gives false. A message with no pipe leaves the state empty, so shown is
        /// false and the whole message becomes the placement id.
        /// </summary>
        private void OnAdFinished(string message)
        {
            Debug.Log("UnityAdsAndroid.OnAdFinished");
            string[] showResult = (message.Split('|'));
            string placementId = String.Empty;
            string adFinishState = String.Empty;
            if (showResult.Length > 0)
            {
                placementId = showResult[0];
            }
            if (showResult.Length > 1)
            {
                adFinishState = showResult[1];
            }
            // Both sides are upper-cased, so any casing of Completed counts; Error, Skipped or
            // anything else becomes false.
            bool shown = IUnityAds.AdFinishState.Completed.ToString().ToUpper().Equals(adFinishState.ToUpper());
            RaiseAdFinished(placementId, shown);
        }

        private void OnAdClicked(string placementId)
        {
            Debug.Log("UnityAdsAndroid.OnAdClicked");
            RaiseAdClicked(placementId);
        }

        public override void Initialize(string gameId, bool testMode)
        {
            Debug.Log("UnityAdsAndroid.Initialize");
            // Every call creates another listener object and subscribes again, so initializing
            // twice would deliver each callback twice.
            GameObject adListnerObject = new GameObject("UnityAdsUnityWrapper");
            adListner = adListnerObject.AddComponent<UnityAdsAndroidListner>();
            adListner.AdReady += OnAdReady;
            adListner.AdError += OnAdError;
            adListner.AdStarted += OnAdStarted;
            adListner.AdFinished += OnAdFinished;
            adListner.AdClicked += OnAdClicked;

            // Without this the listener would be destroyed on the next scene load and later
            // callbacks would have nowhere to go.
            GameObject.DontDestroyOnLoad(adListnerObject);

            // The listener is wired first, so the handlers are in place before the Java side is
            // initialized.
            using (AndroidJavaClass adXClass = new AndroidJavaClass(androidUnityAdsClassName))
            {
                adXClass.CallStatic("AndroidUnityAdsInitialize", gameId, testMode);
            }
        }

        /// <summary>
        /// Asks the Java side on every call; nothing is cached here.
        /// </summary>
        public override bool IsReady(string placementId)
        {
            Debug.Log("UnityAdsAndroid.IsReady");
            bool go = false;
            using (AndroidJavaClass aa = new AndroidJavaClass(androidUnityAdsClassName))
            {
                go = aa.CallStatic<bool>("AndroidUnityAdsIsReady", placementId);
            }
            return go;
        }

        public override void ShowAd(string placementId)
        {
            Debug.Log("UnityAdsAndroid.ShowAd");
            using (AndroidJavaClass aa = new AndroidJavaClass(androidUnityAdsClassName))
            {
                aa.CallStatic("AndroidUnityAdsShowAd", placementId);
            }
        }

        public override void SetDebugMode(bool testMode)
        {
            Debug.Log("UnityAdsAndroid.SetDebugMode");
            using (AndroidJavaClass adXClass = new AndroidJavaClass(androidUnityAdsClassName))
            {
                adXClass.CallStatic("AndroidUnityAdsSetDebugMode", testMode);
            }
        }

        public override IUnityAds.PlacementState GetPlacementState(string placementId)
        {
            Debug.Log("UnityAdsAndroid.GetPlacementState");
            string go = string.Empty;
            // Disabled is the fallback returned when the Java string cannot be parsed.
            IUnityAds.PlacementState state = IUnityAds.PlacementState.Disabled;
            using (AndroidJavaClass adXClass = new AndroidJavaClass(androidUnityAdsClassName))
            {
                go = adXClass.CallStatic<string>("AndroidUnityAdsGetPlacementState", placementId);
            }

            // Enum.Parse here is case-sensitive and throws on null, empty or unknown names. For
            // example, "READY" or null is logged and Disabled is returned, while "Ready" maps to
            // PlacementState.Ready.
            try
            {
                state = (IUnityAds.PlacementState)Enum.Parse(typeof(IUnityAds.PlacementState), go);
                if (Enum.IsDefined(typeof(PlacementState), state))
                {
                    return state;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }

            return state;
        }

        /// <summary>
        /// Same conversion as the overload above, but asks the Java side without naming a
        /// placement.
        /// </summary>
        public override IUnityAds.PlacementState GetPlacementState()
        {
            Debug.Log("UnityAdsAndroid.GetPlacementState");
            string go = string.Empty;
            IUnityAds.PlacementState state = IUnityAds.PlacementState.Disabled;
            using (AndroidJavaClass adXClass = new AndroidJavaClass(androidUnityAdsClassName))
            {
                go = adXClass.CallStatic<string>("AndroidUnityAdsGetPlacementState");
            }

            try
            {
                state = (IUnityAds.PlacementState)Enum.Parse(typeof(IUnityAds.PlacementState), go);
                if (Enum.IsDefined(typeof(PlacementState), state))
                {
                    return state;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }

            return state;
        }
    }
}
