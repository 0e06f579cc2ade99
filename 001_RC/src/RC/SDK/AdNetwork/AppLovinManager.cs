/*
 * Runs AppLovin interstitial and rewarded ads from one persistent object. The static Init
 * instantiates a prefab copy, initialises the SDK, registers the object as ad listener and
 * preloads each enabled ad type. Show requests check the per-type flags in CoreDataSocial, need a
 * preloaded ad and are refused while another ad is marked active. SDK event strings then drive the
 * shared state: activeAdType follows the ad on screen, and rewardedSuccess holds a granted reward
 * until the rewarded ad is hidden. The game's time scale and audio are paused while a video plays
 * and restored when it closes. Ads are reloaded after closing and when the application becomes
 * active again.
 */
using static RC.SDK.AdNetwork.MobMediationManager;
using static RC.SDK.MobMediationSDK;
using UnityEngine;

namespace RC.SDK.AdNetwork
{
    public class AppLovinManager : AdNetwork
    {
        private static AppLovinManager instanceCache;

        /// <summary>
        /// Set when the SDK reports a displayed ad, and reset to none when the video finishes or a
        /// load fails. While it is not none, both show methods refuse to open another ad.
        /// </summary>
        private AdType activeAdType = AdType.none;

        /// <summary>
        /// Set by REWARDAPPROVED and cleared by a rejection, timeout or early close, so the reward
        /// is raised on HIDDENREWARDED only if none of those came in between.
        /// </summary>
        private bool rewardedSuccess;

        private AppLovinManager()
        {
        }

        public static AppLovinManager Instance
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
        /// Only the first call instantiates and initialises a copy of the prefab; later calls are
        /// ignored while the cached copy exists.
        /// </summary>
        public static void Init(AppLovinManager appLovinManager)
        {
            if (instanceCache == null)
            {
                var obj = Instantiate(appLovinManager);   //создаем префаб
                instanceCache = obj; //Записываем в instanceCache
                Instance.InitAppLovin(); //проводим старт компонента
            }
        }

        public void InitAppLovin()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("AppLovinManager.InitAppLovin");

            AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");
            AppLovin.InitializeSdk();

            AppLovin.SetUnityAdListener(gameObject.name);

            // Preloads only the enabled types, the same flags that the availability and show
            // methods check before every request.
            if (CoreDataSocial.AdApplovinInterstitialEnabled)
                AppLovin.PreloadInterstitial();

            if (CoreDataSocial.AdApplovinRewardedEnabled)
                AppLovin.LoadRewardedInterstitial();

            DontDestroyOnLoad(gameObject);  //Говорим компоненту ниразу не уничтожать этот префаб
            InitWasSuccess = true;
        }

        public override bool IsInterstitialAvalible(ADZones adZone)
        {
            if (CoreDataSocial.AdApplovinInterstitialEnabled)
                return hasPreloadedInterstitial(adZone);

            return false;
        }

