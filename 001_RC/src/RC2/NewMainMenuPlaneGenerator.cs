/*
 * Builds and drives the main menu's horizontal carousel of level planes on top of PlaneGenerator.
 * preGenerationInitialize collects the levels from CoreDataShop, drops one tournament level, sorts
 * them by menu position and sets the plane count. setContentOfPlane then fills each plane by
 * index, so plane indexes and levelsInfo indexes refer to the same level. OnEnable and OnDisable
 * add and remove the button and data event handlers, and CurrentPlaneChangedAction refreshes the
 * title, info text and arrows for the focused plane. Notification badges track challenges,
 * trophies and spins, while IEAnimateUnlock plays unlock animations one at a time and holds
 * scrolling off through scrollManager.isScrollingAllowed.
 */
namespace RC2 {
	using UnityEngine;
	using System;
	using System.Collections;
	using RC;
	using RC.Level;
	using System.Collections.Generic;
	using RC.DataItem;
	using DG.Tweening;

	public class NewMainMenuPlaneGenerator : PlaneGenerator<NewMainMenuPlane> {

		//ссылки
        [Header("NewMainMenuPlaneGenerator")]
		[SerializeField] Page page;
        [SerializeField] RC.UI.SimpleBtn PlayBtn;
		[SerializeField] RC.UI.SimpleBtn ChallengesBtn;
		[SerializeField] RC.UI.SimpleBtn DailyChallengesBtn;

		[SerializeField] RC.UI.SimpleBtn TrophiesBtn;

		[SerializeField] RC.UI.SimpleBtn MinigamesBtn;
		[SerializeField] RC.UI.SimpleBtn SettingsBtn;
		[SerializeField] RC.UI.SimpleBtn ScrollLeftBtn;
		[SerializeField] RC.UI.SimpleBtn ScrollRightBtn;
		
        [Header("CurrentPlaneInfo")]
        [SerializeField] tk2dTextMesh planetTitleText;
		[SerializeField] tk2dTextMesh planetTitleContourText;
	    [SerializeField] ShadowTextMesh planetInfoText;
	    [SerializeField] ShadowTextMesh planetUnlockedOnText;

	    [Header("Notifications")]
	    [SerializeField] tk2dSprite ChallengesNotification;
		[SerializeField] tk2dSprite DailyChallengesNotification;
        [SerializeField] tk2dSprite TrophiesNotification;
        [SerializeField] tk2dSprite MinigamesNotification;

		[Header("Configure of animations")]
		[SerializeField] float startPauseTime;
		[SerializeField] float intervalTime;

		[SerializeField] float fastIntervalTime;

		[SerializeField] GameObject xmasLogo;

		private static NewMainMenuPlaneGenerator _instance;
		/// <summary>
		/// Resolved through RC2Utill.GetInstance. preGenerationInitialize also assigns the field
		/// directly.
		/// </summary>
		public static NewMainMenuPlaneGenerator Instance
		{
			get { return RC2Utill.GetInstance(ref _instance); }
		}
        public static bool someTrophyTaskCompletedInThisSession;
		/// <summary>
		/// Mirrors the scroll manager's flag. It is false while an unlock animation is waiting or
		/// playing.
		/// </summary>
		public bool scrollAllowed 
		{
			get 
			{ 
				return scrollManager.isScrollingAllowed; 
			}
		}

		private MainMenuPlane specialEventPlane;
		private float realTime;
		private bool updateTimer;
		/// <summary>
		/// Static, so the saved carousel position outlives this instance. saveScrollPosition
		/// receives the current value and a setter to write the new one back.
		/// </summary>
		private static float oldScollPosition;
		private List<LevelInfo> levelsInfo;

