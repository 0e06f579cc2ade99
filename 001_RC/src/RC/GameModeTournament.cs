/*
 * Runs the tournament variant of the normal game mode: a seeded level, lives kept in a shared
 * clamped counter, results sent to SyncManager and Game Center, and experience paid only for
 * meters beyond the best result on the same seed. OldRecord is copied when the mission is enabled,
 * so the experience preview keeps using the record from before this run. AddExperienceByLevel then
 * updates the stored record and seed.
 */
using UnityEngine;
using System;
using RC2;
using RC.DataItem;
using RC.UI;
using RC.Level;
using RC.SDK;
using CoreData = RC.CoreData;
using CoreDataShop = RC.CoreDataShop;
using CoreDataLoader = RC.CoreDataLoader;
using CoreDataSaver = RC.CoreDataSaver;
using CoreDataSocial = RC.CoreDataSocial;

namespace RC {
    public class GameModeTournament : GameModeNormal {

        public static bool IsEnable = true;

        public const int IS_ENABLE_DEFAULT = 1;

        public class DataOfTournament : GameMode.DefaultDataOfGameMode {
            public DataOfTournament () {}
            /// <summary>
            /// Clamps to 0..MAX_TOURNAMENT_LIVES and returns early on a value equal to the current
            /// one. Only after that does it notify listeners and save the lives.
            /// </summary>
            public override int Attempts {
                get { return attempts; }
                set {
                    if (attempts == value) { return; }
                    if (value < 0) {
                        value = 0;
                    } else if (value > CoreDataLoader.MAX_TOURNAMENT_LIVES) {
                        value = CoreDataLoader.MAX_TOURNAMENT_LIVES;
                    }
                    attempts = value;
                    if (LivesWasChanged != null) { LivesWasChanged (); }
                    CoreDataSaver.SaveTournamentLives ();
                }
            }
        }

        public static DataOfTournament TourneyData = new DataOfTournament ();

        /// <summary>
        /// int.MaxValue outside a mission, so a same-seed preview then yields no experience.
        /// </summary>
        private int oldRecord = int.MaxValue;

        public GameModeTournament () { }

        #region GameMode path

        public override bool TutorialEnable { get { return false; } }
        public override bool NeedMinimap { get { return false; } }

        protected override void init () {
            base.init ();
            // Replaces the data set by base.init with the static TourneyData, so every instance
            // reads and writes the same lives.
            data = TourneyData;
            id = CoreData.GameModeId.Tournament;
        }

        protected override void levelCompleteFirstTime(RC.Level.Level.LevelName levelName) {
        }

