/*
 * Wraps the KTPlay SDK in one persistent Unity object that logs the player in with their Game
 * Center identity and relays SDK callbacks to the game. Init clones a prefab once and runs
 * InitKTPlay, which registers its callbacks before marking the instance initialized. Availability
 * and activity changes go out through KTPlaySDK's static events, sound callbacks pause and resume
 * AudioManager, and dispatched rewards become spins or currency. Login is attempted at setup, on
 * each Game Center connection and on each Show, but only once GameCenterManager has initialized.
 */
using System;
using UnityEngine;

namespace RC.SDK
{
	public class KTPlayManager : BaseSDKManager
	{
		private static KTPlayManager instanceCache;
		private KTPlayManager () {}

		/// <summary>
		/// Определяет любая активность отображается в НСРК
		/// </summary>
		public bool ActivityStatus {
			get;
			private set;
		}

		//-------------------------------------------------------------
		// СТАТИЧЕСКИЙ ИНТЕРФЕЙС
		//-------------------------------------------------------------
		public static KTPlayManager Instance {
			get{return instanceCache; }
		}

		/// <summary>
		/// True only after InitKTPlay has finished, because InitWasSuccess is set as its last step.
		/// </summary>
		public static bool WasInit{
			get{return (Instance != null && Instance.InitWasSuccess); }
		}

		//Создание синглтониа
		public static void Init(KTPlayManager ktPlayManager){
			// Only the first call creates an instance; later calls are ignored even if they pass a
			// different prefab.
			if(instanceCache == null){
				var newService = Instantiate<KTPlayManager>(ktPlayManager);
				instanceCache = newService;
				instanceCache.InitKTPlay();
			}
		}	

		//-------------------------------------------------------------
		// ИНИЦИАЛИЗАЦИЯ
		//-------------------------------------------------------------
		/// <summary>
		/// Инициализация Менеджера НСРК
		/// </summary>
		public void InitKTPlay()
		{
            if(RC.UI.SplashDevMenu.isLogDebugInfo)
            {
                UnityEngine.Debug.Log("KTPlayManager.InitKTPlay : KTPlay init");
            }
			
			ActivityStatus = false;

			KTPlay.SetAvailabilityChangedDelegate (KTSetAvailabilityChangedDelegate);
			KTPlay.SetActivityStatusChangedDelegate (KTSetActivityStatusChangedDelegate);

			KTPlay.SetViewDidAppearDelegate (delegate {});
			KTPlay.SetViewDidDisappearDelegate (delegate {});

            // While KTPlay plays its own sound the game's audio is paused, and it resumes when
            // that sound stops.
            KTPlay.SetSoundStartDelegate(SetSoundStartDelegate);
            KTPlay.SetSoundStopDelegate(SetSoundStopDelegate);

			KTPlay.SetDidDispatchRewardsDelegate (KTSetDidDispatchRewardsDelegate);

			// Login needs GameCenterManager to be initialized, so the subscription below retries
			// it when Game Center connects later.
			loginWithGameCenter ();

            GameCenterSDK.ConnectWasSuccess += loginWithGameCenter;

            KTAccountManager.SetLoginStatusChangeDelegate (KTSetLoginStatusChangeDelegate);

			DontDestroyOnLoad (gameObject);
			InitWasSuccess = true;
		}

        public bool IsEnabled()
        {
            // Reports false until Game Center is ready, whatever KTPlay's own state is.
            if(!GameCenterManager.WasInit)
            {
                return false;
            }
            return KTPlay.IsEnabled();
        }

        public void Show()
        {
            KTPlay.Show();
            // Retries login on each show for a player not yet logged in.
            loginWithGameCenter();
        }

        public void SetNotificationEnabled(bool state)
        {
            KTPlay.SetNotificationEnabled(state);
        }

        static KTPlay.KTPlayDelegate OnUserUpdatedCallBack;
        static KTPlay.KTPlayDelegate OnMessageUpdatedCallBack;




		#region private

        private void loginWithGameCenter()
        {
            // Does nothing before GameCenterManager initializes; afterwards it publishes current
            // availability and logs in only when KTPlay has no logged-in user, so repeated calls
            // do not log in again.
            if(GameCenterManager.WasInit)
            {
                KTPlaySDK.isEnableEvent(KTPlay.IsEnabled());
                if(!KTAccountManager.isLoggedIn())
                {
                    KTAccountManager.LoginWithGameUser(GameCenterSDK.GetUserID(), KTLoginVithUserDelegate);
                }
            }
        }