        protected override void OnEnable()
		{
			base.OnEnable();
			// IEAnimateUnlock may have left scrolling disabled, so it is re-allowed on every
			// enable.
			scrollManager.isScrollingAllowed = true;

		    if (MainMenuController.Instance != null) {
		        MainMenuController.Instance.ShowOffers();
		    }
			
		    xmasLogo.SetActive(CoreDataShop.Xmas2016EventItem.IsActive);

		    // Each handler added here is removed in OnDisable, which keeps exactly one
		    // subscription per enable cycle.
		    ChallengesBtn.OnButtonClick += ChallengesBtnClickAction;
            DailyChallengesBtn.OnButtonClick += DailyChallengesBtnClickAction;
			TrophiesBtn.OnButtonClick += TrophiesBtnClickAction;
            MinigamesBtn.OnButtonClick += MinigamesBtnClickAction;
            ScrollLeftBtn.OnButtonClick += ScrollLeft;
            ScrollRightBtn.OnButtonClick += ScrollRight;
            SettingsBtn.OnButtonClick += SettingsBtnClickAction;

            if (scrollManager != null)
            {
				scrollManager.CurrentPlaneChanged += CurrentPlaneChangedAction;
				// Runs once immediately, so the title, text and arrows match the current plane
				// without waiting for a change event.
				CurrentPlaneChangedAction(scrollManager.CurrentPlane);
			}

			CoreData.OnSpinsAvailableChanged += onSpinsAvailableChangedAction;
            GameModeDailyChallenges.Timer.OnTimeHasComeAction += updateChallengeNotification;
            ExperienceManager.OnLevelChanged += onPlayerLevelChangedAction;
            PlayBtn.OnButtonClick += onPlayAction;

			GameModeChallenges.Self.ChallengeData.LivesWasChanged += OnAttemptsChangedAction;
		    UpdateNotificfations();

			checkForNeededUnlockingAnimation();
		}
		/// <summary>
		/// Hides the trophy badge first, because CheckUnclaimedTrophies only ever turns it on. That
		/// call then decides the badge's final state.
		/// </summary>
		void Start(){
			OnAttemptsChangedAction();
            TrophiesNotification.gameObject.SetActive(false);
            CheckUnclaimedTrophies();
		}

		/// <summary>
		/// realTime adds up frame time and ticks the countdown once per full second, keeping the
		/// fraction. For example, 1.02 ticks and leaves 0.02. Nothing happens while updateTimer is
		/// false.
		/// </summary>
		void Update()
        {
			if (!updateTimer) {
				return;
			}
			if (realTime >= 1f) {
				updateRealTimeLeft();
				realTime--;
			} else {
				realTime += Time.deltaTime;
			}
		}

        protected override void OnDisable()
        {
			base.OnDisable();
            ChallengesBtn.OnButtonClick -= ChallengesBtnClickAction;
			DailyChallengesBtn.OnButtonClick -= DailyChallengesBtnClickAction;
			TrophiesBtn.OnButtonClick -= TrophiesBtnClickAction;
            MinigamesBtn.OnButtonClick -= MinigamesBtnClickAction;
            PlayBtn.OnButtonClick -= onPlayAction;
            SettingsBtn.OnButtonClick -= SettingsBtnClickAction;

            ExperienceManager.OnLevelChanged -= onPlayerLevelChangedAction;
            if (scrollManager != null)
            {
				scrollManager.CurrentPlaneChanged -= CurrentPlaneChangedAction;
            }

            ScrollLeftBtn.OnButtonClick -= ScrollLeft;
            ScrollRightBtn.OnButtonClick -= ScrollRight;

            CoreData.OnSpinsAvailableChanged -= onSpinsAvailableChangedAction;
        
            GameModeChallenges.Self.ChallengeData.LivesWasChanged -= OnAttemptsChangedAction;

            GameModeDailyChallenges.Timer.OnTimeHasComeAction -= updateChallengeNotification;
		}

		protected override void preGenerationInitialize(){
			_instance = this;
			
			levelsInfo = new List<LevelInfo>(CoreDataShop.AllLevelsInfo.Values);
			
			// Only the first tournament level is removed, because FindIndex returns a single
			// index.
			int indexOfTournament = levelsInfo.FindIndex(p => p.LevelType == Level.LevelType.Tournament);
			if (indexOfTournament != -1)
			{
				levelsInfo.RemoveAt(indexOfTournament);
			}
			
			// если фрагмент нужно рисовать раньше, размещаем на фрагмент левее
			levelsInfo.Sort(((firstPair, nextPair) => // сортируем уровни по позиции в меню
			                 {
				return firstPair.LevelPositionInMenu.CompareTo(nextPair.LevelPositionInMenu);
			}));
			
			updateUserLevelUnlocked();
			
			// The count comes from the filtered, sorted list, so plane i is built from
			// levelsInfo[i].
			numberOfPlanes = levelsInfo.Count; // присваиваем колличество планет
			numberOfDotPage = 0;

			saveScrollPosition(oldScollPosition, x => oldScollPosition = x);
			
			visibleAreaLength = 0;

			// Entering this page opens the carousel, and leaving it calls Close.
			page.OnComeInStart = comeInThisPageStart;
			page.OnComeInEnd = comeInThisPageEnd;
			page.OnGoOutStart = Close;
		}