        public override void ShowInterstitial(ADZones adZone)
        {
            if (CoreDataSocial.AdApplovinInterstitialEnabled)
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.ShowInterstitial");

                showInterstitial(adZone);
            }
        }

        public override bool IsRewardedVideoAvalible(ADZones adZone)
        {
            if (CoreDataSocial.AdApplovinRewardedEnabled)
                return hasPreloadedRewardedAd(adZone);

            return false;
        }

        public override void ShowRewardedVideo(ADZones adZone)
        {
            if (CoreDataSocial.AdApplovinRewardedEnabled)
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.ShowRewardedAd ");
                showRewardedAd(adZone);
            }
        }

        public override bool IsInterstitialActive
        {
            get
            {
                return CoreDataSocial.AdApplovinInterstitialEnabled;
            }
        }

        public override bool IsRewardedActive
        {
            get
            {
                return CoreDataSocial.AdApplovinRewardedEnabled;
            }
        }

        /// <summary>
        /// Paired with the removal in OnDisable, so a disabled or destroyed manager stops receiving
        /// application-active notifications.
        /// </summary>
        private void OnEnable()
        {
            GlobalTimeCounter.OnApplicationActive += onApplicationActive;
        }

        private void OnDisable()
        {
            GlobalTimeCounter.OnApplicationActive -= onApplicationActive;
        }


        private void onApplicationActive(int isActive)
        {
            // Only a value of 1 triggers loading. For each enabled type with nothing ready, a new
            // load starts, which refills ads that were used up or failed while the app was
            // inactive.
            if (isActive == 1)
            {
                if (!hasPreloadedInterstitial(ADZones.applicationActive))
                    if (CoreDataSocial.AdApplovinInterstitialEnabled)
                        AppLovin.PreloadInterstitial();

                if (!hasPreloadedRewardedAd(ADZones.applicationActive))
                    if (CoreDataSocial.AdApplovinRewardedEnabled)
                        AppLovin.LoadRewardedInterstitial();
            }
        }

        private bool hasPreloadedInterstitial(ADZones adZone)
        {
            var hasPreloaded = AppLovin.HasPreloadedInterstitial();
            if (UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("AppLovinManager.hasPreloadedInterstitial : hasPreloaded " + hasPreloaded);
            return hasPreloaded;
        }

        private bool hasPreloadedRewardedAd(ADZones adZone)
        {
            var hasPreloadedIncent = AppLovin.IsIncentInterstitialReady();
            if (UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("AppLovinManager.hasPreloadedRewardedAd : hasPreloadedIncent " + hasPreloadedIncent);
            return hasPreloadedIncent;
        }

        /// <summary>
        /// Shows only when an interstitial is ready and no ad is marked active. Otherwise it just
        /// logs a warning and raises no event, so nothing reports a started or finished video.
        /// </summary>
        private void showInterstitial(ADZones adZone)
        {
            if (hasPreloadedInterstitial(adZone))
            {
                if (activeAdType == AdType.none)
                {
                    // The zone is passed to the SDK by its enum member name, so renaming an
                    // ADZones member changes the string the SDK receives.
                    AppLovin.ShowInterstitial(adZone.ToString());
                }
                else
                {
                    Debug.LogWarning("AppLovinManager.showInterstitial : some interstitial already active.");
                }
            }
            else
            {
                Debug.LogWarning("AppLovinManager.showInterstitial : Interstitial not available.");
            }
        }

        private void showRewardedAd(ADZones adZone)
        {
            if (hasPreloadedRewardedAd(adZone))
            {
                if (activeAdType == AdType.none)
                {
                    AppLovin.ShowRewardedInterstitial(adZone.ToString());
                }
                else
                {
                    Debug.LogWarning("AppLovinManager.showRewardedAd : some rewarded ad already active.");
                }
            }
            else
            {
                Debug.LogWarning("AppLovinManager.showRewardedAd : rewarded ad not available.");
            }
        }

        /// <summary>
        /// Dispatches on the event string from the SDK. Most cases need an exact match, but
        /// DISPLAYEDINTER and REWARDAPPROVEDINFO match any string that contains them.
        /// </summary>
        private void onAppLovinEventReceived(string ev)
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("AppLovinManager.onAppLovinEventReceived : " + ev);

            if (ev.Equals("LOADEDINTER"))
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.AppLovin : The SDK successfully loaded an interstitial in the background.");
            }
            else if (ev.Equals("LOADEDREWARDED"))
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.AppLovin : The SDK successfully loaded a rewarded video in the background.");
            }
            else if (ev.Equals("LOADINTERFAILED"))
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.AppLovin : The SDK failed to load an interstitial.");

                // A failed load also clears the active type, so a stale value cannot block the
                // next show.
                activeAdType = AdType.none;
            }
            else if (ev.Equals("LOADREWARDEDFAILED"))
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.AppLovin : The SDK failed to load a rewarded video.");

                activeAdType = AdType.none;
            }
            else if (ev.Contains("DISPLAYEDINTER"))
            {
                activeAdType = AdType.Interstitial;
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.AppLovin : An interstitial was displayed to the user.");
            }
            else if (ev.Equals("DISPLAYEDREWARDED"))
            {
                activeAdType = AdType.Rewarded;
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.AppLovin : A rewarded video was displayed to the user.");
            }
            else if (ev.Equals("CLICKED"))
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.AppLovin : An ad was clicked by the user. This means the user will be leaving your application soon.");
            }
            else if (ev.Equals("HIDDENINTER"))
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.AppLovin : An interstitial was closed or hidden from view. If you are preloading interstitials, this is a good place to put a call to PreloadInterstitial");

                // Restores time scale 1 first. OnVideoFinished then raises the finished event with
                // the still-set ad type, and a replacement interstitial is requested if none is
                // ready.
                reFreezeGame();
                OnVideoFinished();

                if (!hasPreloadedInterstitial(ADZones.preloadAfterLast))
                    AppLovin.PreloadInterstitial();
            }
            else if (ev.Equals("HIDDENREWARDED"))
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.AppLovin : A rewarded video was closed or hidden from view. This would be triggered after the landing screen is closed.");

                reFreezeGame();
                OnVideoFinished();
                // Worked order: REWARDAPPROVED sets the flag, then HIDDENREWARDED raises the
                // reward once and clears it. If USERCLOSEDEARLY arrives between them, the flag is
                // false here and no reward is raised.
                if (rewardedSuccess)
                {
                    OnRewardVideoResult();
                    rewardedSuccess = false;
                }
                if (!hasPreloadedRewardedAd(ADZones.preloadAfterLast))
                    AppLovin.LoadRewardedInterstitial();
            }
            else if (ev.Equals("VIDEOBEGAN"))
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.AppLovin : A video ad has begun to play. This is a good opportunity to pause your game and any media assets that are currently playing.");

                OnVideoStarted();
            }
            else if (ev.Equals("VIDEOSTOPPED"))
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.AppLovin : A video ad has stopped playing. This is a good opportunity to resume your game and any media assets.");

                // Resumes audio and ends the active ad, but the time scale stays at 0 and locked
                // until a HIDDEN event calls reFreezeGame.
                OnVideoFinished();
            }
            else if (ev.Equals("REWARDAPPROVED"))
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.AppLovin : The AppLovin servers have validated the user's reward.");

                rewardedSuccess = true;
            }
            else if (ev.Equals("REWARDREJECTED"))
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.AppLovin : The AppLovin servers have rejected the user's reward. This user is most likely fraudulent.");

                rewardedSuccess = false;
                OnVideoFinished();
            }
            else if (ev.Equals("REWARDTIMEOUT"))
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.AppLovin : The AppLovin servers could not be reached.");

                rewardedSuccess = false;
                OnVideoFinished();
            }
            else if (ev.Equals("USERCLOSEDEARLY"))
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.AppLovin : The user has closed the ad before reaching the end of playback. You may wish to cancel a previously granted reward since REWARDAPPROVED might be received before USERCLOSEDEARLY.");

                rewardedSuccess = false;
                OnVideoFinished();
            }
            else if (ev.Contains("REWARDAPPROVEDINFO"))
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                    Debug.Log("AppLovinManager.AppLovin : The format is REWARDAPPROVEDINFO|AMOUNT|CURRENCY.");
            }
        }

        /// <summary>
        /// Pauses audio and freezes the game with time scale 0 and the ad lock set, then raises the
        /// started event with the current activeAdType. That is the displayed type if a DISPLAYED
        /// event came first, otherwise none.
        /// </summary>
        private  void OnVideoStarted()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("AppLovinManager.OnVideoStarted");

            turnOffAudio();

            CoreDataOptions.GameTimeScale = 0;
            CoreDataOptions.LockTimeScaleByAD = true;

            if (OnAdVideoStarted != null)
                OnAdVideoStarted(activeAdType);
        }

        private void OnVideoFinished()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("AppLovinManager.OnVideoFinished");

            turnOnAudio();

            // The finished event fires once per ad because the type is reset after raising it.
            // With VIDEOSTOPPED followed by HIDDENREWARDED, the first raises it and the second
            // only resumes audio.
            if (activeAdType != AdType.none)
            {
                if (OnAdVideoFinished != null)
                    OnAdVideoFinished(activeAdType);
                activeAdType = AdType.none;
            }
        }

        private void OnRewardVideoResult()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("AppLovinManager.OnRewardVideoResult");
            if (OnAdRewardedSuccess != null)
                OnAdRewardedSuccess();
        }

        /// <summary>
        /// Undoes OnVideoStarted's freeze: releases the ad lock and sets the time scale back to 1.
        /// </summary>
        private void reFreezeGame()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("AppLovinManager.reFreezeGame");

            CoreDataOptions.LockTimeScaleByAD = false;
            CoreDataOptions.GameTimeScale = 1;
        }

        private void turnOnAudio()
        {
            AudioManager.PlayAudio();
        }

        private void turnOffAudio()
        {
            AudioManager.PauseAudio();
        }

    }
}
