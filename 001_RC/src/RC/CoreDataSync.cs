/*
 * Converts the local player profile to and from a SyncDataPacket. GetJSonSyncData reads
 * PlayerPrefs, CoreData, CoreDataShop, GamePartData, currency and experience state, and the
 * generate helpers flatten levels, parts, currencies, trophies and equipment into string-keyed
 * dictionaries and lists. ApplyNewData takes a packet back and runs the update and upload helpers
 * in a fixed order; each one replaces or adjusts one slice of local state and writes it to
 * PlayerPrefs. ClearSyncData resets the profile by applying a packet that holds only service
 * fields, then deletes the remaining keys and reloads everything. The ConvertTo...WithCheck
 * helpers and KeyWasExist read the loosely typed packet values and fall back to defaults.
 */
using RC.DataItem;
using RC.RoverPart;
using RC.SDK;
using RC.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

// LEGEND
// acc - accumulated
// rep - replaced
// max - maximum value is used
// old - previous value is used

namespace RC
{
	/// <summary>
	/// Static-only class. All of its state lives in PlayerPrefs and in other static holders such as
	/// CoreData, CoreDataShop and GamePartData, so calls from anywhere act on the same profile.
	/// </summary>
	public class CoreDataSync
	{
        public static String GetDeviceIDFA()
        {
            // Starts empty and is never reassigned, so callers always get String.Empty. The debug
            // log only shows that value.
            String deviceIDFA = String.Empty;
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("CoreDataSync.GetDeviceIDFA : DeviceIDFA: " + deviceIDFA);
            return deviceIDFA;
        }
        /// <summary>
        /// Returns the system language enum name, such as "English", rather than a region code.
        /// service_Country and service_Language therefore carry the same value.
        /// </summary>
        public static String GetDeviceLocation()
        {
            String deviceLocation = String.Empty;
            deviceLocation = Application.systemLanguage.ToString();
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("CoreDataSync.GetDeviceLocation : DeviceLocation: " + deviceLocation);
            return deviceLocation;
        }

        //Base data settings for service
        public static String service_GVer { get { return "1.30"; } }
		public static string service_GCUserID { get { return GameCenterSDK.GetUserID(); } }
		/// <summary>
		/// Persisted under "OldGCUserID". It survives until overwritten or until the prefs are
		/// cleared.
		/// </summary>
		public static string service_OldGCUserID { get { return PlayerPrefs.GetString("OldGCUserID", String.Empty); } set { PlayerPrefs.SetString("OldGCUserID", value); } }
		public static string service_GCUserName { get { return GameCenterSDK.GetUserName(); } }
		public static string service_DeviceID { get { return SystemInfo.deviceUniqueIdentifier; } }
        /// <summary>
        /// Stored as a string because PlayerPrefs has no 64-bit integer type. The default "0" gives
        /// 0 before the first sync.
        /// </summary>
        public static ulong service_lastSyncID { get { return Convert.ToUInt64(PlayerPrefs.GetString("lastSyncID", "0")); } set { PlayerPrefs.SetString("lastSyncID", value.ToString()); } }
        public static string service_lastSyncData { get { return PlayerPrefs.GetString("lastSyncData", String.Empty); } set { PlayerPrefs.SetString("lastSyncData", value); } }
        public static string service_Country { get { return CoreDataSync.GetDeviceLocation(); } }
		public static string service_Language { get { return Application.systemLanguage.ToString(); } }
		/// <summary>
		/// Returns the cached advertising id once one has been stored. Until then, each read starts
		/// an asynchronous request and immediately returns the device id.
		/// </summary>
		public static string service_IDFA
        {
            get {
                if (PlayerPrefs.HasKey("AdvertisingId"))
                    return PlayerPrefs.GetString("AdvertisingId");
            
                // The callback runs later and stores the id under "AdvertisingId". Only reads made
                // after it has fired see the advertising id; the read that triggered the request
                // still returns service_DeviceID.
                Application.RequestAdvertisingIdentifierAsync((string advertisingId, bool trackingEnabled, string error) => {
                    if (SplashDevMenu.isLogDebugInfo)
                        Debug.Log("advertisingId " + advertisingId + " " + trackingEnabled + " " + error);
                    PlayerPrefs.SetString("AdvertisingId", advertisingId);
                });

                // Fallback used on the read that starts the request, so the packet never waits for
                // the asynchronous result.
                return service_DeviceID;
            }
        }
        public static string service_DevicePushToken {
            get { return HelpshiftSDK.GetDeviceToken(); }
        }

        /// <summary>
        /// Builds a packet for the current Game Center user from the prefs flags, the MainData
        /// counters, the generated dictionaries and lists, and the experience totals. Missing int
        /// prefs read as 0.
        /// </summary>
        public static SyncDataPacket GetJSonSyncData()
		{
            int Tutorial_1 = PlayerPrefs.GetInt("splashTutorial_1", 0);
            int Tutorial_2 = PlayerPrefs.GetInt("splashTutorial_2", 0);
            int WereGivenSpin = PlayerPrefs.GetInt("WereGivenSpin", 0);
            int GarageBuyed1 = PlayerPrefs.GetInt("GarageSlotState1", 0);
            int GarageBuyed2 = PlayerPrefs.GetInt("GarageSlotState2", 0);
            int GarageBuyed3 = PlayerPrefs.GetInt("GarageSlotState3", 0);

            // PlayerPrefsX stores int arrays under a single key. Both arrays are copied into new
            // Lists below, so the packet does not share the arrays.
            int[] MoonLevelStatus = PlayerPrefsX.GetIntArray("MoonChallengeLevelsStatus");
            int[] XmasLevelStatus = PlayerPrefsX.GetIntArray("Xmas2016_LevelsStatus");

            // The argument order must match the SyncDataPacket constructor. Total game time is
            // sent as raw TimeSpan ticks, and updateStat rebuilds the TimeSpan from the same
            // count.
            SyncDataPacket syncDataPacket = new SyncDataPacket(service_GVer, service_GCUserID, service_GCUserName, service_DeviceID, service_Language, service_Country, service_IDFA, service_DevicePushToken, service_lastSyncData, service_lastSyncID
			                                                  , (UInt64)CoreData.MainData.TotalGameTime.Ticks
			                                                  , Tutorial_1, Tutorial_2
			                                                  , GarageBuyed1, GarageBuyed2, GarageBuyed3
			                                                  , CoreData.MainData.SeqiAP
			                                                  , CoreData.MainData.CountOfStartingGame
			                                                  , CoreData.MainData.TotalRaceCount
			                                                  , CoreData.MainData.MoneyiAP, WereGivenSpin, CoreDataSocial.Tournament.OldRecord
			                                                  , generateAllLevelSyncData()
			                                                  , generateAllPartsSyncData()
			                                                  , generateCurrencySyncData()
			                                                  , generateAllTrophySyncData(), generateAllTrophyTaskSyncData()
			                                                  , CoreData.CompletedSpecialEvents
			                                                  , generateAllPurchasedItemsData()
			                                                  , generateAllViewedItemsData()
			                                                  , new List<int>(ChallengeData.TotalCountOfTry), new List<int>(MoonLevelStatus), new List<int>(XmasLevelStatus)
			                                                  , ExperienceManager.Level, ExperienceManager.Experience, ExperienceManager.ExperienceTotal);
			return syncDataPacket;
		}

