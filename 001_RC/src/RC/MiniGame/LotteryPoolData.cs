/*
 * Holds the lottery's static configuration and state. Prize tables map prize ids to a category,
 * and four fixed pool layouts describe which prizes each pool holds. GetRandomPrizeIdAndCategory
 * picks an entry uniformly from the table that matches a rarity. Two index properties clamp every
 * write, and the pool object is read and written directly. Prizes convert to and from a Quaternion
 * by packing rarity, id, reward and category into x, y, z and w as floats. All of this is static
 * and mutable, so every caller sees one shared copy.
 */
using DG.Tweening;
using System.Collections.Generic;
using RC;
using UnityEngine;
using RC.UI;
using System;
using Object = UnityEngine.Object;
namespace RC.MiniGame
{
    #region LotteryPoolData;
    public static class LotteryPoolData
    {
        /// <summary>
        /// Equals the length of LotteryPoolValues and of LotteryPoolProbabilities, and the top of
        /// the 0..3 clamp on CurrentPoolIndex, plus one.
        /// </summary>
        public const int NUMBER_OF_POOLS = 4;

        public static bool LotteryEnabled = true;

        /// <summary>
        /// Four slots, one per pool index, built with 0.25 as the fill value.
        /// </summary>
        public static float[] LotteryPoolProbabilities = RC2.RC2Utill.FillArray(new float[4], 0.25f);

        /// <summary>
        /// The weights add up to 1.00 (0.36 + 0.2 + 0.2 + 0.08 + 4 × 0.04). The negative keys are
        /// the same six keys that CoinPrizes uses.
        /// </summary>
        public static Dictionary<int, float> FakePrizeProb = new Dictionary<int, float>()
        {
            { 1, 0.36f },
            { 2, 0.2f },
            { -10000, 0.20f },
            { -15000, 0.08f },
            { -30000, 0.04f },
            { -40000, 0.04f },
            { -50000, 0.04f },
            { -100000, 0.04f },
        };

        /// <summary>
        /// Backing field for CurrentPoolValue. It stays null until something assigns it.
        /// </summary>
        private static LotteryPool currentPoolValue;

