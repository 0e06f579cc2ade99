/*
 * Menu for the special event. It shows a grid of six level buttons with token rewards, a countdown
 * to the event's next change, and a rewarded-video button. Awake takes the shared
 * GameModeSpecialEvent and its timer and builds a pool of six XmasLevel buttons, which updateView
 * fills whenever the pool count or the mode's last levels change. While enabled, the menu redraws
 * the timer text once a second and listens for rewarded-video success. A success grants 5 tokens
 * and stores the watch time, which hides the ad button for 12 hours.
 */
using RC2;
using UnityEngine;

public class XmasEvenetMenu : MonoBehaviour
{
	[SerializeField]
	private Page page;

	[SerializeField]
	private XmasLevel prefab;

	[SerializeField]
	private tk2dTextMesh timerText;

	[SerializeField]
	[Header("CompleteToGet area")]
	private ShadowTextMesh completeToGetText;

	[SerializeField]
	private tk2dSprite completeToGetIcon;

	[SerializeField]
	[Header("Button")]
	private Transform adContainer;

	[SerializeField]
	private tk2dTextMesh adTitleText;

	[SerializeField]
	private tk2dSprite adTitleIcon;

	[SerializeField]
	private RC.UI.SimpleBtn adButton;

	private RC.GameModeSpecialEvent gameMode;

	private Pool<XmasLevel> lvlBtn;

	private RC.GlobalTimeCounter.Timer timer;

	private float updateTimer;

	private DG.Tweening.Tween tweenOfAdButton;

	private void Awake()
	{
		gameMode = RC.GameModeSpecialEvent.Self;
		timer = gameMode.Timer;
		page.OnComeInStart = onComeInStart;
		lvlBtn = new Pool<XmasLevel>(prefab, isRevertInPool: true);
		lvlBtn.OnCountChanged = updateView;
		// Six matches the six slots that updateView fills by index.
		lvlBtn.Count = 6;
		base.gameObject.SetActive(false);
	}

	private void OnEnable()
	{
		completeToGetText.setText(TextPresets.Get(TextPresets.COMPLETE_TO_GET));
		RC2.RC2Utill.PositionIconAndText(completeToGetIcon, completeToGetText.MainMesh, RC2.RC2Utill.Anchor.Middle, 0.1f, true, false);
		updateTimerText();
		RC.SDK.MobMediationSDK.OnAdRewardedSuccess += onAdRewardedVideoResultSuccess;
		adButton.OnButtonClick += watchVideoBtnClick;
		gameMode.OnLastLevelsChanged += updateView;
		gameMode.UpdateTimer();
		updateAdButton();
	}

	private void OnDisable()
	{
		RC.SDK.MobMediationSDK.OnAdRewardedSuccess -= onAdRewardedVideoResultSuccess;
		adButton.OnButtonClick -= watchVideoBtnClick;
		gameMode.OnLastLevelsChanged -= updateView;
	}

	private void Update()
	{
		// Adds up frame time and redraws once per whole second. The modulo keeps the remainder, so
		// 1.03 s leaves 0.03 s and the ticks do not drift.
		if (updateTimer >= 1f)
		{
			updateTimerText();
			updateTimer %= 1f;
		}
		updateTimer += UnityEngine.Time.deltaTime;
	}

	private void updateTimerText()
	{
		// An inactive timer is shown as the network-unavailable text.
		if (!timer.IsActive)
		{
			timerText.text = TextPresets.Get(TextPresets.SPLASH_TOURNAMENT_NETWORK_UNAVAILABLE);
		}
		else
		{
			timerText.text = TextPresets.Get(TextPresets.WillChangeIn) + ": " + TextFormatter.FormatTimeHhmmss(timer.Remaining);
		}
	}

	private void updateAdButton()
	{
		adTitleText.text = TextPresets.Get(TextPresets.WATCH_VIDEO_TO_GET);
		RC2.RC2Utill.PositionIconAndText(adTitleIcon, adTitleText, RC2.RC2Utill.Anchor.Middle, 0.1f, true, false);
		// The button is hidden when no video is ready or NTP is not available, since the 12-hour
		// check below reads NTP time.
		if (!RC.SDK.MobMediationSDK.IsRewardedVideoAvalible(RC.SDK.AdNetwork.MobMediationManager.ADZones.none))
		{
			adContainer.gameObject.SetActive(false);
			return;
		}
		if (!NTP.IsOk)
		{
			adContainer.gameObject.SetActive(false);
			return;
		}
		// A missing or unreadable stored time leaves MinValue, so the elapsed hours are huge and
		// the cooldown counts as over.
		System.DateTime result = System.DateTime.MinValue;
		System.DateTime.TryParse(UnityEngine.PlayerPrefs.GetString("Xmas2016_XmasEvenetMenu_WatchAdsBtn"), out result);
		// For example, a watch at 08:00 keeps the button hidden until 20:00 by NTP time.
		if ((NTP.Instance.DateNow - result).TotalHours < 12.0)
		{
			adContainer.gameObject.SetActive(false);
		}
		else if (XmasCollection.NumberOfGifts < 1)
		{
			adContainer.gameObject.SetActive(false);
		}
		else if (XmasCollection.NumberOfGifts == 1)
		{
			// With exactly one gift left, the button is shown and pulses; with more gifts it is
			// shown without a pulse, and any running pulse is killed.
			adContainer.gameObject.SetActive(true);
			tweenOfAdButton = AnimationPresets.Instance.Pulse(adButton.transform, tweenOfAdButton, null);
		}
		else
		{
			if (tweenOfAdButton != null)
			{
				DG.Tweening.TweenExtensions.Kill(tweenOfAdButton);
				tweenOfAdButton = null;
			}
			adContainer.gameObject.SetActive(true);
		}
	}

