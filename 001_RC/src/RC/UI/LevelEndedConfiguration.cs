/*
 * Holds the settings the level-ended screen shows (header, hint, results, rewards) together with
 * the rewarded-video offer for it. Each Ad* method checks that a rewarded video is available in
 * its zone; if so it fills adZone, enableAdButton, the button text and
 * onAdRewardedVideoResultSuccess and returns true, otherwise it turns the button off and returns
 * false. The two choosing methods roll a random number to pick between offers and fall back to
 * coins. The static callbacks apply the reward once the video succeeds and mark the level as
 * having used its video.
 */
using UnityEngine;
using RC.SDK.AdNetwork;
using RC.SDK;
using RC.Currency;
using RC.Level;

namespace RC.UI
{
    public class LevelEndedConfiguration
    {
        public SplashLevelEnded.HeaderType headerSprite = SplashLevelEnded.HeaderType.pilotDown;
        public string hintText;
        public double time = -1;
        public string adButtonText;
        public bool enableAdButton;
        public System.Action onAdRewardedVideoResultSuccess;
        public MobMediationManager.ADZones adZone;
        public int distance;
        public bool isDistanceBest;
        public double deltaTime;
        public int coins;
        public int xp;

        /// <summary>
        /// Integer Random.Range excludes the upper bound, so the roll is 1 to 99; if
        /// COINS_TO_CRYSTAL_COEF were 30, 30 of the 99 values would try the crystal offer first. If
        /// that roll fails or no crystal video is available, the coin offer is tried.
        /// </summary>
        public bool AdForCrystalOrCoins(int crystals, MobMediationManager.ADZones zoneCrystals, int coins, MobMediationManager.ADZones zoneCoins)
        {
            int random = UnityEngine.Random.Range(1, 100);
            if (random <= CoreData.COINS_TO_CRYSTAL_COEF)
            {
                if (AdForCrystal(crystals, zoneCrystals))
                    return true;
            }
            if (AdForCoins(coins, zoneCoins))
                return true;
            return false;
        }

        /// <summary>
        /// The refuel offer needs the roll to pass, a nonzero energyRealLimit and the fuelEmpty
        /// state; the coin fallback is skipped in that state, so an empty tank with no refuel offer
        /// returns false.
        /// </summary>
        public bool AdsForRefuelOrCoins(CoreData.GameState gameState, int coins)
        {
            int random = UnityEngine.Random.Range(1, 100);
            if (random <= CoreData.REFUEL_COEF && CoreData.CurrentLevel.energyRealLimit != 0 && gameState == CoreData.GameState.fuelEmpty)
            {
                if (AdForRefuel())
                    return true;
            }
            if (gameState != CoreData.GameState.fuelEmpty && AdForCoins(coins, MobMediationManager.ADZones.failCoins))
                return true;
            return false;
        }

        public bool AdForRefuel()
        {
            if (MobMediationSDK.IsRewardedVideoAvalible(MobMediationManager.ADZones.failRefuel) == false)
            {
                enableAdButton = false;
                return false;
            }
            adZone = MobMediationManager.ADZones.failRefuel;
            enableAdButton = true;
            onAdRewardedVideoResultSuccess = refuel_onAdRewardedVideoResult;
            adButtonText = TextPresets.Get(TextPresets.REFUEL_THE_ROVER);      
            return true;
        }
        /// <summary>
        /// Closes the splash, fills energy up to energyRealLimit, counts the refuel and decrements
        /// totalDeathsByGazoline. From fuelEmpty play resumes; from pilotDown or criticalAltitude
        /// the level-end screen is shown again through GameController.
        /// </summary>
        private static void refuel_onAdRewardedVideoResult()
        {
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("GameModeNormal.makeRefuel : Video for fuel was finished.");
            SplashLevelEnded levelEnded = SplashController.Instance.splashLevelEnded;
            LevelParam levelParam = CoreData.CurrentLevel;
            levelEnded.CloseSplash();
            levelParam.energy = levelParam.energyRealLimit;
            levelParam.countOfRefuel++;
            levelParam.totalDeathsByGazoline--;
            if (CoreData.gameState == CoreData.GameState.fuelEmpty)
            {
                CoreData.gameState = CoreData.GameState.returnToGame;
            }
            else if (CoreData.gameState == CoreData.GameState.pilotDown || CoreData.gameState == CoreData.GameState.criticalAltitude)
            {
                GameController.Instance.StartCoroutine(GameController.Instance.showSplashLevelEnd());
            }
            if (SDK.Analytics.Instance != null)
                SDK.Analytics.Instance.LogEventFinishWatchAd(levelEnded.splashName.ToString(), "rewarded", "refuel", 0);

            // Every reward callback here sets these two flags after applying its reward.
            CoreData.CurrentLevel.alreadyActiveVideo = true;
            GameController.needActiveSplashEnd = false;
        }

