/*
 * Daily-challenge game mode built on the shared challenge mode, reusing the Moon challenge data. A
 * run starts only while attempts remain. Finishing spends one attempt, raises a finish count kept
 * in PlayerPrefs, then calls DailyFinish. The level-ended path pays out crystals and spins and
 * logs the crystal change. It then restarts the shared server-time timer toward the next daily
 * reset and advances the daily challenge index. Experience is given only in the finish state and
 * scales with player level.
 */
using RC.UI;
using RC.RoverPart;
using RC.SDK;
using RC.SDK.AdNetwork;
using RC.Currency;
using static RC.CoreData;
namespace RC
{
    public class GameModeDailyChallenges : GameModeChallenges
    {
        protected override void init()
        {
            id = GameModeId.Dailychallenge;
            savable = false;
            challengeData = GameModes.Moon.ChallengeData;
            // Both fields point at the same Moon challenge data object, so Data.Attempts read in
            // TryRunGame and Finish is that object's value.
            data = challengeData;
        }

        /// <summary>
        /// Static cache shared by every instance, where -1 means not loaded yet. The first get
        /// reads the PlayerPrefs key CountOfFinishOfDaily (default 0), and later gets return the
        /// cached value without touching PlayerPrefs.
        /// </summary>
        private static int countOfFinishCache = -1;

        public int countOfFinish
        {
            get
            {
                if (countOfFinishCache < 0)
                {
                    if (SplashDevMenu.isLogDebugInfo)
                        UnityEngine.Debug.Log(
                            "GameModeDailyChallenges.countOfFinish (459433-0) : get countOfFinishCache. Load value");
                    countOfFinishCache = UnityEngine.PlayerPrefs.GetInt("CountOfFinishOfDaily", 0);
                }
                if (SplashDevMenu.isLogDebugInfo)
                    UnityEngine.Debug.Log("GameModeDailyChallenges.countOfFinish (459433-1) : get countOfFinishCache:" +
                                          countOfFinishCache);
                return countOfFinishCache;
            }
            // Writes through to PlayerPrefs on every set. From 28 on, every set reports the
            // achievement at 100: countOfFinish++ from 27 to 28 reports it, and 28 to 29 reports
            // it again.
            set
            {
                if (SplashDevMenu.isLogDebugInfo)
                    UnityEngine.Debug.Log("GameModeDailyChallenges.countOfFinish (459433-2) : set countOfFinishCache:" +
                                          value);
                countOfFinishCache = value;
                UnityEngine.PlayerPrefs.SetInt("CountOfFinishOfDaily", value);
                if (countOfFinishCache >= 28)
                {
                    GameCenterSDK.SetAchievements(100, CoreDataSocial.Achievements.ShortMonth);
                }
            }
        }

        /// <summary>
        /// Created lazily on the first Timer access; the type and the initial target are set only
        /// at that moment.
        /// </summary>
        private static GlobalTimeCounter.Timer timer;

        public static GlobalTimeCounter.Timer Timer
        {
            get
            {
                if (timer == null)
                {
                    timer = GlobalTimeCounter.GetOrCreateTimer("DailyChallengeTimer");
                    timer.type = GlobalTimeCounter.TimerType.ServerTime;
                    timer.target = TimerPresets.RestartNewDailyTime;
                }
                return timer;
            }
        }

        public override void ChallengeMissionOnEnable()
        {
            base.ChallengeMissionOnEnable();

            GameModeManager.ChallengeMissionStruct cm = GameMode.Instance.ChallengeMission;
            // Builds the mission reward line from the daily crystal and spin reward constants,
            // switching colour codes between each number and its label.
            string reward = TextPresets.GetFormat("^CFFE702FF{0} " + ChallengeData.REWARD_DAILY_CHALLENGE_CRYSTALS +
                                                  "^CFFFFFFFF" + TextPresets.CRYSTALS + "  ^CFFE702FF" + ChallengeData.REWARD_DAILY_CHALLENGE_SPIN + "^CFFFFFFFF" + TextPresets.SPIN,
                TextPresets.REWARD
            );

            cm.RewardMesh.gameObject.SetActive(true);
            cm.DayMesh.setText(string.Empty);
            cm.RewardMesh.setText(reward);
        }