		/// <summary>
		/// Same as the parameterless overload, except that the user id is supplied by the caller
		/// and the user name is fixed to "Noname" instead of being read from Game Center.
		/// </summary>
		public static SyncDataPacket GetJSonSyncData(String GCUserID)
		{
			int Tutorial_1 = PlayerPrefs.GetInt("splashTutorial_1", 0);
			int Tutorial_2 = PlayerPrefs.GetInt("splashTutorial_2", 0);
			int WereGivenSpin = PlayerPrefs.GetInt("WereGivenSpin", 0);
			int GarageBuyed1 = PlayerPrefs.GetInt("GarageSlotState1", 0);
			int GarageBuyed2 = PlayerPrefs.GetInt("GarageSlotState2", 0);
			int GarageBuyed3 = PlayerPrefs.GetInt("GarageSlotState3", 0);

			int[] MoonLevelStatus = PlayerPrefsX.GetIntArray("MoonChallengeLevelsStatus");
			int[] XmasLevelStatus = PlayerPrefsX.GetIntArray("Xmas2016_LevelsStatus");

			SyncDataPacket syncDataPacket = new SyncDataPacket(service_GVer, GCUserID, "Noname", service_DeviceID, service_Language, service_Country, service_IDFA, service_DevicePushToken, service_lastSyncData, service_lastSyncID
				, (UInt64)CoreData.MainData.TotalGameTime.Ticks
				, Tutorial_1, Tutorial_2
				, GarageBuyed1, GarageBuyed2, GarageBuyed3
				, CoreData.MainData.SeqiAP
				, CoreData.MainData.CountOfStartingGame
				, CoreData.MainData.TotalRaceCount
				, CoreData.MainData.MoneyiAP, WereGivenSpin, CoreDataSocial.Tournament.OldRecord
				, generateAllLevelSyncData()
				, generateAllPartsSyncData()
				, generateCurrencySyncData()
				, generateAllTrophySyncData(), generateAllTrophyTaskSyncData()
				, CoreData.CompletedSpecialEvents
				, generateAllPurchasedItemsData()
				, generateAllViewedItemsData()
				, new List<int>(ChallengeData.TotalCountOfTry), new List<int>(MoonLevelStatus), new List<int>(XmasLevelStatus)
				, ExperienceManager.Level, ExperienceManager.Experience, ExperienceManager.ExperienceTotal);
			return syncDataPacket;
		}

        /// <summary>
        /// Applies a received packet to every slice of local state. Each step persists its own
        /// slice. XP is handled last, after levels, parts and currency have been written.
        /// clearingProfile makes uploadCurrencySyncData delete stored balances first and makes
        /// uploadUserXPData skip restoring experience.
        /// </summary>
        public static void ApplyNewData(SyncDataPacket syncDataPacket, Boolean clearingProfile = false)
        {
            // Trophies go first. The method also reloads TrophyActivityManager, so the active
            // trophy state reflects the packet before the other steps run.
            uploadAllTrophySyncData(ref syncDataPacket);
            updateMoonMissionData(ref syncDataPacket);
            updateStat(ref syncDataPacket);
            updateBaseTutorialSplashes(ref syncDataPacket);
            updateBuyedGarageSlots(ref syncDataPacket);
            uploadAllLevelSyncData(ref syncDataPacket);
            uploadAllPartsSyncData(ref syncDataPacket);
            uploadCurrencySyncData(ref syncDataPacket, clearingProfile);
            uploadCompletedSpecialEvents(ref syncDataPacket);
            uploadListPurchasedEquipmentId(ref syncDataPacket);
            uploadAllViewedItemsData(ref syncDataPacket);
            uploadServiceData(ref syncDataPacket);
            // Runs after all other slices have been stored, so CalculateXPByData is evaluated on
            // the profile as it stands after the rest of the merge.
            uploadUserXPData(ref syncDataPacket, clearingProfile);

            // Logs the coin balance and sync id as they are after the merge. Skipped when no
            // Analytics instance exists.
            if (Analytics.Instance != null) {
                Analytics.Instance.LogEventApplyNewSyncData(service_GCUserID, Currency.CurrencyManager.GetCurrency(Currency.CurrencyType.COINS).Balance, service_lastSyncID);
            }
        }

        /// <summary>
        /// Resets the profile. It first applies a packet built from only the four service values
        /// with clearingProfile set, then deletes the prefs keys the game uses, resets experience
        /// and currency, and reloads all data from the now-empty prefs.
        /// </summary>
        public static void ClearSyncData()
        {
            // Only the service fields are given. Everything else comes from the short
            // SyncDataPacket constructor.
            SyncDataPacket syncDataPacket = new SyncDataPacket(service_GVer, service_GCUserID, service_GCUserName, service_DeviceID);

            ApplyNewData(syncDataPacket, true);

            PlayerPrefs.DeleteKey("ConstructionZone");
            PlayerPrefs.DeleteKey("FirstRover");
            // Marks the preloaded rover zone as clear right after its prefs keys are removed, so
            // the in-memory flag matches the deleted data.
            CoreData.CarConstructor.PreloadedRoverZoneIsClear = true;
            PlayerPrefs.DeleteKey("AllLevels");

            PlayerPrefs.DeleteKey("DailyIndex");
            PlayerPrefs.DeleteKey("MoonChallengeLevelsStatus");
            PlayerPrefs.DeleteKey("GarageSlotState1");
            PlayerPrefs.DeleteKey("GarageSlotState2");
            PlayerPrefs.DeleteKey("GarageSlotState3");
            PlayerPrefs.DeleteKey("SeqiAP");
            PlayerPrefs.DeleteKey("MoneyiAP");
            PlayerPrefs.DeleteKey("countOfStartingGame");
            PlayerPrefs.DeleteKey("totalCountOfRace");
            PlayerPrefs.DeleteKey("DailyTotalCountOfTry");
            PlayerPrefs.DeleteKey("ConstructedRovers");
            PlayerPrefs.DeleteKey("SpecialEvents");
            PlayerPrefs.DeleteKey("PurchasedEquipment");
            PlayerPrefs.DeleteKey("WereGivenSpin");
            PlayerPrefs.DeleteKey("MoonChallengeLevelsStatus");
            PlayerPrefs.DeleteKey("OldTournamentRecord");

            PlayerPrefs.DeleteKey("ExperienceCalculated");
            PlayerPrefs.DeleteKey("Level");
            PlayerPrefs.DeleteKey("Experience");
            PlayerPrefs.DeleteKey("ExperienceTotal");
            PlayerPrefs.DeleteKey("SplashLevelUpPrevLevel");
            // Experience keys are deleted above and the in-memory level and XP are reset here, so
            // nothing from the old profile remains in memory.
            RC.ExperienceManager.ResetExpAndLvl();

            #region remove parts
            // Copies the keys into a list first. Per-part keys are then removed for every known
            // part type, not just the ones the user owned.
            List<CoreDataShop.PartType> parts = new List<CoreDataShop.PartType>(CoreDataShop.AllParts.Keys);
            foreach (CoreDataShop.PartType partType in parts) {
                PlayerPrefs.DeleteKey("Part_" + (int)partType);
                PlayerPrefs.DeleteKey("IsPartViewed_" + (int)partType);
                PlayerPrefs.DeleteKey("PropPart_" + (int)partType);
            }
            #endregion

            #region trophy remove
            // Deletes the stored trophy array for every trophy id known to CoreDataShop.
            foreach (KeyValuePair<int, TrophyData> trophyPtr in CoreDataShop.AllTrophies)
            {
                PlayerPrefs.DeleteKey("Trophy_" + trophyPtr.Key.ToString());
            }

            // Iterates every TrophyTask enum value, so task keys are removed even for tasks
            // missing from AllTrophyTask.
            foreach (CoreDataShop.TrophyTask trophyTask in Enum.GetValues(typeof(CoreDataShop.TrophyTask)))
            {
                PlayerPrefs.DeleteKey("TrophyTask_" + ((int)trophyTask).ToString());
            }
            #endregion

            Currency.CurrencyManager.ClearAllCurrency();

            // Drops loaded pointers before LoadAllData so that the reload reads the cleared prefs
            // instead of reusing cached objects.
            CoreDataLoader.ClearAllLoadedPointer();
            CoreDataLoader.LoadAllData();

            // Reloads the trophy manager only when one exists, so it picks up the deleted trophy
            // keys.
            if (TrophyActivityManager.Instance != null)
            {
                TrophyActivityManager.Instance.ReloadData();
            }
        }

