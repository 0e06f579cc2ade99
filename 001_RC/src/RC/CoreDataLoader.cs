/*
 * Restores the game's saved state into shared static stores (CoreData, CoreDataShop, GamePartData,
 * CoreDataOptions and the game-mode classes). LoadAllData reads PlayerPrefs for progress,
 * currency, parts, equipment, options, constructor grids and challenge status, while
 * LoadContentFromAsset fills data from bundled assets. Most loaders set a private guard flag when
 * they finish, and LoadAllData skips any loader whose flag is already set; ClearAllLoadedPointer
 * resets most of these flags so a later call reloads. Many saved values are checked with
 * CoreDataProtection.CheckData against a string built from them, and on a mismatch the value is
 * discarded and its key deleted. A second group of methods reads mission configs from XML
 * resources, and trophy or special-event data, when callers ask for it.
 */
namespace RC
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using RC.Currency;
    using RC.DataItem;
    using RC.DataItem.Purchase;
    using RC.RoverPart;
    using RC.UI;
    using UnityEngine;

    /// <summary>
    /// Load data
    /// </summary>
    public class CoreDataLoader
    {
        /// <summary>
        /// The coins starting balance.
        /// </summary>
        public static int coinsStartingBalance = 100;

        /// <summary>
        /// Max tournament lives
        /// </summary>
        public static int MAX_TOURNAMENT_LIVES = 3;

        /// <summary>
        /// Action of all asset was loaded
        /// </summary>
        public static Action AllAssetWasLoadedAction = () => { };

        /// <summary>
        /// All asset was loaded flag
        /// </summary>
        public static bool AllAssetWasLoaded = false;

        /// <summary>
        /// Flag param is load
        /// </summary>
        private static bool paramFromPrefsLoaded = false;

        /// <summary>
        /// load GameStopwath
        /// </summary>
        private static bool gameStopwatchLoaded = false;

        /// <summary>
        /// loadCountOfRace
        /// </summary>
        private static bool countOfRaceLoaded = false;

        /// <summary>
        /// load seqLocationFinishLoaded
        /// </summary>
        private static bool seqLocationFinishLoaded = false;

        /// <summary>
        /// load SeqiAP
        /// </summary>
        private static bool seqiAPLoaded = false;

        //
        // Param from PlayerPrefs
        // ------------------------------------------
        /// <summary>
        /// levelsload.
        /// </summary>
        private static bool levelsLoad = false;

        /// <summary>
        /// Money flag
        /// </summary>
        private static bool coinsLoaded = false;

        /// <summary>
        /// parts loaded
        /// </summary>
        private static bool partsLoaded = false;

        /// <summary>
        /// loadSoundEffectStateLoaded
        /// </summary>
        private static bool loadSoundEffectStateLoaded = false;

        /// <summary>
        /// loadSoundMusicStateLoaded
        /// </summary>
        private static bool loadSoundMusicStateLoaded = false;

        /// <summary>
        /// loadEveryplayRecordingStateLoaded
        /// </summary>
        private static bool loadEveryplayRecordingStateLoaded = false;

        /// <summary>
        /// equipmentLoaded
        /// </summary>
        private static bool equipmentLoaded = false;

        /// <summary>
        /// constructedRoverHashesLoaded
        /// </summary>
        private static bool constructedRoverHashesLoaded = false;

        /// <summary>
        /// constructionZoneLoaded
        /// </summary>
        private static bool constructionZoneLoaded = false;

        /// <summary>
        /// moonMissionLoaded
        /// </summary>
        private static bool moonMissionLoaded = false;

        /// <summary>
        /// xmas2016MissionLoaded
        /// </summary>
        private static bool xmas2016MissionLoaded = false;

        /// <summary>
        /// tournamentLoaded
        /// </summary>
        private static bool tournamentLoaded = false;

        /// <summary>
        /// completedEventsLoaded
        /// </summary>
        private static bool completedEventsLoaded = false;

        /// <summary>
        /// BuildNumberWasLoaded
        /// </summary>
        private static bool BuildNumberWasLoaded = false;

        /// <summary>
        /// Load params from PlayerPrefs
        /// </summary>
        public static void LoadParamFromPrefs()
        {
            // Debug logging here and throughout is gated by the developer menu's flag, except for
            // errors and the DailyIndex log in ApplyMoonLevels.
            if (SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("CoreDataLoader.LoadParamFromPrefs");
            }

            // A config string saved in prefs is re-parsed through CoreDataConfigLoader with the
            // flag argument true. Without the key nothing is parsed, yet the guard below is still
            // set, so LoadAllData does not retry until ClearAllLoadedPointer runs.
            if (PlayerPrefs.HasKey("torralioJsonParam"))
            {
                string jsonParam = PlayerPrefs.GetString("torralioJsonParam");
                if (SplashDevMenu.isLogDebugInfo)
                {
                    Debug.Log("CoreDataLoader.LoadParamFromPrefs parsing config from prefs: " + jsonParam);
                }

                CoreDataConfigLoader.StartParsingConfig(jsonParam, true);
            }

            paramFromPrefsLoaded = true;
        }

        /// <summary>
        /// Clears all loaded pointer.
        /// </summary>
        public static void ClearAllLoadedPointer()
        {
            // Resets the guards so the next LoadAllData runs these loaders again. The
            // special-event mission, tournament and build-number guards are not reset here, so
            // those loaders keep running at most once. No data is cleared: loaders that skip
            // entries already present, such as levels and part counts, keep the values in memory.
            paramFromPrefsLoaded = false;
            levelsLoad = false;
            coinsLoaded = false;
            partsLoaded = false;
            loadSoundEffectStateLoaded = false;
            loadSoundMusicStateLoaded = false;
            loadEveryplayRecordingStateLoaded = false;
            equipmentLoaded = false;
            countOfRaceLoaded = false;
            seqLocationFinishLoaded = false;
            seqiAPLoaded = false;
            constructionZoneLoaded = false;
            moonMissionLoaded = false;
            completedEventsLoaded = false;
            gameStopwatchLoaded = false;
            constructedRoverHashesLoaded = false;
        }

        /// <summary>
        /// Load content from asset
        /// </summary>
        public static void LoadContentFromAsset()
        {
            //// Config param
            CoreDataAssetLoader.loadEquipmentAsset();
            CoreDataAssetLoader.loadPartsAsset();

            //// Achievement and task
            CoreDataAssetLoader.loadTrophyTaskAsset();
            CoreDataAssetLoader.loadTrophyPackAsset();

            //// Requirement
            CoreDataAssetLoader.loadPlanetConfigAsset();

            // The completion action runs before the flag is set, so handlers called from it still
            // read AllAssetWasLoaded as false.
            AllAssetWasLoadedAction();
            AllAssetWasLoaded = true;
        }

        /// <summary>
        /// Load all data
        /// </summary>
        public static void LoadAllData()
        {
            //// <remarks> Reset number of race every revise release </remarks>
            string prevGameVersion = UnityEngine.PlayerPrefs.GetString("GVer", string.Empty);
            // Any difference between the stored GVer value and the current version string,
            // including a missing key on first launch, zeroes the race count.
            if ("1.30" != prevGameVersion)
            {
                CoreData.MainData.CountOfRacing = 0;
            }

            switch (prevGameVersion)
            {
                // For saves with no version or one of the listed older versions, a player who
                // already has races recorded gets both tutorial splash keys set to 1.
                case "":
                case "1.1":
                case "1.2":
                case "1.3":
                    {
                        if (PlayerPrefs.GetInt("totalCountOfRace") > 0)
                        {
                            PlayerPrefs.SetInt("splashTutorial_1", 1);
                            PlayerPrefs.SetInt("splashTutorial_2", 1);
                        }

                        break;
                    }
            }

            // The install date is used below only for the debug log.
            DateTime install = CoreData.InstallData;
            if (SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("CoreDataLoader.LoadAllData : install time:" + install.ToString());
            }

            // The current version is written before any loader runs, so the reset and tutorial
            // migration above apply once per version change even if a later loader throws.
            UnityEngine.PlayerPrefs.SetString("GVer", "1.30");
            //// Load
            if (!paramFromPrefsLoaded)
            {
                // Each loader in this sequence runs only while its guard is false. Public loaders
                // such as LoadEquipment or LoadSeqiAp set the same guard when called directly, so
                // LoadAllData then skips them.
                LoadParamFromPrefs();
            }

            if (!BuildNumberWasLoaded)
            {
                LoadBuildNumber();
            }

            if (!levelsLoad)
            {
                loadAllLevels();
            }

            if (!coinsLoaded)
            {
                loadCoins();
            }

            if (!partsLoaded)
            {
                loadUserParts();
            }

            if (!loadSoundEffectStateLoaded)
            {
                LoadSoundEffectState();
            }

            if (!loadSoundMusicStateLoaded)
            {
                LoadSoundMusicState();
            }

            if (!loadEveryplayRecordingStateLoaded)
            {
                LoadEveryplayRecordingState();
            }

            if (!equipmentLoaded)
            {
                LoadEquipment();
            }

            if (!countOfRaceLoaded)
            {
                // When its guard is unset, this loader assigns CountOfRacing again from the saved
                // countOfRacing key, after the version reset above.
                loadCountOfRaceAndStarter();
            }

            if (!seqLocationFinishLoaded)
            {
                LoadSeqLocationFinish();
            }

            if (!seqiAPLoaded)
            {
                LoadSeqiAp();
            }

            if (!constructionZoneLoaded)
            {
                LoadConstructionZone();
            }

            if (!moonMissionLoaded)
            {
                loadMoonMission();
            }

            if (!xmas2016MissionLoaded)
            {
                loadXmas2016Mission();
            }

            if (!tournamentLoaded)
            {
                loadTournament();
            }

            if (!completedEventsLoaded)
            {
                // loadCompletedEvents sets its guard only when saved events exist, so with none
                // saved it is attempted again on every LoadAllData call.
                loadCompletedEvents();
            }

            if (!gameStopwatchLoaded)
            {
                loadGameStopwatch();
            }

            if (!constructedRoverHashesLoaded)
            {
                loadConstructedRoverHashes();
            }

            // Not behind a guard: the starter-pack check runs on every LoadAllData call.
            updateStarterPacks();
        }

        /// <summary>
        /// Loads game play stopwatch.
        /// </summary>
        private static void loadGameStopwatch()
        {
            // Reset to zero first, so a missing key or an unparsable value leaves zero total play
            // time instead of an older value. A string such as "01:02:03" parses to one hour, two
            // minutes and three seconds.
            CoreData.MainData.TotalGameTime = default(TimeSpan);
            if (PlayerPrefs.HasKey("GameStopwatch"))
            {
                string savedGameStopWatch = PlayerPrefs.GetString("GameStopwatch");
                TimeSpan timeSpan;
                if (TimeSpan.TryParse(savedGameStopWatch, out timeSpan))
                {
                    CoreData.MainData.TotalGameTime = timeSpan;
                }
                else
                {
                    Debug.LogError(string.Format("CoreDataLoader.loadGameStopWatch : problem of parsing key: ({0})", "GameStopwatch"));
                }
            }

            gameStopwatchLoaded = true;
        }

        /// <summary>
        /// Loads the count of race.
        /// </summary>
        private static void loadCountOfRaceAndStarter()
        {
            // Each counter defaults to 0 when its key is absent.
            CoreData.MainData.CountOfRacing = PlayerPrefs.GetInt("countOfRacing", 0);
            CoreData.MainData.CountOfClosingRateMeSplash = PlayerPrefs.GetInt("countOfClosingRateMeSplash", 0);
            CoreData.MainData.TotalRaceCount = PlayerPrefs.GetInt("totalCountOfRace", 0);
            CoreData.MainData.CountOfStartingGame = PlayerPrefs.GetInt("countOfStartingGame", 0);
            // The guard is set before the first-launch date is read. A missing or unparsable date
            // leaves FirstLaunchDate unchanged.
            countOfRaceLoaded = true;

            DateTime firstLaunchDate;
            if (PlayerPrefs.HasKey("FirstLaunchDate") &&
                DateTime.TryParse(PlayerPrefs.GetString("FirstLaunchDate"), out firstLaunchDate))
            {
                CoreData.MainData.FirstLaunchDate = firstLaunchDate;
            }
        }

        /// <summary>
        /// Loads the seq location finish.
        /// </summary>
        public static void LoadSeqLocationFinish()
        {
            // A missing key gives 0. A direct call also sets the guard.
            CoreData.MainData.SeqLocationFinish = PlayerPrefs.GetInt("seqLocationFinish", 0);
            seqLocationFinishLoaded = true;
        }

        /// <summary>
        /// Loads the seq iAP.
        /// </summary>
        public static void LoadSeqiAp()
        {
            // Both in-app purchase counters default to 0 when unset.
            CoreData.MainData.SeqiAP = PlayerPrefs.GetInt("SeqiAP", 0);
            CoreData.MainData.MoneyiAP = PlayerPrefs.GetInt("MoneyiAP", 0);
            seqiAPLoaded = true;
        }

        //// --EXECUTE PARSE ALL LEVELS FROM PLAYER-PREFS
        private static void loadAllLevels()
        {
            // Without the AllLevels key no levels are added, yet the guard is still set.
            if (PlayerPrefs.HasKey("AllLevels"))
            {
                loadAllLevelsFromPrefs();
            }

            levelsLoad = true;
        }

        ////
		//// Executor internal space
		//// --PARSE ALL LEVELS FROM PLAYER-PREFS
		/// <summary>
		/// Loads the infromation of all levels from prefs.
		/// </summary>
		private static void loadAllLevelsFromPrefs()
        {
            try
            {
                // AllLevels holds the list of level IDs, and its checksum covers only their count
                // as a decimal string. Example: IDs {1, 2, 5} are checked with "3". On a mismatch
                // the ID list becomes empty and the key is deleted, so no level is read.
                int[] levelKeys = PlayerPrefsX.GetIntArray("AllLevels");
                if (!CoreDataProtection.CheckData("AllLevels", levelKeys.Length.ToString()))
                {
                    levelKeys = new int[0];
                    PlayerPrefs.DeleteKey("AllLevels");
                }

                foreach (int item in levelKeys)
                {
                    // Each level is a string array under Level_<id>. The checksum is applied only
                    // to arrays longer than seven entries and covers entries 0, 1, 2, 4 and 7,
                    // concatenated as stored including any "n=" prefix. On a mismatch the entries
                    // are discarded and the key deleted, and the level below is built only from
                    // defaults and record time points.
                    string[] dataLevel = PlayerPrefsX.GetStringArray("Level_" + item);
                    if (dataLevel.Length > 7 && !CoreDataProtection.CheckData("Level_" + item, dataLevel[0] + dataLevel[1] + dataLevel[2] + dataLevel[4] + dataLevel[7]))
                    {
                        dataLevel = new string[0];
                        PlayerPrefs.DeleteKey("Level_" + item);
                    }

                    // i is the entry's position in the array. It advances for every entry, keyed
                    // or not, but only bare entries use it to choose a field.
                    int i = 0;
                    // Fields missing from the saved array keep the values given by this
                    // constructor call.
                    LevelData tmpLevel = new LevelData(0, false, false);
                    if (PlayerPrefs.HasKey("RecordTimePoints_" + item))
                    {
                        string[] TimePointsString = PlayerPrefsX.GetStringArray("RecordTimePoints_" + item);
                        foreach (string TimePointString in TimePointsString)
                        {
                            tmpLevel.RecordTimePoint.Add(Convert.ToDouble(TimePointString));
                        }
                    }

                    foreach (string point in dataLevel)
                    {
                        // An entry without '=' splits into a single piece and is read by position:
                        // entry 0 is LevelId, 1 RecordMileage, 2 RecordFlightTime, 3 UserLevel, 4
                        // Purchased, 5 MaxLenght, 6 CountOfTry, 7 WasComplete, and later positions
                        // are ignored. Example: ["12", "340.5"] sets LevelId 12 and RecordMileage
                        // from "340.5" through TextFormatter.
                        string[] arrPoint = point.Split('=');
                        if (arrPoint.Length > 0 && arrPoint.Length < 2)
                        {
                            switch (i)
                            {
                                case 0:
                                    tmpLevel.LevelId = Convert.ToInt32(arrPoint[0]);
                                    break;
                                case 1:
                                    tmpLevel.RecordMileage = TextFormatter.ConvertStringToFloat(arrPoint[0]);
                                    break;
                                case 2:
                                    tmpLevel.RecordFlightTime = TextFormatter.ConvertStringToFloat(arrPoint[0]);
                                    break;
                                case 3:
                                    tmpLevel.UserLevel = Convert.ToInt32(arrPoint[0]);
                                    break;
                                case 4:
                                    tmpLevel.Purchased = Convert.ToBoolean(arrPoint[0]);
                                    break;
                                case 5:
                                    tmpLevel.MaxLenght = TextFormatter.ConvertStringToFloat(arrPoint[0]);
                                    break;
                                case 6:
                                    tmpLevel.CountOfTry = Convert.ToInt32(arrPoint[0]);
                                    break;
                                case 7:
                                    tmpLevel.WasComplete = Convert.ToBoolean(arrPoint[0]);
                                    break;
                            }
                        }
                        else
                        {
                            // An entry with '=' is read as "type=value". The number before '=' is
                            // cast to LevelData.DataType and chooses the field, so order does not
                            // matter and the statistics fields can be stored. Type numbers not
                            // listed fall through the switch and are ignored. Only the first two
                            // pieces are used, so any text after a second '=' is dropped.
                            switch ((LevelData.DataType)Convert.ToInt32(arrPoint[0]))
                            {
                                case LevelData.DataType.LevelId:
                                    tmpLevel.LevelId = Convert.ToInt32(arrPoint[1]);
                                    break;
                                case LevelData.DataType.RecordMileage:
                                    tmpLevel.RecordMileage = TextFormatter.ConvertStringToFloat(arrPoint[1]);
                                    break;
                                case LevelData.DataType.RecordFlightTime:
                                    tmpLevel.RecordFlightTime = TextFormatter.ConvertStringToFloat(arrPoint[1]);
                                    break;
                                case LevelData.DataType.UserLevel:
                                    tmpLevel.UserLevel = Convert.ToInt32(arrPoint[1]);
                                    break;
                                case LevelData.DataType.Purchased:
                                    tmpLevel.Purchased = Convert.ToBoolean(arrPoint[1]);
                                    break;
                                case LevelData.DataType.MaxLenght:
                                    tmpLevel.MaxLenght = TextFormatter.ConvertStringToFloat(arrPoint[1]);
                                    break;
                                case LevelData.DataType.CountOfTry:
                                    tmpLevel.CountOfTry = Convert.ToInt32(arrPoint[1]);
                                    break;
                                case LevelData.DataType.WasComplete:
                                    tmpLevel.WasComplete = Convert.ToBoolean(arrPoint[1]);
                                    break;
                                case LevelData.DataType.TotalRaceStarts:
                                    tmpLevel.TotalRaceStarts = Convert.ToInt32(arrPoint[1]);
                                    break;
                                case LevelData.DataType.TotalDeathsByGazoline:
                                    tmpLevel.TotalDeathsByGazoline = Convert.ToInt32(arrPoint[1]);
                                    break;
                                case LevelData.DataType.TotalDeathsByPilotDown:
                                    tmpLevel.TotalDeathsByPilotDown = Convert.ToInt32(arrPoint[1]);
                                    break;
                                case LevelData.DataType.TotalPartsWereBrake:
                                    tmpLevel.TotalPartsWereBrake = Convert.ToInt32(arrPoint[1]);
                                    break;
                                case LevelData.DataType.TotalFinishLevelCount:
                                    tmpLevel.TotalFinishLevelCount = Convert.ToInt32(arrPoint[1]);
                                    break;
                                case LevelData.DataType.TotalCoinsCollected:
                                    tmpLevel.TotalCoinsCollected = Convert.ToInt32(arrPoint[1]);
                                    break;
                                case LevelData.DataType.TotalJerrycansCollected:
                                    tmpLevel.TotalJerrycansCollected = Convert.ToInt32(arrPoint[1]);
                                    break;
                                case LevelData.DataType.TotalFlyTime:
                                    // The fly-time and distance totals use Convert.ToSingle with
                                    // the current culture, not the TextFormatter conversion used
                                    // for the record fields.
                                    tmpLevel.TotalFlyTime = Convert.ToSingle(arrPoint[1]);
                                    break;
                                case LevelData.DataType.TotalDistanceTravelled:
                                    tmpLevel.TotalDistanceTravelled = Convert.ToSingle(arrPoint[1]);
                                    break;
                                case LevelData.DataType.TotalDeliveredSkullFrame:
                                    tmpLevel.TotalDeliveredSkullFrame = Convert.ToInt32(arrPoint[1]);
                                    break;
                                case LevelData.DataType.UnlockedByUserLevel:
                                    tmpLevel.UnlockedByUserLevel = Convert.ToBoolean(arrPoint[1]);
                                    break;
                            }
                        }

                        i++;
                    }

                    // When a level ID is already loaded, whether earlier in this loop or in a
                    // previous call, the existing entry is kept and this one is dropped.
                    if (!CoreData.AllLevel.ContainsKey(tmpLevel.LevelId))
                    {
                        CoreData.AllLevel.Add(tmpLevel.LevelId, tmpLevel);
                    }
                }
            }
            catch (Exception e)
            {
                // Any parse or conversion error ends the whole loop, so levels after the failing
                // one are not loaded. Levels added before it stay.
                Debug.LogError("CoreDataLoader.loadAllLevelsFromPrefs : " + e.Message);
            }
        }

        /// <summary>
        /// Load money
        /// </summary>
        private static void loadCoins()
        {
            try
            {
                // A coin balance kept in plain prefs is handed to CurrencyManager and its key is
                // deleted, so the transfer happens once. With no key, the balance is left as
                // CurrencyManager holds it.
                if (PlayerPrefs.HasKey("Coins"))
                {
                    int savedMoney = PlayerPrefs.GetInt("Coins", coinsStartingBalance);
                    CurrencyManager.SetMoney(savedMoney, CurrencyType.COINS);
                    PlayerPrefs.DeleteKey("Coins");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("CoreDataLoader.loadCoins : " + e.Message);
            }

            coinsLoaded = true;
        }

        /// <summary>
        /// Load users parts
        /// </summary>
        private static void loadUserParts()
        {
            // Iterates a copy of the catalogue's part types. Each type gets its count and its
            // upgrade level read in two separate try blocks, so a failure in one does not skip the
            // other.
            List<CoreDataShop.PartType> partTypeList = new List<CoreDataShop.PartType>(CoreDataShop.AllParts.Keys);
            foreach (CoreDataShop.PartType pt in partTypeList)
            {
                try
                {
                    // Counts are read only for types not yet in UserParts, so counts already in
                    // memory are kept. A count that fails its checksum becomes 0 and its key is
                    // deleted. A part is marked new when its IsPartViewed_ value is 0 or absent.
                    if (!GamePartData.UserParts.ContainsKey(pt))
                    {
                        string key = "Part_" + (int)pt;
                        int coutOfPart = PlayerPrefs.GetInt(key, 0);
                        if (!CoreDataProtection.CheckData(key, coutOfPart.ToString()))
                        {
                            coutOfPart = 0;
                            PlayerPrefs.DeleteKey(key);
                        }

                        GamePartData.UserParts.Add(pt, coutOfPart);

                        coutOfPart = PlayerPrefs.GetInt("IsPartViewed_" + (int)pt, 0);
                        GamePartData.NewParts.Add(pt, coutOfPart == 0);
                    }
                }
                catch (Exception e)
                {
                    // An error for one type, such as NewParts already holding that type when
                    // Dictionary.Add is called, is logged and the loop moves on.
                    Debug.LogError("CoreDataLoader.loadUserPrefs : Error loading of " + pt + " part. Error: " + e.Message);
                }

                try
                {
                    // Upgrade levels are read for every catalogue type and overwrite any level in
                    // memory, unlike counts. The checked value, which is 0 after a mismatch, is
                    // then written back through CoreDataSaver.SaveProperty.
                    string upgradeKey = "PropPart_" + (int)pt;
                    int upgradeLevel = PlayerPrefs.GetInt(upgradeKey, 0);
                    if (!CoreDataProtection.CheckData(upgradeKey, upgradeLevel.ToString()))
                    {
                        upgradeLevel = 0;
                        PlayerPrefs.DeleteKey(upgradeKey);
                    }

                    if (GamePartData.PartsLevels.ContainsKey(pt))
                    {
                        GamePartData.PartsLevels[pt] = upgradeLevel;
                    }
                    else
                    {
                        GamePartData.PartsLevels.Add(pt, upgradeLevel);
                    }

                    CoreDataSaver.SaveProperty(pt);
                }
                catch (Exception e)
                {
                    Debug.LogError("CoreDataLoader.loadUserPrefs : Error loading of " + pt + " upgrade. Error: " + e.Message);
                }
            }

            //// Adding part after update
            LoadDefaultParts();

            // Default parts are added after saved counts are read, so only a type that is still
            // missing or at zero gets them. The guard is set before
            // GamePartData.UserPartsWasLoaded is notified.
            partsLoaded = true;
            GamePartData.UserPartsWasLoaded();
        }

        /// <summary>
        /// Loads the default parts.
        /// </summary>
        public static void LoadDefaultParts()
        {
            // Base box, battery and two base wheels, each given only when the player has none of
            // that type.
            addPart(CoreDataShop.PartType.box_base, 1);
            addPart(CoreDataShop.PartType.battery_base, 1);
            addPart(CoreDataShop.PartType.wheel_base, 2);
        }

        /// <summary>
        /// Adds the part.
        /// </summary>
        /// <param name="partType">Part type.</param>
        /// <param name="count">Count.</param>
        private static void addPart(CoreDataShop.PartType partType, int count)
        {
            // Adds count copies through GamePartData.AddNewPart only when the type is missing or
            // at zero, so a player holding one of the two default wheels gets none. Example:
            // wheel_base absent leads to two AddNewPart calls.
            if (!GamePartData.UserParts.ContainsKey(partType) || GamePartData.UserParts[partType] == 0)
            {
                for (int i = 0; i < count; i++)
                {
                    GamePartData.AddNewPart(partType);
                }
            }
        }

        /// <summary>
        /// Load effect state ON/OFF
        /// </summary>
        public static void LoadSoundEffectState()
        {
            try
            {
                // Sound effects are on when never saved, and any non-zero saved int means on. If
                // reading throws, the option keeps its previous value and the guard is still set.
                CoreDataOptions.soundEffectActive = PlayerPrefs.HasKey("SoundEffect") ? Convert.ToBoolean(PlayerPrefs.GetInt("SoundEffect")) : true;
            }
            catch (Exception e)
            {
                Debug.LogError("CoreDataLoader.loadSoundEffectStateLoaded : " + e.Message);
            }

            loadSoundEffectStateLoaded = true;
        }

        /// <summary>
        /// Load music state ON/OFF
        /// </summary>
        public static void LoadSoundMusicState()
        {
            try
            {
                // Music follows the same rule: on when unsaved, and non-zero saved values mean on.
                CoreDataOptions.soundMusicActive = PlayerPrefs.HasKey("SoundMusic") ? Convert.ToBoolean(PlayerPrefs.GetInt("SoundMusic")) : true;
            }
            catch (Exception e)
            {
                Debug.LogError("CoreDataLoader.loadSoundMusicStateLoaded : " + e.Message);
            }

            loadSoundMusicStateLoaded = true;
        }

        /// <summary>
        /// Load Everyplay Recording State
        /// </summary>
        public static void LoadEveryplayRecordingState()
        {
            try
            {
                // A saved choice wins. With none saved, recording starts from the device activity
                // setting.
                if (PlayerPrefs.HasKey("EveryplayRecording"))
                {
                    CoreDataOptions.EveryplayEnable = Convert.ToBoolean(PlayerPrefs.GetInt("EveryplayRecording"));
                }
                else
                {
                    CoreDataOptions.EveryplayEnable = CoreDataOptions.EveryplayDeviceActivity;
                }

                // Whatever the source, recording is switched off when the device is not supported.
                if (CoreDataOptions.EveryplayEnable && !CoreDataOptions.EveryplayDeviceSupported)
                {
                    CoreDataOptions.EveryplayEnable = false;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("CoreDataLoader.loadEveryPlayRecordingStateLoaded : " + e.Message);
            }

            loadEveryplayRecordingStateLoaded = true;
        }

        #region Equipment

        /// <summary>
        /// Load equipment
        /// </summary>
        public static void LoadEquipment()
        {
            // Public: a direct call also sets the guard, so LoadAllData will then skip equipment.
            loadEquipFromPrefs();
            equipmentLoaded = true;
        }

        /// <summary>
        /// Load equipment from PlayerPrefs
        /// </summary>
        private static void loadEquipFromPrefs()
        {
            if (PlayerPrefs.HasKey("PurchasedEquipment"))
            {
                try
                {
                    // When the key is absent, ListPurchasedEquipmentId keeps the list it already
                    // holds.
                    CoreDataShop.ListPurchasedEquipmentId = PlayerPrefsX.GetIntArray("PurchasedEquipment").ToList<int>();
                    string equipmentArr = string.Empty;

                    // The checksum string is the IDs' decimal digits joined with no separator.
                    // Example: [120, 49] is checked as "12049".
                    foreach (int equip in CoreDataShop.ListPurchasedEquipmentId)
                    {
                        equipmentArr += equip.ToString();
                    }

                    // On a mismatch the purchased list becomes empty and the key is deleted. The
                    // defaults below still add their own IDs back.
                    if (!CoreDataProtection.CheckData("PurchasedEquipment", equipmentArr))
                    {
                        CoreDataShop.ListPurchasedEquipmentId = new List<int>();
                        PlayerPrefs.DeleteKey("PurchasedEquipment");
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("CoreDataLoader.loadEquipFromPrefs : " + e.Message);
                }
            }

            if (PlayerPrefs.HasKey("UseEquipment"))
            {
                try
                {
                    // Active equipment is stored as "packType:itemId" strings. For example,
                    // "2:120" puts item 120 into the pack type cast from 2, and a later entry for
                    // the same pack type overwrites an earlier one. Entries without exactly one
                    // ':' are logged and skipped.
                    List<string> equipmentData = PlayerPrefsX.GetStringArray("UseEquipment").ToList<string>();

                    foreach (string equip in equipmentData)
                    {
                        string[] data = equip.Split(':');
                        if (data.Length == 2)
                        {
                            CoreDataShop.EquipmentPackType packType = (CoreDataShop.EquipmentPackType)Convert.ToInt32(data[0]);
                            if (CoreDataShop.ActiveEquipmentPack.ContainsKey(packType))
                            {
                                CoreDataShop.ActiveEquipmentPack[packType] = Convert.ToInt32(data[1]);
                            }
                            else
                            {
                                CoreDataShop.ActiveEquipmentPack.Add(packType, Convert.ToInt32(data[1]));
                            }
                        }
                        else
                        {
                            Debug.LogError("CoreDataLoader.loadEquipFromPrefs : parsing error");
                        }
                    }
                }
                catch (Exception e)
                {
                    // A conversion error stops the remaining entries; entries already applied
                    // stay.
                    Debug.LogError("CoreDataLoader.loadEquipFromPrefs : " + e.Message);
                }
            }

            // Defaults run last, so they fill only the slots and ownership that saved data left
            // empty.
            LoadDefaultEquipment();
        }

        /// <summary>
        /// Loads the default equipment.
        /// </summary>
        public static void LoadDefaultEquipment()
        {
            // Each of the four slots (helmet, bottom part, top part, cockpit) gets its fixed
            // default item only when the slot is empty. The default ID is also added to the
            // purchased list whenever it is missing, even when the slot holds another saved item.
            // A slot that already holds a saved item keeps it.
            if (!CoreDataShop.ActiveEquipmentPack.ContainsKey(CoreDataShop.EquipmentPackType.helmet))
            {
                CoreDataShop.ActiveEquipmentPack.Add(CoreDataShop.EquipmentPackType.helmet, 120);
            }

            if (!CoreDataShop.ListPurchasedEquipmentId.Contains(120))
            {
                CoreDataShop.ListPurchasedEquipmentId.Add(120);
            }

            if (!CoreDataShop.ActiveEquipmentPack.ContainsKey(CoreDataShop.EquipmentPackType.bottom_part))
            {
                CoreDataShop.ActiveEquipmentPack.Add(CoreDataShop.EquipmentPackType.bottom_part, 162);
            }

            if (!CoreDataShop.ListPurchasedEquipmentId.Contains(162))
            {
                CoreDataShop.ListPurchasedEquipmentId.Add(162);
            }

            if (!CoreDataShop.ActiveEquipmentPack.ContainsKey(CoreDataShop.EquipmentPackType.top_part))
            {
                CoreDataShop.ActiveEquipmentPack.Add(CoreDataShop.EquipmentPackType.top_part, 164);
            }

            if (!CoreDataShop.ListPurchasedEquipmentId.Contains(164))
            {
                CoreDataShop.ListPurchasedEquipmentId.Add(164);
            }

            if (!CoreDataShop.ActiveEquipmentPack.ContainsKey(CoreDataShop.EquipmentPackType.cockpit))
            {
                CoreDataShop.ActiveEquipmentPack.Add(CoreDataShop.EquipmentPackType.cockpit, 49);
            }

            if (!CoreDataShop.ListPurchasedEquipmentId.Contains(49))
            {
                CoreDataShop.ListPurchasedEquipmentId.Add(49);
            }
        }

        /// <summary>
        /// Updates the starter packs.
        /// </summary>
        private static void updateStarterPacks()
        {
            // The cast gives null when the STARTER_PACK entry is not an InApplicationPurchaseInfo,
            // and then no product ID is taken from it.
            InApplicationPurchaseInfo starterPackInfo = CoreDataShop.Purchases[CoreDataShop.PurchaseType.STARTER_PACK] as InApplicationPurchaseInfo;
            string starterPackProductID = starterPackInfo != null ? starterPackInfo.ProductID : string.Empty;

            // When a pref exists under the starter pack's product ID, the pack's parts and
            // equipment are passed to GamePartData.ProvidePartsPack with false as the third
            // argument. This happens on every LoadAllData call.
            if (PlayerPrefs.HasKey(starterPackProductID))
            {
                GamePartData.ProvidePartsPack(CoreDataShop.PartsForStarterPack, CoreDataShop.EquipmentsForStarterPack, false);
            }
        }

        #endregion Equipment

        #region Load Constructor Zones

        /// <summary>
        /// Loads the constructed rover hashes.
        /// </summary>
        private static void loadConstructedRoverHashes()
        {
            // The saved rover hashes replace the list CoreData held.
            CoreData.MainData.constructedRoverHashes = PlayerPrefsX.GetStringArray("ConstructedRovers").ToList<string>();
            constructedRoverHashesLoaded = true;
        }

        /// <summary>
        /// Load construction zone.
        /// </summary>
        public static void LoadConstructionZone()
        {
            // Without saved data the method returns before setting the guard, so LoadAllData calls
            // it again next time.
            if (!PlayerPrefs.HasKey("ConstructionZone"))
            {
                return;
            }

            List<string> roverInformation = PlayerPrefsX.GetStringArray("ConstructionZone").ToList<string>();

            for (int i = 0; i < 5; i++)
            {
                string[] rowRover = roverInformation[i].Split('|');
                for (int l = 0; l < 10; l++)
                {
                    CoreDataShop.PartType pt = (CoreDataShop.PartType)Convert.ToInt32(rowRover[l].Split(':')[0]);
                    float upgradeLevel = (float)Convert.ToDouble(rowRover[l].Split(':')[1]);
                    CoreData.CarConstructor.ConstructionZone[i, l] = new RC.CoreData.CarConstructor.PartShortInfo(pt, upgradeLevel);
                }
            }

            // Once a saved layout is applied, the preloaded rover zone is marked as not clear.
            CoreData.CarConstructor.PreloadedRoverZoneIsClear = false;
            constructionZoneLoaded = true;
        }

        /// <summary>
        /// Load construction zone.
        /// </summary>
        /// <param name="slotKey">Slot key.</param>
        public static void LoadConstructionZone(string slotKey)
        {
            // Same parsing as the parameterless overload, but it reads a caller-named slot key. It
            // also sets the construction-zone guard, so LoadAllData will skip the default slot
            // afterwards.
            if (!PlayerPrefs.HasKey(slotKey))
            {
                return;
            }

            List<string> roverInformation = PlayerPrefsX.GetStringArray(slotKey).ToList<string>();

            for (int i = 0; i < 5; i++)
            {
                string[] rowRover = roverInformation[i].Split('|');
                for (int l = 0; l < 10; l++)
                {
                    CoreDataShop.PartType pt = (CoreDataShop.PartType)Convert.ToInt32(rowRover[l].Split(':')[0]);
                    float upgradeLevel = (float)Convert.ToDouble(rowRover[l].Split(':')[1]);
                    CoreData.CarConstructor.ConstructionZone[i, l] = new RC.CoreData.CarConstructor.PartShortInfo(pt, upgradeLevel);
                }
            }

            CoreData.CarConstructor.PreloadedRoverZoneIsClear = false;
            constructionZoneLoaded = true;
        }

        #endregion Load Constructor Zones

        #region Moon

        /// <summary>
        /// Loads the moon mission.
        /// </summary>
        private static void loadMoonMission()
        {
            // Moon challenge statuses are stored as ints, and their checksum is the values' digits
            // joined, e.g. [2, 1, 0] checked as "210". On a mismatch every entry is set to 0,
            // keeping the array length, and the key is deleted.
            int[] levelsStatusData = PlayerPrefsX.GetIntArray("MoonChallengeLevelsStatus");

            string levelsStatusString = string.Empty;
            foreach (int level in levelsStatusData)
            {
                levelsStatusString += level.ToString();
            }

            if (!CoreDataProtection.CheckData("MoonChallengeLevelsStatus", levelsStatusString))
            {
                for (int i = 0; i < levelsStatusData.Length; i++)
                {
                    levelsStatusData[i] = 0;
                }

                PlayerPrefs.DeleteKey("MoonChallengeLevelsStatus");
            }

            // The raw ints become exactly CountOfLevels statuses. ApplyMoonLevels then validates
            // them and applies any pending daily unlock.
            ChallengeData.ChallengeStatus[] loadedLevelsStatus = challengeLevelsStatusLoaded(
                levelsStatusData,
                GameModeChallenges.CountOfLevels);
            ApplyMoonLevels(loadedLevelsStatus);

            // Remaining attempts default to the maximum when never saved.
            CoreData.GameModes.Moon.ChallengeData.Attempts = PlayerPrefs.GetInt(
                "MoonAttempts",
                CoreData.GameModes.Moon.ChallengeData.MaxAttempts);

            //// Set daily challange live bought
            ChallengeData.TodayLiveBoughtCount = PlayerPrefs.GetInt("TodayLiveBoughtCount");

            // Per-level try counts are resized to the level count: extra saved entries are cut off
            // and missing ones become 0, so any level index is in range.
            ChallengeData.TotalCountOfTry = PlayerPrefsX.GetIntArray("DailyTotalCountOfTry");
            Array.Resize(ref ChallengeData.TotalCountOfTry, GameModeChallenges.CountOfLevels);

            moonMissionLoaded = true;
        }

        /// <summary>
        /// Builds the moon level statuses from otherLevels, where null means none saved. Every
        /// level starts LOCKED, and loaded entries are copied through getValidValue up to
        /// CountOfLevels, with extra entries ignored. Being public, it can also apply statuses
        /// supplied by other callers.
        /// </summary>
        public static void ApplyMoonLevels(ChallengeData.ChallengeStatus[] otherLevels)
        {
            // Load start levels
            ChallengeData.ChallengeStatus[] applyStatus = new ChallengeData.ChallengeStatus[GameModeChallenges.CountOfLevels];
            for (int i = 0; i < GameModeChallenges.CountOfLevels; i++)
            {
                applyStatus[i] = ChallengeData.ChallengeStatus.LOCKED;
            }

            // Apply all loaded levels data
            if (otherLevels != null)
            {
                int minLength = Mathf.Min(GameModeChallenges.CountOfLevels, otherLevels.Length);
                for (int k = 0; k < minLength; k++)
                {
                    applyStatus[k] = getValidValue(otherLevels[k]);
                }
            }

            int mCurrentDay = 0;
            // A pending DailyIndex unlocks those of the first min(DailyIndex, CountOfLevels)
            // levels that are still LOCKED, leaving completed ones as they are. The key is
            // deleted, so the unlock applies once. Example: DailyIndex 3 with [COMPLETED, LOCKED,
            // LOCKED, LOCKED] gives [COMPLETED, UNLOCKED, UNLOCKED, LOCKED]. A value of 0 or less
            // unlocks nothing.
            if (PlayerPrefs.HasKey("DailyIndex"))
            {
                mCurrentDay = PlayerPrefs.GetInt("DailyIndex", 1);
                Debug.Log("CoreDataLoader.ApplyMoonLevels (8cf320-1) DailyIndex :" + mCurrentDay);
                PlayerPrefs.DeleteKey("DailyIndex");

                int unlockMissionCount = Mathf.Min(mCurrentDay, GameModeChallenges.CountOfLevels);
                for (int j = 0; j < unlockMissionCount; j++)
                {
                    if (applyStatus[j] == ChallengeData.ChallengeStatus.LOCKED)
                    {
                        applyStatus[j] = ChallengeData.ChallengeStatus.UNLOCKED;
                    }
                }
            }
            else if (SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("CoreDataLoader.ApplyMoonLevels (8cf320-2) DailyIndex not found.");
            }

            // Final
            CoreData.GameModes.Moon.ChallengeData.LevelsStatus = applyStatus;
        }

        /// <summary>
        /// Only COMPLETED and UNLOCKED pass through. Any other value, including an int cast to no
        /// named status, becomes LOCKED.
        /// </summary>
        private static ChallengeData.ChallengeStatus getValidValue(ChallengeData.ChallengeStatus value)
        {
            return (value == ChallengeData.ChallengeStatus.COMPLETED
                    || value == ChallengeData.ChallengeStatus.UNLOCKED)
                    ? value
                    : ChallengeData.ChallengeStatus.LOCKED;
        }

        /// <summary>
        /// Counts of challenge levels.
        /// </summary>
        /// <returns>The of challenge levels.</returns>
        /// <param name="challengePrefix">Challenge prefix.</param>
        public static int CountOfChallengeLevels(string challengePrefix)
        {
            // Probes scene names prefix+1, prefix+2 and so on with
            // Application.CanStreamedLevelBeLoaded until one cannot be loaded, then returns the
            // last number that could. Example: scenes "M1" to "M4" exist, so the loop stops at 5
            // and returns 4. With none it returns 0, and a gap ends the count.
            int level = 1;
            while (Application.CanStreamedLevelBeLoaded(challengePrefix + level))
            {
                level++;
            }

            level--;
            return level;
        }

        /// <summary>
        /// Returns exactly countOfLevels statuses: all LOCKED, then the first min(countOfLevels,
        /// saved length) replaced by raw casts of the saved ints, with no validation here. Example:
        /// 5 levels and saved [1, 2] give two cast values followed by three LOCKED.
        /// </summary>
        private static ChallengeData.ChallengeStatus[] challengeLevelsStatusLoaded(int[] allLevelsDataInt, int countOfLevels)
        {
            if (SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("CoreDataLoader.challengeLevelStatusLoaded : Number of  levels is " + countOfLevels);
            }

            ChallengeData.ChallengeStatus[] result = new ChallengeData.ChallengeStatus[countOfLevels];
            for (int i = 0; i < countOfLevels; i++)
            {
                result[i] = ChallengeData.ChallengeStatus.LOCKED;
            }

            //// FirstTime
            if (allLevelsDataInt.Length > 0)
            {
                for (int i = 0; i < Mathf.Min(result.Length, allLevelsDataInt.Length); i++)
                {
                    result[i] = (ChallengeData.ChallengeStatus)allLevelsDataInt[i];
                }
            }

            return result;
        }

        /// <summary>
        /// The special-event level count comes from GameModeSpecialEvent.LEVELS_ID. Saved statuses
        /// are read without a checksum, sized to that count, then validated by ApplyXmasLevels.
        /// </summary>
        private static void loadXmas2016Mission()
        {
            int nrOfLevels = GameModeSpecialEvent.LEVELS_ID.Length;
            int[] levelsStatusData = PlayerPrefsX.GetIntArray("Xmas2016_LevelsStatus");
            ChallengeData.ChallengeStatus[] loadedLevelsStatus = challengeLevelsStatusLoaded(
                levelsStatusData,
                nrOfLevels);
            ApplyXmasLevels(loadedLevelsStatus);
            xmas2016MissionLoaded = true;
        }

        /// <summary>
        /// Same rules as ApplyMoonLevels but without the daily unlock. Everything starts LOCKED,
        /// valid entries are copied in, and the result replaces GameModeSpecialEvent.LevelsStatus.
        /// </summary>
        public static void ApplyXmasLevels(ChallengeData.ChallengeStatus[] otherLevels)
        {
            int nrOfLevels = GameModeSpecialEvent.LEVELS_ID.Length;

            // Load start levels
            ChallengeData.ChallengeStatus[] applyStatus = new ChallengeData.ChallengeStatus[nrOfLevels];
            for (int i = 0; i < nrOfLevels; i++)
            {
                applyStatus[i] = ChallengeData.ChallengeStatus.LOCKED;
            }

            // Apply all loaded levels data
            if (otherLevels != null)
            {
                int minLength = Mathf.Min(nrOfLevels, otherLevels.Length);
                for (int k = 0; k < minLength; k++)
                {
                    applyStatus[k] = getValidValue(otherLevels[k]);
                }
            }

            // Final
            GameModeSpecialEvent.LevelsStatus = applyStatus;
        }

        #endregion Moon

        #region Tournament

        /// <summary>
        /// Loads the tournament.
        /// </summary>
        private static void loadTournament()
        {
            // Attempts default to MAX_TOURNAMENT_LIVES when never saved. That field is a public
            // non-readonly static that starts at 3.
            GameModeTournament.TourneyData.Attempts = PlayerPrefs.GetInt("TourneyAttempts", MAX_TOURNAMENT_LIVES);
            tournamentLoaded = true;
        }

        #endregion Tournament

        /// <summary>
        /// Gets the save time.
        /// </summary>
        /// <returns>The save time.</returns>
        public static string GetSaveTime()
        {
            // Returns the saved text, or the current UTC time formatted with the current culture
            // when nothing is saved.
            string timeData = PlayerPrefs.GetString("currentTimeState", DateTime.UtcNow.ToString());
            return timeData;
        }

        #region Special Events

        /// <summary>
        /// Load Completed Events
        /// </summary>
        private static void loadCompletedEvents()
        {
            string[] completedEvents = PlayerPrefsX.GetStringArray("SpecialEvents");

            // Saved event names replace CompletedSpecialEvents only when at least one exists.
            // Otherwise the list in memory is kept and the guard stays unset.
            if (completedEvents.Length > 0)
            {
                CoreData.CompletedSpecialEvents = completedEvents.ToList<string>();
                completedEventsLoaded = true;
            }
        }
        #endregion Special Events

        #region Config Loader

        /// <summary>
        /// Load XML document
        /// </summary>
        /// <param name="docFileName">Doc file name</param>
        /// <returns> Xml document </returns>
        public static XDocument loadXDoc(string docFileName)
        {
            // Loads a text asset from Resources under "Data/" and parses it as XML. A missing
            // asset is logged and gives an empty XDocument whose Root is null, while malformed XML
            // still throws from XDocument.Parse.
            UnityEngine.TextAsset docFile = new UnityEngine.TextAsset();

            try
            {
                docFile = Resources.Load("Data/" + docFileName) as UnityEngine.TextAsset;
            }
            catch (Exception loadException)
            {
                Debug.LogWarning("CoreDataLoader.loadXDoc : " + loadException.Message);
            }

            if (docFile == null)
            {
                Debug.LogWarning("CoreDataLoader.loadXDoc : Can`t load config");
                return new XDocument();
            }

            return XDocument.Parse(docFile.text);
        }
        #endregion Config Loader

        #region My param functions

        //// Load build number
        public static void LoadBuildNumber()
        {
            // Only sets the guard; nothing is read here.
            BuildNumberWasLoaded = true;
        }

        /// <summary>
        /// Gets the element by identifier.
        /// </summary>
        /// <returns>The element by identifier.</returns>
        /// <param name="dataTasks">Data tasks.</param>
        /// <param name="nameOfContainingTag">Name of containing tag</param>
        /// <param name="levelId">Level identifier</param>
        private static XElement getElementById(ref XDocument dataTasks, string nameOfContainingTag, int levelId)
        {
            // Scans the children of the container tag for an integer id attribute equal to levelId
            // and returns the first match. With no match it returns the root's baseRover element.
            // A child without an integer id attribute makes the lookup throw.
            foreach (XElement archievment in dataTasks.Root.Element(nameOfContainingTag).Elements())
            {
                if (Convert.ToInt32(archievment.Attribute("id").Value) == levelId)
                {
                    return archievment;
                }
            }

            return dataTasks.Root.Element("baseRover");
        }

        /// <summary>
        /// Loads the rover by string.
        /// </summary>
        /// <param name="zoneShortstring">Zone shortstring.</param>
        private static void loadRoverByString(string zoneShortstring)
        {
            // The config string holds five '#'-separated rows in the same ten-cell
            // "partType:upgradeLevel" format as saved construction zones. The cells fill
            // PreloadedRoverZone, and the daily rover zone is then marked as not clear.
            List<string> roverInformation = zoneShortstring.Split('#').ToList<string>();

            for (int i = 0; i < 5; i++)
            {
                string[] rowRover = roverInformation[i].Split('|');
                for (int l = 0; l < 10; l++)
                {
                    CoreDataShop.PartType pt = (CoreDataShop.PartType)Convert.ToInt32(rowRover[l].Split(':')[0]);
                    float upgradeLevel = (float)Convert.ToDouble(rowRover[l].Split(':')[1]);
                    CoreData.CarConstructor.PreloadedRoverZone[i, l] = new RC.CoreData.CarConstructor.PartShortInfo(pt, upgradeLevel);
                }
            }

            CoreData.CarConstructor.DailyRoverZoneIsClear = false;
        }

        /// <summary>
        /// Loads the rover.
        /// </summary>
        /// <param name="nameOfFileConfig">Name of file config</param>
        /// <param name="nameOfContainingTag">Name of containing tag</param>
        /// <param name="levelId">Level identifier</param>
        private static void loadRover(string nameOfFileConfig, string nameOfContainingTag, int levelId)
        {
            // Loads the named XML config, picks the element for levelId or the baseRover fallback,
            // and parses its rover attribute into PreloadedRoverZone.
            XDocument dataTasks = loadXDoc(nameOfFileConfig);
            XElement config = getElementById(ref dataTasks, nameOfContainingTag, levelId);
            loadRoverByString(config.Attribute("rover").Value);
        }

        /// <summary>
        /// Loads the parts by string.
        /// </summary>
        /// <returns>The parts by string.</returns>
        /// <param name="zoneShortstring">Zone shortstring.</param>
        private static Dictionary<CoreDataShop.PartType, int> loadPartsByString(string zoneShortstring)
        {
            Dictionary<CoreDataShop.PartType, int> result = new Dictionary<CoreDataShop.PartType, int>();

            // Parses "partType:count" pairs separated by '|' and stops at the first empty piece,
            // so a trailing '|' ends the list. Example: "4:2|7:1|" gives {4: 2, 7: 1}. A part type
            // listed twice makes Dictionary.Add throw.
            List<string> partsInformation = zoneShortstring.Split('|').ToList<string>();

            foreach (string partInformation in partsInformation)
            {
                if (partInformation.Equals(string.Empty))
                {
                    break;
                }

                string[] data = partInformation.Split(':');
                CoreDataShop.PartType pt = (CoreDataShop.PartType)Convert.ToInt32(data[0]);
                int count = Convert.ToInt32(data[1]);
                result.Add(pt, count);
            }

            return result;
        }

        /// <summary>
        /// Loads the parts.
        /// </summary>
        /// <returns>The parts.</returns>
        /// <param name="nameOfFileConfig">Name of file config</param>
        /// <param name="nameOfContainingTag">Name of containing tag</param>
        /// <param name="levelId">Level identifier</param>
        private static Dictionary<CoreDataShop.PartType, int> loadParts(string nameOfFileConfig, string nameOfContainingTag, int levelId)
        {
            // Same lookup as loadRover, but the element's parts attribute is parsed into a new
            // dictionary that is returned rather than stored.
            XDocument dataTasks = loadXDoc(nameOfFileConfig);
            XElement config = getElementById(ref dataTasks, nameOfContainingTag, levelId);
            return loadPartsByString(config.Attribute("parts").Value);
        }

        /// <summary>
        /// Loads the halloween challenge config.
        /// </summary>
        /// <param name="challengeIndex">Dat mission index.</param>
        public static void LoadHalloweenChallengeConfig(int challengeIndex)
        {
            // Reads the halloweenChallenge element for this index from HalloweenChallengeConfig
            // into PreloadedRoverZone.
            loadRover("HalloweenChallengeConfig", "halloweenChallenge", challengeIndex);
        }

        /// <summary>
        /// Loads the dat mission.
        /// </summary>
        /// <param name="dailyMissionIndex">Dat mission index.</param>
        public static void LoadDailyMission(int dailyMissionIndex)
        {
            // Reads the dailyMission element for this index from DailyMissionConfig into
            // PreloadedRoverZone.
            loadRover("DailyMissionConfig", "dailyMission", dailyMissionIndex);
        }

        /// <summary>
        /// Loads the dat mission.
        /// </summary>
        /// <returns>The dat mission.</returns>
        /// <param name="asteroidMissionIndex">Dat mission index.</param>
        public static Dictionary<CoreDataShop.PartType, int> LoadAsteroidMission(int asteroidMissionIndex, bool isDevMod = false)
        {
            // Unlike the rover loaders, this returns the mission's parts and changes no shared
            // state.
            return loadParts("AsteroidMissionConfig", "asteroidMission", asteroidMissionIndex);
        }

        /// <summary>
        /// Gets the last join date by event name.
        /// </summary>
        /// <returns>The last join date by event name.</returns>
        public static DateTime GetLastJoinDateByEventName(string eventName)
        {
            // Returns DateTime.MinValue when the key is absent or its text does not parse, because
            // a failed TryParse leaves MinValue.
            DateTime eventTime = DateTime.MinValue;
            string key = "SpecialEventLastJoinDate_" + eventName;
            if (PlayerPrefs.HasKey(key))
            {
                DateTime.TryParse(PlayerPrefs.GetString(key), out eventTime);
            }

            return eventTime;
        }

        /// <summary>
        /// Gets the loots by event name.
        /// </summary>
        /// <returns>The loots by event name.</returns>
        /// <param name="eventName">Event name.</param>
        public static Dictionary<string, bool> GetLootsByEventName(string eventName)
        {
            // Each stored loot name becomes a key mapped to true. A name stored twice makes
            // Dictionary.Add throw.
            Dictionary<string, bool> notifyDictionary = new Dictionary<string, bool>();

            string[] lootString = PlayerPrefsX.GetStringArray("SpecialEvent_" + eventName);
            foreach (string item in lootString)
            {
                notifyDictionary.Add(item, true);
            }

            return notifyDictionary;
        }

        /// <summary>
        /// Gets the notified special events on start.
        /// </summary>
        /// <returns>The notified special events on start.</returns>
        public static List<string> GetNotifiedSpecialEventsOnStart()
        {
            // Builds a new list from the stored names, so changing it does not alter the stored
            // array.
            string[] startEventsString = PlayerPrefsX.GetStringArray("SpecialEventsStartNotify");
            List<string> startEvents = new List<string>(startEventsString);
            return startEvents;
        }

        /// <summary>
        /// Gets the trophy data.
        /// </summary>
        /// <param name="trDataId">Tr data identifier</param>
        public static void GetTrophyData(int trDataId)
        {
            TrophyData tdata;

            // Trophy IDs not in CoreDataShop.AllTrophies are ignored. A known trophy with no saved
            // key is set NOT_COMPLETE.
            if (CoreDataShop.AllTrophies.ContainsKey(trDataId))
            {
                tdata = CoreDataShop.AllTrophies[trDataId];
            }
            else
            {
                return;
            }

            if (!PlayerPrefs.HasKey("Trophy_" + trDataId.ToString()))
            {
                //// TrophyType not complete
                tdata.SetState(TrophyData.TrophyState.NOT_COMPLETE);
                return;
            }

            string key = "Trophy_" + trDataId.ToString();
            string[] pointInfo = PlayerPrefsX.GetStringArray(key);
            // Saved trophy data is a list of "type=value" entries, and only the first entry is
            // checksummed as stored. On a mismatch all entries are discarded and the key deleted,
            // so the trophy's current state is left untouched.
            if (pointInfo.Length > 0 && !CoreDataProtection.CheckData(key, pointInfo[0].ToString()))
            {
                pointInfo = new string[0];
                PlayerPrefs.DeleteKey(key);
            }

            foreach (string s in pointInfo)
            {
                // Only the State entry is applied, its value cast to TrophyState. Other types are
                // skipped, and a later State entry overrides an earlier one.
                string[] inf = s.Split('=');
                TrophyData.TrophyDataType pointdata = (TrophyData.TrophyDataType)Convert.ToInt32(inf[0]);
                switch (pointdata)
                {
                    case TrophyData.TrophyDataType.State:
                        {
                            TrophyData.TrophyState trState = (TrophyData.TrophyState)Convert.ToInt32(inf[1]);
                            tdata.SetState(trState);
                            break;
                        }

                    default:
                        break;
                }
            }

            if (SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("CoreDataLoader.GetTrophyData : " + trDataId + " complete.");
            }
        }

        /// <summary>
        /// Gets the trophy task data.
        /// </summary>
        /// <param name="rtTaskID">Task identifier</param>
        public static void GetTrophyTaskData(CoreDataShop.TrophyTask rtTaskID)
        {
            BaseTrophyTask tdata;

            // Same scheme as GetTrophyData, but keyed by the task's int value, and the State entry
            // sets tdata.State directly.
            if (CoreDataShop.AllTrophyTask.ContainsKey(rtTaskID))
            {
                tdata = CoreDataShop.AllTrophyTask[rtTaskID];
            }
            else
            {
                return;
            }

            if (!PlayerPrefs.HasKey("TrophyTask_" + ((int)rtTaskID).ToString()))
            {
                //// TrophyTaskType not complete
                tdata.State = BaseTrophyTask.TrophyTaskState.NOT_COMPLETE;
                return;
            }

            string key = "TrophyTask_" + ((int)rtTaskID).ToString();
            string[] pointInfo = PlayerPrefsX.GetStringArray(key);
            // Only the first stored entry is checksummed. On a mismatch nothing is applied and the
            // key is deleted.
            if (pointInfo.Length > 0 && !CoreDataProtection.CheckData(key, pointInfo[0].ToString()))
            {
                pointInfo = new string[0];
                PlayerPrefs.DeleteKey(key);
            }

            foreach (string s in pointInfo)
            {
                string[] inf = s.Split('=');
                BaseTrophyTask.TrophyTaskDataType pointdata = (BaseTrophyTask.TrophyTaskDataType)Convert.ToInt32(inf[0]);
                switch (pointdata)
                {
                    case BaseTrophyTask.TrophyTaskDataType.State:
                        {
                            BaseTrophyTask.TrophyTaskState trState = (BaseTrophyTask.TrophyTaskState)Convert.ToInt32(inf[1]);
                            tdata.State = trState;
                            break;
                        }

                    default:
                        break;
                }
            }

            if (SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("CoreDataLoader.GetTrophyTaskData : " + rtTaskID + " complete.");
            }
        }

        /// <summary>
        /// Gets the not notify trophy task.
        /// </summary>
        /// <returns>The not notify trophy task</returns>
        public static List<CoreDataShop.TrophyTask> GetNotShowedTrophyTasks()
        {
            List<CoreDataShop.TrophyTask> result = new List<CoreDataShop.TrophyTask>();

            if (PlayerPrefs.HasKey("TrophiesNotShowedYet"))
            {
                // Stored ints are cast to TrophyTask without range checks. The checksum is their
                // digits joined, e.g. [3, 14] checked as "314". On a mismatch the list is cleared
                // and the key deleted, and with no key an empty list is returned.
                result = PlayerPrefsX.GetIntArray("TrophiesNotShowedYet").Cast<CoreDataShop.TrophyTask>().ToList();
                string intData = string.Empty;
                foreach (CoreDataShop.TrophyTask item in result)
                {
                    intData += (int)item;
                }

                if (result.Count > 0 && !CoreDataProtection.CheckData("TrophiesNotShowedYet", intData))
                {
                    result.Clear();
                    PlayerPrefs.DeleteKey("TrophiesNotShowedYet");
                }
            }

            if (SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("CoreDataLoader.GetTrophyTasks : complete.");
            }

            return result;
        }
        #endregion My param functions
    }
}