        /// <summary>
        /// 20 ids: 16 parts and 4 equip. When the rare case is drawn, each id has a 1/20 chance, so
        /// a part comes up 16/20 of the time. A duplicate key here would make Add throw during
        /// static initialisation, and the whole class would then fail to load.
        /// </summary>
        public static readonly Dictionary<int, LotteryPrize.PrizeCategory> RarePrizes =
            new Dictionary<int, LotteryPrize.PrizeCategory>
            {
                { 36  ,LotteryPrize.PrizeCategory.part},
                { 11  ,LotteryPrize.PrizeCategory.part},
                { 75  ,LotteryPrize.PrizeCategory.part},
                { 4   ,LotteryPrize.PrizeCategory.part},
                { 241 ,LotteryPrize.PrizeCategory.part},
                { 234 ,LotteryPrize.PrizeCategory.part},
                { 247 ,LotteryPrize.PrizeCategory.part},
                { 607 ,LotteryPrize.PrizeCategory.part},
                { 606 ,LotteryPrize.PrizeCategory.part},
                { 613 ,LotteryPrize.PrizeCategory.part},
                { 614 ,LotteryPrize.PrizeCategory.part},
                { 635 ,LotteryPrize.PrizeCategory.part},
                { 642 ,LotteryPrize.PrizeCategory.part},
                { 631 ,LotteryPrize.PrizeCategory.part},
                { 621 ,LotteryPrize.PrizeCategory.part},
                { 622 ,LotteryPrize.PrizeCategory.part},
                { 611 ,LotteryPrize.PrizeCategory.equip},
                { 645 ,LotteryPrize.PrizeCategory.equip},
                { 242 ,LotteryPrize.PrizeCategory.equip},
                { 262 ,LotteryPrize.PrizeCategory.equip}
            };
        
        
        /// <summary>
        /// 70 ids: 16 parts and 54 equip. A common draw gives each id a 1/70 chance, so equipment
        /// comes up about 77% of the time. Keys must stay unique, as in the other tables.
        /// </summary>
        public static readonly Dictionary<int, LotteryPrize.PrizeCategory> CommonPrizes =
            new Dictionary<int, LotteryPrize.PrizeCategory>
            {   
                { 13  , LotteryPrize.PrizeCategory.part },
                { 10  , LotteryPrize.PrizeCategory.part },
                { 74  , LotteryPrize.PrizeCategory.part },
                { 98  , LotteryPrize.PrizeCategory.part },
                { 97  , LotteryPrize.PrizeCategory.part },
                { 239 , LotteryPrize.PrizeCategory.part },
                { 240 , LotteryPrize.PrizeCategory.part },
                { 610 , LotteryPrize.PrizeCategory.part },
                { 608 , LotteryPrize.PrizeCategory.part },
                { 609 , LotteryPrize.PrizeCategory.part },
                { 644 , LotteryPrize.PrizeCategory.part },
                { 643 , LotteryPrize.PrizeCategory.part },
                { 638 , LotteryPrize.PrizeCategory.part },
                { 639 , LotteryPrize.PrizeCategory.part },
                { 647 , LotteryPrize.PrizeCategory.part },
                { 646 , LotteryPrize.PrizeCategory.part },
                { 632 , LotteryPrize.PrizeCategory.equip },
                { 95  , LotteryPrize.PrizeCategory.equip },
                { 96  , LotteryPrize.PrizeCategory.equip },
                { 189 , LotteryPrize.PrizeCategory.equip },
                { 481 , LotteryPrize.PrizeCategory.equip },
                { 483 , LotteryPrize.PrizeCategory.equip },
                { 484 , LotteryPrize.PrizeCategory.equip },
                { 480 , LotteryPrize.PrizeCategory.equip },
                { 264 , LotteryPrize.PrizeCategory.equip },
                { 250 , LotteryPrize.PrizeCategory.equip },
                { 475 , LotteryPrize.PrizeCategory.equip },
                { 329 , LotteryPrize.PrizeCategory.equip },
                { 333 , LotteryPrize.PrizeCategory.equip },
                { 342 , LotteryPrize.PrizeCategory.equip },
                { 327 , LotteryPrize.PrizeCategory.equip },
                { 326 , LotteryPrize.PrizeCategory.equip },
                { 334 , LotteryPrize.PrizeCategory.equip },
                { 331 , LotteryPrize.PrizeCategory.equip },
                { 339 , LotteryPrize.PrizeCategory.equip },
                { 343 , LotteryPrize.PrizeCategory.equip },
                { 224 , LotteryPrize.PrizeCategory.equip },
                { 522 , LotteryPrize.PrizeCategory.equip },
                { 521 , LotteryPrize.PrizeCategory.equip },
                { 523 , LotteryPrize.PrizeCategory.equip },
                { 520 , LotteryPrize.PrizeCategory.equip },
                { 268 , LotteryPrize.PrizeCategory.equip },
                { 248 , LotteryPrize.PrizeCategory.equip },
                { 431 , LotteryPrize.PrizeCategory.equip },
                { 435 , LotteryPrize.PrizeCategory.equip },
                { 423 , LotteryPrize.PrizeCategory.equip },
                { 426 , LotteryPrize.PrizeCategory.equip },
                { 436 , LotteryPrize.PrizeCategory.equip },
                { 432 , LotteryPrize.PrizeCategory.equip },
                { 430 , LotteryPrize.PrizeCategory.equip },
                { 428 , LotteryPrize.PrizeCategory.equip },
                { 425 , LotteryPrize.PrizeCategory.equip },
                { 424 , LotteryPrize.PrizeCategory.equip },
                { 190 , LotteryPrize.PrizeCategory.equip },
                { 485 , LotteryPrize.PrizeCategory.equip },
                { 486 , LotteryPrize.PrizeCategory.equip },
                { 482 , LotteryPrize.PrizeCategory.equip },
                { 487 , LotteryPrize.PrizeCategory.equip },
                { 263 , LotteryPrize.PrizeCategory.equip },
                { 249 , LotteryPrize.PrizeCategory.equip },
                { 476 , LotteryPrize.PrizeCategory.equip },
                { 328 , LotteryPrize.PrizeCategory.equip },
                { 330 , LotteryPrize.PrizeCategory.equip },
                { 340 , LotteryPrize.PrizeCategory.equip },
                { 332 , LotteryPrize.PrizeCategory.equip },
                { 335 , LotteryPrize.PrizeCategory.equip },
                { 341 , LotteryPrize.PrizeCategory.equip },
                { 337 , LotteryPrize.PrizeCategory.equip },
                { 338 , LotteryPrize.PrizeCategory.equip },
                { 336 , LotteryPrize.PrizeCategory.equip }
            };

        
        /// <summary>
        /// For coins, the key is the coin amount stored as a negative number. No real prize id is
        /// negative, so a negative id always marks a coin prize.
        /// </summary>
        public static readonly Dictionary<int, LotteryPrize.PrizeCategory> CoinPrizes =
            new Dictionary<int, LotteryPrize.PrizeCategory>
            {
                { -10000 , LotteryPrize.PrizeCategory.coins },
                { -15000 , LotteryPrize.PrizeCategory.coins },
                { -30000 , LotteryPrize.PrizeCategory.coins },
                { -40000 , LotteryPrize.PrizeCategory.coins },
                { -50000 , LotteryPrize.PrizeCategory.coins },
                { -100000 , LotteryPrize.PrizeCategory.coins },
            };
        /// <summary>
        /// Copies the keys of the chosen table into a list and indexes it with a uniform random
        /// number. The result is that id paired with its category from the same table. None and any
        /// unlisted rarity give (-1, None), and no table uses -1 as a key.
        /// </summary>
        public static KeyValuePair<int, LotteryPrize.PrizeCategory> GetRandomPrizeIdAndCategory(
            LotteryPrize.PrizeRarities rarities)
        {
            LotteryPrize.PrizeCategory prizeCategory;
            List<int> rawPrizeIdsList;
            int randomPrizeId;
            // A new generator is built on each call. Its seed comes from Unity's global random
            // state, in the range 0..99999, so there are at most 100000 distinct draws sequences.
            System.Random systemRandom = new System.Random(UnityEngine.Random.Range(0, 100000));

            switch (rarities)
            {
                case LotteryPrize.PrizeRarities.common:

                    // Dictionary keys cannot be indexed, so they are copied into a list first.
                    // With 70 keys, Next(70) returns 0..69, which covers every entry.
                    rawPrizeIdsList = new List<int>(CommonPrizes.Keys);
                    randomPrizeId = systemRandom.Next(rawPrizeIdsList.Count);
                    prizeCategory = CommonPrizes[rawPrizeIdsList[randomPrizeId]];
                    return new KeyValuePair<int, LotteryPrize.PrizeCategory>(rawPrizeIdsList[randomPrizeId],
                        prizeCategory);

                case LotteryPrize.PrizeRarities.rare:
                    rawPrizeIdsList = new List<int>(RarePrizes.Keys);
                    randomPrizeId = systemRandom.Next(rawPrizeIdsList.Count);
                    prizeCategory = RarePrizes[rawPrizeIdsList[randomPrizeId]];
                    return new KeyValuePair<int, LotteryPrize.PrizeCategory>(rawPrizeIdsList[randomPrizeId],
                        prizeCategory);

                // The id returned here is negative, for example -30000 for a 30000 coin prize.
                case LotteryPrize.PrizeRarities.coins:
                    rawPrizeIdsList = new List<int>(CoinPrizes.Keys);
                    randomPrizeId = systemRandom.Next(rawPrizeIdsList.Count);
                    prizeCategory = CoinPrizes[rawPrizeIdsList[randomPrizeId]];
                    return new KeyValuePair<int, LotteryPrize.PrizeCategory>(rawPrizeIdsList[randomPrizeId],
                        prizeCategory);
                // Gives the same result as the default branch.
                case LotteryPrize.PrizeRarities.None:
                    return new KeyValuePair<int, LotteryPrize.PrizeCategory>(-1, LotteryPrize.PrizeCategory.None);

                default:
                    return new KeyValuePair<int, LotteryPrize.PrizeCategory>(-1, LotteryPrize.PrizeCategory.None);
            }
        }