		#region generate method's
		/// <summary>
		/// Builds one nested dictionary per level, keyed by the level id as a string. Bools are
		/// sent as 1 or 0 through Convert.ToInt32, which is the form ConvertToBoolWithCheck accepts
		/// when the packet comes back.
		/// </summary>
		private static Dictionary<String, System.Object> generateAllLevelSyncData()
		{
			Dictionary<String, System.Object> allLevelSyncData = new Dictionary<String, System.Object>();

			foreach (KeyValuePair<int, LevelData> levelPtr in CoreData.AllLevel)
			{
				Dictionary<String, System.Object> levelSyncData = new Dictionary<String, System.Object>();
				levelSyncData.Add("LevelId", levelPtr.Value.LevelId);
				levelSyncData.Add("repmax_RecordMileage", levelPtr.Value.RecordMileage);
				levelSyncData.Add("repmax_RecordFlightTime", levelPtr.Value.RecordFlightTime);
				levelSyncData.Add("repmax_UserLevel", levelPtr.Value.UserLevel);
				levelSyncData.Add("repmax_Purchased", Convert.ToInt32(levelPtr.Value.Purchased));
				levelSyncData.Add("repmax_UnlockedKey", Convert.ToInt32(levelPtr.Value.UnlockedByUserLevel));
				levelSyncData.Add("repold_MaxLenght", levelPtr.Value.MaxLenght);
				levelSyncData.Add("acc_CountOfTryKey", levelPtr.Value.CountOfTry);
				levelSyncData.Add("repmax_WasComplete", Convert.ToInt32(levelPtr.Value.WasComplete));
				// The list of record time points is stored as is. uploadAllLevelSyncData reads it
				// back through IList and parses each element as a double.
				levelSyncData.Add("unique_RecordTimePoints", levelPtr.Value.RecordTimePoint);
				levelSyncData.Add("acc_TotalRaceStarts", levelPtr.Value.TotalRaceStarts);
				levelSyncData.Add("acc_TotalDeathsByGazoline", levelPtr.Value.TotalDeathsByGazoline);
				levelSyncData.Add("acc_TotalDeathsByPilotDown", levelPtr.Value.TotalDeathsByPilotDown);
				levelSyncData.Add("acc_TotalPartsWereBrake", levelPtr.Value.TotalPartsWereBrake);
				levelSyncData.Add("acc_TotalFinishLevelCount", levelPtr.Value.TotalFinishLevelCount);
				levelSyncData.Add("acc_TotalCoinsCollected", levelPtr.Value.TotalCoinsCollected);
				levelSyncData.Add("acc_TotalJerrycansCollected", levelPtr.Value.TotalJerrycansCollected);
				levelSyncData.Add("acc_TotalFlyTime", levelPtr.Value.TotalFlyTime);
				levelSyncData.Add("acc_TotalDistanceTravelled", levelPtr.Value.TotalDistanceTravelled);
				levelSyncData.Add("acc_TotalDeliveredSkullFrame", levelPtr.Value.TotalDeliveredSkullFrame);				

				// Dictionary.Add would throw if two entries had the same LevelId. The key is the
				// id's string form, and uploadAllLevelSyncData parses it back.
				allLevelSyncData.Add(levelPtr.Value.LevelId.ToString(), levelSyncData);
			}

			return allLevelSyncData;
		}

		/// <summary>
		/// Emits one entry per owned part, keyed by the integer value of its PartType. For example,
		/// part type 5 with count 2, level 3 and viewed flag 1 gives "5" with repmax_count 2,
		/// repmax_level 3 and repmax_isViewed 1.
		/// </summary>
		private static Dictionary<String, object> generateAllPartsSyncData()
		{
			Dictionary<String, System.Object> allPartsSyncData = new Dictionary<String, System.Object>();

			foreach (KeyValuePair<CoreDataShop.PartType, Int32> partPtr in GamePartData.UserParts)
			{
				// detect current view state
				int v = PlayerPrefs.GetInt("IsPartViewed_" + (int)partPtr.Key, 0);
				
				Dictionary<String, System.Object> partSyncData = new Dictionary<String, System.Object>();
				partSyncData.Add("repmax_count", partPtr.Value);
				// A part with no entry in PartsLevels is sent with level 0.
				if (GamePartData.PartsLevels.ContainsKey(partPtr.Key))
					partSyncData.Add("repmax_level", GamePartData.PartsLevels[partPtr.Key]);
				else
					partSyncData.Add("repmax_level", 0);
				// Only a stored value of exactly 1 counts as viewed; any other value sends 0.
				partSyncData.Add("repmax_isViewed", Convert.ToInt32(v == 1));

				allPartsSyncData.Add(((int)partPtr.Key).ToString(), partSyncData);
			}

			return allPartsSyncData;
		}

		/// <summary>
		/// One entry per CurrencyType enum value, named "acc_" plus the enum name, for example
		/// "acc_COINS". uploadCurrencySyncData strips the prefix and parses the name back.
		/// </summary>
		private static Dictionary<String, System.Object> generateCurrencySyncData()
		{
			Dictionary<String, System.Object> currencySyncData = new Dictionary<String, System.Object>();

			foreach (Currency.CurrencyType ct in Enum.GetValues(typeof(Currency.CurrencyType))) {
				currencySyncData.Add("acc_" + ct, Currency.CurrencyManager.GetCurrency(ct).Balance);
			}

			return currencySyncData;
		}

		/// <summary>
		/// Reads each trophy's stored string array, where each entry has the form "type=value".
		/// Only entries whose type is State and whose state is not none are kept, under
		/// "repmax_key" plus the type name. A trophy with no such entry is left out of the result.
		/// </summary>
		private static Dictionary<String, System.Object> generateAllTrophySyncData()
		{
			Dictionary<String, System.Object> allTrophySyncData = new Dictionary<String, System.Object>();

			foreach (KeyValuePair<int, TrophyData> trophyPtr in CoreDataShop.AllTrophies)
			{
				Dictionary<String, System.Object> trophyProp = new Dictionary<String, System.Object>();

				String[] prefsTrophyData = PlayerPrefsX.GetStringArray("Trophy_" + trophyPtr.Key.ToString());
				foreach (String value in prefsTrophyData)
				{
					// The part before '=' is the data type code. The part after '=' is read only
					// when that type is State.
					String[] prefsProp = value.Split('=');
					TrophyData.TrophyDataType tdt = TrophyData.TrophyDataType.none;
					tdt = (TrophyData.TrophyDataType)Convert.ToInt32(prefsProp[0]);
					TrophyData.TrophyState tds = TrophyData.TrophyState.none;

					switch (tdt)
					{
						case TrophyData.TrophyDataType.State:
							tds = (TrophyData.TrophyState)Convert.ToInt32(prefsProp[1]);
							break;
						default:
							break;
					}

					// The none checks drop entries that carry no state, so an all-none trophy adds
					// nothing and is then skipped by the Count test below.
					if (tdt != TrophyData.TrophyDataType.none && tds != TrophyData.TrophyState.none)
					{
						// Assigning through the indexer rather than Add means a repeated State
						// entry overwrites the earlier one instead of throwing.
						trophyProp["repmax_key" + tdt.ToString()] = (int)tds;
					}
				}

				if (trophyProp.Count > 0)
					allTrophySyncData.Add("Trophy_" + trophyPtr.Key.ToString(), trophyProp);
			}

			return allTrophySyncData;
		}

