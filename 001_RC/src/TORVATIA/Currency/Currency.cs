using System;
using static RC.DataItem.ConfigDataPacket;
using RC.UI;
using UnityEngine;

namespace RC.Currency
{


	/// <summary>
	/// Holds one currency balance in memory, stores it in PlayerPrefs under "Currency_" plus its
	/// type, and keeps a hash of it to detect edits.
	/// </summary>
	public class Currency {
		
		
		public CurrencyType CurrencyType;           
		
		private bool enabled = true;    // активна ли валюта;
		private int balance; // баланс
		private int balanceHash;
		private int defaultMoney; // деньги с которыми стартует игрок, здесь задается
		
		
		public Action onBalanceChange = () => { };      // при изменении баланса;
		public Action onEnableChanged = () => { };      // при включении/выключении валюты;
		
		
		/*
		 * Конструктор валюты, параметра enabled нет, так как не используется
		 */
		internal Currency(CurrencyType currencyType, int defaultMoney = 0)
		{
			this.defaultMoney = defaultMoney;
			this.CurrencyType = currencyType;
		}
		
		
		
		/// <summary>
		/// Баланс валюты.
		/// </summary>
		public int Balance 
		{
			// If the stored hash no longer matches the balance, the balance is reset to 0, which
			// also saves it and raises onBalanceChange, before the value is returned.
			get 
			{
				int hash = CoreDataProtection.CalculateHash (CurrencyType.ToString (), balance.ToString ());
				if (balanceHash != hash) {
					SetBalance (0);
				}
				return GetBalance();
			}
			

			set
			{
				// Compares against the raw field without checking the hash, so an equal value
				// causes no save and no event.
				if (value != GetBalance()) SetBalance(value);
			}
		}
		
		
		/// <summary>
		/// Получить предмет валюты с соответствующим балансом.
		/// </summary>
		public CurrencyItem BalanceItem
		{
			get { return new CurrencyItem (Balance, CurrencyType); }
		}
		
		
		/// <summary>
		/// Активна ли валюта?
		/// </summary>
		public bool Enabled
		{
			get { return enabled; }
			private set
			{
				if (enabled != value)
				{
					enabled = value;
					onEnableChanged();
				}
			}
		}
		
		
		
		public int DefaultMoney
		{
			get { return defaultMoney; }
		}
		
		
		/// <summary>
		/// Отформатированное значение баланса в соответствии
		/// с типом валюты (12.1KB например).
		/// </summary>
		public string FormattedValue 
		{
			get { return TextFormatter.FormatCurrency(GetBalance(), CurrencyType); }
		}
		
		
		
		
		
		/// <summary>
		/// Получить баланс валюты.
		/// </summary>
		/// <returns>Баланс валюты.</returns>
		public int GetBalance()
		{
			return balance;
		}
		
		
		/// <summary>
		/// Установить баланс валюты.
		/// </summary>
		/// <param name="balance">Устанавливаемый баланс валюты.</param>
		public void SetBalance(int balance)
		{
			if (this.balance != balance)
			{
				// Negative results are clamped to 0. The equality check runs before clamping, so
				// setting -5 on a balance of 0 still saves and raises the event. The hash must be
				// refreshed before anything reads Balance again, or the getter will reset the
				// balance.
				this.balance = Math.Max(balance, 0);
				balanceHash = CoreDataProtection.CalculateHash (CurrencyType.ToString (), this.balance.ToString ());
				SaveToPrefs ();
				if (onBalanceChange != null)
					onBalanceChange();
			}
		}
		
		
		/// <summary>
		/// Добавить деньги в баланс.
		/// </summary>
		/// <param name="money">Количество денег.</param>
		public void AddMoney(int money)
		{
			// Plain int addition. A sum past int.MaxValue wraps negative and is then clamped to 0.
			SetBalance(GetBalance() + money);
		}
		
		
		/// <summary>
		/// Установить баланс в указанное кол-во денег.
		/// </summary>
		/// <param name="money">Количество денег.</param>
		public void SetMoney(int money)
		{
			SetBalance(money);
		}
		
		
		/// <summary>
		/// Потратить деньги на что-либо.
		/// </summary>
		/// <param name="money">Количество расходуемых денег.</param>
		public void SpendMoney(int money)
		{
			SetBalance(GetBalance() - money);
		}
		
		
		/// <summary>
		/// Загружает баланс валюты из постоянной памяти в оперативную.
		/// </summary>
		public void LoadFromPrefs()
		{
			var key = "Currency_" + CurrencyType;
			// A missing key yields DefaultMoney. The check below then decides whether that value
			// is accepted.
			int money = PlayerPrefs.GetInt(key, DefaultMoney);
			// A value that fails verification is replaced by 0, and its key is removed.
			if (!CoreDataProtection.CheckData (key, money.ToString ())) {
				money = 0;
				PlayerPrefs.DeleteKey (key);
			}
			
			if (SplashDevMenu.isLogDebugInfo)
				Debug.Log("Currency.LoadFromPrefs : Load currency " + CurrencyType + " balance " + money);
			
			// This saves again only if the loaded value differs from the current in-memory
			// balance.
			SetBalance(money);
		}
		
		
		/// <summary>
		/// Сохраняет баланс валюты из оперативной памяти в постоянную.
		/// </summary>
		public void SaveToPrefs()
		{
			if (SplashDevMenu.isLogDebugInfo)
				Debug.Log("Currency.SaveToPrefs : Start save currency " + CurrencyType + " balance " + balance);
			
			var key = "Currency_" + CurrencyType;
			
			PlayerPrefs.SetInt(key, balance);
			// The check data is written right after the value, so the next load can verify the
			// pair.
			CoreDataProtection.WriteCheckData (key, balance.ToString ());
			
			if (SplashDevMenu.isLogDebugInfo)
				Debug.Log("Currency.SaveToPrefs : Save currency complete");
		}
		
		
		
