/*
 * Runs a timed daily challenge game mode: it picks the day's block of levels from a fixed id
 * table, limits play with a daily count of attempts, pays a token reward on finish and records
 * each level's completion status. UpdateTimer is the hub. It is run by a realtime timer, by NTP
 * date changes while network time is unavailable, and on first access to Timer, and it refills
 * attempts and tokens when the NTP date differs from the stored reset date. The instance registers
 * itself in init as Self and as its own attempt data. Statuses, attempts, the last block and the
 * reset date persist through PlayerPrefs or CoreDataSaver, each cached in a field after first
 * read.
 */
using UnityEngine;
using System;
using RC2;
using RC.Currency;
using RC.UI;
using RC.Level;
using RC.DataItem;
using RC.SDK;
using CoreData = RC.CoreData;
using CoreDataOptions = RC.CoreDataOptions;
using CoreDataShop = RC.CoreDataShop;
using CoreDataLoader = RC.CoreDataLoader;
using CoreDataSaver = RC.CoreDataSaver;

namespace RC {
    public class GameModeSpecialEvent : GameMode, GameMode.IDataOfGameMode {

        /// <summary>
        /// Levels per daily block, and UpdateTimer multiplies the block number by it, so LastLevels
        /// moves in steps of six.
        /// </summary>
        private const int CHALLENGES_PER_DAYS = 6;
        private const int LEVELS_ID_OFFSET = 11;
        /// <summary>
        /// Number of blocks (14) that UpdateTimer rotates with LEVELS_ID_OFFSET, and blocks at or
        /// above it are used unchanged.
        /// </summary>
        private const int LEVELS_ID_LENGTH1 = LEVELS_ID_OFFSET + 3;
        public static readonly int[] LEVELS_ID = new int[] {
86, 16, 46, 32, 85, 89,
5, 50, 106, 34, 75, 137,
98, 60, 7, 125, 40, 133,
62, 53, 33, 9, 115, 104,
11, 10, 4, 67, 24, 129,
55, 65, 2, 103, 25, 127,
105, 41, 57, 111, 112, 132,
39, 110, 19, 8, 26, 117,
116, 43, 54, 71, 102, 23,
59, 27, 56, 47, 68, 87,
108, 44, 58, 17, 96, 135,
107, 18, 92, 101, 74, 76,
13, 51, 14, 99, 128, 136,
38, 31, 42, 3, 123, 134,
93, 18, 1, 113, 64, 36,
6, 21, 97, 70, 121, 131,
48, 22, 109, 82, 45, 72
};
        /// <summary>
        /// Static, so it is shared across instances, and null until LevelsStatus is first read.
        /// </summary>
        private static ChallengeData.ChallengeStatus[] levelsStatusCache = null;
        public int levelId = -1;
        public int levelIndex = -1;
        public int levelReward = -1;
        private int lastLevelsCache = -1;
        private int attempts = -1;
        private const int NOT_FOUND = -1;


        public System.Action OnLastLevelsChanged;

        public GameModeSpecialEvent () { }


        /// <summary>
        /// The getter asks CoreDataLoader.ApplyXmasLevels to populate an empty cache and returns
        /// whatever the cache then holds. The setter replaces the cache and saves it at once.
        /// </summary>
        public static ChallengeData.ChallengeStatus[] LevelsStatus {
            get {
                if (levelsStatusCache == null) {
                    CoreDataLoader.ApplyXmasLevels (null);
                }
                return levelsStatusCache;
            }
            set {
                levelsStatusCache = value;
                CoreDataSaver.SaveChallengLevels ("Xmas2016_LevelsStatus", levelsStatusCache);
            }
        }

        private static GameModeSpecialEvent self = null;
        public static GameModeSpecialEvent Self { get { return self; } }

        /// <summary>
        /// On first read, a missing or unparsable stored date leaves DateTime.MinValue, which
        /// differs from today's date, so UpdateTimer treats a first run as a new day. The value is
        /// written with ToString and read back with TryParse, both in the current culture.
        /// </summary>
        private static DateTime? lastFreeTokensCache = null;
        public static DateTime LastFreeTokens {
            get {
                if (lastFreeTokensCache == null) {
                    DateTime newLastFreeTokens = DateTime.MinValue;
                    DateTime.TryParse (PlayerPrefs.GetString ("Xmas2016_LastFreeTokens"), out newLastFreeTokens);
                    lastFreeTokensCache = newLastFreeTokens;
                }
                return (DateTime)lastFreeTokensCache;
            }
            set {
                lastFreeTokensCache = value;
                PlayerPrefs.SetString ("Xmas2016_LastFreeTokens", value.ToString ());
            }
        }