		/// <summary>
		/// Same parsing as generateAllTrophySyncData, applied to the trophy tasks in
		/// CoreDataShop.AllTrophyTask under keys "TrophyTask_" plus the task's integer value.
		/// </summary>
		private static Dictionary<String, System.Object> generateAllTrophyTaskSyncData()
		{
			Dictionary<String, System.Object> allTrophyTaskSyncData = new Dictionary<String, System.Object>();

			foreach (KeyValuePair<CoreDataShop.TrophyTask, BaseTrophyTask> trophyTaskPtr in CoreDataShop.AllTrophyTask)
			{
				Dictionary<String, System.Object> trophyTaskProp = new Dictionary<String, System.Object>();

				String[] prefsTrophyTaskData = PlayerPrefsX.GetStringArray("TrophyTask_" + ((int)trophyTaskPtr.Key).ToString());
				foreach (String value in prefsTrophyTaskData)
				{
					String[] prefsProp = value.Split('=');
					BaseTrophyTask.TrophyTaskDataType t = BaseTrophyTask.TrophyTaskDataType.none;
					t = (BaseTrophyTask.TrophyTaskDataType)Convert.ToInt32(prefsProp[0]);
					BaseTrophyTask.TrophyTaskState ts = BaseTrophyTask.TrophyTaskState.none;

					switch (t)
					{
						case BaseTrophyTask.TrophyTaskDataType.State:
							ts = (BaseTrophyTask.TrophyTaskState)Convert.ToInt32(prefsProp[1]);
							break;
						default:
							break;
					}

					if (t != BaseTrophyTask.TrophyTaskDataType.none && ts != BaseTrophyTask.TrophyTaskState.none)
					{
						trophyTaskProp["repmax_key" + t.ToString()] = (int)ts;
					}
				}

				if (trophyTaskProp.Count > 0)
					allTrophyTaskSyncData.Add("TrophyTask_" + ((int)trophyTaskPtr.Key).ToString(), trophyTaskProp);
			}

			return allTrophyTaskSyncData;
		}

		/// <summary>
		/// Flattens the active equipment packs into strings of the form "packType:itemId", using
		/// the integer value of the pack type.
		/// </summary>
		private static List<String> generateAllUseItemsData()
		{
			List<String> allUseItems = new List<String>();

			foreach (KeyValuePair<CoreDataShop.EquipmentPackType, Int32> useItem in CoreDataShop.ActiveEquipmentPack) {
				allUseItems.Add(((int)useItem.Key).ToString() + ":" + useItem.Value.ToString());
			}
			return allUseItems;
		}

		/// <summary>
		/// Returns the shop's list object itself, not a copy, so the packet refers to the same list
		/// CoreDataShop holds.
		/// </summary>
		private static List<int> generateAllPurchasedItemsData()
		{
			return CoreDataShop.ListPurchasedEquipmentId;
		}

		/// <summary>
		/// Keeps only purchased item ids whose "IsEquipmentViewed_" pref equals 1. Viewed flags for
		/// unpurchased items are not sent.
		/// </summary>
		private static List<int> generateAllViewedItemsData()
		{
			List<int> viewedItems = new List<int>();

			foreach (int itemID in CoreDataShop.ListPurchasedEquipmentId) {
				int v = PlayerPrefs.GetInt("IsEquipmentViewed_" + itemID, 0);
				if (v == 1) {
					viewedItems.Add(itemID);
				}
			}

			return viewedItems;
		}
		#endregion

		#region public enumerable : version
		/// <summary>
		/// Result of isNewVersion: New (-1) when the packet's version is higher than service_GVer,
		/// Current when equal, Old when lower, empty or unparsable.
		/// </summary>
		public enum Version
		{
			New = -1,
			Current,
			Old
		}
		#endregion

		#region protected : version check
		/// <summary>
		/// Compares the packet version with service_GVer component by component as integers. For
		/// example, "1.31" against "1.30" returns New at the second part, and "1.3" against "1.30"
		/// returns Old because 3 &lt; 30. "1.30.1" returns New because it has a third part the
		/// client lacks.
		/// </summary>
		private static Version isNewVersion(String GVer)
		{
			// An empty version string is treated as Old without splitting.
			if (GVer.Equals(String.Empty))
				return Version.Old;

			String[] lGVer = GVer.Split('.');
			String[] lServiceGVer = service_GVer.Split('.');
            // Loops up to the longer length. The branches below handle the first index where one
            // side has run out of parts.
            Int32 count = Mathf.Max(lGVer.Length, lServiceGVer.Length);
			for (int i = 0; i < count; i++)
			{
				if (lGVer.Length > i && lServiceGVer.Length > i)
				{
					Int32 varGVer = 0;
					// A non-numeric component on the packet side makes the packet Old. A
					// non-numeric component on the client side makes it New.
					if (Int32.TryParse(lGVer[i], out varGVer) == false)
						return Version.Old;

					Int32 varServiceGVer = 0;
					if (Int32.TryParse(lServiceGVer[i], out varServiceGVer) == false)
						return Version.New;

					if (varServiceGVer > varGVer)
						return Version.Old;
					else if (varServiceGVer < varGVer)
						return Version.New;
				}
				else if (lGVer.Length > i && lServiceGVer.Length == i)
				{
					return Version.New;
				}
				else if (lGVer.Length == i && lServiceGVer.Length > i)
				{
					return Version.Old;
				}
			}
			// Reached only when every component matched and both strings had the same number of
			// parts.
			return Version.Current;
		}
		#endregion
		#region protected : apply new data
		/// <summary>
		/// Restores the daily and moon challenge tries and the moon and Xmas level statuses from
		/// the packet. The version check result only feeds the log line.
		/// </summary>
		private static void updateMoonMissionData(ref SyncDataPacket syncDataPacket)
		{
			if (SplashDevMenu.isLogDebugInfo)
				Debug.Log("CoreDataSync.updateMoonMissionData (217d11)");

			ChallengeData.ChallengeStatus[] moonStatus = null;
			ChallengeData.ChallengeStatus[] xmasStatus = null;

			Version localFilesVersion = isNewVersion(syncDataPacket.GVer);
			List<int> dailyIndex = syncDataPacket.DailyIndex;
			StringBuilder sbuf = new StringBuilder("(85ecf7) updateMoonMissionData versionOfProfile : Version." + localFilesVersion.ToString());
			if (dailyIndex == null)
				sbuf.Append(", dailyIndex : null");
			else if (dailyIndex.Count == 0)
				sbuf.Append(", dailyIndex.Count : 0");
			else
			{
				sbuf.Append(", dailyIndex.Count : " + dailyIndex.Count);
				// Only the count of the packet's daily index list is stored, and only when it is
				// non-empty. A null or empty list leaves the stored DailyIndex untouched.
				PlayerPrefs.SetInt("DailyIndex", dailyIndex.Count);
			}

			if (syncDataPacket.MoonLevelStatus == null)
				sbuf.Append(", syncDataPacket.MoonLevelStatus : null");
			else if (syncDataPacket.MoonLevelStatus.Count == 0)
				sbuf.Append(", syncDataPacket.MoonLevelStatus.Count : 0");
			else
			{
				sbuf.Append(", syncDataPacket.MoonLevelStatus.Count : " + syncDataPacket.MoonLevelStatus.Count);
				// The ints are cast straight to ChallengeStatus. A null or empty packet list
				// leaves moonStatus null, and that null is what ApplyMoonLevels receives.
				moonStatus = new ChallengeData.ChallengeStatus[syncDataPacket.MoonLevelStatus.Count];
				for (int i = 0; i < syncDataPacket.MoonLevelStatus.Count; i++) {
					moonStatus[i] = (ChallengeData.ChallengeStatus)syncDataPacket.MoonLevelStatus[i];
				}
			}

			if (syncDataPacket.XmasLevelStatus == null)
				sbuf.Append(", syncDataPacket.XmasLevelStatus : null");
			else if (syncDataPacket.XmasLevelStatus.Count == 0)
				sbuf.Append(", syncDataPacket.XmasLevelStatus.Count : 0");
			else
			{
				sbuf.Append(", syncDataPacket.XmasLevelStatus.Count : " + syncDataPacket.XmasLevelStatus.Count);
				xmasStatus = new ChallengeData.ChallengeStatus[syncDataPacket.XmasLevelStatus.Count];
				for (int i = 0; i < syncDataPacket.XmasLevelStatus.Count; i++) {
					xmasStatus[i] = (ChallengeData.ChallengeStatus)syncDataPacket.XmasLevelStatus[i];
				}
			}
			// Xmas statuses are applied before the tries are restored, while moon statuses are
			// applied after them. Both loaders may be passed null.
			CoreDataLoader.ApplyXmasLevels(xmasStatus);

			if (syncDataPacket.DailyTotalCountOfTry == null)
				sbuf.Append(", syncDataPacket.DailyTotalCountOfTry : null");
			else
			{
				sbuf.Append(", syncDataPacket.DailyTotalCountOfTry.Count : " + syncDataPacket.DailyTotalCountOfTry.Count);
				// Copies the packet list into a new array, then resizes it to the current level
				// count. Extra entries are cut off and missing ones become 0; for example, three
				// tries with CountOfLevels 5 give [a, b, c, 0, 0].
				ChallengeData.TotalCountOfTry = syncDataPacket.DailyTotalCountOfTry.ToArray();
				Array.Resize(ref ChallengeData.TotalCountOfTry, GameModeChallenges.CountOfLevels);
			}
			if (SplashDevMenu.isLogDebugInfo)
				Debug.Log("CoreDataSync.updateMoonMissionData : " + sbuf.ToString());
			CoreDataLoader.ApplyMoonLevels(moonStatus);

			// Persists TotalCountOfTry after it has been replaced, or re-saves the current value
			// when the packet had none.
			CoreDataSaver.SaveMoonMissionsTotalCountOfTry();
		}