        /// <summary>
        /// With zero attempts left the out-of-lives message is shown and the game state is left
        /// unchanged. Any other count moves the state to startGame.
        /// </summary>
        public override void TryRunGame()
        {            
            if (Data.Attempts == 0)
            {
                NoDailyLivesMessage.instance.ShowMessage();
                return;
            }
            else CoreData.gameState = CoreData.GameState.startGame;
        }

        public override void StartGame()
        {
        }

        /// <summary>
        /// The attempt is spent and the finish count raised before DailyFinish runs.
        /// </summary>
        public override void Finish()
        {
            Data.Attempts -= 1;
            countOfFinish++;
            DailyFinish();
        }

        /// <summary>
        /// Builds the end-of-level screen and applies the rewards as it goes. Calling it more than
        /// once pays out again and advances the index again.
        /// </summary>
        public override LevelEndedConfiguration SplashLevelEnded_Finish()
        {
            LevelEndedConfiguration cfg = new LevelEndedConfiguration();
            cfg.headerSprite = SplashLevelEnded.HeaderType.challengeComplete;
            cfg.hintText = TextPresets.GetFormat("^CFFE702FF{0} " + ChallengeData.REWARD_DAILY_CHALLENGE_CRYSTALS +
                                                 "^CFFFFFFFF" + TextPresets.CRYSTALS + " ^CFFE702FF" + ChallengeData.REWARD_DAILY_CHALLENGE_SPIN + "^CFFFFFFFF" + TextPresets.SPIN, TextPresets.BONUS);

            // The balance change is logged before the crystals are added.
            if (Analytics.Instance != null)
            {
                Analytics.Instance.LogEventBalanceChange(
                    CurrencyManager.REASON_OF_CHANGE.challenge_complete_crystals, ChallengeData.REWARD_DAILY_CHALLENGE_CRYSTALS,
                    CurrencyManager.GetCurrency(CurrencyType.CRYSTALS).BalanceItem);
            }

            // Crystals go to the current level, while spins are added straight to the global
            // count.
            CoreData.CurrentLevel.addCrystals(ChallengeData.REWARD_DAILY_CHALLENGE_CRYSTALS);
            CoreData.SpinsAvailable += ChallengeData.REWARD_DAILY_CHALLENGE_SPIN;

            cfg.coins = CoreData.CurrentLevel.Coin;
            cfg.xp = GetExperienceValueByLevel();
            cfg.distance = (int) CoreData.CurrentLevel.mileage;
            cfg.AdForCrystal(ChallengeData.REWARD_AD_DAILY_CHALLENGE_CRYSTALS, MobMediationManager.ADZones.winCrystals);
            // Re-targets the timer to the next daily restart time on each finish, not only when it
            // was first created, then runs it from 0.
            Timer.target = TimerPresets.RestartNewDailyTime;
            Timer.Run(0f);

            // Advances to the next daily challenge and deletes the stored
            // DailyChallengeRandomIndex key.
            ChallengeData.MoveIndexDailyChallange();
            UnityEngine.PlayerPrefs.DeleteKey("DailyChallengeRandomIndex");

            return cfg;
        }

        /// <summary>
        /// Returns 0 unless the state is finish, otherwise the coefficient times the level,
        /// truncated. Example: a coefficient of 1.5 at level 7 gives 10.5, which becomes 10.
        /// </summary>
        public override int GetExperienceValueByLevel()
        {
            if (CoreData.gameState != CoreData.GameState.finish)
                return 0;

            float reward = ChallengeData.DC_XP_COEF * ExperienceManager.Level;
            return (int) reward;
        }

        /// <summary>
        /// Uses the same formula and guard as GetExperienceValueByLevel, so the shown XP matches
        /// what is granted; change both together.
        /// </summary>
        public override void AddExperienceByLevel()
        {
            if (CoreData.gameState != CoreData.GameState.finish)
                return;

            float reward = ChallengeData.DC_XP_COEF * ExperienceManager.Level;
            ExperienceManager.AddExperience(new ExperienceItem((int) reward),
                ExperienceManager.REASON_OF_CHANGE.daily_challenge.ToString());
        }
    }

}
