/*
 * Picks one ad network at random by configured weights and sends every ad availability query and
 * show call to it. Init copies a prefab into the static instance, which then runs InitMediation
 * once. That run happens after a loader cooldown, or at once when config loading completes.
 * InitMediation builds the weight table from CoreDataSocial flags, starts the chosen network's
 * manager and subscribes to its video events. Those handlers set MobMediationSDK.GUIActive,
 * forward to MobMediationSDK's static callbacks, start the "AdTimer" alarm and send Unity
 * Analytics events. Interstitials are held back for new installs, paying players and while the
 * GlobalTimeCounter alarms "BlockAd", "AdWarmup" or "AdTimer" are active; a forced call skips all
 * of these checks.
 */
using RC.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace RC.SDK.AdNetwork
{
    public class MobMediationManager : BaseSDKManager
    {
        #region Enums
        //при добавлении сверяем документацию в MobMediationSDK.cs

        public enum ADZones
        {
            none,
            video,
            winCoins,
            winCrystals,
            failCoins,
            failCrystals,
            storeCrystals,
            storeCoins,
            challengeLives,
            freeSpin,
            freeUpgrade,
            failCheckpoint,
            failRefuel,
            stopADS,
            applicationActive,
            preloadAfterLast
        }

        /// <summary>
        /// Keys of the weight table; none is what getActiveNetwork returns when it selects nothing.
        /// </summary>
        public enum AdNetworkName
        {
            none,
            AppLovin,
            UnityADS,
            Supersonic
        }
        #endregion

        #region Fields
        [SerializeField]
        AppLovinManager applovinManager;
        [SerializeField]
        UnityADSManager unityADSManager;
        [SerializeField]
        SupersonicManager supersonicManager;

        AdNetworkName activeNetworkName;
        /// <summary>
        /// Stays null until InitMediation assigns it, and stays null if no network was chosen;
        /// every public ad method then returns false or does nothing.
        /// </summary>
        AdNetwork activeNetwork;

        static MobMediationManager instanceCache;
        #endregion

        #region Properties

        public static MobMediationManager Instance
        {
            get { return instanceCache; }
        }

		/// <summary>
		/// Reads InitWasSuccess, which is inherited and set at the end of InitMediation.
		/// </summary>
		public static bool WasInit
		{
			get {
				if (Instance != null && Instance.InitWasSuccess)
					return true;

				return false;
			}
		}

        #endregion

        #region Unity
        private MobMediationManager() { }

        /// <summary>
        /// Only the first call has an effect: it instantiates a copy of the given prefab and starts
        /// initialisation, and later calls are ignored.
        /// </summary>
        public static void Init(MobMediationManager mobMediationManager)
        {
            if (instanceCache == null)
            {
                var TempMediationManager = UnityEngine.Object.Instantiate(mobMediationManager);
                instanceCache = TempMediationManager;
				Instance.StartInitMediationCoroutine();
            }
        }

		/// <summary>
		/// The string overloads are used because StopCoroutine by name stops only coroutines
		/// started by name, so stopping before starting leaves one InitMediation running.
		/// </summary>
		public void StartInitMediationCoroutine()
		{
			if (!InitWasSuccess)
			{
				StopCoroutine("InitMediation");
				StartCoroutine("InitMediation", true);
			}

			// Subscribes so that a finished config load restarts initialisation without the
			// cooldown.
			CoreDataConfigLoader.LoadingCompleted += loadingConfigWasCompleteAction;
		}

        public IEnumerator InitMediation(bool useCooldown = true)
        {
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediationManager.InitMediation useCooldown: " + useCooldown);

            DontDestroyOnLoad(gameObject);

            // The cooldown gives time for the config to load; the no-cooldown path waits one
            // frame.
            if (useCooldown)
                yield return new WaitForSeconds(GameLoaderController.COOLDOWN_LOADER_TIME * 1);
            else
                yield return null;

            // Checked again after the wait, because another run may have finished during it.
            if (!InitWasSuccess)
            {
                // Starting the warmup alarm here keeps interstitials blocked for
                // CoreDataSocial.AdWarmup after initialisation.
                GlobalTimeCounter.AddNewAlarm("AdWarmup", CoreDataSocial.AdWarmup);

                // Only enabled networks get an entry, with their configured ratio as the weight.
                var adWeight = new Dictionary<AdNetworkName, int>();

                if (CoreDataSocial.AdApplovinEnabled)
                    adWeight.Add(AdNetworkName.AppLovin, CoreDataSocial.ad_mediate_applovin_ratio);

                if (CoreDataSocial.AdUnityAdsEnabled)
                    adWeight.Add(AdNetworkName.UnityADS, CoreDataSocial.ad_mediate_unityads_ratio);

                if (CoreDataSocial.AdSupersonicEnabled)
                    adWeight.Add(AdNetworkName.Supersonic, CoreDataSocial.ad_mediate_supersonic_ratio);

                AdNetworkName name = getActiveNetwork(adWeight);

                switch (name)
                {
                    case AdNetworkName.AppLovin:
                        // The manager is started only when a prefab is assigned and it is not yet
                        // initialised; activeNetwork is taken from its Instance either way, so it
                        // can be null.
                        if (applovinManager != null && !AppLovinManager.WasInit)
                            AppLovinManager.Init(applovinManager);

                        if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediationManager.InitMediation applovin");
                        activeNetwork = AppLovinManager.Instance;
                        break;
                    case AdNetworkName.Supersonic:
                        if (supersonicManager != null && !SupersonicManager.WasInit)
                            SupersonicManager.Init(supersonicManager);

                        if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediationManager.InitMediation supersonic");
                        activeNetwork = SupersonicManager.Instance;
                        break;

                    case AdNetworkName.UnityADS:
                        if (unityADSManager != null && !UnityADSManager.WasInit)
                            UnityADSManager.Init(unityADSManager);

                        if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediationManager.InitMediation unityads");
                        activeNetwork = UnityADSManager.Instance;
                        break;
                }

                // When no network is chosen, none is kept and GetActiveNetworkName returns "none".
                activeNetworkName = name;

                if (activeNetwork != null)
                {
                    activeNetwork.OnAdVideoStarted += OnAdVideoStarted;
                    activeNetwork.OnAdVideoFinished += OnAdVideoFinished;
                    activeNetwork.OnAdRewardedSuccess += OnAdRewardedSuccess;
                }

                // Set even when no network was chosen, so later calls to
                // StartInitMediationCoroutine or config loads do not retry.
                InitWasSuccess = true;
            }
        }

        /// <summary>
        /// Paired with OnDisable, so the foreground handler is attached only while this component
        /// is enabled.
        /// </summary>
        private void OnEnable()
        {
            GlobalTimeCounter.OnApplicationActive += onApplicationActive;
        }

        private void OnDisable()
        {
            GlobalTimeCounter.OnApplicationActive -= onApplicationActive;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Возвращает название текущей сети. Либо none если ни одна не доступна
        /// </summary>
        public string GetActiveNetworkName()
        {
            return activeNetworkName.ToString();
        }

        public bool IsInterstitialActive
        {
            get
            {
                if (activeNetwork != null)
                    return activeNetwork.IsInterstitialActive;
                else
                    return false;
            }
        }

        public bool IsRewardedActive
        {
            get
            {
                if (activeNetwork != null)
                    return activeNetwork.IsRewardedActive;
                else
                    return false;
            }
        }


        /// <summary>
        /// Есть ли в данный момент возможность показать межстраничное рекламное видео
        /// </summary>
        public bool IsInterstitialAvalible(ADZones adZone)
        {
            if (activeNetwork != null)
            {
                bool result = activeNetwork.IsInterstitialAvalible(adZone);
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediation.IsInterstitialAvalible : " + result);
                return result;
            }

            return false;
        }

        /// <summary>
        /// Вызывает показ межстраничного рекламного видео
        /// </summary>
        public void ShowInterstitial(ADZones adZone, string window_id, bool force = false)
        {
            if (activeNetwork != null)
            {
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediation.ShowInterstitial: " + window_id);

                // With force set, all the checks below are skipped and the ad is requested
                // directly.
                if (!force)
                {
                    // The two conditions are nested, so the ad is suppressed only when both hold.
                    // Example with AdBeforeStartsIteration 3 and AdBeforeHours 24: a second launch
                    // 5 hours after install is blocked, while a second launch 30 hours after
                    // install goes on to the next checks.
                    if (CoreData.MainData.CountOfStartingGame <= CoreDataSocial.AdBeforeStartsIteration)
                    {
                        if (CoreData.TimeAfterInstall.TotalHours < CoreDataSocial.AdBeforeHours)
                        {
                            if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediation.ShowInterstitial : MobMediation does not showed, CoreData.MainData.CountOfStartingGame: "
                            + CoreData.MainData.CountOfStartingGame + " <= " + CoreDataSocial.AdBeforeStartsIteration);

                            if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediation.ShowInterstitial : MobMediation does not showed, CoreData.TimeAfterInstall: "
                             + CoreData.TimeAfterInstall.TotalHours + " < " + CoreDataSocial.AdBeforeHours);

                            return;
                        }
                    }

                    // Any recorded purchase receipt or a positive SeqiAP turns interstitials off
                    // for this player.
                    if (PlayerPrefs.GetInt("TransactionReceiptIndex", 0) > 0 || CoreData.MainData.SeqiAP > 0)
                    {
                        if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediation.ShowInterstitial : MobMediation does not showed, SeqiAp > 0");
                        return;
                    }

                    // The three alarms are checked in order and each stops the call on its own;
                    // "AdTimer" is started when a video finishes or a reward is granted.
                    if (GlobalTimeCounter.AlarmIsActive("BlockAd"))
                    {
                        if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediation.ShowInterstitial : Block AD timer is active;");
                        return;
                    }

                    if (GlobalTimeCounter.AlarmIsActive("AdWarmup"))
                    {
                        if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediation.ShowInterstitial : Warmup AD timer is active;");
                        return;
                    }

                    if (GlobalTimeCounter.AlarmIsActive("AdTimer"))
                    {
                        if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediation.ShowInterstitial : Block AD timer is active;");
                        return;
                    }
                }

                // Analytics below is logged right after this call, whatever the network does with
                // the request.
                activeNetwork.ShowInterstitial(adZone);

                if (Analytics.Instance != null)
                    Analytics.Instance.LogEventStartWatchAd(window_id, "interstitial");

                var eventData = new Dictionary<string, object>();
                eventData.Add("network", activeNetwork.name);
                eventData.Add("adZone", adZone.ToString());
                eventData.Add("adWindow", window_id);
                UnityEngine.Analytics.Analytics.CustomEvent("AdInterstitialClick_Xiaomi", eventData);
            }
        }

        /// <summary>
        /// Есть ли в данный момент возможность показать встраеваемое рекламное видео
        /// </summary>
        public bool IsRewardedAvalible(ADZones adZone)
        {
            if (activeNetwork != null)
            {
                bool result = activeNetwork.IsRewardedVideoAvalible(adZone);
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediation.IsRewardedAvalible : " + result);
                return result;
            }
            return false;
        }

        /// <summary>
        /// Вызывает показ встраеваемого рекламного видео
        /// </summary>
        public void ShowRewarded(ADZones adZone, string window_id)
        {
            // Unlike interstitials, rewarded videos have no gating beyond a network being active.
            if (activeNetwork != null)
            {
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediation.ShowRewarded : " + window_id);
                activeNetwork.ShowRewardedVideo(adZone);

                if (Analytics.Instance != null)
                    Analytics.Instance.LogEventStartWatchAd(window_id, "rewarded");

                var eventData = new Dictionary<string, object>();
                eventData.Add("network", activeNetwork.name);
                eventData.Add("adZone", adZone.ToString());
                eventData.Add("adWindow", window_id);
                UnityEngine.Analytics.Analytics.CustomEvent("AdRewardClick_Xiaomi", eventData);
            }
        }

        /// <summary>
        /// A value of 1 marks a return to the foreground; it restarts the warmup alarm, so
        /// interstitials wait again after each resume.
        /// </summary>
        void onApplicationActive(int isActive)
        {
            if (isActive == 1)
            {
                GlobalTimeCounter.AddNewAlarm("AdWarmup", CoreDataSocial.AdWarmup);
            }
        }
        #endregion

        /// <summary>
        /// configWasApply is only logged: whether or not the config applied, an uninitialised
        /// manager restarts InitMediation without the cooldown.
        /// </summary>
        void loadingConfigWasCompleteAction(bool configWasApply)
        {
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediation.loadingConfigWasCompleteAction : configWasApply " + configWasApply);

            if (!InitWasSuccess)
            {
                StopCoroutine("InitMediation");
                StartCoroutine("InitMediation", false);
            }
        }

        #region MobMediationSDK Events
        void OnAdVideoStarted(MobMediationSDK.AdType adType)
        {
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediation.OnAdRewardedVideoStarted");
            // GUIActive stays true from this event until OnAdVideoFinished.
            MobMediationSDK.GUIActive = true;
            if(MobMediationSDK.OnAdVideoStarted != null)
                MobMediationSDK.OnAdVideoStarted(adType);

            if (activeNetwork != null)
            {
                var eventData = new Dictionary<string, object>();
                eventData.Add("network", activeNetwork.name);
                eventData.Add("adType", adType.ToString());
                UnityEngine.Analytics.Analytics.CustomEvent("AdVideoStarted_Xiaomi", eventData);
            }
        }

        void OnAdVideoFinished(MobMediationSDK.AdType adType)
        {
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediation.OnAdVideoFinished");

            MobMediationSDK.GUIActive = false;

            // Only interstitials start the cooldown when they finish; for rewarded videos the
            // cooldown starts in OnAdRewardedSuccess, so a video closed early does not start it.
            switch (adType)
            {
                case MobMediationSDK.AdType.Interstitial:
                    GlobalTimeCounter.AddNewAlarm("AdTimer", CoreDataSocial.AdTimer);
                    break;
                case MobMediationSDK.AdType.Rewarded:
                    break;
            }

            // The static callbacks may be unset, hence the null checks before each one is
            // forwarded.
            if (MobMediationSDK.OnAdVideoFinished != null)
                MobMediationSDK.OnAdVideoFinished(adType);

            if (activeNetwork != null)
            {
                var eventData = new Dictionary<string, object>();
                eventData.Add("network", activeNetwork.name);
                eventData.Add("adType", adType.ToString());
                UnityEngine.Analytics.Analytics.CustomEvent("AdVideoFinished_Xiaomi", eventData);
            }
        }

        void OnAdRewardedSuccess()
        {
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("MobMediation.OnAdRewardedSuccess");
            GlobalTimeCounter.AddNewAlarm("AdTimer", CoreDataSocial.AdTimer);

            if (MobMediationSDK.OnAdRewardedSuccess != null)
                MobMediationSDK.OnAdRewardedSuccess();

            if (activeNetwork != null)
            {
                var eventData = new Dictionary<string, object>();
                eventData.Add("network", activeNetwork.name);
                UnityEngine.Analytics.Analytics.CustomEvent("AdRewardedSuccess_Xiaomi", eventData);
            }
        }
        #endregion


        #region RandomizeNetwork

        /// <summary>
        /// Выбирает сеть случайно в зависимости от её веса
        /// </summary>
        AdNetworkName getActiveNetwork(Dictionary<AdNetworkName, int> adWeight)
        {
            // Each network owns a slice of the range 1 to total_weight equal to its weight.
            // Example: AppLovin 3 and UnityADS 1 give total 4; a draw of 1 to 3 reaches sum 3 ≥
            // rand on AppLovin, and a draw of 4 picks UnityADS. With an empty table or all weights
            // 0, no sum reaches the draw and none is returned.
            int total_weight = adWeight.Sum(x => x.Value);
            int sum = 0;
            // Unity's integer Range excludes its upper bound, hence the +1 so the draw can equal
            // total_weight.
            int rand = UnityEngine.Random.Range(1, total_weight + 1);

            foreach (var adToShow in adWeight)
            {
                sum += adToShow.Value;
                if (sum >= rand) return adToShow.Key;
            }
            return AdNetworkName.none;
        }

        #endregion

    }
}
