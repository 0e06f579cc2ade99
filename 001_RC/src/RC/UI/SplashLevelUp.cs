/*
 * Shows a level-up splash for every player level gained since the last acknowledged one, which is
 * kept in PlayerPrefs under "SplashLevelUpPrevLevel". On enable it shows the current level, sums
 * the currency reward of each level above the stored one, and lists the levels and challenge tiers
 * whose unlock level falls in that range. CloseSplash pays out the summed rewards and then stores
 * the current level, so a later open starts counting from there. CanOpenSplash lets callers check
 * whether there is a gain to show.
 */
using System.Collections.Generic;
using RC.Currency;
using UnityEngine;

namespace RC.UI
{
    public class SplashLevelUp : SplashBase
    {
        [SerializeField] private ShadowTextMesh levelText;
        [SerializeField] private ShadowTextMesh infoText;
        [SerializeField] private ShadowTextMesh unlockedContentText;

        /// <summary>
        /// -1 means not loaded yet; the getter then reads PlayerPrefs, defaulting to 1.
        /// </summary>
        private int prevLevelCache = -1;
        private int prevLevel
        {
            get
            {
                if (prevLevelCache == -1)
                {
                    prevLevelCache = PlayerPrefs.GetInt("SplashLevelUpPrevLevel", 1);
                }

                return prevLevelCache;
            }
            set
            {
                prevLevelCache = value;
                // The setter writes through to PlayerPrefs, so the acknowledged level survives
                // restarts.
                PlayerPrefs.SetInt("SplashLevelUpPrevLevel", prevLevel);
            }
        }

        private List<string> unlockedContent = new List<string>();
        private Dictionary<CurrencyType, CurrencyItem> reward = new Dictionary<CurrencyType, CurrencyItem>();

        private const int REWARD = 2;

        protected override void Awake()
        {
            base.Awake();

            prevLevelCache = PlayerPrefs.GetInt("SplashLevelUpPrevLevel", 1);
            gameObject.SetActive(false);
        }

        protected override void OnEnable()
        {
            levelText.setText(ExperienceManager.Level.ToString());
            updateRewardText();
            updateUnlockedContentText();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            prevLevelCache = -1;
        }

        public override void CloseSplash()
        {
            base.CloseSplash();

            // Each summed reward is added with reason level_up; the dictionary is then cleared and
            // the current level becomes the acknowledged one.
            foreach (var currency in reward)
            {
                CurrencyManager.AddMoney(currency.Value, CurrencyManager.REASON_OF_CHANGE.level_up);
            }

            reward.Clear();
            prevLevel = ExperienceManager.Level;
        }

        public bool CanOpenSplash()
        {
            // True when the player's level is above the acknowledged one, e.g. level 5 against a
            // stored 3.
            return ExperienceManager.Level > prevLevel;
        }

        private void updateRewardText()
        {
            calculateReward();
            string[] rewardArray = new string[this.reward.Count];
            int i = 0;
            foreach (var reward in reward)
            {
                rewardArray[i] = reward.Value.FormattedValue;
                i++;
            }

            // The formatted reward values are joined with commas after a {0} placeholder that
            // TextPresets.GetFormat fills with the REWARD text.
            infoText.setText(TextPresets.GetFormat("{0} " + string.Join(", ", rewardArray), TextPresets.REWARD));
        }

        private void calculateReward()
        {
            reward.Clear();

            int nowLevel = ExperienceManager.Level;
            int wasLevel = prevLevel;

            // Sums the rewards of levels wasLevel+1 through nowLevel, e.g. stored 3 and current 5
            // sum levels 4 and 5; a currency type seen again adds its Money onto the item stored
            // for the first level of that type.
            for (int i = wasLevel + 1; i <= nowLevel; i++)
            {
                CurrencyItem currentCurency = ExperienceManager.GetRewardForLevel(i);
                if (reward.ContainsKey(currentCurency.CurrencyType))
                {
                    reward[currentCurency.CurrencyType].Money += currentCurency.Money;
                }
                else
                {
                    reward.Add(currentCurency.CurrencyType, currentCurency);
                }
            }
        }

        private void updateUnlockedContentText()
        {
            findAllUnlockedContent();

            if (unlockedContent.Count > 0)
            {
                unlockedContentText.gameObject.SetActive(true);
                // The unlocked names are joined with commas into the TEXT placeholder of the
                // ContentUnlocked text, after the CJK language prefix.
                unlockedContentText.setText(TextPresets.ChineseJapaneseKoreanLanguages + TextPresets.Get(TextPresets.ContentUnlocked).Replace(TextPresets.TEXT, string.Join(", ", unlockedContent.ToArray())));
            }
            else
            {
                unlockedContentText.gameObject.SetActive(false);
            }
        }

        private void findAllUnlockedContent()
        {
            unlockedContent.Clear();

            int nowLevel = ExperienceManager.Level;
            int wasLevel = prevLevel;

            // Only these level names are checked; one is listed by its menu plane name when its
            // unlock level lies above wasLevel and at or below nowLevel, and names missing from
            // AllLevelsInfo are skipped.
            Level.Level.LevelName[] levelNames = new Level.Level.LevelName[] {
                Level.Level.LevelName.Tournament,
                Level.Level.LevelName.Earth,
                Level.Level.LevelName.Mars,
                Level.Level.LevelName.PSO318,
                Level.Level.LevelName.Charon,
                Level.Level.LevelName.Cyber931,
                Level.Level.LevelName.Mercury,
                Level.Level.LevelName.Pandora,
                Level.Level.LevelName.Venus,
                Level.Level.LevelName.Moon,
                Level.Level.LevelName.Uranus,
                Level.Level.LevelName.Neptune,
                Level.Level.LevelName.Polaris,
                Level.Level.LevelName.Steamcraft,
                Level.Level.LevelName.Enceladus,
                Level.Level.LevelName.Comet };

            for (int i = 0; i < levelNames.Length; i++)
            {
                if (CoreDataShop.AllLevelsInfo.ContainsKey(levelNames[i]))
                {
                    var levelsInfo = CoreDataShop.AllLevelsInfo[levelNames[i]];

                    if (levelsInfo.UserLevelUnlocked <= nowLevel && levelsInfo.UserLevelUnlocked > wasLevel)
                    {
                        unlockedContent.Add(levelsInfo.LevelMenuPlaneName);
                    }
                }
            }

            // Challenge tiers 1 through LevelToUnlockTierCount are listed by tier number under the
            // same range rule.
            int levelsTierCount = GameModeChallenges.LevelToUnlockTierCount;
            for (int i = 1; i <= levelsTierCount; i++)
            {
                int unlockLevel = GameModeChallenges.GetLevelToUnlockTier(i);
                if (unlockLevel > wasLevel && unlockLevel <= nowLevel)
                {
                    unlockedContent.Add(TextPresets.GetFormat("{0} " + i,TextPresets.Tier));
                }
            }
        }

        protected override void menuUIItemClick()
        {
            // Clicks during the opening tween are ignored.
            if (!tweenManager.IsOpening)
            {
                base.menuUIItemClick();
            }
        }
    }
}
