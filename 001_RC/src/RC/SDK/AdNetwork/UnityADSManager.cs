/*
 * Wraps the Unity Ads plugin as an AdNetwork backend. Init clones a given manager once, stores the
 * clone as the shared instance, picks the Android plugin or a fake by platform, wires its events
 * and starts it. Availability and show calls are gated by CoreDataSocial flags and ask the plugin
 * whether the zone's name is ready. activeAdType records which kind of ad this manager started, so
 * a second show is refused while one runs. Plugin callbacks pause audio and game time on start,
 * restore them on finish or error, reward only a rewarded ad that was shown, then reset
 * activeAdType to none.
 */
using UnityEngine;

namespace RC.SDK.AdNetwork
{
	public class UnityADSManager : AdNetwork {

		private static readonly string GAME_ID = "YOUR_UNITY_ADS_GAME_ID";
		/// <summary>
		/// Set only in InitUnityADS; every availability and show method dereferences it, so Init
		/// must have run first.
		/// </summary>
		private UnityAds.IUnityAds unityAds;

		/// <summary>
		/// Which kind of ad is playing; none means idle. The show methods set it, OnAdFinished
		/// reads it to decide on the reward, and OnVideoFinished clears it.
		/// </summary>
		private MobMediationSDK.AdType activeAdType;
		private bool rewardedSuccess;

		private static UnityADSManager instanceCache;

		/// <summary>
		/// The constructor is private; the usable instance is the clone made in Init.
		/// </summary>
		private UnityADSManager(){}
		public static UnityADSManager Instance {
			get{ return UnityADSManager.instanceCache; }
		}

