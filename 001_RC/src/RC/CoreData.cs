/*
 * Holds the game's global runtime state as static members: the current level, special event
 * activity, the spin count, game state and mode, the rover construction grids, lifetime counters
 * and option switches. Many properties wrap a cached field, and some setters persist through
 * PlayerPrefs or CoreDataSaver before raising a static delegate, so listeners read the new value.
 * Special events resolve lazily: the first read of ActiveSpecialEvents runs FindSpecialEvent,
 * which checks network time against each event's window and stores the active names for runs where
 * time can't be fetched. The game state setter filters transitions between end-of-run states
 * before notifying listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using RC.Level;
using RC;
using RC.DataItem;
using RC.MiniGame;
using RC.UI;

namespace RC
{
    //This class save all game data
    //GameModes - all the mode that somehow changing game process
    //Part - Properties and construct of all Part objects
    //LevelParam - all parameters that are connected with the level
    //Level - all set of levels
    //MainData - All saved data
    public class CoreData
    {
        public static string BAMBOO_BUILD_NUMBER = string.Empty;
        public const string APP_VERSION = "1.30";
        public const int INT_APP_VERSION = 130;
        public const int ANDR_INT_APP_VERSION = 130003;
        public static int RATE_ME_CLOSING_LIMIT = 3;
        public static int RATE_ME_COUNT = 8;
        public static int REFUEL_COEF = 30;
        public static int CRYSTAL_COINS_COEF = 40;
        public static int HELPSHIFT_INFO_COUNT = 10;
        /// <summary>
        /// GetVideoViewBonus reads GAME_COINS_FOR_VIDEO, GAME_COINS_FOR_VIDEO_ROUNDER,
        /// COINS_TO_CRYSTAL_COEF and GAME_CRYSTALS_FOR_VIDEO_MIN. These fields are static but not
        /// readonly, so assigning them anywhere changes every later bonus.
        /// </summary>
        public static int GAME_COINS_FOR_VIDEO_COEF = 50;
        public static int GAME_COINS_FOR_VIDEO_ROUNDER = 50;
        public static int GAME_COINS_FOR_VIDEO = 100;
        public static int GAME_COINS_FOR_VIDEO_ADD = 25;
        public static int GAME_COINS_FOR_VIDEO_CAP = 300;
        public static int GAME_COINS_FOR_VIDEO_MIN = 100;
        public static int GAME_CRYSTALS_FOR_VIDEO_MIN = 1;
        public static int COINS_TO_CRYSTAL_COEF = 125;
        public static float COINS_XP_COEF = 0.05f;

        /// <summary>
        /// Sentinel for spinsAvailableCache meaning the spin count has not yet been loaded from
        /// PlayerPrefs. A real count can't equal it, because the setter clamps negatives to 0.
        /// </summary>
        const int SPINS_AVAILABLE_IS_NOT_INIT = int.MinValue;

        public CoreData()
        {
        }

        /// <summary>
        /// Backing field for CurrentLevel. It stays null until the getter first runs or a value is
        /// assigned.
        /// </summary>
        private static Level.LevelParam currentLevel;

        /// <summary>
        /// Per-level data keyed by an int level id. CountOfFinishingLevels sums over every entry
        /// here.
        /// </summary>
        public static Dictionary<int, LevelData> AllLevel = new Dictionary<int, LevelData>();

        public static List<BaseLoot.LootType> AllLootType = new List<BaseLoot.LootType>()
        {
            BaseLoot.LootType.Battary,
            BaseLoot.LootType.DropBox,
            BaseLoot.LootType.Money01,
            BaseLoot.LootType.Money03,
            BaseLoot.LootType.Money05
        };

        public static Level.LevelParam CurrentLevel
        {
            get
            {
                // The getter creates a default LevelParam on first access, so callers never
                // receive null. Use CurrentLevelIsNull to test for a level without creating one.
                if (currentLevel == null)
                {
                    currentLevel = new Level.LevelParam();
                }
                return currentLevel;
            }
            set
            {
                currentLevel = value;
            }
        }

        /// <summary>
        /// Reads the backing field directly, so it reports whether a level was ever set or created
        /// without causing one to be created.
        /// </summary>
        public static bool CurrentLevelIsNull()
        {
            return currentLevel == null;
        }

        #region Game Events
        public static DateTime InstallData
        {
            get
            {
                // The first read stores the current UTC tick count as a string. Every later read
                // returns that moment, which makes it the first time this property was read on the
                // device.
                if (!PlayerPrefs.HasKey("InstallDataTime"))
                    PlayerPrefs.SetString("InstallDataTime", DateTime.UtcNow.Ticks.ToString());

                // The stored text is parsed as an unsigned 64-bit value and then converted to a
                // signed one before it is used as ticks.
                return new DateTime(Convert.ToInt64(Convert.ToUInt64(PlayerPrefs.GetString("InstallDataTime"))));
            }
        }

        public static TimeSpan TimeAfterInstall
        {
            // Math.Abs keeps the span non-negative even when the device clock is behind the stored
            // install time.
            get { return new TimeSpan(Math.Abs(DateTime.UtcNow.Ticks - InstallData.Ticks)); }
        }

        /// <summary>
        /// Returns the reward for watching a video in the given currency. Coins use the current
        /// level's Coin times the CoreDataSocial coefficient, floored at GAME_COINS_FOR_VIDEO and
        /// rounded up to the rounder. Crystals convert the same product at COINS_TO_CRYSTAL_COEF
        /// coins each. Any other currency leaves the result at 0, apart from the doubling below.
        /// </summary>
        public static int GetVideoViewBonus(Currency.CurrencyType currency)
        {
            float startBonus = 0;
            int resultBonus = 0;
            switch (currency)
            {
                case Currency.CurrencyType.COINS:
                    // If the product has a fractional part, the remainder test below rounds it up
                    // as well: a startBonus of 150.5 has remainder 0.5, is truncated to 150, and
                    // becomes (3 + 1) * 50 = 200.
                    startBonus = Mathf.Max(CurrentLevel.Coin*CoreDataSocial.GameCoinsRewardvideoCoef, GAME_COINS_FOR_VIDEO);
                    resultBonus = (int)startBonus;
                    // The bonus is bumped up to the next multiple of the rounder unless it already is
                    // one. With a rounder of 50, 120 becomes 150, while 150 and exactly 100 stay.
                    if (startBonus != GAME_COINS_FOR_VIDEO && (startBonus % GAME_COINS_FOR_VIDEO_ROUNDER) > 0)
                    {
                        resultBonus = ((int)resultBonus / GAME_COINS_FOR_VIDEO_ROUNDER + 1) * GAME_COINS_FOR_VIDEO_ROUNDER;
                    }
                    break;
                case Currency.CurrencyType.CRYSTALS:
                    startBonus = CurrentLevel.Coin*CoreDataSocial.GameCoinsRewardvideoCoef;
                    // Integer division gives the whole crystal count, and the remainder decides
                    // rounding. For a product of 320, 320 / 125 = 2 with remainder 70, and 70
                    // exceeds 125 / 2 = 62, so the result is 3. For 300 the remainder is 50, so
                    // the result stays 2.
                    resultBonus = (int)startBonus / COINS_TO_CRYSTAL_COEF;
                    float mod = startBonus % COINS_TO_CRYSTAL_COEF;
                    if (mod > COINS_TO_CRYSTAL_COEF / 2)
                    {
                        resultBonus++;
                    }
                    // The minimum applies after rounding, so a product below 63 coins still yields
                    // 1 crystal.
                    resultBonus = Mathf.Max(resultBonus, GAME_CRYSTALS_FOR_VIDEO_MIN);
                    break;
            }
            // Doubling happens last, after the coin rounding and the crystal minimum. A 150 coin
            // bonus becomes 300, and a 1 crystal minimum becomes 2, while an ad-targeted
            // double-count event is active.
            if (GameEventsData.SomeGameEventIsActive)
            {
                DataItem.GameEvent ge = GameEventsData.ActiveGameEvent;
                if (ge.CurrentEventTarget == DataItem.GameEvent.EventTarget.Ad &&
                    ge.CurrentEventType == DataItem.GameEvent.EventType.DoubleCount)
                {
                    resultBonus *= 2;
                }
            }
            return resultBonus;
        }

        /// <summary>
        /// Names of events already finished. FindSpecialEvent skips these, and EventActive treats
        /// them as inactive even when they are in the active list.
        /// </summary>
        public static List<string> CompletedSpecialEvents = new List<string>();
        private static List<string> activeSpecialEventsCache = null;

        /// <summary>
        /// Lazy getter: it installs an empty list first and then calls FindSpecialEvent.
        /// FindSpecialEvent reads this property again, so it gets that same non-null list and fills
        /// it instead of recursing. Assigning null forces a full re-evaluation on the next read.
        /// </summary>
        public static List<string> ActiveSpecialEvents
        {
            get
            {
                if (activeSpecialEventsCache == null)
                {
                    activeSpecialEventsCache = new List<string>();
                    FindSpecialEvent();
                }
                return activeSpecialEventsCache;
            }
            set
            {
                activeSpecialEventsCache = value;
            }
        }

        public static bool EventActive(string eventName)
        {
            // An event counts only when it is in the active list and not in
            // CompletedSpecialEvents.
            return ActiveSpecialEvents.Contains(eventName) && !CompletedSpecialEvents.Contains(eventName);
        }

        public static bool EventCompleted(string eventName)
        {
            return CompletedSpecialEvents.Contains(eventName);
        }

        /// <summary>
        /// Rebuilds the active event list in place. With valid network time, each event lands in
        /// exactly one bucket: completed, not started, just ended, or active. Start and end
        /// instants themselves count as active, because both comparisons are strict. The names
        /// found active are then saved, and the next call uses them as its "was active" record.
        /// </summary>
        public static void FindSpecialEvent()
        {
            var ntpNow = NTP.Instance.DateNow;
            List<string> activeNames                                = ActiveSpecialEvents;
            List<string> currentActiveNames                         = new List<string>();
            List<string> prefsActiveNames                           = new List<string>();
            // The list is cleared before any branch runs, so events that are no longer valid
            // disappear even on the offline path.
            activeNames.Clear();
            prefsActiveNames.AddRange(PlayerPrefsX.GetStringArray("ActiveSpecialEventNames"));
            // If Ntp is failed, use PlayerPrefs's previous data.
            if (!NTP.IsOk)
            {
                foreach (SpecialEventItem se in CoreDataShop.SpecialEvents)
                {
                    if (prefsActiveNames.Contains(se.EventName))
                    {
                        activeNames.Add(se.EventName);
                        se.EventIsActive(true);	// No need is an event considered to be after it was active
                    }
                }
                return;
            }

            foreach (SpecialEventItem se in CoreDataShop.SpecialEvents)
            {
                if (CompletedSpecialEvents.Contains(se.EventName))
                {
                    if (SplashDevMenu.isLogDebugInfo) Debug.Log("(88a44-2) CoreData.FindSpecialEvent : " + se.EventName + " is already over");
                    se.EventHasAlreadyPassed();
                    continue;
                }

                if (ntpNow < se.StartTime)
                {
                    if (SplashDevMenu.isLogDebugInfo) Debug.Log("(88a44-2) CoreData.FindSpecialEvent : " + se.EventName + " has not yet begun");
                    se.EventIsNotEvenStarted();
                    continue;
                }

                // An event whose end has passed is first told whether it was active on the
                // previous check and then marked passed. It is not added to the active list, so it
                // drops out of the saved names.
                if (ntpNow > se.EndTime)
                {
                    var wasActive = prefsActiveNames.Contains(se.EventName);
                    if (SplashDevMenu.isLogDebugInfo) Debug.Log("(88a44-2) CoreData.FindSpecialEvent : " + se.EventName + " is completing. wasActive : " + wasActive);
                    se.EventJustEnded(wasActive);	// Some events have to be complete regardless of their last state (active or not)
                    se.EventHasAlreadyPassed();
                    continue;
                }

                // The Contains check lets a duplicate event name in CoreDataShop.SpecialEvents be
                // added and activated only once.
                if (!activeNames.Contains(se.EventName))
                {
                    var wasActive = prefsActiveNames.Contains(se.EventName);
                    if (SplashDevMenu.isLogDebugInfo) Debug.Log("(88a44-2) CoreData.FindSpecialEvent : " + se.EventName + " is active. wasActive : " + wasActive);
                    activeNames.Add(se.EventName);
                    currentActiveNames.Add(se.EventName);
                    se.EventIsActive(wasActive);
                }
            }
            // This logs the names saved by the previous call, not the ones being saved now.
            Debug.LogFormat("(88a44-3) CoreData.FindSpecialEvent : activeSpecialEventNames : [{0}]", string.Join(",", prefsActiveNames.ToArray()));
            // Only the names made active in this call are saved, so the next call sees them as
            // wasActive and the others as newly active.
            PlayerPrefsX.SetStringArray("ActiveSpecialEventNames", currentActiveNames.ToArray()); 
        }
        #endregion

        static int spinsAvailableCache = SPINS_AVAILABLE_IS_NOT_INIT;
        /// <summary>
        /// Spin count backed by the "SpinsRemains" PlayerPrefs key. The first read loads it, with a
        /// default of 0, and raises OnSpinsAvailableChanged, so listeners fire even without a
        /// change.
        /// </summary>
        public static int SpinsAvailable
        {
            get
            {
                if (spinsAvailableCache == SPINS_AVAILABLE_IS_NOT_INIT)
                {
                    spinsAvailableCache = UnityEngine.PlayerPrefs.GetInt("SpinsRemains", 0);
                    OnSpinsAvailableChanged();
                    if (SplashDevMenu.isLogDebugInfo) Debug.Log("CoreData.SpinsAvailable : Get spinsAvailableCache = " + spinsAvailableCache);
                }
                return spinsAvailableCache;
            }
            set
            {
                spinsAvailableCache = value;
                // Negative values are stored as 0, so subtracting more spins than remain leaves 0
                // both in the cache and in PlayerPrefs.
                if (spinsAvailableCache < 0) { spinsAvailableCache = 0; }
                UnityEngine.PlayerPrefs.SetInt("SpinsRemains", spinsAvailableCache);
                // PlayerPrefs.Save writes the value to disk on every assignment, before listeners
                // run.
                UnityEngine.PlayerPrefs.Save();
                OnSpinsAvailableChanged();
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("CoreData.SpinsAvailable : Set spinsAvailableCache = " + spinsAvailableCache);
            }
        }
        /// <summary>
        /// Never delete this line.... System.Action OnSpinsAvailableChanged = () => {};
        /// </summary>
        public static System.Action OnSpinsAvailableChanged = () => { };

        /// <summary>
        /// Gets the game state.
        /// </summary>
        /// <value>The game state.</value>
       static GameState gameStateCache = GameState.none;

        public static GameState lastGameState = GameState.none;

        public static bool CanPlayChallenge = true;

       /// <summary>
       /// Raised with a null sender after the new state is stored, so handlers can compare
       /// gameState with lastGameState.
       /// </summary>
       public static System.EventHandler GameStateChanged = (sender, e) => { };
        /// <summary>
        /// The setter ignores repeated values and blocked transitions without logging or notifying.
        /// After pilotDown or criticalAltitude, fuelEmpty is ignored. After finish or restart, none
        /// of the three failure states are accepted. After a failure state, pause and finish are
        /// ignored.
        /// </summary>
        public static GameState gameState
        {
            get
            {
                return gameStateCache;
            }
            set
            {
                if (gameStateCache == value) { 
                    return; 
                }
                if ((gameStateCache == GameState.pilotDown) && (value == GameState.fuelEmpty)) { 
                    return; 
                }
                if ((gameStateCache == GameState.criticalAltitude) && (value == GameState.fuelEmpty)) { 
                    return; 
                }
                if ((gameStateCache == GameState.finish) && ((value == GameState.fuelEmpty) || (value == GameState.criticalAltitude) || (value == GameState.pilotDown))) { 
                    return; 
                }
                if (((gameStateCache == GameState.fuelEmpty) || (gameStateCache == GameState.criticalAltitude) || (gameStateCache == GameState.pilotDown)) && (value == GameState.pause)) { 
                    return; 
                }
                if (((gameStateCache == GameState.fuelEmpty) || (gameStateCache == GameState.criticalAltitude) || (gameStateCache == GameState.pilotDown)) && (value == GameState.finish)) { 
                    return; 
                }
                if ((gameStateCache == GameState.restart) && ((value == GameState.fuelEmpty) || (value == GameState.criticalAltitude) || (value == GameState.pilotDown))) { 
                    return; 
                }
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("CoreData.gameState : -< GameState: " + value + " >- ");
                // The previous state is kept only for accepted transitions, so lastGameState never
                // equals the current state.
                lastGameState = gameStateCache;
                gameStateCache = value;

                GameStateChanged(null, EventArgs.Empty);

                // SDK notifications stay enabled only in mainMenu and startLoadingMenu. Every
                // other accepted state disables them.
                if (gameStateCache == GameState.mainMenu || gameStateCache == GameState.startLoadingMenu)
                {
                    RC.SDK.KTPlaySDK.SetNotificationEnabled(true);
                }
                else
                {
                    RC.SDK.KTPlaySDK.SetNotificationEnabled(false);
                }
            }
        }

        /// <summary>
        /// GameState values are distinct powers of two, so callers can pass several combined with
        /// |. For pause | pilotDown (16 | 32 = 48) while the state is pilotDown (32), 32 &amp; 48 =
        /// 32, which returns true. Passing none (0), or being in state none, always returns false.
        /// </summary>
        public static bool IsGameStateOneOfThese(GameState state)
        {
            return (CoreData.gameStateCache & state) != 0;
        }

        #region GameModes
        public enum GameModeId
        {
            None,
            Normal,
            Dev,
            SpecialEvent,
            Tournament,
            GTournament,
			Moon,
	        Dailychallenge
        }

        /// <summary>
        /// One shared instance per mode. The Moon field holds a GameModeChallenges, and the id map
        /// below links it to GameModeId.Moon.
        /// </summary>
        public class GameModes
        {
            public static GameMode None = new GameMode();
            public static GameModeNormal Normal = new GameModeNormal();
            public static GameModeChallenges Moon = new GameModeChallenges();
            public static GameModeSpecialEvent SpecialEvent = new GameModeSpecialEvent();
            public static GameModeTournament Tournament = new GameModeTournament();
            public static GameModeDailyChallenges DailyChallenges = new GameModeDailyChallenges();

            /// <summary>
            /// Strong binding of games mods and their signatures
            /// Without http://it.wikipedia.org/wiki/Hard_coding
            /// </summary>
            private static Dictionary<GameModeId, GameMode> gameModeIdToObject = new Dictionary<GameModeId, GameMode>()
            {
                {GameModeId.None, None},
                {GameModeId.Normal, Normal},
                {GameModeId.SpecialEvent, SpecialEvent},
                {GameModeId.Moon, Moon},
                {GameModeId.Tournament, Tournament},
                {GameModeId.Dailychallenge, DailyChallenges}
            };
            
            /// <summary>
            /// Get game mod by name
            /// </summary>
            /// <returns>The get.</returns>
            /// <param name="id">Identifier.</param>
            public static GameMode get(GameModeId id)
            {
                // Ids without an entry, such as Dev and GTournament, return null. Callers must
                // handle that, and assigning the result to gameMode skips OnEnable.
                if (gameModeIdToObject.ContainsKey(id)) {
                    return gameModeIdToObject [id];
                } else {
                    return null;
                }
            }
        }

        /// <summary>
        /// Starts at the None mode without calling OnEnable on it, because only the setter triggers
        /// OnEnable.
        /// </summary>
        private static GameMode gameModeCache = CoreData.GameModes.None;
        public static GameMode gameMode
        {
            get
            {
                return gameModeCache;
            }
            // OnEnable runs on every non-null assignment, including re-assigning the mode that is
            // already current. Null is accepted and stored as is.
            set
            {
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("CoreData.gameMode :-< GameMode: " + ((value == null)?"null":(value.Id.ToString())) + " >- ");
                gameModeCache = value;
                if (gameModeCache != null)
                {
                    gameModeCache.OnEnable();
                }

            }
        }
        #endregion

        /// <summary>
        /// Each value is a separate bit, which IsGameStateOneOfThese depends on. A new state needs
        /// the next unused power of two.
        /// </summary>
        public enum GameState
        {
            none               = 0,
            mainMenu           = 1, //Display only
            carBuild           = 2, //Display only
            startGame          = 4, // in use for locationChangeHandler only in the end of function CreateNewLocation
            gameRuning         = 8,
            pause              = 16,
            pilotDown          = 32,
            fuelEmpty          = 64,
            restart            = 128,
            restartFromCheckpoint = 256,
            criticalAltitude   = 512,
            finish             = 1024,
            returnToGame       = 2048, //!!Auto return not included to recomendededed GameState
            timeIsOwer         = 4096,
            startLoadingMenu   = 8192,
            roverBuilderMenu   = 16384
        }

        public enum PartSide
        {
            left,
            right,
            top,
            bottom
        }

        /// <summary>
        /// Rover grids are indexed [row, column], that is [y, x], with 5 rows
        /// (CoustructionZoneHeight) and 10 columns (CoustructionZoneWidth). An empty cell is null.
        /// </summary>
        public class CarConstructor
        {
            public const int CoustructionZoneWidth = 10;
            public const int CoustructionZoneHeight = 5;
            
            public class PartShortInfo
            {
                public CoreDataShop.PartType ObjectType = CoreDataShop.PartType.Locked;
                public float RotatePosition;

                /// <summary>
                /// Stores the part type and its rotation. GetConstructionZoneHash and
                /// GetRoverZoneList cast the rotation to int, dropping any fraction.
                /// </summary>
                public PartShortInfo(CoreDataShop.PartType objectType, float rotatePosition)
                {
                    this.ObjectType = objectType;
                    this.RotatePosition = rotatePosition;
                }
            }

            //### Ротать в текущей активной сессии.
            public static PartShortInfo[,] ConstructionZone = new PartShortInfo[CoustructionZoneHeight, CoustructionZoneWidth];

            //### Активный ровер, какой будет грузиться в гонку мертвым грузом. Может изменяться в зависимости 
            //### от функции CopyConstructorZoneToPreloadedZone
            public static PartShortInfo[,] PreloadedRoverZone = new PartShortInfo[CoustructionZoneHeight, CoustructionZoneWidth];

            static bool preloadedRoverZoneIsClearCache = true;
            public static bool PreloadedRoverZoneIsClear
            {
                get
                {
                    return preloadedRoverZoneIsClearCache;
                }
                set
                {
                    // Setting true replaces ConstructionZone with a fresh empty grid, and it does
                    // so even when the flag is already true, because the equality check comes
                    // after the reset.
                    if (value)
                    {
                        ConstructionZone = new PartShortInfo[CoustructionZoneHeight, CoustructionZoneWidth];
                    }
                    if (preloadedRoverZoneIsClearCache == value)
                    {
                        return;
                    }
                    preloadedRoverZoneIsClearCache = value;
                }
            }

            // Что-то из ежедневных испытаний компановщика
            static bool dailyRoverZoneIsClearCache = true;
            public static bool DailyRoverZoneIsClear
            {
                get
                {
                    return dailyRoverZoneIsClearCache;
                }
                set
                {
                    // Setting true replaces PreloadedRoverZone with an empty grid on every such
                    // assignment, before the unchanged-value check.
                    if (value)
                    {
                        PreloadedRoverZone = new PartShortInfo[CoustructionZoneHeight, CoustructionZoneWidth];
                    }
                    if (dailyRoverZoneIsClearCache == value)
                    {
                        return;
                    }
                    dailyRoverZoneIsClearCache = value;
                }
            }

            /// <summary>
            /// Serializes the grid row by row into "type:rotate;" cells with a "|" after each row,
            /// then passes the string to CryptUtility.Md5Sum. Null cells and type 0 cells both give
            /// "0:0;", so identical layouts produce identical hashes whatever rotation empty cells
            /// hold. Rotation 90.7 is written as 90.
            /// </summary>
            public static string GetConstructionZoneHash(PartShortInfo[,] zone)
            {
                string hash = string.Empty;
                for (int y = 0; y < zone.GetLength(0); y++)
                {
                    for (int x = 0; x < zone.GetLength(1); x++)
                    {
                        int type = zone[y, x] == null ? 0 : (int)zone[y, x].ObjectType;
                        int rotate = (zone[y, x] == null || type == 0) ? 0 : (int)zone[y, x].RotatePosition;
                        hash += type + ":" + rotate + ";";
                    }
                    hash += "|";
                }
                return CryptUtility.Md5Sum(hash);
            }
            /// <summary>
            /// Reads only ConstructionZone. Each row becomes one string of "type:rotate|" cells; an
            /// empty row is "0:0|" ten times. Unlike the hash, a non-null type 0 cell keeps its
            /// rotation here.
            /// </summary>
            public static List<string> GetRoverZoneList()
            {
                List<string> result = new List<string>();
                for (int y = 0; y < CoustructionZoneHeight; y++)
                {
                    string line = string.Empty;
                    for (int x = 0; x < CoustructionZoneWidth; x++)
                    {
                        int type = ConstructionZone[y, x] == null ? 0 : (int)ConstructionZone[y, x].ObjectType;
                        int rotate = ConstructionZone[y, x] == null ? 0 : (int)ConstructionZone[y, x].RotatePosition;
                        line += type + ":" + rotate + "|";
                    }
                    result.Add(line);
                }
                return result;
            }
            /// <summary>
            /// Produces a JSON array of the 5 row strings from GetRoverZoneList, via MiniJSON.
            /// </summary>
            public static string GetRoveZoneString()
            {
                string result = string.Empty;
                List<string> test = GetRoverZoneList();
                result = MiniJSON.Json.Serialize(test);
                return result;
            }

        }

        #region main data save
        /// <summary>
        /// Stores all Static data
        /// </summary>
        public class MainData
        {
            static GUIControlType ControlType;
            private static TimeSpan totalGameTime = new TimeSpan();

            /// <summary>
            /// С прохождением задач по GameCenter выяснилось, что суммарное время не сохраняется в Сafe Data
            /// Новый подход будет сводиться к записи времени в RTC таймер, который недоступен для манипуляций.
            /// Все остальное у меня было доступно к изменениям для игрока
            /// </summary>
            /// <value>The total game time.</value>
            public static TimeSpan TotalGameTime
            {
                get 
                {
                    // The total is the stored base plus the seconds counted by the "GameStopwatch"
                    // timer in GlobalTimeCounter.
                    return totalGameTime + TimeSpan.FromSeconds(GlobalTimeCounter.GetTimeOfStopwatch("GameStopwatch"));
                }
                set 
                {
                    // Assigning a total registers the "GameStopwatch" timer with GlobalTimeCounter
                    // before storing the new base value.
                    GlobalTimeCounter.AddStopwatch("GameStopwatch");
                    totalGameTime = value;
                }
            }

            public static string DeviceID = String.Empty;

            public static int CountOfRaceInCurrentSession = 0;

            /// <summary>
            /// Сonstructed rovers
            /// </summary>
            public static List<string> constructedRoverHashes = new List<string>();

            /// <summary>
            /// содержатся хэши уникальных ровер, созданных за весь период работы мобильного устройства
            /// если список пуст - забор с PlayerPrefs, если записей нет - ровер не создавался
            /// </summary>
            public static int GetCountOfDifferentRovers { get { return constructedRoverHashes.Count; } }
            /// <summary>
            /// Records a rover layout once per distinct hash, so GetCountOfDifferentRovers counts
            /// unique layouts. The list lives only in memory here.
            /// </summary>
            public static void AddUniqueRover(CoreData.CarConstructor.PartShortInfo[,] newRover)
            {
                string roverHash = CoreData.CarConstructor.GetConstructionZoneHash(newRover);
                if (!constructedRoverHashes.Contains(roverHash))
                {
                    constructedRoverHashes.Add(roverHash);
                }
            }

            static int countOfStartingGameCache = 0;

            //Game start count
            public static int CountOfStartingGame
            {
                get { return countOfStartingGameCache; }
                // Each assignment stores the cache and then asks CoreDataSaver to persist it. The
                // getter only returns the cache, which stays 0 until something assigns it.
                set
                {
                    countOfStartingGameCache = value;
                    CoreDataSaver.SaveCountOfStartingGame();
                }
            }

            /// <summary>
            /// количество успешно завершенных заездов за время жизни аккаунта
            /// </summary>
            /// <value>The count of finishing levels.</value>
            public static int CountOfFinishingLevels
            {
                get
                {
                    // Recomputed on every read by summing TotalFinishLevelCount over AllLevel. It
                    // returns 0 when no levels are loaded.
                    int count = 0;
                    foreach (KeyValuePair<int, LevelData> kvp in CoreData.AllLevel)
                    {
                        count += kvp.Value.TotalFinishLevelCount;
                    }
                    return count;
                }
            }

            static int countOfRacingCache = 0;
            public static int CountOfRacing
            {
                get
                {
                    return countOfRacingCache;
                }
                // Every assignment is persisted through CoreDataSaver, so incrementing with ++
                // saves once per change.
                set
                {
                    countOfRacingCache = value;
                    CoreDataSaver.SaveCountOfRace();
                }
            }

            static int countOfClosingRateMeSplash = 0;
            public static int CountOfClosingRateMeSplash 
            { 
                get
                {
                    return countOfClosingRateMeSplash;
                }
                // The count is persisted on every assignment through
                // CoreDataSaver.SaveCountOfClosingRateMeSplash.
                set
                {
                    countOfClosingRateMeSplash = value;
                    CoreDataSaver.SaveCountOfClosingRateMeSplash();
                }
            }
            
            static int totalRaceCountCache = 0;
            public static int TotalRaceCount
            {
                get { 
                    return totalRaceCountCache;
                }
                // Like the other counters, every assignment goes straight to CoreDataSaver.
                set
                {
                    totalRaceCountCache = value;
                    CoreDataSaver.SaveTotalCountOfRace();
                }
            }

            static DateTime firstLaunchDate = DateTime.MinValue;
            public static DateTime FirstLaunchDate
            {
                get
                {
                    return firstLaunchDate;
                }
                set
                {
                    // Saves only when the date actually changes, so re-assigning the same date
                    // causes no write. It starts at DateTime.MinValue.
                    if (!firstLaunchDate.Equals(value))
                    {
                        firstLaunchDate = value;
                        CoreDataSaver.SaveFirstLaunchDate();
                    }
                }
            }

            static int seqLocationFinishCache = 0;
            public static int SeqLocationFinish
            {
                get
                {
                    return seqLocationFinishCache;
                }
                // Each assignment is saved through CoreDataSaver.SaveSeqLocationFinish.
                set
                {
                    seqLocationFinishCache = value;
                    CoreDataSaver.SaveSeqLocationFinish();
                }
            }

            static int seqiAPCache = 0;
            public static int SeqiAP
            {
                get
                {
                    return seqiAPCache;
                }
                // Each assignment is saved through CoreDataSaver.SaveSeqiAP.
                set
                {
                    seqiAPCache = value;
                    CoreDataSaver.SaveSeqiAP();
                }
            }

            static int moneyiAPCache = 0;
            public static int MoneyiAP
            {
                get
                {
                    return moneyiAPCache;
                }
                // Each assignment is saved through CoreDataSaver.SaveMoneyiAP.
                set
                {
                    moneyiAPCache = value;
                    CoreDataSaver.SaveMoneyiAP();
                }
            }
            

            /// <summary>
            /// Starts as an empty handler, so SetMileage can invoke it without a null check.
            /// </summary>
            public static EventHandler MileageWasChanged = (sender, e) => {};
            static float mileageCache = 0f;
            /// <summary>
            /// Read-only. The value changes only through SetMileage, which takes an int, so the
            /// stored float always holds a whole number.
            /// </summary>
            public static float Mileage
            {
                get
                {
                    return mileageCache;
                }
            }
            
            public static void SetMileage(int mileage, System.Object sender = null)
            {
                // The new value is stored before listeners are notified, so a handler reads it from
                // Mileage. Negative input is stored as 0.
                mileageCache = mileage < 0 ? 0 : mileage;
                MileageWasChanged(sender, EventArgs.Empty);
            }



            enum GUIControlType   
            {
                hyro,
                all,
                button
            } 
        }
        #endregion
    }

    public class CoreDataOptions
    {
        #region NoAds
        static bool noADSTextEnabledCache = false;
        /// <summary>
        /// A plain in-memory flag with no persistence and no change notification.
        /// </summary>
        public static bool noADSTextEnabled
        {
            get
            {
                return noADSTextEnabledCache;
            }
            set
            {
                noADSTextEnabledCache = value;
            }
        }
        #endregion

        #region lottery
        /// <summary>
        /// The value lives in LotteryPoolData. The setter raises lotteryEnabledWasChanged on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        public static bool lotteryEnabled
        {
            get
            {
                //Позже может быть предложено провести покупку билетиков, но напрямую эта опция игроком не управляется
                return LotteryPoolData.LotteryEnabled;
            }
            set
            {
                LotteryPoolData.LotteryEnabled = value;
                lotteryEnabledWasChanged();
            }
        }
        
        /// <summary>
        /// Never delete this line.... System.Action lotteryEnabledWasChanged = () => {};
        /// </summary>
        public static System.Action lotteryEnabledWasChanged = () => {};
        #endregion
        
        /// <summary>
        /// Never delete this line.... System.Action soundMusicActiveWasChanged = () => {};
        /// </summary>
        public static System.Action soundMusicActiveWasChanged = () => {};

        /// <summary>
        /// Never delete this line.... System.Action soundEffectActiveCacheWasChanged = () => {};
        /// </summary>
        public static System.Action soundEffectActiveCacheWasChanged = () => {};
         
        /// <summary>
        /// Never delete this line.... System.Action EveryplayVideoRecordingActiveCacheWasChanged = () => {};
        /// </summary>
        public static System.Action EveryplayVideoRecordingActiveCacheWasChanged = () => {};
        
        static bool soundMusicActiveCache;
        public static bool soundMusicActive
        {
            get
            {
                return soundMusicActiveCache;
            }
            // Persists through CoreDataSaver and then notifies listeners on every assignment,
            // whether or not the value changed.
            set
            {
                soundMusicActiveCache = value;
                CoreDataSaver.SaveSoundMusicState();
                soundMusicActiveWasChanged();
            }
        }

        static bool soundEffectActiveCache;
        public static bool soundEffectActive
        {
            get
            {
                return soundEffectActiveCache;
            }
            // Same order as soundMusicActive: save first, then raise
            // soundEffectActiveCacheWasChanged.
            set
            {
                soundEffectActiveCache = value;
                CoreDataSaver.SaveSoundEffectState();
                soundEffectActiveCacheWasChanged();
            }
        }

        //Now it is visual indicator
        static bool everyplayActiveCache;
        /// <summary>
        /// Gated by EveryplayIsEnable. While the gate is false, reads return false and writes are
        /// dropped without notifying listeners. The cached value survives, so opening the gate
        /// again exposes the earlier setting.
        /// </summary>
        public static bool EveryplayActive
        {
            get
            {
                // Если админ не разрешил - выключать
                if (!EveryplayIsEnable) { return false; }
                
                return everyplayActiveCache;
            }
            set
            {
                if (EveryplayIsEnable)
                {
                    everyplayActiveCache = value;
                    EveryplayVideoRecordingActiveCacheWasChanged();
                }
            }
        }

        /// <summary>
        /// The gate for EveryplayActive and EveryplayEnable. It is a plain field, so changing it
        /// raises no event.
        /// </summary>
        public static bool EveryplayIsEnable = false;
        static bool EveryplayEnableCache;
        public static bool EveryplayEnable
        {
            get
            {
                // Если админ не разрешил - выключать
                if (!EveryplayIsEnable) { return false; }
                return EveryplayEnableCache;
            }
            // Only while the gate is open does an assignment store, save and notify. Otherwise it
            // is ignored.
            set
            {
                if (EveryplayIsEnable) {
                    EveryplayEnableCache = value;
                    CoreDataSaver.SaveEveryplayRecordingState();
                    EveryplayVideoRecordingActiveCacheWasChanged();
                }
            }
        }
        public static bool EveryplayVideoRecordingActive
        {
            get
            {
                // Needs both the stored recording setting and the active indicator. Because
                // EveryplayActive is false whenever the gate is closed, this is false then too.
                return EveryplayEnableCache && EveryplayActive;
            }
        }

        /// <summary>
        /// This and the three properties after it return fixed values, independent of any state.
        /// </summary>
        public static bool EveryplayDeviceActivity
        {
            get
            {
                return false;
            }
        }

        public static bool LavaDeviceActivity
        {
            get
            {
                return true;
            }
        }

        public static bool EveryplayDeviceSupported
        {
            get
            {
                return false;
            }
        }

        public static bool ForceFrameRateSupported
        {
            get
            {
                return true;
            }
        }

        static bool lockTimeScaleByAD = false;
        /// <summary>
        /// While true, GameTimeScale assignments are ignored.
        /// </summary>
        public static bool LockTimeScaleByAD
        {
            get 
            {
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("CoreDataOptions.LockTimeScaleByAD : get: " + lockTimeScaleByAD);
                return lockTimeScaleByAD; 
            }
            set 
            {
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("CoreDataOptions.LockTimeScaleByAD : set: " + lockTimeScaleByAD);
                lockTimeScaleByAD = value; 
            }
        }

        public static float GameTimeScale
        {
            // Reads Unity's Time.timeScale directly, so changes made elsewhere through
            // Time.timeScale show up here.
            get
            {
                float result = Time.timeScale;
                return result;
            }
            set
            {                
                // Writes are dropped silently while the lock is on. A scale requested during that
                // time is not applied when the lock is released.
                if (LockTimeScaleByAD)
                {                    
                    return; 
                }

                float result = value;
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("CoreDataOptions.GameTimeScale : set: " + result);
                Time.timeScale = result;
            }
        }
        public CoreDataOptions()
        {
        }
    }
}
