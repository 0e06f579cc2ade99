/*
 * Wraps a serialized MobMediationManager in a BaseSDK component and exposes static helpers for
 * querying and showing interstitial and rewarded ads. Init hands the assigned manager to the
 * manager's own static Init once, and the helpers all go through MobMediationManager.Instance.
 * Each helper first checks MobMediationManager.WasInit, so before that manager is initialized,
 * queries return false or an empty string and show calls do nothing. The ad callback delegates are
 * static, so all instances share one set of subscribers.
 */
using UnityEngine;

namespace RC.SDK
{
    public class MobMediationSDK : BaseSDK
    {
        /// <summary>
        /// WasInit becomes true only when a manager is assigned and the manager was not yet
        /// initialized; if another caller already initialized it, this instance's WasInit stays
        /// false, and a later Init call repeats the check.
        /// </summary>
        public override void Init()
        {
            if (WasInit == false)
            {
                if (mobMediationManager != null && RC.SDK.AdNetwork.MobMediationManager.WasInit == false)
                {
                    RC.SDK.AdNetwork.MobMediationManager.Init(mobMediationManager);
                    WasInit = true;
                }
            }
        }


        /// <summary>
        /// Assigned in the Unity inspector; if it is left null, Init does nothing.
        /// </summary>
        [SerializeField]
        RC.SDK.AdNetwork.MobMediationManager mobMediationManager;
        /// <summary>
        /// This class only stores these callbacks; nothing in it invokes them.
        /// </summary>
        public static AdVideoFinished OnAdVideoFinished;

        public static AdVideoStarted OnAdVideoStarted = null;

        public enum AdType
        {
            none,
            Interstitial,
            Rewarded,
            Offerwall,
        }

        public static AdRewardedSuccess OnAdRewardedSuccess;

        public delegate void AdVideoFinished(AdType type);
        public delegate void AdVideoStarted(AdType type);
        public delegate void AdRewardedSuccess();

        /// <summary>
        /// Returns an empty string until the manager has been initialized.
        /// </summary>
        public static string GetActiveNetworkName()
        {
            if (RC.SDK.AdNetwork.MobMediationManager.WasInit)
            {
                return RC.SDK.AdNetwork.MobMediationManager.Instance.GetActiveNetworkName();
            }
            return string.Empty;
        }

        public static bool IsRewardedVideoAvalible(RC.SDK.AdNetwork.MobMediationManager.ADZones adZone)
        {
            if (RC.SDK.AdNetwork.MobMediationManager.WasInit)
            {
                return RC.SDK.AdNetwork.MobMediationManager.Instance.IsRewardedAvalible(adZone);
            }
            return false;
        }

        /// <summary>
        /// The window_id is passed through unchanged.
        /// </summary>
        public static void ShowRewardedVideo(RC.SDK.AdNetwork.MobMediationManager.ADZones adZone, string window_id)
        {
            if (RC.SDK.AdNetwork.MobMediationManager.WasInit)
            {
                RC.SDK.AdNetwork.MobMediationManager.Instance.ShowRewarded(adZone, window_id);
            }
        }

        public static bool IsInterstitialAvalible(RC.SDK.AdNetwork.MobMediationManager.ADZones adZone)
        {
            if (RC.SDK.AdNetwork.MobMediationManager.WasInit)
            {
                return RC.SDK.AdNetwork.MobMediationManager.Instance.IsInterstitialAvalible(adZone);
            }
            return false;
        }

        /// <summary>
        /// The force flag is passed through unchanged; its effect is decided by the manager.
        /// </summary>
        public static void ShowInterstitial(RC.SDK.AdNetwork.MobMediationManager.ADZones adZone, string window_id, bool force = false)
        {
            if (RC.SDK.AdNetwork.MobMediationManager.WasInit)
            {
                RC.SDK.AdNetwork.MobMediationManager.Instance.ShowInterstitial(adZone, window_id, force);
            }
        }

        /// <summary>
        /// Reports false until the manager has been initialized.
        /// </summary>
        public static bool IsInterstitialActive
        {
            get
            {
                if (RC.SDK.AdNetwork.MobMediationManager.WasInit)
                {
                    return RC.SDK.AdNetwork.MobMediationManager.Instance.IsInterstitialActive;
                }
                return false;
            }
        }

        public static bool IsRewardedActive
        {
            get
            {
                if (RC.SDK.AdNetwork.MobMediationManager.WasInit)
                {
                    return RC.SDK.AdNetwork.MobMediationManager.Instance.IsRewardedActive;
                }
                return false;
            }
        }
        [HideInInspector]
        public static bool GUIActive = false;
    }
}
