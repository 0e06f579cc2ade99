/*
 * Popup that offers a rewarded video which blocks ads for a while. Enabling it subscribes the
 * watch button and fills in the title, message and button texts. The message is a single space
 * unless the no-ads text option is on. A click asks the mediation SDK to show a stop-ads video
 * when one is available. On success the popup starts the BlockAd alarm, closes, logs analytics and
 * asks the settings menu to refresh.
 */
using RC.SDK;
using RC.SDK.AdNetwork;
using UnityEngine;

namespace RC.UI
{
	public class SplashADSMessage : BaseWindow
	{
		[SerializeField]
		private SimpleBtn btnWatchVideo;

		[SerializeField]
		private tk2dTextMesh titleText;

		[SerializeField]
		private tk2dTextMesh messageText;

		[SerializeField]
		private tk2dTextMesh btnText;

		protected override void Awake()
		{
			base.Awake();
			// Starts hidden until it is opened as a splash.
			base.gameObject.SetActive(false);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			btnWatchVideo.OnButtonClick += watchVideo;
			titleText.text = TextPresets.Get(TextPresets.Stop_ads);
			messageText.text = (CoreDataOptions.noADSTextEnabled ? TextPresets.Get(TextPresets.Ads_are_completely_removed) : " ");
			btnText.text = TextPresets.Get(TextPresets.Watch_AD);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			btnWatchVideo.OnButtonClick -= watchVideo;
			// Pairs with the subscription made in ShowAd, so a reward from a video that is still
			// pending cannot reach a closed popup.
			MobMediationSDK.OnAdRewardedSuccess -= onAdRewardedVideoResultSuccess;
		}

		private void watchVideo(object sender)
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				UnityEngine.Debug.Log("SplashADSMessage.watchVideo : ShowAd StopADS");
			}
			ShowAd();
		}

		public override void CloseSplash()
		{
			// Without a splash controller the popup only hides itself.
			if (SplashController.Instance != null)
			{
				SplashController.Instance.CloseSplash(splashName);
			}
			else
			{
				base.gameObject.SetActive(false);
			}
		}

		private void ShowAd()
		{
			// When no stop-ads video is available, the click does nothing.
			if (MobMediationSDK.IsRewardedVideoAvalible(MobMediationManager.ADZones.stopADS))
			{
				// The handler is attached only for this video and removed in the success handler.
				// If the video never succeeds it stays attached until the popup is disabled.
				MobMediationSDK.OnAdRewardedSuccess -= onAdRewardedVideoResultSuccess;
				MobMediationSDK.OnAdRewardedSuccess += onAdRewardedVideoResultSuccess;
				if (SplashDevMenu.isLogDebugInfo)
				{
					UnityEngine.Debug.Log("SplashADSMessage.ShowAd : zoneIDStopADS");
				}
				MobMediationSDK.ShowRewardedVideo(MobMediationManager.ADZones.stopADS, $"{this.splashName}");
			}
		}

		private void onAdRewardedVideoResultSuccess()
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				UnityEngine.Debug.Log("SplashADSMessage.onAdRewardedVideoFinished");
			}
			// BlockAd is the alarm that Settings.checkActiveADSButton tests, so the stop-ads
			// button stays hidden while this alarm runs.
			GlobalTimeCounter.AddNewAlarm("BlockAd", TimerPresets.Block_ad_time, false);
			CloseSplash();
			if (Analytics.Instance != null)
			{
				Analytics.Instance.LogEventFinishWatchAd($"{this.splashName}", "rewarded", "BlockAd", 0);
			}
			MobMediationSDK.OnAdRewardedSuccess -= onAdRewardedVideoResultSuccess;
			// Makes every enabled Settings page recheck its stop-ads button and lay out its rows
			// again.
			RC2.Settings.UpdateSettingMenu();
		}
	}
}
