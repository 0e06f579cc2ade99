/*
 * Window shown when the current game mode has run out of daily attempts, offering LIFE_BUY_COUNT
 * more attempts either for currency or for watching a rewarded video. OnEnable reads the mode's
 * data, hooks the button and new-day events, lays out the buttons and fills in the icon, price and
 * count. OnDisable unhooks the same three handlers. Both reward paths add the attempts and set the
 * game state to startGame.
 */
namespace RC.UI {
	using RC.Currency;
	using UnityEngine;

	public class NoDailyLivesMessage : BaseWindow {

		[SerializeField]
		private SimpleBtn btnWatchVideo;

		[SerializeField]
		private SimpleBtn btnPay;

		[SerializeField]
		private tk2dTextMesh currencyTextMesh;

		[SerializeField]
		private tk2dTextMesh countLifeMesh;

		[SerializeField]
		private tk2dSprite iconOfAttempts;

		private GameMode.IDataOfGameMode data;

		/// <summary>
		/// Stored in Awake so the pay button can go back to its designed spot after it has been
		/// centered.
		/// </summary>
		private Vector3 btnPayPosition;

		private static NoDailyLivesMessage instanceCache;
		private NoDailyLivesMessage() {}
		public static NoDailyLivesMessage instance {
			get {
                return instanceCache;
			}
		}

        protected override void Awake() {
            base.Awake();
            btnPayPosition = btnPay.transform.localPosition;

            // Only the first window to wake becomes the static instance. Each window then hides
            // itself until OpenSplash is called.
            if (instanceCache == null) {
                instanceCache = gameObject.GetComponent<NoDailyLivesMessage>();
            }

            gameObject.SetActive (false);
        }

		protected override void OnEnable() {
            base.OnEnable();
            // Read again on every enable, so the window follows whatever game mode is current.
            data = RC.CoreData.gameMode.Data;

            btnPay.OnButtonClick += clickPayAction;
			btnWatchVideo.OnButtonClick += clickWatchVideoAction;
			GlobalTimeCounter.NewDayHasCome += updateView;

			// With no video ready, the watch button is hidden and the pay button moves to x = 0,
			// keeping its y and z. Otherwise the saved position is restored.
			if ( !RC.SDK.MobMediationSDK.IsRewardedVideoAvalible(RC.SDK.AdNetwork.MobMediationManager.ADZones.challengeLives) ) {
				btnWatchVideo.gameObject.SetActive(false);
				btnPay.transform.localPosition = new Vector3 (0, btnPay.transform.localPosition.y, btnPay.transform.localPosition.z);
			} else {
				btnWatchVideo.gameObject.SetActive(true);
				btnPay.transform.localPosition = btnPayPosition;
			}

			updateView ();
		}
		
		protected override void OnDisable() {
            base.OnDisable ();
            btnPay.OnButtonClick -= clickPayAction;
			btnWatchVideo.OnButtonClick -= clickWatchVideoAction;
			GlobalTimeCounter.NewDayHasCome -= updateView;
		}

		private void clickWatchVideoAction (object sender) {
            if (SplashDevMenu.isLogDebugInfo == true)
                Debug.Log("NoDailyLivesMessage.clickWatchVideoAction : ShowAd zoneIDdailyLives");
            ShowAd();
		}

		private void clickPayAction (object sender) {
            // buyAttempts is passed as the callback; the other callback slots get null.
            CurrencyManager.TryBuy (data.AttemptsPrice,
				CurrencyManager.REASON_OF_CHANGE.buy_daily_lives,
				null,
				buyAttempts,
				null);
		}

		/// <summary>
		/// Calls OnBuyAttempts, adds LIFE_BUY_COUNT attempts to the current mode's data, closes the
		/// window and starts the game.
		/// </summary>
		private void buyAttempts (object sender = null) {
			var boughtPrice = data.AttemptsPrice;
            
			data.OnBuyAttempts();
			CoreData.gameMode.Data.Attempts += ChallengeData.LIFE_BUY_COUNT;

            CloseSplash();
            CoreData.gameState = CoreData.GameState.startGame;
		}

		public void ShowMessage () {
			OpenSplash ();
		}

		private void updateView () {
            iconOfAttempts.SetSprite (data.AttemptsBigIcon);
			currencyTextMesh.text = data.AttemptsPrice.FormattedValue;
            countLifeMesh.text = "+" + ChallengeData.LIFE_BUY_COUNT;
		}

        private void ShowAd () {
            // Availability is checked again because it may have changed since OnEnable. Each
            // handler is removed before it is added, so repeated clicks never subscribe it twice.
            if (RC.SDK.MobMediationSDK.IsRewardedVideoAvalible(RC.SDK.AdNetwork.MobMediationManager.ADZones.challengeLives)) {
                if (SplashDevMenu.isLogDebugInfo)
                    Debug.Log("NoDailyLivesMessage.ShowAd");
                RC.SDK.MobMediationSDK.OnAdVideoStarted -= onAdRewardedVideoStarted;
                RC.SDK.MobMediationSDK.OnAdVideoStarted += onAdRewardedVideoStarted;
                RC.SDK.MobMediationSDK.OnAdRewardedSuccess -= onAdRewardedVideoResultSuccess;
                RC.SDK.MobMediationSDK.OnAdRewardedSuccess += onAdRewardedVideoResultSuccess;
                RC.SDK.MobMediationSDK.ShowRewardedVideo(RC.SDK.AdNetwork.MobMediationManager.ADZones.challengeLives, splashName.ToString());
            }
        }

        private void onAdRewardedVideoStarted (RC.SDK.MobMediationSDK.AdType adType) {
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("NoDailyLivesMessage.onAdRewardedVideoStarted");
            // The window closes as soon as playback starts, and the handler unsubscribes itself so
            // it runs once per show.
            CloseSplash();
            RC.SDK.MobMediationSDK.OnAdVideoStarted -= onAdRewardedVideoStarted;
        }

        private void onAdRewardedVideoResultSuccess () {
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("NoDailyLivesMessage.onAdRewardedVideoFinished");
            // Grants the same count as a purchase and starts the game. The analytics event is sent
            // only when an Analytics instance exists. The handler then unsubscribes itself.
            data.Attempts += ChallengeData.LIFE_BUY_COUNT;
            CoreData.gameState = CoreData.GameState.startGame;

            if (SDK.Analytics.Instance != null)
                SDK.Analytics.Instance.LogEventFinishWatchAd(splashName.ToString(), "rewarded", "daily_life", ChallengeData.LIFE_BUY_COUNT);
            RC.SDK.MobMediationSDK.OnAdRewardedSuccess -= onAdRewardedVideoResultSuccess;
        }
	}
}