        /// <summary>
        /// Starts at -1, and the setter can never store -1. A value of -1 therefore means the index
        /// has never been set.
        /// </summary>
        private static int currentPoolIndexCache = -1;

        public static int CurrentPoolIndex
        {
            get { return currentPoolIndexCache; }
            // Writes are clamped to the four pools: 5 is stored as 3 and -2 as 0.
            set { currentPoolIndexCache = Mathf.Clamp(value, 0, 3); }
        }

        /// <summary>
        /// 19 ids. Each one is a key in RarePrizes, except 609 and 608, which come from
        /// CommonPrizes.
        /// </summary>
        public static int[] LotteryCollectionRealPrizesIds = new int[]
        {
            631,642,75,635,622,621,
            645,613,614,607,606,609,
            608,611,4,241,234,247,242
        };

        /// <summary>
        /// Pools are indexed 0..3, the same range CurrentPoolIndex allows. In each pool, the last
        /// argument equals the number of prizes listed (5, 5, 5 and 10). Prizes built from rarity
        /// alone get their id some other way. Coin prizes pass the amount and the coins category.
        /// Pools 1 and 2 are identical. These objects are shared static instances, so changing one
        /// changes it for every reader.
        /// </summary>
        public static LotteryPool[] LotteryPoolValues = new LotteryPool[]
        {
            new LotteryPool(0, new List<LotteryPrize>
            {
                new LotteryPrize(LotteryPrize.PrizeRarities.common),
                new LotteryPrize(LotteryPrize.PrizeRarities.rare),
                new LotteryPrize(LotteryPrize.PrizeRarities.rare),
                new LotteryPrize(LotteryPrize.PrizeRarities.coins, 10000, LotteryPrize.PrizeCategory.coins),
                new LotteryPrize(LotteryPrize.PrizeRarities.coins, 30000, LotteryPrize.PrizeCategory.coins),
            }, 5),

            new LotteryPool(1, new List<LotteryPrize>
            {
                new LotteryPrize(LotteryPrize.PrizeRarities.common),
                new LotteryPrize(LotteryPrize.PrizeRarities.common),
                new LotteryPrize(LotteryPrize.PrizeRarities.rare),
                new LotteryPrize(LotteryPrize.PrizeRarities.coins, 15000, LotteryPrize.PrizeCategory.coins),
                new LotteryPrize(LotteryPrize.PrizeRarities.coins, 40000, LotteryPrize.PrizeCategory.coins),
            }, 5),

            new LotteryPool(2, new List<LotteryPrize>
            {
                new LotteryPrize(LotteryPrize.PrizeRarities.common),
                new LotteryPrize(LotteryPrize.PrizeRarities.common),
                new LotteryPrize(LotteryPrize.PrizeRarities.rare),
                new LotteryPrize(LotteryPrize.PrizeRarities.coins, 15000, LotteryPrize.PrizeCategory.coins),
                new LotteryPrize(LotteryPrize.PrizeRarities.coins, 40000, LotteryPrize.PrizeCategory.coins),
            }, 5),

            new LotteryPool(3, new List<LotteryPrize>
            {
                new LotteryPrize(LotteryPrize.PrizeRarities.common),
                new LotteryPrize(LotteryPrize.PrizeRarities.common),
                new LotteryPrize(LotteryPrize.PrizeRarities.common),
                new LotteryPrize(LotteryPrize.PrizeRarities.common),
                new LotteryPrize(LotteryPrize.PrizeRarities.rare),
                new LotteryPrize(LotteryPrize.PrizeRarities.coins, 10000, LotteryPrize.PrizeCategory.coins),
                new LotteryPrize(LotteryPrize.PrizeRarities.coins, 10000, LotteryPrize.PrizeCategory.coins),
                new LotteryPrize(LotteryPrize.PrizeRarities.coins, 10000, LotteryPrize.PrizeCategory.coins),
                new LotteryPrize(LotteryPrize.PrizeRarities.coins, 15000, LotteryPrize.PrizeCategory.coins),
                new LotteryPrize(LotteryPrize.PrizeRarities.coins, 100000, LotteryPrize.PrizeCategory.coins),
            }, 10),
        };


