/*
 * Records game events as JSON records sent to an Amazon Kinesis Firehose stream, and keeps a
 * session counter across app pauses in PlayerPrefs. The static InitAnalytics creates one instance
 * from a prefab, keeps it across scene loads, and stores it in a static cache that Instance
 * returns. Each public LogEvent... method builds a parameter dictionary and passes it to LogEvent,
 * which adds global fields from GetGlobalParameters and hands both to LogToKinesis to be
 * serialized and put. Session data is loaded at start and on resume and saved on pause; when no
 * session count is stored, an install event is sent instead of a new-session check.
 */
using MiniJSON;
using AWSSDK.AWSKinesisFirehose;
using RC.Currency;
using RC.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RC.SDK
{
	// Analytics.
	public class Analytics : MonoBehaviour
	{
		// Private fields.
		private AwsKinesisFirehose awsKinesisFirehose;

		/// <summary>
		/// UTC time the app last went to the background, as loaded from PlayerPrefs;
		/// CheckNewSession measures the gap since this moment.
		/// </summary>
		private DateTime sessionPauseDate = DateTime.MinValue;

		/// <summary>
		/// Start of the current session; it changes only when CheckNewSession begins a new session,
		/// and onSave otherwise writes it back unchanged.
		/// </summary>
		private DateTime sessionStartDate = DateTime.MinValue;

		/// <summary>
		/// Session index sent as session_index with every event; it is 1 when nothing is stored and
		/// grows by one for each new session.
		/// </summary>
		private int sessionCount;

		/// <summary>
		/// True when PlayerPrefs held a session count at the last onLoad; onSaveGameLoaded uses it
		/// to choose between an install event and a new-session check.
		/// </summary>
		private bool saveExists;

		// Private constants.
		private const string SessionStartDateKey = "Analytics.sessionStartDate";

		/// <summary>
		/// Dates are stored as DateTime tick counts written as strings, because PlayerPrefs holds
		/// only int, float and string values.
		/// </summary>
		private const string SessionPauseDateKey = "Analytics.sessionPauseDate";

		private const string SessionCountKey = "Analytics.sessionCount";

		// Private static fields.
		private static readonly TimeSpan SessionEndDelay = TimeSpan.FromSeconds(30d);

		/// <summary>
		/// Set once by the static InitAnalytics and null until then, so Instance returns null
		/// before initialization.
		/// </summary>
		private static Analytics instanceCache;


		private Analytics()
		{
		}


		// Returns Analytics instance.
		public static Analytics Instance
		{
			get
			{
				return instanceCache;
			}
		}


		// Initiates Analytics framework
		public static void InitAnalytics(Analytics analyticsManager)
		{
			// Once an instance exists, later calls do nothing and the prefab passed to them is
			// ignored.
			if (instanceCache == null)
			{
				if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.initAnalytics");
				// The clone, not the prefab argument, becomes the cached instance, and only the
				// clone runs the instance InitAnalytics.
				var newObject = Instantiate(analyticsManager);
				if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.initAnalytics : instance Analytics");
				instanceCache = newObject;
				instanceCache.InitAnalytics();
			}
		}


		// Initiates Analytics framework
		public void InitAnalytics()
		{
			AwsKinesisConfig config = new AwsKinesisConfig() {
				AccessKeyId = "YOUR_AWS_ACCESS_KEY_ID",
				SecretAccessKey = "YOUR_AWS_SECRET_ACCESS_KEY",
				StreamName = "RC_log",
				Region = Amazon.RegionEndpoint.USEast1
			};
			// The client is created before data is loaded, so the install event at the end of
			// initialization can be put; events logged while it is null are dropped in
			// LogToKinesis.
			awsKinesisFirehose = AwsKinesisFirehose.Create(config);
			// Keeps this object, and the OnApplicationActive subscription below, alive across
			// scene changes.
			DontDestroyOnLoad(gameObject);

			// Subscribe when application is active updates
			GlobalTimeCounter.OnApplicationActive += OnApplicationActive;

			// Load the data.
			onLoad();

			// LogEventInstall
			onSaveGameLoaded();
		}

		
		// Raises the application active event.
		private void OnApplicationActive(int state)
		{
			// A state of 1 is treated as a resume, which reloads stored session data and then
			// checks for a new session or logs an install. Any other value is treated as a pause
			// and saves.
			if (state == 1)
			{
				onLoad();
				onSaveGameLoaded();
			}
			else
			{
				onSave();
			}
		}


		
		// Load sessions information.
		private void onLoad()
		{
			// The current time is the default for missing keys, so on a first run the start and
			// pause dates both equal the load time.
			DateTime now = DateTime.UtcNow;
			// Convert.ToInt64 throws a FormatException if the stored string is not a number.
			sessionStartDate = new DateTime(Convert.ToInt64(PlayerPrefs.GetString(SessionStartDateKey, now.Ticks.ToString())));
			sessionPauseDate = new DateTime(Convert.ToInt64(PlayerPrefs.GetString(SessionPauseDateKey, now.Ticks.ToString())));
			// HasKey is read separately because GetInt returns its default of 1 whether or not the
			// key exists.
			saveExists = PlayerPrefs.HasKey(SessionCountKey);
			sessionCount = PlayerPrefs.GetInt(SessionCountKey, 1);
		}


		// Raised when game save file was loaded.
		private void onSaveGameLoaded()
		{
			// LogEventInstall writes nothing to PlayerPrefs; the count key first appears at the
			// next onSave.
			if (saveExists)
				CheckNewSession();
			else
				LogEventInstall();
		}


		// Save sessions information.
		private void onSave()
		{
			// The pause date is always written as the current time, which marks the moment of
			// backgrounding that CheckNewSession later measures from.
			PlayerPrefs.SetString(SessionStartDateKey, sessionStartDate.Ticks.ToString());
			PlayerPrefs.SetString(SessionPauseDateKey, DateTime.UtcNow.Ticks.ToString());
			PlayerPrefs.SetInt(SessionCountKey, sessionCount);
		}


		// Checks if session is new or not.
		private void CheckNewSession()
		{
			DateTime now = DateTime.UtcNow;
			// Duration() takes the absolute gap, so a clock moved back by 30 seconds or more also
			// starts a session. For example, if the app resumes 29 seconds after a pause, the
			// session stays the same. If it resumes 45 seconds after, sessionCount goes from 3 to
			// 4 and both dates reset to now.
			if ((now - sessionPauseDate).Duration() >= SessionEndDelay)
			{
				sessionCount++;
				sessionStartDate = now;
				sessionPauseDate = now;
			}
		}


		/// <summary>
		/// A null parameter set becomes an empty dictionary, which LogToKinesis then leaves out of
		/// the record.
		/// </summary>
		private void LogEvent(string eventName, Dictionary<string, object> parameters)
		{
			if (parameters == null)
			{
				parameters = new Dictionary<string, object>();
			}
			var globalParams = GetGlobalParameters();

			// Firehose
			LogToKinesis(eventName, parameters, globalParams);
		}


		/// <summary>
		/// Built again for every event, so timestamp, play_time and session_index reflect the
		/// moment of the call.
		/// </summary>
		public Dictionary<string, object> GetGlobalParameters()
		{
			// timestamp
			Int32 timestamp = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc))).TotalSeconds;

			// play_time
			int playTime = (int)GlobalTimeCounter.GetApplicationUptime();
			// timestamp is whole seconds since the Unix epoch, truncated by the int cast, so 90.7
			// seconds becomes 90. play_time truncates the GlobalTimeCounter uptime in the same
			// way.
			var global = new Dictionary<string, object>
			{
				{ "platform", "android" },
				{ "user_id", CoreDataSync.service_DeviceID },
				{ "timestamp", timestamp },
				{ "play_time", playTime },
				{ "session_index", sessionCount },
				{"version", "1.30"}
			};
			return global;
		}

		/// <summary>
		/// Builds a record shaped as event, params and globals. params is added only when it is
		/// non-empty, and globals only when it is non-null. If the client was never created,
		/// nothing is sent.
		/// </summary>
		private void LogToKinesis(string name, Dictionary<string, object> parameters, Dictionary<string, object> globalParams)
		{
			var data = new Dictionary<string, object>();
			data["event"] = name;
			if (parameters != null && parameters.Count > 0)
			{
				data["params"] = parameters;
			}
			if (globalParams != null)
			{
				data["globals"] = globalParams;
			}
			if (awsKinesisFirehose != null)
			{
				// Json.Serialize turns the nested dictionaries into one JSON string per record.
				awsKinesisFirehose.PutRecord(Json.Serialize(data));
			}
		}


		// USER EVENTS

		public void LogEventInstall()
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventInstall");

			// install_date
			Int32 install_date = (int)(CoreData.InstallData.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc))).TotalSeconds;

			// install_date comes from CoreData.InstallData in whole seconds since the epoch, using
			// the same truncating conversion as the global timestamp.
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "region", CoreDataSync.service_Country },
				{ "install_date", install_date },
			};
			LogEvent(AppEventName.EventInstall, parameters);

			// Force batch send
			if (awsKinesisFirehose != null)
			{
				awsKinesisFirehose.ForceSend();
			}
		}


		// GAME EVENTS

		public void LogEventBuyUpgradeItem(int itemId, int grade)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventBuyUpgradeItem : itemId:" + itemId + " grade:" + grade);
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "item_id", itemId },
				{ "grade", grade },
			};
			LogEvent(AppEventName.EventBuyUpgradeItem, parameters);
		}

		public void LogEventStartLevel(int planetId)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventStartLevel : planetId:" + planetId);
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "planet_id", planetId },
			};
			LogEvent( AppEventName.EventStartLevel, parameters );
		}

		public void LogEventFinishLevel(int planetId, CoreData.GameState result, float mileage, bool refuelUse, int coins, int finishCount)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventFinishLevel : planetId:" + planetId + " result:" + result + " mileage:" + mileage + " refuelUse:" + refuelUse + " coins:" + coins + " finish_count:" + finishCount);
			// result is sent as the enum name through ToString, and mileage is sent as a float.
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "planet_id", planetId },
				{ "result", result.ToString() },
				{ "mileage", mileage },
				{ "refuel", refuelUse },
				{ "coins", coins },
				{ "finish_count", finishCount },
			};
			LogEvent( AppEventName.EventFinishLevel, parameters );
		}

		public void LogEventStartChallenge(int challengeId)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventStartChallenge : challengeId:" + challengeId);
			// game_mode
			var global = new Dictionary<string, object>
			{
				{ "game_mode", CoreData.gameMode.Id.ToString() },
				{ "challenge_id", challengeId },
			};
			// Despite the variable name, this dictionary goes into params, not globals; game_mode
			// is the current CoreData.gameMode id read when the method is called.
			LogEvent( AppEventName.EventStartChallenge, global );
		}

		public void LogEventFinishChallenge(int challengeId, CoreData.GameState result, float mileage, int coins, int finishCount)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventFinishChallenge : challengeId:" + challengeId + " result:" + result + " mileage:" + mileage + " coins:" + coins + " finish_count:" + finishCount);

			// game_mode
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "game_mode", CoreData.gameMode.Id.ToString() },
				{ "challenge_id", challengeId },
				{ "result", result.ToString() },
				{ "mileage", mileage },
				{ "coins", coins },
				{ "finish_count", finishCount },
			};
			LogEvent( AppEventName.EventFinishChallenge, parameters );
		}

		public void LogEventStartTournament(int seed)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventStartTournament : seed:" + seed);
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "seed_id", seed },
			};
			// The seed is sent under the key seed_id.
			LogEvent( AppEventName.EventStartTournament, parameters );
		}

		public void LogEventFinishTournament(int seed, CoreData.GameState result, float mileage, int coins)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventFinishTournament : seed:" + seed + " result:" + result + " mileage:" + mileage + " coins:" + coins);
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "seed_id", seed },
				{ "result", result.ToString() },
				{ "mileage", mileage },
				{ "coins", coins },
			};
			LogEvent( AppEventName.EventFinishTournament, parameters );
		}

		public void LogEventBuyIAP(string iap_id, string currencyCode, string formatted_price)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventBuyIAP : iap_id:" + iap_id);
			// iap_id is sent under the key paybox_id, and the price goes as the already formatted
			// string the caller gives.
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "paybox_id", iap_id },
				{ "currency_code", currencyCode },
				{ "formatted_price", formatted_price },
			};
			LogEvent( AppEventName.EventBuyIAP, parameters );
		}

		public void LogEventStartWatchAd(string window_id, string type)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventStartWatchAd : window_id:" + window_id + " type: " + type);
			Dictionary<string, object> parameters = new Dictionary<string, object> 
			{
				{ "window_id", window_id },
				{ "type", type },
			};
			LogEvent( AppEventName.EventStartWatchAd, parameters );
		}

		public void LogEventFinishWatchAd(string window_id, string type, string reward, int reward_count)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventFinishWatchAd ; window_id:" + window_id + " type: " + type + " reward:" + reward + "reward_count:" + reward_count);
			Dictionary<string, object> parameters = new Dictionary<string, object> 
			{
				{ "window_id", window_id },
				{ "type", type },
				{ "reward", reward },
				{ "reward_count", reward_count },
			};
			LogEvent( AppEventName.EventFinishWatchAd, parameters );
		}

		public void LogEventUseSpin(string giftId, int count_item)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventUseSpin : giftId:" + giftId + " count_item:" + count_item);
			Dictionary<string, object> parameters = new Dictionary<string, object> 
			{
				{ "gift_item", giftId },
				{ "count_item", count_item },
			};
			LogEvent( AppEventName.EventUseSpin, parameters );
		}

        public void LogEventOpenSomeWindow(string window_id)
        {
            if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventOpenSomeWindow : window_id:"+window_id);
	        Dictionary<string, object> parameters = new Dictionary<string, object> 
	        {
                { "window_id", window_id },
	        };
	        LogEvent( AppEventName.EventOpenSomeWindow, parameters );
        }

        public void LogEventBuyGarageSlot()
        {
            var log = "Analytics.LogEventBuyGarageSlot";
            if (SplashDevMenu.isLogDebugInfo == true)
                Debug.Log(log);

	        Dictionary<string, object> parameters = new Dictionary<string, object>();

	        // The dictionary is empty, so the record holds only the event name and the globals.
	        LogEvent( AppEventName.EventBuyGarageSlot, parameters );
        }

        public void LogEventUseGarage(bool import_rover, bool export_rover)
        {
            var log = "Analytics.LogEventUseGarage : import_rover:" + import_rover + " export_rover:" + export_rover;

            if (SplashDevMenu.isLogDebugInfo == true)
                Debug.Log(log);
	        Dictionary<string, object> parameters = new Dictionary<string, object> 
	        {
                { "import_rover", import_rover },
                { "export_rover", export_rover },
	        };
	        LogEvent( AppEventName.EventUseGarage, parameters );
        }

        public void LogEventUserInfo(string GameCenterId)
        {
            var log = "Analytics.LogEventUserInfo : GameCenterId:" + GameCenterId;
            if (SplashDevMenu.isLogDebugInfo == true)
                Debug.Log(log);
	        Dictionary<string, object> parameters = new Dictionary<string, object> 
	        {
                { "gamecenter_id", GameCenterId },
	        };
	        LogEvent( AppEventName.EventUserInfo, parameters );
        }

        public void LogEventWatchReplay(string window_id)
        {
            var log = "Analytics.LogEventWatchReplay : window_id:"+window_id;
            if (SplashDevMenu.isLogDebugInfo == true)
                Debug.Log(log);
	        Dictionary<string, object> parameters = new Dictionary<string, object> 
	        {
                { "window_id", window_id },
	        };
	        LogEvent( AppEventName.EventWatchReplay, parameters );
        }

        public void LogEventTest()
        {
	        if (SplashDevMenu.isLogDebugInfo == true)
                Debug.Log("Analytics.LogEventTest");
	        Dictionary<string, object> parameters = new Dictionary<string, object> 
	        {
		        { "test_key", "test_value" },
	        };
	        // Uses a literal event name instead of an AppEventName constant, and like the install
	        // event it flushes right after logging.
	        LogEvent( "Test event", parameters);

	        awsKinesisFirehose.ForceSend();
        }

        public void LogEventUserChangeProfile(string oldID, string newID, bool userHasLocalSave)
        {
	        if (SplashDevMenu.isLogDebugInfo == true)
                Debug.Log("Analytics.LogEventUserChangeProfile : oldID:"+oldID+" newID:"+newID);
	        Dictionary<string, object> parameters = new Dictionary<string, object> 
	        {
                { "old_id", oldID },
                { "new_id", newID },
                { "has_local_save", userHasLocalSave },
	        };
	        LogEvent( AppEventName.EventUserChangeProfile, parameters );
        }

        public void LogEventApplyNewSyncData(string id, int coins, ulong lastSyncId)
        {
	        if (SplashDevMenu.isLogDebugInfo == true)
                Debug.Log("Analytics.LogEventApplyNewSyncData : user_id:"+id+" coins_balance:"+coins+" last_sync_id:"+lastSyncId);
	        // The caller's id goes into params as user_id, separate from the globals user_id,
	        // which always comes from CoreDataSync.service_DeviceID.
	        Dictionary<string, object> parameters = new Dictionary<string, object> 
	        {
                { "user_id", id },
                { "coins_balance", coins },
                { "last_sync_id", lastSyncId },
	        };
	        LogEvent( AppEventName.EventApplyNewSyncData, parameters );
        }

		public void LogEventAppsFlyer(string conversionData)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventAppsFlyer : conversionData:"+conversionData);
			Dictionary<string, object> parameters = new Dictionary<string, object> 
			{
				{ "conversion_data", conversionData },
			};
			LogEvent( AppEventName.EventAppsFlyer, parameters );
		}

		public void LogEventCheckpointUse(int planetId, string checkpintId, int mileage, int useCount)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventCheckpointUse : planetId:"+planetId+" checkpintId:"+checkpintId+" mileage:"+mileage+" useCount:"+useCount);
			Dictionary<string, object> parameters = new Dictionary<string, object> 
			{
				{ "planet_id", planetId},
				{ "checkpint_id", checkpintId},
				{ "mileage", mileage},
				{ "use_count", useCount},
			};
			LogEvent( AppEventName.EventCheckpointUse, parameters );
		}

		public void LogEventBalanceChange(CurrencyManager.REASON_OF_CHANGE reason, int delta, CurrencyItem currItem)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventBalanceChange : reason:" + reason + " delta:" + delta + " balance:" + currItem);
			// reason is passed as the enum value itself rather than through ToString. balance and
			// currency are read from currItem, so a null currItem throws here before anything is
			// logged.
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "reason", reason},
				{ "delta", delta},
				{ "balance", currItem.Money},
				{ "currency", currItem.CurrencyType},
			};
			LogEvent( AppEventName.EventBalanceChange, parameters );
		}

		public void LogEventNotification(string[] receivedNotifID)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventNotification : receivedNotifID:"+receivedNotifID);
			// The array is placed as-is under list and left to Json.Serialize to encode.
			Dictionary<string, object> parameters = new Dictionary<string, object> 
			{
				{ "list", receivedNotifID},
			};
			LogEvent( AppEventName.EventNotification, parameters );
		}

		public void LogEventAchievement(CoreDataSocial.Achievements achievement)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventAchievement : achievement:"+achievement);
			Dictionary<string, object> parameters = new Dictionary<string, object> 
			{
				{ "name", achievement.ToString() },
			};
			LogEvent( AppEventName.EventAchievement, parameters );
		}

		public void LogEventBalanceCandies(int candies_sum)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventBalanceCandies : candies_sum:"+candies_sum);
			// The sum is sent as a string, not as a number.
			Dictionary<string, object> parameters = new Dictionary<string, object> 
			{
				{ "candies_sum" ,candies_sum.ToString() },
			};
			LogEvent( AppEventName.EventBalanceCandies, parameters );
		}

		public void LogEventChestOpen(int chest_id, string item_id)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventChestOpen : chest_id:" + chest_id +" item_id: "+ item_id);
			// chest_id is turned into a string, while item_id is passed through unchanged.
			Dictionary<string, object> parameters = new Dictionary<string, object> 
			{
				{ "chest_id" ,chest_id.ToString() },
				{ "item_id" ,item_id },
			};
			LogEvent( AppEventName.EventChestOpen, parameters );
		}

		public void LogEventBalanceTokensChange(CurrencyManager.REASON_OF_CHANGE reason, int delta, float balance)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventBalanceTokensChange : reason:"+reason+" delta:"+delta+" balance:"+balance);
			// Token and ticket balance events share this shape and differ only in their event
			// name.
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "reason", reason },
				{ "delta", delta },
				{ "balance", balance },
			};
			LogEvent( AppEventName.EventBalanceTokensChange, parameters );
		}

		public void LogEventBalanceTicketChange(CurrencyManager.REASON_OF_CHANGE reason, int delta, float balance)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventBalanceTicketChange : reason:"+reason+" delta:"+delta+" balance:"+balance);
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "reason", reason },
				{ "delta", delta },
				{ "balance", balance },
			};
			LogEvent( AppEventName.EventBalanceTicketChange, parameters );
		}

		public void LogEventXPChange(string reason, int delta)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventXPChange : reason:"+reason+" delta:"+delta+" level:"+ExperienceManager.Level);

			// level is ExperienceManager.Level read at the moment of the call.
			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "reason", reason },
				{ "delta", delta },
				{ "level", ExperienceManager.Level },
			};
			LogEvent( AppEventName.EventXPChange, parameters );
		}

		public void LogEventUseTiket(string gift_Item, int count_item)
		{
			if (SplashDevMenu.isLogDebugInfo == true) Debug.Log("Analytics.LogEventUseTiket : gift_Item:" + gift_Item + " count_item:" + count_item);
			// Keys are case-sensitive, so gift_Item here and gift_item in LogEventUseSpin are
			// separate fields in the records.
			Dictionary<string, object> parameters = new Dictionary<string, object> 
			{
				{ "gift_Item", gift_Item},
				{ "count_item", count_item},
			};
			LogEvent( AppEventName.EventUseTiket, parameters );
		}




    }
}
