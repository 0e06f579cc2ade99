using System;
using System.Collections.Generic;
using RC.Currency;
using RC.SDK;
using UnityEngine;

namespace RC
{
    /// <summary>
    /// The player's experience and level. The values live in PlayerPrefs ("Level", "Experience"
    /// = XP gathered inside the current level, "ExperienceTotal" = all XP ever gathered), so what
    /// CoreDataSync writes there is what this class reads. Levels start at 1. The XP table and the
    /// level rewards come from the config (CoreDataConfigLoader.applyExpConfig): entry i of both
    /// lists belongs to level i + 1, LevelsDestinations[i] being the XP that has to be gathered in
    /// level i to reach it. Without a further entry the level stops rising.
    /// </summary>
    public static class ExperienceManager
    {
        /// <summary>Reasons passed (as text) to AddExperience and logged with the change.</summary>
        public enum REASON_OF_CHANGE
        {
            challenge,
            daily_challenge,
            planet,
            tournament,
            trophy,
            dev
        }

        private const string LEVEL_KEY = "Level";
        private const string EXPERIENCE_KEY = "Experience";
        private const string EXPERIENCE_TOTAL_KEY = "ExperienceTotal";
        private const string LEVEL_UP_SPLASH_PREV_LEVEL_KEY = "SplashLevelUpPrevLevel";
        private const int FIRST_LEVEL = 1;

        private static List<int> levelsDestinations = new List<int>();
        private static List<CurrencyItem> rewardForLevel = new List<CurrencyItem>();

        /// <summary>Raised whenever the level changes.</summary>
        public static Action OnLevelChanged = () => { };

        public static List<int> LevelsDestinations
        {
            get
            {
                return levelsDestinations;
            }
            set
            {
                levelsDestinations = value ?? new List<int>();
            }
        }

        public static List<CurrencyItem> RewardForLevel
        {
            get
            {
                return rewardForLevel;
            }
            set
            {
                rewardForLevel = value ?? new List<CurrencyItem>();
            }
        }

        public static int Level
        {
            get
            {
                return PlayerPrefs.GetInt( LEVEL_KEY, FIRST_LEVEL );
            }
            set
            {
                int newLevel = Math.Max( FIRST_LEVEL, value );
                if ( newLevel == Level && PlayerPrefs.HasKey( LEVEL_KEY ) )
                    return;

                PlayerPrefs.SetInt( LEVEL_KEY, newLevel );
                PlayerPrefs.Save();
                OnLevelChanged();
            }
        }

        /// <summary>XP gathered inside the current level.</summary>
        public static int Experience
        {
            get
            {
                return PlayerPrefs.GetInt( EXPERIENCE_KEY, 0 );
            }
            private set
            {
                PlayerPrefs.SetInt( EXPERIENCE_KEY, value );
            }
        }

        /// <summary>All XP ever gathered.</summary>
        public static int ExperienceTotal
        {
            get
            {
                return PlayerPrefs.GetInt( EXPERIENCE_TOTAL_KEY, 0 );
            }
            private set
            {
                PlayerPrefs.SetInt( EXPERIENCE_TOTAL_KEY, value );
            }
        }

        /// <summary>
        /// The reward for reaching the level: a copy (callers add to it), 0 coins when the config
        /// has none.
        /// </summary>
        public static CurrencyItem GetRewardForLevel( int level )
        {
            int index = level - 1;
            if ( index >= 0 && index < rewardForLevel.Count && rewardForLevel[ index ] != null )
            {
                return new CurrencyItem( rewardForLevel[ index ].Money, rewardForLevel[ index ].CurrencyType );
            }
            return new CurrencyItem( 0, CurrencyType.COINS );
        }

        /// <summary>
        /// Adds XP, raises the level as far as the XP table allows and logs the change. The level
        /// rewards are paid by SplashLevelUp when it shows the new level.
        /// </summary>
        public static void AddExperience( ExperienceItem item, string reason )
        {
            if ( item == null || item.Value <= 0 )
                return;

            addExperience( item.Value );

            if ( Analytics.Instance != null )
                Analytics.Instance.LogEventXPChange( reason, item.Value );
        }

        /// <summary>
        /// Adds the XP worked out for content an old profile already had. The levels reached this
        /// way were earned before, so no level-up rewards are paid for them.
        /// </summary>
        public static void AddExperienceForOldUsers( ExperienceItem item, string reason )
        {
            if ( item == null || item.Value <= 0 )
                return;

            addExperience( item.Value );
            PlayerPrefs.SetInt( LEVEL_UP_SPLASH_PREV_LEVEL_KEY, Level );
            PlayerPrefs.Save();

            if ( Analytics.Instance != null )
                Analytics.Instance.LogEventXPChange( reason, item.Value );
        }

        /// <summary>Sets the total XP and works the level out again from level 1.</summary>
        public static void SetExperience( ExperienceItem item )
        {
            int total = item == null ? 0 : Math.Max( 0, item.Value );
            int oldLevel = Level;

            PlayerPrefs.SetInt( LEVEL_KEY, FIRST_LEVEL );
            Experience = 0;
            ExperienceTotal = 0;
            addExperience( total, false );

            PlayerPrefs.Save();
            if ( Level != oldLevel )
                OnLevelChanged();
        }

        /// <summary>Back to level 1 with no XP.</summary>
        public static void ResetExpAndLvl()
        {
            int oldLevel = Level;
            PlayerPrefs.SetInt( LEVEL_KEY, FIRST_LEVEL );
            Experience = 0;
            ExperienceTotal = 0;
            PlayerPrefs.Save();

            if ( oldLevel != FIRST_LEVEL )
                OnLevelChanged();
        }

        private static void addExperience( int value, bool notify = true )
        {
            int level = Level;
            int experience = Experience + value;
            ExperienceTotal = ExperienceTotal + value;

            // Each level needs LevelsDestinations[level] more XP; a threshold of 0 or less, or
            // a missing entry, stops the climb.
            while ( level < levelsDestinations.Count && levelsDestinations[ level ] > 0 && experience >= levelsDestinations[ level ] )
            {
                experience -= levelsDestinations[ level ];
                level++;
            }

            Experience = experience;
            bool levelChanged = level != Level;
            PlayerPrefs.SetInt( LEVEL_KEY, level );
            PlayerPrefs.Save();

            if ( levelChanged && notify )
                OnLevelChanged();
        }
    }
}
