/*
 * Runs the tournament launcher page as a state machine over TournamentsStatus, where every change
 * goes through the Status setter. The setter drops the data-load handlers of the old state,
 * applies the UI change for the allowed transition, then subscribes handlers for the new state and
 * asks SyncManager for tournament data. Awake registers createLines at first priority and
 * UpdateContent at last priority, so the pooled leaderboard lines exist before the first Wait
 * state hides them. A loaded result moves to Available, and updateInfo then fills the gravity,
 * timer, top leaders, the player's neighbouring ranks and yesterday's winner. A failed load, or no
 * Game Center, moves to Unavailable, and app activation or a Game Center connection retries from
 * there.
 */
using UnityEngine;
using RC;
using RC.SDK;
using RC.UI;
using System;
using System.Linq;

namespace RC2
{
    public class TournamentsLauncherMenu : MonoBehaviour
    {
        #region Inspector.
        [SerializeField]
        private Page page;
        [SerializeField]
        private LeaderboardLine prefab;
        [SerializeField]
        private ViewOfRover view;
        [SerializeField]
        private float spaceBetweenLines;
        [SerializeField]
        private tk2dTextMesh lastWinnerNameText;
        [SerializeField]
        private tk2dTextMesh lastWinnerResultText;
        [SerializeField]
        private float lastWinnerLineWidth = 6;
        [SerializeField]
        private tk2dTextMesh notInTopText;
        [SerializeField]
        private tk2dTextMesh getBetterResultText;
        [SerializeField]
        private SimpleBtn playButton;
        [SerializeField]
        private tk2dTextMesh pleasWaitText;
        [SerializeField]
        private tk2dSlicedSprite fadeUnavalibleSlicedSprite;
        [SerializeField]
        private tk2dSlicedSprite mdlfadeUnavalibleSlicedSprite;

        [Header("Timer")]
        [SerializeField]
        private tk2dBaseSprite timerIcon;
        [SerializeField]
        private tk2dTextMesh timerValueText;
        [Header("Gravity")]
        [SerializeField]
        private tk2dTextMesh gravityLabelText;
        [SerializeField]
        private tk2dTextMesh gravityValueText;
        #endregion
        /// <summary>
        /// Pool of six leaderboard rows built by createLines: up to three for top leaders followed
        /// by up to three for the player's own rank and its neighbours.
        /// </summary>
        private LeaderboardLine[] lines;

        private const int DEFAULT_COUNT_OF_LEADERS = 3;
        /// <summary>
        /// Rows showing top leaders, capped at DEFAULT_COUNT_OF_LEADERS. countOfUsedLines counts
        /// every filled row, leaders first, so it is also the index of the next free row.
        /// </summary>
        private int countOfLeaders;
        private int countOfUsedLines = 0;

        /// <summary>
        /// Seconds gathered since the last countdown refresh; Update only counts while updateTimer
        /// is true.
        /// </summary>
        private bool updateTimer = true;
        private float realTime = 0;

        /// <summary>
        /// Выполняется при переходе в состояние <see cref="TournamentsStatus.Available"/>
        /// </summary>
        public System.Action OnAvailable = () => { };
        /// <summary>
        /// Выполняется при переходе в состояние <see cref="TournamentsStatus.Unavailable"/>
        /// </summary>
        public System.Action OnUnavailable = () => { };

