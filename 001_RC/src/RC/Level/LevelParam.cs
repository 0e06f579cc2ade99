/*
 * Holds the state of one level and of the current run on it: ids and flags, energy, mileage,
 * flight time, altitude, coins, counters and lifetime totals. Most setters clamp their input,
 * refusing negatives, keeping progress within 0 to 100 and capping energy at energyLimit. Several
 * setters raise a matching event after storing. The record setters also write through to the
 * CoreData.AllLevel entry with the same levelID, except in the challenges game mode. Coin changes
 * are counted locally and also passed to CurrencyManager, and clearLevel resets the per-run values
 * while leaving records and totals alone.
 */
using System.Collections.Generic;
using UnityEngine;
using RC.Currency;
using RC.DataItem;

namespace RC.Level
{
	/// <summary>
	/// хранит данные об уровне
	/// </summary>
	public class LevelParam
	{
		public bool turboIsActivated;
		public bool anyPartWasBroken;
		public bool alreadyActiveVideo;

		/// <summary>
		/// Key used to find this level in CoreData.AllLevel when records are written through.
		/// </summary>
		public int levelID {get; set;}
		public string levelName { get; set;}
		public bool purchased { get; set;}
		public bool unlockedByUserLevel { get; set; }
		public bool missionWasComplete { get; set;}
		
		public SpecialEventItem SpecialEvent;

		public Texture2D GamePhoto
		{
			get
			{
				return gamePhoto;
			}
			set
			{
				gamePhoto = value;
			}
		}

		/// <summary>
		/// Stores the value unclamped and copies it into the AllLevel entry's RecordMileage only
		/// when that entry exists and the mode is not GameModeChallenges; in challenges only the
		/// local copy changes.
		/// </summary>
		public float recordMileage
		{
			get
			{
				return recordMileageCache;
			}
			set
			{
				recordMileageCache = value;
				if (CoreData.AllLevel.ContainsKey(this.levelID) && !(CoreData.gameMode is GameModeChallenges))
				{
					CoreData.AllLevel[this.levelID].RecordMileage = value;
				}
			}
		}
		
		public List<double> RecordTimePoint = new List<double>();
		
		private List<double> realTimePoint 		= new List<double>();

		/// <summary>
		/// Fired on every userLevel write, even when the value is unchanged, with a null sender.
		/// </summary>
		public System.EventHandler newUserLevel = (object sender, System.EventArgs e) => {};

		public int userLevel
		{
			get
			{
				return userLevelCache;
			}
			set
			{
				userLevelCache = value;
				newUserLevel(null, System.EventArgs.Empty);
			}
		}

		public int CountOfUsingCheckpoint
		{
			get
			{
				return countOfUsingCheckpointCache;
			}
			set
			{
				countOfUsingCheckpointCache = value;
			}
		}

		/// <summary>
		/// Starts empty, and the setter maps null to an empty array, so ExcludeParts does not
		/// return null.
		/// </summary>
		private CoreDataShop.PartType[] 		excludePartsCache = new CoreDataShop.PartType[] {};

		public CoreDataShop.PartType[] ExcludeParts
		{
			get 
			{
				return excludePartsCache;
			}
			set 
			{
				if (value == null)
				{
					excludePartsCache = new CoreDataShop.PartType[] {};				
				}
				else
				{
					excludePartsCache = value;
				}
			}
		}

		/// <summary>
		/// Each event starts as an empty lambda so it can be invoked without a null check; handlers
		/// receive a null sender and EventArgs.Empty.
		/// </summary>
		public System.EventHandler		energyWasChanged = (object sender, System.EventArgs e) => {};
		public System.EventHandler		energyIsEmpty = (object sender, System.EventArgs e) => {};
		public System.EventHandler		mileageWasChanged = (object sender, System.EventArgs e) => {};
		public System.EventHandler		mileageVectorWasChanged = (object sender, System.EventArgs e) => {};

		/// <summary>
		/// Negative limits are stored as 0. Since energy is capped by this value, the limit should
		/// be set before energy.
		/// </summary>
		public float energyLimit
		{
			get
			{
				return energyLimitCache;
			}
			set
			{
				energyLimitCache = value;
				if (energyLimitCache <= 0)
				{
					energyLimitCache = 0;
				}
			}
		}

		public float energyRealLimit
		{
			get
			{
				return energyRealLimitCache;
			}
			set
			{
				energyRealLimitCache = value;
				if (energyRealLimitCache <= 0)
				{
					energyRealLimitCache = 0;
				}
			}
		}

		public float energy
		{
			get
			{
				return energyCache;
			}
			set
			{
				// Caps at the limit and then floors at 0. With a limit of 100, setting 150 stores
				// 100, and setting -3 stores 0.
				energyCache = (this.energyLimit >= value) ? value : this.energyLimit;
				if(energyCache <= 0)
				{
					energyCache = 0;
					// Raised on every write that ends at 0, including repeated zeroes, and always
					// before energyWasChanged.
					energyIsEmpty(null, System.EventArgs.Empty);
				}
				energyWasChanged(null, System.EventArgs.Empty);
			}
		}

