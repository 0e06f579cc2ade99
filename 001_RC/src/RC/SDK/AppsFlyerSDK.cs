/*
 * Scene component that starts the AppsFlyer manager from a serialized prefab reference. Its static
 * SendEvent overloads forward to the manager only after the manager has initialised, so events
 * sent earlier are dropped. EventName members reach AppsFlyer by their names through ToString, so
 * renaming a member changes the reported event.
 */
using UnityEngine;

namespace RC.SDK
{
    public class AppsFlyerSDK : BaseSDK
    {
        [SerializeField]
        private AppsFlyerManager appsFlyerManager;
        [HideInInspector]
        public const string AppsFlyerKey = "YOUR_APPSFLYER_DEV_KEY";
        [HideInInspector]
        public const string AppID = "YOUR_APPSFLYER_APP_ID";

        public enum EventName
        {
            completed_runs_1,
            completed_runs_7,
            completed_runs_30,
            completed_mercury,
            completed_venus,
            completed_earth,
            completed_IAP,
            completed_daily_1,
            completed_daily_3,
            completed_daily_7,
        }

        public override void Init()
        {
            // Proceeds only when this component has not initialised, a prefab is assigned and no
            // manager exists yet. Otherwise nothing happens and no failure is logged.
            if (!WasInit && appsFlyerManager != null && !AppsFlyerManager.WasInit)
            {
                AppsFlyerManager.Init(appsFlyerManager);
                WasInit = true;
            }
        }

        public static void SendEvent(EventName eventName)
        {
            SendEvent(eventName, string.Empty);
        }

        public static void SendEvent(EventName eventName, object eventData)
        {
            if (AppsFlyerManager.WasInit)
                AppsFlyerManager.Instance.SendEvent(eventName, eventData);
        }

        public static void SendEvent(EventName eventName, string currencyCode, string eventData)
        {
            if (AppsFlyerManager.WasInit)
                AppsFlyerManager.Instance.SendEvent(eventName, currencyCode, eventData);
        }
    }
}
