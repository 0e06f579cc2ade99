/*
 * Tracks progress for one challenge mode: an array of per-level statuses, the tier statuses and
 * completed counts derived from it, a regenerating attempts counter, and the choice of the daily
 * challenge level. Changes to levels go through the LevelsStatus setter, SetStatusOfLevel,
 * UnlockLevels or LockLevels. These lead to UpdateCountOfCompletedLevels, which rebuilds the tier
 * caches, fires the tier events and saves the statuses. Attempts are kept in PlayerPrefs under
 * keys prefixed with the challenge name, and a server-time timer refills them while they are below
 * MaxAttempts. The alarm callbacks registered in the constructor can also add attempts, and public
 * tier methods take one-based tier numbers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using RC.SDK;
using RC.UI;
using RC.Currency;

namespace RC
{
	/// <summary>
	/// Данные, соответсвующие режиму Не Твоя Луна.
	/// Кроме просто боеспометов и сложности,
	/// здесь описываются также данные по преодлению 
	/// этапов - По факту уровень или шаг в паноРаме уровня.
	/// </summary>
	public class ChallengeData : GameMode.IDataOfGameMode
	{
		/// <summary>
		/// Количество попыток, потребовавшихся на прохождение каждого из этапов.
		/// </summary>
		public static int[] TotalCountOfTry;

		#region Среда

		/// <summary>
		/// Ключ по которму вести запись в PlayerPrefs
		/// </summary>
		private string playerPrefsKey;

		/// <summary>
		/// Имя игрового режима. Нужно для 
		/// формирования префсов и мелких зависимостей
		/// </summary>
		private string nameOfChallenge;
		
		/// <summary>
		/// КЭШ для количества пройденных уроней. Обновляется автоматически
		/// </summary>
		private int completedCountCache = 0;
		
		/// <summary>
		/// КЭШ для массива статусов уровней
		/// </summary>
		private ChallengeData.ChallengeStatus[] levelsStatusCache;

		/// <summary>
		/// Sentinel stored in maxAttempts to mark that the value has not yet been read from
		/// PlayerPrefs.
		/// </summary>
		protected const int ERROR = -947975;

		#endregion

		#region Допустимые значения
		
		/// <summary>
		/// Used only by DailyLivePrice: with these values and 2 purchases today the price is 1*3 +
		/// 1*2 = 5 crystals.
		/// </summary>
		public static int LIFE_BUY_COUNT = 3;
		public static int LIFE_PRICE = 1;
		public static int LIFE_PRICEADD = 1;

		/// <summary>
		/// Default queue of level indices served as daily challenges before random ones; a copy is
		/// stored under "DailyChallengePreloadIndex" and consumed from its front.
		/// </summary>
		private static readonly List<int> PRELOAD_DAILY_CHALLANGE = new List<int>()
		{
			5,
			41,
			57,
			11,
			60,
			43,
			21,
			50,
			53,
			38
		};

		/// <summary>
		/// Статусы пройдённости\открытости уровня в режиме Луны
		/// </summary>
		public enum ChallengeStatus : int
		{
			/// <summary>
			/// The numeric values (0, 1, 2) are written as digits into the check string in
			/// SaveChallengLevels, so reordering members changes stored data.
			/// </summary>
			LOCKED,
			UNLOCKED,
			COMPLETED
		}

		/// <summary>
		/// Количество колонок в тире ачивки на карте - в редакторе мы менять это не можем
		/// </summary>
		public const int COLUMS_IN_TIER = 5;
		public const int LINES_IN_TIER = 2;
		/// <summary>
		/// Ten levels per tier: one-based tier k covers level indices (k-1)*10 through k*10-1.
		/// </summary>
		public const int LEVELS_IN_TIER = COLUMS_IN_TIER * LINES_IN_TIER;

		/// <summary>
		/// КЭШ для статусов Панно уровней. Обновлятется, когда статусы уровней обновляются
		/// </summary>
		private ChallengeData.ChallengeStatus[] tiersCache;

		/// <summary>
		/// КЭШ для Количество пройденных уровней для каждого тира.
		/// </summary>
		private int[] countsOfCompletedLevelsInTier;

		public Dictionary<int, int> Rewards = new Dictionary<int, int>();

		/// <summary>
		/// Наград кристаллов за прохождение тира - по индексу это тир
		/// </summary>
		private List<int> rewardOfTiers = new List<int>();
		
		/// <summary>
		/// Доступно событие на смену статуса Панно уровней. 
		/// </summary>
		public System.Action<int,ChallengeData.ChallengeStatus> ChallengeTierStatusChangedAction = (int tierNumber, ChallengeData.ChallengeStatus tierStatus)=>{};
		/// <summary>
		/// Both events start as empty lambdas, so updateTierStatus can invoke them without null
		/// checks; they receive the one-based tier number.
		/// </summary>
		public System.Action<int, int> CountOfCompletedLevelChangedAction = (int tierNumber, int count)=>{};
		/// <summary>
		/// Коэффициент для высчитавания стоимости Панно уровней.
		/// </summary>
		public static int REWARD_TIER_COEFFICIENT = 100;

		public static int REWARD_DAILY_CHALLENGE_COINS = 1000;
		public static int REWARD_AD_DAILY_CHALLENGE_CRYSTALS = 3;
		public static int REWARD_DAILY_CHALLENGE_CRYSTALS = 2;
		public static int REWARD_DAILY_CHALLENGE_SPIN = 1;
		
		public static float CHALLANGE_XP_COEF = 10.0f;
		public static float DC_XP_COEF = 100.0f;

		#endregion

		/// <summary>
		/// nameOfChallenge prefixes every PlayerPrefs key, timer id and alarm id used below; the
		/// static alarm events let attempts be restored by alarms.
		/// </summary>
		public ChallengeData(string nameOfChallenge)
		{
			this.nameOfChallenge = nameOfChallenge;
			AlarmListner.OnAlarmAction += onAlarmAction;
			AlarmListner.CheckAlarms += checkAlarms;
		}

		/// <summary>
		/// Количество успешно пройденных на данный момент уровней в этом режиме
		/// </summary>
		public int CompletedCount
		{
			get
			{
				return completedCountCache;
			}
		}

		/// <summary>
		/// Доступ к массиву статусов уровней
		/// </summary>
		public ChallengeData.ChallengeStatus[] LevelsStatus
		{
			get
			{
				// When the cache is missing or shorter than GameModeChallenges.CountOfLevels, it
				// is passed to CoreDataLoader.ApplyMoonLevels, and the getter then returns
				// whatever levelsStatusCache holds.
				if (levelsStatusCache == null || levelsStatusCache.Length < GameModeChallenges.CountOfLevels)
				{
					CoreDataLoader.ApplyMoonLevels(levelsStatusCache);
				}

				return levelsStatusCache;
			}
			set
			{
				// Assigning through the setter recomputes counts and tier statuses, which also
				// saves the array.
				levelsStatusCache = value;
				UpdateCountOfCompletedLevels();
			}
		}

		#region Попытки и таймер
		/// <summary>
		/// Not in current period have attempts
		/// </summary>
		public bool DoesAttemptsExists { get { return true; } }

		/// <summary>
		/// Seconds to next attempt or zero
		/// </summary>
		public float NextAttemptsIn { 
			get 
			{
							// If the timer is idle, updateTimer may start it, so Remaining is read
							// again after the call.
							float result = timer.Remaining;
							if (!timer.IsActive)
							{
								updateTimer();
								result = timer.Remaining;
							}
							return result;
			} 
		}

		/// <summary>
		/// Обновить представление попыток пользователя
		/// </summary>
		public Action LivesWasChanged { get; set; }

		public int AttemptsBigIcon { get { return 91; }}

		public int AttemptsSmallIcon { get { return 3; }}

		public RC.Currency.CurrencyItem AttemptsPrice 
		{
			get {
				return new RC.Currency.CurrencyItem(DailyLivePrice, CurrencyType.CRYSTALS);
			}
		}

		public static int DailyLivePrice
		{
			get
			{
				// Base price of a pack plus a surcharge per pack already bought today; each
				// OnBuyAttempts raises the next price by LIFE_PRICEADD.
				return ChallengeData.LIFE_PRICE * ChallengeData.LIFE_BUY_COUNT +
					ChallengeData.LIFE_PRICEADD * ChallengeData.TodayLiveBoughtCount;
			}
		}

		public static int TodayLiveBoughtCount
		{ 

			get
			{
				return todayLiveBoughtCount;
			}
			set
			{
				// Writes through CoreDataSaver only when the value actually changes.
				if(todayLiveBoughtCount!=value)
				{
					todayLiveBoughtCount = value;
					CoreDataSaver.SaveMoonTodayLiveBoughtCount();
				}
			}
		}

		private static int todayLiveBoughtCount = 0;

		public void OnBuyAttempts()
		{
			TodayLiveBoughtCount++;
		}

		protected int maxAttempts = ERROR;

		/// <summary>
		/// Максимум разрешённых попыток.
		/// </summary>
		public int MaxAttempts
		{ 
			get {
				// Loaded lazily on first read, defaulting to 3 when nothing is stored.
				if (maxAttempts == ERROR) {
					maxAttempts = PlayerPrefs.GetInt (nameOfChallenge + "MaxAttempts", 3);
				}
				return maxAttempts;
			}
			set {
				int prevMaxAttempts = maxAttempts;
				maxAttempts = value;
				PlayerPrefs.SetInt (nameOfChallenge + "MaxAttempts", maxAttempts);
				// If attempts were full under the old maximum they are refilled to the new one:
				// max 3, attempts 3, set to 5 gives 5 attempts. If they are below the new maximum,
				// the timer is started instead.
				if(attempts == prevMaxAttempts) {
					Attempts = value;
				} else if (attempts < MaxAttempts) {
					updateTimer();
				}
			}
		}

		/// <summary>
		/// Кол-во доступных попыток на данный момент
		/// (Пламени на данный момент)
		/// </summary>
		protected int attempts;
		public int Attempts
		{ 
			get { 
				return attempts; 
			}
			set {
				// Negative values are clamped to 0; setting the current value returns early with
				// no save, timer update or event.
				value = Mathf.Max(value, 0);
				if(attempts == value) {
					if (SplashDevMenu.isLogDebugInfo) 
						Debug.Log("(12fadd-1) Attempts:" + value +", not changed"); 
					return;
				}     
				else
					if (SplashDevMenu.isLogDebugInfo) 
						Debug.Log("(12fadd-2) Attempts:" + value ); 

				attempts = value;
				// The timer is adjusted before saving, so it runs exactly while attempts are below
				// the maximum; Save flushes PlayerPrefs and LivesWasChanged lets the view refresh.
				updateTimer();

				PlayerPrefs.SetInt (nameOfChallenge+"Attempts", attempts);
				PlayerPrefs.Save();
				if (LivesWasChanged != null){
					LivesWasChanged();
				}
			}
		}
		#endregion
		
		#region доступ к уровням

		/// <summary>
		/// Пересчитать количество пройденных уровней и статусы тиров
		/// </summary>
		public void UpdateCountOfCompletedLevels()
		{
			completedCountCache = 0;

			// Tier count rounds up: 45 levels give 4.5, so 5 tiers, the last holding 5 levels.
			int countOfTierInLunaMode = (int)Mathf.Ceil((float)this.LevelsStatus.Length / (float)ChallengeData.LEVELS_IN_TIER);
			Debug.Log("(12fadd-9) Count of tiers : " + countOfTierInLunaMode);
			// The tier arrays are recreated and reset to LOCKED and 0. updateTierStatus therefore
			// compares against those values, and its events fire on every recompute for each tier
			// that is not LOCKED or has completed levels.
			tiersCache = new ChallengeData.ChallengeStatus[countOfTierInLunaMode];
			countsOfCompletedLevelsInTier = new int[countOfTierInLunaMode];

			for (int i = 0; i < countOfTierInLunaMode; i++)
			{
				tiersCache[i] = ChallengeData.ChallengeStatus.LOCKED;
				countsOfCompletedLevelsInTier[i] = 0;
			}

			for (int tierNumber = 0; tierNumber < tiersCache.Length; tierNumber ++)
			{
				int beginIndex = tierNumber * LEVELS_IN_TIER;
				// Min clamps the final, possibly partial tier to the end of the level array.
				int endIndex = Mathf.Min(beginIndex + LEVELS_IN_TIER, this.LevelsStatus.Length);

				for(int levelIndex = beginIndex; levelIndex < endIndex; levelIndex++)
				{
					ChallengeData.ChallengeStatus levelStatus = this.LevelsStatus[levelIndex];
					if(levelStatus == ChallengeData.ChallengeStatus.COMPLETED)
					{
						completedCountCache++;
					}
				}

				// Passes the zero-based tier index; the events inside convert it back to
				// one-based.
				this.updateTierStatus(tierNumber, beginIndex, endIndex);
			}

			SaveChallengLevels();
		}

		/// <summary>
		/// Сохранить статусы уровней челленджа в префсы.
		/// </summary>
		public void SaveChallengLevels()
		{
			// After saving through CoreDataSaver, the statuses are joined as digits for the check
			// data: COMPLETED, COMPLETED, UNLOCKED, LOCKED gives "2210".
			CoreDataSaver.SaveChallengLevels(nameOfChallenge + "ChallengeLevelsStatus", levelsStatusCache);

			string allStatuses = string.Empty;
			foreach (ChallengeData.ChallengeStatus status in levelsStatusCache)
			{
				allStatuses += ((int)status).ToString();
			}
			CoreDataProtection.WriteCheckData("MoonChallengeLevelsStatus", allStatuses);
		}

		/// <summary>
		/// Текущая правильная ачивка-панно. Указывает на то, какие уровни показать, и сделать их активными
		/// </summary>
		public ChallengeData.ChallengeStatus GetTierStatus(int tierNumber)
		{
			// Tier numbers are one-based, so tier 1 reads tiersCache[0].
			int tirIndex = tierNumber-1;
			// Rebuilds the caches lazily when levels are known; when the level array is also null,
			// only an error is logged.
			if (tiersCache == null) 
			{
				if (levelsStatusCache == null)
				{
					Debug.LogErrorFormat("(12fadd-5) Tire {0}. Try get status tier. LevelsStatus == null, tiersCache == null", tierNumber);
				}
				else
				{
					Debug.LogFormat("(12fadd-6) Tire {0}. Try get status tier. LevelsStatus != null, tiersCache == null", tierNumber);
					this.UpdateCountOfCompletedLevels();
				}
			}
			return tiersCache[tirIndex];
		}

		public int GetCountOfCompletedLevelInTier(int tierNumber)
		{
			// Same one-based lookup and lazy rebuild as GetTierStatus, returning the completed
			// count cached for the tier.
			int tirIndex = tierNumber-1;

			if (countsOfCompletedLevelsInTier == null) 
			{
				if (levelsStatusCache == null)
				{
					Debug.LogErrorFormat("(12fadd-7) Tire {0}. Try get count of completed levels in tier. LevelsStatus == null, countsOfCompletedLevelsInTier == null", tierNumber);
				}
				else
				{
					Debug.LogFormat("(12fadd-8) Tire {0}. Try get count of completed levels in tier. LevelsStatus != null, countsOfCompletedLevelsInTier == null", tierNumber);
					this.UpdateCountOfCompletedLevels();
				}
			}
			return countsOfCompletedLevelsInTier[tirIndex];
		}
		#endregion
		#region Награды - Панно уровней
		/// <summary>
		/// Сетит стоимость этапа на указанном тире
		/// </summary>
		public void SetRewardOfTier(int tierNumber, int price)
		{
			int tirIndex = tierNumber-1;
			// Grows the reward list with default rewards up to the index before it is written or
			// read.
			this.checkPriceOfTiersCount(tirIndex);
			rewardOfTiers[tirIndex] = price;
		}

		public int GetRewardOfTier(int tierNumber)
		{
			int tirIndex = tierNumber-1;
			this.checkPriceOfTiersCount(tirIndex);
			return rewardOfTiers[tirIndex];
		}

		private void checkPriceOfTiersCount(int tierNumber)
		{
			// The parameter is a zero-based index: for an empty list and index 2, tiers 1, 2 and 3
			// are appended with 100, 200 and 300.
			while(rewardOfTiers.Count <= tierNumber)
			{
				rewardOfTiers.Add(ChallengeData.GetDefaultRewadOfTier(rewardOfTiers.Count+1));
			}
		}

		public static int GetDefaultRewadOfTier(int tierNumber)
		{
			// Tier 3 gives 3 * 100 = 300.
			return tierNumber*REWARD_TIER_COEFFICIENT;
		}
		#endregion
		#region Статусы уровней
		/// <summary>
		/// Сменить статус панно уровня и вызвать соответствующий ивент.
		/// </summary>
		private void updateTierStatus(int tierIndex, int beginIndex, int endIndex)
		{
			// Starts from COMPLETED; any UNLOCKED level makes the tier UNLOCKED.
			// previousLevelsAreCompleted stays true only until an UNLOCKED or COMPLETED level is
			// met. A LOCKED level while it is still true makes the tier LOCKED, so [L, L, ...]
			// stays LOCKED. A LOCKED level after it turns false unlocks every non-completed level
			// of the tier: [C, L, L] becomes UNLOCKED.
			ChallengeData.ChallengeStatus[] statuses = this.LevelsStatus;
			ChallengeData.ChallengeStatus tierStatus = ChallengeData.ChallengeStatus.COMPLETED;
			int countOfCompletedLevels = 0;
			
			// старый статус тира
			ChallengeData.ChallengeStatus oldTierStatus = this.tiersCache[tierIndex];
			int oldCountOfCompletedLevels = this.countsOfCompletedLevelsInTier[tierIndex];
			
			bool previousLevelsAreCompleted = true;
			for(int levelIndex = beginIndex; levelIndex < endIndex; levelIndex++)
			{
				ChallengeData.ChallengeStatus levelStatus = statuses[levelIndex];
				if(levelStatus == ChallengeData.ChallengeStatus.COMPLETED)
				{
					countOfCompletedLevels++;
				}
				if(levelStatus == ChallengeData.ChallengeStatus.UNLOCKED)
				{
					tierStatus = ChallengeData.ChallengeStatus.UNLOCKED;
					previousLevelsAreCompleted = false;
				}
				else if(levelStatus == ChallengeData.ChallengeStatus.LOCKED)
				{
					if(previousLevelsAreCompleted)
					{
						tierStatus = ChallengeData.ChallengeStatus.LOCKED;
					}
					else
					{
						// callSetter false keeps UnlockLevels from re-entering
						// UpdateCountOfCompletedLevels in the middle of this pass; the unlocked
						// levels are written straight into the cache that this loop reads.
						tierStatus = this.UnlockLevels(beginIndex, endIndex - beginIndex, false);
					}
				}
				else
				{
					previousLevelsAreCompleted = false;
				}
			}
			
			this.tiersCache[tierIndex] = tierStatus;
			this.countsOfCompletedLevelsInTier[tierIndex] = countOfCompletedLevels;

			//подписать на это дело панно
			if(tierStatus != oldTierStatus)
			{
				// The event receives the one-based tier number.
				this.ChallengeTierStatusChangedAction(tierIndex+1, tierStatus);
			}

			if (countOfCompletedLevels != oldCountOfCompletedLevels)
			{
				this.CountOfCompletedLevelChangedAction(tierIndex+1, countOfCompletedLevels );
			}


			
		}

		/// <summary>
		/// Сменить статус уровня на указанный.
		/// Обновить количество успешно пройденных уровней для каждого тира
		/// </summary>
		public void SetStatusOfLevel(int levelIndex, ChallengeData.ChallengeStatus status)
		{
			// Writes into the cache directly; the recompute then refreshes tier caches, fires
			// events and persists the statuses.
			levelsStatusCache[levelIndex] = status;
			this.UpdateCountOfCompletedLevels();
			this.SaveChallengLevels();
		}

		/// <summary>
		/// Открыть следующие уровни за последним успешно пройденным.
		/// Произвести оценку пройдённости ачивкой, так как у нас появились уровни - Пересчитать всё.
		/// Вернуть статус ачивки.
		/// </summary>
		public ChallengeData.ChallengeStatus UnlockLevels(int startLevelIndex, int numberOfLevels, bool callSetter = true)
		{
			// Returns COMPLETED when every level in the range was already completed or the range
			// is empty, otherwise UNLOCKED; completed levels are never downgraded.
			ChallengeData.ChallengeStatus moonStatus = ChallengeData.ChallengeStatus.COMPLETED;
			
			// The end is clamped to the array: start 10, count 10 and 15 levels touch indices 10
			// to 14.
			int endLevelIndex = Mathf.Min(startLevelIndex + numberOfLevels, this.levelsStatusCache.Length);
			for (int levelIndex = startLevelIndex; levelIndex < endLevelIndex; levelIndex++)
			{
				if(levelsStatusCache[levelIndex] == ChallengeData.ChallengeStatus.COMPLETED)
				{
					continue;
				}
				levelsStatusCache[levelIndex] = ChallengeData.ChallengeStatus.UNLOCKED;
				moonStatus = ChallengeData.ChallengeStatus.UNLOCKED;
			}

			if(callSetter)
			{
				// With callSetter true, the setter recomputes all counts and tier statuses and
				// saves.
				this.LevelsStatus = levelsStatusCache;
			}
			
			return moonStatus;
		}

		/// <summary>
		/// Установить для указанного диапазона статус LOCKED
		/// </summary>
		public void LockLevels(int startLevelIndex, int numberOfLevels)
		{
			for(int levelIndex = startLevelIndex; levelIndex < startLevelIndex + numberOfLevels; levelIndex++)
			{
				levelsStatusCache[levelIndex] = ChallengeData.ChallengeStatus.LOCKED;
			}
			// Reassigning the array through the setter triggers the recompute and save after
			// locking.
			this.LevelsStatus = levelsStatusCache;
		}
		#endregion
		#region PlanB - получение случайного ачивку для пункта :Не твоя ачивка

		public static int GetNextRandomDailyChallenge
		{
			get 
			{
				// Runs once per daily period: when the alarm is not active, the preload queue is
				// advanced, the stored random pick is dropped so a new one is rolled, and the
				// alarm is restarted.
				if (!GlobalTimeCounter.AlarmIsActive("DailyChallengeChangeIntexTimer")) 
				{
					if (PlayerPrefs.HasKey ("DailyChallengePreloadIndex"))
					{
						ChallengeData.MoveIndexDailyChallange();
					}
					
					if (PlayerPrefs.HasKey ("DailyChallengeRandomIndex"))
					{
						PlayerPrefs.DeleteKey ("DailyChallengeRandomIndex");
					}
					
					GlobalTimeCounter
						.AddNewAlarm("DailyChallengeChangeIntexTimer",
						             TimerPresets.RestartNewDailyTime,
						             true);
				}

				List<int> preloadDailyChallange = ChallengeData.PRELOAD_DAILY_CHALLANGE;
				// Uses the stored queue if present; otherwise the default list is saved so later
				// calls advance the stored copy.
				if (PlayerPrefs.HasKey ("DailyChallengePreloadIndex"))
				{
					preloadDailyChallange = PlayerPrefsX.GetIntArray("DailyChallengePreloadIndex").ToList();
				}
				else
				{
					PlayerPrefsX.SetIntArray("DailyChallengePreloadIndex", preloadDailyChallange.ToArray ());
				}

				if (preloadDailyChallange.Count > 0)
				{
					int preloadIndex = preloadDailyChallange[0];
					// The queue head is returned unless it is -1, which marks an exhausted queue
					// and falls through to a random level.
					if(preloadIndex != -1)
					{
						if (SplashDevMenu.isLogDebugInfo) 
							Debug.Log("(12fadd-3) ChallengeData.GetNextRandomDailyChallenge from : preloadDailyChallange" + preloadIndex);
						return preloadIndex;
					}
				}

				// Unity's int Range excludes the upper bound, so with 60 levels the pick is 11 to
				// 58. Once stored, that pick is returned until the next period deletes the key.
				int randomDailyId = UnityEngine.Random.Range(11, CoreData.GameModes.Moon.ChallengeData.LevelsStatus.Length - 1);
				if (PlayerPrefs.HasKey ("DailyChallengeRandomIndex"))
				{
					randomDailyId = PlayerPrefs.GetInt ("DailyChallengeRandomIndex", randomDailyId);
				}
				else
				{
					PlayerPrefs.SetInt ("DailyChallengeRandomIndex", randomDailyId);
				}

				if (SplashDevMenu.isLogDebugInfo) 
					Debug.Log("(12fadd-4) ChallengeData.GetNextRandomDailyChallenge from : randomDailyId" + randomDailyId);
				return randomDailyId;
			}
		}

		/// <summary>
		/// Drops the queue head and saves the rest. Removing the last entry stores [-1], so [38]
		/// becomes [-1], and a head of -1 leaves the queue unchanged.
		/// </summary>
		public static void MoveIndexDailyChallange()
		{
			List<int> preloadDailyChallange = ChallengeData.PRELOAD_DAILY_CHALLANGE;
			if (PlayerPrefs.HasKey ("DailyChallengePreloadIndex"))
			{
				preloadDailyChallange = PlayerPrefsX.GetIntArray("DailyChallengePreloadIndex").ToList();
			}
			else
			{
				PlayerPrefsX.SetIntArray("DailyChallengePreloadIndex", preloadDailyChallange.ToArray ());
			}
			
			if (preloadDailyChallange.Count > 0)
			{
				int preloadIndex = preloadDailyChallange[0];
				if(preloadIndex != -1)
				{
					preloadDailyChallange.RemoveRange (0, 1);
					if(preloadDailyChallange.Count == 0)
					{
						preloadDailyChallange.Add (-1);
					}
					
					PlayerPrefsX.SetIntArray("DailyChallengePreloadIndex", preloadDailyChallange.ToArray ());
				}
			}
		}

		public static int HardestDailyIndex
		{
			get
			{
				// Returns the one-based position of the first maximum: tries [2, 5, 5] give 2.
				// Linq's Max throws on an empty array.
				int maxTryCount = TotalCountOfTry.Max();
				int hardLevelIndex = TotalCountOfTry.ToList().IndexOf(maxTryCount) + 1;
				return hardLevelIndex;
			}
		}

		public int FailsOnDaily
		{
			get
			{
				// Counts tries that did not succeed: a completed level with 3 tries adds 2, and an
				// unfinished level with 2 tries adds 2. Only indices present in both arrays of the
				// Moon challenge data are counted.
				int failsLevels = 0;
				for (int i = 0; i < ChallengeData.TotalCountOfTry.Length; i++)
				{
					if(CoreData.GameModes.Moon.ChallengeData.LevelsStatus.Length > i)
					{
						var progress = CoreData.GameModes.Moon.ChallengeData.LevelsStatus[i];
						var tryCount = progress == ChallengeData.ChallengeStatus.COMPLETED ?
							Mathf.Max(0,ChallengeData.TotalCountOfTry[i] - 1) : Mathf.Max(0, ChallengeData.TotalCountOfTry[i]);
						failsLevels += tryCount;
					}
				}

				return failsLevels;
			}
		}
		#endregion
		#region Timer для Попыток

		/// <summary>
		/// Обновить таймер добавления одной попытки. 
		/// Таймер должен быть запущен, если попыток меньше максимума
		/// </summary>
		private void updateTimer()
		{
			// Keeps the timer running only while Attempts is below MaxAttempts. Run's argument is
			// the carried-over time that onTimeHasCome passes, so 0 starts a fresh interval.
			if (timer.IsActive) 
			{
				if (Attempts >= MaxAttempts) 
				{
					timer.Disable ();
				}
			}
			else
			{
				if (Attempts < MaxAttempts) 
				{
					timer.Run (0);
				}   
			}
		}

		/// <summary>
		/// Событие окончания таймера. 
		/// </summary>
		/// <param name="timer">Timer. Том таймере по выспевания которого увелчится кол-во жизней</param>
		private void onTimeHasCome(GlobalTimeCounter.Timer timer)
		{
			// Сколько ушло сверх!
			float overtime = timer.Overtime;

			// Остаток после порции - начать следующую порцию
			float remaindertime = overtime % timer.target;
			
			// Порций всего прошло
			int portions = 1 + (int)(overtime / timer.target);
			
			// Не больше максимума
			int allowedPortions = MaxAttempts - Attempts;
			
			// With target 600 and overtime 1500, remaindertime is 300 and portions is 1 + 2 = 3.
			// With attempts 1 of max 3, allowed is 2, so the timer is not restarted and attempts
			// rise to 3. With allowed 5, the timer restarts with 300 already elapsed.
			if(allowedPortions > portions) 
			{
				timer.Run(remaindertime);
			}
			            
			Attempts += Mathf.Min(portions, allowedPortions);
		}
		
		private GlobalTimeCounter.Timer timer {
			get 
			{
				// Created lazily with the server-time type and the spawn interval as target.
				// timerCache is assigned before the timer property is read on the next line, so
				// that read returns the cache instead of recursing.
				if (timerCache == null) 
				{
					timerCache = GlobalTimeCounter.GetOrCreateTimer (nameOfChallenge+"Attempts");
					timer.target = TimerPresets.Life_spawntime;
					timerCache.type = GlobalTimeCounter.TimerType.ServerTime;
					timerCache.OnTimeHasComeAction = onTimeHasCome;
				}
				return timerCache;
			}
		}
		private GlobalTimeCounter.Timer timerCache;

		private void onAlarmAction(string alarmID)
		{
			string prefix = nameOfChallenge+"Attempts";
			// Any alarm id containing the prefix, such as the prefix followed by 2, adds one
			// attempt.
			if(alarmID.Contains(prefix))
			{
				Attempts = Attempts + 1;
				updateTimer();
			}
		}
		private void checkAlarms()
		{
			// For ids suffixed 1 to MaxAttempts, an alarm that is no longer active but whose key
			// remains in PlayerPrefs counts as elapsed and grants one attempt.
			for (int i = 1; i<=MaxAttempts; i++)
			{
				string actionId = nameOfChallenge+"Attempts" + i;
				if(!GlobalTimeCounter.AlarmIsActive(actionId) 
				   && PlayerPrefs.HasKey(actionId))
				{
					Attempts = Attempts+1;
				}
			}
			updateTimer();
		}
		#endregion

		
		public void UpdateNotifiaction()
		{
			if (SplashDevMenu.isLogDebugInfo)
				Debug.Log("(12fadd-12) updateNotifiaction");
			// Cancels the pending notification, then schedules one at the longest remaining time
			// among active attempt alarms: alarms with 120 and 480 seconds left give a delay of
			// 480. Nothing is scheduled when no alarm is active.
			NotificationManager.CancelNotificationBuId(nameOfChallenge+"Attempts");
			float delay = 0;
			bool anyAlarmsWasActive = false;
			
			for(int i=1; i<= MaxAttempts; i++)
			{
				string alarmKeyId = nameOfChallenge+"Attempts" + i;
				if(GlobalTimeCounter.AlarmIsActive(alarmKeyId))
				{
					anyAlarmsWasActive = true;
					float leftTime = GlobalTimeCounter.GetLeftTime(alarmKeyId);
					delay = leftTime > delay ? leftTime : delay;
				}
			}
			
			if(anyAlarmsWasActive)
			{
				if (SplashDevMenu.isLogDebugInfo)
					Debug.Log("(12fadd-13) anyAlarmsWasActive " + nameOfChallenge+"Attempts" + " time: "+delay);
				NotificationManager.SetOnesNotification(nameOfChallenge+"Attempts", TextPresets.Get(TextPresets.All_daily_challenge_attempts_restored_Good_luck), delay);
			}
		}

	}
}