		protected override void postGenerationInitialize(){

			// Deactivates every plane, then reactivates only the visible range, inclusive at both
			// ends. For example, Left 2 and Right 4 leave planes 2, 3 and 4 active.
			for (int i = 0; i < planes.Count; i++) {
				planes[i].gameObject.SetActive(false);
			}
			for (int i = scrollManager.LeftVisiblePlane; i <= scrollManager.RightVisiblePlane; i++) {
				planes[i].gameObject.SetActive(true);
			}


			scrollManager.UpdateVisiblePlanes(enterAndExitAnimation, sensitivity, snapping,10);

		}
		
		/// <summary>
		/// Returns a new array, so callers cannot add or remove entries in levelsInfo. The
		/// LevelInfo objects inside are still shared.
		/// </summary>
		public LevelInfo[] GetLevelInfo()
		{
			LevelInfo[] result = new LevelInfo[levelsInfo.Count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = levelsInfo[i];
			}
			
			return result;
		}

		protected override void setContentOfPlane(NewMainMenuPlane plane, int index)
		{
			LevelInfo levelInfo = levelsInfo[index];
			// Names the GameObject after the level. ScrollToPlanet matches planes by this name.
			plane.name = levelInfo.LevelName.ToString();

			plane.SetContent(levelInfo);
		}

		/// <summary>
		/// Copies the menu position and unlock level from CoreDataShop for each level whose name is
		/// still a key there. Other levels keep their current values.
		/// </summary>
		private void updateUserLevelUnlocked()
		{
			foreach (LevelInfo levelInfo in levelsInfo)
				if (CoreDataShop.AllLevelsInfo.ContainsKey(levelInfo.LevelName)) {
					levelInfo.LevelPositionInMenu = CoreDataShop.AllLevelsInfo[levelInfo.LevelName].LevelPositionInMenu;
					levelInfo.UserLevelUnlocked = CoreDataShop.AllLevelsInfo[levelInfo.LevelName].UserLevelUnlocked;
				}
		}


		/// <summary>
		/// Shows the info text for the current plane; a locked plane shows the LOCKED label plus
		/// its unlock text. It then reactivates the visible planes and clears their selection
		/// before CurrentPlaneChangedAction selects the current one.
		/// </summary>
		IEnumerator open()
		{
            selectedPlane = scrollManager.Planes[scrollManager.CurrentPlane];
			
			if (selectedPlane.isPanelAvalible) {
				planetInfoText.setText (selectedPlane.infoTextValue);
			} else {
				planetInfoText.setText (TextPresets.Get (TextPresets.LOCKED));
				planetUnlockedOnText.setText (selectedPlane.unlockedOnTextValue);
			}

			for (int i = scrollManager.LeftVisiblePlane; i <= scrollManager.RightVisiblePlane; i++)
			{
				planes[i].gameObject.SetActive(true);
				planes [i].SetSelected (false);
			}
			CurrentPlaneChangedAction (scrollManager.CurrentPlane);

			scrollManager.UpdateVisiblePlanes(enterAndExitAnimation, sensitivity, snapping,10);
			yield return new WaitForSeconds(startPauseTime);
		}

		/// <summary>
		/// Acts only when specialEventPlane is set. While the event is active it counts down to its
		/// end time; otherwise it counts down to its start time, using NTP time. At zero it clears
		/// the text, asks CoreData to find the special event again and stops the timer. When the
		/// start time is reached it also shows the event offer.
		/// </summary>
		void updateRealTimeLeft()
		{
			if (specialEventPlane != null) {
				if (CoreDataShop.Xmas2016EventItem.IsActive) {
					float timeLeft = (float)(CoreDataShop.Xmas2016EventItem.EndTime - NTP.Instance.DateNow).TotalSeconds;
					if (timeLeft <= 0) {
						specialEventPlane.SetInfoText(string.Empty);
						CoreData.FindSpecialEvent();
						updateTimer = false;
					}
					else
					{
						specialEventPlane.SetInfoText(TextPresets.Get(TextPresets.EndIn) + TextFormatter.FormatTimeHhmmss(timeLeft));
					}
				} else {
					float timeLeft = (float)(CoreDataShop.Xmas2016EventItem.StartTime - NTP.Instance.DateNow).TotalSeconds;
					if (timeLeft <= 0) {
						specialEventPlane.SetInfoText(string.Empty);
						CoreData.FindSpecialEvent();
						RC.UI.XmasEventOffer.ShowXmasEventOffer();
						updateTimer = false;
					}
					else
					{
						specialEventPlane.SetInfoText(TextPresets.Get(TextPresets.StartIn) + ":" + TextFormatter.FormatTimeHhmmss(timeLeft));
					}
				}
			}
		}


