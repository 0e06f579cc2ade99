/*
 * Runs the rover build-and-race screen as a scene singleton. OnEnable subscribes to button clicks
 * and to CoreData, altitude, currency, mileage, app-activity and tutorial events, and OnDisable
 * removes the same set. A GameStateChanged event does not act at once: it restarts the
 * IEgameSateChange coroutine, which waits for the end of the frame and then dispatches on the
 * value CoreData.gameState holds at that point. Each per-state handler calls the matching method
 * on CoreData.gameMode and adjusts UI, multitouch, video recording and screen sleep. Pilot down,
 * fuel empty, time over and critical altitude each start showSplashLevelEnd, which opens level-up
 * and trophy popups one after another before the level-end splash.
 */
using UnityEngine;
using TouchScript;
using System.Collections;
using RC;
using RC.DataItem;
using DG.Tweening;
using Ease = DG.Tweening.Ease;
using System;
using System.Collections.Generic;
using RC.Currency;
using RC.SDK;
using RC.UI;

public class GameController : MonoBehaviour
{

	[SerializeField]
	private GameObject LevelManager;
	[SerializeField]
	private GameObject LevelManagerUIElement;
	[SerializeField]
	private GameObject MainCamera;
	[SerializeField]
	private GameObject BackgroundCamera;
	[SerializeField]
	private GameObject UICarControls;
	[SerializeField]
	private GameObject CarContainer;
	[SerializeField]
	private GameObject CarContainerSavedCopy;	

	[SerializeField]
	private GameObject messageBoxObj;

	#region development info

	[Header("Dev")]
	[SerializeField]
	private RC.UI.SimpleBtn btnDvelopMenu;

	[SerializeField]
	private tk2dTextMesh versionText;

	#endregion

	#region action buttons

	[Header("Buttons")]
	[SerializeField]
	public RC.UI.SimpleBtn BtnPlay;

	[SerializeField]
	public RC.UI.SimpleBtn BtnMainMenu;

	[SerializeField]
	public RC.UI.SimpleBtn BtnReset;

	[SerializeField]
	public RC.UI.SimpleBtn BtnClear;

	[SerializeField]
	public RC.UI.SimpleBtn BtnGarage;

	[SerializeField]
	public RC.UI.SimpleBtn BtnShare;

	[SerializeField]
	public RC.UI.SimpleBtn BtnPause;

	[SerializeField]
	public RC.UI.SimpleBtn btnShop;

	[SerializeField]
	public RC.UI.SimpleBtn btnWatchDailyReplays;

	[SerializeField]
	public RC.UI.BtnSpecialEventTimer btnSpecialEventTimer;

	[SerializeField]
	public RC.UI.BtnGameEventTimer btnGameEventTimer;

	[SerializeField]
	public tk2dTextMesh ShopAvalibleFlag;

	#endregion

	#region unity components

	[SerializeField]
	public ShadowTextMesh OdometrMesh;

	#endregion

	#region bobble

	[SerializeField]
	public RC.NewLevelBooble newLevelBooble;

	[SerializeField]
	public tk2dSprite criticalAltitudeBooble;	

    [SerializeField]
    public RC.MessageBooble messageBooble;

    [SerializeField]
    public RateMe rateMeSplash;

	#endregion

	[SerializeField]
	public RoverDataModel roverDataModel;

	[SerializeField]
	public BuildAreaUIView buildAreaUIView;

	[SerializeField]
	public PartManager partManager;

    [Header("For share video")]
    [SerializeField]
    private Camera cameraPlanet;

    [SerializeField]
    private Camera cameraBG;


	/// <summary>
	/// Static copy of CarContainer's transform so other code can reach it without the instance; it
	/// stays null until Start has run.
	/// </summary>
	public static Transform carContainerTransform;
	private static GameController _instance;
	/// <summary>
	/// Lazily resolved singleton: returns the cached component and falls back to FindObjectOfType
	/// when nothing is cached or the cached object was destroyed, so it yields null if the scene
	/// has no GameController.
	/// </summary>
	public static GameController Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<GameController>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Snapshot of the level's record mileage taken in Start; it is passed by ref to
	/// gameMode.OnMileageChanged on each mileage change, so the mode can read and update it.
	/// </summary>
	public float oldRecordMileage;

	/// <summary>
	/// Seconds the rover must stay outside the safe altitude band before the state becomes
	/// criticalAltitude; compared against altitudeTimer.
	/// </summary>
	private float maxAltitudeTime = 2f;

