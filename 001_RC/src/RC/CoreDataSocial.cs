using System.Collections.Generic;
using RC.DataItem;
using UnityEngine;

namespace RC
{
    /// <summary>
    /// Social and advertising state: the ad settings of the remote config
    /// (CoreDataConfigLoader.applyAdvertising / applyIngameParam), the tournament and planet
    /// boards filled by the server sync, achievements, offer counters and the ticker text.
    /// Until the config arrives every ad network is off and every setting is 0.
    /// </summary>
    public static class CoreDataSocial
    {
        public enum Achievements
        {
            VisitToNeighbors,
            ShortMonth,
            Hercules,
            ViewFromAbove
        }

        /// <summary>Earth's neighbours: completing all of them gives the VisitToNeighbors achievement.</summary>
        public static readonly Level.Level.LevelName[] Levels_VisitToNeighbors = new Level.Level.LevelName[]
        {
            Level.Level.LevelName.Venus,
            Level.Level.LevelName.Moon,
            Level.Level.LevelName.Mars
        };

        #region Advertising (config)

        /// <summary>No ads while the game was started at most this many times...</summary>
        public static int AdBeforeStartsIteration;
        /// <summary>...and was installed less than this many hours ago.</summary>
        public static int AdBeforeHours;
        /// <summary>Seconds of the "AdTimer" cool-down after an ad.</summary>
        public static int AdTimer;
        /// <summary>Seconds of the "AdWarmup" alarm before the first ad.</summary>
        public static int AdWarmup;
        /// <summary>The ad offer comes every this many times (counted by AdOfferWhenIterator).</summary>
        public static int AdOfferWhen;
        public static int AdOfferWhenIterator;

        public static bool AdApplovinEnabled;
        public static bool AdUnityAdsEnabled;
        public static bool AdSupersonicEnabled;

        public static bool AdApplovinInterstitialEnabled;
        public static bool AdUnityAdsInterstitialEnabled;
        public static bool AdSupersonicInterstitialEnabled;

        public static bool AdApplovinRewardedEnabled;
        public static bool AdUnityAdsRewardedEnabled;
        public static bool AdSupersonicRewardedEnabled;

        /// <summary>Weights of the networks in the ad mediation.</summary>
        public static int ad_mediate_applovin_ratio;
        public static int ad_mediate_unityads_ratio;
        public static int ad_mediate_supersonic_ratio;

        /// <summary>Share of the level's coins given for a rewarded video.</summary>
        public static float GameCoinsRewardvideoCoef;

        #endregion

        /// <summary>Text of the news ticker, sent by the server.</summary>
        public static string TickerData = string.Empty;

        private const string BIGFOOT_OFFER_ITERATOR_KEY = "BigFootOfferIterator";

        /// <summary>Counts the game starts for the bigfoot offer; kept in PlayerPrefs.</summary>
        public static int BigFootOfferIterator
        {
            get
            {
                return PlayerPrefs.GetInt( BIGFOOT_OFFER_ITERATOR_KEY, 0 );
            }
            set
            {
                PlayerPrefs.SetInt( BIGFOOT_OFFER_ITERATOR_KEY, value );
            }
        }

        /// <summary>The daily tournament.</summary>
        public static class Tournament
        {
            /// <summary>Id of the GlobalTimeCounter alarm that runs until the tournament ends.</summary>
            public const string LeftTime = "TournamentLeftTime";

            private const string OLD_RECORD_KEY = "TournamentOldRecord";
            private const string OLD_SEED_KEY = "TournamentOldSeed";

            /// <summary>The current tournament as the server sent it (Seed -1 until then).</summary>
            public static TournamentData tournamentData = new TournamentData();

            /// <summary>The player's best result in the tournament of OldSeed; kept in PlayerPrefs.</summary>
            public static int OldRecord
            {
                get
                {
                    return PlayerPrefs.GetInt( OLD_RECORD_KEY, 0 );
                }
                set
                {
                    PlayerPrefs.SetInt( OLD_RECORD_KEY, value );
                    PlayerPrefs.Save();
                }
            }

            /// <summary>Seed of the tournament OldRecord belongs to; kept in PlayerPrefs.</summary>
            public static int OldSeed
            {
                get
                {
                    return PlayerPrefs.GetInt( OLD_SEED_KEY, 0 );
                }
                set
                {
                    PlayerPrefs.SetInt( OLD_SEED_KEY, value );
                    PlayerPrefs.Save();
                }
            }
        }

        /// <summary>The boards of the planets, by planet, as the server sent them.</summary>
        public static class PlanetsLeaderboard
        {
            public static Dictionary<Level.Level.LevelName, LeaderboardData> AllPlanetsBoard = new Dictionary<Level.Level.LevelName, LeaderboardData>();
        }
    }
}