		public float mileage
		{
			get
			{
				return mileageCache;
			}
			set
			{
				// Negative values become 0, and the event fires on every write, changed or not.
				mileageCache = (value < 0) ? 0 : value;
				mileageWasChanged(null, System.EventArgs.Empty);
			}
		}
		
		public float mileageVector
		{
			get
			{
				return mileageVectorCache;
			}
			set
			{
				mileageVectorCache = (value < 0) ? 0 : value;
				mileageVectorWasChanged(null, System.EventArgs.Empty);
			}
		}

		public System.Action maxLevelLenghtWasChanged = () => {}; 

		public float maxLevelLenght
		{
			get
			{
				return maxLevelLenghtCache;
			}
			set
			{
				// The event fires only when the incoming value differs from the stored one; a
				// negative value is stored as 0.
				if (maxLevelLenghtCache != value)
				{
					maxLevelLenghtCache = (value < 0) ? 0 : value;
					maxLevelLenghtWasChanged();
				}
			}
		}

		public float progress
		{
			get
			{				
				return progressCache;
			}
			set
			{
				// No event is raised. For example, 130 stores 100 and -5 stores 0.
				progressCache = (value < 0) ? 0 : value;
				progressCache = (progressCache > 100) ? 100 : progressCache;
			}
		}

		public float recordFlightTime
		{
			get
			{
				return recordFlightTimeCache;
			}
			set
			{
				// Writes are ignored entirely while the game state is criticalAltitude; otherwise
				// the value is written through like recordMileage.
				if (CoreData.gameState != CoreData.GameState.criticalAltitude)
				{
					recordFlightTimeCache = value;
					if (CoreData.AllLevel.ContainsKey(this.levelID) && !(CoreData.gameMode is GameModeChallenges))
					{
						CoreData.AllLevel[this.levelID].RecordFlightTime = value;
					}
				}
			}
		}

		public System.EventHandler flightTimeWasChanged = (object sender, System.EventArgs e) => {};

		public float flightTime
		{
			get
			{
				return flightTimeCache;
			}
			set
			{
				// In the criticalAltitude state the value is dropped and no flightTimeWasChanged
				// event fires.
				if (CoreData.gameState != CoreData.GameState.criticalAltitude)
				{
					flightTimeCache = (value < 0) ? 0 : value;
					flightTimeWasChanged(null, System.EventArgs.Empty);
				}
			}
		}
		private float recordMileageCache;
		private int userLevelCache;
		private int countOfUsingCheckpointCache;

		private float energyLimitCache;
		private float energyRealLimitCache;
		private float energyCache;
		private float mileageCache;
		private float mileageVectorCache;
		private float maxLevelLenghtCache;
		private float progressCache;
		private float recordFlightTimeCache;
		private float flightTimeCache;
		private float altitudeCache;
		private int coinCache;
		private int coinAccumCache;
		private int countOfBoxCache;
		private int countOfTryCache;
		private int countOfRefuelCache;
		private Texture2D gamePhoto;

		private int totalRaceStartsCache;
		private int totalDeathsByGazolineCache;
		private int totalDeathsByPilotDownCache;
		private int totalPartsWereBrakeCache;
		private int totalFinishLevelCountCache;
		private int totalCoinsCollectedCache;
		private int totalJerrycansCollectedCache;
		private float totalFlyTimeCache;
		private float totalDistanceTravelledCache;
		private int totalDeliveredSkullFrameCache;
		
		public List<double> RealTimePoint
		{
			get
			{
				return realTimePoint;
			}
			set
			{
				// Only replacing the list fires RealTimePointWasChanged; adding to or clearing the
				// list through the getter does not.
				realTimePoint = value;
				RealTimePointWasChanged();
			}
		}

		public System.Action RealTimePointWasChanged = () => {}; 

		public System.EventHandler altitudeWasChanged = (object sender, System.EventArgs e) => {};
		public float altitude
		{
			get
			{
				return altitudeCache;
			}
			set
			{
				altitudeCache = value;
				altitudeWasChanged(null, System.EventArgs.Empty);
			}
		}
		public System.EventHandler coinWasChanged = (object sender, System.EventArgs e) => {};
		public int Coin 
		{
			get
			{
				return coinCache;
			}
			// Stores the value as given and raises nothing; addCoin and addCurrency clamp the
			// value and raise coinWasChanged.
			set
			{
				coinCache = value;
			}
		}
		
		public int CoinAccum 
		{
			get
			{
				return coinAccumCache;
			}
			set
			{
				coinAccumCache = value;
			}
		}
		