	/// <summary>
	/// Both static actions start as empty lambdas, so invoking them never throws when nothing has
	/// subscribed.
	/// </summary>
	public static Action GameIsRunning = () => { };
	public static Action ClearConstructorZone = () => { };

	public YesNoMessageBox yesNoMessageBox;

	private DG.Tweening.Tweener criticalAltitudeTweenerCache;
	/// <summary>
	/// Assigning a new tween kills the previous one first, so two blink tweens never run on the
	/// bubble at once. The two tween properties below follow the same pattern.
	/// </summary>
	private DG.Tweening.Tweener criticalAltitudeTweener
	{
		get
		{
			return criticalAltitudeTweenerCache;
		}
		set
		{
			if (criticalAltitudeTweenerCache != null)
				criticalAltitudeTweenerCache.Kill();
			criticalAltitudeTweenerCache = value;
		}
	}
	private DG.Tweening.Tweener uiCarControlsTweenerCache;
	private DG.Tweening.Tweener uiCarControlsTweener
	{
		get
		{
			return uiCarControlsTweenerCache;
		}
		set
		{
			if(uiCarControlsTweenerCache != null)
				uiCarControlsTweenerCache.Kill();
			uiCarControlsTweenerCache = value;
		}
	}
	private DG.Tweening.Tweener additionalUITweenerCache;
	private DG.Tweening.Tweener additionalUITweener
	{
		get
		{
			return additionalUITweenerCache;
		}
		set
		{
			if (additionalUITweenerCache != null)
				additionalUITweenerCache.Kill();
			additionalUITweenerCache = value;
		}
	}

	Coroutine levelEndCoroutineCache;
	/// <summary>
	/// Write-only property: starting a new level-end coroutine stops the pending one. For example,
	/// pilotDown followed by fuelEmpty restarts the 3-second wait instead of running two level-end
	/// sequences.
	/// </summary>
	Coroutine levelEndCoroutine
	{
		set
		{ 
			if(levelEndCoroutineCache != null)
				StopCoroutine(levelEndCoroutineCache);
			levelEndCoroutineCache = value;
		}
	}

	/// <summary>
	/// Opens the rate-me splash and activates the message box in Awake, before any Start runs, then
	/// initializes DOTween.
	/// </summary>
	void Awake()
	{
		instanceNeededGUIObjects ();
		DG.Tweening.DOTween.Init ();
	}
	/// <summary>
	/// Every subscription made here is removed in OnDisable. A handler added here must also be
	/// removed there, otherwise static events keep calling into this component after it is gone.
	/// </summary>
	void OnEnable()
	{
		#region btn click event reg

		BtnPlay.OnButtonClick += playBtnClick;
		BtnClear.OnButtonClick += clearAllBtnClick;
		BtnGarage.OnButtonClick += garageBtnClick;
		BtnPause.OnButtonClick += pauseBtnClick;
		BtnMainMenu.OnButtonClick += mainMenuBtnClick;
		btnShop.OnButtonClick += shopCategoriesBtnClick;
		btnWatchDailyReplays.OnButtonClick += btnVatchDailyReplaysClick;

		#endregion
		// The dev version label and dev menu button are hidden each time the component is enabled.
		versionText.gameObject.SetActive (false);
		btnDvelopMenu.gameObject.SetActive (false);

		CoreData.GameStateChanged += gameSateChangeAction;
		CarBlackBox.altitudeWasChanged += altitudeChangingAction;
		CurrencyManager.GetCurrency (CurrencyType.COINS).onBalanceChange += currencyChangedAction;
		CurrencyManager.GetCurrency (CurrencyType.CRYSTALS).onBalanceChange += currencyChangedAction;
		CoreData.CurrentLevel.mileageWasChanged += mileageChangedAction;
		GlobalTimeCounter.OnApplicationActive += onApplicationPause;
		TutorialMenuSplash.TutorialSplashClosedByClick += tutorialSplashCloseReaction;
	}