		// Показать планету
		public void Open()
		{
			StartCoroutine(open());
		}

		// Скрыть планету
		public void Close()
		{
			isClosing = true;
			for (int i = 0; i < planes.Count; i++){
            if (!isClosing)
                break;
			}
			
			isClosing = false;
		}

		private bool isOpening;
		private bool isClosing;
        private NewMainMenuPlane selectedPlane;
		private NewMainMenuPlane newTournamentPlane;
		/// <summary>
		/// Static, so it is shared across instances for the whole session. It is set true by a
		/// level change or full attempts, and cleared the first time the daily challenges button is
		/// used.
		/// </summary>
		static bool needShoowDailyChallengesNotifications = true;

		/// <summary>
		/// Recomputes all four badges: spins, challenge timer, daily challenges and trophies.
		/// </summary>
		public void UpdateNotificfations() {
			onSpinsAvailableChangedAction();
			updateChallengeNotification();
			UpdateDailyChallengesNotifications();
			CheckUnclaimedTrophies();
		}

		/// <summary>
		/// The optional timer parameter lets this method serve both as the timer's event handler
		/// and as a direct call. The badge shows whenever the daily challenge timer is not running.
		/// </summary>
		private void updateChallengeNotification(GlobalTimeCounter.Timer timer = null)
        {
            if (!GameModeDailyChallenges.Timer.IsActive) {
                ChallengesNotification.gameObject.SetActive(true);
            }
            else {
                ChallengesNotification.gameObject.SetActive(false);
            }
        }

		/// <summary>
		/// Shows the badge when attempts have reached their maximum, or when any tier from 1 upward
		/// is unlockable by player level but still LOCKED. Both conditions apply only while the
		/// static flag is set. Tier 0 is never checked; for example, a count of 3 tests tiers 1 and
		/// 2.
		/// </summary>
		private void UpdateDailyChallengesNotifications() {
			bool needToShow = false;
			if (GameModeChallenges.Self.ChallengeData.Attempts >= GameModeChallenges.Self.ChallengeData.MaxAttempts && needShoowDailyChallengesNotifications) {
				needToShow = true;
			}
			for (int i = 1; i < GameModeChallenges.LevelToUnlockTierCount; ++i) {
				if (ExperienceManager.Level >= GameModeChallenges.GetLevelToUnlockTier(i) && needShoowDailyChallengesNotifications && GameModeChallenges.Self.ChallengeData.GetTierStatus(i) == ChallengeData.ChallengeStatus.LOCKED) {
					needToShow = true;
				}
			}
			DailyChallengesNotification.gameObject.SetActive (needToShow);
		}

		private void comeInThisPageStart()
		{
			// Показываем смену монет
			BarController.Show(this);
			KTplayButtonController.Show(this);
			Open();
		}

		private void comeInThisPageEnd()
		{
		}

		/// <summary>
		/// Like the other button handlers, this ignores clicks while scrolling is disallowed, so
		/// nothing navigates during an unlock animation.
		/// </summary>
		private void ChallengesBtnClickAction(object sender) {
            if (!scrollManager.isScrollingAllowed)
                return;

			SplashController.Instance.RegisterOpenedSplash(SplashController.SplashNames.DailyChallengeOffer);
		}

		private void DailyChallengesBtnClickAction(object sender) {
			if (!scrollManager.isScrollingAllowed)
				return;

			// The first click hides the badge and clears the flag, so it stays hidden until a
			// level change or full attempts set the flag again.
			if (needShoowDailyChallengesNotifications) {
				DailyChallengesNotification.gameObject.SetActive(false);
				needShoowDailyChallengesNotifications = false;
			}
            PageController.MoveToPageFunc(Pages.Instance.TiersOfChallengesMenu);
        }

		private void TrophiesBtnClickAction(object sender)
        {
            if (!scrollManager.isScrollingAllowed)
                return;
            // Deleting the key stops CheckUnclaimedTrophies from showing the badge for it.
            // COMPLETE trophies can still turn the badge back on.
            if(PlayerPrefs.HasKey("SomeTrophyTaskCompleted")){
                PlayerPrefs.DeleteKey("SomeTrophyTaskCompleted");
            }
            TrophiesNotification.gameObject.SetActive(false);
			PageController.MoveToPageFunc(Pages.Instance.TrophyMenu);
        }