        /// <summary>
        /// Start is the first member, so a fresh statusCache holds Start before any transition.
        /// </summary>
        public enum TournamentsStatus
        {
            Start,
            Wait,
            Unavailable,
            Available,
            TryPlay,
            Play,
        }
        private TournamentsStatus statusCache;
        public TournamentsStatus Status
        {
            get
            {
                return statusCache;
            }
            private set
            {
                // Setting the current status again does nothing, so handlers are never subscribed
                // twice for one state.
                if (statusCache == value)
                    return;

                // Handlers of the state being left are removed before anything else, so a load
                // result for the old request cannot drive the new state.
                switch (statusCache)
                {
                    case TournamentsStatus.Wait:
                        SyncManager.TournamentDataLoaded -= WaitAction;
                        SyncManager.TournamentDataLoadFailed -= WaitFailedAction;
                        break;
                    case TournamentsStatus.TryPlay:
                        SyncManager.TournamentDataLoaded -= TryPlayAction;
                        SyncManager.TournamentDataLoadFailed -= TryPlayFailedAction;
                        break;
                }

                // The new value is stored before the destroyed-object check, so a destroyed menu
                // records the status but does no UI work and adds no subscriptions.
                var lastStatus = statusCache;
                statusCache = value;
                if (this == null) // may be destroyed
                    return;

                // Wait can be entered from Start, Unavailable, Available or TryPlay. It hides the
                // play button, the unavailable screen and all info, and shows the wait text.
                if ((lastStatus == TournamentsStatus.Start || lastStatus == TournamentsStatus.Unavailable || lastStatus == TournamentsStatus.Available || lastStatus == TournamentsStatus.TryPlay) &&
                    value == TournamentsStatus.Wait)
                {
                    playButton.gameObject.SetActive(false);
                    UnavailableScreen.Close();
                    pleasWaitText.gameObject.SetActive(true);
                    hideInfo();

                }
                else if ((lastStatus == TournamentsStatus.Wait || lastStatus == TournamentsStatus.TryPlay) &&
                         value == TournamentsStatus.Unavailable)
                {
                    // The unavailable screen is opened only while this object is active; the info
                    // is hidden either way.
                    if (gameObject.activeSelf)
                        UnavailableScreen.Open(this);
                    pleasWaitText.gameObject.SetActive(false);
                    hideInfo();

                }
                else if (lastStatus == TournamentsStatus.Wait && value == TournamentsStatus.Available)
                {
                    pleasWaitText.gameObject.SetActive(false);
                    playButton.gameObject.SetActive(true);
                    updateInfo();

                }
                else if (lastStatus == TournamentsStatus.Available && value == TournamentsStatus.TryPlay)
                {
                    playButton.gameObject.SetActive(false);
                    pleasWaitText.gameObject.SetActive(true);

                }
                else if (lastStatus == TournamentsStatus.TryPlay && value == TournamentsStatus.Play)
                {

                }
                else
                {
                    // Any other pair, such as Available to Unavailable, is logged and returns
                    // early. The new status stays stored, but no handlers are subscribed and
                    // OnAvailable and OnUnavailable are not called.
                    Debug.LogWarning("TournamentsLauncherMenu.set_Status : Not expected transition from " + lastStatus + " to " + value);
                    return;
                }

                switch (statusCache)
                {
                    case TournamentsStatus.Wait:
                        // If Game Center is not initialised, the nested set to Unavailable runs
                        // with statusCache already Wait, so it first removes the two handlers just
                        // added.
                        SyncManager.TournamentDataLoaded += WaitAction;
                        SyncManager.TournamentDataLoadFailed += WaitFailedAction;
                        if (GameCenterManager.WasInit)
                            SyncManager.GetTournamentData();
                        else
                            Status = TournamentsStatus.Unavailable;
                        break;
                    // TryPlay reloads tournament data before play. Success goes to Play through
                    // TryPlayAction, and failure goes to Unavailable.
                    case TournamentsStatus.TryPlay:
                        SyncManager.TournamentDataLoaded += TryPlayAction;
                        SyncManager.TournamentDataLoadFailed += TryPlayFailedAction;
                        if (GameCenterManager.WasInit)
                            SyncManager.GetTournamentData();
                        else
                            Status = TournamentsStatus.Unavailable;
                        break;
                    case TournamentsStatus.Play:
                        // Sets the tournament game mode, switches to the game scene and selects
                        // the level by mission id 8000.
                        CoreData.gameMode = CoreData.GameModes.Tournament;
                        SceneSwitcher.SwitchToScene(SceneSwitcher.Scene.Game, this);
                        RC2Utill.SetCurrentLevelByMissionId(8000);
                        break;
                    case TournamentsStatus.Available:
                        // Both callbacks start as empty lambdas, so they can be invoked here
                        // without a null check.
                        OnAvailable();
                        break;
                    case TournamentsStatus.Unavailable:
                        OnUnavailable();
                        break;
                }
            }
        }