	#region monoBehavior options
	void Start()
	{
		// Creates the yes/no box used by the clear button; its yes click clears the construction
		// zone, and OnDisable detaches that handler through this same field.
		yesNoMessageBox = YesNoMessageBox.Instantiate (new Vector3(0f, 1f, -21f));
        yesNoMessageBox.onYesButtonClick += clearConstructorZone;
		yesNoMessageBox.transform.position = new Vector3 (0, 1, -21);
		carContainerTransform = CarContainer.transform;
		// The screen always starts in the rover builder menu with the race controls hidden and the
		// level manager UI shown.
		CoreData.gameState = CoreData.GameState.roverBuilderMenu;
		UICarControls.SetActive (false);
		LevelManagerUIElement.SetActive (true);
		setElementPositions ();

        enableSpecialEventTimerButton();
        enableGameEventButton();

        // At most one group of first-time splashes is registered per Start because of the else-if
        // chain. Tutorial 2 is queued before tutorial 1 and only if not yet shown, and the
        // PlayerPrefs keys ensure each splash opens only once.
        if (CoreData.MainData.TotalRaceCount >= 1 && CoreData.gameMode.TutorialEnable && !PlayerPrefs.HasKey("splashTutorial_1"))
        {
            if (!PlayerPrefs.HasKey("splashTutorial_2"))
            {
                SplashController.Instance.RegisterOpenedSplash(SplashController.SplashNames.SplashTutorial_2);
                PlayerPrefs.SetInt("splashTutorial_2", 1);
            }
            SplashController.Instance.RegisterOpenedSplash(SplashController.SplashNames.SplashTutorial_1);
            PlayerPrefs.SetInt("splashTutorial_1", 1);
        }
        else if (CoreData.MainData.TotalRaceCount >= CoreData.HELPSHIFT_INFO_COUNT && !PlayerPrefs.HasKey("splashHelpshiftInfo"))
        {
            SplashController.Instance.RegisterOpenedSplash(SplashController.SplashNames.SplashHelpshiftInfo);
            PlayerPrefs.SetInt("splashHelpshiftInfo", 1);
        }
        else if (CoreData.MainData.CountOfRacing >= CoreData.RATE_ME_COUNT && CoreData.MainData.CountOfClosingRateMeSplash < CoreData.RATE_ME_CLOSING_LIMIT)
        {
        }
		// Computes the shop "!" flag one frame later, then snapshots the record mileage for
		// mileage-change handling.
		StartCoroutine (calculateMaxShopPurchase());
        oldRecordMileage = CoreData.CurrentLevel.recordMileage;
	}
    void Update()
    {
        // The hardware back key maps to KeyCode.Escape and the menu key to KeyCode.Menu; both are
        // polled every frame.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            androidEscapeButtonClick();
        }