		private void MinigamesBtnClickAction(object sender)
        {
            if (!scrollManager.isScrollingAllowed)
                return;
			PageController.MoveToPageFunc(Pages.Instance.MiniGamesRoulette);
        }

		private void SettingsBtnClickAction(object sender)
        {
            if (!scrollManager.isScrollingAllowed)
                return;

            PageController.MoveToPageFunc(Pages.Instance.Settings);
        }

		private void onSpinsAvailableChangedAction()
        {
            if (CoreData.SpinsAvailable > 0)
            {
                MinigamesNotification.gameObject.SetActive(true);
                MinigamesNotification.scale = Vector3.zero;
                // Kills any running tween on the badge first, so repeated events restart the pop
                // from scale zero to 1.5 over 0.5 seconds.
                MinigamesNotification.DOKill();
                MinigamesNotification.DOScale(Vector3.one * 1.5f, 0.5f);
            }
            else
            {
                MinigamesNotification.gameObject.SetActive(false);
            }

            
        }

		private void CurrentPlaneChangedAction(int planeNumber)
		{
            // planeNumber indexes both scrollManager.Planes and levelsInfo, which relies on both
            // being in the same order.
            selectedPlane = scrollManager.Planes[planeNumber];

			LevelInfo lvl = levelsInfo[planeNumber];

			planetTitleText.text = TextPresets.ChineseJapaneseKoreanLanguages + lvl.LevelMenuPlaneName;
			planetTitleText.color = lvl.TextColor;
			planetTitleContourText.gameObject.SetActive(false);
			// Clears every selection, then selects only the focused plane.
			foreach (NewMainMenuPlane p in scrollManager.Planes) {
				p.SetSelected(false);
			}
			scrollManager.Planes [planeNumber].SetSelected (true);
			scrollManager.Planes [planeNumber].SetSelected (true);

			if (selectedPlane.isPanelAvalible) {
				planetInfoText.setText (selectedPlane.infoTextValue);
			} else {
				planetInfoText.setText (TextPresets.Get (TextPresets.LOCKED));
				planetUnlockedOnText.setText (selectedPlane.unlockedOnTextValue);
			}

			// Both arrows are shown, then hidden at the ends. With 5 planes, left hides on plane 0
			// and right hides on plane 4; with a single plane, both hide.
			ScrollLeftBtn.gameObject.SetActive (true);
			ScrollRightBtn.gameObject.SetActive (true);
			if (scrollManager.CurrentPlane == 0) {
				ScrollLeftBtn.gameObject.SetActive (false);
			}
			if (scrollManager.CurrentPlane == (scrollManager.Planes.Count - 1)) {
				ScrollRightBtn.gameObject.SetActive (false);
			}
		}

	    private void onAlarmAction(string alarmID)
		{
            string challengeIdKey = "DailyChallengeTimer";
            if (alarmID.Contains(challengeIdKey))
            {
                updateChallengeNotification(null);
            }
        }

		private void onPlayerLevelChangedAction()
		{
			needShoowDailyChallengesNotifications = true;
			UpdateDailyChallengesNotifications();
			// StopAllCoroutines also stops any IEAnimateUnlock mid-run, which would leave
			// isAnyUnlocking and scrolling stuck. Both are reset before unlocks are scanned again.
			StopAllCoroutines();
			isAnyUnlocking = false;
			scrollManager.isScrollingAllowed = true;
			Debug.Log("NewMainMenuPlaneGenerator.onPlayerLevelChangedAction : IEAnimateUnlock coroutine stopped");
			checkForNeededUnlockingAnimation();
		}

		private void OnAttemptsChangedAction()
        {
			// This method only ever turns the badge on; it never hides it.
			if (GameModeChallenges.Self.ChallengeData.Attempts >= GameModeChallenges.Self.ChallengeData.MaxAttempts) {
				needShoowDailyChallengesNotifications = true;
				DailyChallengesNotification.gameObject.SetActive(true);
			}
        }

		public void onPlayAction(object e){
			if (!scrollManager.isScrollingAllowed)
				return;

			if (selectedPlane != null) {
				selectedPlane.OnPlanetClickAction();
			}

		}