        public override AsyncOperation LoadLevel () {
            // The seed is assigned before loading starts, so it is already in place when the
            // additive scene begins loading.
            LevelConstructor.seed = CoreDataSocial.Tournament.tournamentData.Seed;
            return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync ("Tourney_1", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }

        public override void StartGame () {
            if (Analytics.Instance != null) {
                Analytics.Instance.LogEventStartTournament (CoreDataSocial.Tournament.tournamentData.Seed);
            }
        }

        /// <summary>
        /// Runs with zero or negative mileage send nothing. Results go out under the Game Center
        /// name and ID when Game Center is initialised and returns a non-empty ID. Otherwise they
        /// are sent under "No name" with the device identifier.
        /// </summary>
        public static void TournamenLevelEnd () {
            int currentMeters = ( int ) CoreData.CurrentLevel.mileage;
            if(currentMeters <= 0){
                return;
            }
            if (Analytics.Instance != null) {
                Analytics.Instance.LogEventFinishTournament(CoreDataSocial.Tournament.tournamentData.Seed, CoreData.gameState, currentMeters, CoreData.CurrentLevel.totalCoinsCollected);
            }
            if (GameCenterManager.WasInit) {
                String id = GameCenterManager.Instance.GetUserID ();
                if (id.Length > 0 && !id.Equals(String.Empty)){
                    SyncManager.SendTournamentData (GameCenterManager.Instance.GetUserName (), id, currentMeters, CoreData.CarConstructor.GetRoveZoneString ());
                    return;
                }
            }
            SyncManager.SendTournamentData("No name",UnityEngine.SystemInfo.deviceUniqueIdentifier,currentMeters,CoreData.CarConstructor.GetRoveZoneString());
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("GameModeTournament.TournamebtLevelEnd : GC not inited, results will send fake username and id");
        }

        public override void ChallengeMissionOnEnable () {
            GameMode.Instance.SwitchObjectsTo (2);
            oldRecord = CoreDataSocial.Tournament.OldRecord;
        }

        public override void ChallengeMissionOnDisable () {
            oldRecord = int.MaxValue;
        }

        #endregion

        #region Splashes
        public override LevelEndedConfiguration SplashLevelEnded_Finish () {
            LevelEndedConfiguration conf = base.SplashLevelEnded_Finish();
            conf.enableAdButton = false;
            return conf;
        }

        public override LevelEndedConfiguration SplashLevelEnded_Failure () {
            // Posts the last recorded time point to the leaderboard and, past 1000 meters, the
            // achievement. Only then does it build the base splash and send the results.
            if (CoreData.CurrentLevel.RecordTimePoint.Count > 0) {
                double time = CoreData.CurrentLevel.RecordTimePoint [CoreData.CurrentLevel.RecordTimePoint.Count - 1];
                RC.SDK.GameCenterSDK.SetBoardValue (time, ( RC.Level.Level.LevelName ) CoreData.CurrentLevel.levelID);
            }
            if (CoreData.CurrentLevel.mileage > 1000) {
                RC.SDK.GameCenterSDK.SetAchievements (100f, CoreDataSocial.Achievements.Hercules);
            }
            LevelEndedConfiguration conf = base.SplashLevelEnded_Failure();
            conf.enableAdButton = false;
            TournamenLevelEnd();
            return conf;
        }

        public override bool SplashLevelEnd_WatchReplayBtn { get { return false; } }

        public override void SplashPause_SpecialCloseReaction () {
            // Keeps recordFlightTime as the larger of itself and the current flight time.
            if (CoreData.CurrentLevel.flightTime > CoreData.CurrentLevel.recordFlightTime) {
                CoreData.CurrentLevel.recordFlightTime = CoreData.CurrentLevel.flightTime;
            }
        }

        /// <summary>
        /// On the same seed, only meters past oldRecord count: an oldRecord of 500 with 800 meters
        /// gives getExpByMeters(300), and 500 meters or fewer gives 0. On a new seed, all meters
        /// count, and levels missing from AllLevelsInfo give 0.
        /// </summary>
        public override int GetExperienceValueByLevel() {
            int exp = 0;
            Level.Level.LevelName levelId = ( Level.Level.LevelName ) CoreData.CurrentLevel.levelID;
            if (CoreDataShop.AllLevelsInfo.ContainsKey (levelId)) {
                int curMeters = ( int ) CoreData.CurrentLevel.mileage;
                if (CoreDataSocial.Tournament.tournamentData.Seed == CoreDataSocial.Tournament.OldSeed) {
                    if (curMeters > oldRecord) {
                        float difMeters = curMeters - oldRecord;
                        exp = CoreDataShop.AllLevelsInfo [levelId].getExpByMeters (difMeters);
                    }
                } else {
                    exp = CoreDataShop.AllLevelsInfo [levelId].getExpByMeters (curMeters);
                }
            }
            return exp;
        }

        /// <summary>
        /// Mirrors GetExperienceValueByLevel but reads the stored record, pays the experience and
        /// then stores the new record. For a new seed it also stores the seed, so the next run on
        /// that seed pays only for further improvement.
        /// </summary>
        public override void AddExperienceByLevel () {
            Level.Level.LevelName levelId = ( Level.Level.LevelName ) CoreData.CurrentLevel.levelID;
            if (CoreDataShop.AllLevelsInfo.ContainsKey (levelId)) {
                int curMeters = ( int ) CoreData.CurrentLevel.mileage;
                if (CoreDataSocial.Tournament.tournamentData.Seed == CoreDataSocial.Tournament.OldSeed) {
                    if (curMeters > CoreDataSocial.Tournament.OldRecord) {
                        float difMeters = Math.Abs (curMeters - CoreDataSocial.Tournament.OldRecord);
                        int exp = CoreDataShop.AllLevelsInfo [levelId].getExpByMeters (difMeters);
                        ExperienceManager.AddExperience (new ExperienceItem (exp), ExperienceManager.REASON_OF_CHANGE.tournament.ToString ());
                        CoreDataSocial.Tournament.OldRecord = curMeters;
                    }
                } else {
                    int exp = CoreDataShop.AllLevelsInfo [levelId].getExpByMeters (curMeters);
                    ExperienceManager.AddExperience (new ExperienceItem (exp), ExperienceManager.REASON_OF_CHANGE.tournament.ToString ());
                    CoreDataSocial.Tournament.OldSeed = CoreDataSocial.Tournament.tournamentData.Seed;
                    CoreDataSocial.Tournament.OldRecord = curMeters;
                }
            }
        }


        public override void OnFinishFlag () {
            CoreDataSaver.SaveCurrentLevel ();
        }

        /// <summary>
        /// A finished run returns to the main menu, and any other end state restarts the tournament
        /// level.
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
