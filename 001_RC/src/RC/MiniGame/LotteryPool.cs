/*
 * Models a lottery pool and the prizes it holds. A pool pairs a prize list with a parallel list of
 * used flags, and draws one unused prize at random. GetRandomUnusedRealPrize calls
 * GetRandomUnusedRealPrizeId. On success it records the chosen index on
 * LotteryPoolData.CurrentPoolValue and in PlayerPrefs, then returns the prize. Prize rarity and
 * category are serialized to JSON as strings rather than numbers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RC.DataItem;
using RC.UI;
using RC;
using Object = UnityEngine.Object;

namespace RC.MiniGame
{
	public class LotteryPool
	{
		/// <summary>
		/// Matches the constructor's default count of 5.
		/// </summary>
		public int poolPrizesCount = 5;
		public int poolNumber = -1;
		public List<LotteryPrize> poolPrizeList = new List<LotteryPrize>();
		/// <summary>
		/// One flag per prize slot; false means index i can still be drawn. Indexes taken from this
		/// list are used directly on poolPrizeList, so both lists must keep the same length and
		/// order. The constructor leaves this list empty, so nothing can be drawn until it is
		/// filled.
		/// </summary>
		public List<bool> PoolPrizeStatusList = new List<bool>();
		/// <summary>
		/// -1 means no prize index is chosen.
		/// </summary>
		public int poolRealPrizeIndex = -1;
		
		public LotteryPool(int _poolNumber, List<LotteryPrize> _poolPrizeList, int _poolPrizesCount=5)
		{
			poolNumber = _poolNumber;
			poolPrizesCount = _poolPrizesCount;
			poolPrizeList = _poolPrizeList;
		}

		/// <summary>
		/// Collects every index whose flag is false and returns one at random. Random.Range with
		/// int arguments excludes the upper bound: with unused indexes {0,2,4} it picks position
		/// 0..2 and so returns 0, 2 or 4. If nothing is left, it clears this pool's
		/// poolRealPrizeIndex and returns -1.
		/// </summary>
		public int GetRandomUnusedRealPrizeId()
		{
			List<int> unusedRealPrizeIndexes = new List<int>();
			for (int i = 0; i < PoolPrizeStatusList.Count; i++) {
				if(PoolPrizeStatusList[i] == false)
					unusedRealPrizeIndexes.Add(i);
			}
			if (unusedRealPrizeIndexes.Count > 0) {
				int lotteryPrizeIndex = UnityEngine.Random.Range (0, unusedRealPrizeIndexes.Count);
                return unusedRealPrizeIndexes [lotteryPrizeIndex];
			} else {
				poolRealPrizeIndex = -1;
				return -1;
			}
		}

		/// <summary>
		/// The drawn index is stored on LotteryPoolData.CurrentPoolValue, not on this instance, and
		/// is also saved under a PlayerPrefs key so it survives restarts. Returns null when every
		/// slot is used or the status list is empty.
		/// </summary>
		public LotteryPrize GetRandomUnusedRealPrize()
		{
			int lotId = GetRandomUnusedRealPrizeId();
			if (lotId != -1) {
				LotteryPoolData.CurrentPoolValue.poolRealPrizeIndex = lotId;
				PlayerPrefs.SetInt ("LotteryPoolRealPrizeIndex", LotteryPoolData.CurrentPoolValue.poolRealPrizeIndex);
				return poolPrizeList [lotId];
			} else {
				return null;
			}
		}

		public static void LoadConfigParam(int number, int value, float probability)
		{
		

		}
	}

    [System.Serializable]
    public class LotteryPrize {
        /// <summary>
        /// StringEnumConverter makes Json.NET write and read these values through their EnumMember
        /// strings, for example rare as "rare", instead of as integers.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum PrizeRarities
        {
            [EnumMember(Value = "None")]
            None,
            [EnumMember(Value = "common")]
            common,
            [EnumMember(Value = "rare")]
            rare,
            [EnumMember(Value = "coins")]
            coins
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public enum PrizeCategory
        {
            [EnumMember(Value = "None")] None,
            [EnumMember(Value = "part")] part,
            [EnumMember(Value = "equip")] equip,
            [EnumMember(Value = "coins")] coins
        }

        public PrizeRarities prizeRarity;
        public PrizeCategory prizeCategory;
		public int PrizeId = -1;
		public int reward = -1;
        /// <summary>
        /// Constructor without an id, so PrizeId keeps its -1 default. Reward also defaults to -1
        /// when it is omitted.
        /// </summary>
        public LotteryPrize(PrizeRarities _prizeRarity, int _reward=-1, PrizeCategory _prizeCategory = PrizeCategory.None){
            this.prizeRarity = _prizeRarity;
            reward = (int)_reward;
            prizeCategory = _prizeCategory;
        }
		public LotteryPrize(PrizeRarities _prizeRarities, int _prizeId, int _reward, PrizeCategory _prizeCategory)
		{
			this.prizeRarity = _prizeRarities;
			this.PrizeId = _prizeId;
			this.reward = _reward;
			this.prizeCategory = _prizeCategory;
		}
	}
}