		/// <summary>
		/// Shows the badge as soon as one trophy is COMPLETE, or when the PlayerPrefs key is
		/// present. It never hides the badge.
		/// </summary>
		private void CheckUnclaimedTrophies()
        {
            foreach (KeyValuePair<int, TrophyData> keyValuePair in CoreDataShop.AllTrophies)
            {
                if (keyValuePair.Value.State == TrophyData.TrophyState.COMPLETE)
                {
                    TrophiesNotification.gameObject.SetActive(true);
                    return;
                }
            }
            if (PlayerPrefs.HasKey("SomeTrophyTaskCompleted"))
            {
                TrophiesNotification.gameObject.SetActive(true);
            }
        }

		private bool notSimpleLevel(LevelInfo levelInfo)
		{
			return levelInfo.LevelType != Level.LevelType.Simple;
		}

		/// <summary>
		/// Compares the GameObject name with the planes at the two edges of the visible range. A
		/// plane in between, or outside the range, causes no scroll.
		/// </summary>
		public void ScrollToPlanet(NewMainMenuPlane _plane){

			if (!scrollManager.isScrollingAllowed)
				return;
			

			if (_plane.name == planes [scrollManager.LeftVisiblePlane].name) {
				scrollManager.FindeCurrentPlane (scrollManager.LeftVisiblePlane, true, 0, true);
			} else if (_plane.name == planes [scrollManager.RightVisiblePlane].name) {
				scrollManager.FindeCurrentPlane (scrollManager.RightVisiblePlane, true, 0, true);
			}
		}

		void ScrollLeft(object e){
			if (!scrollManager.isScrollingAllowed)
				return;

			// Moves to the previous index. CurrentPlaneChangedAction hides this button on plane 0.
			scrollManager.FindeCurrentPlane (scrollManager.CurrentPlane-1, true, 0, true);
		}
		
		void ScrollRight(object e){
			if (!scrollManager.isScrollingAllowed)
				return;

			scrollManager.FindeCurrentPlane (scrollManager.CurrentPlane+1, true, 0, true);
		}

		private void checkForNeededUnlockingAnimation() {

			// We need to check this handmade way, because simultaneous unlockings are possible
			for (int i = 0; i < planes.Count; i++) {
				// Refreshes each plane from CoreDataShop by its level name. One coroutine starts
				// for every plane still flagged for an unlock animation, and isAnyUnlocking makes
				// them take turns.
				if (CoreDataShop.AllLevelsInfo.ContainsKey(planes[i].levelName)){
					planes[i].SetContent(CoreDataShop.AllLevelsInfo[planes[i].levelName]);
					if (planes[i].needAnimationUnlocking){
						planes[i].PrepareAnimationState();
						StartCoroutine(IEAnimateUnlock(i));
					}
				}
			}
		}

		private bool isAnyUnlocking = false; 
		/// <summary>
		/// Holds scrolling off for a 0.5-second pause, then re-forces it off each frame until no
		/// other unlock runs, the main menu page is current and no splash is open. It repeats the
		/// same pause and wait before continuing.
		/// </summary>
		IEnumerator IEAnimateUnlock(int i) {
			scrollManager.isScrollingAllowed = false;
			yield return new WaitForSeconds (0.5f);
			while (isAnyUnlocking || PageController.CurrentPage != Pages.Id.MainMenu || SplashController.Instance.HasOpenedSplases){
				scrollManager.isScrollingAllowed = false;
				yield return null;
			}
			yield return new WaitForSeconds (0.5f);
			while (isAnyUnlocking || PageController.CurrentPage != Pages.Id.MainMenu || SplashController.Instance.HasOpenedSplases){
				scrollManager.isScrollingAllowed = false;
				yield return null;
			}
			// There is no yield between the last check and this assignment, so coroutines resumed
			// in the same frame cannot both claim the unlock.
			isAnyUnlocking = true;


			scrollManager.FindeCurrentPlane (i, true, 0, true);
			planes[i].AnimateUnlocking();
			// After 1.6 seconds of animation, the plane is marked available and the UI refreshes.
			// The lock is released before a final 2-second delay, after which scrolling is allowed
			// again.
			yield return new WaitForSeconds(1.6f);
			planes[i].isPanelAvalible = true;
			CurrentPlaneChangedAction(i);
			planes[i].needAnimationUnlocking = false;
			yield return new WaitForSeconds (0.5f);
			scrollManager.UpdateVisiblePlanes(enterAndExitAnimation, sensitivity, snapping,10);
			isAnyUnlocking = false;
			yield return new WaitForSeconds(2f);
			scrollManager.isScrollingAllowed = true;
		}
	}
}