        private bool updateTimerAfterNtpContectCache = false;
        /// <summary>
        /// Write-only switch that subscribes UpdateTimer to NTP.DateChanged when true and
        /// unsubscribes it when false. The equality check keeps the handler from being added twice.
        /// </summary>
        private bool updateTimerAfterNtpContect {
            set {
                if (updateTimerAfterNtpContectCache == value) { return; }
                updateTimerAfterNtpContectCache = value;
                if (value) {
                    NTP.DateChanged += UpdateTimer;
                } else {
                    NTP.DateChanged -= UpdateTimer;
                }
            }
        }

        private GlobalTimeCounter.Timer timerCache = null;
        /// <summary>
        /// Created on first access and wired so that loading the timer and reaching its target both
        /// rerun UpdateTimer. timerCache is assigned before UpdateTimer runs here, so UpdateTimer's
        /// own read of Timer returns this timer instead of creating another.
        /// </summary>
        public GlobalTimeCounter.Timer Timer {
            get {
                if (timerCache == null) {
                    timerCache = GlobalTimeCounter.GetOrCreateTimer ("Xmas2016Timer");
                    timerCache.OnLoadAction = UpdateTimer;
                    timerCache.OnTimeHasComeAction = UpdateTimer;
                    timerCache.type = GlobalTimeCounter.TimerType.OnlyRealtimeTime;
                    UpdateTimer ();
                }
                return timerCache;
            }
        }

        /// <summary>
        /// A negative cache means not yet loaded, so a stored -1 is read again on every access.
        /// Setting the value persists it and raises OnLastLevelsChanged.
        /// </summary>
        public int LastLevels {
            get {
                if (lastLevelsCache < 0) {
                    lastLevelsCache = PlayerPrefs.GetInt ("Xmas2016LastLevels", -1);
                }
                return lastLevelsCache;
            }
            set {
                lastLevelsCache = value;
                PlayerPrefs.SetInt ("Xmas2016LastLevels", lastLevelsCache);
                if (OnLastLevelsChanged != null) {
                    OnLastLevelsChanged ();
                }
            }
        }

        #region GameMode.IDataOfGameMode
        /// <summary>
        /// Starts at MaxAttempts (20) when nothing is stored, and each set saves the value and
        /// raises LivesWasChanged.
        /// </summary>
        public int Attempts {
            get {
                if (attempts < 0) {
                    attempts = PlayerPrefs.GetInt ("Xmas2016Attempts", MaxAttempts);
                }
                return attempts;
            }
            set {
                attempts = value;
                PlayerPrefs.SetInt ("Xmas2016Attempts", value);
                if (LivesWasChanged != null) {
                    LivesWasChanged ();
                }
            }
        }

        public Action LivesWasChanged { get; set; }

        public int MaxAttempts { get { return 20; } set { } }

        public int AttemptsBigIcon { get { return 87; } }

        public int AttemptsSmallIcon { get { return 92; } }

        public float Interval { get { return 0f; } }

        public float NextAttemptsIn { get { return 0f; } }

        public bool DoesAttemptsExists { get { return true; } }

        public CurrencyItem AttemptsPrice { get { return new CurrencyItem (1000, CurrencyType.COINS); } }

        public void OnBuyAttempts () {}

        #endregion GameMode.IDataOfGameMode

        /// <summary>
        /// savable is false and data points at this object, so the mode serves its own attempt data
        /// through the IDataOfGameMode members above.
        /// </summary>
        protected override void init () {
            self = this;
            savable = false;
            id = CoreData.GameModeId.SpecialEvent;
            data = this;
        }

        protected override void levelCompleteFirstTime(RC.Level.Level.LevelName levelName) {
        }

        /// <summary>
        /// levelsStatusCache must already be loaded, since it is indexed directly rather than
        /// through LevelsStatus.
        /// </summary>
        protected void setStatusOfLevel (int levelIndex, ChallengeData.ChallengeStatus status) {
            levelsStatusCache[levelIndex] = status;
            LevelsStatus = LevelsStatus; // to save
        }
        #region GameMode path
        public override void OnEnable () {
            RC.CoreDataOptions.EveryplayActive = false;
        }

