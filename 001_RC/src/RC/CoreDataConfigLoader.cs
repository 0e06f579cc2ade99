/*
 * Downloads the game configuration, parses it as JSON into a ConfigDataPacket and copies its
 * values into the game's static shop, economy, advertising and game mode settings. LoadParametrs
 * refuses during the listed game states or an unchanged session count, then loadParametrs sends a
 * POST whose callbacks decode the body, call startParsingConfig and raise LoadingCompleted.
 * StartParsingConfig feeds JSON in directly. startParsingConfig skips a packet whose hash matches
 * the last applied one, then applyingConfig runs every section writer in a fixed order. The static
 * _configWasLoaded flag blocks repeated downloads until a refused call, an error or
 * SetConfigNotLoaded clears it.
 */
using Newtonsoft.Json;
using RC.Crypt;
using RC.DataItem;
using RC.MiniGame;
using RC.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RC {
	public class CoreDataConfigLoader {
        /// <summary>
        /// Both events start as empty lambdas, so Invoke needs no null check when nothing has
        /// subscribed. LoadingStarted fires just before a download begins; LoadingCompleted carries
        /// whether the downloaded config was applied, and is false on any download error.
        /// </summary>
        public static Action LoadingStarted = () => {};
        public static Action<bool> LoadingCompleted = (success) => {};

		public const string DEFAULT_CONFIG_LINK = @"https://config.example/game_config_v2.cfg";
		/// <summary>
		/// Key handed to CryptUtils.DecryptString when turning the response bytes into the JSON
		/// text.
		/// </summary>
		public const ulong DEFAULT_XOR_KEY = 3735928559;

		/// <summary>
		/// Set true once a response arrives without error, whether or not it was applied; the first
		/// two refusals in LoadParametrs, every download error and SetConfigNotLoaded set it back
		/// to false.
		/// </summary>
		private static bool _configWasLoaded = false;
		public static bool ConfigWasLoaded{ get{ return _configWasLoaded; } }

		/// <summary>
		/// Session count seen at the last accepted LoadParametrs call; it starts at 0, so the first
		/// call with a stored count other than 0 goes ahead.
		/// </summary>
		private static int currentSessionCounter = 0;
		
		/// <summary>
		/// Public wrapper for applying a JSON string without downloading; forceLoad applies it even
		/// when its hash equals the last applied one.
		/// </summary>
		public static bool StartParsingConfig(string configJson, bool forceLoad = false){
			return startParsingConfig(configJson , forceLoad);
		}

		/// <summary>
		/// Clears the loaded flag so the next allowed LoadParametrs call downloads again.
		/// </summary>
		public static void SetConfigNotLoaded() {
			_configWasLoaded = false;
		}

		/// <summary>
		/// Starts a download only when three checks pass, in order: the game is not in one of the
		/// listed states, the stored session count has changed, and no config has been loaded yet.
		/// The first two refusals reset _configWasLoaded, so being refused does not block a later
		/// call.
		/// </summary>
		public static void LoadParametrs() {
			if (SplashDevMenu.isLogDebugInfo) {
				Debug.Log ("CoreDataConfigLoader.LoadParametrs : Start LoadParametrs");
			}

			if (CoreData.gameState == CoreData.GameState.criticalAltitude ||
				CoreData.gameState == CoreData.GameState.finish ||
				CoreData.gameState == CoreData.GameState.fuelEmpty ||
				CoreData.gameState == CoreData.GameState.gameRuning ||
				CoreData.gameState == CoreData.GameState.pause ||
				CoreData.gameState == CoreData.GameState.pilotDown ||
				CoreData.gameState == CoreData.GameState.restart ||
				CoreData.gameState == CoreData.GameState.restartFromCheckpoint ||
				CoreData.gameState == CoreData.GameState.returnToGame ||
				CoreData.gameState == CoreData.GameState.timeIsOwer ||
				CoreData.gameState == CoreData.GameState.carBuild ||
				CoreData.gameState == CoreData.GameState.startGame) 
			{
				if (SplashDevMenu.isLogDebugInfo) {
					Debug.Log ("CoreDataConfigLoader.LoadParametrs : profileCheck CoreData.gameState:" + CoreData.gameState + " not loading new param!");
				}
				_configWasLoaded = false;
				return;
			}

			// The session check runs only when the key exists; without it every call reaches the
			// loaded-flag test. Example: counter 0, stored 3, so the counter becomes 3 and loading
			// continues; a second call in the same session sees 3 equal 3 and is refused.
			if (PlayerPrefs.HasKey ("Analytics.sessionCount")) {
				if (currentSessionCounter == PlayerPrefs.GetInt("Analytics.sessionCount", 1)) {
					if (SplashDevMenu.isLogDebugInfo) {
						Debug.Log ("CoreDataConfigLoader.LoadParametrs : CoreDataConfigLoader.LoadParametrs not load currentSessionCounter equals oldSession: " + currentSessionCounter);
					}
					_configWasLoaded = false;
					return;
				} else {
					currentSessionCounter = PlayerPrefs.GetInt("Analytics.sessionCount", 1);
				}
			}

			// currentSessionCounter was already updated above even when this branch skips the
			// download, so a later call in the same session is still refused by the session check.
			if (!ConfigWasLoaded) {
				LoadingStarted.Invoke ();
				loadParametrs ();
			} else {
				if (SplashDevMenu.isLogDebugInfo) {
					Debug.Log ("CoreDataConfigLoader.LoadParametrs : Config already loaded");
				}
			}
		}

		/// <summary>
		/// Returns true only after applyingConfig finishes. Returns false when deserializing gives
		/// null, when the hash matches the stored one and forceLoad is false, or when anything
		/// throws.
		/// </summary>
		private static bool startParsingConfig(string configJson, bool forceLoad = false) {
            try {
                JsonSerializerSettings jsonSettings = new JsonSerializerSettings();
                // Null JSON values are ignored, so they leave the packet's fields at whatever
                // defaults ConfigDataPacket gives them.
                jsonSettings.NullValueHandling = NullValueHandling.Ignore;

                ConfigDataPacket parseData = JsonConvert.DeserializeObject<ConfigDataPacket> (configJson, jsonSettings);
                if (parseData == null) {
                    Debug.LogWarning("CoreDataConfigLoader.startParsingConfig : Error parsing config <" + configJson + ">");
                    return false;
                }
                // The raw JSON is stored before the hash check, so it is saved even when the
                // packet turns out to be unchanged and is not applied.
                SaveTorralioParam (configJson);

                // An empty hash skips the comparison and always applies. Example: stored "a1",
                // incoming "a1" returns false unless forceLoad is set; incoming "b2" stores "b2"
                // and the packet is applied.
                if (!parseData.hash.Equals(string.Empty)) {
                    string newConfHash = parseData.hash;
                    string oldConfHash = PlayerPrefs.GetString ("OldConfHash", string.Empty);
                    if (!newConfHash.Equals (oldConfHash) || forceLoad) {
                        // The new hash is stored before applyingConfig runs, so if applying
                        // throws, the same packet will later count as not new.
                        PlayerPrefs.SetString ("OldConfHash", newConfHash);
                        if (SplashDevMenu.isLogDebugInfo) {
                            Debug.Log ("CoreDataConfigLoader.startParsingConfig : ConfigParser: New data was actual;");
                        }
                    } else {
                        if (SplashDevMenu.isLogDebugInfo) {
                            Debug.Log ("CoreDataConfigLoader.startParsingConfig : ConfigParser: New data not actual;");
                        }
                        return false;
                    }
                }

                applyingConfig (parseData);
            } catch(Exception e) {
                Debug.LogError (e.Message);
                return false; 
            }
            return true;
		}

		/// <summary>
		/// Only registers the two handlers; the result arrives later through wwwResponseCallback or
		/// wwwResponseErrorCallback, and LoadingStarted has already fired in LoadParametrs.
		/// </summary>
		private static void loadParametrs() {
			if (SplashDevMenu.isLogDebugInfo) {
				Debug.Log ("CoreDataConfigLoader.loadParametrs : Start loading config from server: " + DEFAULT_CONFIG_LINK);
			}
			WWWPost post = WWWManager.Instance.NewPOSTRequest (DEFAULT_CONFIG_LINK);
			post.WWWResponse += wwwResponseCallback;
			post.WWWResponseWithError += wwwResponseErrorCallback;
		}

        private static void SaveTorralioParam(string configJson)
        {
            // Overwrites the single stored copy under torralioJsonParam with the latest parsed
            // config text.
            PlayerPrefs.SetString("torralioJsonParam", configJson);
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("CoreDataConfigLoader.SaveTorralioParam : ConfigParser: SaveTorralioParam complete.");
        }


        private static void wwwResponseCallback(WWWPost post, WWW www, Dictionary<string, string> specialData) {
			// Both handlers are removed first so neither runs again for this post.
			post.WWWResponse -= wwwResponseCallback;
			post.WWWResponseWithError -= wwwResponseErrorCallback;
			if (SplashDevMenu.isLogDebugInfo) {
				Debug.Log ("CoreDataConfigLoader.wwwResponseCallBack : Config server callback");
			}

			bool configWasApply = false;
			// A response with an empty error counts as success: the body goes through
			// CryptUtils.DecryptString, then startParsingConfig with forceLoad false, so an
			// unchanged hash yields configWasApply false.
			if (string.IsNullOrEmpty (www.error)) {
				string jsonStr = CryptUtils.DecryptString (www.bytes, DEFAULT_XOR_KEY);
				if (SplashDevMenu.isLogDebugInfo) {
					Debug.Log ("CoreDataConfigLoader.wwwResponseCallback parsing config from prefs: " + jsonStr);
				}

				configWasApply = startParsingConfig (jsonStr);
				// Marked loaded even if parsing failed or the hash was unchanged, so LoadParametrs
				// will not download again until the flag is cleared.
				_configWasLoaded = true;

                LoadingCompleted.Invoke(configWasApply);
                if (SplashDevMenu.isLogDebugInfo) {
					Debug.Log ("CoreDataConfigLoader.wwwResponseCallBack : ConfigWasApply: " + configWasApply);
				}

				// Arms the GlobalTimeCounter alarm named CanLoadedNewConfig with the arguments 120
				// and false, only after a successful response.
				GlobalTimeCounter.AddNewAlarm ("CanLoadedNewConfig", 120, false);
			} else {
				// configWasApply is still false here, so listeners always get false for a failed
				// download.
				_configWasLoaded = false;
				LoadingCompleted.Invoke(configWasApply);
				Debug.LogWarning ("CoreDataConfigLoader.wwwResponseCallBack : Loader: Error when downloading config " + www.error);
			}
		}

		/// <summary>
		/// Same cleanup as the success handler's error branch: unhook both handlers, clear the
		/// loaded flag and report false.
		/// </summary>
		private static void wwwResponseErrorCallback(WWWPost post, WWW www, Dictionary<string, string> specialData) {
			post.WWWResponse -= wwwResponseCallback;
			post.WWWResponseWithError -= wwwResponseErrorCallback;
			_configWasLoaded = false;
            LoadingCompleted.Invoke(false);
            Debug.LogWarning("CoreDataConfigLoader.wwwResponseErrorCallback : Error when downloading config; " + www.error);
		}

		/// <summary>
		/// Runs each section writer in this fixed order with no rollback, so an exception in a
		/// later section, for example a short roulette sector list, leaves the earlier sections
		/// applied and reaches the catch in startParsingConfig.
		/// </summary>
		private static void applyingConfig(ConfigDataPacket configPacket) {
			applyPartsConfig (ref configPacket);
			applyEquipmentsConfig (ref configPacket);
			applyPlanetsConfig (ref configPacket);
			applyLotteryConfig (ref configPacket.Lottery);
			applyExpConfig (ref configPacket);
			applyGarageSlotConfig (ref configPacket);
			applyRouletteConfig (ref configPacket.Roulette);
			applyChallangesConfig (ref configPacket);

			applyMoneyIAP (ref configPacket.MoneyIAP);
			applyAdvertising (ref configPacket.Advertising);
			applyIngameCoeff (ref configPacket.IngameCoeff);
			applyIngameParam (ref configPacket.IngameParam);
			applyDailyChallangeConfig (ref configPacket.DailyChallange);
		}

		/// <summary>
		/// Only parts already present in CoreDataShop.AllParts are updated, in place; config
		/// entries for unknown part types are skipped and parts missing from the config keep their
		/// current values. Both price lists are rebuilt from the config through toCurrencyItem.
		/// </summary>
		private static void applyPartsConfig(ref ConfigDataPacket configPacket) {
			foreach (ConfigDataPacket.PartConfigData item in configPacket.Parts) {
				if (!CoreDataShop.AllParts.ContainsKey (item.partType)) {
					if (SplashDevMenu.isLogDebugInfo) {
						Debug.Log ("CoreDataConfigLoader.applyPartsConfig : config not apply for part " + item.partType.ToString());
					}
					continue;
				}

				CoreDataShop.AllParts [item.partType].AllPartsPropertiesInfo = item.properties;
				CoreDataShop.AllParts [item.partType].InShopPosition = item.inShopPosition;
				CoreDataShop.AllParts [item.partType].PartOfEvent = item.partOfEvent;
				CoreDataShop.AllParts [item.partType].CurrencyPrices =  item.currencyPrices.ConvertAll<RC.Currency.CurrencyItem>( price => {
					return price.toCurrencyItem();
				});
				CoreDataShop.AllParts [item.partType].UpgradeCurrencyPrices =  item.upgradeCurrencyPrices.ConvertAll<RC.Currency.CurrencyItem>( price => {
					return price.toCurrencyItem();
				});
			}
		}

		/// <summary>
		/// Same pattern keyed by id: unknown ids are skipped, the rest get their price, event flag
		/// and shop position.
		/// </summary>
		private static void applyEquipmentsConfig(ref ConfigDataPacket configPacket) {
			foreach (ConfigDataPacket.EquipmentConfigData item in configPacket.Equipments) {
				if (!CoreDataShop.AllEquipComplect.ContainsKey (item.id)) {
					if (SplashDevMenu.isLogDebugInfo) {
						Debug.Log ("CoreDataConfigLoader.applyEquipmentsConfig : config not apply for equipment " + item.equipmentName);
					}
					continue;
				}

				CoreDataShop.AllEquipComplect [item.id].CurrencyPrice = item.currencyPrice.toCurrencyItem ();
				CoreDataShop.AllEquipComplect [item.id].EquipmentOfEvent = item.equipmentOfEvent;
				CoreDataShop.AllEquipComplect [item.id].InShopPosition = item.inShopPosition;
			}
		}

		/// <summary>
		/// Updates only levels already in CoreDataShop.AllLevelsInfo, keyed by levelName;
		/// excludeParts is copied into a new array.
		/// </summary>
		private static void applyPlanetsConfig(ref ConfigDataPacket configPacket) {
			foreach (ConfigDataPacket.PlanetConfigData item in configPacket.Planets) {
				if (!CoreDataShop.AllLevelsInfo.ContainsKey (item.levelName)) {
					if (SplashDevMenu.isLogDebugInfo) {
						Debug.Log ("CoreDataConfigLoader.applyPlanetsConfig : config not apply for level " + item.levelName.ToString());
					}
					continue;
				}

				CoreDataShop.AllLevelsInfo [item.levelName].AwardForFirstComplete = item.awardFirstComplete.toCurrencyItem();
				CoreDataShop.AllLevelsInfo [item.levelName].AwardForComplete = item.awardOtherComplete.toCurrencyItem();
				CoreDataShop.AllLevelsInfo [item.levelName].ExcludeParts = item.excludeParts.ToArray();
				CoreDataShop.AllLevelsInfo [item.levelName].ExpCoeff = item.expCoeff;
				CoreDataShop.AllLevelsInfo [item.levelName].GravityForce = item.gravity;
				CoreDataShop.AllLevelsInfo [item.levelName].LevelPositionInMenu = item.position;
				CoreDataShop.AllLevelsInfo [item.levelName].UserLevelUnlocked = item.userLevelUnlocked;
			}
		}

		private static void applyLotteryConfig(ref ConfigDataPacket.LotteryConfigData configPacket) {
			// Rebuilds the pool array with one entry per config pool, each given its number,
			// converted prizes and prize count.
			LotteryPoolData.LotteryPoolValues = new LotteryPool[configPacket.pools.Count];
			for (int i = 0; i < configPacket.pools.Count; i++) {
				LotteryPoolData.LotteryPoolValues [i] = new LotteryPool (
					configPacket.pools [i].poolNumber,
					configPacket.pools [i].prizes.ConvertAll<LotteryPrize> (item => {
						return item.toLotteryPrize ();
					}), configPacket.pools [i].prizes.Count);
			}

			// The three dictionaries are cleared and refilled, so entries absent from this config
			// vanish; a repeated id keeps the value of its last occurrence.
			LotteryPoolData.RarePrizes.Clear ();
			foreach (ConfigDataPacket.LotteryItemsConfigData item in configPacket.itemsRare) {
				if (!LotteryPoolData.RarePrizes.ContainsKey (item.id)) {
					LotteryPoolData.RarePrizes.Add (item.id, item.type);
				} else {
					LotteryPoolData.RarePrizes [item.id] = item.type;
				}
			}

			LotteryPoolData.CommonPrizes.Clear ();
			foreach (ConfigDataPacket.LotteryItemsConfigData item in configPacket.itemsCommon) {
				if (!LotteryPoolData.CommonPrizes.ContainsKey (item.id)) {
					LotteryPoolData.CommonPrizes.Add (item.id, item.type);
				} else {
					LotteryPoolData.CommonPrizes [item.id] = item.type;
				}
			}

			LotteryPoolData.FakePrizeProb.Clear ();
			foreach (ConfigDataPacket.LotteryFakePrizeConfigData item in configPacket.fakePrizeProb) {
				if (!LotteryPoolData.FakePrizeProb.ContainsKey (item.prize_id)) {
					LotteryPoolData.FakePrizeProb.Add (item.prize_id, item.prob);
				} else {
					LotteryPoolData.FakePrizeProb [item.prize_id] = item.prob;
				}
			}
		}

		private static void applyChallangesConfig(ref ConfigDataPacket configPacket) {
			// The tier array is recreated with one slot per challenge entry before
			// SetLevelToUnlockTier fills it by each entry's tierNumber; only the count of each
			// reward is passed on.
			GameModeChallenges.LevelToUnlockTier = new int[configPacket.Challenges.Count ];
			foreach (ConfigDataPacket.ChallengeConfigData item in configPacket.Challenges) {
				GameModeChallenges.SetLevelToUnlockTier (item.tierNumber, item.userLevelUnlocked);
				CoreData.GameModes.Moon.ChallengeData.SetRewardOfTier (item.tierNumber, item.reward.count);
			}
		}

		private static void applyRouletteConfig(ref ConfigDataPacket.RouletteConfigData configPacket) {
			// Always takes exactly the first 16 sectors; a config with fewer than 16 throws, which
			// startParsingConfig catches.
			Sectors.SectorProbabilities = new float[16];
			Sectors.SectorValues = new int[16];

			for (int i = 0; i < 16; i++) {
				Sectors.SectorProbabilities [i] = configPacket.sectors [i].prob;
				Sectors.SectorValues [i] = configPacket.sectors [i].reward;
			}

			TimerPresets.SpinsTimes.Clear ();
			for (int i = 0; i < configPacket.spinHours.Count; i++) {
				// Each spin hour becomes a time on one fixed day, so only the hour matters; an
				// hour outside 0 to 23 makes the DateTime constructor throw.
				DateTime date = new DateTime (2000, 1, 1, configPacket.spinHours [i], 0, 0);
				if (date != new DateTime (0)) {
					TimerPresets.SpinsTimes.Add (date);
				}
			}
		}

		/// <summary>
		/// Only slot ids 1, 2 and 3 set a price, using the count of the currency price; other ids
		/// are logged and ignored, and a repeated id ends with its last value.
		/// </summary>
		private static void applyGarageSlotConfig(ref ConfigDataPacket configPacket) {
			foreach (ConfigDataPacket.GarageSlotConfigData item in configPacket.Garage) {
				switch (item.id) {
				case 1:
					GarageController.GarageSlot1Price = item.currencyPrice.count;
					break;
				case 2:
					GarageController.GarageSlot2Price = item.currencyPrice.count;
					break;
				case 3:
					GarageController.GarageSlot3Price = item.currencyPrice.count;
					break;
				default:
					if (SplashDevMenu.isLogDebugInfo) {
						Debug.Log ("CoreDataConfigLoader.applyGarageSlotConfig : config not apply for slot " + item.id.ToString());
					}
					break;
				}
			}
		}

		/// <summary>
		/// Builds two parallel lists in config order, so index i of LevelsDestinations and
		/// RewardForLevel describes the same entry; both lists are replaced wholesale.
		/// </summary>
		private static void applyExpConfig(ref ConfigDataPacket configPacket) {
			List<int> experienceToLevel = new List<int> ();
			List<RC.Currency.CurrencyItem> levelRewards = new List<RC.Currency.CurrencyItem> ();

			foreach (ConfigDataPacket.ExperienceConfigData item in configPacket.Experience) {
				experienceToLevel.Add (item.experienceToLevel);
				levelRewards.Add (item.reward.toCurrencyItem());
			}

			ExperienceManager.RewardForLevel = levelRewards;
			ExperienceManager.LevelsDestinations = experienceToLevel;
		}

		private static void applyMoneyIAP(ref ConfigDataPacket.IAPConfigData configPacket) {
			// Each of the five crystal purchases gets its currency from crystals1 to crystals5 in
			// turn.
			CoreDataShop.Purchases[CoreDataShop.PurchaseType.CRYSTAL_PACK].GameCurrency = configPacket.crystals1.toCurrencyItem ();
			CoreDataShop.Purchases [CoreDataShop.PurchaseType.CRYSTAL_SACK].GameCurrency = configPacket.crystals2.toCurrencyItem ();
			CoreDataShop.Purchases [CoreDataShop.PurchaseType.CRYSTAL_BAG].GameCurrency = configPacket.crystals3.toCurrencyItem ();
			CoreDataShop.Purchases [CoreDataShop.PurchaseType.CRYSTAL_TRUCK].GameCurrency = configPacket.crystals4.toCurrencyItem ();
			CoreDataShop.Purchases [CoreDataShop.PurchaseType.CRYSTAL_MOUNTAIN].GameCurrency = configPacket.crystals5.toCurrencyItem ();

			// mostPopularIAP counts from 1: 1 selects CRYSTAL_PACK and 3 selects the enum value
			// two past it, so the result relies on the crystal purchase values following one
			// another.
			CoreDataShop.MostPopularCointPack = (CoreDataShop.PurchaseType)((int)CoreDataShop.PurchaseType.CRYSTAL_PACK + configPacket.mostPopularIAP - 1);
		}

		/// <summary>
		/// Copies the ad timing values and, for each of three ad networks, an overall, interstitial
		/// and rewarded enable flag plus a mediation ratio.
		/// </summary>
		private static void applyAdvertising(ref ConfigDataPacket.AdvertisingConfigData configPacket) {
			CoreDataSocial.AdBeforeStartsIteration = configPacket.ad_before_starts;
			CoreDataSocial.AdBeforeHours = configPacket.ad_before_hours;

			CoreDataSocial.AdTimer = configPacket.ad_timer;
			CoreDataSocial.AdWarmup = configPacket.ad_warmup;
			CoreDataSocial.AdOfferWhen = configPacket.ad_offer_when;

			CoreDataSocial.AdApplovinEnabled = configPacket.ad_applovin_enabled;
			CoreDataSocial.AdUnityAdsEnabled = configPacket.ad_unityads_enabled;
			CoreDataSocial.AdSupersonicEnabled = configPacket.ad_supersonic_enabled;
			
			CoreDataSocial.AdApplovinInterstitialEnabled = configPacket.ad_applovin_interstitial_enabled;
			CoreDataSocial.AdUnityAdsInterstitialEnabled = configPacket.ad_unityads_interstitial_enabled;
			CoreDataSocial.AdSupersonicInterstitialEnabled = configPacket.ad_supersonic_interstitial_enabled;

			CoreDataSocial.AdApplovinRewardedEnabled = configPacket.ad_applovin_rewarded_enabled;
			CoreDataSocial.AdUnityAdsRewardedEnabled = configPacket.ad_unityads_rewarded_enabled;
			CoreDataSocial.AdSupersonicRewardedEnabled = configPacket.ad_supersonic_rewarded_enabled;

			CoreDataSocial.ad_mediate_applovin_ratio = configPacket.ad_mediate_applovin_ratio;
			CoreDataSocial.ad_mediate_unityads_ratio = configPacket.ad_mediate_unityads_ratio;
			CoreDataSocial.ad_mediate_supersonic_ratio = configPacket.ad_mediate_supersonic_ratio;
		}

		/// <summary>
		/// Copies coin, experience, refuel and crystal coefficients, the free roulette spin limit
		/// and the run count before the rate dialog into their static holders.
		/// </summary>
		private static void applyIngameCoeff(ref ConfigDataPacket.IngameCoeffConfigData configPacket) {
			CoreDataSocial.GameCoinsRewardvideoCoef = configPacket.game_coins_rewardvideo_coef;

			CoreDataShop.CountOfCoinsPerTime = configPacket.game_airtime_bonus;
			CoreData.GAME_COINS_FOR_VIDEO = configPacket.game_coins_for_video;
			CoreData.GAME_COINS_FOR_VIDEO_ADD = configPacket.game_coins_for_videoadd;
			CoreData.GAME_COINS_FOR_VIDEO_CAP = configPacket.game_coins_for_videocap;
			CoreDataShop.CoinsInDropBox = configPacket.game_coins_in_box;
			CoreDataLoader.coinsStartingBalance = configPacket.game_coins_starting_balance;

			CoreData.COINS_XP_COEF = configPacket.game_coins_xp_coef;
			CoreData.REFUEL_COEF = configPacket.game_refuel_coef;
			CoreData.CRYSTAL_COINS_COEF = configPacket.game_crystal_coins_coef;

			MiniGames.MaxCountOfSpins = configPacket.game_roulette_max_free_spins;
			CoreData.RATE_ME_COUNT = configPacket.game_runs_before_rateme_dialog;
			ChallengeData.CHALLANGE_XP_COEF = configPacket.game_challenge_xp_coef;
		}

		/// <summary>
		/// Feature switches; the sync and tournament values come from the android-specific fields.
		/// </summary>
		private static void applyIngameParam(ref ConfigDataPacket.IngameParamConfigData configPacket) {
			CoreDataOptions.lotteryEnabled = configPacket.lottery_enabled;
			CoreDataOptions.EveryplayIsEnable = configPacket.everyplay_enabled;
			CoreDataOptions.noADSTextEnabled = configPacket.noads_text_enabled;
			SyncManager.IsSyncEnabled = configPacket.sync_enabled_android;
			GameModeTournament.IsEnable = configPacket.tournament_enable_android;
		}

		/// <summary>
		/// Daily challenge values: experience coefficient, crystal reward, life pricing, the moon
		/// mode's maximum attempts and the life spawn time taken from dc_life_spawntime_seconds.
		/// </summary>
		private static void applyDailyChallangeConfig(ref ConfigDataPacket.DailyChallangeConfigData configPacket) {
			ChallengeData.DC_XP_COEF = configPacket.dc_xp_coef;
			ChallengeData.REWARD_DAILY_CHALLENGE_CRYSTALS = configPacket.dc_reward;

			ChallengeData.LIFE_PRICEADD = configPacket.dc_life_priceadd;
			ChallengeData.LIFE_PRICE = configPacket.dc_life_price;

			CoreData.GameModes.Moon.Data.MaxAttempts = configPacket.dc_maxlives;
			TimerPresets.Life_spawntime = configPacket.dc_life_spawntime_seconds;
		}
	}
}