        /// <summary>
        /// Starts at -1, and the setter can never store -1. A value of -1 therefore means the index
        /// is unset.
        /// </summary>
        private static int nextPrizeToOpenIndex = -1;

        public static int NextPrizeToOpenIndex
        {
            get { return nextPrizeToOpenIndex; }
            // Writes are clamped to 0..11, so 12 is stored as 11 and -3 as 0.
            set { nextPrizeToOpenIndex = Mathf.Clamp(value, 0, 11); }
        }


        /// <summary>
        /// Unlike the index properties, this setter does no clamping or checking. Setting
        /// CurrentPoolIndex does not update this value, and setting this does not update the index.
        /// </summary>
        public static LotteryPool CurrentPoolValue
        {
            get { return currentPoolValue; }
            set { currentPoolValue = value; }
        }

        /// <summary>
        /// Only removes the stored key from PlayerPrefs. The in-memory currentPoolIndexCache keeps
        /// its value.
        /// </summary>
        public static void ClearPlayerPrefsOfPool()
        {
            PlayerPrefs.DeleteKey("LotteryCurrentPoolIndex");
        }


        /// <summary>
        /// Reverses LotteryPrizeToQuaternion: x is the rarity, y the id, z the reward and w the
        /// category. Each float is cast to int, which truncates toward zero. Whole numbers up to
        /// 16777216 in size survive exactly, so a reward of 100000f comes back as 100000.
        /// </summary>
        public static LotteryPrize QuaternionToLotteryPrize(Quaternion quaternionData)
        {
            int prizeRarity = (int) quaternionData.x;
            int prizeId = (int) quaternionData.y;
            int prizeReward = (int) quaternionData.z;
            int prizeCategory = (int) quaternionData.w;
            return new LotteryPrize((LotteryPrize.PrizeRarities) prizeRarity, prizeId, prizeReward,
                (LotteryPrize.PrizeCategory) prizeCategory);
        }


        /// <summary>
        /// Uses the same x/y/z/w layout that QuaternionToLotteryPrize reads. Integer fields turn
        /// into floats, so a round trip is exact only while each value stays within ±16777216.
        /// </summary>
        public static Quaternion LotteryPrizeToQuaternion(LotteryPrize prize)
        {
            return new Quaternion((int) prize.prizeRarity, prize.PrizeId, prize.reward, (int) prize.prizeCategory);
        }
    }
    #endregion
}
