/*
 * Describes the shape of a JSON configuration document and maps it onto nested C# classes with
 * Newtonsoft.Json attributes, so one deserialization call fills a whole ConfigDataPacket tree.
 * Every mapped member is marked Required.Always, so a missing or null key anywhere in the document
 * makes deserialization throw instead of leaving a default in place, while an empty array or zero
 * still passes. Enum fields marked with StringEnumConverter are written as member names rather
 * than numbers. Beyond holding data, the only behaviour is two small conversion methods that turn
 * a currency entry into a CurrencyItem and a lottery prize entry into a LotteryPrize.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using RC.Level;
using RC.MiniGame;
using RC.Currency;
using Newtonsoft.Json.Converters;

namespace RC.DataItem
{
    /// <summary>
    /// Root object of the document; the nested classes are plain containers with public fields, and
    /// the root fields at the end of the class tie each top-level JSON key to one of them.
    /// </summary>
    public class ConfigDataPacket
    {
        /// <summary>
        /// One amount of one currency, reused wherever the document gives a price or reward: part
        /// and equipment prices, planet awards, challenge and level rewards, garage slots and
        /// in-app purchase packs.
        /// </summary>
        public class CurrencyConfigItem
        {
            /// <summary>
            /// StringEnumConverter writes this field as the CurrencyType member name, and the JSON
            /// is read back through the same converter.
            /// </summary>
            [JsonProperty (PropertyName = "currency", Required = Required.Always)]
            [JsonConverter(typeof(StringEnumConverter))]
            public CurrencyType type;
            [JsonProperty (PropertyName = "count", Required = Required.Always)]
            public int count;

            /// <summary>
            /// Creates a new CurrencyItem on each call, passing count first and type second; for
            /// example an entry with count 50 yields a CurrencyItem built from (50, type). Only the
            /// two values are passed, so later changes to this entry's fields do not alter items
            /// already built.
            /// </summary>
            public CurrencyItem toCurrencyItem()
            {
                return new CurrencyItem(count, type);
            }
        }

        /// <summary>
        /// One purchasable part: its type and id, a float position used for shop ordering, the
        /// special event it belongs to, and separate lists of buy and upgrade prices.
        /// </summary>
        public class PartConfigData
        {
            [JsonProperty (PropertyName = "type", Required = Required.Always)]
            [JsonConverter(typeof(StringEnumConverter))]
            public RC.CoreDataShop.PartType partType;
            [JsonProperty (PropertyName = "id", Required = Required.Always)]
            public int id;
            [JsonProperty (PropertyName = "inshop_position", Required = Required.Always)]
            public float inShopPosition;
            [JsonProperty (PropertyName = "part_of_event", Required = Required.Always)]
            [JsonConverter(typeof(StringEnumConverter))]
            public RC.CoreDataShop.GameSpecialEvents partOfEvent;
            /// <summary>
            /// Here buy_prices must be a JSON array, while EquipmentConfigData and
            /// GarageSlotConfigData map the same key to a single object; an empty array passes the
            /// Required.Always check, only a missing key or null fails.
            /// </summary>
            [JsonProperty (PropertyName = "buy_prices", Required = Required.Always)]
            public List<CurrencyConfigItem> currencyPrices;
            [JsonProperty (PropertyName = "upgrade_prices", Required = Required.Always)]
            public List<CurrencyConfigItem> upgradeCurrencyPrices;
            /// <summary>
            /// The initializer matters only for instances built in code; a deserialized part must
            /// supply this key, and an empty array is accepted.
            /// </summary>
            [JsonProperty (PropertyName = "properties", Required = Required.Always)]
            public List<PartPropertyInfo> properties = new List<PartPropertyInfo>();
        }

        /// <summary>
        /// One equipment item with a free-text name, an id, a float shop position, the event it
        /// belongs to and a single price.
        /// </summary>
        public class EquipmentConfigData
        {
            [JsonProperty (PropertyName = "name", Required = Required.Always)]
            public string equipmentName;
            [JsonProperty (PropertyName = "id", Required = Required.Always)]
            public int id;
            [JsonProperty (PropertyName = "inshop_position", Required = Required.Always)]
            public float inShopPosition;
            [JsonProperty (PropertyName = "equipment_of_event", Required = Required.Always)]
            [JsonConverter(typeof(StringEnumConverter))]
            public RC.CoreDataShop.GameSpecialEvents equipmentOfEvent;
            /// <summary>
            /// Unlike PartConfigData, buy_prices is a single currency object here, so an array at
            /// this key does not match the field type.
            /// </summary>
            [JsonProperty (PropertyName = "buy_prices", Required = Required.Always)]
            public CurrencyConfigItem currencyPrice;
        }

        /// <summary>
        /// Per-planet settings keyed by the LevelName enum, read by name through
        /// StringEnumConverter, with an int position, float gravity and experience coefficient, and
        /// the user level needed to unlock it.
        /// </summary>
        public class PlanetConfigData
        {
            [JsonProperty (PropertyName = "name", Required = Required.Always)]
            [JsonConverter(typeof(StringEnumConverter))]
            public RC.Level.Level.LevelName levelName;
            [JsonProperty (PropertyName = "position", Required = Required.Always)]
            public int position;
            [JsonProperty (PropertyName = "gravity", Required = Required.Always)]
            public float gravity;
            /// <summary>
            /// The first-completion and repeat-completion awards are separate currency objects and
            /// both must be present.
            /// </summary>
            [JsonProperty (PropertyName = "award_first_complete", Required = Required.Always)]
            public CurrencyConfigItem awardFirstComplete;
            [JsonProperty (PropertyName = "award_other_complete", Required = Required.Always)]
            public CurrencyConfigItem awardOtherComplete;
            [JsonProperty (PropertyName = "exp_coeff", Required = Required.Always)]
            public float expCoeff;
            [JsonProperty (PropertyName = "user_level_unlock", Required = Required.Always)]
            public int userLevelUnlocked;
            /// <summary>
            /// Unlike the single enum fields in this file, this list carries no StringEnumConverter
            /// attribute, so its elements follow whatever enum handling the serializer settings
            /// give.
            /// </summary>
            [JsonProperty (PropertyName = "exclude_parts", Required = Required.Always)]
            public List<CoreDataShop.PartType> excludeParts = new List<CoreDataShop.PartType>();
        }

        /// <summary>
        /// Lottery settings as four required arrays: numbered prize pools, common and rare item
        /// catalogues, and probabilities keyed by prize id.
        /// </summary>
        public class LotteryConfigData
        {
            [JsonProperty (PropertyName = "pools", Required = Required.Always)]
            public List<LotteryPoolsConfigData> pools = new List<LotteryPoolsConfigData>();

            [JsonProperty (PropertyName = "items_common", Required = Required.Always)]
            public List<LotteryItemsConfigData> itemsCommon = new List<LotteryItemsConfigData>();

            [JsonProperty (PropertyName = "items_rare", Required = Required.Always)]
            public List<LotteryItemsConfigData> itemsRare = new List<LotteryItemsConfigData>();

            [JsonProperty (PropertyName = "fake_prize_prob", Required = Required.Always)]
            public List<LotteryFakePrizeConfigData> fakePrizeProb = new List<LotteryFakePrizeConfigData>();
        }

        public class LotteryPoolsConfigData
        {
            /// <summary>
            /// Nothing in this class checks that pool numbers are unique or contiguous, so
            /// consumers must cope with duplicates or gaps.
            /// </summary>
            [JsonProperty (PropertyName = "pool_number", Required = Required.Always)]
            public int poolNumber;

            [JsonProperty (PropertyName = "prizes", Required = Required.Always)]
            public List<LotteryPrizesConfigData> prizes = new List<LotteryPrizesConfigData>();
        }

        /// <summary>
        /// One prize slot inside a pool, described by category, rarity and count; both enums are
        /// read by name.
        /// </summary>
        public class LotteryPrizesConfigData
        {
            [JsonProperty (PropertyName = "prizeCategory", Required = Required.Always)]
            [JsonConverter(typeof(StringEnumConverter))]
            public LotteryPrize.PrizeCategory prizeCategory;
            [JsonProperty (PropertyName = "prizeRarity", Required = Required.Always)]
            [JsonConverter(typeof(StringEnumConverter))]
            public LotteryPrize.PrizeRarities prizeRarity;
            /// <summary>
            /// The -1 survives only on instances built in code, because Required.Always makes every
            /// deserialized entry supply its own count.
            /// </summary>
            [JsonProperty (PropertyName = "count", Required = Required.Always)]
            public int count = -1;

            /// <summary>
            /// Builds a new LotteryPrize with arguments in the order rarity, count, category, which
            /// differs from the field order above; keep that order if the constructor call is
            /// edited.
            /// </summary>
            public LotteryPrize toLotteryPrize()
            {
                return new LotteryPrize(prizeRarity, count, prizeCategory);
            }
        }

        /// <summary>
        /// Catalogue entry pairing a prize category with an id; the same shape serves both
        /// items_common and items_rare.
        /// </summary>
        public class LotteryItemsConfigData
        {
            [JsonProperty (PropertyName = "type", Required = Required.Always)]
            [JsonConverter(typeof(StringEnumConverter))]
            public LotteryPrize.PrizeCategory type;

            [JsonProperty (PropertyName = "id", Required = Required.Always)]
            public int id;
        }

        /// <summary>
        /// The JSON key id maps to the field prize_id, and prob is a float; nothing here checks its
        /// range or that entries add up to any total.
        /// </summary>
        public class LotteryFakePrizeConfigData
        {
            [JsonProperty (PropertyName = "id", Required = Required.Always)]
            public int prize_id;

            [JsonProperty (PropertyName = "prob", Required = Required.Always)]
            public float prob;
        }

        /// <summary>
        /// One challenge tier with its unlock level and a currency reward; tier numbers are taken
        /// as given, with no ordering check.
        /// </summary>
        public class ChallengeConfigData
        {
            [JsonProperty (PropertyName = "tier_number", Required = Required.Always)]
            public int tierNumber;
            [JsonProperty (PropertyName = "user_level_unlock", Required = Required.Always)]
            public int userLevelUnlocked;
            [JsonProperty (PropertyName = "reward", Required = Required.Always)]
            public CurrencyConfigItem reward;
        }

        /// <summary>
        /// Roulette settings: a list of sectors and a list of hours, both required arrays.
        /// </summary>
        public class RouletteConfigData
        {
            [JsonProperty (PropertyName = "sectors", Required = Required.Always)]
            public List<RouletteSectorConfigData> sectors = new List<RouletteSectorConfigData>();

            /// <summary>
            /// The hours are plain integers; this class puts no limit on how many there are or on
            /// their values.
            /// </summary>
            [JsonProperty (PropertyName = "spin_hours", Required = Required.Always)]
            public List<int> spinHours = new List<int>();
        }

        /// <summary>
        /// Each sector's reward is a bare int rather than a CurrencyConfigItem, so the currency it
        /// pays is not stated in this data, and prob is not range-checked.
        /// </summary>
        public class RouletteSectorConfigData
        {
            [JsonProperty (PropertyName = "id", Required = Required.Always)]
            public int id;
            [JsonProperty (PropertyName = "prob", Required = Required.Always)]
            public float prob;
            [JsonProperty (PropertyName = "reward", Required = Required.Always)]
            public int reward;
        }

        /// <summary>
        /// A garage slot identified by id with a single purchase price.
        /// </summary>
        public class GarageSlotConfigData
        {
            [JsonProperty (PropertyName = "id", Required = Required.Always)]
            public int id;
            /// <summary>
            /// Qualified as ConfigDataPacket.CurrencyConfigItem, which names the same nested type
            /// the other classes use unqualified.
            /// </summary>
            [JsonProperty (PropertyName = "buy_prices", Required = Required.Always)]
            public ConfigDataPacket.CurrencyConfigItem currencyPrice;
        }

        /// <summary>
        /// Flat advertising settings whose JSON keys equal the field names: counters and timers as
        /// ints, an enable flag plus interstitial and rewarded flags for each of three ad networks,
        /// and one integer mediation ratio per network.
        /// </summary>
        public class AdvertisingConfigData
        {
            [JsonProperty (PropertyName = "ad_before_starts", Required = Required.Always)]
            public int ad_before_starts;

            [JsonProperty (PropertyName = "ad_before_hours", Required = Required.Always)]
            public int ad_before_hours;

            [JsonProperty (PropertyName = "ad_timer", Required = Required.Always)]
            public int ad_timer;

            [JsonProperty (PropertyName = "ad_warmup", Required = Required.Always)]
            public int ad_warmup;

            [JsonProperty (PropertyName = "ad_supersonic_enabled", Required = Required.Always)]
            public bool ad_supersonic_enabled;

            [JsonProperty (PropertyName = "ad_supersonic_interstitial_enabled", Required = Required.Always)]
            public bool ad_supersonic_interstitial_enabled;

            [JsonProperty (PropertyName = "ad_supersonic_rewarded_enabled", Required = Required.Always)]
            public bool ad_supersonic_rewarded_enabled;

            [JsonProperty (PropertyName = "ad_applovin_enabled", Required = Required.Always)]
            public bool ad_applovin_enabled;

            [JsonProperty (PropertyName = "ad_applovin_interstitial_enabled", Required = Required.Always)]
            public bool ad_applovin_interstitial_enabled;

            [JsonProperty (PropertyName = "ad_applovin_rewarded_enabled", Required = Required.Always)]
            public bool ad_applovin_rewarded_enabled;

            [JsonProperty (PropertyName = "ad_unityads_enabled", Required = Required.Always)]
            public bool ad_unityads_enabled;

            [JsonProperty (PropertyName = "ad_unityads_interstitial_enabled", Required = Required.Always)]
            public bool ad_unityads_interstitial_enabled;

            [JsonProperty (PropertyName = "ad_unityads_rewarded_enabled", Required = Required.Always)]
            public bool ad_unityads_rewarded_enabled;

            /// <summary>
            /// The three ratios are plain ints; no normalisation or sum check happens in this
            /// class.
            /// </summary>
            [JsonProperty (PropertyName = "ad_mediate_applovin_ratio", Required = Required.Always)]
            public int ad_mediate_applovin_ratio;

            [JsonProperty (PropertyName = "ad_mediate_unityads_ratio", Required = Required.Always)]
            public int ad_mediate_unityads_ratio;

            [JsonProperty (PropertyName = "ad_mediate_supersonic_ratio", Required = Required.Always)]
            public int ad_mediate_supersonic_ratio;

            [JsonProperty (PropertyName = "ad_offer_when", Required = Required.Always)]
            public int ad_offer_when;
        }

        /// <summary>
        /// Economy tuning values whose JSON keys equal the field names; the first ten are ints and
        /// only the last three coefficients are floats, so fractional values belong only in those.
        /// </summary>
        public class IngameCoeffConfigData
        {
            [JsonProperty (PropertyName = "game_airtime_bonus", Required = Required.Always)]
            public int game_airtime_bonus;

            [JsonProperty (PropertyName = "game_coins_for_video", Required = Required.Always)]
            public int game_coins_for_video;

            [JsonProperty (PropertyName = "game_coins_for_videoadd", Required = Required.Always)]
            public int game_coins_for_videoadd;

            [JsonProperty (PropertyName = "game_coins_for_videocap", Required = Required.Always)]
            public int game_coins_for_videocap;

            [JsonProperty (PropertyName = "game_coins_in_box", Required = Required.Always)]
            public int game_coins_in_box;

            [JsonProperty (PropertyName = "game_coins_starting_balance", Required = Required.Always)]
            public int game_coins_starting_balance;

            [JsonProperty (PropertyName = "game_refuel_coef", Required = Required.Always)]
            public int game_refuel_coef;

            [JsonProperty (PropertyName = "game_crystal_coins_coef", Required = Required.Always)]
            public int game_crystal_coins_coef;

            [JsonProperty (PropertyName = "game_runs_before_rateme_dialog", Required = Required.Always)]
            public int game_runs_before_rateme_dialog;

            [JsonProperty (PropertyName = "game_roulette_max_free_spins", Required = Required.Always)]
            public int game_roulette_max_free_spins;

            [JsonProperty (PropertyName = "game_coins_rewardvideo_coef", Required = Required.Always)]
            public float game_coins_rewardvideo_coef;

            [JsonProperty (PropertyName = "game_coins_xp_coef", Required = Required.Always)]
            public float game_coins_xp_coef;

            [JsonProperty (PropertyName = "game_challenge_xp_coef", Required = Required.Always)]
            public float game_challenge_xp_coef;
        }

        /// <summary>
        /// Feature switches, with sync and tournament flags given separately for Android and iOS
        /// and the remaining flags shared by both.
        /// </summary>
        public class IngameParamConfigData
        {
            [JsonProperty (PropertyName = "sync_enabled_android", Required = Required.Always)]
            public bool sync_enabled_android;

            [JsonProperty (PropertyName = "tournament_enable_android", Required = Required.Always)]
            public bool tournament_enable_android;

            [JsonProperty (PropertyName = "sync_enabled_ios", Required = Required.Always)]
            public bool sync_enabled_ios;

            [JsonProperty (PropertyName = "tournament_enable_ios", Required = Required.Always)]
            public bool tournament_enable_ios;

            [JsonProperty (PropertyName = "everyplay_enabled", Required = Required.Always)]
            public bool everyplay_enabled;

            [JsonProperty (PropertyName = "noads_text_enabled", Required = Required.Always)]
            public bool noads_text_enabled;

            [JsonProperty (PropertyName = "lottery_enabled", Required = Required.Always)]
            public bool lottery_enabled;
        }

        /// <summary>
        /// Daily challenge settings: life spawn time is a float in seconds, while the life cap,
        /// life price, price increment and reward are ints.
        /// </summary>
        public class DailyChallangeConfigData
        {
            [JsonProperty (PropertyName = "dc_life_spawntime_seconds", Required = Required.Always)]
            public float dc_life_spawntime_seconds;

            [JsonProperty (PropertyName = "dc_maxlives", Required = Required.Always)]
            public int dc_maxlives;

            [JsonProperty (PropertyName = "dc_life_price", Required = Required.Always)]
            public int dc_life_price;

            [JsonProperty (PropertyName = "dc_life_priceadd", Required = Required.Always)]
            public int dc_life_priceadd;

            [JsonProperty (PropertyName = "dc_reward", Required = Required.Always)]
            public int dc_reward;

            [JsonProperty (PropertyName = "dc_xp_coef", Required = Required.Always)]
            public float dc_xp_coef;
        }

        /// <summary>
        /// Five fixed pack slots, each a full currency entry, rather than a list, so adding a pack
        /// means adding both a field and a JSON key here.
        /// </summary>
        public class IAPConfigData
        {
            [JsonProperty (PropertyName = "crystals1", Required = Required.Always)]
            public CurrencyConfigItem crystals1;

            [JsonProperty (PropertyName = "crystals2", Required = Required.Always)]
            public CurrencyConfigItem crystals2;

            [JsonProperty (PropertyName = "crystals3", Required = Required.Always)]
            public CurrencyConfigItem crystals3;

            [JsonProperty (PropertyName = "crystals4", Required = Required.Always)]
            public CurrencyConfigItem crystals4;

            [JsonProperty (PropertyName = "crystals5", Required = Required.Always)]
            public CurrencyConfigItem crystals5;

            /// <summary>
            /// The key iap_most_popular differs from the field name, and this class does not tie
            /// the number to any of the five pack fields.
            /// </summary>
            [JsonProperty (PropertyName = "iap_most_popular", Required = Required.Always)]
            public int mostPopularIAP;
        }

        /// <summary>
        /// One entry of the level table: the experience figure for that level and the currency
        /// granted on reaching it.
        /// </summary>
        public class ExperienceConfigData
        {
            /// <summary>
            /// Stored as a plain int per entry; nothing here checks that values grow from one entry
            /// to the next.
            /// </summary>
            [JsonProperty (PropertyName = "experience_to_level", Required = Required.Always)]
            public int experienceToLevel;

            [JsonProperty (PropertyName = "level_reward", Required = Required.Always)]
            public CurrencyConfigItem reward;
        }

        /// <summary>
        /// Required like every other root key; this class neither reads nor checks the string.
        /// </summary>
        [JsonProperty (PropertyName = "hash", Required = Required.Always)]
        public string hash;

        /// <summary>
        /// Root containers are pre-initialised so a packet made with new has empty, non-null
        /// members, while a deserialized packet must carry each of these keys with a non-null
        /// value.
        /// </summary>
        [JsonProperty (PropertyName = "parts", Required = Required.Always)]
        public List<PartConfigData> Parts = new List<PartConfigData>();

        [JsonProperty (PropertyName = "equipments", Required = Required.Always)]
        public List<EquipmentConfigData> Equipments = new List<EquipmentConfigData>();

        [JsonProperty (PropertyName = "planets", Required = Required.Always)]
        public List<PlanetConfigData> Planets = new List<PlanetConfigData>();

        /// <summary>
        /// Lottery and the other single-object sections below are JSON objects, not arrays, so
        /// their keys must hold an object.
        /// </summary>
        [JsonProperty (PropertyName = "lottery", Required = Required.Always)]
        public LotteryConfigData Lottery = new LotteryConfigData();

        [JsonProperty (PropertyName = "challenges", Required = Required.Always)]
        public List<ChallengeConfigData> Challenges = new List<ChallengeConfigData>();

        [JsonProperty (PropertyName = "roulette", Required = Required.Always)]
        public RouletteConfigData Roulette = new RouletteConfigData();

        [JsonProperty (PropertyName = "garage", Required = Required.Always)]
        public List<GarageSlotConfigData> Garage = new List<GarageSlotConfigData>();

        [JsonProperty (PropertyName = "advertising", Required = Required.Always)]
        public AdvertisingConfigData Advertising = new AdvertisingConfigData();

        [JsonProperty (PropertyName = "ingame_coeff", Required = Required.Always)]
        public IngameCoeffConfigData IngameCoeff = new IngameCoeffConfigData();

        [JsonProperty (PropertyName = "ingame_param", Required = Required.Always)]
        public IngameParamConfigData IngameParam = new IngameParamConfigData();

        [JsonProperty (PropertyName = "daily_challange", Required = Required.Always)]
        public DailyChallangeConfigData DailyChallange = new DailyChallangeConfigData();

        [JsonProperty (PropertyName = "money_iap", Required = Required.Always)]
        public IAPConfigData MoneyIAP = new IAPConfigData();

        /// <summary>
        /// The root key experience_to_level holds the array of ExperienceConfigData, each of which
        /// has its own inner experience_to_level number; the two keys sit in different JSON scopes
        /// and do not clash.
        /// </summary>
        [JsonProperty (PropertyName = "experience_to_level", Required = Required.Always)]
        public List<ExperienceConfigData> Experience = new List<ExperienceConfigData>();
    }
}