		/// <summary>
		/// Overwrites the MainData counters and the tournament record with the packet values. They
		/// are replaced, not merged.
		/// </summary>
		private static void updateStat(ref SyncDataPacket syncDataPacket)
		{
			CoreData.MainData.SeqiAP = syncDataPacket.SeqiAP;
			CoreData.MainData.CountOfStartingGame = syncDataPacket.CountOfStartingGame;
			CoreData.MainData.TotalRaceCount = syncDataPacket.TotalRaceCount;
			CoreData.MainData.TotalGameTime = new System.TimeSpan((long)syncDataPacket.TotalGameTime);
			CoreData.MainData.MoneyiAP = syncDataPacket.MoneyiAPCount;
			CoreDataSocial.Tournament.OldRecord = syncDataPacket.OldTournamentRecord;
			
			// The flag is kept only as the value 1. Any other packet value removes the key, which
			// reads back as 0.
			if (syncDataPacket.WereGivenSpin == 1)
				PlayerPrefs.SetInt("WereGivenSpin", 1);
			else
				PlayerPrefs.DeleteKey("WereGivenSpin");
		}

		/// <summary>
		/// Mirrors the two tutorial flags. A 1 stores the key and anything else deletes it, so the
		/// local state matches the packet exactly.
		/// </summary>
		private static void updateBaseTutorialSplashes(ref SyncDataPacket syncDataPacket)
		{
			if (syncDataPacket.Tutorial1 == 1)
				PlayerPrefs.SetInt("splashTutorial_1", 1);
			else
				PlayerPrefs.DeleteKey("splashTutorial_1");
			
			if (syncDataPacket.Tutorial2 == 1)
				PlayerPrefs.SetInt("splashTutorial_2", 1);
			else
				PlayerPrefs.DeleteKey("splashTutorial_2");
		}

