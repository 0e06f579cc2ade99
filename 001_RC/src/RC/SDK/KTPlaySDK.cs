/*
 * Exposes KTPlay to the rest of the game through static calls that do nothing or return false
 * until the KTPlayManager singleton is initialized, and creates that singleton from a serialized
 * prefab reference.
 */
using System;
using UnityEngine;

namespace RC.SDK
{
    public class KTPlaySDK : BaseSDK
    {
        [SerializeField] private KTPlayManager ktPlayManager;

        public override void Init()
        {
            // WasInit becomes true only when this call performed the setup; with no prefab
            // assigned or a manager already initialized elsewhere, it stays false.
            if (!WasInit)
            {
                if (ktPlayManager != null)
                {
                    if (!KTPlayManager.WasInit)
                    {
                        KTPlayManager.Init(ktPlayManager);
                        
                        WasInit = true;
                    }
                }
            }
        }

        /// <summary>
        /// Raised by KTPlayManager on availability and activity changes; the empty default delegate
        /// lets them be invoked with no subscribers and no null check.
        /// </summary>
        public static System.Action<bool> isEnableEvent = delegate { };
        public static System.Action<bool> isActivityEnableEvent = delegate { };

        public static bool ActivityStatus
        {
            get
            {
                if (KTPlayManager.WasInit)
                {
                    return KTPlayManager.Instance.ActivityStatus;
                }
                return false;
            }
        }

        public static bool IsKTPlayEnabled()
        {
            if (KTPlayManager.WasInit)
            {
                return KTPlayManager.Instance.IsEnabled();
            }
            return false;
        }

        public static void Show()
        {
            if (KTPlayManager.WasInit)
            {
                KTPlayManager.Instance.Show();
            }
        }

        public static void SetNotificationEnabled(bool state)
        {
            if (KTPlayManager.WasInit)
            {
                KTPlayManager.Instance.SetNotificationEnabled(state);
            }
        }

        [HideInInspector]
        public static readonly string AppKey = @"YOUR_KTPLAY_APP_KEY";
        [HideInInspector]
        public static readonly string AppSecret = @"YOUR_KTPLAY_APP_SECRET";
	}
}
