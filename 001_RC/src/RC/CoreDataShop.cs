/*
 * Holds the game's shop catalog and the rules for reading it, all as static shared state. Enums
 * name parts, equipment slots, purchases, special events and trophies. Dictionaries map them to
 * their data: `Purchases` is built inline, while the part, equipment, trophy and level
 * dictionaries start empty. Product-ID lookups scan `Purchases` by runtime type. Equipment
 * purchase and activation change the owned list and active slots, raise the static `Action`
 * callbacks, then save through `CoreDataSaver`. The counting methods combine event lock state, a
 * 25% category discount and `CurrencyManager.CanBuyItem` to count items the player could buy right
 * now.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RC.DataItem;
using RC.DataItem.Purchase;

using RC.RoverPart;
using RC.Currency;
using RC.UI;
using RC.Level;
using Newtonsoft.Json;
using RC.SDK;
using System.Runtime.Serialization;

namespace RC
{
    /// <summary>
    /// Every member is static, and the collections are public and mutable, so any caller can change
    /// the catalogs and owned lists; nothing here synchronizes access.
    /// </summary>
    public class CoreDataShop
    {
        /// <summary>
        ///   Shop enmu types
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public enum PartType
        {
            /// <summary>
            /// With `StringEnumConverter` on the enum, Json.NET reads and writes each member by its
            /// `EnumMember` string rather than its number. Changing a `Value` text therefore
            /// changes the JSON form. The explicit numbers are what any int cast sees, and they are
            /// neither contiguous nor in declaration order.
            /// </summary>
            [EnumMember(Value = "Locked")]
            Locked = -1,                // This parts locked for the player and removed from shop
            [EnumMember(Value = "None")]
            None = 0,

            /// <summary>
            /// Parts for sale.
            /// </summary>
            [EnumMember(Value = "box_base")]
            box_base = 25,
            [EnumMember(Value = "gyroscope")]
            gyroscope = 33,
            [EnumMember(Value = "battery_base")]
            battery_base = 29,
            [EnumMember(Value = "turbine")]
            turbine = 32,
            [EnumMember(Value = "wheel_roller")]
            wheel_roller = 101,
            [EnumMember(Value = "wheel_base")]
            wheel_base = 30,
            [EnumMember(Value = "wheel_nofriction")]
            wheel_nofriction = 24,
            [EnumMember(Value = "wheel_steel")]
            wheel_steel = 31,
            [EnumMember(Value = "cabin")]
            cabin = 49,

            /// <summary>
            /// Parts for IAP.
            /// </summary>
            [EnumMember(Value = "battery_accumulator")]
            battery_accumulator = 166,
            [EnumMember(Value = "L0_TEST")]
            L0_TEST = 26,
            [EnumMember(Value = "corner_triframe")]
            corner_triframe = 15,
            [EnumMember(Value = "wheel_sport")]
            wheel_sport = 16,
            [EnumMember(Value = "box_skul")]
            box_skul = 80,
            [EnumMember(Value = "box_hardy")]
            box_hardy = 77,
            [EnumMember(Value = "exhaust")]
            exhaust = 191,

            /// <summary>
            /// Parts for Reward.
            /// </summary>
            [EnumMember(Value = "jet")]
            jet = 109,
            [EnumMember(Value = "corner_base")]
            corner_base = 110,

            /// <summary>
            /// Parts for StarterPack.
            /// </summary>
            [EnumMember(Value = "box_starterpack")]
            box_starterpack = 10,
            [EnumMember(Value = "corner_starterpack")]
            corner_starterpack = 13,
            [EnumMember(Value = "battery_starterpack")]
            battery_starterpack = 11,
            [EnumMember(Value = "wheel_starterpack")]
            wheel_starterpack = 36,

            /// <summary>
            /// Parts for Xmas2015.
            /// </summary>
            [EnumMember(Value = "box_xmas_ho")]
            box_xmas_ho = 74,
            [EnumMember(Value = "wheel_xmas")]
            wheel_xmas = 75,
            [EnumMember(Value = "corner_xmas")]
            corner_xmas = 97,
            [EnumMember(Value = "box_xmas_lights")]
            box_xmas_lights = 98,

            /// <summary>
            /// Parts for CarbonPack.
            /// </summary>
            [EnumMember(Value = "wheel_carbon_generator")]
            wheel_carbon_generator = 234,
            [EnumMember(Value = "wheel_carbon")]
            wheel_carbon = 4,

            [EnumMember(Value = "battery_carbon")]
            battery_carbon = 241,
            [EnumMember(Value = "box_carbon")]
            box_carbon = 240,
            [EnumMember(Value = "corner_carbon")]
            corner_carbon = 239,
            [EnumMember(Value = "spoiler_carbon")]
            spoiler_carbon = 247,

            /// <summary>
            /// Parts for BigFoot4x4
            /// </summary>
            [EnumMember(Value = "exhaust_bigfoot")]
            exhaust_bigfoot = 541,
            [EnumMember(Value = "tank_bigfoot")]
            tank_bigfoot = 310,
            [EnumMember(Value = "bumper_bigfoot")]
            bumper_bigfoot = 553,
            [EnumMember(Value = "corner_bigfoot")]
            corner_bigfoot = 245,
            [EnumMember(Value = "halfBox_bigfoot")]
            halfBox_bigfoot = 309,
            [EnumMember(Value = "box_bigfoot")]
            box_bigfoot = 244,

            [EnumMember(Value = "wheel_bigfoot_front")]
            wheel_bigfoot_front = 546,
            [EnumMember(Value = "wheel_bigfoot_back")]
            wheel_bigfoot_back = 547,

            /// <summary>
            /// Halloween2016
            /// </summary>
            [EnumMember(Value = "wheel_halloween_front")]
            wheel_halloween_front = 614,
            [EnumMember(Value = "wheel_halloween_back")]
            wheel_halloween_back = 613,
            [EnumMember(Value = "battery_halloween")]
            battery_halloween = 607,
            [EnumMember(Value = "exhaust_halloween")]
            exhaust_halloween = 606,
            [EnumMember(Value = "corner_halloween")]
            corner_halloween = 608,
            [EnumMember(Value = "box_halloween")]
            box_halloween = 610,
            [EnumMember(Value = "corner_halloween_light")]
            corner_halloween_light = 609,

            /// <summary>
            /// Xmas2016
            /// </summary>
            [EnumMember(Value = "wheel_track_snowmobile")]
            wheel_track_snowmobile = 631,
            [EnumMember(Value = "box_snowmobile")]
            box_snowmobile = 639,
            [EnumMember(Value = "corner_snowmobile")]
            corner_snowmobile = 644,
            [EnumMember(Value = "corner_snowmobile_windshield")]
            corner_snowmobile_windshield = 638,
            [EnumMember(Value = "battery_snowmobile")]
            battery_snowmobile = 635,
            [EnumMember(Value = "wheel_ski_snowmobile")]
            wheel_ski_snowmobile = 642,
            [EnumMember(Value = "corner2_snowmobile")]
            corner2_snowmobile = 643,
            [EnumMember(Value = "box_spXmas")]
            box_spXmas = 647,
            [EnumMember(Value = "corner_spXmas")]
            corner_spXmas = 646,
            [EnumMember(Value = "battery_spXmas")]
            battery_spXmas = 621,
            [EnumMember(Value = "wheel_spXmas")]
            wheel_spXmas = 622,

            [EnumMember(Value = "wheel_monster")]
            wheel_monster = 652,

            [EnumMember(Value = "wheel_moto")]
            wheel_moto = 661,

        }

        /// <summary>
        /// `None` is 0 and the rest count up from 1 implicitly. `GetMaxPurchasePartsOfType`
        /// compares these values against each `PartData.Category`.
        /// </summary>
        public enum PartCategory
        {
            None = 0,
            Wheel,
            Box,
            Special,
            Energy,
            Buff
        }

        /// <summary>
        /// These are the keys of `ActiveEquipmentPack`. The cockpit and clothes counters split
        /// purchased equipment on `cockpit` against the other three values.
        /// </summary>
        public enum EquipmentPackType
        {
            helmet,
            top_part,
            bottom_part,
            cockpit
        }

        public enum EquipmentElementType
        {
            hero_head,
            hero_neck,
            hero_arm,
            hero_backarm,
            hero_foot,
            hero_backfoot,
            hero_forearm,
            hero_backforearm,
            hero_leg,
            hero_backleg,
            hero_belly,
            hero_ass,
            hero_torso,
            hero_cockpit,
            hero_top,
            hero_bottom
        }

        // You must always add new purchases at the end to avoid breaking
        public enum PurchaseType
        {
            /// <summary>
            /// `NONE` is what `GetPurchaseTypeByProductID` returns when no product matches, and it
            /// is the starting value of `MostPopularCointPack`.
            /// </summary>
            NONE = 0,
            TOKENS_10 = 1,
            FACEBOOK_LIKE = 2,
            COINS_PACK_1 = 3,
            COINS_PACK_2 = 4,
            COINS_PACK_3 = 5,
            COINS_PACK_4 = 6,
            STARTER_PACK = 7,
            STARTER_PACK_UP = 8,
            STARTER_PACK_2 = 9,
            STARTER_PACK_2_UP = 10,
            CARBONPACK1 = 11,
            CARBONPACK2 = 12,
            CARBONPACK3 = 13,
            CARBONPACK4 = 14,
            SPINSPACK1 = 15,
            COINS_PACK_5 = 16,
            DAY_TIER_1 = 17,
            DAY_TIER_2 = 18,
            DAY_TIER_3 = 19,
            DAY_TIER_4 = 20,
            DAY_TIER_5 = 21,
            DAY_TIER_6 = 22,
            DAY_TIER_7 = 23,
            DAY_TIER_8 = 24,
            DAY_TIER_9 = 25,
            DAY_TIER_10 = 26,
            DAY_TIER_11 = 27,
            DAY_TIER_12 = 28,
            DAY_TIER_13 = 29,
            DAY_TIER_14 = 30,
            CANDY1 = 31,
            CANDY2 = 32,
            STARTS1 = 33,
            STARTS2 = 34,
            BIGFOOT_PACK = 35,
            //IAP
            CRYSTAL_PACK = 36,
            CRYSTAL_SACK = 37,
            CRYSTAL_BAG = 38,
            CRYSTAL_TRUCK = 39,
            CRYSTAL_MOUNTAIN = 40,
            COINS_BAG = 41,
            COINS_BOX = 42,

            /// <summary>
            /// This value is keyed in `Purchases` to a `VideoAdInfo` that grants one crystal.
            /// </summary>
            WATCH_VIDEO_CRYSTAL = 43,

            LOTTERY_TICKET = 44,
        }

        /// <summary>
        /// Game Special Events Enum
        /// </summary>
        public enum GameSpecialEvents
        {
            /// <summary>
            /// `isItemLockedByEvent` turns these into lock states. Only `Halloween2016` and
            /// `Xmas2016` are checked against a live event item; the other named events reach its
            /// default branch and count as locked.
            /// </summary>
            Locked = -1,
            None = 0,
            Halloween2014,
            Halloween2015,
            Halloween2016,
            Xmas2014,
            Xmas2015,
            Xmas2016
        }
        //This parts uses for Christmas event
        public static readonly PartType[] Xmas2015Parts = {
                                              PartType.box_xmas_ho,
                                              PartType.wheel_xmas,
                                              PartType.corner_xmas,
                                              PartType.box_xmas_lights
                                              };
        /// <summary>
        /// This is a plain id list with no lookup logic attached here; its first entry matches
        /// `XMAS2015_XMAS1_CABIN` below.
        /// </summary>
        public static readonly int[] Xmas2015Equipments = { 95,
                                                 96,
                                                 480,
                                                 520,
                                                 487,
                                                 189,
                                                 224,
                                                 190,
                                                 484,
                                                 523,
                                                 482,
                                                 483,
                                                 521,
                                                 486,
                                                 481,
                                                 522,
                                                 485
        };

        /// <summary>
        /// This equals the first entry of `Xmas2015Equipments`, so changing one without the other
        /// makes them disagree.
        /// </summary>
        public const int XMAS2015_XMAS1_CABIN = 95;

        // Halloween event
        public static SpecialEventItem Halloween2016EventItem = new SpecialEventItem
        {
            EventName = "Halloween2016",
            IconID = 321,
            StartTime = new DateTime(year: 2016, month: 10, day: 24, hour: 00, minute: 00, second: 00),
            EndTime = new DateTime(year: 2016, month: 10, day: 30, hour: 23, minute: 59, second: 00)
        };

        //This parts uses for Halloween event
        public static readonly PartType[] Halloween2016Parts = {
                                              PartType.wheel_halloween_front,
                                              PartType.wheel_halloween_back,
                                              PartType.battery_halloween,
                                              PartType.exhaust_halloween,
                                              PartType.corner_halloween,
                                              PartType.box_halloween,
                                              PartType.corner_halloween_light
                                              };

        /// <summary>
        /// Its two entries equal `HALLOWEEN2016_EQUIP_HERO_CABIN` and
        /// `HALLOWEEN2016_EQUIP_HERO_HEAD` below.
        /// </summary>
        public static readonly int[] Halloween2016Equipments = {
                                                  611,    //hero_halloween_cabin
                                                  612     //hero_halloween_head
        };

        /// <summary>
        /// This string equals `Halloween2016EventItem.EventName`. That item is not in
        /// `SpecialEvents`, so `GetSpecialEventByName` with this name returns null, while
        /// `isItemLockedByEvent` reads the item directly.
        /// </summary>
        public const string Halloween2016 = "Halloween2016";
        public const int HALLOWEEN2016_EQUIP_HERO_CABIN = 611;
        public const int HALLOWEEN2016_EQUIP_HERO_HEAD = 612;


        #region Xmas2016

        /// <summary>
        /// Static field initializers run in text order. `XmasEvent` and `SpecialEvents` further
        /// down reference this item, so it must stay declared above them or they would capture
        /// null. The loot callback adds one token per find and logs the new balance with reason
        /// `planet`. The timer button opens the event splash, then clears its open button.
        /// </summary>
        public static SpecialEventItem Xmas2016EventItem = new SpecialEventItem
        {
            EventName = "Xmas2016",
            IconID = 99,
            StartTime = new DateTime(year: 2016, month: 12, day: 12, hour: 00, minute: 00, second: 00),
            EndTime = new DateTime(year: 2016, month: 12, day: 28, hour: 23, minute: 59, second: 00),
            Loot = new DailySpecialLoot("Xmas2016Loot", 10)
            {
                LootFoundedAction = () =>
                {
                    // The same currency object is read again after `AddMoney`, so the balance sent
                    // to analytics already includes the new token.
                    Currency.Currency tokens = CurrencyManager.GetCurrency(CurrencyType.TOKENS);
                    tokens.AddMoney(1);
                    // Analytics is optional here: without an instance the token is still granted,
                    // just not logged.
                    if (Analytics.Instance != null)
                        Analytics.Instance.LogEventBalanceTokensChange(CurrencyManager.REASON_OF_CHANGE.planet,1, tokens.Balance);
                }
            },
            OnEventIsActive = (specialEventItem, wasActive) => { GameModeSpecialEvent.Self.UpdateTimer(); },
            OnEventJustEnded = UI.XmasIsOverOffer.Xmas2016OnEventJustEnded,
            OnSpecialEventTimerButtonClick = (SpecialEventItem specialEventItem) =>
            {
                // `showOpenButton` is set only after `OpenSplash` has run, on the same splash
                // instance.
                var xmasEventOffer = SplashController.Instance.xmasEventOffer;


                xmasEventOffer.OpenSplash();
                xmasEventOffer.showOpenButton = false;
            }
        };

        //This parts uses for Christmas event
        public static readonly PartType[] Xmas2016Parts = {
                                              PartType.wheel_track_snowmobile,
                                              PartType.wheel_ski_snowmobile,
                                              PartType.corner_snowmobile_windshield,
                                              PartType.corner_snowmobile,
                                              PartType.corner2_snowmobile,
                                              PartType.box_snowmobile,
                                              PartType.battery_snowmobile,

                                              PartType.corner_spXmas,
                                              PartType.box_spXmas,
                                              PartType.wheel_spXmas,
                                              PartType.battery_spXmas
                                              };
        /// <summary>
        /// The entry 632 is the same id as `XMAS2016_SNOWMOBILE_CABIN`.
        /// </summary>
        public static readonly int[] Xmas2016Equipments = {
                                                  632,
                                                  645
        };

        public const int COMPLETE_LEVEL_DONATE = 1000;
        public const string Xmas2016 = "Xmas2016";
        /// <summary>
        /// These constants only carry values; none of the methods below read them.
        /// </summary>
        public const int XMAS2016_MAX_ATTEMPTS = 20;
        public const int XMAS2016_ATTEMPTS_PRICE = 1000;
        public const int XMAS2016_SNOWMOBILE_CABIN = 632;

        /// <summary>
        /// These are token amounts per source for the event. The loot amount of 1 matches the
        /// literal `AddMoney(1)` in the loot callback above.
        /// </summary>
        public const int XMAS2016_TOKENS_BOX_PRICE = 40;
        public const int XMAS2016_TOKENS_REWARDED_AD = 5;
        public const int XMAS2016_TOKENS_FREE_TOKENS = 5;
        public const int XMAS2016_TOKENS_LOOT = 1;
        public const int XMAS2016_TOKENS_IAP_STARTS1 = 50;
        public const int XMAS2016_TOKENS_IAP_STARTS2 = 300;
        public const int XMAS2016_TOKENS_CHALLENGE_REWARD_EASY = 5;
        public const int XMAS2016_TOKENS_CHALLENGE_REWARD_MEDIUM = 10;
        public const int XMAS2016_TOKENS_CHALLENGE_REWARD_HARD = 15;

        /// <summary>
        /// Starts at -1 and is passed by ref to `RC2Utill.GetBool`. The setter replaces it with
        /// `SetBool`'s return value, so reads after a write come from this shared cache.
        /// </summary>
        static int hasFreeTokensCache = -1;

        /// <summary>
        /// Stored under the key "Xmas2016_HasFreeTokens", with a default of 0 when nothing is saved
        /// yet.
        /// </summary>
        public static bool HasFreeTokens
        {
            get
            {
                return RC2.RC2Utill.GetBool("Xmas2016_HasFreeTokens", defaultValue: 0, cache: ref hasFreeTokensCache);
            }
            set
            {
                hasFreeTokensCache = RC2.RC2Utill.SetBool("Xmas2016_HasFreeTokens", value);
            }
        }

        /// <summary>
        /// Adds `delta` to the TOKENS currency and logs the resulting balance with reason
        /// `provide_inapp`. Logging is skipped, but the grant still happens, when no analytics
        /// instance exists.
        /// </summary>
        public static void provideTokens(int delta)
        {
            Currency.Currency tokens = CurrencyManager.GetCurrency(CurrencyType.TOKENS);
            tokens.AddMoney(delta);
            if (Analytics.Instance != null)
                Analytics.Instance.LogEventBalanceTokensChange(CurrencyManager.REASON_OF_CHANGE.provide_inapp,delta, tokens.Balance);
        }

        /// <summary>
        /// Adds `delta` to the TICKET currency. It logs through the tokens balance event with
        /// reason `buy_ticket` and the ticket balance after the change.
        /// </summary>
        public static void provideTickets(int delta)
        {
            Currency.Currency tickets = CurrencyManager.GetCurrency(CurrencyType.TICKET);
            tickets.AddMoney(delta);
            if (Analytics.Instance != null)
                Analytics.Instance.LogEventBalanceTokensChange(CurrencyManager.REASON_OF_CHANGE.buy_ticket,delta, tickets.Balance);
        }

        #endregion

        /// <summary>
        /// Use this property tp get current game event, then change this property with foreach SpecialEvents
        /// </summary>
        public static SpecialEventItem XmasEvent = Xmas2016EventItem;

        // Holded that avaliable events
        public static List<SpecialEventItem> SpecialEvents = new List<SpecialEventItem>
        {
          Xmas2016EventItem
        };

        /// <summary>
        /// Get Event by name.
        /// </summary>
        public static SpecialEventItem GetSpecialEventByName(string eventName)
        {
            // Linear scan over `SpecialEvents` using case-sensitive ordinal `string.Equals`; the
            // first match is returned.
            foreach(var gameEvent in SpecialEvents)
            {
                // An item whose `EventName` is null would throw here, because `Equals` is called
                // on that name.
                if(gameEvent.EventName.Equals(eventName))
                {
                    return gameEvent;
                }
            }
            // An unknown name, or any event not registered in `SpecialEvents` (such as the
            // Halloween item), returns null.
            return null;
        }

        //==============/////Trophys/////==============//
        public enum TrophyIDs
        {
            /// <summary>
            /// These numbers are the `AllTrophies` keys: `TrophyProvide` casts the enum to int for
            /// the lookup.
            /// </summary>
            Alien = 560,
            Bigfoot = 561,
            Dino = 559
        }
        /// <summary>
        /// Starts empty. Until entries are added, `GetTrophyDataGyTask` returns null and
        /// `TrophyProvide` does nothing.
        /// </summary>
        public static Dictionary<int, TrophyData> AllTrophies = new Dictionary<int, TrophyData>();

        public enum TrophyTask
        {
            /// <summary>
            /// `none` is 0 and the rest count up from 1 in declaration order, so inserting a member
            /// shifts every later value.
            /// </summary>
            none = 0,
            COMPLETE_MERCURY_PLANET = 1,
            COMPLETE_5TASK_IN_SOMETIR,
            SET_SPEED_50_SOMEPLANET,
            SET_M_350_TITAN,
            COMPLETE_EARTH_ON_3_DEF_WHEEL,
            COMPLETE_TIER_5,
            COMPLETE_CHARON_WITHOUT_TURBINE,
            SET_M_600_TITAN,
            COMPLETE_CYBER_PLANET_NOT_BROKEN,
            COMPLETE_NEPTUNE_WITHOUT_WHEELS,
            COMPLETE_TIER_6,
            COMPLETE_MARS_WITH_1_ENERGY,
            MAKE_FLIP,
            COMPLETE_TIER_3,
            COMPLETE_EARTH_WITH_1400_MONEY,
            COMPLETE_TIER_1,
            COMPLETE_VENUS_WITH_4_ROLL,
            BUY_2_EXHAUST_UP_TO_MAX_LVL,
            COMPLETE_CYBER_WITHOUT_CHECKPOINT,
            COMPLETE_TIER_9
        }

        /// <summary>
        /// Starts empty and is not read or written by any method in this class.
        /// </summary>
        public static Dictionary<TrophyTask, BaseTrophyTask> AllTrophyTask = new Dictionary<TrophyTask, BaseTrophyTask>();

        /// <summary>
        /// Returns the first trophy whose task list contains the task. `Dictionary` does not
        /// guarantee enumeration order, so if two trophies share a task, which one is returned is
        /// not specified.
        /// </summary>
        public static TrophyData GetTrophyDataGyTask(TrophyTask trophyTaskId)
        {
            foreach (var trophyPair in AllTrophies)
            {
                if (trophyPair.Value.TaskList.Contains(trophyTaskId)) return trophyPair.Value;
            }
            return null;
        }

        /// <summary>
        /// Marks every task of the trophy complete. An id with no entry is ignored without a
        /// warning.
        /// </summary>
        public static void TrophyProvide(TrophyIDs trophyID)
        {
            if (AllTrophies.ContainsKey((int)trophyID))
            {
                AllTrophies[(int)trophyID].MakeAllTaskComplate();
            }
        }

        //===============/////Chalenges/////==============//


        public static int CountOfCoinsPerTime = 5;

        /// <summary>
        /// A plain tunable value with no logic attached in this class.
        /// </summary>
        public static int CountOfCoinsForFlip = 100;

        /// <summary>
        /// Keyed by level name and starts empty; nothing in this class fills or reads it.
        /// </summary>
        public static Dictionary<Level.Level.LevelName, LevelInfo> AllLevelsInfo = new Dictionary<Level.Level.LevelName, LevelInfo>();

        public static DataItem.LevelConfigurations LevelConfig;

        /// <summary>
        /// Maps each money loot type to the coins it grants: `Money01` to 1, `Money03` to 3,
        /// `Money05` to 5. A loot type not listed here has no entry.
        /// </summary>
        public static Dictionary<BaseLoot.LootType, int> LootCoins = new Dictionary<BaseLoot.LootType, int>
    {
      { BaseLoot.LootType.Money01, 1 },
      { BaseLoot.LootType.Money03, 3 },
      { BaseLoot.LootType.Money05, 5 },
    };

        /// <summary>
        /// These are plain tunable amounts; none of the methods below read them.
        /// </summary>
        public static int CoinsInDropBox = 50;

        public static int AdWatchesForSpins = 1;

        public static readonly int COINS_FOR_HLOOT = 10;
        public static readonly int LOTTERY_TICKET_COUNT = 1;

        /// <summary>
        /// Only entries that are `InApplicationPurchaseInfo` or derive from it are checked; the
        /// `as` cast yields null for the others. The result is the info's own `PurchaseType`, not
        /// the dictionary key. A null `ProductID` on a checked entry would throw.
        /// </summary>
        public static PurchaseType GetPurchaseTypeByProductID(string productID) {
            foreach(var purchase in Purchases.Values) {
                var inApp = purchase as InApplicationPurchaseInfo;
                if (inApp != null && inApp.ProductID.Equals(productID)) {
                    return inApp.PurchaseType;
                }
            }
            return PurchaseType.NONE;
        }

        /// <summary>
        /// Same scan as the product-ID lookup above, returning `StatMoney` of the first match, or 0
        /// when no in-app entry has the product ID.
        /// </summary>
        public static int GetPurchaseMoneyByProductID(string productID) {
            foreach (var purchase in Purchases.Values) {
                var inApp = purchase as InApplicationPurchaseInfo;
                if (inApp != null && inApp.ProductID.Equals(productID)) {
                    return inApp.StatMoney;
                }
            }
            return 0;
        }

        /// <summary>
        /// Direct key lookup. Purchase types with no entry, such as `TOKENS_10`, the `COINS_PACK`
        /// values, `CANDY1` or `STARTS1`, get a new zero-coin item on each call rather than null.
        /// </summary>
        public static CurrencyItem GetGameCurrencyByPurchaseType(PurchaseType purchaseType) {
            if (Purchases.ContainsKey(purchaseType)) {
                return Purchases[purchaseType].GameCurrency;
            }
            return new CurrencyItem(0, CurrencyType.COINS);
        }

        /// <summary>
        /// Only `CurrencyPurchaseInfo` entries (or subclasses) are checked. A miss returns a new
        /// zero-coin item, so callers can't tell "not found" apart from a real zero grant.
        /// </summary>
        public static CurrencyItem GetGameCurrencyByProductID(string productID) {
            foreach (var purchase in Purchases.Values) {
                var currencyPurchase = purchase as CurrencyPurchaseInfo;
                if (currencyPurchase != null && currencyPurchase.ProductID.Equals(productID)) {
                    return currencyPurchase.GameCurrency;
                }
            }
            return new CurrencyItem(0, CurrencyType.COINS);
        }

        /// <summary>
        /// Same scan as `GetGameCurrencyByProductID`, but returns the sale amount of the matching
        /// entry; a miss also yields zero coins.
        /// </summary>
        public static CurrencyItem GetGameCurrencySaleByProductID(string productID) {
            foreach (var purchase in Purchases.Values) {
                var currencyPurchase = purchase as CurrencyPurchaseInfo;
                if (currencyPurchase != null && currencyPurchase.ProductID.Equals(productID)) {
                    return currencyPurchase.GameCurrencySale;
                }
            }
            return new CurrencyItem(0, CurrencyType.COINS);
        }

        /// <summary>
        /// Product IDs of all in-app entries, in the dictionary's enumeration order. Non-in-app
        /// entries, such as the crystal-priced packs, are filtered out as null after the cast.
        /// </summary>
        public static List<string> GetAvailableProductIDs() {
            return Purchases.Values
                .Select(p => p as InApplicationPurchaseInfo)
                .Where(p => p != null)
                .Select(p => p.ProductID)
                .ToList();
        }

        /// <summary>
        /// Fourteen day-tier purchases in order, so tier n sits at index n-1; for example,
        /// `DAY_TIER_5` is at index 4.
        /// </summary>
        public static readonly PurchaseType[] TIERS_PURCHASE_TYPE = new PurchaseType[] {
            PurchaseType.DAY_TIER_1,PurchaseType.DAY_TIER_2,PurchaseType.DAY_TIER_3,
            PurchaseType.DAY_TIER_4,PurchaseType.DAY_TIER_5,PurchaseType.DAY_TIER_6,
            PurchaseType.DAY_TIER_7,PurchaseType.DAY_TIER_8,PurchaseType.DAY_TIER_9,
            PurchaseType.DAY_TIER_10, PurchaseType.DAY_TIER_11, PurchaseType.DAY_TIER_12,
            PurchaseType.DAY_TIER_13, PurchaseType.DAY_TIER_14 };
        /// <summary>
        /// Starts as `NONE`; nothing in this class assigns it.
        /// </summary>
        public static PurchaseType MostPopularCointPack = PurchaseType.NONE;

        public static int IapCarbonpackOptions = 1;


        #region All shop events


        /// <summary>
        /// Built once by the type initializer; a duplicate key would throw there and make the whole
        /// class unusable. Some `PurchaseType` values have no entry and hit the fallbacks above.
        /// The two conversion entries both give 125 coins per crystal: 5000/40 and 25000/200.
        /// </summary>
        public static Dictionary<PurchaseType, PurchaseInfo> Purchases = new Dictionary<PurchaseType, PurchaseInfo>
    {
      {
        PurchaseType.FACEBOOK_LIKE,
        new FacebookLikeInfo(buyCurrency: new CurrencyItem(4, CurrencyType.CRYSTALS))
      },
      {
        PurchaseType.WATCH_VIDEO_CRYSTAL,
        new VideoAdInfo(CoreDataShop.PurchaseType.WATCH_VIDEO_CRYSTAL, gameCoins: new CurrencyItem(1, CurrencyType.CRYSTALS))
      },
      {
        PurchaseType.STARTER_PACK,
        new PackPurchaseInfo(PurchaseType.STARTER_PACK, "com.torralio.rovercraft", "starterpack", UnityEngine.Purchasing.ProductType.NonConsumable, 1)
      },
      {
        PurchaseType.STARTER_PACK_UP,
        new PackPurchaseInfo(PurchaseType.STARTER_PACK_UP, "com.torralio.rovercraft", "starterpackup", UnityEngine.Purchasing.ProductType.NonConsumable, 3)
      },
      {
        PurchaseType.STARTER_PACK_2,
        new PackPurchaseInfo(PurchaseType.STARTER_PACK_2, "com.torralio.rovercraft", "starterpack2", UnityEngine.Purchasing.ProductType.NonConsumable, 3)
      },
      {
        PurchaseType.STARTER_PACK_2_UP,
        new PackPurchaseInfo(PurchaseType.STARTER_PACK_2_UP, "com.torralio.rovercraft", "starterpack2up", UnityEngine.Purchasing.ProductType.NonConsumable, 6)
      },
      {
        PurchaseType.CARBONPACK1,
        new PackPurchaseInfo(PurchaseType.CARBONPACK1, "com.torralio.rovercraft", "carbonpack1", UnityEngine.Purchasing.ProductType.NonConsumable, 5)
      },
      {
        PurchaseType.CARBONPACK2,
        new PackPurchaseInfo(PurchaseType.CARBONPACK2, "com.torralio.rovercraft", "carbonpack2", UnityEngine.Purchasing.ProductType.NonConsumable, 10)
      },
      {
        PurchaseType.CARBONPACK3,
        new PackPurchaseInfo(PurchaseType.CARBONPACK3, "com.torralio.rovercraft", "carbonpack3", UnityEngine.Purchasing.ProductType.NonConsumable, 10)
      },
      {
        PurchaseType.CARBONPACK4,
        new PackPurchaseInfo(PurchaseType.CARBONPACK4, "com.torralio.rovercraft", "carbonpack4", UnityEngine.Purchasing.ProductType.NonConsumable, 10)
      },
      {
        PurchaseType.DAY_TIER_1,
        new PackPurchaseInfo(PurchaseType.DAY_TIER_1, "com.torralio.rovercraft", "tier1", UnityEngine.Purchasing.ProductType.NonConsumable, 10)
      },
      {
        PurchaseType.DAY_TIER_2,
        new PackPurchaseInfo(PurchaseType.DAY_TIER_2, "com.torralio.rovercraft", "tier2", UnityEngine.Purchasing.ProductType.NonConsumable, 10)
      },
      {
        PurchaseType.DAY_TIER_3,
        new PackPurchaseInfo(PurchaseType.DAY_TIER_3, "com.torralio.rovercraft", "tier3", UnityEngine.Purchasing.ProductType.NonConsumable, 10)
      },
      {
        PurchaseType.DAY_TIER_4,
        new PackPurchaseInfo(PurchaseType.DAY_TIER_4, "com.torralio.rovercraft", "tier4", UnityEngine.Purchasing.ProductType.NonConsumable, 10)
      },
      {
        PurchaseType.DAY_TIER_5,
        new PackPurchaseInfo(PurchaseType.DAY_TIER_5, "com.torralio.rovercraft", "tier5", UnityEngine.Purchasing.ProductType.NonConsumable, 10)
      },
      {
        PurchaseType.DAY_TIER_6,
        new PackPurchaseInfo(PurchaseType.DAY_TIER_6, "com.torralio.rovercraft", "tier6", UnityEngine.Purchasing.ProductType.NonConsumable, 10)
      },
      {
        PurchaseType.DAY_TIER_7,
        new PackPurchaseInfo(PurchaseType.DAY_TIER_7, "com.torralio.rovercraft", "tier7", UnityEngine.Purchasing.ProductType.NonConsumable, 10)
      },
      {
        PurchaseType.DAY_TIER_8,
        new PackPurchaseInfo(PurchaseType.DAY_TIER_8, "com.torralio.rovercraft", "tier8", UnityEngine.Purchasing.ProductType.NonConsumable, 10)
      },
      {
        PurchaseType.DAY_TIER_9,
        new PackPurchaseInfo(PurchaseType.DAY_TIER_9, "com.torralio.rovercraft", "tier9", UnityEngine.Purchasing.ProductType.NonConsumable, 10)
      },
      {
        PurchaseType.DAY_TIER_10,
        new PackPurchaseInfo(PurchaseType.DAY_TIER_10, "com.torralio.rovercraft", "tier10", UnityEngine.Purchasing.ProductType.NonConsumable, 10)
      },
            {
        PurchaseType.DAY_TIER_11,
        new PackPurchaseInfo(PurchaseType.DAY_TIER_11, "com.torralio.rovercraft", "tier_11", UnityEngine.Purchasing.ProductType.NonConsumable, 10)
      },
      {
        PurchaseType.DAY_TIER_12,
        new PackPurchaseInfo(PurchaseType.DAY_TIER_12, "com.torralio.rovercraft", "tier12", UnityEngine.Purchasing.ProductType.NonConsumable, 10)
      },
      {
        PurchaseType.DAY_TIER_13,
        new PackPurchaseInfo(PurchaseType.DAY_TIER_13, "com.torralio.rovercraft", "tier13", UnityEngine.Purchasing.ProductType.NonConsumable, 10)
      },
      {
        PurchaseType.DAY_TIER_14,
        new PackPurchaseInfo(PurchaseType.DAY_TIER_14, "com.torralio.rovercraft", "tier14", UnityEngine.Purchasing.ProductType.NonConsumable, 10)
      },
      {
        PurchaseType.BIGFOOT_PACK,
        new PurchaseInfo(
          purchaseType: PurchaseType.BIGFOOT_PACK,
          buyCurrency: new CurrencyItem(1600, CurrencyType.CRYSTALS),
          GameCurrency: new CurrencyItem(0, CurrencyType.COINS)
        )
      },
      {
        PurchaseType.SPINSPACK1,
        new PurchaseInfo(
          purchaseType: PurchaseType.SPINSPACK1,
          buyCurrency: new CurrencyItem(8, CurrencyType.CRYSTALS),
          GameCurrency: new CurrencyItem(0, CurrencyType.COINS)
        )
      },
      {
        PurchaseType.LOTTERY_TICKET,
        new PurchaseInfo(
          purchaseType: PurchaseType.LOTTERY_TICKET,
          buyCurrency: new CurrencyItem(80, CurrencyType.CRYSTALS),
          GameCurrency: new CurrencyItem(0, CurrencyType.COINS)
        )
      },
      {
        PurchaseType.CRYSTAL_PACK,
        new CurrencyPurchaseInfo(
          PurchaseType.CRYSTAL_PACK,
          "icon_shop_crystals_pack",
          TextPresets.CRYSTAL_PACK_DESCRIPTION,
          new CurrencyItem(80, CurrencyType.CRYSTALS),
          new CurrencyItem(0, CurrencyType.CRYSTALS),
          "com.torralio.rovercraft",
          "crystals1",
          UnityEngine.Purchasing.ProductType.Consumable,
          30
        )
      },
      {
        PurchaseType.CRYSTAL_SACK,
        new CurrencyPurchaseInfo(
          PurchaseType.CRYSTAL_SACK,
          "icon_shop_crystals_sack",
          TextPresets.CRYSTAL_SACK_DESCRIPTION,
          new CurrencyItem(200, CurrencyType.CRYSTALS),
          new CurrencyItem(40, CurrencyType.CRYSTALS),
          "com.torralio.rovercraft",
          "crystals2",
          UnityEngine.Purchasing.ProductType.Consumable,
          30

        )
      },
      {
        PurchaseType.CRYSTAL_BAG,
        new CurrencyPurchaseInfo(
          PurchaseType.CRYSTAL_BAG,
          "icon_shop_crystals_bag",
          TextPresets.CRYSTAL_BAG_DESCRIPTION,
          new CurrencyItem(400, CurrencyType.CRYSTALS),
          new CurrencyItem(160, CurrencyType.CRYSTALS),
          "com.torralio.rovercraft",
          "crystals3",
          UnityEngine.Purchasing.ProductType.Consumable,
          30

        )
      },
      {
        PurchaseType.CRYSTAL_TRUCK,
        new CurrencyPurchaseInfo(
          PurchaseType.CRYSTAL_TRUCK,
          "icon_shop_crystals_truck",
          TextPresets.CRYSTAL_TRUCK_DESCRIPTION,
          new CurrencyItem(1000, CurrencyType.CRYSTALS),
          new CurrencyItem(600, CurrencyType.CRYSTALS),
          "com.torralio.rovercraft",
          "crystals4",
          UnityEngine.Purchasing.ProductType.Consumable,
          30
        )
      },
      {
        PurchaseType.CRYSTAL_MOUNTAIN,
        new CurrencyPurchaseInfo(
          PurchaseType.CRYSTAL_MOUNTAIN,
          "icon_shop_crystals_mountain",
          TextPresets.CRYSTAL_MOUNTAIN_DESCRIPTION,
          new CurrencyItem(3000, CurrencyType.CRYSTALS),
          new CurrencyItem(1000, CurrencyType.CRYSTALS),
          "com.torralio.rovercraft",
          "crystals5",
          UnityEngine.Purchasing.ProductType.Consumable,
          30
        )
      },
      {
        PurchaseType.COINS_BAG,
        new CurrenctyConvertInfo(
          purchaseType: PurchaseType.COINS_BAG,
          spriteName: "icon_shop_sack",
          description: TextPresets.COINS_PACK_4_DESCRIPTION,
          gameCurrency: new CurrencyItem(5000, CurrencyType.COINS),
          buyCurrency: new CurrencyItem(40, CurrencyType.CRYSTALS)
        )
      },
      {
        PurchaseType.COINS_BOX,
        new CurrenctyConvertInfo(
          purchaseType: PurchaseType.COINS_BOX,
          spriteName: "icon_shop_truck",
          description: TextPresets.COINS_PACK_5_DESCRIPTION,
          gameCurrency: new CurrencyItem(25000, CurrencyType.COINS),
          buyCurrency: new CurrencyItem(200, CurrencyType.CRYSTALS)
        )
      }
    };

        #endregion

        #region Cockpits

        /// <summary>
        /// Keyed by equipment id and starts empty. `IsLockedEquip` treats any id missing from it as
        /// locked, and `PurchaseEquipment` rejects such ids.
        /// </summary>
        public static Dictionary<int, EquipmentData> AllEquipComplect = new Dictionary<int, EquipmentData>();
        /// <summary>
        /// `ActivateEquipmentPack` only replaces values for keys already present; it never adds a
        /// slot. Each slot type must be seeded before activation can take effect.
        /// </summary>
        public static Dictionary<EquipmentPackType, int> ActiveEquipmentPack = new Dictionary<EquipmentPackType, int>();

        /// <summary>
        /// A `List`, so `Contains` is a linear search. `PurchaseEquipment` is the only method here
        /// that adds to it, and it adds each id at most once.
        /// </summary>
        public static List<int> ListPurchasedEquipmentId = new List<int>();

        // Type of equipment, equipment id  
        public static Action<EquipmentPackType, int> NewEquipmentIsActive = (type, equipmentID) => { };

        // Id of purchased equipment 
        public static Action<int> NewEquipmentWasPurchased = (equipmentID) => { };

        /// <summary>
        /// Records ownership only; no currency is charged here. An unknown id logs a warning and
        /// returns false. A known id returns true whether or not it was already owned.
        /// </summary>
        public static bool PurchaseEquipment(int equipmentID)
        {
            if (!AllEquipComplect.ContainsKey(equipmentID))
            {
                UnityEngine.Debug.LogWarning("Incorrect equipmentID: " + equipmentID);
                return false;
            }
            // The guard makes experience and the purchase callback fire only on the first purchase
            // of an id; repeated calls skip straight to saving.
            if (!ListPurchasedEquipmentId.Contains(equipmentID))
            {
                ListPurchasedEquipmentId.Add(equipmentID);
                // Experience comes from the equipment's own data and is tagged with the id as a
                // string.
                ExperienceManager.AddExperience(AllEquipComplect[equipmentID].GetExperienceByEquipment(), equipmentID.ToString());
                // The callback starts as an empty lambda, so invoking it with no subscribers is
                // fine; assigning null to it would make this line throw.
                NewEquipmentWasPurchased(equipmentID);
            }
            // Runs on every successful call, including repeats for an id that was already owned.
            CoreDataSaver.SavePurchasedEquipment();
            return true;
        }

        /// <summary>
        /// Ids the player does not own are ignored without a warning, callback or save.
        /// </summary>
        public static void ActivateEquipmentPack(EquipmentPackType type, int equipmentID)
        {
            if (!ListPurchasedEquipmentId.Contains(equipmentID))
            {
                return;
            }
            if (ActiveEquipmentPack.ContainsKey(type))
            {
                ActiveEquipmentPack[type] = equipmentID;
            }
            else
            {
                // When the slot key is missing, nothing changes in `ActiveEquipmentPack`, yet
                // execution continues: the callback below still fires and the save still runs.
                UnityEngine.Debug.LogWarning("RC CoreDataShop: new equipment " + type + " " + equipmentID + " not active.");
            }
            // Subscribers are notified after the slot is updated, so they can read the new value
            // from `ActiveEquipmentPack`.
            NewEquipmentIsActive(type, equipmentID);
            CoreDataSaver.SaveUseEquipment();
        }

        public static bool EquipmentWasPurchased(int equipmentID)
        {
            return ListPurchasedEquipmentId.Contains(equipmentID);
        }

        /// <summary>
        /// An empty list returns true, because no id fails the check; a null list throws on the
        /// `foreach`.
        /// </summary>
        public static bool AllEquipmentWasPurchased(List<int> equipmentsID)
        {
            foreach (var equipmentID in equipmentsID)
            {
                if (!EquipmentWasPurchased(equipmentID))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Known ids defer to their event's lock state, and unknown ids count as locked.
        /// </summary>
        public static bool IsLockedEquip(int equipID)
        {
            if (AllEquipComplect.ContainsKey(equipID))
            {
                return isItemLockedByEvent(AllEquipComplect[equipID].EquipmentOfEvent);
            }
            return true;
        }

        /// <summary>
        /// Exact how much cockpits player unlocked
        /// </summary>
        public static int GetCountOfCocpits
        {
            // Counts catalog entries that are both purchased and of cockpit type. Purchased ids
            // missing from `AllEquipComplect` are not counted.
            get
            {
                return AllEquipComplect.Where(x => ListPurchasedEquipmentId.Contains(x.Key) && x.Value.PackType == EquipmentPackType.cockpit).Count();
            }
        }

        public static int GetCountOfClothes
        {
            get
            {
                // Counts every purchased catalog entry that is not a cockpit, which covers helmet,
                // top and bottom parts together.
                return AllEquipComplect.Where(x => ListPurchasedEquipmentId.Contains(x.Key) && x.Value.PackType != EquipmentPackType.cockpit).Count();
            }
        }

        /// <summary>
        /// Counts unlocked, unowned items of one type that have no linked splash window, a
        /// non-negative price after any discount, and that the player can afford. Each item is
        /// checked against the current balance on its own, so the total is not how many could be
        /// bought together.
        /// </summary>
        public static int GetMaxPurchaseEquipmentOfType(EquipmentPackType equipmentType, PlaneGetEquipment.PlaneCategory planeShopCategory = PlaneGetEquipment.PlaneCategory.None)
        {
            int count = 0;
            foreach (var equipmentPair in AllEquipComplect)
            {
                if (!IsLockedEquip(equipmentPair.Key) && equipmentPair.Value.PackType == equipmentType)
                {
                    CurrencyItem price = AllEquipComplect[equipmentPair.Key].CurrencyPrice;
                    // The discount is applied before the affordability check: for example, a price
                    // of 100 becomes 75 during a matching 25% event.
                    price = changePriceIfSomeDiscountEventActive(price, planeShopCategory);
                    if (!ListPurchasedEquipmentId.Contains(equipmentPair.Key) && equipmentPair.Value.SubWin == SplashController.SplashNames.Null && price.Money >= 0 && CurrencyManager.CanBuyItem(price))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Plain id lists with no logic attached in this class.
        /// </summary>
        public static List<int> HalloweenEquipment = new List<int>
    {
      431,435,423,426,436,432,430,428,425,424,475,
      329,333,342,327,326,334,331,339,343,476,328,330,340,332,335,341,337,338,336
    };

        public static List<int> EquipmentsForStarterPack = new List<int>
    {
      262,
      264,
      263,
      268
    };

        public static List<int> EquipmentsForCarbonPack = new List<int>
    {
      242,
      250,
      249,
      248
    };

        #endregion

        #region Parts

        /// <summary>
        /// Starts empty. `GetPartPropertyValue` returns 0 and `IsLockedPart` returns true for parts
        /// missing here, while `IsLastPartPurchased` indexes it directly and throws
        /// `KeyNotFoundException` for them.
        /// </summary>
        public static Dictionary<PartType, PartData> AllParts = new Dictionary<PartType, PartData>();

        /// <summary>
        /// Entries repeat: six entries cover four types, so code iterating this list sees a type
        /// once per listing. Converting it to a set would drop the repeats.
        /// </summary>
        public static List<PartType> PartsForStarterPack = new List<PartType>
    {
      PartType.box_starterpack,
      PartType.corner_starterpack,
      PartType.corner_starterpack,
      PartType.battery_starterpack,
      PartType.wheel_starterpack,
      PartType.wheel_starterpack
    };

        /// <summary>
        /// Ten entries over six types; wheel, box, corner and battery each appear twice.
        /// </summary>
        public static List<PartType> PartsForCarbonPack = new List<PartType>
    {
      PartType.wheel_carbon,
      PartType.wheel_carbon,
      PartType.box_carbon,
      PartType.box_carbon,
      PartType.corner_carbon,
      PartType.corner_carbon,
      PartType.battery_carbon,
      PartType.battery_carbon,
      PartType.wheel_carbon_generator,
      PartType.spoiler_carbon
    };

        public const int BOX_SKUL_DISTANCE = 100;
        public const int BOX_SKUL_BONUS = 50;

        /// <summary>
        /// Worked through `Mathf.RoundToInt(distance / 100) * 50`, which rounds halves to even: 149
        /// gives 1, so 50; 250 gives 2, so 100; 350 gives 4, so 200; below 50 gives 0.
        /// </summary>
        public static int GetBonusForSkulFrame(float distance)
        {
            return UnityEngine.Mathf.RoundToInt(distance / BOX_SKUL_DISTANCE) * BOX_SKUL_BONUS;
        }

        /// <summary>
        /// Mass comes through the same level-scaled formula as any other property.
        /// </summary>
        public static float GetPartMass(PartType partType)
        {
            return GetPartPropertyValue(partType, PartPropertyInfo.PartPropertyInfoType.Mass);
        }

        /// <summary>
        /// Computes StartValue + (level - 1) * UpgradeValue. For example, start 10, upgrade 2 and
        /// level 3 give 14, and level 1 gives the start value. If several entries share the
        /// property type, the last one wins; with no match the result is 0.
        /// </summary>
        public static float GetPartPropertyValue(PartType partType, PartPropertyInfo.PartPropertyInfoType propertyType)
        {
            if (!AllParts.ContainsKey(partType))
            {
                return 0f;
            }
            float value = 0f;
            foreach (var propertyInfo in AllParts[partType].AllPartsPropertiesInfo)
            {
                if (propertyInfo.PartType == propertyType)
                {
                    value = propertyInfo.StartValue + (GamePartData.GetPartLevel(partType) - 1) * propertyInfo.UpgradeValue;
                }
            }
            return value;
        }

        /// <summary>
        /// Returns null, with a warning, when the part is missing from either the user's parts or
        /// the catalog. Otherwise the price is indexed by how many of the part the user already
        /// owns, capped at the last slot.
        /// </summary>
        public static CurrencyItem GetCurrencyPriceOfPart(PartType partType, bool isFirstPrice = false)
        {
            if (!GamePartData.UserParts.ContainsKey(partType))
            {
                UnityEngine.Debug.LogWarning("RC CoreDataShop: Can't get price of part " + partType + ". UserParts have not this key.");
                return null;
            }
            if (!AllParts.ContainsKey(partType))
            {
                UnityEngine.Debug.LogWarning("RC CoreDataShop: Can't get price of part " + partType + ". AllPartsInfo have not this key.");
                return null;
            }
            if (isFirstPrice)
            {
                // This branch sits outside the try below, so an empty price list throws to the
                // caller instead of returning null.
                return AllParts[partType].CurrencyPrices[0];
            }
            int countOfPart = GamePartData.GetCountOfPart(partType);
            try
            {
                // The count owned selects the index. With `CountOfParts` set to 3, owning 0 picks
                // [0] and owning 2 picks [2]; owning 3 or more stays at [2]. A price list shorter
                // than `CountOfParts` throws and is caught below.
                return countOfPart >= AllParts[partType].CountOfParts
                    ? AllParts[partType].CurrencyPrices[AllParts[partType].CountOfParts - 1]
                    : AllParts[partType].CurrencyPrices[countOfPart];
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(e.Message + " of part " + partType);
            }
            return null;
        }

        /// <summary>
        /// Known parts defer to their event's lock state, and unknown parts count as locked.
        /// </summary>
        public static bool IsLockedPart(PartType partType)
        {
            if (AllParts.ContainsKey(partType))
            {
                return isItemLockedByEvent(AllParts[partType].PartOfEvent);
            }
            return true;
        }

        /// <summary>
        /// Works like the equipment counter, but skips parts with no price and parts already owned
        /// up to `CountOfParts`. A null price also covers parts missing from the user's part
        /// record, so those are never counted.
        /// </summary>
        public static int GetMaxPurchasePartsOfType(PartCategory partCategory, PlaneGetEquipment.PlaneCategory planeShopCategory = PlaneGetEquipment.PlaneCategory.None)
        {
            int count = 0;
            foreach (var partPair in AllParts)
            {
                if (!IsLockedPart(partPair.Key) && partPair.Value.Category == partCategory)
                {
                    CurrencyItem price = GetCurrencyPriceOfPart(partPair.Key, false);
                    // A non-null price guarantees the part is in `AllParts`, which
                    // `IsLastPartPurchased` needs because it indexes that dictionary without a
                    // check.
                    if (price != null && !IsLastPartPurchased(partPair.Key))
                    {
                        price = changePriceIfSomeDiscountEventActive(price, planeShopCategory);
                        if (AllParts[partPair.Key].SubWin == SplashController.SplashNames.Null && price.Money >= 0 && CurrencyManager.CanBuyItem(price))
                        {
                            count++;
                        }
                    }
                }
            }
            return count;
        }

        public static bool IsLastPartPurchased(PartType partType)
        {
            // The part counts as complete once the owned count reaches `CountOfParts`; counts
            // above it also return true.
            if (GamePartData.GetCountOfPart(partType) >= AllParts[partType].CountOfParts)
            {
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Returns a new item and leaves the input unchanged. The discount is cut to an int before
        /// subtracting, so the price rounds up: 150 minus (int)37.5 gives 113. Outside a matching
        /// Discount25 plane-category event, the same item is returned.
        /// </summary>
        private static CurrencyItem changePriceIfSomeDiscountEventActive(CurrencyItem item, PlaneGetEquipment.PlaneCategory planeShopCategory = PlaneGetEquipment.PlaneCategory.None)
        {
            if (GameEventsData.SomeGameEventIsActive)
            {
                GameEvent activeEvent = GameEventsData.ActiveGameEvent;
                if (activeEvent.CurrentEventTarget == GameEvent.EventTarget.PlaneCategory && activeEvent.CurrentEventType == GameEvent.EventType.Discount25 && activeEvent.HasCategory(planeShopCategory))
                {
                    item = new CurrencyItem(item.Money - (int)(item.Money * 0.25), item.CurrencyType);
                }
            }
            return item;
        }

        /// <summary>
        /// Maps an item's event tag to a lock state: `Locked` is always locked and `None` never is.
        /// The two 2016 events are locked unless their event item reports active, and every other
        /// event value is locked.
        /// </summary>
        private static bool isItemLockedByEvent(GameSpecialEvents detailEvent)
        {
            switch (detailEvent)
            {
                case GameSpecialEvents.Locked:
                    return true;
                case GameSpecialEvents.None:
                    return false;
                case GameSpecialEvents.Halloween2016:
                    return !Halloween2016EventItem.IsActive;
                case GameSpecialEvents.Xmas2016:
                    return !Xmas2016EventItem.IsActive;
                default:
                    return true;
            }
        }
    }
}