		public void addCoin(int addedCoin)
		{
			// The local counts stop at 0, but CurrencyManager still receives the raw amount. With
			// Coin at 3, addCoin(-5) leaves Coin at 0 and passes -5 on.
			this.Coin = (this.Coin + addedCoin < 0) ? 0 : this.Coin + addedCoin;
			this.CoinAccum = (this.CoinAccum + addedCoin < 0) ? 0 : this.CoinAccum + addedCoin;
			
			this.coinWasChanged(null, System.EventArgs.Empty);
			
			CurrencyManager.AddMoney(addedCoin, CurrencyType.COINS, CurrencyManager.REASON_OF_CHANGE.none);
		}

		public void addCurrency(CurrencyItem currencyItem)
		{
			// Only coins update the local counters and raise coinWasChanged; every currency type
			// is still passed to CurrencyManager.
			if (currencyItem.CurrencyType == CurrencyType.COINS)
			{
				this.Coin = (this.Coin + currencyItem.Money < 0) ? 0 : this.Coin + currencyItem.Money;
				this.CoinAccum = (this.CoinAccum + currencyItem.Money < 0) ? 0 : this.CoinAccum + currencyItem.Money;
			
				this.coinWasChanged(null, System.EventArgs.Empty);
			}
			CurrencyManager.AddMoney(currencyItem, CurrencyManager.REASON_OF_CHANGE.none);
		}

		public void addCrystals(int crystal)
		{
			// Crystals and candy go straight to CurrencyManager, without local counters or events.
			CurrencyManager.AddMoney(crystal, CurrencyType.CRYSTALS, CurrencyManager.REASON_OF_CHANGE.none);
		}

		public void addCandy(int candy)
		{
			CurrencyManager.AddMoney(candy, CurrencyType.CANDY, CurrencyManager.REASON_OF_CHANGE.none);
		}

		public int countOfBox 
		{
			get
			{
				return countOfBoxCache;
			}
			set
			{
				countOfBoxCache = value;
			}
		}
		public int countOfTry
		{
			get
			{
				return countOfTryCache;
			}
			set
			{
				countOfTryCache = value;
			}
		}
		public int countOfRefuel 
		{
			get
			{
				return countOfRefuelCache;
			}
			set
			{
				countOfRefuelCache = value;
			}
		}
		
		public int totalRaceStarts 
		{
			get
			{
				return totalRaceStartsCache;
			}
			set
			{
				totalRaceStartsCache = value;
			}
		}
		
		public int totalDeathsByGazoline 
		{
			get
			{
				return totalDeathsByGazolineCache;
			}
			set
			{
				totalDeathsByGazolineCache = value;
			}
		}
		
		public int totalDeathsByPilotDown 
		{
			get
			{
				return totalDeathsByPilotDownCache;
			}
			set
			{
				totalDeathsByPilotDownCache = value;
			}
		}
		
		public int totalPartsWereBrake 
		{
			get
			{
				return totalPartsWereBrakeCache;
			}
			set
			{
				totalPartsWereBrakeCache = value;
			}
		}
		
		public int totalFinishLevelCount 
		{
			get
			{
				return totalFinishLevelCountCache;
			}
			set
			{
				totalFinishLevelCountCache = value;
			}
		}
		
		public int totalCoinsCollected 
		{
			get
			{
				return totalCoinsCollectedCache;
			}
			set
			{
				totalCoinsCollectedCache = value;
			}
		}
		
		public int totalJerrycansCollected 
		{
			get
			{
				return totalJerrycansCollectedCache;
			}
			set
			{
				totalJerrycansCollectedCache = value;
			}
		}
		
		public float totalFlyTime
		{
			get
			{
				return totalFlyTimeCache;
			}
			set
			{
				totalFlyTimeCache = value;
			}
		}
		
		public float totalDistanceTravelled
		{
			get
			{
				return totalDistanceTravelledCache;
			}
			set
			{
				totalDistanceTravelledCache = value;
			}
		}
		
		public int totalDeliveredSkullFrame
		{
			get
			{
				return totalDeliveredSkullFrameCache;
			}
			set
			{
				totalDeliveredSkullFrameCache = value;
			}
		}
		
		public void clearLevel()
		{
			this.turboIsActivated = false;
			this.anyPartWasBroken = false;
			this.alreadyActiveVideo = false;
			
			// Backing fields are written directly, so none of the change events fire during the
			// reset; progress goes through its setter, which raises none.
			this.energyRealLimitCache = 0;
			this.energyLimitCache     = 0;
			this.energyCache          = 0;
			this.flightTimeCache      = 0;
			this.mileageCache         = 0;
			this.mileageVectorCache   = 0;
			this.altitudeCache        = 0;
			this.coinCache            = 0;
			this.coinAccumCache       = 0;
			this.progress             = 0;
			this.countOfBox           = 0;
			this.countOfRefuel        = 0;
			this.CountOfUsingCheckpoint = 0;
			this.GamePhoto = null;


			// Cleared in place, so RealTimePointWasChanged is not raised. Records, totals,
			// countOfTry, userLevel, levelID and ExcludeParts keep their values.
			this.realTimePoint.Clear();
		}
	}
}