		/// <summary>
		/// Replaces all local level data. AllLevel is cleared, then one LevelData is rebuilt per
		/// packet entry with defaults for missing keys, and each level is saved. Levels absent from
		/// the packet are gone from memory afterwards.
		/// </summary>
		private static void uploadAllLevelSyncData(ref SyncDataPacket syncDataPacket)
		{
			Dictionary<String, object> allLevelSyncData = syncDataPacket.AllLevelSyncData;
			CoreData.AllLevel.Clear();

			foreach (KeyValuePair<String, object> levelSyncData in allLevelSyncData)
			{
				// The dictionary key is the level id as text. A key that does not parse gives id 0
				// with a warning. Two keys resolving to the same id would make the Add below
				// throw.
				int levelID = ConvertToInt32WithCheck(levelSyncData.Key);
				Dictionary<String, System.Object> levelValueData = (Dictionary<String, System.Object>)levelSyncData.Value;
				
				if (SplashDevMenu.isLogDebugInfo)
					Debug.Log("CoreDataSync.UploadAllLevelSyncData : LevelID: " + levelID + " data: <" + levelValueData + ">");


				float recordMileage = KeyWasExist(ref levelValueData, "repmax_RecordMileage") ? ConvertToFloatWithCheck(levelValueData["repmax_RecordMileage"]) : 0;
				float recordFlightTime = KeyWasExist(ref levelValueData, "repmax_RecordFlightTime") ? ConvertToFloatWithCheck(levelValueData["repmax_RecordFlightTime"]) : 0;
				int userLevel = KeyWasExist(ref levelValueData, "repmax_UserLevel") ? ConvertToInt32WithCheck(levelValueData["repmax_UserLevel"]) : 0;
				bool purchased = KeyWasExist(ref levelValueData, "repmax_Purchased") ? ConvertToBoolWithCheck(levelValueData["repmax_Purchased"]) : false;
				bool unlockedKey = KeyWasExist(ref levelValueData, "repmax_UnlockedKey") ? ConvertToBoolWithCheck(levelValueData["repmax_UnlockedKey"]) : false;
				// A missing max length defaults to float.MaxValue, not 0. Every other missing
				// numeric field defaults to 0 and every missing flag to false.
				float maxLenght = KeyWasExist(ref levelValueData, "repold_MaxLenght") ? ConvertToFloatWithCheck(levelValueData["repold_MaxLenght"]) :  float.MaxValue;
				int countOfTry = KeyWasExist(ref levelValueData, "acc_CountOfTryKey") ? ConvertToInt32WithCheck(levelValueData["acc_CountOfTryKey"]) : 0;
				bool wasComplete = KeyWasExist(ref levelValueData, "repmax_WasComplete") ? ConvertToBoolWithCheck(levelValueData["repmax_WasComplete"]) : false;

				List<double> recordTimePoint = new List<double>();
				if (KeyWasExist(ref levelValueData, "unique_RecordTimePoints"))
				{
					// The time points arrive as a generic list. Each element is turned into a
					// string and parsed, and ConvertToDoubleWithCheck throws on any element that
					// is not a number.
					System.Collections.IList val = levelValueData["unique_RecordTimePoints"] as System.Collections.IList;
					if (val == null)
					{
						// A value that is present but not a list only logs a warning, and the
						// level keeps an empty list of time points.
						Debug.LogWarning("CoreDataSync.UploadAllLevelSyncData : recordTimePoint not converted");
					}
					else
					{
						recordTimePoint = new List<double>(
							val.Cast<object>().Select(o => ConvertToDoubleWithCheck(o.ToString()))
							);
					}
				}

				int totalRaceStarts = KeyWasExist(ref levelValueData, "acc_TotalRaceStarts") ? ConvertToInt32WithCheck(levelValueData["acc_TotalRaceStarts"]) : 0;
				int totalDeathsByGazoline = KeyWasExist(ref levelValueData, "acc_TotalDeathsByGazoline") ? ConvertToInt32WithCheck(levelValueData["acc_TotalDeathsByGazoline"]) : 0;
				int totalDeathsByPilotDown = KeyWasExist(ref levelValueData, "acc_TotalDeathsByPilotDown") ? ConvertToInt32WithCheck(levelValueData["acc_TotalDeathsByPilotDown"]) : 0;
				int totalPartsWereBrake = KeyWasExist(ref levelValueData, "acc_TotalPartsWereBrake") ? ConvertToInt32WithCheck(levelValueData["acc_TotalPartsWereBrake"]) : 0;
				int totalFinishLevelCount = KeyWasExist(ref levelValueData, "acc_TotalFinishLevelCount") ? ConvertToInt32WithCheck(levelValueData["acc_TotalFinishLevelCount"]) : 0;
				int totalCoinsCollected = KeyWasExist(ref levelValueData, "acc_TotalCoinsCollected") ? ConvertToInt32WithCheck(levelValueData["acc_TotalCoinsCollected"]) : 0;
				int totalJerrycansCollected = KeyWasExist(ref levelValueData, "acc_TotalJerrycansCollected") ? ConvertToInt32WithCheck(levelValueData["acc_TotalJerrycansCollected"]) : 0;
				float totalFlyTime = KeyWasExist(ref levelValueData, "acc_TotalFlyTime") ? ConvertToFloatWithCheck(levelValueData["acc_TotalFlyTime"]) : 0;
				float totalDistanceTravelled = KeyWasExist(ref levelValueData, "acc_TotalDistanceTravelled") ? ConvertToFloatWithCheck(levelValueData["acc_TotalDistanceTravelled"]) : 0;
				int totalDeliveredSkullFrame = KeyWasExist(ref levelValueData, "acc_TotalDeliveredSkullFrame") ? ConvertToInt32WithCheck(levelValueData["acc_TotalDeliveredSkullFrame"]) : 0;

				if (SplashDevMenu.isLogDebugInfo)
					Debug.Log("levelID: " + levelID + " purchased: " + purchased + " recordMileage: " + recordMileage + " recordFlightTime: " + recordFlightTime + " maxLenght: " + maxLenght);

				LevelData newLevelData = new LevelData(levelID
                                                       , purchased //Purchased
                                                       , recordMileage //RecordMileage
                                                       , recordFlightTime //RecordFlightTime
                                                       , maxLenght //MaxLenght
                                                       , userLevel //UserLevel
                                                       , countOfTry //CountOfTry
                                                       , wasComplete
				                                       , recordTimePoint, totalRaceStarts, totalDeathsByGazoline, totalDeathsByPilotDown, totalPartsWereBrake
				                                       , totalFinishLevelCount, totalCoinsCollected, totalJerrycansCollected, totalFlyTime, totalDistanceTravelled
				                                       , totalDeliveredSkullFrame, unlockedKey
                                                       );

				// Added to memory and saved per level. The single PlayerPrefs.Save after the loop
				// flushes them all at once.
				CoreData.AllLevel.Add(levelID, newLevelData);
				CoreDataSaver.SaveLevelByID(levelID);
			}
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Replaces the owned parts, their levels and their new flags from the packet. All three
		/// maps are cleared first, so parts missing from the packet are dropped from memory.
		/// </summary>
		private static void uploadAllPartsSyncData(ref SyncDataPacket syncDataPacket)
		{
			Dictionary<String, object> allPartsSyncData = syncDataPacket.AllPartsSyncData;
			GamePartData.UserParts.Clear();
            GamePartData.PartsLevels.Clear();
			GamePartData.NewParts.Clear();

			foreach (KeyValuePair<String, System.Object> partSyncData in allPartsSyncData) {
				// The key is the integer PartType. A key that does not parse maps to part type 0
				// with a warning.
				CoreDataShop.PartType partType = (CoreDataShop.PartType) ConvertToInt32WithCheck(partSyncData.Key);
				Dictionary<String, System.Object> partValueData = (Dictionary<String, System.Object>) partSyncData.Value;
				
				if (SplashDevMenu.isLogDebugInfo)
					Debug.Log("CoreDataSync.uploadAllPartsSyncData : partType: " + partType + " data: <" + partValueData + ">");

				int count = KeyWasExist(ref partValueData, "repmax_count") ? ConvertToInt32WithCheck(partValueData["repmax_count"]) : 0;
				int level = KeyWasExist(ref partValueData, "repmax_level") ? ConvertToInt32WithCheck(partValueData["repmax_level"]) : 0;
				int isViewed = KeyWasExist(ref partValueData, "repmax_isViewed") ? ConvertToInt32WithCheck(partValueData["repmax_isViewed"]) : 0;

				// The ContainsKey guards mean that when two keys resolve to the same part type,
				// the first one wins and the later one only re-saves.
				if (!GamePartData.UserParts.ContainsKey(partType))
					GamePartData.UserParts.Add(partType, count);
                if (!GamePartData.PartsLevels.ContainsKey(partType))
                    GamePartData.PartsLevels.Add(partType, level);
				if (!GamePartData.NewParts.ContainsKey(partType))
					GamePartData.NewParts.Add(partType, isViewed == 0);

				CoreDataSaver.SavePart(partType, count);
				CoreDataSaver.SaveProperty(partType);
				// The viewed flag is only ever written as not-new here. Parts with isViewed 0 keep
				// whatever "IsPartViewed_" value is already stored.
				if (isViewed == 1)
					CoreDataSaver.SaveIsPartNew(partType, false);
			}
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Writes each trophy and trophy task from the packet back as a single-entry array
		/// "1=state", together with matching check data. Keys are used exactly as sent, which
		/// matches the "Trophy_" and "TrophyTask_" names the generate methods produce. Entries
		/// absent from the packet keep their stored value.
		/// </summary>
		private static void uploadAllTrophySyncData(ref SyncDataPacket syncDataPacket)
		{
			Dictionary<String, object> allTrophySyncData = syncDataPacket.TrophySyncData;

			foreach (KeyValuePair<String, System.Object> trophySyncData in allTrophySyncData)
			{
				String trophyPrefsKey = trophySyncData.Key;
				Dictionary<String, System.Object> trophyValueData = (Dictionary<String, System.Object>)trophySyncData.Value;
				// Reads the state under "repmax_keyState"; a missing key gives state 0.
				TrophyData.TrophyState trophyState = (TrophyData.TrophyState)(KeyWasExist(ref trophyValueData, "repmax_key" + TrophyData.TrophyDataType.State) ? ConvertToInt32WithCheck(trophyValueData["repmax_key" + TrophyData.TrophyDataType.State]) : 0);

				if (SplashDevMenu.isLogDebugInfo)
					Debug.Log("CoreDataSync.uploadAllTrophySyncData : trophyPrefsKey: " + trophyPrefsKey + " trophyProp: <" + trophyValueData.Count + ">");

				// Type code 1 is written as the entry's data type. generateAllTrophySyncData keeps
				// only entries whose code parses to TrophyDataType.State.
				String[] value = new String[] { 1 + "=" + (int)trophyState };
				PlayerPrefsX.SetStringArray(trophyPrefsKey, value);
				// The same "1=state" string goes to CoreDataProtection under the same key, so the
				// prefs value and its check data stay paired.
				CoreDataProtection.WriteCheckData(trophyPrefsKey, value[0].ToString());
			}

			allTrophySyncData = syncDataPacket.TrophyTaskSyncData;

			foreach (KeyValuePair<String, System.Object> trophyTaskSyncData in allTrophySyncData)
			{
				String trophyTaskPrefsKey = trophyTaskSyncData.Key;
				Dictionary<String, System.Object> trophyTaskValueData = (Dictionary<String, System.Object>)trophyTaskSyncData.Value;
				BaseTrophyTask.TrophyTaskState trophyTaskState = (BaseTrophyTask.TrophyTaskState)(KeyWasExist(ref trophyTaskValueData, "repmax_key" + BaseTrophyTask.TrophyTaskDataType.State) ? ConvertToInt32WithCheck(trophyTaskValueData["repmax_key" + BaseTrophyTask.TrophyTaskDataType.State]) : 0);

				if (SplashDevMenu.isLogDebugInfo)
					Debug.Log("CoreDataSync.uploadAllTrophySyncData : trophyTaskPrefsKey: " + trophyTaskPrefsKey + " trophyTaskProp: <" + trophyTaskValueData.Count + ">");

				String[] value = new String[] { 1 + "=" + (int)trophyTaskState };
				PlayerPrefsX.SetStringArray(trophyTaskPrefsKey, value);
				CoreDataProtection.WriteCheckData(trophyTaskPrefsKey, value[0].ToString());
			}

			PlayerPrefs.Save();

			// Reloads the trophy manager, if one exists, so it reads the arrays just written.
			if (TrophyActivityManager.Instance != null)
			{
				TrophyActivityManager.Instance.ReloadData();
			}
		}

		/// <summary>
		/// Sets each currency named in the packet. With forceClean, every "Currency_" key is
		/// deleted first, so currencies missing from the packet no longer keep their old stored
		/// balance.
		/// </summary>
		private static void uploadCurrencySyncData(ref SyncDataPacket syncDataPacket, bool forceClean = false)
		{
			Dictionary<String, System.Object> allCurrencySyncData = syncDataPacket.CurrencySyncData;

			if (forceClean) {
				foreach (Currency.CurrencyType ct in Enum.GetValues(typeof(Currency.CurrencyType))) {
					PlayerPrefs.DeleteKey("Currency_" + ct);
				}
			}
			
			foreach (KeyValuePair<String, System.Object> equipSyncData in allCurrencySyncData) {
				// "acc_COINS" becomes "COINS", which Enum.Parse matches case-insensitively.
				string key = equipSyncData.Key.Replace("acc_", string.Empty);
				// A name that is not a CurrencyType makes Enum.Parse throw. The catch logs it and
				// the loop moves on to the next currency, so one bad entry does not stop the rest.
				try {
					Currency.CurrencyType ct = (Currency.CurrencyType)Enum.Parse(typeof(Currency.CurrencyType), key, true);
					// A non-numeric balance becomes 0 with a warning and is still set.
					int currentMoney = ConvertToInt32WithCheck( equipSyncData.Value);
					Currency.CurrencyManager.SetMoney(currentMoney, ct);
					PlayerPrefs.Save();
					if (SplashDevMenu.isLogDebugInfo)
						Debug.Log("CoreDataSync.uploadAllUseItemsData : equip: " + equipSyncData);
				} catch (Exception e) {
					Debug.LogError("CoreDataSync.uploadCurrencySyncData : Currency " + equipSyncData.Key + " not set;" + e.Message);
				}
			}
		}

		/// <summary>
		/// Replaces the completed special events. The in-memory set is cleared, then each packet
		/// event is recorded through CoreDataSaver.
		/// </summary>
		private static void uploadCompletedSpecialEvents(ref SyncDataPacket syncDataPacket)
		{
			CoreData.CompletedSpecialEvents.Clear();

			foreach (String completedSpecialEvent in syncDataPacket.CompletedSpecialEvents)
				CoreDataSaver.SetCompletedEvent(completedSpecialEvent);
		}

		/// <summary>
		/// Garage slots are only ever unlocked here. A slot is set to 1 when the packet shows it
		/// bought and it is still 0 locally, and a locally bought slot is never reset.
		/// </summary>
		private static void updateBuyedGarageSlots(ref SyncDataPacket syncDataPacket)
		{
			if (syncDataPacket.GarageBuyed1 > 0 && PlayerPrefs.GetInt("GarageSlotState1", 0) == 0)
				PlayerPrefs.SetInt("GarageSlotState1", 1);
			if (syncDataPacket.GarageBuyed2 > 0 && PlayerPrefs.GetInt("GarageSlotState2", 0) == 0)
				PlayerPrefs.SetInt("GarageSlotState2", 1);
			if (syncDataPacket.GarageBuyed3 > 0 && PlayerPrefs.GetInt("GarageSlotState3", 0) == 0)
				PlayerPrefs.SetInt("GarageSlotState3", 1);
		}

		/// <summary>
		/// Adopts the packet's purchased list, then drops every active equipment pack whose item id
		/// is not in that list. Default equipment is then reloaded and both lists are saved.
		/// </summary>
		private static void uploadListPurchasedEquipmentId(ref SyncDataPacket syncDataPacket)
		{
			CoreDataShop.ListPurchasedEquipmentId = syncDataPacket.AllPurchasedItemsData;

			// The pack types are collected first and removed in a second loop, because removing
			// from ActiveEquipmentPack while enumerating it would throw an
			// InvalidOperationException.
			List<CoreDataShop.EquipmentPackType> notAuthorizedPackTypes = new List<CoreDataShop.EquipmentPackType>();
			foreach (KeyValuePair<CoreDataShop.EquipmentPackType, int> kvp in CoreDataShop.ActiveEquipmentPack) {
				if (!CoreDataShop.ListPurchasedEquipmentId.Contains(kvp.Value) && !notAuthorizedPackTypes.Contains(kvp.Key)) {
					notAuthorizedPackTypes.Add(kvp.Key);
				}
			}
			foreach (CoreDataShop.EquipmentPackType packType in notAuthorizedPackTypes) {
				if (CoreDataShop.ActiveEquipmentPack.ContainsKey(packType)) {
					CoreDataShop.ActiveEquipmentPack.Remove(packType);
				}
			}
			notAuthorizedPackTypes.Clear();

			// Runs after unowned packs are removed, so the slots emptied above can be refilled
			// with defaults before the active set is saved.
			CoreDataLoader.LoadDefaultEquipment();
			CoreDataSaver.SavePurchasedEquipment();
			CoreDataSaver.SaveUseEquipment();
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Marks each viewed item id from the packet as not new. Items not listed keep their
		/// current flag.
		/// </summary>
		private static void uploadAllViewedItemsData(ref SyncDataPacket syncDataPacket)
		{
			List<Int32> allViewedItemsData = syncDataPacket.AllViewedItemsData;

			foreach(int viewedItem in allViewedItemsData){
				CoreDataSaver.SaveIsEquipmentNew(viewedItem, false);
			}

			PlayerPrefs.Save();
		}

		/// <summary>
		/// Stores the packet's sync id and sync data, which GetJSonSyncData sends back on the next
		/// sync.
		/// </summary>
		private static void uploadServiceData(ref SyncDataPacket syncDataPacket)
		{
			service_lastSyncID = syncDataPacket.LastSyncId;
			service_lastSyncData = syncDataPacket.LastSyncData;

			PlayerPrefs.Save();
		}

		/// <summary>
		/// Rebuilds level and experience. The stored keys are deleted first; unless forceClean is
		/// set, the higher of the XP computed from local data and the packet's total is kept.
		/// </summary>
		private static void uploadUserXPData(ref SyncDataPacket syncDataPacket, bool forceClean = false)
		{
			PlayerPrefs.DeleteKey("Level");
            PlayerPrefs.DeleteKey("Experience");
            PlayerPrefs.DeleteKey("ExperienceTotal");
            PlayerPrefs.DeleteKey("SplashLevelUpPrevLevel");
            if (!forceClean) {
                int xpByData = ExperiencyByContentConvertor.CalculateXPByData();
                int xpFromServer = syncDataPacket.UserExperienceTotal;

                // Resets in-memory level and XP before either branch, so neither branch adds on
                // top of the previous profile.
                ExperienceManager.ResetExpAndLvl();
                if (SplashDevMenu.isLogDebugInfo)
                    Debug.Log("CoreDataSync.uploadUserXPData : calculatedXP " + xpByData + " xpFromServer " + xpFromServer);
                // For example, 1200 computed against 1000 from the server takes this branch: 1200
                // is re-added through AddExperienceForOldUsers, and 1000 is recorded as
                // ExperienceCalculated. An equal or higher server total takes the else branch and
                // copies the server's level and XP verbatim.
                if (xpByData > xpFromServer) {		
                    ExperienceManager.AddExperienceForOldUsers(new ExperienceItem(xpByData), "merge_profile");
                    PlayerPrefs.SetInt("ExperienceCalculated", syncDataPacket.UserExperienceTotal);
                } else {
                    PlayerPrefs.SetInt("Level", syncDataPacket.UserLevel);
                    PlayerPrefs.SetInt("Experience", syncDataPacket.UserExperience);
                    PlayerPrefs.SetInt("ExperienceTotal", syncDataPacket.UserExperienceTotal);
                    PlayerPrefs.SetInt("SplashLevelUpPrevLevel", syncDataPacket.UserLevel);
                    PlayerPrefs.SetInt("ExperienceCalculated", syncDataPacket.UserExperienceTotal);
                }
            }
            // With forceClean, only the deletions above reach disk and experience is not restored.
            PlayerPrefs.Save();
		}
		#endregion
		#region public : static convert functions
		/// <summary>
		/// The object overloads below turn null into an empty string and delegate to the string
		/// overload, so a null value follows the same failed-parse path.
		/// </summary>
		public static ulong ConvertToUInt64WithCheck(System.Object value)
		{
			String svalue = value == null ? String.Empty : value.ToString();
			return ConvertToUInt64WithCheck(svalue);
		}

		/// <summary>
		/// On a failed parse, TryParse leaves 0 in valueOut, so the caller gets 0 and a warning
		/// rather than an exception.
		/// </summary>
		public static ulong ConvertToUInt64WithCheck(String value)
		{
			UInt64 valueOut = 0;
			if (UInt64.TryParse(value, out valueOut) == false)
				Debug.LogWarning("CoreDataSync.ConvertToUInt64WithCheck : Value: " + value + " not converted to UInt64");
			return valueOut;
		}

		public static int ConvertToInt32WithCheck(System.Object value)
		{
			String svalue = value == null ? String.Empty : value.ToString();
			return ConvertToInt32WithCheck(svalue);
		}

		public static int ConvertToInt32WithCheck(String value)
		{
			Int32 valueOut = 0;
			if (Int32.TryParse(value, out valueOut) == false)
				Debug.LogWarning("CoreDataSync.ConvertToUInt32WithCheck : Value: " + value + " not converted to Int32");
			return valueOut;
		}

		public static bool ConvertToBoolWithCheck(System.Object value)
		{
			String svalue = value == null ? String.Empty : value.ToString();
			return ConvertToBoolWithCheck(svalue);
		}

		/// <summary>
		/// Only the exact strings "1" and "0" are recognized. Anything else, including "True" from
		/// a boxed bool's ToString, logs a warning and returns false.
		/// </summary>
		public static bool ConvertToBoolWithCheck(String value)
		{
			if (value.Equals("1"))
				return true;
			else if (value.Equals("0"))
				return false;
			else
				Debug.LogWarning("CoreDataSync.ConvertToBoolWithCheck : Value: " + value + " not converted to bool");
			return false;
		}

		public static double ConvertToDoubleWithCheck(System.Object value)
		{
			String svalue = value == null ? String.Empty : value.ToString();
			return ConvertToDoubleWithCheck(svalue);
		}

		/// <summary>
		/// Unlike the other converters, a failed parse does not fall back to 0. Convert.ToInt32 on
		/// a non-numeric string throws FormatException, so the exception reaches the caller.
		/// </summary>
		public static double ConvertToDoubleWithCheck(String value)
		{
			Double valueOut = 0F;
			if (Double.TryParse(value, out valueOut) == false) {
				int testValue = Convert.ToInt32("sdf"); // for throw exception
                Debug.LogWarning("CoreDataSync.ConvertToDoubleWithCheck : Value: " + value + " not converted to double");
            }
			return valueOut;
		}

		public static float ConvertToFloatWithCheck(System.Object value)
		{
			String svalue = value == null ? String.Empty : value.ToString();
			return ConvertToFloatWithCheck(svalue);
		}

		/// <summary>
		/// A failed parse returns 0 with a warning. Level records, flight times and distances
		/// therefore become 0 when the packet holds an unreadable value.
		/// </summary>
		public static float ConvertToFloatWithCheck(String value)
		{
			float valueOut = 0F;
			if (float.TryParse(value, out valueOut) == false)
				Debug.LogWarning("CoreDataSync.ConvertToFloatWithCheck : Value: " + value + " not converted to float");
			return valueOut;
		}

		/// <summary>
		/// Returns the empty string for null and value.ToString() otherwise, without parsing or
		/// logging.
		/// </summary>
		public static String ConvertToStringWithCheck(System.Object value)
		{
			String svalue = value == null ? String.Empty : value.ToString();
			return svalue;
		}
		#endregion
		#region public : static utility functions
		/// <summary>
		/// Plain ContainsKey check, with a debug log when isLogDebugInfo is set. The upload methods
		/// call it before indexing, so that missing keys fall back to defaults instead of throwing
		/// KeyNotFoundException.
		/// </summary>
		public static bool KeyWasExist(ref Dictionary<String, System.Object> data, String key)
		{
			bool r = data.ContainsKey(key);
			if (SplashDevMenu.isLogDebugInfo)
				Debug.Log("CoreDataSync.KeyWasExist : Key: " + key + " contains in dict: " + data + " v: " + r);
			return r;
		}
		#endregion
	}
}