	private void updateView(object obj)
	{
		updateView();
	}

	private void updateView()
	{
		int lastLevels = gameMode.LastLevels;
		// A negative LastLevels gives all six buttons index -1, which XmasLevel shows as completed
		// and not clickable.
		if (lastLevels >= 0)
		{
			// Rewards run 5, 5, 5, 10, 10 and 15 over six consecutive level indexes, starting at
			// LastLevels.
			lvlBtn[0].SetContent(5, lastLevels);
			lvlBtn[1].SetContent(5, lastLevels + 1);
			lvlBtn[2].SetContent(5, lastLevels + 2);
			lvlBtn[3].SetContent(10, lastLevels + 3);
			lvlBtn[4].SetContent(10, lastLevels + 4);
			lvlBtn[5].SetContent(15, lastLevels + 5);
		}
		else
		{
			lvlBtn[0].SetContent(5, -1);
			lvlBtn[1].SetContent(5, -1);
			lvlBtn[2].SetContent(5, -1);
			lvlBtn[3].SetContent(10, -1);
			lvlBtn[4].SetContent(10, -1);
			lvlBtn[5].SetContent(15, -1);
		}
		int count = lvlBtn.Count;
		for (int i = 0; i < count; i++)
		{
			XmasLevel xmasLevel = lvlBtn[i];
			xmasLevel.name = "Level" + (i + 1);
			// Lays the buttons out in a 3-column grid with 2.2-unit spacing. For example, i = 4
			// gives column 1 and row 1, which is position (2.2, -2.2).
			xmasLevel.transform.localPosition = new UnityEngine.Vector3(2.2f * (i % 3), -2.2f * (i / 3));
		}
	}

	private void onComeInStart()
	{
		BarController.Show(this);
		KTplayButtonController.Show(this);
	}

	private void watchVideoBtnClick(object obj)
	{
		if (tweenOfAdButton != null)
		{
			DG.Tweening.TweenExtensions.Kill(tweenOfAdButton);
			tweenOfAdButton = null;
		}
		if (RC.SDK.MobMediationSDK.IsRewardedVideoAvalible(RC.SDK.AdNetwork.MobMediationManager.ADZones.none))
		{
			if (RC.UI.SplashDevMenu.isLogDebugInfo)
			{
				UnityEngine.Debug.Log("XmasEvenetMenu.watchVideoBtnClick : ShowRewardedVideo");
			}
			RC.SDK.MobMediationSDK.ShowRewardedVideo(RC.SDK.AdNetwork.MobMediationManager.ADZones.none, $"{this.page.PageId}Page");
		}
		else
		{
			// When no video is ready, the click hides the ad area with an animation instead.
			AnimationPresets.Instance.Hide(adContainer, null, null);
		}
	}

	private void onAdRewardedVideoResultSuccess()
	{
		RC.Currency.Currency currency = RC.Currency.CurrencyManager.GetCurrency(RC.Currency.CurrencyType.TOKENS);
		currency.AddMoney(5);
		if (RC.SDK.Analytics.Instance != null)
		{
			RC.SDK.Analytics.Instance.LogEventBalanceTokensChange(RC.Currency.CurrencyManager.REASON_OF_CHANGE.rewarded_ads, 5, currency.Balance);
		}
		// Stores the watch time as text for the 12-hour check in updateAdButton; it uses NTP time
		// when available and device UTC otherwise.
		if (NTP.IsOk)
		{
			UnityEngine.PlayerPrefs.SetString("Xmas2016_XmasEvenetMenu_WatchAdsBtn", NTP.Instance.DateNow.ToString());
		}
		else
		{
			UnityEngine.PlayerPrefs.SetString("Xmas2016_XmasEvenetMenu_WatchAdsBtn", System.DateTime.UtcNow.ToString());
		}
		AnimationPresets.Instance.Hide(adContainer, null, null);
		if (RC.UI.SplashDevMenu.isLogDebugInfo)
		{
			UnityEngine.Debug.Log("XmasEvenetMenu.onAdRewardedVideoResult : RewardedVideo complete");
		}
	}
}
