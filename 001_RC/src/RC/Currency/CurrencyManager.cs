/*
 * Keeps a lazily filled static cache with one Currency object per CurrencyType, and sends
 * spending, grants, overwrites and conversions through it. GetCurrency creates an entry on first
 * request, then loads its saved state from prefs. Coins start from
 * CoreDataLoader.coinsStartingBalance and every other type starts from zero. Spending plays a
 * sound, and spends and grants report a signed change to Analytics when an instance exists. The
 * int-and-type overloads wrap their arguments in a CurrencyItem and hand them to the item
 * versions. ClearAllCurrency empties the cache, so the next access rebuilds each entry from prefs.
 */
using System.Collections.Generic;
using UnityEngine;
using RC.SDK;
using RC.UI;
using System;

namespace RC.Currency
{
	public class CurrencyManager
	{
		/// <summary>
		/// Passed to Analytics as the cause of a balance change. The value none skips logging in
		/// AddMoney, but BuyItem still logs it.
		/// </summary>
		public enum REASON_OF_CHANGE
		{
			buy_location,
			buy_part,
			upgrade_part,
			buy_equipment,
			convert_currency,
			christmas_token_found,
			coupon_gift,
			game_gift,
			provide_purchase,
			level_complete_coins,
			level_drop_box,
			level_coins,
			halloween_loot_coins,
			flight_time,
			flip,
			DEV,
			buy_gift,
			buy_checkpoint,
			rewarded_video_level_end,
			roulette_get_coins,
			provide_inapp,
			buy_garage_slot,
			buy_daily_lives,
			rate_me,
			ktplay_gift,
			none,
			chest_buy,
			planet,
            challenge,
            rewarded_ads,
            gift,
            challenge_complete_crystals,
			provide_inapp_sale,
			provide_trophy,
			buy_spins,
			buy_ticket,
			level_up,
			lottery,

		}

		/// <summary>
		/// Shared by all callers, and entries stay until ClearAllCurrency runs.
		/// </summary>
		private static Dictionary<CurrencyType, Currency> currencies = new Dictionary<CurrencyType, Currency>();

		public static float TOKENS_TO_COINS_RATE = 100f;

		public CurrencyManager()
		{

		}

		static Currency initializeCurrency(CurrencyType currencyType)
		{
			switch (currencyType)
			{
				case CurrencyType.COINS:
					return new Currency(CurrencyType.COINS, CoreDataLoader.coinsStartingBalance);
				case CurrencyType.CRYSTALS:
					return new Currency(CurrencyType.CRYSTALS, 0);
				default:
					return new Currency(currencyType, 0);
			}
		}

		public static Currency GetCurrency(CurrencyType currencyType)
		{
			// The starting balance is set before LoadFromPrefs runs. Each type is created and
			// loaded only once per cache lifetime.
			if (!currencies.ContainsKey(currencyType))
			{
				currencies[currencyType] = initializeCurrency(currencyType);
				currencies[currencyType].LoadFromPrefs();
			}

			return currencies[currencyType];
		}

		#region CurrencyItem methods
		public static void TryBuy(CurrencyItem item, REASON_OF_CHANGE reason, object sender, Action<object> onBuy, Action<object> onDiscard = null)
		{
			// Without onBuy, nothing happens at all: there is no spend and no prompt.
			if (onBuy == null)
				return;

			if (CanBuy(item.Money, item.CurrencyType))
			{
				Buy(item.Money, item.CurrencyType, reason);
				onBuy(sender);
			}
			else if (MessageBox.instance != null)
			{
				// If the player can't pay and there is no MessageBox, the call ends silently, and
				// onDiscard is not invoked from here.
				MessageBox.instance.showMessageBox(item, reason, sender, onBuy, onDiscard);
			}
		}

		public static bool CanBuyItem(CurrencyItem item)
		{
			// The price is compared by magnitude, so Money -50 still needs a balance of at least
			// 50.
			return GetCurrency(item.CurrencyType).GetBalance() >= Math.Abs(item.Money);
		}

		public static void BuyItem(CurrencyItem item, REASON_OF_CHANGE reason)
		{
			AudioManager.PlayFx(AudioManager.ClipNameID.Click_sold);
			GetCurrency(item.CurrencyType).SpendMoney(item.Money);

			if (Analytics.Instance != null)
			{
				// The logged delta is the negated price, so spending 30 logs -30.
				Analytics.Instance.LogEventBalanceChange(reason, -1 * item.Money, GetCurrency(item.CurrencyType).BalanceItem);
			}
		}

		public static void AddMoney(CurrencyItem item, REASON_OF_CHANGE reason)
		{
			GetCurrency(item.CurrencyType).AddMoney(item.Money);
			if (reason != REASON_OF_CHANGE.none && Analytics.Instance != null)
			{
				Analytics.Instance.LogEventBalanceChange(reason, item.Money, GetCurrency(item.CurrencyType).BalanceItem);
			}
		}

		public static void SetMoney(CurrencyItem item)
		{
			GetCurrency(item.CurrencyType).SetMoney(item.Money);
		}

		public static int NeedMoreMoney(CurrencyItem item)
		{
			// A price of 120 with a balance of 80 returns 40. With a balance of 200 it returns 0,
			// never a negative number.
			return Math.Max(0, item.Money - GetCurrency(item.CurrencyType).Balance);
		}

		#endregion

		public static void ClearAllCurrency()
		{
			currencies.Clear();
		}

		#region maintain methods ( keep backward compatible )
		public static bool CanBuy(int money, CurrencyType currencyType)
		{
			return CanBuyItem(new CurrencyItem(money, currencyType));
		}

		public static void Buy(int money, CurrencyType currencyType, REASON_OF_CHANGE reason)
		{
			BuyItem(new CurrencyItem(money, currencyType), reason);
		}

		public static void AddMoney(int money, CurrencyType currencyType, REASON_OF_CHANGE reason)
		{
			AddMoney(new CurrencyItem(money, currencyType), reason);
		}

		public static void SetMoney(int money, CurrencyType currencyType)
		{
			SetMoney(new CurrencyItem(money, currencyType));
		}

		public static int NeedMoreMoney(int money, CurrencyType currencyType)
		{
			return NeedMoreMoney(new CurrencyItem(money, currencyType));
		}

		public static CurrencyItem ConvertMoney(CurrencyItem source, float convertionRate, CurrencyType targetCurrency)
		{
			// The cast truncates toward zero, so 7 at rate 0.5 gives 3.
			return new CurrencyItem((int)(source.Money * convertionRate), targetCurrency);
		}

		public static void ConvertMoney(int amount, float convertionRate, CurrencyType fromCurrency, CurrencyType targetCurrency)
		{
			// The amount is clamped to the source balance, so a request for 500 with a balance of
			// 300 converts 300. At rate 0.01 that credits 3. The target is credited before the
			// source is charged.
			amount = Math.Min(amount, GetCurrency(fromCurrency).Balance);
			AddMoney((int)(amount * convertionRate), targetCurrency, REASON_OF_CHANGE.convert_currency);
			Buy(amount, fromCurrency, REASON_OF_CHANGE.convert_currency);
		}

		public static void ConvertAllMoney(float convertionRate, CurrencyType fromCurrency, CurrencyType targetCurrency)
		{
			// Converts the entire current source balance.
			ConvertMoney(GetCurrency(fromCurrency).Balance, convertionRate, fromCurrency, targetCurrency);
		}
		#endregion
	}
}
