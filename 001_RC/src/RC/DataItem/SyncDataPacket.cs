/*
 * Carries one player's synchronized save state between the game and a sync service as a flat set
 * of typed fields, and converts it to and from a JSON object keyed by the string constants
 * declared at the top. Three constructors fill it: one from identity values with empty defaults,
 * one from every value the caller supplies, and one that reads a JSON string key by key through
 * JSONExtention lookups and CoreDataSync converters. ToJSon goes the other way. It builds a
 * key-to-value dictionary in generateDictSyncData and hands it to MiniJSON's Json.Serialize.
 * Nested data is held as dictionaries and lists, so it serializes as JSON objects and arrays.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using RC.UI;
using UnityEngine;

namespace RC.DataItem
{
	public class SyncDataPacket
	{
		//keys for basic params accessing
		public const string service_GVerKey = "service_GVer";
		/// <summary>
		/// Like the key above, each constant is the exact JSON key under which a field is written
		/// by generateDictSyncData and looked up by the JSON constructor. Changing a string here
		/// changes the stored format, and the new key stops matching data written under the old
		/// one.
		/// </summary>
		public const string service_GCUserIDKey = "service_GCUserID";
		public const string service_GCUserNameKey = "service_GCUserName"; //reserv for user names (contacts, etc.)
		public const string service_DeviceIDKey = "service_DeviceID"; //User DeviceID
		public const string service_lastSyncData = "service_lastSyncData";
		public const string service_lastSyncId = "service_lastSyncId"; //last sync Timestamp
		public const string service_language = "service_language"; //users language
		public const string service_country = "service_country"; //users country code
		public const string service_IDFA = "service_IDFA"; //user identifier for analytics
		public const string service_PushToken = "service_PushToken"; //token for push messages in future.
		public const string repmax_LastSyncTime = "repmax_lastSyncTime";

		public const string acc_UserExperience = "acc_UserExperience";
		public const string acc_UserExperienceTotal = "acc_UserExperienceTotal";
		public const string repmax_UserLevel = "repmax_UserLevel";
		public const string acc_TotalGameTime = "acc_TotalGameTime";
		public const string acc_DailyTotalCountOfTry = "acc_DailyTotalCountOfTry";
		public const string repmax_MoonLevelStatus = "repmax_MoonLevelStatis";
		public const string repmax_XmasLevelStatus = "repmax_XmasLevelStatus";
		public const string acc_MoneyiAPCount = "acc_MoneyiAPCount";
		public const string repmax_DailyIndexKey = "repmax_DailyIndex";


		public const string repmax_Tutorial1 = "repmax_Tutorial1";
		public const string repmax_Tutorial2 = "repmax_Tutorial2";
		public const string repmax_GarageBuyed1 = "repmax_GarageBuyed1";
		public const string repmax_GarageBuyed2 = "repmax_GarageBuyed2";
		public const string repmax_GarageBuyed3 = "repmax_GarageBuyed3";
		public const string repmax_SeqiAPKey = "repmax_SeqiAP";
		public const string repmax_WereGivenSpin = "repmax_WereGivenSpin";
		public const string repold_OldTournamentRecord = "repold_OldTournamentRecord";

		public const string acc_countOfStartingGameKey = "acc_countOfStartingGame"; // StartingGameCount
		public const string acc_totalCountOfRaceKey = "acc_totalCountOfRace"; // TotalRaceCount

		public const string acc_AllLevelsKey = "acc_AllLevels";
		public const string ignore_LevelIdKey = "LevelId";
		public const string repmax_RecordMileageKey = "repmax_RecordMileage";
		public const string repmax_RecordFlightTimeKey = "repmax_RecordFlightTime";

		public const string repmax_UserLevelKey = "repmax_UserLevel";

		public const string repmax_PurchasedKey = "repmax_Purchased";
		public const string repmax_UnlockedKey = "repmax_UnlockedKey";


		public const string repold_MaxLenghtKey = "repold_MaxLenght";
		public const string acc_CountOfTryKey = "acc_CountOfTryKey";
		public const string repmax_WasCompleteKey = "repmax_WasComplete";

		public const string unique_RecordTimePointsKey = "unique_RecordTimePoints";

		
		// stat
		public const string acc_TotalRaceStarts = "acc_TotalRaceStarts";
		public const string acc_TotalDeathsByGazoline = "acc_TotalDeathsByGazoline";
		public const string acc_TotalDeathsByPilotDown = "acc_TotalDeathsByPilotDown";
		public const string acc_TotalPartsWereBrake = "acc_TotalPartsWereBrake";
		public const string acc_TotalFinishLevelCount = "acc_TotalFinishLevelCount";
		public const string acc_TotalCoinsCollected = "acc_TotalCoinsCollected";
		public const string acc_TotalJerrycansCollected = "acc_TotalJerrycansCollected";
		public const string acc_TotalFlyTime = "acc_TotalFlyTime";
		public const string acc_TotalDistanceTravelled = "acc_TotalDistanceTravelled";
		public const string acc_TotalDeliveredSkullFrame = "acc_TotalDeliveredSkullFrame";
		public const string acc_PartNKey = "acc_PartN";


		public const string repmax_countKey   = "repmax_count";
		public const string repmax_levelKey   = "repmax_level";
		public const string repmax_isViewedKey  = "repmax_isViewed";
		public const string CurrencyKey           = "Currency";
		public const string acc_coinsKey          = "acc_coins";
		public const string acc_tokensKey         = "acc_tokens";

		public const string set_SpecialEventsKey        = "set_SpecialEvents";
		public const string set_PurchasedEquipmentKey   = "set_PurchasedEquipment";
		public const string set_IsEquipmentViewedKey  = "set_IsEquipmentViewed";

		public const string acc_key   = "acc_";
		public const string repmax_key   = "repmax_key";


		public const string acc_TrophyNKey = "acc_TrophyN";
		public const string acc_TrophyTaskNKey = "acc_TrophyTaskN";


		public string GVer;		//Version of client App
		public string GCUserID;
		public string GCUserName;		//reserved for adding user names (optional)
		public string DeviceID;		//device id for linking persistent data with device as backup
		public string LastSyncData;
		/// <summary>
		/// The JSON constructor resets LastSyncId to 0 whenever conversion throws. A zero here can
		/// therefore mean either a packet built without sync data or one whose JSON failed to read.
		/// </summary>
		public ulong LastSyncId;
		
		//Data that consists of one string value
		public string Language;		//users language
		public string Country;		//users country code
		public string IDFA;		//user identifier for analytics
		public string PushToken;		//token for push messages in future.
		public int UserLevel;
		public int UserExperience;
		public int UserExperienceTotal;
		public ulong TotalGameTime;

		/// <summary>
		/// These int values are stored and written exactly as given; no range or allowed set is
		/// enforced anywhere in this class.
		/// </summary>
		public int Tutorial1;
		public int Tutorial2;
		public int GarageBuyed1;
		public int GarageBuyed2;
		public int GarageBuyed3;
		public int SeqiAP;
		public int CountOfStartingGame;
		public int TotalRaceCount;
		public int MoneyiAPCount;
		public int WereGivenSpin;
		public int OldTournamentRecord;

		/// <summary>
		/// These dictionaries hold nested JSON objects exactly as they were returned, with untyped
		/// values. The class never inspects their entries; it only stores them and passes them to
		/// the serializer unchanged.
		/// </summary>
		public Dictionary<string, object> AllLevelSyncData = new Dictionary<string, object>();
		public Dictionary<string, object> AllPartsSyncData = new Dictionary<string, object>();
		public Dictionary<string, object> CurrencySyncData = new Dictionary<string, object>();
		public Dictionary<string, object> TrophySyncData = new Dictionary<string, object>();
		public Dictionary<string, object> TrophyTaskSyncData = new Dictionary<string, object>();
		//Data that consists of one string value but converting from json
		public List<string> CompletedSpecialEvents = new List<string>();		//events that completed already

		//Data that consists of several string values
		public List<int> AllPurchasedItemsData = new List<int>();
		public List<int> AllViewedItemsData = new List<int>();

		public List<int> DailyTotalCountOfTry = new List<int>();

		/// <summary>
		/// DailyIndex gets a different default from each constructor. The identity constructor
		/// leaves this empty list, the full constructor replaces it with a one-element list holding
		/// 1, and the JSON constructor fills it from repmax_DailyIndexKey.
		/// </summary>
		public List<int> DailyIndex = new List<int>();


		/// <summary>
		/// MoonLevelStatus and XmasLevelStatus are int lists read element by element through the
		/// same string-then-Int32 conversion as the equipment lists.
		/// </summary>
		public List<int> MoonLevelStatus = new List<int>();
		
		public List<int> XmasLevelStatus = new List<int>();
		

		/// <summary>
		/// Builds a packet that carries only the four identity values. Every other scalar is zero
		/// or an empty string, and every collection is a new empty one.
		/// </summary>
		public SyncDataPacket(string GVer, string GCUserID, string GCUserName, string DeviceID)
		{
			this.GVer = GVer;
			this.GCUserID = GCUserID;
			this.GCUserName = GCUserName;
			this.DeviceID = DeviceID;

			this.LastSyncData = string.Empty;
			this.LastSyncId = 0;
			this.Language = string.Empty;
			this.Country = string.Empty;
			this.IDFA = string.Empty;
			this.PushToken = string.Empty;
			this.UserLevel = 0;
			this.UserExperience = 0;
			this.UserExperienceTotal = 0;
			this.TotalGameTime = 0;
			this.Tutorial1 = 0;
			this.Tutorial2 = 0;
			this.GarageBuyed1 = 0;
			this.GarageBuyed2 = 0;
			this.GarageBuyed3 = 0;
			this.SeqiAP = 0;
			this.CountOfStartingGame = 0;
			this.TotalRaceCount = 0;
			this.MoneyiAPCount = 0;
			this.WereGivenSpin = 0;
			this.OldTournamentRecord = 0;
			// These assignments replace the lists and dictionaries created by the field
			// initializers with new empty ones. DailyIndex is not among them and keeps its
			// initializer's empty list.
			this.AllLevelSyncData = new Dictionary<string, object>();
			this.AllPartsSyncData = new Dictionary<string, object>();
			this.CurrencySyncData = new Dictionary<string, object>();
			this.TrophySyncData = new Dictionary<string, object>();
			this.TrophyTaskSyncData = new Dictionary<string, object>();
			this.CompletedSpecialEvents = new List<string>();
			this.AllPurchasedItemsData = new List<int>();
			this.AllViewedItemsData = new List<int>();
			this.DailyTotalCountOfTry = new List<int>();
			this.MoonLevelStatus = new List<int>();
			this.XmasLevelStatus = new List<int>();
		}

		//Contructor - default to default server synchronization
		public SyncDataPacket(string GVer,
			                  string GCUserID,
			                  string GCUserName,
			                  string DeviceID,
			                  string language,
			                  string country,
			                  string IDFA,
			                  string PushToken,
			                  string LastSyncData,
			                  ulong LastSyncId,
			                  ulong TotalGameTime,
			                  int Tutorial1,
			                  int Tutorial2,
			                  int GarageBuyed1,
			                  int GarageBuyed2,
			                  int GarageBuyed3,
			                  int SeqiAP,
			                  int CountOfStartingGame,
			                  int TotalRaceCount,
			                  int MoneyiAPCount,
			                  int WereGivenSpin,
			                  int OldTournamentRecord,
			                  Dictionary<string, object> AllLevelSyncData,
			                  Dictionary<string, object> AllPartsSyncData, 
			                  Dictionary<string, object> CurrencySyncData,
			                  Dictionary<string, object> TrophySyncData,
			                  Dictionary<string, object> TrophyTaskSyncData,
			                  List<string> CompletedSpecialEvents,
			                  List<int> AllPurchasedItemsData,
			                  List<int> AllViewedItemsData,
			                  List<int> DailyTotalCountOfTry,
			                  List<int> MoonLevelStatus,
			                  List<int> XmasLevelStatus,
			                  int    userLevel,
			                  int    userExperience,
			                  int    userExperienceTotal)
		{
			// The collections are stored by reference, not copied. Later changes the caller makes
			// to the passed dictionaries or lists therefore show up in this packet and in its next
			// ToJSon output. A null argument is stored as null, because no fallback is applied
			// here.
			this.GVer = GVer;
			this.GCUserID = GCUserID;
			this.GCUserName = GCUserName;
			this.DeviceID = DeviceID;
			this.LastSyncData = LastSyncData;
			this.LastSyncId = LastSyncId;
			this.Language = language;
			this.Country = country;
			this.IDFA = IDFA;
			this.PushToken = PushToken;
			// userLevel, userExperience and userExperienceTotal are the last three constructor
			// parameters, after all the collections, so callers must pass them in that position.
			this.UserLevel = userLevel;
			this.UserExperience = userExperience;
			this.UserExperienceTotal = userExperienceTotal;
			this.TotalGameTime = TotalGameTime;
			this.Tutorial1 = Tutorial1;
			this.Tutorial2 = Tutorial2;
			this.GarageBuyed1 = GarageBuyed1;
			this.GarageBuyed2 = GarageBuyed2;
			this.GarageBuyed3 = GarageBuyed3;
			this.SeqiAP = SeqiAP;
			this.CountOfStartingGame = CountOfStartingGame;
			this.TotalRaceCount = TotalRaceCount;
			this.MoneyiAPCount = MoneyiAPCount;
			this.WereGivenSpin = WereGivenSpin;
			this.OldTournamentRecord = OldTournamentRecord;
			this.AllLevelSyncData = AllLevelSyncData;
			this.AllPartsSyncData = AllPartsSyncData;
			this.CurrencySyncData = CurrencySyncData;
			this.TrophySyncData = TrophySyncData;
			this.TrophyTaskSyncData = TrophyTaskSyncData;
			this.CompletedSpecialEvents = CompletedSpecialEvents;
			this.AllPurchasedItemsData = AllPurchasedItemsData;
			this.AllViewedItemsData = AllViewedItemsData;
			this.DailyTotalCountOfTry = DailyTotalCountOfTry;
			// DailyIndex has no parameter; this constructor always starts it as a list containing
			// the single value 1.
			this.DailyIndex = new List<int>() {1};
			this.MoonLevelStatus = MoonLevelStatus;
			this.XmasLevelStatus = XmasLevelStatus;


			return;
		}

		//Constructor - default to network package sync
		public SyncDataPacket (string jsonData)
		{
			// Everything is read inside one try block. If any step throws, the fields assigned
			// before it keep their read values. Every later field keeps its initializer default:
			// null for strings without an initializer, zero for numbers, and empty collections for
			// the rest.
			try
			{
				// Each scalar is fetched by its key and passed to the CoreDataSync converter that
				// matches the field's type; jsonData is passed by ref to every lookup.
				this.GVer = CoreDataSync.ConvertToStringWithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, service_GVerKey));
				this.GCUserID = CoreDataSync.ConvertToStringWithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, service_GCUserIDKey));
				this.GCUserName = CoreDataSync.ConvertToStringWithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, service_GCUserNameKey));
				this.DeviceID = CoreDataSync.ConvertToStringWithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, service_DeviceIDKey));
				this.Language = CoreDataSync.ConvertToStringWithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, service_language));
				this.Country = CoreDataSync.ConvertToStringWithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, service_country));
				this.IDFA = CoreDataSync.ConvertToStringWithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, service_IDFA));
				this.PushToken = CoreDataSync.ConvertToStringWithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, service_PushToken));
				this.LastSyncData = CoreDataSync.ConvertToStringWithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, service_lastSyncData));
				// LastSyncId and TotalGameTime are ulong fields, so they go through the UInt64
				// converter; the other numeric scalars use the Int32 one.
				this.LastSyncId = CoreDataSync.ConvertToUInt64WithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, service_lastSyncId));
				this.UserLevel = CoreDataSync.ConvertToInt32WithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, repmax_UserLevel));
				this.UserExperience = CoreDataSync.ConvertToInt32WithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, acc_UserExperience));
				this.UserExperienceTotal = CoreDataSync.ConvertToInt32WithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, acc_UserExperienceTotal));
				this.Tutorial1 = CoreDataSync.ConvertToInt32WithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, repmax_Tutorial1));
				this.Tutorial2 = CoreDataSync.ConvertToInt32WithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, repmax_Tutorial2));
				this.GarageBuyed1 = CoreDataSync.ConvertToInt32WithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, repmax_GarageBuyed1));
				this.GarageBuyed2 = CoreDataSync.ConvertToInt32WithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, repmax_GarageBuyed2));
				this.GarageBuyed3 = CoreDataSync.ConvertToInt32WithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, repmax_GarageBuyed3));
				this.SeqiAP = CoreDataSync.ConvertToInt32WithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, repmax_SeqiAPKey));
				this.CountOfStartingGame = CoreDataSync.ConvertToInt32WithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, acc_countOfStartingGameKey));
				this.TotalRaceCount = CoreDataSync.ConvertToInt32WithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, acc_totalCountOfRaceKey));
				this.MoneyiAPCount = CoreDataSync.ConvertToInt32WithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, acc_MoneyiAPCount));
				this.WereGivenSpin = CoreDataSync.ConvertToInt32WithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, repmax_WereGivenSpin));
				this.OldTournamentRecord = CoreDataSync.ConvertToInt32WithCheck (JSONExtention.GetValueJsonDataByKey (ref jsonData, repold_OldTournamentRecord));
				this.TotalGameTime = CoreDataSync.ConvertToUInt64WithCheck(JSONExtention.GetValueJsonDataByKey (ref jsonData, acc_TotalGameTime));
				

				// For each nested object, the as cast yields null when the returned value is null
				// or is not a Dictionary<string, object>. That null is then replaced with an empty
				// dictionary and a warning is logged, so each of these five fields is non-null
				// once its step completes.
				this.AllLevelSyncData = JSONExtention.GetValueJsonDataByKey (ref jsonData, acc_AllLevelsKey) as Dictionary<string, object>;
				if (AllLevelSyncData == null)
				{
					AllLevelSyncData = new Dictionary<string, object>();
					Debug.LogWarning("SyncDataPacket.SyncDataPacket : AllLevelSyncData not converted");
				}

				this.AllPartsSyncData = JSONExtention.GetValueJsonDataByKey (ref jsonData, acc_PartNKey) as Dictionary<string, object>;
				if (AllPartsSyncData == null)
				{
					AllPartsSyncData = new Dictionary<string, object>();
					Debug.LogWarning("SyncDataPacket.SyncDataPacket : AllPartsSyncData not converted");
				}

				// Currency data is read from the unprefixed CurrencyKey, the same key
				// generateDictSyncData writes it under.
				this.CurrencySyncData = JSONExtention.GetValueJsonDataByKey (ref jsonData, CurrencyKey) as Dictionary<string, object>;
				if (CurrencySyncData == null)
				{
					CurrencySyncData = new Dictionary<string, object>();
					Debug.LogWarning("SyncDataPacket.SyncDataPacket : CurrencySyncData not converted");
				}

				this.TrophySyncData = JSONExtention.GetValueJsonDataByKey (ref jsonData, acc_TrophyNKey) as Dictionary<string, object>;
				if (TrophySyncData == null)
				{
					TrophySyncData = new Dictionary<string, object>();
					Debug.LogWarning("SyncDataPacket.SyncDataPacket : TrophySyncData not converted");
				}

				this.TrophyTaskSyncData = JSONExtention.GetValueJsonDataByKey (ref jsonData, acc_TrophyTaskNKey) as Dictionary<string, object>;
				if (TrophyTaskSyncData == null)
				{
					TrophyTaskSyncData = new Dictionary<string, object>();
					Debug.LogWarning("SyncDataPacket.SyncDataPacket : TrophyTaskSyncData not converted");
				}

				// Lists are handled differently from dictionaries. The as IList result is checked
				// first, and when it is null the field keeps the empty list from its field
				// initializer instead of being assigned null.
				var tempList = JSONExtention.GetValueJsonDataByKey (ref jsonData, set_SpecialEventsKey) as IList;
				if (tempList != null)
				{
					// Cast<string> requires every element to be a string or null. A number or
					// nested value in the array makes ToList throw InvalidCastException, which
					// jumps to the catch below and leaves all the later fields unread.
					this.CompletedSpecialEvents = tempList.Cast<string> ().ToList ();
				}

				if (CompletedSpecialEvents == null)
				{
					CompletedSpecialEvents = new List<string>();
					Debug.LogWarning("SyncDataPacket.SyncDataPacket : CompletedSpecialEvents not converted");
				}

				tempList = JSONExtention.GetValueJsonDataByKey (ref jsonData, set_PurchasedEquipmentKey) as IList;
				if (tempList != null)
				{
					// Each element is turned into text with ToString and then converted, so it may
					// be any boxed numeric type the JSON reader produced. For example, a boxed
					// long 42 becomes "42" and then the int 42. A null element throws
					// NullReferenceException at ToString and ends the read in the catch.
					this.AllPurchasedItemsData = tempList.Cast<object>().Select(o => CoreDataSync.ConvertToInt32WithCheck(o.ToString())).ToList();
				}

				if (AllPurchasedItemsData == null)
				{
					AllPurchasedItemsData = new List<int>();
					Debug.LogWarning("SyncDataPacket.SyncDataPacket : AllPurchasedItemsData not converted");
				}

				tempList = JSONExtention.GetValueJsonDataByKey (ref jsonData, set_IsEquipmentViewedKey) as IList;
				if (tempList != null)
				{
					this.AllViewedItemsData = tempList.Cast<object>().Select(o => CoreDataSync.ConvertToInt32WithCheck(o.ToString())).ToList();
				}

				if (AllViewedItemsData == null)
				{
					AllViewedItemsData = new List<int>();
					Debug.LogWarning("SyncDataPacket.SyncDataPacket : AllViewedItemsData not converted");
				}

				tempList = JSONExtention.GetValueJsonDataByKey (ref jsonData, acc_DailyTotalCountOfTry) as IList;
				if (tempList != null)
				{
					this.DailyTotalCountOfTry = tempList.Cast<object>().Select(o => CoreDataSync.ConvertToInt32WithCheck(o.ToString())).ToList();
				}

				if (DailyTotalCountOfTry == null)
				{
					DailyTotalCountOfTry = new List<int>();
					Debug.LogWarning("SyncDataPacket.SyncDataPacket : DailyTotalCountOfTry not converted");
				}

				tempList = JSONExtention.GetValueJsonDataByKey (ref jsonData, repmax_DailyIndexKey) as IList;
				if (tempList != null)
				{
					this.DailyIndex = tempList.Cast<object>().Select(o => CoreDataSync.ConvertToInt32WithCheck(o.ToString())).ToList();
				}

				if (DailyIndex == null)
				{
					DailyIndex = new List<int>();
					Debug.LogWarning("SyncDataPacket.SyncDataPacket : DailyIndex not converted");
				}

				tempList = JSONExtention.GetValueJsonDataByKey (ref jsonData, repmax_MoonLevelStatus) as IList;
				if (tempList != null)
				{
					this.MoonLevelStatus = tempList.Cast<object>().Select(o => CoreDataSync.ConvertToInt32WithCheck(o.ToString())).ToList();
				}

				if (MoonLevelStatus == null)
				{
					MoonLevelStatus = new List<int>();
					Debug.LogWarning("SyncDataPacket.SyncDataPacket : MoonLevelStatus not converted");
				}

				tempList = JSONExtention.GetValueJsonDataByKey (ref jsonData, repmax_XmasLevelStatus) as IList;
				if (tempList != null)
				{
					this.XmasLevelStatus = tempList.Cast<object>().Select(o => CoreDataSync.ConvertToInt32WithCheck(o.ToString())).ToList();
				}

				if (XmasLevelStatus == null)
				{
					XmasLevelStatus = new List<int>();
					Debug.LogWarning("SyncDataPacket.SyncDataPacket : XmasLevelStatus not converted");
				}
			} catch (System.Exception exept)
			{
				// On any exception the error is logged and LastSyncId is forced to 0. This is the
				// only sign this constructor leaves that the read failed, because it does not
				// rethrow.
				UnityEngine.Debug.LogError ("SyncDataPacket.SyncDataPacket : Error converting data:" + exept.Message);
				this.LastSyncId = 0;
			}

		}
	






		//Method to convert local instance to resting format
		public string ToJSon()
		{
			// Serializes the dictionary built by generateDictSyncData with MiniJSON. Dictionaries
			// become nested JSON objects, lists become arrays, and numeric fields become JSON
			// numbers.
			string resultJson = Json.Serialize (generateDictSyncData ());

			// The full JSON, including DeviceID, IDFA and PushToken, is logged only while
			// SplashDevMenu.isLogDebugInfo is true.
			if (SplashDevMenu.isLogDebugInfo)
				Debug.Log ("SyncDataPacket.ToJSon : GetJSonSyncData resultJson: <" + resultJson + ">");

			return resultJson;
		}

        /// <summary>
        /// Maps each field to its key constant for serialization. A field added to the packet needs
        /// an entry here and a matching lookup in the JSON constructor, because the two are linked
        /// only by these shared constants. Collection fields go into the dictionary by reference,
        /// so the output reflects their contents at the moment Json.Serialize walks them.
        /// </summary>
        private Dictionary<string, object> generateDictSyncData() {
            Dictionary<string, object> jsonData = new Dictionary<string, object>()
            {
                //unique parameters
                {service_GVerKey,             GVer },
                {service_GCUserIDKey,         GCUserID },
                {service_GCUserNameKey,       GCUserName },	//reserv for user names (contacts, etc.)
                {service_DeviceIDKey,         DeviceID },	//User DeviceID
                
                {service_lastSyncData,        LastSyncData },
                {service_lastSyncId,          LastSyncId },	//last sync Timestamp 
                {service_language,            Language },	//language
                {service_country,             Country },	//country
                {service_IDFA,                IDFA },	//analytics users IDFAdentifier
                {service_PushToken,           PushToken },	//push token for notifications in future.
                {repmax_UserLevel,            UserLevel },	//user account level
                {acc_UserExperience,          UserExperience },	//user account experience,
                {acc_UserExperienceTotal,     UserExperienceTotal },
                {acc_TotalGameTime,           TotalGameTime },
                {repmax_Tutorial1,            Tutorial1 },
                {repmax_Tutorial2,            Tutorial2 },
                {repmax_GarageBuyed1,         GarageBuyed1 },
                {repmax_GarageBuyed2,         GarageBuyed2 },
                {repmax_GarageBuyed3,         GarageBuyed3 },
                {repmax_SeqiAPKey,            SeqiAP },
                {acc_countOfStartingGameKey,  CountOfStartingGame },
                {acc_totalCountOfRaceKey,     TotalRaceCount },
                {acc_AllLevelsKey,            AllLevelSyncData },
                {acc_PartNKey,                AllPartsSyncData },
                {CurrencyKey,                 CurrencySyncData },
                {acc_TrophyNKey,              TrophySyncData },
                {acc_TrophyTaskNKey,          TrophyTaskSyncData },
                {set_SpecialEventsKey,        CompletedSpecialEvents },
                {set_PurchasedEquipmentKey,   AllPurchasedItemsData },
                {set_IsEquipmentViewedKey,    AllViewedItemsData },
                {acc_DailyTotalCountOfTry,    DailyTotalCountOfTry },
                {acc_MoneyiAPCount,           MoneyiAPCount },
                {repmax_WereGivenSpin,        WereGivenSpin },
                {repmax_MoonLevelStatus,      MoonLevelStatus },
                {repmax_XmasLevelStatus,      XmasLevelStatus },
                {repold_OldTournamentRecord,  OldTournamentRecord }
            };

            return jsonData;
        }
	}
}