		public void DisableCurrency()
		{
			Enabled = false;
		}
		
		
		public void EnableCurrency()
		{
			Enabled = true;
		}
		
		
		public override string ToString()
		{
			return FormattedValue;
		}
	}


	
	/// <summary>
	/// Предмет меняющейся валюты (содержит всю информацию о ней).
	/// </summary>
	[Serializable]
	public class CurrencyItem
	{
		[SerializeField]
		public int Money;
		[SerializeField]
		public CurrencyType CurrencyType;
		
		const int COINS_PER_CRYSTAL = 125;
		
		
		public CurrencyItem(int money, CurrencyType currencyType)
		{
			Money = money;
			CurrencyType = currencyType;
		}

		
		
		/// <summary>
		/// Отформатированное значение баланса в соответствии
		/// с типом валюты (12.1KB например).
		/// </summary>
		public string FormattedValue 
		{
			get { return TextFormatter.FormatCurrency(Money, CurrencyType); }
		}
		
		
		/// <summary>
		/// Отформатированное значение типа валюты.
		/// </summary>
		public string FormattedType 
		{
			get { return TextFormatter.FormatType(CurrencyType); }
		}


		/// <summary>
		/// Рассчитывает необходимое кол-во кристаллов для конвертации 
		/// </summary>
		/// <returns>the needed crystals for conversion.</returns>
		/// <param name="resultOfConversion">Какая валюта и в каком кол-ве будет получена</param>
		public CurrencyItem NeedCrystalsForConversion(CurrencyItem resultOfConversion = null)
		{
			switch (CurrencyType)
			{
			case CurrencyType.CRYSTALS:
				resultOfConversion = this;
				if(resultOfConversion != null)
				{
					resultOfConversion.Money = Money;
					resultOfConversion.CurrencyType = CurrencyType.CRYSTALS;
				}
				return this;
			case CurrencyType.COINS:
				// Rounds up to whole crystals. For 300 coins, 300/125 = 2.4, so 3 crystals are
				// needed and resultOfConversion receives 375 coins.
				var crystalsCount = (int)Mathf.Ceil ((float)Money / COINS_PER_CRYSTAL);
				if(resultOfConversion != null)
				{
					resultOfConversion.Money = crystalsCount * COINS_PER_CRYSTAL;
					resultOfConversion.CurrencyType = CurrencyType.COINS;
				}
				return new CurrencyItem(crystalsCount, CurrencyType.CRYSTALS);
			default:
				resultOfConversion = null;
				return null;
			}
		}



		public override string ToString()
		{
			return FormattedValue;
		}
		
		
		public override bool Equals(object obj)
		{
			if (obj == null || !(obj is CurrencyItem))
				return false;
			
			CurrencyItem otherItem = obj as CurrencyItem;
			return (Money == otherItem.Money && CurrencyType == otherItem.CurrencyType);
		}
		
		
		public override int GetHashCode()
		{
			// Items that are Equal share Money and CurrencyType, so they also share this hash.
			return Money + (int)CurrencyType;
		}


		public CurrencyConfigItem ToCurrencyConfigItem ()
		{
			CurrencyConfigItem currencyConfigItem = new CurrencyConfigItem () {
					count = Money,
					type = CurrencyType
				};
			return currencyConfigItem;
		}
	}
}