		private void KTSetAvailabilityChangedDelegate(bool isEnabled) {
            if(RC.UI.SplashDevMenu.isLogDebugInfo)
            {
                UnityEngine.Debug.Log("KTPlayManager.KTSetAvailabilityChangedDelegate : " + isEnabled);
            }
            // Listeners always get false while Game Center is not initialized, whatever KTPlay
            // reports.
            if (!GameCenterManager.WasInit)
            {
                KTPlaySDK.isEnableEvent(false);
                return;
            }
            KTPlaySDK.isEnableEvent(isEnabled);
		}

        private void SetSoundStartDelegate() { AudioManager.PauseAudio(); }
        private void SetSoundStopDelegate() { AudioManager.PlayAudio(); }

		private void KTSetActivityStatusChangedDelegate(bool hasActivityStatus) {
            if(RC.UI.SplashDevMenu.isLogDebugInfo)
            {
                UnityEngine.Debug.Log("KTPlayManager.KTSetActivityStatusChangedDelegate : " + hasActivityStatus);
            }
			// Stored so KTPlaySDK.ActivityStatus can read it, and also pushed to
			// isActivityEnableEvent listeners.
			ActivityStatus = hasActivityStatus;
            KTPlaySDK.isActivityEnableEvent(ActivityStatus);
		}

		private void KTSetDidDispatchRewardsDelegate(KTPlayReward reward) {
			for (int i = 0; i < reward.items.Count; i++) {
				KTPlayRewardsItem item = (KTPlayRewardsItem)reward.items[i];
				// An item id of exactly "spins" (case-sensitive) adds its value to SpinsAvailable;
				// any other id is upper-cased and compared with every CurrencyType name, crediting
				// each match with the ktplay_gift reason, and an id that matches nothing is
				// dropped.
				if (item.typeId.Equals ("spins")) {
					CoreData.SpinsAvailable += (int)item.value;
				}else{
                    foreach (RC.Currency.CurrencyType cType in Enum.GetValues(typeof(RC.Currency.CurrencyType)))
                    {
                        if (item.typeId.ToUpper().Equals(cType.ToString().ToUpper()))
                        {
                            RC.Currency.CurrencyManager.AddMoney((int)item.value, cType, RC.Currency.CurrencyManager.REASON_OF_CHANGE.ktplay_gift);
                            continue;
                        }
                    }
				}
			}
		}

		private void KTSetLoginStatusChangeDelegate(bool isLoggedIn, KTUser user) {
            if (isLoggedIn)
            {
                if (RC.UI.SplashDevMenu.isLogDebugInfo) UnityEngine.Debug.Log("KTPlayManager.KTSetLoginStatusChangeDelegate : logged in.");
            }
            else
            {
                if (RC.UI.SplashDevMenu.isLogDebugInfo) UnityEngine.Debug.Log("KTPlayManager.KTSetLoginStatusChangeDelegate : logged out.");
            }
        }

        private void KTSetNickNameDelegate(KTUser user, KTError error) {
            if (error == null)
            {
                if (RC.UI.SplashDevMenu.isLogDebugInfo) UnityEngine.Debug.Log("KTPlayManager.KTSetNickNameDelegate : nick name success.");
            }
            else
            {
                UnityEngine.Debug.LogError("KTPlayManager.KTSetNickNameDelegate : nick name failed with error: " + error.code + " " + error.description);
            }
        }
			
		private void KTLoginVithUserDelegate (KTUser user, KTError error) {
            if (error == null)
            {
                if (RC.UI.SplashDevMenu.isLogDebugInfo) UnityEngine.Debug.Log("KTPlayManager.VithUserDelegate : logged success.");
                // After a successful login the KTPlay nickname is set to the Game Center user
                // name; failures of either step are logged as errors even when debug logging is
                // off.
                KTAccountManager.SetNickname(GameCenterSDK.GetUserName(), KTSetNickNameDelegate);
            }
            else
            {
				UnityEngine.Debug.LogError("KTPlayManager.VithUserDelegate : logged failed with error: " + error.code + " " + error.description);
			}
		}

		#endregion
	}
}
