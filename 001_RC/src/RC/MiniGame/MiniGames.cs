/*
 * Runs a roulette mini-game screen. The status property is a state machine: Start passes on to
 * Ready or Unavailable, and Ready goes through Spin and ShowResult back to Start. Each state
 * switches the lamp patterns, the lever and the wheel rotation tween. Spins come from a timed
 * grant checked against NTP time, from rewarded videos and from a currency purchase. While the
 * roulette is Unavailable, updateBuyButton chooses which of these offers the single buy button
 * shows. OnEnable subscribes to app, ad, store, date and spin-count events, and OnDisable removes
 * those subscriptions and forces Unavailable.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using RC2;
using RC.DataItem;
using RC.Currency;
using RC.UI;

using RC.SDK;

using RC.SDK.AdNetwork;

namespace RC.MiniGame
{	
	public class MiniGames : MonoBehaviour
	{
		/// <summary>
		/// Cap for spins granted by time. addSpinAndSaveTime fills only up to it, and the free-spin
		/// timer hides once the count reaches it. Purchases and rewarded videos add spins without
		/// checking it.
		/// </summary>
		public static int MaxCountOfSpins = 3;

		/// <summary>
		/// Sprite id written to every spin-count lamp when the roulette becomes Unavailable.
		/// </summary>
		private const int LIGHT_OFF_SPRITE_ID = 105;

		public enum Statuses
		{
			Start,
			Unavailable,
			Ready,
			Spin,
			ShowResult
		}

		private enum ButtonStatus
		{
			None,
			WatchAd,
			Buy,
			Nothing,
			SoldOut
		}

		[Header("BuyButton")]
		[SerializeField] private Transform buyButtonCotainer;
		[SerializeField] private ShadowTextMesh buyButtonTitleText;
		[SerializeField] private ShadowTextMesh buyButtonText;
		[SerializeField] private SimpleBtn buyButton;
		[SerializeField] private GameObject soldOutButton;

		[Header("BackButton")]
		[SerializeField] private CustomizerAction backButton;
		[SerializeField] private AnimationCurve backButtonAnimation;
		[SerializeField] private float backButtonAnimationDuration;

		[Header("Roulette")]
		[SerializeField] private Transform spinningPart;
		[SerializeField] private tk2dTextMesh countOfSpinsText;
		[SerializeField] private LampsContainer lampsAroundSpinsCount;
		[SerializeField] private Lever lever;
		[SerializeField] private LampsContainer arrowIndicators;

		[SerializeField] private AnimationCurve spinningAnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		/// <summary>
		/// Duration of one full lamp cycle. LampsContainer waits duration / lamps.Length per step,
		/// so 2 s over 10 lamps gives 0.2 s per step.
		/// </summary>
		float normalLampsSpeed = 2;
		float fastLampSpeed = 0.3f;

		[Header("Other")]
		[SerializeField] private RouletteResult rouletteResult;
		[SerializeField] private Page page;

		/// <summary>
		/// Starts as Unavailable, so the onSpinsAvailableChanged call in OnEnable moves it to
		/// Start.
		/// </summary>
		private Statuses statusCache = Statuses.Unavailable;
		private ButtonStatus buttonStatusCache = ButtonStatus.Nothing;
		private bool showBackButtonCache = true;

		/// <summary>
		/// Static, so it outlives disabling. successReaction sets it, and resetBuyButton clears it.
		/// </summary>
		static bool soldOut;
		/// <summary>
		/// -1 means PlayerPrefs has not been read yet.
		/// </summary>
		int adWatchesForSpinsAvailableCache = -1;

		[Header("FreeSpin Timer")]
		[SerializeField] GameObject freeSpinTimerContainer;
		[SerializeField] tk2dBaseSprite freeSpinTimerIcon;
		[SerializeField] tk2dTextMesh freeSpinTimerText;

		float timer;
		Tween spinningAnimationCache;
		Tween backButtonTweenCache;
		Tween buyButtonTweenCache;

		/// <summary>
		/// A value at or below zero makes the nextFreeSpinIn getter recompute it from SpinTime.
		/// </summary>
		float nextFreeSpinInCache = -1;
		bool freeSpinTimerEnableCache;

		static MiniGames instanceCache;

		public Statuses status
		{
			get { return statusCache; }
			private set
			{
				// Setting the current state again does nothing, so no state's side effects run
				// twice in a row.
				if (value == statusCache)
				{
					return;
				}
				var oldValue = statusCache;
				statusCache = value;
				Debug.LogFormat("MiniGames.status (3f3bfe-0) : Change status of roulette frome {0} to {1} ", oldValue.ToString(), statusCache.ToString());
				switch (statusCache)
				{
					case Statuses.Start:
						showBackButton = true;
						// Start is transient: the nested assignment runs the Ready or Unavailable
						// branch first, and updateBuyButton then sees that final state.
						if (CoreData.SpinsAvailable > 0)
						{
							status = Statuses.Ready;
						}
						else
						{
							status = Statuses.Unavailable;
						}
						updateBuyButton();

						break;
					case Statuses.Unavailable:
						page.LockBack = false;
						// Coroutines cannot be started on an inactive object, so the arrows are
						// only stopped when the screen is hidden.
						if (gameObject.activeInHierarchy)
						{
							arrowIndicators.FinishLoopAnimation();
						}
						else
						{
							arrowIndicators.KillAnimation();
						}
						lampsAroundSpinsCount.KillAnimation().SetAllBySpriteId(LIGHT_OFF_SPRITE_ID);
						lever.SetEnable(false);
						spinningAnimation = null;
						break;
					case Statuses.Ready:
						showBackButton = true;
						lampsAroundSpinsCount.ResetLooping().StartLoopAnimation().SetDuration(normalLampsSpeed);
						arrowIndicators.ResetLooping().StartLoopAnimation().SetDuration(1);
						lever.SetEnable(true);
						// OnUp fires as soon as the lever is released. OnPull fires at the bottom
						// of the pull tween and starts the spin.
						lever.OnUp = () => { showBackButton = false; };
						lever.OnPull = () => { status = Statuses.Spin; };
						break;
					case Statuses.Spin:
						showBackButton = false;
						// The target sector is chosen before the tween. The end angle is -1800 +
						// angle, which is five full turns plus the sector; an angle of 45 gives a
						// z of -1755. FastBeyond360 keeps those turns.
						Sectors.FindeNewSector();
						// Cleared so that another pull cannot restart a spin that is already
						// running.
						lever.OnPull = null;
						lampsAroundSpinsCount.SetDuration(fastLampSpeed);
						arrowIndicators.FinishLoopAnimation().SetDuration(fastLampSpeed);
						spinningAnimation = spinningPart
							.DOLocalRotate(
								Vector3.forward * (-1800 + Sectors.CurrentSectorAngle), 3, RotateMode.FastBeyond360
							).SetEase(Ease.InOutCubic).SetEase(spinningAnimationCurve)
							.OnComplete(
								() =>
								{
									status = Statuses.ShowResult;
								}
							);
						// The spin is taken when the wheel starts. onSpinsAvailableChanged leaves
						// the state alone here, because it only acts on Unavailable.
						CoreData.SpinsAvailable -= 1;
						break;
					case Statuses.ShowResult:
						showBackButton = false;
						lampsAroundSpinsCount.StartBlinkAnimation();
						// One-shot handler: it returns the roulette to Start and then removes
						// itself from OnComplete.
						rouletteResult.OnComplete += () =>
						{
							status = Statuses.Start;
							rouletteResult.OnComplete = null;
						};
						rouletteResult.Show();
						break;
				}
			}
		}

		private ButtonStatus buttonStatus
		{
			get { return buttonStatusCache; }
			set
			{
				if (buttonStatusCache == value)
				{
					return;
				}
				var oldValue = buttonStatusCache;
				buttonStatusCache = value;
				Debug.LogFormat("MiniGames.buttonStatus (3f3bfe-1) : Change status of button frome {0} to {1} ", oldValue.ToString(), buttonStatusCache.ToString());

				// The handler for the old state is unsubscribed first, so a click never calls both
				// buySpin and watchAd.
				switch (oldValue)
				{
					case ButtonStatus.Buy:
						buyButton.OnButtonClick -= buySpin;
						break;
					case ButtonStatus.WatchAd:
						buyButton.OnButtonClick -= watchAd;
						break;
				}

				bool buttonActive = false;
				buyButtonTitleText.gameObject.SetActive(false);
				soldOutButton.gameObject.SetActive(false);

				switch (buttonStatusCache)
				{
					case ButtonStatus.Buy:
						// If the shop has no SPINSPACK1 entry, buttonActive stays false and the
						// container hides even though the state is Buy.
						if (CoreDataShop.Purchases.ContainsKey(CoreDataShop.PurchaseType.SPINSPACK1))
						{
							buyButtonTitleText.gameObject.SetActive(true);
							buyButtonTitleText.setText(TextPresets.Get(TextPresets.Buy_spins));

							buttonActive = true;
							buyButtonText.setText(TextFormatter.FormatCurrency(CoreDataShop.Purchases[CoreDataShop.PurchaseType.SPINSPACK1].GameCurrency));
							buyButton.OnButtonClick += buySpin;
						}
						break;
					case ButtonStatus.WatchAd:
						buyButtonTitleText.gameObject.SetActive(true);
						buyButtonTitleText.setText(TextPresets.Get(TextPresets.ROULETTE_ONE_MORE_TIME));
						buttonActive = true;
						buyButtonText.setText(TextPresets.Get(TextPresets.WATCH_VIDEO));
						buyButton.OnButtonClick += watchAd;
						break;
					case ButtonStatus.SoldOut:
						soldOutButton.gameObject.SetActive(true);
						break;
				}

				// Hiding disables input at once, then scales the container to 0 and deactivates
				// it. Showing activates the container, scales it to 1 and enables input only when
				// the tween completes.
				if (buyButtonCotainer.gameObject.activeSelf && !buttonActive)
				{
					buyButton.enabled = false;
					buyButtonTween = buyButtonCotainer.DOScale(0, backButtonAnimationDuration).OnComplete(
						() =>
						{
							buyButtonCotainer.gameObject.SetActive(false);
						}
					);
				}
				else if (!buyButtonCotainer.gameObject.activeSelf && buttonActive)
				{
					buyButtonCotainer.gameObject.SetActive(true);
					buyButtonTween = buyButtonCotainer.DOScale(1, backButtonAnimationDuration)
					.SetEase(backButtonAnimation).OnComplete(
						() =>
						{
							buyButton.enabled = true;
						}
					);
				}
			}
		}

		private bool showBackButton
		{
			set
			{
				if (showBackButtonCache == value)
				{
					return;
				}
				showBackButtonCache = value;
				// While the screen is inactive, the final scale, enabled state and back lock are
				// applied directly, without tweens.
				if (!gameObject.activeInHierarchy)
				{
					backButton.transform.localScale = Vector3.one;
					backButton.enabled = value;
					backButton.gameObject.SetActive(value);
					page.LockBack = !value;
					return;
				}
				// Input and the page back lock are released only after the scale-up finishes. On
				// hiding, both are blocked before the scale-down starts.
				if (value)
				{
					backButtonTween = backButton.transform.DOScale(1, backButtonAnimationDuration)
					.SetEase(backButtonAnimation).OnComplete(
						() =>
						{
							backButton.enabled = true;
							page.LockBack = false;
						}
					);
				}
				else
				{
					backButton.enabled = false;
					page.LockBack = true;
					backButtonTween = backButton.transform.DOScale(0, backButtonAnimationDuration);
				}
			}
		}

		private int adWatchesForSpinsAvailable
		{
			get
			{
				if (adWatchesForSpinsAvailableCache < 0)
				{
					// Loaded lazily. The setter writes each change back to the same key and
					// refreshes the buy button.
					adWatchesForSpinsAvailableCache = PlayerPrefs.GetInt("AdWathesForSpinRemains", 0);
				}
				return adWatchesForSpinsAvailableCache;
			}
			set
			{
				Debug.LogFormat("MiniGames.adWatchesForSpinsAvailable (3f3bfe-2) : status : Change adWatchesForSpinsAvailableCache frome {0} to {1} ", adWatchesForSpinsAvailable, value);
				adWatchesForSpinsAvailableCache = value;
				updateBuyButton();
				PlayerPrefs.SetInt("AdWathesForSpinRemains", adWatchesForSpinsAvailableCache);
			}
		}

		Tween spinningAnimation
		{
			get { return spinningAnimationCache; }
			set { DOEAnimation.SetTween(ref spinningAnimationCache, value); }
		}

		Tween backButtonTween
		{
			set { DOEAnimation.SetTween(ref backButtonTweenCache, value); }
		}


		Tween buyButtonTween
		{
			set { DOEAnimation.SetTween(ref buyButtonTweenCache, value); }
		}

		private float nextFreeSpinIn
		{
			get
			{
				// When the countdown has run out, this recomputes it from SpinTime before the
				// value is returned.
				if (nextFreeSpinInCache <= 0)
				{
					updateFreeSpinTimer();
				}
				return nextFreeSpinInCache;
			}
			set
			{
				nextFreeSpinInCache = value;
				freeSpinTimerText.text = TextFormatter.FormatTimeHhmmss(nextFreeSpinInCache);
				// Updates the time text and re-lays out the icon beside it on every change.
				RC2Utill.PositionIconAndText(freeSpinTimerIcon, freeSpinTimerText, RC2Utill.Anchor.Middle, 0.1f, false, true);
			}
		}

		private bool freeSpinTimerEnable
		{
			get
			{
				return freeSpinTimerEnableCache;
			}
			set
			{
				freeSpinTimerEnableCache = value;
				freeSpinTimerContainer.SetActive(value);
			}
		}

		static public MiniGames instance
		{
			get
			{
				return RC2Utill.GetInstance(ref instanceCache);
			}
		}

		void Awake()
		{
			// The instance is stored before anything else. The lamps get this MonoBehaviour as
			// their coroutine host, and the object hides itself until its page activates it.
			instanceCache = this;
			lampsAroundSpinsCount.Init(this);
			arrowIndicators.Init(this);
			Sectors.InitSectors(rouletteResult, spinningPart);
			gameObject.SetActive(false);
			page.OnComeInStart = comeInThisPage;
		}

		void OnEnable()
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("MiniGames.OnEnable (3f3bfe-3)");
			}

			GlobalTimeCounter.OnApplicationActive += onApplicationActive;
			MobMediationSDK.OnAdRewardedSuccess += onAdRewardedVideoResultSuccess;
			NativeSDK.StoreSendCallbackEvent += resetBuyButton;
			NTP.DateChanged += onDateChanged;

			CoreData.OnSpinsAvailableChanged += onSpinsAvailableChanged;
			// Called once so the count text, the state and the timer match the current data
			// straight away.
			onSpinsAvailableChanged();
			updateBuyButton();

			// When Sectors has a stored result, the wheel jumps to that sector's angle and the
			// result is shown again.
			if (Sectors.TryLoad)
			{
				status = Statuses.ShowResult;
				spinningPart.transform.localRotation = Quaternion.Euler(0, 0, Sectors.CurrentSectorAngle);
			}
		}

		void OnDisable()
		{
			// Forcing Unavailable and Nothing stops the lamps and lever and unsubscribes the
			// button's click handler.
			status = Statuses.Unavailable;
			buttonStatus = ButtonStatus.Nothing;
			CoreData.OnSpinsAvailableChanged -= onSpinsAvailableChanged;
			GlobalTimeCounter.OnApplicationActive -= onApplicationActive;
			MobMediationSDK.OnAdRewardedSuccess -= onAdRewardedVideoResultSuccess;
			NativeSDK.StoreSendCallbackEvent -= resetBuyButton;
			NTP.DateChanged -= onDateChanged;
			CoreData.OnSpinsAvailableChanged -= updateFreeSpinTimer;
		}

		void Update()
		{
			if (!freeSpinTimerEnable)
			{
				return;
			}
			// Time builds up and is subtracted in one chunk each time more than a second has
			// passed. After 1.02 s, 1.02 is taken from the countdown and the timer resets.
			timer += Time.deltaTime;
			if (timer > 1)
			{
				nextFreeSpinIn -= timer;
				timer = 0;
			}
		}

		void addSpin(int newSpins)
		{
			if (GameEventsData.SomeGameEventIsActive)
			{
				GameEvent gameEvent = GameEventsData.ActiveGameEvent;
				if (gameEvent.CurrentEventTarget == GameEvent.EventTarget.Roulette
					&& gameEvent.CurrentEventType == GameEvent.EventType.DoubleCount)
				{
					// During a DoubleCount roulette event the amount is doubled.
					newSpins *= 2;
				}
			}
			Debug.LogFormat("MiniGames.addSpin (3f3bfe-4) : newSpins : {0}", newSpins);
			CoreData.SpinsAvailable += newSpins;
		}

		void addSpinAndSaveTime(int newSpins)
		{
			// The ad allowance is reset and the spin time saved before the cap check, so a time
			// grant refills the ads even when no spin fits.
			adWatchesForSpinsAvailable = CoreDataShop.AdWatchesForSpins;
			SpinTime.SaveSpinTime();

			if (CoreData.SpinsAvailable > MaxCountOfSpins)
			{
				return;
			}

			// Clamps to the free room below the cap. With a cap of 3, 1 spin held and 4 granted, 2
			// are added. addSpin doubles after this clamp.
			var freeSpace = Mathf.Max(0, MaxCountOfSpins - CoreData.SpinsAvailable);
			newSpins = Mathf.Min(newSpins, freeSpace);
			Debug.LogFormat("MiniGames.addSpinAndSaveTime (3f3bfe-5)");
			addSpin(newSpins);
		}

		public void newSpinByTime()
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("MiniGames.newSpinByTime (3f3bfe-2)");
			}

			// Without NTP time no grant is checked at all.
			if (!NTP.IsOk)
			{
				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("MiniGames.newSpinByTime (3f3bfe-3) : No access to a NTP server");
				}
				return;
			}

			// First run: this records the time and gives one spin. The PlayerPrefs key makes sure
			// that spin is given only once.
			if (SpinTime.PrevFreeSpinTime == null)
			{
				SpinTime.SaveSpinTime();

				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("MiniGames.newSpinByTime (3f3bfe-4) : First launch game");
				}

				if (!PlayerPrefs.HasKey("WereGivenSpin"))
				{
					CoreData.SpinsAvailable++;
					adWatchesForSpinsAvailable = CoreDataShop.AdWatchesForSpins;
					PlayerPrefs.SetInt("WereGivenSpin", 1);
					if (SplashDevMenu.isLogDebugInfo)
					{
						Debug.Log("MiniGames.newSpinByTime (3f3bfe-5) : Give spin first time");
					}
				}
				return;
			}

			// SpinTime counts how many grants are due, and only a positive count is added.
			var countOfSpins = SpinTime.CountOfDateToGiveSpin();
			if (countOfSpins > 0)
			{
				addSpinAndSaveTime(countOfSpins);
			}
		}

		void provide()
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("MiniGames.Provide (3f3bfe-6)");
			}

			// A purchase adds 5 spins with no cap. resetBuyButton then clears soldOut, so it is
			// false again by the time successReaction returns.
			CoreData.SpinsAvailable += 5;
			resetBuyButton();
		}

		void buySpin(object obj)
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("MiniGames.buySpin (3f3bfe-7)");
			}
			if (CoreDataShop.Purchases.ContainsKey(CoreDataShop.PurchaseType.SPINSPACK1))
			{
				// successReaction runs on success. Nothing is passed for the other outcome.
				CurrencyManager.TryBuy(CoreDataShop.Purchases[CoreDataShop.PurchaseType.SPINSPACK1].GameCurrency,
										CurrencyManager.REASON_OF_CHANGE.buy_spins, this, successReaction, null);
			}
		}

		void successReaction(object sender)
		{
			soldOut = true;
			buttonStatus = ButtonStatus.SoldOut;
			provide();

		}

		void watchAd(object obj)
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("MiniGames.watchAd (3f3bfe-8)");
			}
			// When no video is ready, the button is refreshed so it can fall back to Buy or
			// SoldOut. The reward arrives through OnAdRewardedSuccess.
			if (MobMediationSDK.IsRewardedVideoAvalible(MobMediationManager.ADZones.freeSpin))
			{
				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("MiniGames.watchAd (3f3bfe-9) : ShowAd zoneIDrouletteSpin");
				}
				MobMediationSDK.ShowRewardedVideo(MobMediationManager.ADZones.freeSpin, "Roulette");
			}
			else
			{
				updateBuyButton();
			}
		}

		void onAdRewardedVideoResultSuccess()
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("MiniGames.onAdRewardedVideoFinished (3f3bfe-11) : SplashRoulette: Video for additional spin was finished.");
			}
			// One spin per video, or two during a DoubleCount event, with no cap. The decrement
			// saves itself and refreshes the button.
			var spinCount = 1;
			addSpin(spinCount);
			adWatchesForSpinsAvailable--;
			if (RC.SDK.Analytics.Instance != null)
			{
				RC.SDK.Analytics.Instance.LogEventFinishWatchAd("Roulette", "rewarded", "Spins", spinCount);
			}
		}

		void onDateChanged(DateTime date)
		{
			newSpinByTime();
			updateFreeSpinTimer();
		}

		void onSpinsAvailableChanged()
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("MiniGames.onSpinsAvailableChanged (3f3bfe-13)");
			}
			newSpinByTime();
			updateFreeSpinTimer();
			countOfSpinsText.text = CoreData.SpinsAvailable.ToString();
			// Only Unavailable is left here. Any other state keeps running, so a change of count
			// never interrupts a spin.
			if (status == Statuses.Unavailable)
			{
				status = Statuses.Start;
			}
			updateBuyButton();
		}

		void onApplicationActive(int stat)
		{
			Debug.LogFormat("MiniGames.onApplicationActive (3f3bfe-14) : (stat : {0})", stat);
			newSpinByTime();
			updateFreeSpinTimer();
			if (spinningAnimation != null)
			{
				// A stat of 0 pauses the wheel tween. Any other value resumes it.
				if (stat == 0)
				{
					spinningAnimation.Pause();
				}
				else
				{
					spinningAnimation.Play();
				}
			}
		}

		void comeInThisPage()
		{
			BarController.Show(this);
			KTplayButtonController.Instance.gameObject.SetActive(false);
		}

		void updateBuyButton()
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("MiniGames.updateBuyButton (3f3bfe-15)");
			}
			// Priority order: any state but Unavailable hides the offer. After that come an
			// available video with allowance left, then soldOut, then Buy.
			if (status != Statuses.Unavailable)
			{
				buttonStatus = ButtonStatus.None;
			}
			else if (MobMediationSDK.IsRewardedVideoAvalible(MobMediationManager.ADZones.freeSpin)
				  && adWatchesForSpinsAvailable > 0)
			{
				buttonStatus = ButtonStatus.WatchAd;
			}
			else
			if (soldOut)
			{
				buttonStatus = ButtonStatus.SoldOut;
			}
			else
			{
				buttonStatus = ButtonStatus.Buy;
			}
		}
		/// <summary>
		/// Static because it is subscribed to the static store event. It works through instance
		/// when one exists.
		/// </summary>
		static void resetBuyButton()
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("MiniGames.resetBuyButton (3f3bfe-16)");
			}
			soldOut = false;
			if (instance != null)
			{
				instance.updateBuyButton();
			}
		}
		void updateFreeSpinTimer()
		{
			var nextSpinTime = SpinTime.GetNextSpinTime();
			// The timer hides at or above the cap, or when SpinTime has no next time.
			if (CoreData.SpinsAvailable >= MaxCountOfSpins || nextSpinTime == null)
			{
				freeSpinTimerEnable = false;
				nextFreeSpinIn = -1;
				return;
			}
			freeSpinTimerEnable = true;
			// Example: a next spin at 12:00:00 with an offset now of 11:59:30 gives 30 seconds.
			var now = NTP.Instance.DateNow + SpinTime.PrevFreeSpinTimeOffset;
			nextFreeSpinIn = (float)(((DateTime)nextSpinTime) - now).TotalSeconds;
		}
	}

	[Serializable]
	class LampsContainer
	{
		[SerializeField] Transform container;
		[SerializeField] float duration = 1;
		[SerializeField] int[] spriteIds;

		bool looping;
		int current;
		tk2dBaseSprite[] lamps;
		MonoBehaviour coroutineSource;
		Coroutine animationCache;

		IEnumerator animation
		{
			// Any running pattern is stopped first, so only one runs at a time. Assigning null
			// just stops it.
			set
			{
				if (animationCache != null)
				{
					coroutineSource.StopCoroutine(animationCache);
				}

				if (value != null)
				{
					animationCache = coroutineSource.StartCoroutine(value);
				}
			}
		}

		public LampsContainer Init(MonoBehaviour coroutineSource)
		{
			// Lamps follow child order, and that order sets the direction of the running lights.
			lamps = new tk2dBaseSprite[container.childCount];
			var index = 0;
			this.coroutineSource = coroutineSource;
			foreach (Transform child in container)
			{
				var sprite = child.GetComponent<tk2dBaseSprite>();
				if (sprite != null)
				{
					lamps[index++] = sprite;
				}
			}
			return this;
		}

		public LampsContainer SetAllByIndexOfSprite(int i)
		{
			return SetAllBySpriteId(spriteIds[i]);
		}

		public LampsContainer SetAllBySpriteId(int spriteId)
		{
			foreach (var lamp in lamps)
			{
				lamp.SetSprite(spriteId);
			}
			return this;
		}

		public LampsContainer StartLoopAnimation()
		{
			looping = true;
			animation = loopAnimation();
			return this;
		}

		public LampsContainer ResetLooping()
		{
			current = 0;
			return this;
		}

		public LampsContainer SetLooping(bool looping)
		{
			this.looping = looping;
			looping = false;
			return this;
		}

		public LampsContainer FinishLoopAnimation()
		{
			// With nothing running and no progress made, the lamps are simply reset to the base
			// frame.
			looping = true;
			if (animationCache == null && current == 0)
			{
				return SetAllByIndexOfSprite(0);
			}
			animation = finishAnimation();
			return this;
		}

		public LampsContainer StartRandomAnimation()
		{
			looping = true;
			animation = randomAnimation();
			return this;
		}

		public LampsContainer StartBlinkAnimation()
		{
			looping = true;
			animation = blinkAnimation();
			return this;
		}

		public LampsContainer KillAnimation()
		{
			looping = false;
			animation = null;
			return this;
		}

		public LampsContainer SetDuration(float duration)
		{
			this.duration = duration;
			return this;
		}

		IEnumerator randomAnimation()
		{
			while (looping)
			{
				SetAllByIndexOfSprite(0);
				// Each cycle lights up to four random lamps; a lamp picked twice counts once.
				for (int i = 0; i < 4; i++)
				{
					lamps[UnityEngine.Random.Range(0, lamps.Length)].SetSprite(spriteIds[1]);
				}
				yield return new WaitForSeconds(duration);
			}
		}

		IEnumerator blinkAnimation()
		{
			var spriteIndex = 0;
			while (looping)
			{
				SetAllByIndexOfSprite(spriteIndex);
				// Cycles every lamp through all the frames together; with 2 frames it alternates.
				spriteIndex = ++spriteIndex % spriteIds.Length;
				yield return new WaitForSeconds(duration);
			}
		}

		IEnumerator loopAnimation()
		{
			var firstSpriteIndex = spriteIds.Length - 1;
			var end = firstSpriteIndex;
			// The trail is painted backwards from the head. With 3 frames, lamp current gets
			// spriteIds[2], current-1 gets [1] and current-2 gets [0], wrapping around the ring.
			var inBegin = current == 0;
			SetAllByIndexOfSprite(0);
			while (looping)
			{
				// At the start the trail is limited to current+1 lamps, so it does not wrap onto
				// the last lamps. Once current passes the last frame index, end stays at that
				// index.
				if (inBegin)
				{
					inBegin = current <= firstSpriteIndex;
					end = Mathf.Min(current, firstSpriteIndex);
				}
				for (int i = 0; i <= end; i++)
				{
					var lampIndex = (current - i + lamps.Length) % (lamps.Length);
					lamps[lampIndex].SetSprite(spriteIds[firstSpriteIndex - i]);
				}
				current = ++current % lamps.Length;
				yield return new WaitForSeconds(duration / lamps.Length);
			}
		}

		IEnumerator finishAnimation()
		{
			var firstSpriteIndex = spriteIds.Length - 1;
			var begin = 0;
			do
			{
				// The head moves past the ring so the trail drains off the end. With 10 lamps, 3
				// frames and current at 10, begin is 1 and the lamps at indices 9 and 8 get frames
				// 1 and 0. The loop ends after the step where begin reaches 3.
				begin = Mathf.Max(0, (current + 1) - lamps.Length);
				for (int i = begin; i < spriteIds.Length; i++)
				{
					var lampIndex = (current - i + lamps.Length) % (lamps.Length);
					lamps[lampIndex].SetSprite(spriteIds[firstSpriteIndex - i]);
				}
				current++;
				yield return new WaitForSeconds(duration / lamps.Length);
			} while (begin < spriteIds.Length);
		}
	}

	[Serializable]
	class Lever
	{
		[SerializeField] tk2dUIItem leverUIItems;
		[SerializeField] Transform lever;

		[Header("Ready animation")]
		[SerializeField] float readyDuration = 2;
		[SerializeField] AnimationCurve readyCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		[SerializeField] float readyOffsetY = 0.25f;

		[Header("Pull animation")]
		[SerializeField] float pullDuration = 2;
		[SerializeField] AnimationCurve pullUp = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		public TweenCallback OnPull;
		public Action OnUp;

		Tween leverAnimationCache;

		bool enable;

		Tween leverAnimation
		{
			set { DOEAnimation.SetTween(ref leverAnimationCache, value); }
		}

		public void SetEnable(bool enable)
		{
			// The guard keeps pull from being subscribed twice.
			if (this.enable == enable)
			{
				return;
			}
			this.enable = enable;
			if (enable)
			{
				leverUIItems.OnUp += pull;
				// The idle bob repeats forever until it is disabled.
				leverAnimation = lever.DOLocalMove(Vector3.down * readyOffsetY, readyDuration).SetEase(readyCurve).SetLoops(-1);
			}
			else
			{
				leverUIItems.OnUp -= pull;
				if (leverAnimationCache != null)
				{
					leverAnimationCache.SetLoops(1).SetAutoKill();
				}
			}
		}
		void pull()
		{
			var pullDepth = 3f;
			// Disabling first means further releases are ignored during the pull.
			SetEnable(false);
			if (OnUp != null)
			{
				OnUp();
			}
			// Goes down for half of pullDuration and fires OnPull at the bottom, then returns over
			// the other half; a pullDuration of 2 gives 1 s each way.
			leverAnimation = DOTween.Sequence().
				Append(lever.DOLocalMove(Vector3.down * pullDepth, pullDuration / 2).OnComplete(OnPull)).
				Append(lever.DOLocalMove(Vector3.zero, pullDuration / 2).SetEase(pullUp));
		}
	}
}
