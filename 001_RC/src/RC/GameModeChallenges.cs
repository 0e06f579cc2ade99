/*
 * Implements the moon challenge mode, a numbered series of levels played from scenes named "Day_"
 * plus the challenge number. Construction creates the mode's ChallengeData, makes it both the
 * challenge record and the attempt counter, and records the instance as Self.
 * ChallengeMissionOnEnable prices the selected challenge, with zero coins and XP once it is
 * completed. Later hooks spend an attempt on each restart, failure, finish or special pause close,
 * mark completion, and pay coins and XP when the level ends. Static helpers keep a tier unlock
 * table, count challenge scenes and parse saved status strings.
 */
namespace RC
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DataItem;
    using RC.CarElement;
    using RC.Currency;
    using RC.SDK;
    using RC.UI;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class GameModeChallenges : GameMode
    {
        /// <summary>
        /// Set in init, so it refers to the most recently constructed challenge mode.
        /// </summary>
        private static GameModeChallenges self;

        /// <summary>
        /// -1 marks "not counted yet"; the first read of CountOfLevels asks the loader and keeps
        /// the result from then on.
        /// </summary>
        private static int countOfLevels = -1;

        /// <summary>
        /// Entry k holds the challenge number that unlocks tier k+1; this list is the default until
        /// LevelToUnlockTier or SetLevelToUnlockTier change it.
        /// </summary>
        private static List<int> _levelToUnlockTierCache = new List<int>
            {
                1, 6, 9, 13, 15, 17, 19, 21, 23, 24, 25, 26, 27, 28, 29, 30
            }; 

        private int challengeId;

        protected ChallengeData challengeData;

        protected int reward;
        protected int xpReward;

        public GameModeChallenges()
        {
        }

        public static GameModeChallenges Self
        {
            get { return self; }
        }

        public int ChallengeId
        {
            get
            {
                return challengeId;
            }
            set
            {
                // Keeps the id between 1 and the number of loaded statuses, so with 30 statuses 0
                // becomes 1 and 35 becomes 30; code below relies on this to index statuses with
                // ChallengeId - 1.
                challengeId = Mathf.Clamp(value, 1, ChallengeData.LevelsStatus.Length);
            }
        }

        public virtual ChallengeData ChallengeData
        {
            get
            {
                return challengeData;
            }
        }
        public virtual string ChallengeName
        {
            get
            {
                return TextPresets.Challenges;
            }
        }
        public override bool CanChangeCockpit
        {
            get
            {
                return false;
            }
        }

        public static int CountOfLevels
        {
            get
            {
                if (countOfLevels < 0)
                {
                    countOfLevels = CoreDataLoader.CountOfChallengeLevels("Day_");
                    if (SplashDevMenu.isLogDebugInfo)
                    {
                        Debug.Log("GameModeDaily.CountOfLevels (d7b00) : countOfLevels : " + countOfLevels);
                    }
                }
                return countOfLevels;
            }
        }


        public static int[] LevelToUnlockTier
        {
            set
            {
                // A null array leaves the current table untouched; any other array replaces its
                // contents entirely.
                if (value == null)
                {
                    return;
                }

                _levelToUnlockTierCache.Clear();
                _levelToUnlockTierCache.AddRange(value);
            }
        }

        public static int LevelToUnlockTierCount
        {
            get
            {
                return _levelToUnlockTierCache.Count;
            }
        }

        public static void SetLevelToUnlockTier(int tierNumber, int level)
        {
            var tierIndex = tierNumber - 1;
            
            // Tiers are 1-based; setting a tier past the end pads every missing entry with the
            // same level, so with 16 entries, setting tier 18 to 40 appends 40 twice and then
            // writes 40 at index 17.
            while (tierIndex >= _levelToUnlockTierCache.Count)
            {
                _levelToUnlockTierCache.Add(level);
            }
            
            _levelToUnlockTierCache[tierIndex] = level;
        }

        public static int GetLevelToUnlockTier(int tierNumber)
        {
            var tierIndex = tierNumber - 1;
            
            // Tiers beyond the table reuse the last entry; tierNumber must be at least 1 and the
            // table non-empty, or the lookup throws.
            if (tierIndex >= _levelToUnlockTierCache.Count)
            {
                return _levelToUnlockTierCache.Last();
            }
            
            return _levelToUnlockTierCache[tierIndex];
        }

        protected override void init()
        {
            self = this;
            id = CoreData.GameModeId.Moon;
            savable = false;
            // The same object backs both ChallengeData and Data, so attempt counting goes through
            // ChallengeData's implementation rather than the default counter.
            challengeData = new ChallengeData("Moon");
            data = challengeData;
        }
        public override Dictionary<CoreDataShop.PartType, int> InitPartBtn()
        {
            GameMode.Instance.RoverMassIndicator.gameObject.SetActive(false);
            return null;
        }
        public override AsyncOperation LoadLevel()
        {
            return SceneManager.LoadSceneAsync("Day_" + ChallengeId, LoadSceneMode.Additive);
        }
        public override int GetPartLevel(CoreDataShop.PartType partType)
        {
            return 5;
        }
        public override int SetActivePointerOfPage(Dictionary<Level.Level.LevelName, int> nameLevelPerPosition, int pagesAreaObjectsPointer)
        {
            // Ignores both arguments and returns the number of active special events, which is 0
            // when none are active.
            if (CoreData.ActiveSpecialEvents.Count != 0)
            {
                return CoreData.ActiveSpecialEvents.Count;
            }
            return 0;
        }
        public override void InitConstructionZone(PartSlot[,] constructionZoneGM, System.Action<PartSlot> slotWasUpdated)
        {
            var model = GameMode.Instance.RoverDataModel.GetComponent<RoverDataModel>();
            var buildAreaUIView = GameMode.Instance.BuildAreaUIView.GetComponent<BuildAreaUIView>();
            // The mission for this challenge is loaded before the grid is built from
            // CoreData.CarConstructor.PreloadedRoverZone.
            CoreDataLoader.LoadDailyMission(ChallengeId);
            initConstructionZoneByRoverZone(model, buildAreaUIView, constructionZoneGM, slotWasUpdated);
        }


        public override void ChallengeMissionOnEnable()
        {
            GameMode.Instance.SwitchObjectsTo(3);
            // Sizes the lock collider to the visible screen in world units: screen pixels divided
            // by pixels per meter, scaled by the camera zoom.
            GameMode.Instance.ChallengeMission.LockConstructZoneCollider.size = new Vector3(
                                                                                    CameraConfig.CameraZoomFactor * CameraConfig.ScreenWidth / CameraConfig.PixelsPerMeter, 
                                                                                    CameraConfig.CameraZoomFactor * CameraConfig.ScreenHeight / CameraConfig.PixelsPerMeter,
                                                                                    1f);
            
            GameModeManager.ChallengeMissionStruct missionStruct = GameMode.Instance.ChallengeMission;
            var taskText = TextPresets.Get(TextPresets.COMPLETE_A_COURSE);
            missionStruct.TaskMesh.setText(taskText);

            // A completed challenge pays nothing on replay; otherwise challenges are grouped ten
            // per tier, so challenge 15 gives tier index 1 and the coin reward of tier 2, and its
            // XP is 15 times CHALLANGE_XP_COEF truncated to int.
            if (this.ChallengeData.LevelsStatus[challengeId - 1] == ChallengeData.ChallengeStatus.COMPLETED)
            {
                reward = 0;
                xpReward = 0;
            }
            else
            {
                var myTier = (challengeId - 1) / 10;
                reward = ChallengeData.GetRewardOfTier(myTier + 1);
                xpReward = (int)(ChallengeData.CHALLANGE_XP_COEF * ChallengeId);
            }

            if (GameEventsData.SomeGameEventIsActive)
            {
                var gameEvent = GameEventsData.ActiveGameEvent;
                // Only an active Daily event of type DoubleCount changes the reward, and it
                // doubles coins only, never XP.
                if ((gameEvent.CurrentEventTarget == DataItem.GameEvent.EventTarget.Daily) &&
                    (gameEvent.CurrentEventType == DataItem.GameEvent.EventType.DoubleCount))
                {
                    reward = reward * 2;
                }
            }

            // A zero reward hides the reward text, whether it comes from a replay or from a tier
            // that pays nothing.
            if (reward == 0)
            {
                missionStruct.RewardMesh.gameObject.SetActive(false);
            }
            else
            {
                var rewardText = TextPresets.GetFormat("^CFFE702FF{0} " + reward + "^CFFFFFFFF" + TextPresets.COINS, TextPresets.REWARD);
                missionStruct.RewardMesh.setText(rewardText);
            }
            
            missionStruct.DayMesh.setText(string.Empty);

            if (Analytics.Instance != null)
            {
                Analytics.Instance.LogEventStartChallenge(ChallengeId);
            }
        }
        public override void ChallengeMissionOnDisable()
        {
        }

        public override void ChallengeMissionUpdate()
        {
        }

        void carBroken(Part part)
        {
            CoreData.gameState = CoreData.GameState.fuelEmpty;
        }

        public override void TryRunGame()
        {
            // With no attempts left the game does not start and the out-of-lives message is shown
            // instead.
            if (Data.Attempts == 0)
            {
                NoDailyLivesMessage.instance.ShowMessage();
                return;
            }

            // Counts starts under PrefsPresets.MoonTry until DailyFinish deletes the key when a
            // challenge is finished.
            var mmToday = PlayerPrefs.GetInt(PrefsPresets.MoonTry, 0);
            mmToday++;
            PlayerPrefs.SetInt(PrefsPresets.MoonTry, mmToday);
            CoreData.gameState = CoreData.GameState.startGame;
        }

        public override void TryRestartGame()
        {
            Data.Attempts--;
        }
        public override void StartGame()
        {
            // Per-challenge total of starts, indexed from 0, saved immediately.
            ChallengeData.TotalCountOfTry[ChallengeId-1]++;
            CoreDataSaver.SaveMoonMissionsTotalCountOfTry();
        }
        public override void Finish()
        {
            // Finishing spends an attempt as well, then records the challenge as COMPLETED, the
            // status ChallengeMissionOnEnable checks to price replays at zero.
            Data.Attempts--;
            ChallengeData.SetStatusOfLevel(ChallengeId - 1, ChallengeData.ChallengeStatus.COMPLETED);
            DailyFinish();
        }
        public override string GetLocationName()
        {
            return ChallengeId.ToString();
        }





        #region Single player specific stuff

        public override void OnMileageChanged(ref float oldRecordMileage)
        {
        }
        public override LevelEndedConfiguration SplashLevelEnded_Finish()
        {
            var configuration = new LevelEndedConfiguration();
            configuration.headerSprite = SplashLevelEnded.HeaderType.challengeComplete;
            if (reward > 0)
            {
                configuration.hintText = TextPresets.GetFormat("^CFFE702FF{0} " + reward + "^CFFFFFFFF" + TextPresets.COINS, TextPresets.BONUS);
            }

			if (Analytics.Instance != null)
			{
				// The balance change is logged with the reward before the reward is added to the
				// level's coin count, which is then shown on the end screen.
				Analytics.Instance.LogEventBalanceChange(
					RC.Currency.CurrencyManager.REASON_OF_CHANGE.level_complete_coins,
					reward,
					RC.Currency.CurrencyManager.GetCurrency(RC.Currency.CurrencyType.COINS).BalanceItem
					);
			}

			CoreData.CurrentLevel.addCoin(reward);
			configuration.coins = CoreData.CurrentLevel.Coin;
            // Returns xpReward only when the game state is finish; the XP itself is granted
            // separately by AddExperienceByLevel.
            configuration.xp = GetExperienceValueByLevel();
			configuration.distance = (int)CoreData.CurrentLevel.mileage;
            configuration.enableAdButton = false;
            
            return configuration;
        }
        public override LevelEndedConfiguration SplashLevelEnded_Failure()
        {
            var configuration = new LevelEndedConfiguration();
            configuration.headerSprite = SplashLevelEnded.GameStateToHeaderType(CoreData.gameState);
            // Picks a random hint from the daily challenge list; integer Random.Range excludes its
            // upper bound, so every index is valid as long as the list is not empty.
            configuration.hintText = TextPresets.GetFormat("^CFFE702FF{0}", TextPresets.HintForEndLevel_DailyChallenge[UnityEngine.Random.Range(0, TextPresets.HintForEndLevel_DailyChallenge.Count)]);
			configuration.coins = CoreData.CurrentLevel.Coin;
            configuration.xp = GetExperienceValueByLevel();
			configuration.distance = (int)CoreData.CurrentLevel.mileage;
			Data.Attempts--;

			if (Analytics.Instance != null)
			{
				Analytics.Instance.LogEventFinishChallenge(ChallengeId, CoreData.gameState, CoreData.CurrentLevel.mileage, CoreData.CurrentLevel.totalCoinsCollected, CoreData.CurrentLevel.totalFinishLevelCount);
			}

            return configuration;
        }
        public override void SplashLevelEnded_Click()
        {
            // A finished challenge returns to the main menu; any other ending restarts it.
            if (CoreData.gameState == CoreData.GameState.finish)
            {
                CoreData.gameState = CoreData.GameState.mainMenu;
            }
            else
            {
                CoreData.gameState = CoreData.GameState.restart;
            }
        }


        protected void DailyFinish()
        {
            PlayerPrefs.DeleteKey(PrefsPresets.MoonTry);

            if (Analytics.Instance != null)
            {
				Analytics.Instance.LogEventFinishChallenge(ChallengeId, CoreData.gameState, CoreData.CurrentLevel.mileage, CoreData.CurrentLevel.totalCoinsCollected, CoreData.CurrentLevel.totalFinishLevelCount);
            }
        }
        public override void SplashPause_SpecialCloseReaction()
        {
            Data.Attempts--;
        }

        public override int GetExperienceValueByLevel()
        {
            return CoreData.gameState == CoreData.GameState.finish ? xpReward : 0;
        }

        public override void AddExperienceByLevel()
        {
            // Grants XP only for a finished run with a positive reward, which excludes replays of
            // completed challenges because their xpReward is 0.
            if (CoreData.gameState != CoreData.GameState.finish)
            {
                return;
            }

            if (xpReward > 0)
            {
                ExperienceManager.AddExperience(new ExperienceItem(xpReward), ExperienceManager.REASON_OF_CHANGE.challenge.ToString());
            }
        }

        public override string GetLevelNameForShareVideo(int levelId)
        {
            return TextPresets.Get(TextPresets.DAY_N).Replace(TextPresets.NUM, ChallengeId.ToString());
        }

        #endregion

        protected static ChallengeData.ChallengeStatus[] challengeLevelsStatusLoaded(string key, int countOfLevels)
        {
            if (SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameModeChallenges.challengeLevelsStatusLoaded : Number of  levels is " + countOfLevels);
            }

            // Every level starts LOCKED; the saved string overrides only the levels it names.
            var newStatuses = new ChallengeData.ChallengeStatus[countOfLevels];

            for (int i = 0; i < countOfLevels; i++)
            {
                newStatuses[i] = ChallengeData.ChallengeStatus.LOCKED;
            }
            var levelsStatuses = PlayerPrefs.GetString(key, null);

            if (levelsStatuses != null && !levelsStatuses.Equals(string.Empty))
            {
                // Expects "level:status" pairs separated by semicolons, with 0-based level
                // indexes, so "0:2;3:1;" sets index 0 to status 2 and index 3 to status 1, and the
                // empty piece after the trailing semicolon is skipped. A piece without a colon or
                // with non-numeric parts throws.
                var levelsInfo = levelsStatuses.Split(new[] { ';' });
                foreach (var item in levelsInfo)
                {
                    if (item.Equals(string.Empty))
                    {
                        continue;
                    }
                    var pair = item.Split(new[] { ':' });
                    var level = Convert.ToInt32(pair[0]);
                    var status = Convert.ToInt32(pair[1]);
                    // Indexes outside 0 to countOfLevels - 1 are logged and dropped instead of
                    // throwing.
                    if (level < 0 || level >= countOfLevels)
                    {
                        Debug.LogWarning("GameModeChallenges.challengeLevelsStatusLoaded : level whith index " + level + " dont exist");
                    }
                    else
                    {
                        newStatuses[level] = (ChallengeData.ChallengeStatus)status;
                    }
                }
            }
            return newStatuses;
        }
        protected static int coutnOfChallengeLevels(string challengePrefix)
        {
            var index = 1;
            // Probes the scenes prefix+1, prefix+2 and so on, and stops at the first missing
            // number, so with Day_1 to Day_3 loadable the loop exits at 4 and returns 3; a gap
            // hides everything after it, and no matching scene at all gives 0.
            while (Application.CanStreamedLevelBeLoaded(challengePrefix + index))
            {
                index++;
            }
            index--;
            return index;
        }
    }
}