		public static bool WasInit {
			get{
				if(UnityADSManager.Instance != null && UnityADSManager.Instance.InitWasSuccess) {
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Only the first call has effect: it clones the argument's object, stores the clone and
		/// initializes the clone rather than the argument. Later calls are ignored.
		/// </summary>
		public static void Init( UnityADSManager adsManager ) {
			if( UnityADSManager.instanceCache == null ) {
				UnityADSManager instance = GameObject.Instantiate( adsManager );
				UnityADSManager.instanceCache = instance;
				Instance.InitUnityADS();
			}
		}

		public void InitUnityADS() {
			if(UI.SplashDevMenu.isLogDebugInfo) {
				Debug.Log("UnityADSManager.InitUnityADS : Ads init");
			}

			bool useTestMode = false;
			// Android gets the real plugin; every other platform, the editor included, gets
			// UnityAdsFake.
			this.unityAds = Application.platform == RuntimePlatform.Android ? (UnityAds.IUnityAds)new UnityAds.UnityAdsAndroid() : new UnityAds.UnityAdsFake();
			this.unityAds.AdStarted += OnAdStarted;
			this.unityAds.AdReady += OnAdReady;
			this.unityAds.AdFinished += OnAdFinished;
			this.unityAds.AdError += OnAdError;
			this.unityAds.AdClicked += OnAdClicked;

			if(this.unityAds.IsSupported) {
				if(!this.unityAds.IsInitialized) {
					this.unityAds.Initialize(GAME_ID, useTestMode);
				}else {
					if(UI.SplashDevMenu.isLogDebugInfo) {
						Debug.Log("UnityADSManager.InitUnityADS : Advertisement already initialized");
					}
				}
			}else {
				Debug.Log("UnityADSManager.InitUnityADS : Advertisement not supported");
			}

			// Keeps the clone across scene loads. InitWasSuccess is set even when ads are
			// unsupported, so WasInit reports true after any Init.
			DontDestroyOnLoad(gameObject);
			InitWasSuccess = true;
		}

		public override  bool IsInterstitialAvalible (MobMediationManager.ADZones adZone)
		{
			if( CoreDataSocial.AdUnityAdsInterstitialEnabled) {
				return hasPreloadedInterstitial(adZone);
			}
			return false;
		}
		public override void ShowInterstitial(MobMediationManager.ADZones adZone) {
			if(CoreDataSocial.AdUnityAdsInterstitialEnabled) {
				showInterstitial(adZone);
			}
		}

		public override  bool IsRewardedVideoAvalible (MobMediationManager.ADZones adZone)
		{
			
			if( CoreDataSocial.AdUnityAdsRewardedEnabled) {
				return hasPreloadedRewardedAd(adZone);
			}
			return false;
		}
		public override void ShowRewardedVideo(MobMediationManager.ADZones adZone) {
			if(CoreDataSocial.AdUnityAdsRewardedEnabled) {
				showRewardedAd(adZone);
			}
		}

		public override  bool IsInterstitialActive {
			get {return CoreDataSocial.AdUnityAdsInterstitialEnabled;}
		}
		public override  bool IsRewardedActive {
			get {return CoreDataSocial.AdUnityAdsRewardedEnabled;}
		}

		private bool hasPreloadedInterstitial(MobMediationManager.ADZones adZone){
			// The zone enum's name is the placement id. This check and the rewarded one differ
			// only in their logging.
			bool hasPreloaded = this.unityAds.IsReady(adZone.ToString());
			if(UI.SplashDevMenu.isLogDebugInfo) {
				Debug.Log("UnityADSManager.hasPreloadedInterstitial : hasPreloaded "+hasPreloaded);
			}
			return hasPreloaded;
		}
		private bool hasPreloadedRewardedAd(MobMediationManager.ADZones adZone){
			bool hasPreloadedIncent = this.unityAds.IsReady(adZone.ToString());
			if(UI.SplashDevMenu.isLogDebugInfo) {
				Debug.Log("UnityADSManager.hasPreloadedRewardedAd : hasPreloadedIncent "+hasPreloadedIncent);
			}
			return hasPreloadedIncent;
		}

		private void showInterstitial(MobMediationManager.ADZones adZone) {
			if(hasPreloadedInterstitial(adZone) ) {
				// A request made while any ad is active is dropped with a warning, not queued.
				if(this.activeAdType == MobMediationSDK.AdType.none) {
					this.activeAdType = MobMediationSDK.AdType.Interstitial;
					unityAds.ShowAd(adZone.ToString());
				}else {
					Debug.LogWarning("UnityADSManager.showInterstitial : some interstitial already active.");
				}
			}else {
				Debug.LogWarning("UnityADSManager.showInterstitial : Interstitial not available.");
			}
		}

		private void showRewardedAd(MobMediationManager.ADZones adZone) {
			if(this.hasPreloadedRewardedAd(adZone)) {
				if(this.activeAdType == MobMediationSDK.AdType.none){
					this.activeAdType = MobMediationSDK.AdType.Rewarded;
					unityAds.ShowAd(adZone.ToString());
				}else {
					Debug.LogWarning("UnityADSManager.showRewardedAd : some rewarded ad already active.");
				}
			}else {
				Debug.LogWarning("UnityADSManager.showRewardedAd : rewarded ad not available.");
			}
		}

		#region ad callbacks
		void OnAdStarted(string placementId) {
			OnVideoStarted();
		}

		void OnAdReady(string placementId) {
		}

		/// <summary>
		/// For a rewarded ad, shown decides the reward: true fires OnRewardVideoResult once and
		/// resets the flag, false gives nothing. Interstitials skip this. Time is restored before
		/// OnVideoFinished clears activeAdType.
		/// </summary>
		void OnAdFinished(string placementId, bool shown) {
			if(UI.SplashDevMenu.isLogDebugInfo) {
				Debug.Log("UnityADSManager.OnAdFinished : placementId "+placementId+" shown "+shown);
			}
			if(this.activeAdType == MobMediationSDK.AdType.Rewarded){
				this.rewardedSuccess = shown;
				if(rewardedSuccess){
					this.OnRewardVideoResult();
					this.rewardedSuccess = false;
				}
			}
			reFreezeGame();
			this.OnVideoFinished();
		}

		/// <summary>
		/// Errors take the same cleanup path as a finished ad but never grant a reward.
		/// </summary>
		void OnAdError(string message) {
			if(UI.SplashDevMenu.isLogDebugInfo) {
				Debug.Log("UnityADSManager.OnAdError : message "+message);
			}
			reFreezeGame();
			this.OnVideoFinished();
		}

		void OnAdClicked(string placementId) {
			if(UI.SplashDevMenu.isLogDebugInfo) {
				Debug.Log("UnityADSManager.OnAdClicked : placementId "+placementId);
			}
		}

		#endregion ad callbacks
		#region video callbacks
		void OnVideoStarted() {
			if(UI.SplashDevMenu.isLogDebugInfo) {
				Debug.Log("UnityADSManager.OnVideoStarted");
			}
			turnOffAudio();
			// Stops game time and marks the lock as held by the ad; reFreezeGame undoes both.
			CoreDataOptions.GameTimeScale = 0;
			CoreDataOptions.LockTimeScaleByAD = true;

			if(this.OnAdVideoStarted != null) {
				this.OnAdVideoStarted(this.activeAdType);
			}
		}

		void OnVideoFinished() {
			if(UI.SplashDevMenu.isLogDebugInfo) {
				Debug.Log("UnityADSManager.OnVideoFinished");
			}
			turnOnAudio();
			// Listeners fire only if this manager started the ad, and they run before the reset,
			// so they still receive the finished ad's type.
			if(this.activeAdType != MobMediationSDK.AdType.none) {
				if(this.OnAdVideoFinished != null) {
					this.OnAdVideoFinished(this.activeAdType);
				}
				this.activeAdType = MobMediationSDK.AdType.none;
			}
		}

		private void reFreezeGame( ) {
			if(UI.SplashDevMenu.isLogDebugInfo) 
			{
				Debug.Log("SupersonicManager.reFreezeGame ");
			}
			// Releases the ad lock and sets time scale to 1, whatever it was before the ad.
			CoreDataOptions.LockTimeScaleByAD = false;
			CoreDataOptions.GameTimeScale = 1;
		}

		void OnRewardVideoResult() {
			if(UI.SplashDevMenu.isLogDebugInfo) {
				Debug.Log("SupersonicManager.OnRewardVideoResult");
			}

			// you can trigger the rewards for the video end
			if( this.OnAdRewardedSuccess != null) {
				this.OnAdRewardedSuccess();
			}
		}


		#endregion video callbacks
		private void turnOnAudio() {
			
			AudioManager.PlayAudio();
		}

		private void turnOffAudio() {
			
			AudioManager.PauseAudio();
		}

	}
}
