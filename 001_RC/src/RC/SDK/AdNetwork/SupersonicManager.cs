using UnityEngine;

namespace RC.SDK.AdNetwork
{
    /// <summary>
    /// Singleton wrapper over the Supersonic plugin. activeAdType is set when a show is accepted
    /// and cleared when the ad closes or fails to show, so only one ad plays at a time; while it
    /// plays the game time is frozen and audio is paused.
    /// </summary>
    public class SupersonicManager : AdNetwork
    {
        private static readonly string APP_KEY = "YOUR_SUPERSONIC_APP_KEY";

        private static SupersonicManager instanceCache;

        private MobMediationSDK.AdType activeAdType = MobMediationSDK.AdType.none;

        public static SupersonicManager Instance
        {
            get { return instanceCache; }
        }

        public static bool WasInit
        {
            get
            {
                if (Instance != null && Instance.InitWasSuccess)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Creates the prefab only on the first call; later calls keep the first instance.
        /// </summary>
        public static void Init(SupersonicManager supersonicManager)
        {
            if (instanceCache == null)
            {
                var obj = Instantiate(supersonicManager);
                instanceCache = obj;
                Instance.InitSupersonic();
            }
        }

        public void InitSupersonic()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("SupersonicManager.InitSupersonic");

            string userId = SystemInfo.deviceUniqueIdentifier;
            Supersonic.Agent.start();

            if (CoreDataSocial.AdSupersonicRewardedEnabled)
                Supersonic.Agent.initRewardedVideo(APP_KEY, userId);

            if (CoreDataSocial.AdSupersonicInterstitialEnabled)
            {
                Supersonic.Agent.initInterstitial(APP_KEY, userId);
                Supersonic.Agent.loadInterstitial();
            }

            DontDestroyOnLoad(gameObject);
            InitWasSuccess = true;
        }

        public override bool IsInterstitialAvalible(MobMediationManager.ADZones adZone)
        {
            if (CoreDataSocial.AdSupersonicInterstitialEnabled)
                return Supersonic.Agent.isInterstitialReady();
            return false;
        }

        public override void ShowInterstitial(MobMediationManager.ADZones adZone)
        {
            if (CoreDataSocial.AdSupersonicInterstitialEnabled)
                show(MobMediationSDK.AdType.Interstitial, adZone);
        }

        public override bool IsRewardedVideoAvalible(MobMediationManager.ADZones adZone)
        {
            if (CoreDataSocial.AdSupersonicRewardedEnabled)
                return Supersonic.Agent.isRewardedVideoAvailable();
            return false;
        }

        public override void ShowRewardedVideo(MobMediationManager.ADZones adZone)
        {
            if (CoreDataSocial.AdSupersonicRewardedEnabled)
                show(MobMediationSDK.AdType.Rewarded, adZone);
        }

        public override bool IsInterstitialActive
        {
            get { return CoreDataSocial.AdSupersonicInterstitialEnabled; }
        }

        public override bool IsRewardedActive
        {
            get { return CoreDataSocial.AdSupersonicRewardedEnabled; }
        }

        /// <summary>
        /// The plugin's events are static, so every handler added here is removed in OnDisable.
        /// </summary>
        private void OnEnable()
        {
            SupersonicEvents.onRewardedVideoAdOpenedEvent += OnVideoStarted;
            SupersonicEvents.onRewardedVideoAdRewardedEvent += OnRewardedVideoAdRewarded;
            SupersonicEvents.onRewardedVideoAdClosedEvent += OnAdClosed;
            SupersonicEvents.onRewardedVideoShowFailEvent += OnAdShowFailed;
            SupersonicEvents.onInterstitialShowSuccessEvent += OnVideoStarted;
            SupersonicEvents.onInterstitialCloseEvent += OnAdClosed;
            SupersonicEvents.onInterstitialShowFailedEvent += OnAdShowFailed;
        }

        private void OnDisable()
        {
            SupersonicEvents.onRewardedVideoAdOpenedEvent -= OnVideoStarted;
            SupersonicEvents.onRewardedVideoAdRewardedEvent -= OnRewardedVideoAdRewarded;
            SupersonicEvents.onRewardedVideoAdClosedEvent -= OnAdClosed;
            SupersonicEvents.onRewardedVideoShowFailEvent -= OnAdShowFailed;
            SupersonicEvents.onInterstitialShowSuccessEvent -= OnVideoStarted;
            SupersonicEvents.onInterstitialCloseEvent -= OnAdClosed;
            SupersonicEvents.onInterstitialShowFailedEvent -= OnAdShowFailed;
        }

        /// <summary>
        /// The zone's enum name is the placement name. A show is refused while another ad is
        /// active or when none is ready.
        /// </summary>
        private void show(MobMediationSDK.AdType adType, MobMediationManager.ADZones adZone)
        {
            bool ready = adType == MobMediationSDK.AdType.Rewarded
                ? Supersonic.Agent.isRewardedVideoAvailable()
                : Supersonic.Agent.isInterstitialReady();
            if (!ready)
            {
                Debug.LogWarning("SupersonicManager.show : " + adType + " not available.");
                return;
            }
            if (activeAdType != MobMediationSDK.AdType.none)
            {
                Debug.LogWarning("SupersonicManager.show : some ad already active.");
                return;
            }

            activeAdType = adType;
            if (adType == MobMediationSDK.AdType.Rewarded)
                Supersonic.Agent.showRewardedVideo(adZone.ToString());
            else
                Supersonic.Agent.showInterstitial(adZone.ToString());
        }

        /// <summary>
        /// The plugin may send the reward before or after the close, so it is paid as soon as it
        /// arrives.
        /// </summary>
        private void OnRewardedVideoAdRewarded(SupersonicPlacement placement)
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("SupersonicManager.OnRewardVideoResult");

            if (OnAdRewardedSuccess != null)
                OnAdRewardedSuccess();
        }

        private void OnAdShowFailed(SupersonicError error)
        {
            Debug.LogWarning("SupersonicManager.OnAdShowFailed : " + error);
            OnAdClosed();
        }

        /// <summary>
        /// Time and audio come back, the finish is reported once, and a new interstitial is loaded
        /// for the next show.
        /// </summary>
        private void OnAdClosed()
        {
            reFreezeGame();
            OnVideoFinished();

            if (CoreDataSocial.AdSupersonicInterstitialEnabled && !Supersonic.Agent.isInterstitialReady())
                Supersonic.Agent.loadInterstitial();
        }

        private void OnVideoStarted()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("SupersonicManager.OnVideoStarted");

            AudioManager.PauseAudio();
            CoreDataOptions.GameTimeScale = 0;
            CoreDataOptions.LockTimeScaleByAD = true;

            if (OnAdVideoStarted != null)
                OnAdVideoStarted(activeAdType);
        }

        private void OnVideoFinished()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("SupersonicManager.OnVideoFinished");

            AudioManager.PlayAudio();
            if (activeAdType != MobMediationSDK.AdType.none)
            {
                if (OnAdVideoFinished != null)
                    OnAdVideoFinished(activeAdType);
                activeAdType = MobMediationSDK.AdType.none;
            }
        }

        private void reFreezeGame()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("SupersonicManager.reFreezeGame");

            CoreDataOptions.LockTimeScaleByAD = false;
            CoreDataOptions.GameTimeScale = 1;
        }
    }
}