        private static TournamentsLauncherMenu instanceCache;
        /// <summary>
        /// Resolved through RC2Utill.GetInstance with instanceCache, which Awake also assigns
        /// directly.
        /// </summary>
        public static TournamentsLauncherMenu Instance { get { return RC2Utill.GetInstance(ref instanceCache); } }

        private void Awake()
        {
            // Sizes the fade sprite to the screen in camera units: each screen dimension is
            // divided by the zoom factor and rounded up, so a width of 1125 with zoom 2 gives
            // 562.5, then 563.
            if (fadeUnavalibleSlicedSprite != null)
                fadeUnavalibleSlicedSprite.dimensions = new Vector2(Mathf.Ceil(CameraConfig.ScreenWidth / CameraConfig.CameraZoomFactor), Mathf.Ceil(CameraConfig.ScreenHeight / CameraConfig.CameraZoomFactor));

            // Only the width of the middle fade sprite follows the screen; its height keeps its
            // current value.
            if (mdlfadeUnavalibleSlicedSprite != null) 
                mdlfadeUnavalibleSlicedSprite.dimensions = new Vector2(Mathf.Ceil(CameraConfig.ScreenWidth / CameraConfig.CameraZoomFactor), mdlfadeUnavalibleSlicedSprite.dimensions.y);

            notInTopText.gameObject.SetActive(false);
            getBetterResultText.gameObject.SetActive(false);
            // The menu starts hidden, and the not-in-top texts stay off until updateUserPlace
            // turns them on.
            gameObject.SetActive(false);

            instanceCache = this;

            page.OnComeInStart = inComeInStart;
            page.OnGoOutStart = onGoOutStart;

            // Order matters: lines must exist before UpdateContent, because entering Wait calls
            // hideInfo, which walks the lines array.
            SequenceInitializer.AddInitialization(SequenceInitializer.Priority.first, "TournamentsLauncherMenu.Awake() creatLines", createLines);
            SequenceInitializer.AddInitialization(SequenceInitializer.Priority.last, "TournamentsLauncherMenu.Awake() UpdateContent", UpdateContent);
        }

        private void OnEnable()
        {
            // Subscriptions made here are mirrored in OnDisable, so events reach the menu only
            // while it is enabled.
            UnavailableScreen.FillText(TextPresets.SPLASH_TOURNAMENT_NETWORK_UNAVAILABLE, TextPresets.SPLASH_TOURNAMENT_need_login);
            GameCenterSDK.ConnectWasSuccess += GCWasConnectedAction;
            playButton.OnButtonClick += playButtonClick;
            GlobalTimeCounter.OnApplicationActive += onApplicationActive;
            // Data is requested on enable only when it was never loaded or the last attempt
            // failed; an Available page keeps its content.
            if (Status == TournamentsStatus.Start || Status == TournamentsStatus.Unavailable)
                UpdateContent();
            
            // Refreshes the countdown at once so a stale value is not shown for the first second.
            if (updateTimer)
                updateRealTimeLeft();
        }

        private void Update()
        {
            if (updateTimer)
            {
                // realTime is cut by 1 instead of reset, so the leftover fraction carries over.
                // For example, 1.03 triggers a refresh and leaves 0.03.
                if (realTime >= 1)
                {
                    updateRealTimeLeft();
                    realTime--;
                }
                else
                {
                    realTime += Time.deltaTime;
                }
            }
        }

        private void OnDisable()
        {
            GameCenterSDK.ConnectWasSuccess -= GCWasConnectedAction;
            playButton.OnButtonClick -= playButtonClick;
            GlobalTimeCounter.OnApplicationActive -= onApplicationActive;
        }