        if (Input.GetKeyDown(KeyCode.Menu))
        {
            androidMenuButtonClick();
        }
    }
    void OnDisable()
	{
		#region btn click event reg

		BtnPlay.OnButtonClick -= playBtnClick;
        BtnClear.OnButtonClick -= clearAllBtnClick;
        BtnGarage.OnButtonClick -= garageBtnClick;
		BtnPause.OnButtonClick -= pauseBtnClick;
		BtnMainMenu.OnButtonClick -= mainMenuBtnClick;
		btnShop.OnButtonClick -= shopCategoriesBtnClick;
		btnWatchDailyReplays.OnButtonClick -= btnVatchDailyReplaysClick;
		#endregion

		CoreData.GameStateChanged -= gameSateChangeAction;
		CarBlackBox.altitudeWasChanged -= altitudeChangingAction;
		CurrencyManager.GetCurrency (CurrencyType.COINS).onBalanceChange -= currencyChangedAction;
		CurrencyManager.GetCurrency (CurrencyType.CRYSTALS).onBalanceChange -= currencyChangedAction;
		CoreData.CurrentLevel.mileageWasChanged -= mileageChangedAction;
        yesNoMessageBox.onYesButtonClick -= clearConstructorZone;
		GlobalTimeCounter.OnApplicationActive -= onApplicationPause;
		TutorialMenuSplash.TutorialSplashClosedByClick -= tutorialSplashCloseReaction;
	}
	void OnApplicationQuit()
	{
		// Saves the game stopwatch before deleting it from the global counter; reversing the order
		// would save a stopwatch that no longer exists.
		CoreDataSaver.SaveGameStopwatch();
		GlobalTimeCounter.DeleteStopwatch("GameStopwatch");
	}
	#endregion

	#region private initial methods
	private void instanceNeededGUIObjects()
	{
		if (rateMeSplash != null) {
			rateMeSplash.OpenSplash ();
        }
        
        if (messageBoxObj != null) {
			messageBoxObj.SetActive (true);
        }
	}
	private void setElementPositions()
	{
		// Aligns the level manager's height with the main camera's, keeping its x and z.
		LevelManager.transform.position = new Vector3(LevelManager.transform.position.x,
		                                              MainCamera.transform.position.y,
		                                              LevelManager.transform.position.z);
		
	}
	#endregion

	private void tutorialSplashCloseReaction(SplashController.SplashNames splashName)
	{
		// Only closing the second tutorial splash by a click forces a sync; other splash closes
		// are ignored.
		if (splashName == SplashController.SplashNames.SplashTutorial_2)
		{
			SyncManager.StartForceSync();
		}
	}

	#region apliaction pause actions
	private void onApplicationPause(int state)
	{
		// A state of 0 is handled as the app leaving the foreground: the race is paused and
		// PlayerPrefs are flushed to disk. Any other value re-evaluates which game event button to
		// show.
		if (state == 0) {
			setGameOnPause ();
			PlayerPrefs.Save ();
		}
		else
		{
			enableGameEventButton();
		}
	}
	#endregion
	#region some methods for actions with game properties
	/// <summary>
	/// Called on each altitude change. The band check is inclusive at both limits, so an altitude
	/// exactly equal to either limit counts as critical.
	/// </summary>
	private void altitudeChangingAction()
	{
		if (CarBlackBox.altitude >= CarBlackBox.TopCriticalAltitude ||
		    CarBlackBox.altitude <= CarBlackBox.BottomCriticalAltitude) {

			//bobbles for warning
			if (!criticalAltitudeBooble.gameObject.activeSelf) {
				criticalAltitudeBooble.gameObject.SetActive (true);

                // Infinite linear yo-yo fade to transparent every 0.5 s, giving the warning bubble
                // a blink; it is started only on the first critical call, while the bubble is
                // still hidden.
                criticalAltitudeTweener = criticalAltitudeBooble
                    .DOColor(ColorPresets.TRANSPARENT, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
			}
			//change game status
			if (altitudeTimer >= maxAltitudeTime) {
				CoreData.gameState = CoreData.GameState.criticalAltitude;
				altitudeTimer = 0;
			} else {
				altitudeTimer += Time.deltaTime;
			}
		} else if (criticalAltitudeBooble.gameObject.activeSelf) {

			//remove bobbles if all fine
			criticalAltitudeBooble.gameObject.SetActive (false);
			if (criticalAltitudeTweener != null) {
				criticalAltitudeTweener.Kill ();
			}
			altitudeTimer = 0;
		}
	}
	private float altitudeTimer = 0;
    
    /// <summary>
    /// Runs the static clear action, then recomputes the center of mass so the build view matches
    /// the emptied zone; reached through the yes/no box's yes button.
    /// </summary>
    public void clearConstructorZone()
    {
		ClearConstructorZone ();
		buildAreaUIView.UpdateCenterOfMass();
    }
    #endregion

    #region menu methods 
	private void playBtnClick(object sender)
	{
		// Sets carBuild first, then asks the mode to run the game, then increments the race
		// counters and records and saves the built rover.
		CoreData.gameState = CoreData.GameState.carBuild;
		CoreData.gameMode.TryRunGame ();
        CoreData.MainData.TotalRaceCount++;
        CoreData.MainData.CountOfRaceInCurrentSession++;
		CoreData.MainData.AddUniqueRover (CoreData.CarConstructor.ConstructionZone);
		CoreDataSaver.SaveConstructedRovers ();
		// A CountOfRacing of -1 is left unchanged; any other value is incremented.
		if (CoreData.MainData.CountOfRacing != -1) {
            CoreData.MainData.CountOfRacing++;
        }
	}
	private void mainMenuBtnClick(object sender)
	{
		CoreData.gameState = CoreData.GameState.mainMenu;
	}
	private void clearAllBtnClick(object sender)
	{
		// Asks for confirmation; the actual clearing happens in clearConstructorZone when yes is
		// pressed.
		yesNoMessageBox.ShowMessageBox (TextPresets.Get (TextPresets.RESET_MESSAGE), 
		                                3);
	}
	private void garageBtnClick(object sender)
	{
		SplashController.Instance.RegisterOpenedSplash (SplashController.SplashNames.SplashGarage);
	}
	private void pauseBtnClick(object sender)
	{
		// Pause is ignored while the ad mediation GUI is up, while a tutorial splash is active, or
		// once the race has finished.
		if (MobMediationSDK.GUIActive) 
		{
			return;
		}
		if (TutorialMenuSplash.TutorialSplashWasActive) 
		{
			return;
		}

		if (CoreData.gameState == CoreData.GameState.finish) 
		{
			return;
		}
		CoreData.gameState = CoreData.GameState.pause;
	}
	private void shopCategoriesBtnClick(object sender)
	{
		SplashController.Instance.RegisterOpenedSplash (SplashController.SplashNames.SplashCategoryShop);
	}

	void btnVatchDailyReplaysClick (object sender)
	{

		// Replaces the NUM placeholder in the replay URL with a challenge id: the daily
		// challenge's id in that mode, and the Moon mode's id in any other mode.
		if (CoreData.gameMode == RC.CoreData.GameModes.DailyChallenges) {
			Application.OpenURL (URLPresets.EveryplayDailyRequest.Replace(TextPresets.NUM,CoreData.GameModes.DailyChallenges.ChallengeId.ToString()));
		} else {
			Application.OpenURL (URLPresets.EveryplayDailyRequest.Replace(TextPresets.NUM,CoreData.GameModes.Moon.ChallengeId.ToString())); 
		}

		if (Analytics.Instance != null) {
			Analytics.Instance.LogEventWatchReplay("InBuildArea");
		}
	}

	private void newLevelMessageIsActive(object sender)
	{
		newLevelBooble.showBooble();
	}
	#endregion

	#region gameState

	private void gameSateChangeAction(object sender,EventArgs e)
	{
		// The coroutine is stopped by name and restarted by name, so several state changes in one
		// frame collapse into a single dispatch of the latest state. StopCoroutine with a string
		// only stops coroutines started with a string.
		StopCoroutine("IEgameSateChange");

		// StartCoroutine fails on an inactive GameObject, so no dispatch happens while this object
		// is inactive.
		if(gameObject.activeSelf)
			StartCoroutine("IEgameSateChange");
	}
	private void gameStateRoverBuilderMenu()
	{
		CoreData.gameMode.CarBuild ();
		Input.multiTouchEnabled = false;
		// On the very first visit (no races yet) Play is pressed automatically, which skips the
		// builder menu.
		if (CoreData.MainData.TotalRaceCount == 0) {
			playBtnClick(this);
		}		
	}
	private void gameStateCarBuild()
	{
		CoreData.gameMode.CarBuild ();
		Input.multiTouchEnabled = false;
	}
	private void gameStateStartGame()
	{
		// Order: start the mode, notify GameIsRunning subscribers, swap to race controls, move to
		// gameRuning, enable multitouch and clear the black box stats.
		CoreData.gameMode.StartGame ();
		GameIsRunning ();
		UICarControls.SetActive (true);
		LevelManagerUIElement.SetActive (false);
		CoreData.gameState = CoreData.GameState.gameRuning;
		Input.multiTouchEnabled = true;
		CarBlackBox.ClearAllStats ();
		// Recording is restarted from scratch for each race: any active buffer is stopped before a
		// new recording starts.
		if (EveryplaySDK.VideoBufferIsActive) {
			EveryplaySDK.StopRecording();
		}
		EveryplaySDK.StartRecording ();

        // Renders the background and planet cameras at screen size into a texture and stores it as
        // the level's photo when the shot completes.
        CameraShot.MakeShot(new CameraShot.Parameters()
        {
           cameras = new Camera[] { cameraBG, cameraPlanet },
           width = (int)CameraConfig.ScreenWidth,
           height = (int)CameraConfig.ScreenHeight,
           renderTextureFormat = RenderTextureFormat.ARGB32,
           readerDepth = 24,
           textureFormat = TextureFormat.RGB24,
           onDone = (Texture2D texture) => {
               CoreData.CurrentLevel.GamePhoto = texture;
           }

        });
    }
	private void gamestateReturnToGame()
	{
        CoreData.gameMode.ReturnToGame();

        // Returning to the race cancels any pending level-end splash request before switching back
        // to gameRuning.
        needActiveSplashEnd = false;
        CoreData.gameState = CoreData.GameState.gameRuning;
	}
	private void gameStateGameRuning()
	{  
		CoreData.gameMode.GameRuning ();


		// Kills the shrink tween that showLevelEnd may have started and restores normal scale, so
		// the controls reappear at full size after a return to the race.
		if (uiCarControlsTweener != null) {
			uiCarControlsTweener.Kill ();
		}
		UICarControls.gameObject.SetActive (true);
		UICarControls.transform.localScale = ScalePresets.NORMAL;

		// Starts a recording when no buffer is active and otherwise resumes the paused one.
		if(!EveryplaySDK.VideoBufferIsActive)
		{
			EveryplaySDK.StartRecording ();
		}
		else
		{
			EveryplaySDK.ResumeRecording();
		}
	}
	private void gameStatePause ()
	{
		CoreData.gameMode.Pause ();
		// The pause splash opens only when the ad mediation GUI is not showing; recording is
		// paused in both cases.
		if (!MobMediationSDK.GUIActive) 
		{
			EveryplaySDK.PauseRecording ();
			SplashController.Instance.RegisterOpenedSplash (SplashController.SplashNames.SplashPause);
		}
		EveryplaySDK.PauseRecording ();
	}
	private void gameStatePilotDown()
	{
        // Each of the four end states runs its mode handler and then replaces any running
        // level-end coroutine.
        CoreData.gameMode.PilotDown();
        levelEndCoroutine = StartCoroutine(showSplashLevelEnd());
	}
	private void gameStateFuelEmpty()
	{
        CoreData.gameMode.FuelEmpty();
        levelEndCoroutine = StartCoroutine(showSplashLevelEnd());
	}
	private void gameStateTimeIsOwer()
	{
        CoreData.gameMode.TimeIsOwer();
        levelEndCoroutine = StartCoroutine(showSplashLevelEnd());
	}
	private void gameStateCriticalAltitude()
	{
        CoreData.gameMode.CriticalAltitude();
        levelEndCoroutine = StartCoroutine(showSplashLevelEnd());
	}
	private void gameStateRestart()
	{
		CoreData.gameMode.Restart ();
	}
	private void gameStateMainMenu()
	{
        // Lets the mode clean up and stops recording, then switches to the menu scene and saves
        // the construction zone.
        CoreData.gameMode.ToMainMenu();
        EveryplaySDK.StopRecording ();
		SceneSwitcher.SwitchToScene (SceneSwitcher.Scene.MenuNew, this);
		CoreDataSaver.SaveConstructionZone ();
	}
	private void gameStateFinish()
	{
       CoreData.gameMode.Finish();
    }
	#endregion

	#region gameState methods

	private void lockScreenSleep(bool setLocked)
	{
		// NeverSleep keeps the screen on during play; other states restore the system timeout.
		Screen.sleepTimeout = setLocked ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
	}
	private void gameSateChange()
	{
		// Starts the dispatch by reference; a coroutine started this way is not stopped by the
		// named StopCoroutine in gameSateChangeAction.
		StartCoroutine (IEgameSateChange());
	}

	/// <summary>
	/// Static flag that is cleared on return to the race and on every exit from showLevelEnd.
	/// </summary>
	public static bool needActiveSplashEnd = false;

	private IEnumerator IEgameSateChange()
	{
		// Waits for the end of the frame so the switch reads the state after every change made
		// during this frame.
		yield return new WaitForEndOfFrame ();
		if (SplashDevMenu.isLogDebugInfo) {

			Debug.Log ("GameController.IEgameStateChange : GameState: " + CoreData.gameState);
		}
		switch (CoreData.gameState) 
		{
		case CoreData.GameState.roverBuilderMenu:
			gameStateRoverBuilderMenu ();
			lockScreenSleep(false);
			break;
		case CoreData.GameState.carBuild:
			gameStateCarBuild ();
			lockScreenSleep(false);
			break;
		case CoreData.GameState.startGame:
			gameStateStartGame ();
			lockScreenSleep(true);
			break;
		case CoreData.GameState.returnToGame:
			gamestateReturnToGame ();
			lockScreenSleep(true);
			break;
		// gameRuning leaves the sleep setting as the previous state set it, which is NeverSleep
		// when it is reached from startGame or returnToGame.
		case CoreData.GameState.gameRuning:
			gameStateGameRuning ();
			break;
		case CoreData.GameState.pause:
			gameStatePause ();
			lockScreenSleep(false);
			break;
		case CoreData.GameState.pilotDown:
			gameStatePilotDown ();
			lockScreenSleep(false);
			break;
		case CoreData.GameState.fuelEmpty:
			gameStateFuelEmpty ();
			lockScreenSleep(false);
			break;
        case CoreData.GameState.timeIsOwer:
            gameStateTimeIsOwer();
            lockScreenSleep(false);
            break;
        case CoreData.GameState.restart:
			gameStateRestart ();
			lockScreenSleep(false);
			break;
		case CoreData.GameState.mainMenu:
			gameStateMainMenu ();
			lockScreenSleep(false);
			break;
		case CoreData.GameState.criticalAltitude:
			gameStateCriticalAltitude ();
			lockScreenSleep(false);
			break;
		case CoreData.GameState.finish:
			gameStateFinish ();
			lockScreenSleep(false);
			break;
		}
	}
    
    public IEnumerator showSplashLevelEnd()
    {
            // Does nothing if the level-end splash is already on top, so repeated end states do
            // not queue it twice.
            SplashBase topSplash = SplashController.Instance.GetTopSplash();
            if (topSplash != null && topSplash.splashName == SplashController.SplashNames.SplashLevelEnded)
            {
                yield break;
            }
            yield return new WaitForSeconds(3);
            // Checked again after the 3-second wait. If the player resumed or restarted meanwhile,
            // no experience is added and no splash opens. For example, pilotDown at 0 s and
            // returnToGame at 1 s leave the state as gameRuning at 3 s.
            if (CoreData.IsGameStateOneOfThese(CoreData.GameState.fuelEmpty |
            CoreData.GameState.pilotDown | CoreData.GameState.criticalAltitude | CoreData.GameState.timeIsOwer))
            {
                CoreData.gameMode.AddExperienceByLevel ();
                tryShowLevelEnd();
                yield return new WaitForSeconds(3);
                AudioManager.StopControlFxAudio();
            }
    }

    private void tryShowLevelEnd()
    {
        // Opens at most one popup per call and passes itself as the close callback. Pending
        // level-ups and then trophy notifications therefore show one by one, and the level-end
        // splash opens only when neither can open.
        SplashLevelUp splashLevelUp = SplashController.Instance.splashLevelUp;
        TrophyActivityManager trophyActivityManager = TrophyActivityManager.Instance;

        if (splashLevelUp.CanOpenSplash())
        {
            splashLevelUp.OnClose = tryShowLevelEnd;
            splashLevelUp.OpenSplash();
        }
        else if (trophyActivityManager.CanOpenNotification())
        {
            trophyActivityManager.OpenNotification(tryShowLevelEnd);
        }
        else
        {
            showLevelEnd();
        }
    }

    private void showLevelEnd()
    {
        SplashBase topSplash = SplashController.Instance.GetTopSplash();
        if (topSplash != null && topSplash.splashName == SplashController.SplashNames.SplashLevelEnded)
        {
            return;
        }
        // Per-state bookkeeping before the splash: critical altitude zeroes the flight time and
        // black box stats, while fuel and pilot deaths bump their counters. Any other state,
        // timeIsOwer included, only clears the flag and opens no splash here.
        if (CoreData.gameState == CoreData.GameState.criticalAltitude)
        {
            CoreData.CurrentLevel.flightTime = 0;
            CarBlackBox.ClearAllStats();
        }
        else if (CoreData.gameState == CoreData.GameState.fuelEmpty)
        {
            CoreData.CurrentLevel.totalDeathsByGazoline++;
        }
        else if (CoreData.gameState == CoreData.GameState.pilotDown)
        {
            CoreData.CurrentLevel.totalDeathsByPilotDown++;
        }
        else
        {
            needActiveSplashEnd = false;
            return;
        }

        SplashController.Instance.RegisterOpenedSplash(SplashController.SplashNames.SplashLevelEnded);
        // Shrinks the race controls to zero over 0.4 s and deactivates them on completion;
        // assigning through the property kills any earlier controls tween.
        uiCarControlsTweener = UICarControls.transform.DOScale(0, 0.4f)
            .SetEase(Ease.Linear).OnComplete(closeUICarControls).SetAutoKill(true);
        needActiveSplashEnd = false;
    }
	#endregion

	#region action methods

	private void currencyChangedAction()
	{
		// Shop availability is recalculated on balance changes everywhere except during a race.
		if (CoreData.gameState != CoreData.GameState.gameRuning) {
			StartCoroutine(calculateMaxShopPurchase());
		}
	}
	private void mileageChangedAction (object sender, EventArgs e)
	{
		// The mode may update oldRecordMileage through the ref parameter.
		CoreData.gameMode.OnMileageChanged (ref oldRecordMileage);
	}

	#endregion

	#region android
	private void androidEscapeButtonClick()
	{
        // Back first closes the top splash if there is one; only otherwise does it change state:
        // builder to main menu, running to pause and pause back to running. Other states ignore
        // it.
        if (SplashController.Instance.HideTopSplash())
        {
            return;
        }
        switch (CoreData.gameState)
        {
            case CoreData.GameState.roverBuilderMenu:
                CoreData.gameState = CoreData.GameState.mainMenu;
                break;
            case CoreData.GameState.gameRuning:
                CoreData.gameState = CoreData.GameState.pause;
                break;
            case CoreData.GameState.pause:
                CoreData.gameState = CoreData.GameState.gameRuning;
                break;
        }        
	}
	private void androidMenuButtonClick()
	{
        setGameOnPause();
    }
    #endregion

    #region Utilities

    //Kinda util methods
    private void setGameOnPause()
    {
        // Used by the menu key and by the app going to the background. It pauses only in running,
        // starting, fuel-empty or pilot-down states, and never over an open pause or level-end
        // splash.
        if (MobMediationSDK.GUIActive || TutorialMenuSplash.TutorialSplashWasActive)
        {
            return;
        }

        if (CoreData.gameState == CoreData.GameState.fuelEmpty ||
            CoreData.gameState == CoreData.GameState.gameRuning ||
            CoreData.gameState == CoreData.GameState.pilotDown ||
            CoreData.gameState == CoreData.GameState.startGame)
        {
            SplashController.SplashNames lastSplashName = SplashController.Instance.GetTopSplash() != null ? 
                SplashController.Instance.GetTopSplash().splashName : SplashController.SplashNames.Null;
            
            if (lastSplashName != SplashController.SplashNames.SplashPause &&
                lastSplashName != SplashController.SplashNames.SplashLevelEnded)
            {
                // An expired or not-yet-started special event, compared against local
                // DateTime.Now, sends the player to the main menu instead of pausing.
                if (CoreData.gameMode.Id == CoreData.GameModeId.SpecialEvent && CoreData.CurrentLevel.SpecialEvent != null)
                {
                    DateTime dateNow = DateTime.Now;
                    if (dateNow < CoreData.CurrentLevel.SpecialEvent.StartTime || dateNow > CoreData.CurrentLevel.SpecialEvent.EndTime)
                    {
                        CoreData.gameState = CoreData.GameState.mainMenu;
                        return;
                    }
                }

                CoreData.gameState = CoreData.GameState.pause;
            }
        }
    }
    #endregion

    void closeUICarControls()
	{
		UICarControls.gameObject.SetActive (false);
	}

	#region content methods

	void enableSpecialEventTimerButton()
	{
		// Shows the timer for the first shop special event that has a click handler and whose name
		// is in the active list; the button is hidden when none matches.
		List<string> activeSpecialEventNames = CoreData.ActiveSpecialEvents;
		SpecialEventItem specialEvent = CoreDataShop.SpecialEvents.Find (x=>
		                                                                 x.OnSpecialEventTimerButtonClick != null && 
		                                                                 activeSpecialEventNames.Contains(x.EventName));
		if (specialEvent != null) 
		{
			btnSpecialEventTimer.gameObject.SetActive(true);
			btnSpecialEventTimer.SetContent(specialEvent);
		}
		else
		{
			btnSpecialEventTimer.gameObject.SetActive(false);
		}
	}

	void enableGameEventButton ()
	{
        // The game event button is optional; a null reference skips this entirely.
        if (btnGameEventTimer != null) 
        {
            if (GameEventsData.SomeGameEventIsActive)
            {
                GameEvent activeGameEvent = GameEventsData.ActiveGameEvent;
                btnGameEventTimer.gameObject.SetActive(true);
                btnGameEventTimer.SetContent(activeGameEvent);
            }
            else
            {
                btnGameEventTimer.gameObject.SetActive(false);
            }
        }
	}
	void setFlagOnShopButton(bool isAvalible)
	{
        if (isAvalible)
        {
            ShopAvalibleFlag.gameObject.SetActive(true);
            ShopAvalibleFlag.text = "!";
            // Commit rebuilds the tk2d text mesh so the new "!" text is displayed.
            ShopAvalibleFlag.Commit();
        }
        else
        {
            ShopAvalibleFlag.gameObject.SetActive(false);
        }
	}
	private IEnumerator calculateMaxShopPurchase()
	{
		// Waits a frame, recounts the shop's equipment and parts, and shows the flag when either
		// count is non-zero.
		yield return new WaitForEndOfFrame();
        SplashController.Instance.splashCategoryShop.CalculateCount();
        setFlagOnShopButton(SplashController.Instance.splashCategoryShop.equipAvailableCount != 0
            || SplashController.Instance.splashCategoryShop.partsAvailableCount != 0);
	}
	#endregion

}