        public bool AdForCrystal(int crystals, MobMediationManager.ADZones zone)
        {
            if (MobMediationSDK.IsRewardedVideoAvalible(zone) == false)
            {
                enableAdButton = false;
                return false;
            }
            adZone = zone;
            enableAdButton = true;
            // The lambda captures the crystals amount, so the reward matches the number shown on
            // the button.
            onAdRewardedVideoResultSuccess = () => crystal_onAdRewardedVideoResult(crystals);
            adButtonText = TextPresets.Get(TextPresets.GET_FREE_CRYSTALS) + "\n" + crystals + TextPresets.CRYSTALS;
            return true;
        }
        private static void crystal_onAdRewardedVideoResult(int crystals)
        {
            CurrencyManager.AddMoney(crystals, CurrencyType.CRYSTALS, CurrencyManager.REASON_OF_CHANGE.rewarded_ads);
            if (SDK.Analytics.Instance != null)
                SDK.Analytics.Instance.LogEventFinishWatchAd(SplashController.SplashNames.SplashLevelEnded.ToString(), "rewarded", CurrencyType.CRYSTALS.ToString(), crystals);
            CoreData.CurrentLevel.alreadyActiveVideo = true;
            GameController.needActiveSplashEnd = false;
        }

        public bool AdForCoins(int coins, MobMediationManager.ADZones zone)
        {
            if (MobMediationSDK.IsRewardedVideoAvalible(zone) == false)
            {
                enableAdButton = false;
                return false;
            }
            adZone = zone;
            enableAdButton = true;
            onAdRewardedVideoResultSuccess = () => coins_onAdRewardedVideoResult(coins);
            adButtonText = TextPresets.Get(TextPresets.GET_FREE_COINS) + "\n" + coins + TextPresets.COINS;
            return true;
        }
        private static void coins_onAdRewardedVideoResult(int coins)
        {
            SplashLevelEnded levelEnded = SplashController.Instance.splashLevelEnded;
            // The coins argument only appears in the button text; the amount actually awarded
            // comes from CoreData.GetVideoViewBonus.
            int bonusCoins = CoreData.GetVideoViewBonus(CurrencyType.COINS);
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("GameModeNormal.AdsForRefuelOrCoins_onAdRewardedVideoResult : Awarded " + bonusCoins +
                          " " + levelEnded.name);
            CurrencyManager.AddMoney(bonusCoins, CurrencyType.COINS, CurrencyManager.REASON_OF_CHANGE.rewarded_video_level_end);
            if (SDK.Analytics.Instance != null)
                SDK.Analytics.Instance.LogEventFinishWatchAd(SplashController.SplashNames.SplashLevelEnded.ToString(), "rewarded", CurrencyType.COINS.ToString(), bonusCoins);
            CoreData.CurrentLevel.alreadyActiveVideo = true;
            GameController.needActiveSplashEnd = false;
        }
    }
}
