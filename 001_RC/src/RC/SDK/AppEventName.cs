/*
 * Holds the fixed event-name strings for analytics calls, one public const per event, each a
 * lowercase snake_case value, and all thirty values are distinct. C# copies a const value into the
 * code that uses it, so a changed value reaches other assemblies only once they are rebuilt. Two
 * constants sharing a value would log as one event.
 */
namespace RC.SDK
{
    /// <summary>Names of the analytics events (Analytics.LogEvent).</summary>
    public static class AppEventName
    {
        /// <summary>
        /// The constants run in ordinal order of their names, which a new one can keep.
        /// </summary>
        public const string EventAchievement = "achievement";
        public const string EventApplyNewSyncData = "apply_new_sync_data";
        public const string EventAppsFlyer = "apps_flyer";
        public const string EventBalanceCandies = "balance_candies";
        public const string EventBalanceChange = "balance_change";
        public const string EventBalanceTicketChange = "balance_ticket_change";
        public const string EventBalanceTokensChange = "balance_tokens_change";
        public const string EventBuyGarageSlot = "buy_garage_slot";
        public const string EventBuyIAP = "buy_iap";
        public const string EventBuyUpgradeItem = "buy_upgrade_item";
        public const string EventCheckpointUse = "checkpoint_use";
        public const string EventChestOpen = "chest_open";
        /// <summary>
        /// Each finish_ name has a start_ partner with the same suffix: challenge, level,
        /// tournament and watch_ad.
        /// </summary>
        public const string EventFinishChallenge = "finish_challenge";
        public const string EventFinishLevel = "finish_level";
        public const string EventFinishTournament = "finish_tournament";
        public const string EventFinishWatchAd = "finish_watch_ad";
        public const string EventInstall = "install";
        public const string EventNotification = "notification";
        public const string EventOpenSomeWindow = "open_some_window";
        public const string EventStartChallenge = "start_challenge";
        public const string EventStartLevel = "start_level";
        public const string EventStartTournament = "start_tournament";
        public const string EventStartWatchAd = "start_watch_ad";
        public const string EventUseGarage = "use_garage";
        public const string EventUseSpin = "use_spin";
        public const string EventUseTiket = "use_tiket";
        public const string EventUserChangeProfile = "user_change_profile";
        public const string EventUserInfo = "user_info";
        public const string EventWatchReplay = "watch_replay";
        public const string EventXPChange = "xp_change";
    }
}