        /// <summary>
        /// Editor aid drawing two one-unit vertical lines from 0.5 above the winner name: one at
        /// its x and one lastWinnerLineWidth to the right. Together they mark the width that
        /// updateYesterdayWinner fits the name and result into.
        /// </summary>
        private void OnDrawGizmos()
        {
            var begin = lastWinnerNameText.transform.position;
            begin.y += 0.5f;
            var end = begin + Vector3.down;
            var offset = Vector3.right * lastWinnerLineWidth;
            Gizmos.DrawLine(begin, end);
            Gizmos.DrawLine(begin + offset, end + offset);
        }


        /// <summary>
        /// Entering Wait starts a new data load. From Wait this does nothing, and from Play the
        /// setter only logs a warning.
        /// </summary>
        public void UpdateContent()
        {
            Status = TournamentsStatus.Wait;
        }

        
        /// <summary>
        /// Also stops the countdown, so updateRealTimeLeft no longer runs from Update while data is
        /// missing.
        /// </summary>
        private void hideInfo()
        {
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i].gameObject.SetActive(false);
            }
            lastWinnerNameText.gameObject.SetActive(false);
            lastWinnerResultText.gameObject.SetActive(false);
            view.gameObject.SetActive(false);
            gravityLabelText.gameObject.SetActive(false);
            gravityValueText.gameObject.SetActive(false);

