/*
 * Runs the settings page. On enable it copies the stored sound states into the toggles, subscribes
 * the button, toggle and application events, and joins the static UpdateSettingMenu delegate so
 * other screens can ask it to refresh. Toggling a sound switch writes straight to CoreDataOptions,
 * and the language, stop-ads and stats buttons open their splashes. The rows are laid out again
 * through the Positioning groups whenever the stop-ads button may have changed, or when a connect
 * succeeds while sync is enabled. OnDisable undoes each subscription that OnEnable made.
 */
using System;
using RC;
using RC.SDK;
using RC.UI;
using UnityEngine;

namespace RC2
{
	/// <summary>
	/// Settings page: sound toggles, language, stats, synchronize and a stop-ads button shown only when an
	/// ad-removal video applies.
	/// </summary>
	public class Settings : MonoBehaviour
	{
		[SerializeField]
		private Positioning[] positionings;

		[SerializeField]
		private Page page;

		[SerializeField]
		private SimpleBtn languageButton;

		[SerializeField]
		private SimpleBtn stopAdsButton;

		[SerializeField]
		private SimpleBtn statsButton;

		[SerializeField]
		private SimpleBtn synchronizeButton;

		[SerializeField]
		private BtnOnOff soundMusicButton;

		[SerializeField]
		private BtnOnOff soundEffectButton;

		/// <summary>
		/// Starts as an empty delegate, so callers can invoke it without a null check; each enabled
		/// Settings adds its updateMenuAction.
		/// </summary>
		public static Action UpdateSettingMenu = delegate
		{
		};

		private void Awake()
		{
			// Assigned rather than added, so it replaces any earlier page handler.
			page.OnComeInStart = comeInThisPageStart;
			base.gameObject.SetActive(false);
		}

		private void OnEnable()
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				UnityEngine.Debug.Log("Settings.OnEnable (141f31)");
			}
			soundEffectButton.stateOn = CoreDataOptions.soundEffectActive;
			soundMusicButton.stateOn = CoreDataOptions.soundMusicActive;
			GlobalTimeCounter.OnApplicationActive += onApplicationActive;
			GameCenterSDK.ConnectWasSuccess += btnSynchronizeCreate;
			languageButton.OnButtonClick += languageButtonClick;
			stopAdsButton.OnButtonClick += stopAdsButtonClick;
			statsButton.OnButtonClick += statsButtonClick;
			synchronizeButton.OnButtonClick += btnSynchronizeClick;
			soundMusicButton.OnStateChanged += soundMusicButtonClick;
			soundEffectButton.OnStateChanged += soundEffectButtonClick;
			// The matching Delegate.Remove in OnDisable works because a new Action over the same
			// method and instance compares equal to this one.
			Settings.UpdateSettingMenu = (Action)Delegate.Combine(Settings.UpdateSettingMenu, new Action(updateMenuAction));
			// Visibility is settled before Positionin, because Positioning places only active
			// rows; the reverse order would leave a gap or overlap.
			checkActiveADSButton();
			Positionin();
		}

		private void OnDisable()
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				UnityEngine.Debug.Log("Settings.OnDisable (141f31)");
			}
			languageButton.OnButtonClick -= languageButtonClick;
			stopAdsButton.OnButtonClick -= stopAdsButtonClick;
			statsButton.OnButtonClick -= statsButtonClick;
			synchronizeButton.OnButtonClick -= btnSynchronizeClick;
			soundMusicButton.OnStateChanged -= soundMusicButtonClick;
			soundEffectButton.OnStateChanged -= soundEffectButtonClick;
			Settings.UpdateSettingMenu = (Action)Delegate.Remove(Settings.UpdateSettingMenu, new Action(updateMenuAction));
			GlobalTimeCounter.OnApplicationActive -= onApplicationActive;
			GameCenterSDK.ConnectWasSuccess -= btnSynchronizeCreate;
		}

		public void Positionin()
		{
			Positioning[] array = positionings;
			foreach (Positioning positioning in array)
			{
				positioning.Positionin();
			}
		}

		private void onApplicationActive(int flag)
		{
			// Only flag 1 triggers a recheck; other values are ignored.
			if (flag == 1)
			{
				checkActiveADSButton();
			}
		}

		private void updateMenuAction()
		{
			checkActiveADSButton();
			Positionin();
		}

		private void btnSynchronizeCreate()
		{
			// A connect while sync is off leaves the layout as it is.
			if (SyncManager.IsSyncEnabled)
			{
				Positionin();
			}
		}

		private void languageButtonClick(object sender)
		{
			SplashController.Instance.splashSwitchLanguage.OpenSplash();
		}

		private void stopAdsButtonClick(object sender)
		{
			SplashController.Instance.splashADSMessage.OpenSplash();
		}

		private void statsButtonClick(object sender)
		{
			SplashController.Instance.splashStatistics.OpenAndSetContent();
		}

		private void helpButtonClick(object sender)
		{
			SplashController.Instance.splashHelp.OpenSplash();
		}

		private void btnSynchronizeClick(object sender)
		{
			SyncManager.StartForceSync();
		}

		private void forumButtonClick(object sender)
		{
			UnityEngine.Application.OpenURL(URLPresets.Forums_Page_RoverCraft);
		}

		private void facebookButtonClick(object sender)
		{
			UnityEngine.Application.OpenURL(URLPresets.Facebook_Page_RoverCraft);
		}

		private void gameCenterButtonClick(object sender)
		{
			GameCenterSDK.OpenDefBoard();
		}

		private void achievementsButtonClick(object sender)
		{
			GameCenterSDK.OpenAchievements();
		}

		private void soundEffectButtonClick(bool state)
		{
			CoreDataOptions.soundEffectActive = state;
		}

		private void soundMusicButtonClick(bool state)
		{
			CoreDataOptions.soundMusicActive = state;
		}

		private void everyplayRecordButtonClick(bool state)
		{
			CoreDataOptions.EveryplayEnable = state;
		}

		private void comeInThisPageStart()
		{
			BarController.Instance.gameObject.SetActive(false);
			KTplayButtonController.Show(this);
		}

		private void checkActiveADSButton()
		{
			// The button is hidden for new players still inside the early start-count and
			// install-hours window, after any purchase receipt or in-app purchase, while the
			// BlockAd alarm is running, or when interstitials are off or no stop-ads video is
			// loaded. Otherwise the button is shown.
			if ((CoreData.MainData.CountOfStartingGame <= CoreDataSocial.AdBeforeStartsIteration && CoreData.TimeAfterInstall.TotalHours < CoreDataSocial.AdBeforeHours) || PlayerPrefs.GetInt("TransactionReceiptIndex", 0) > 0 || CoreData.MainData.SeqiAP > 0 || GlobalTimeCounter.AlarmIsActive("BlockAd") || !MobMediationSDK.IsInterstitialActive || !MobMediationSDK.IsRewardedVideoAvalible(RC.SDK.AdNetwork.MobMediationManager.ADZones.stopADS))
			{
				// Both parts of the first clause must hold. For example, with a start limit of 3
				// and an hour limit of 24, a third start 30 hours after install fails the hours
				// test, so that clause no longer hides the button.
				if (SplashDevMenu.isLogDebugInfo)
				{
					UnityEngine.Debug.Log("Settings.checkActiveADSButton : TurnOFF ADS button: ");
				}
				stopAdsButton.gameObject.SetActive(false);
			}
			else
			{
				stopAdsButton.gameObject.SetActive(true);
			}
		}
	}
}