        public override AsyncOperation LoadLevel () {
            return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync ("Day_" + levelId, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }

        public override int GetPartLevel(CoreDataShop.PartType partType) {
            return 5;
        }
        /// <summary>
        /// Lets UpdateTimer be attached to delegates that pass one argument, and that argument is
        /// ignored.
        /// </summary>
        public void UpdateTimer<T>(T a) {
            UpdateTimer();
        }

        public void UpdateTimer() {
            // The flag stops reentry, including the nested call made when UpdateTimer runs before
            // the Timer getter has created the timer.
            if (updatingTimer) { return; }
            updatingTimer = true;


            if (SplashDevMenu.isLogDebugInfo) Debug.Log("GameModeSpecialEvent.UpdateTimer (76d04e-0)");
            var timer = Timer;
            const int DAY = CHALLENGES_PER_DAYS;
            CoreData.FindSpecialEvent();
            // With the event inactive, the timer stops and NTP listening ends. With NTP not ready,
            // the timer stops but stays subscribed to NTP.DateChanged so this runs again once
            // network time arrives. Each early exit clears updatingTimer.
            if (!CoreData.EventActive ("Xmas2016")) {
                timer.Disable();
                updateTimerAfterNtpContect = false;
                updatingTimer = false;
                return;
            }
            if (!NTP.IsOk) {
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("GameModeSpecialEvent.UpdateTimer (76d04e-1) !NTP.IsOk");
                timer.Disable();
                updateTimerAfterNtpContect = true;
                updatingTimer = false;
                return;
            }
            updateTimerAfterNtpContect = false;
            var now = NTP.Instance.DateNow;
            var nextMidnight = now.Date.AddDays(1);
            int LEVELS_ID_LENGTH = LEVELS_ID.Length;
            var lastFreeTokens = GameModeSpecialEvent.LastFreeTokens;
            var target = nextMidnight - now;
            // Whole days since the event start, truncated, so 36.9 days counts as 36.
            var day = (int)(now - CoreDataShop.Xmas2016EventItem.StartTime).TotalDays;
            // LEVELS_ID has 102 entries, so this is the day modulo 17 blocks.
            var newLastLevels = day % (LEVELS_ID_LENGTH / DAY);
            Debug.LogFormat("GameModeSpecialEvent.UpdateTimer (76d04e-2) day:{0}, newLastLevels:{1}", day, newLastLevels);
            // Blocks 0 to 13 are shifted by the offset and wrapped within 14, while 14 to 16 pass
            // unchanged. Day 3 gives (11 + 3) % 14 = 0, so LastLevels is 0; day 5 gives 16 % 14 =
            // 2, so 12; day 15 stays 15, so 90.
            if (newLastLevels < LEVELS_ID_LENGTH1) {
                newLastLevels = (LEVELS_ID_OFFSET + newLastLevels)%LEVELS_ID_LENGTH1;
                Debug.LogFormat("GameModeSpecialEvent.UpdateTimer (76d04e-3) day:{0}, newLastLevels:{1}", day, newLastLevels);
            }
            newLastLevels *= DAY;
            Debug.LogFormat("GameModeSpecialEvent.UpdateTimer (76d04e-4) now:{0}, nextMidnight:{1}, lastFreeTokens:{2}, target:{3}, LastLevels:{4}", now, nextMidnight, lastFreeTokens, target, newLastLevels);
            // A new NTP date since the last reset grants free tokens and refills attempts to
            // MaxAttempts, and the reset date is stored as today's midnight.
            if (now.Date != lastFreeTokens.Date) {
                CoreDataShop.HasFreeTokens = true;
                LastFreeTokens = now.Date;
                Attempts = MaxAttempts;
            }
            // The timer counts down to the next NTP midnight, when OnTimeHasComeAction reruns this
            // method for the next block.
            timer.target = (float) target.TotalSeconds;
            LastLevels = newLastLevels;
            timer.Run();
            updatingTimer = false;
        }
        private bool updatingTimer = false;

        public override void InitConstructionZone (PartSlot[,] constructionZoneGM, Action<PartSlot> slotWasUpdated) {
            RoverDataModel rover = GameMode.Instance.RoverDataModel.GetComponent<RoverDataModel> ();
            BuildAreaUIView buildAreaUI = GameMode.Instance.BuildAreaUIView.GetComponent<BuildAreaUIView> ();
            CoreDataLoader.LoadDailyMission (levelId);
            initConstructionZoneByRoverZone (rover, buildAreaUI, constructionZoneGM, slotWasUpdated);
        }
        #endregion

        #region ChallengeMission

        public override void ChallengeMissionOnEnable () {
            if (Analytics.Instance != null) { Analytics.Instance.LogEventStartChallenge (levelId); }
            var mission = GameMode.Instance.ChallengeMission;
            mission.LivesBarOfUICarControls.SetDateOfGameMode (this);
            mission.LivesBarOfUIElement.SetDateOfGameMode (this);
            mission.TaskMesh.setText (TextPresets.Get (TextPresets.COMPLETE_A_COURSE));
            mission.RewardMesh.setText (
                TextPresets.GetFormat ("{0} " + levelReward, new string[] { TextPresets.REWARD })
            );
            GameMode.Instance.SwitchObjectsTo (1);
            // Sizes the lock collider to the visible screen in world units, which is pixels
            // divided by pixels per meter and scaled by the camera zoom.
            GameMode.Instance.ChallengeMission.LockConstructZoneCollider.size = new Vector3 (CameraConfig.CameraZoomFactor * CameraConfig.ScreenWidth / CameraConfig.PixelsPerMeter, CameraConfig.CameraZoomFactor * CameraConfig.ScreenHeight / CameraConfig.PixelsPerMeter, 1.0f);
            RC2.RC2Utill.PositionIconAndText (mission.RewardIcon, mission.RewardMesh.MainMesh, RC2.RC2Utill.Anchor.Middle, 0.1f, true);
        }


        public override void ChallengeMissionUpdate () { }

        public override void ChallengeMissionOnDisable () { }

        /// <summary>
        /// At zero attempts, only the no-lives message appears. Otherwise one attempt is spent and
        /// saved before the game state switches to start.
        /// </summary>
        public override void TryRunGame () {
            if (Attempts == 0) {
                NoDailyLivesMessage.instance.ShowMessage ();
                return;
            }
            Attempts--;
            CoreData.gameState = CoreData.GameState.startGame;
        }

        public override void TryRestartGame () { }
        #endregion

        #region Splashes

        /// <summary>
        /// A negative levelId only logs a warning. Otherwise the level at levelIndex is marked
        /// COMPLETED and the status array is saved.
        /// </summary>
        public override void Finish () {
            if (levelId < 0) {
                Debug.LogWarningFormat ("(6a3e15) Error, levelId:"+levelId);
            } else {
                setStatusOfLevel (levelIndex, ChallengeData.ChallengeStatus.COMPLETED);                
            }
            if (Analytics.Instance != null) {
                Analytics.Instance.LogEventFinishChallenge(levelId, CoreData.gameState, CoreData.CurrentLevel.mileage, CoreData.CurrentLevel.totalCoinsCollected, CoreData.CurrentLevel.totalFinishLevelCount);
            }
        }

        public override void OnMileageChanged (ref float oldRecordMileage) { }

        public override string GetLevelNameForShareVideo (int levelId) {
            Debug.LogWarning ("Xmas " + levelId);
            return "Xmas " + levelId;
        }

        /// <summary>
        /// Credits levelReward tokens when the finish splash is built, and shows the same amount in
        /// the hint text.
        /// </summary>
        public override LevelEndedConfiguration SplashLevelEnded_Finish () {
            var conf = new LevelEndedConfiguration ();

            var tokens = CurrencyManager.GetCurrency (CurrencyType.TOKENS);
            tokens.AddMoney (levelReward);
                
            if (Analytics.Instance != null) {
                Analytics.Instance.LogEventBalanceTokensChange (CurrencyManager.REASON_OF_CHANGE.challenge, levelReward, tokens.Balance);
            }

            conf.headerSprite = SplashLevelEnded.HeaderType.challengeComplete;
            conf.hintText = TextPresets.GetFormat ("^CFFE702FF{0} " + levelReward, new string[] { TextPresets.REWARD });
            conf.enableAdButton = false;
            return conf;
        }

        public override LevelEndedConfiguration SplashLevelEnded_Failure () {
            // Reuses the normal mode's failure splash as is and only adds the analytics record.
            var conf = GameModeNormal.Self.SplashLevelEnded_Failure ();
            if (Analytics.Instance != null) {
                Analytics.Instance.LogEventFinishChallenge (levelId, CoreData.gameState, CoreData.CurrentLevel.mileage, CoreData.CurrentLevel.totalCoinsCollected, CoreData.CurrentLevel.totalFinishLevelCount);
            }
            return conf;
        }

        /// <summary>
        /// A finished run returns to the main menu, and any other end state restarts the level.
        /// </summary>
        public override void SplashLevelEnded_Click () {
            if (CoreData.gameState == CoreData.GameState.finish) {
                CoreData.gameState = CoreData.GameState.mainMenu;
            } else {
                CoreData.gameState = CoreData.GameState.restart;
            }
        }

        #endregion

    }
}