            timerIcon.gameObject.SetActive(false);
            timerValueText.gameObject.SetActive(false);
            updateTimer = false;
        }

        /// <summary>
        /// Order matters: updateLeaders sets countOfLeaders and countOfUsedLines, which
        /// updateUserPlace uses to skip and append rows, and row positions are set last once the
        /// counts are final.
        /// </summary>
        private void updateInfo()
        {
            gravityLabelText.gameObject.SetActive(true);
            gravityValueText.gameObject.SetActive(true);

            timerIcon.gameObject.SetActive(true);
            timerValueText.gameObject.SetActive(true);
            updateTimer = true;
            updateRealTimeLeft();

            updateGravityTexts();
            updateLeaders();
            updateUserPlace();
            updateYesterdayWinner();

            updatePositionOfUsedLines();
        }

        private void updateRealTimeLeft()
        {
            // A remaining time of zero or less means the tournament has ended. Re-entering Wait
            // loads new data, and its hideInfo stops this from repeating each second.
            var leftTime = GlobalTimeCounter.GetLeftTime(CoreDataSocial.Tournament.LeftTime);
            if (leftTime <= 0) {
                UpdateContent();
                return;
            }
            timerValueText.text = TextFormatter.FormatTimeHhmmss(leftTime);
           
            // The icon is placed after the text changes, because the text width changes with the
            // time shown.
            RC2Utill.PositionIconAndText(timerIcon, timerValueText, RC2Utill.Anchor.Rigth);
        }

        private void updateGravityTexts()
        {
            // The label is the localised gravity word plus a colon, set 0.1 apart from the value
            // by PositionTextAndText.
            gravityLabelText.text = TextPresets.Get(TextPresets.GRAVITY) + ':';
            gravityValueText.text = CoreDataSocial.Tournament.tournamentData.GravityForce;
            RC2Utill.PositionTextAndText(gravityLabelText, gravityValueText, RC2Utill.Anchor.Left, 0.1f);
            
        }

        private void updateLeaders()
        {
            countOfLeaders = 0;
            countOfUsedLines = 0;
            // With no leaders both counts stay zero, so the player's rows start at row 0.
            if (CoreDataSocial.Tournament.tournamentData.Leaders == null)
                return;

            // Shows at most three leaders. With two leaders, rows 0 and 1 get ranks 1 and 2 with
            // an "M" suffix, and countOfUsedLines becomes 2.
            countOfLeaders = Mathf.Min(CoreDataSocial.Tournament.tournamentData.Leaders.Count, DEFAULT_COUNT_OF_LEADERS);
            countOfUsedLines = countOfLeaders;
            for (int i = 0; i < countOfLeaders; i++)
                lines[i].SetText(i + 1, CoreDataSocial.Tournament.tournamentData.Leaders[i].Name, CoreDataSocial.Tournament.tournamentData.Leaders[i].Result + "M").gameObject.SetActive(true);
        }

        private void updateUserPlace()
        {
            // Without Game Center, no player rank, neighbour rows or highlight are shown.
            if (!GameCenterManager.WasInit)
                return;

            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log(string.Format("TournamentsLauncherMenu.updateUserPlace : currentSeed = {0}, oldSeed = {1}", CoreDataSocial.Tournament.tournamentData.Seed, CoreDataSocial.Tournament.OldSeed));
            int myPosition = -1;
            LeaderboardLine myOldLine = null;
            // Rows are added in the order Down, My, Up at ranks one less, equal and one more, so
            // they append in rank order. addBorderPosition skips any rank already among the
            // leaders.
            if (CoreDataSocial.Tournament.tournamentData.Position_My != null)
            {
                notInTopText.gameObject.SetActive(false);
                getBetterResultText.gameObject.SetActive(false);

                myPosition = Convert.ToInt32(CoreDataSocial.Tournament.tournamentData.Position_My.Position);
                if (CoreDataSocial.Tournament.tournamentData.Position_Down != null)
                    addBorderPosition(myPosition - 1, CoreDataSocial.Tournament.tournamentData.Position_Down.Name, CoreDataSocial.Tournament.tournamentData.Position_Down.Result);
                myOldLine = addBorderPosition(myPosition, CoreDataSocial.Tournament.tournamentData.Position_My.Name, CoreDataSocial.Tournament.tournamentData.Position_My.Result);
                if (CoreDataSocial.Tournament.tournamentData.Position_Up != null)
                    addBorderPosition(myPosition + 1, CoreDataSocial.Tournament.tournamentData.Position_Up.Name, CoreDataSocial.Tournament.tournamentData.Position_Up.Result);
            }
            else
            {
                // With no player position, the not-in-top message appears only when the seed
                // matches OldSeed; otherwise nothing is shown for the player.
                if (CoreDataSocial.Tournament.tournamentData.Seed == CoreDataSocial.Tournament.OldSeed)
                {
                    notInTopText.text = TextPresets.Get(TextPresets.SPLASH_LEADERBOARD_you_are_not_in_top);
                    getBetterResultText.text = TextPresets.Get(TextPresets.SPLASH_LEADERBOARD_get_betterr_result);

                    notInTopText.gameObject.SetActive(true);
                    getBetterResultText.gameObject.SetActive(true);
                    return;
                }
            }
            // If the player's row was skipped because the rank is among the leaders, the leader
            // row is highlighted instead. For example, rank 3 with three leaders highlights
            // lines[2].
            if (myOldLine == null && myPosition >= 1 && myPosition <= countOfLeaders)
                myOldLine = lines[myPosition - 1];

            if (myOldLine != null)
                myOldLine.SetColor(ColorPresets.LIGHT_GREEN);
        }

        private void updateYesterdayWinner()
        {
            // The winner area is filled only when winner data exists. Without Game Center the name
            // is a fixed placeholder and the rover view is not built.
            if (CoreDataSocial.Tournament.tournamentData.YesterdayWinner == null)
                return;

            if (GameCenterManager.WasInit)
            {
                var playerName = CoreDataSocial.Tournament.tournamentData.YesterdayWinner.Name;
                if (playerName != null)
                {
                    lastWinnerNameText.gameObject.SetActive(true);
                    lastWinnerNameText.text = playerName;
                    lastWinnerResultText.gameObject.SetActive(true);
                    lastWinnerResultText.text = CoreDataSocial.Tournament.tournamentData.YesterdayWinner.Result + "m";
                    if (CoreDataSocial.Tournament.tournamentData.YesterdayWinner.GetRoverParts() != null)
                    {
                        view.gameObject.SetActive(true);
                        view.BuildView(CoreDataSocial.Tournament.tournamentData.YesterdayWinner.GetRoverParts(), CoreDataSocial.Tournament.tournamentData.YesterdayWinner.GetSkin());
                    }
                }
            }
            else
            {
                lastWinnerNameText.gameObject.SetActive(true);
                lastWinnerNameText.text = "No name";
                lastWinnerResultText.gameObject.SetActive(true);
                lastWinnerResultText.text = CoreDataSocial.Tournament.tournamentData.YesterdayWinner.Result + "m";
            }
            // Name and result must fit lastWinnerLineWidth together, and any overflow is cut from
            // the name. For example, width 6, result width 1.5 and name width 5 give delta -0.5,
            // so 0.5 is passed to SetTextAndPastEllipsis.
            var delta = lastWinnerLineWidth;
            delta -= lastWinnerResultText.GetEstimatedMeshBoundsForString(lastWinnerResultText.text).size.x;
            delta -= lastWinnerNameText.GetEstimatedMeshBoundsForString(lastWinnerNameText.text).size.x;
            if (delta < 0)
                RC2Utill.SetTextAndPastEllipsis(lastWinnerNameText, -delta, lastWinnerNameText.text);
        }

        /// <summary>
        /// Player rows sit one extra spacing below the leaders, leaving an empty slot. With three
        /// leaders and spacing 0.8, leaders are at 0, 0.8 and 1.6 and player rows start at 3.2.
        /// </summary>
        private void updatePositionOfUsedLines()
        {
            int i = 0;
            for (; i < countOfLeaders; i++)
                lines[i].SetPosition(i * spaceBetweenLines);
            for (; i < countOfUsedLines; i++)
                lines[i].SetPosition(i * spaceBetweenLines + spaceBetweenLines);
        }

        /// <summary>
        /// Returns null when the rank is already shown among the leaders or the name is null.
        /// Otherwise it fills the next free row and advances countOfUsedLines; at most three calls
        /// per update keep that index within the six rows.
        /// </summary>
        private LeaderboardLine addBorderPosition(int position, string name, int result)
        {
            if (position <= countOfLeaders || name == null)
                return null;
            var line = lines[countOfUsedLines];
            line.SetText(position, name, result + "M").gameObject.SetActive(true);
            countOfUsedLines++;
            return line;
        }

        private void createLines()
        {
            // The prefab itself becomes row 0 and five copies share its parent; all six start
            // evenly spaced.
            lines = new LeaderboardLine[6];
            lines[0] = prefab;
            for (int i = 1; i < lines.Length; i++)
                lines[i] = RC2Utill.CopyToSameParent(prefab);
            for (int i = 0; i < lines.Length; i++)
                lines[i].SetPosition(i * spaceBetweenLines);
        }

        /// <summary>
        /// Data-load callbacks map onto states: Wait success goes to Available and failure to
        /// Unavailable, while TryPlay success goes to Play.
        /// </summary>
        private void WaitAction()
        {
            Status = TournamentsStatus.Available;
        }

        private void WaitFailedAction()
        {
            Status = TournamentsStatus.Unavailable;
        }

        private void TryPlayAction()
        {
            Status = TournamentsStatus.Play;
        }

        private void TryPlayFailedAction()
        {
            Status = TournamentsStatus.Unavailable;
        }

        private void onApplicationActive(int stat)
        {
            // Retries loading when the app becomes active with a positive stat, but only from
            // Unavailable.
            if (Status == TournamentsStatus.Unavailable && stat > 0)
                Status = TournamentsStatus.Wait;
        }

        private void GCWasConnectedAction()
        {
            // A Game Center connection retries loading only from Unavailable and only once the
            // manager reports it was initialised.
            if (Status == TournamentsStatus.Unavailable && GameCenterManager.WasInit)
                Status = TournamentsStatus.Wait;
        }

        private void playButtonClick(object obj)
        {
            // Playing first reloads tournament data; the scene switches only if that load
            // succeeds.
            Status = TournamentsStatus.TryPlay;
        }

        /// <summary>
        /// Обработка настроек перед проигрыванием показа страницы
        /// </summary>
        private void inComeInStart()
        {
            BarController.Instance.gameObject.SetActive(false);
            KTplayButtonController.Show(this);
        }


        /// <summary>
        /// Обработка настроек перед закрытием страницы
        /// </summary>
        private void onGoOutStart()
        {
            UnavailableScreen.Close();
        }
    }
}
