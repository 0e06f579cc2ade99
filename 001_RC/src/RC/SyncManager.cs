/*
 * Keeps the player's profile in step with a remote sync service over HTTP POST, through one Unity
 * object that persists across scenes. After Init clones the prefab, profileCheck runs at start-up,
 * on ForceSync and whenever GameCenterSDK reports a connection. It first handles a Game Center
 * account switch by swapping locally stored per-user snapshots, then posts the device id, user id
 * and last sync id to profile_check. The reply's status chooses mergeData, which locks the game,
 * applies the server's profile and reloads scene 0, or sendDataToServer, which uploads the profile
 * and stores the returned sync id and data. syncIsActive keeps requests from overlapping, while
 * profile_synchronization and lastSyncTime gate the throttled SendDataToServer; a failed reply
 * turns syncing off until ForceSync re-reads the enabled flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RC.SDK;
using RC.DataItem;
using RC.UI;
using RC2;
using UnityEngine.SceneManagement;

namespace RC
{
	/// <summary>
	/// Синхронизация
	/// </summary>
	public class SyncManager : BaseSDKManager
	{
		#region events
		/// <summary>
		/// Static events start with empty delegates, so invoking them never needs a null check.
		/// </summary>
		public static System.Action TournamentDataLoaded = delegate { };
		public static System.Action TournamentDataLoadFailed = delegate { };
		public static System.Action TickerDataLoaded = delegate { };
		public static System.Action TickerDataLoadFailed = delegate { };
		public static System.Action<int> PlanetLeaderboardDataLoaded = delegate { };
		public static System.Action<int> PlanetLeaderboardLoadFailed = delegate { };
		#endregion

		#region enums
		/// <summary>
		/// Состояние синхронизации.
		/// </summary>
		private enum SyncState
		{
			/// <summary>
			/// Only Send and Merge are ever assigned, from the status of a profile_check reply;
			/// None is just the field's default before the first reply.
			/// </summary>
			None = 0,
			Send = 1 << 1,
			Merge = 1  << 2,
		}

		/// <summary>
		/// status.ToString() yields "status", the JSON key read from profile_check replies.
		/// </summary>
		private enum CallbackKey
		{
			none,
			status,
		}
		#endregion

		#region vars in editor
		/// <summary>
		/// The URL server.
		/// </summary>
		public const string SYNC_SERVER = "https://rc-sync.example/v2/partner/";

		/// <summary>
		/// The default value registered in AnalyticsManager if
		/// server failed to return isSyncEnabled flag.
		/// </summary>
		public const int IS_SYNC_ENABLED_DEFAULT = 1;
		#endregion

		#region Service vars
		private const float syncPeriod = 120.0f;
		/// <summary>
		/// Set when a sync or merge reply is accepted; SendDataToServer compares it with the
		/// current UTC time.
		/// </summary>
		private DateTime lastSyncTime;
		private SyncState syncState;
		/// <summary>
		/// True once a sync or merge reply is accepted; a profile switch or any failure clears it,
		/// and SendDataToServer uploads only while it is true.
		/// </summary>
		private bool profile_synchronization = false;
		/// <summary>
		/// Copied from IsSyncEnabled in InitSyncManager and ForceSync and cleared by
		/// exceptionSyncAction; while false, profileCheck stops before posting and every success
		/// handler drops its reply.
		/// </summary>
		private bool profileCanSynchronized = false;

		/// <summary>
		/// Makes blockingTheGame and unblockingTheGame idempotent, so the lock screen opens once
		/// and scene 0 reloads only when a block was actually in place.
		/// </summary>
		private bool gameWasBlocked = false;
		/// <summary>
		/// True from the moment a request is posted until one of its handlers runs; profileCheck
		/// and SendDataToServer refuse to start while it is set.
		/// </summary>
		private bool syncIsActive = false;
		/// <summary>
		/// Starts at -1, is passed by reference to RC2Utill.GetBool and is replaced with the result
		/// of RC2Utill.SetBool.
		/// </summary>
		private static int isSyncEnabledCache = -1;

		private SyncTournament syncTournament;
		private SyncExternal syncExternal;
		#endregion

		#region properties
		/// <summary>
		/// Determines whether this instance is sync enabled.
		/// </summary>
		public static bool IsSyncEnabled
		{
			get
			{
				// Reads the stored "isSyncEnabled" flag, with 1 as the default, through the shared
				// cache.
				return RC2Utill.GetBool("isSyncEnabled", 1, ref isSyncEnabledCache);
			}

			set
			{
				isSyncEnabledCache = RC2Utill.SetBool("isSyncEnabled", value);
			}
		}
		#endregion

		#region constructors
		private SyncManager(){}
		#endregion

		#region singleton
		private static SyncManager instanceCache;
		public static SyncManager Instance
		{
			get
			{
				return instanceCache;
			}
		}
		#endregion

		#region static
		public static bool WasInit
		{
			get
			{
				// InitWasSuccess is set at the end of InitSyncManager and cleared in OnDisable, so
				// every static wrapper below does nothing before init or after the object is
				// disabled.
				if (Instance != null && Instance.InitWasSuccess)
				{
					return true;
				}

				return false;
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// Init this instance of SyncManager.
		/// </summary>
		/// <param name="syncManager">Sync manager.</param>
		public static void Init(SyncManager syncManager)
		{
			// Only the first call has an effect; later calls, even with another prefab, keep the
			// existing instance. The clone, not the argument, becomes Instance and is initialised.
			if (instanceCache == null)
			{
				instanceCache = GameObject.Instantiate(syncManager);
				Instance.InitSyncManager();
			}
		}

		/// <summary>
		/// Force sync starting.
		/// </summary>
		public static void SendDataToSrv()
		{
			// Goes through the throttled path, so the upload happens only after an earlier
			// accepted sync and more than 120 seconds later.
			if (WasInit)
			{
				Instance.SendDataToServer();
			}
		}

		public static void StartForceSync()
		{
			if (WasInit)
			{
				// ForceSync re-reads IsSyncEnabled, so a flag switched on again after a failure
				// lets checks resume.
				Instance.ForceSync();
			}
		}
		#endregion

		#region Sync extension
		public static void SendTournamentData(string GameCenterName, string GameCenterID, int mileage, string rover)
		{
			if (WasInit)
			{
				// The helper objects exist only after InitSyncManager, so these null checks guard
				// calls made on a half-built instance.
				if (Instance.syncTournament != null)
				{
					Instance.syncTournament.SendTrnData(GameCenterName, GameCenterID, mileage, rover);
				}
			}
		}
		public static void GetTournamentData()
		{
			if (WasInit)
			{
				if (Instance.syncTournament != null)
				{
					Instance.syncTournament.GetTrnData();
				}
			}
		}

		public static void SendJackpotEvent()
		{
			// Jackpot and Bigfoot events also need GameCenterManager ready, because the user name
			// is taken from it.
			if (WasInit && GameCenterManager.WasInit)
			{
				if (Instance.syncExternal != null)
				{
					Instance.syncExternal.SndJackpotEvent(GameCenterManager.Instance.GetUserName());
				}
			}
		}

		public static void SendBigfootEvent()
		{
			if (WasInit && GameCenterManager.WasInit)
			{
				if (Instance.syncExternal != null)
				{
					Instance.syncExternal.SndBigfootEvent(GameCenterManager.Instance.GetUserName());
				}
			}
		}
		public static void GetTickerData()
		{
			if (WasInit)
			{
				if (Instance.syncExternal != null)
				{
					Instance.syncExternal.GetTckrData();
				}
			}
		}
		#endregion

		#region PlanetBoard extension
		public static void SendPlanetBoardData(string GameCenterName, string GameCenterID, int planetID, int mileage, bool useTime, double time, string rover)
		{
			// Same guard pattern as the tournament calls; the planet-board data goes through the
			// tournament helper.
			if(WasInit)
			{
				if(Instance.syncTournament != null)
				{
					Instance.syncTournament.SendPlanetBoardData(GameCenterName, GameCenterID, planetID, mileage, useTime, time, rover);
				}
			}
		}
		public static void GetPlanetsBoardData(int planetID)
		{
			if(WasInit)
			{
				if(Instance.syncTournament != null)
				{
					Instance.syncTournament.GetPlanetBoardData(planetID);
				}
			}
		}
		#endregion

		#region init sync manager
		/// <summary>
		/// Init and create connection with server.
		/// </summary>
		public void InitSyncManager()
		{
			if(SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("SyncManager.InitSyncManager : SyncManager init");
			}

			// Helpers are created before InitWasSuccess is set, so WasInit never reports true
			// while they are still null.
			syncTournament = new SyncTournament();
			syncExternal = new SyncExternal();
			syncIsActive = false;
			profileCanSynchronized = IsSyncEnabled;

			// Runs before the Game Center handler is attached; if Game Center is not ready yet,
			// profileCheck only logs, and GCWasConnected retries after a connection.
			profileCheck();

			// Keeps the manager alive across the scene-0 reload that unblockingTheGame performs.
			GameObject.DontDestroyOnLoad(gameObject);
			InitWasSuccess = true;

			// Removed again in OnDisable.
			GameCenterSDK.ConnectWasSuccess += GCWasConnected;
		}

		public void ForceSync()
		{
			profileCanSynchronized = IsSyncEnabled;
			profileCheck();
		}
		#endregion

		#region private methods
		public void SendDataToServer()
		{
			// A request is already in flight; the call is dropped rather than queued.
			if (syncIsActive)
			{
				Debug.LogWarning("SyncManager.SendDataToServer : sync already active");
				return;
			}

			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("RSyncManager.SendDataToServer : DateTime.UtcNow: " + DateTime.UtcNow +
					" lastSyncTime: " + lastSyncTime +
					" profile_synchronization: " + profile_synchronization);
			}

			// Before any accepted sync or merge in this session, lastSyncTime is still its default
			// and this flag is false, so nothing is sent.
			if (profile_synchronization)
			{
				// A call 90 seconds after the last accepted reply is skipped; one 121 seconds
				// after it uploads.
				if ((DateTime.UtcNow-lastSyncTime).TotalSeconds > 120)
				{
					if (SplashDevMenu.isLogDebugInfo)
					{
						Debug.Log("SyncManager.SendDataToServer : start sending data to server");
					}

					sendDataToServer();
				}
				else
				{
					if (SplashDevMenu.isLogDebugInfo)
					{
						Debug.Log("SyncManager.SendDataToServer : data not sending");
					}
				}
			}
			else
			{
				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("SyncManager.SendDataToServer : data not sending");
				}
			}
		}

		/// <summary>
		/// Метод для тестирования и сбора информации о сохраняемых данных.
		/// </summary>
		public void DevelopSyncForTesting()
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("SyncManager.DevelopSyncForTesting : Start profile checking");
			}

			// Сохраняем и проверяем профиль GameCenter
			string newGCUserID = CoreDataSync.service_GCUserID;
			string oldGCUserID = CoreDataSync.service_OldGCUserID;
			
			checkingOfChangeGCProfile(newGCUserID, oldGCUserID);

			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("SyncManager.DevelopSyncForTesting : GameCenterManager was init");
			}

			// Готовим dictionary для передачи на сервер
			Dictionary<string, string> dataToSend = new Dictionary<string, string>();
			dataToSend.Add("last_sync_id", CoreDataSync.service_lastSyncID.ToString());
			dataToSend.Add("device_id", CoreDataSync.service_DeviceID);
			dataToSend.Add("user_id", newGCUserID);
			
			WWWPost post = WWWManager.Instance.NewPOSTRequest(SyncManager.SYNC_SERVER + "profile_check", dataToSend, new Dictionary<string, string>());
			post.WWWResponse += this.wwwResponseCallbackCheck;
			post.WWWResponseWithError += wwwResponseErrorCallbackCheck;
		}

		public string DeveloperGetUserInfo()
		{
			// Builds a multi-line report of the stored identity fields; "NULL" appears when no
			// tournament seed has been saved.
			string stResult = "UserInfo: by game version " + CoreDataSync.service_GVer + 
				"\r\n user_id:      <" + CoreDataSync.service_GCUserID + ">" +
				"\r\n user_name:    <" + CoreDataSync.service_GCUserName + ">" +
				"\r\n last_user_id: <" + CoreDataSync.service_OldGCUserID + ">" +
				"\r\n device_id:    <" + CoreDataSync.service_DeviceID + ">" +
				"\r\n last_sync_id: <" + CoreDataSync.service_lastSyncID + ">" +
				"\r\n last_trn_seed:<" + PlayerPrefs.GetString("TournamentTodaySeed", "NULL") + ">";
			return stResult;
		}

		public void DeveloperSendDatatoserver()
		{
			// Uploads directly, bypassing both the in-flight check and the 120-second throttle.
			sendDataToServer();
		}

		void OnDisable()
		{
			// Clearing InitWasSuccess makes WasInit false, so all static wrappers stop forwarding.
			GameCenterSDK.ConnectWasSuccess -= GCWasConnected;
			this.InitWasSuccess = false;
		}

		#region Sync
		/// <summary>
		/// Данный метод проверяет необходимость синхронизации данных (автоматические определяет разницу данных на устройтсве и сервере).
		/// В случаи необходимости и фактически выполняет синхронизацию.
		/// Вызывается в начале Init.
		/// </summary>
		private void profileCheck()
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("SyncManager.profileCheck : Start profile checking");
			}

			// Nothing syncs until the "splashTutorial_2" key exists in PlayerPrefs.
			if (PlayerPrefs.HasKey("splashTutorial_2") == false)
			{
				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("SyncManager.profileCheck : tutorial not compleate, not syncing!");
				}
				return;
			}

			// No check starts in any of these in-run states; the profile-switch path below can
			// open the lock screen and reload scene 0.
			if (CoreData.gameState == CoreData.GameState.criticalAltitude ||
				CoreData.gameState == CoreData.GameState.finish ||
				CoreData.gameState == CoreData.GameState.fuelEmpty ||
				CoreData.gameState == CoreData.GameState.gameRuning ||
				CoreData.gameState == CoreData.GameState.pause ||
				CoreData.gameState == CoreData.GameState.pilotDown ||
				CoreData.gameState == CoreData.GameState.restart ||
				CoreData.gameState == CoreData.GameState.restartFromCheckpoint ||
				CoreData.gameState == CoreData.GameState.returnToGame ||
				CoreData.gameState == CoreData.GameState.timeIsOwer)
			{
				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("SyncManager.profileCheck : CoreData.gameState: " + CoreData.gameState + " not syncing!");
				}

				return;
			}

			if (syncIsActive)
			{
				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("SyncManager.profileCheck : sync already active, not syncing!");
				}
				return;
			}

			if (GameCenterManager.WasInit)
			{
			    // Сохраняем и проверяем профиль GameCenter
				string newGCUserID = CoreDataSync.service_GCUserID;
				string oldGCUserID = CoreDataSync.service_OldGCUserID;

				// An id of length 0 or 1 is treated as not signed in; authentication is requested
				// and GCWasConnected runs this check again after a successful connection.
				if (newGCUserID.Length <= 1)
				{
					Debug.LogWarning("SyncManager.profileCheck : GameCenterID is incorrect <" + newGCUserID + ">");
					GameCenterSDK.AuthenticateGC();
					return;
				}

				// The account switch is handled before the enabled check, so local per-user data
				// is swapped even while syncing is off.
				checkingOfChangeGCProfile(newGCUserID, oldGCUserID);

				if(profileCanSynchronized == false)
				{
					return;
				}

				// Set before posting; whichever response handler fires clears it.
				syncIsActive = true;

				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("SyncManager.profileCheck : GameCenterManager was init");
				}

			    // Готовим dictionary для передачи на сервер
			    Dictionary<string, string> dataToSend = new Dictionary<string, string>();
			    dataToSend.Add("last_sync_id", CoreDataSync.service_lastSyncID.ToString());
			    dataToSend.Add("device_id", CoreDataSync.service_DeviceID);
			    dataToSend.Add("user_id", newGCUserID);
			
			    // Each handler removes both handlers from this post when it runs.
			    WWWPost post = WWWManager.Instance.NewPOSTRequest(SyncManager.SYNC_SERVER + "profile_check", dataToSend, new Dictionary<string, string>());
			    post.WWWResponse += this.wwwResponseCallbackCheck;
			    post.WWWResponseWithError += wwwResponseErrorCallbackCheck;
			}
			else
			{
				Debug.LogWarning("SyncManager.profileCheck : GameCenterManager not init");
			}
		}

		/// <summary>
		///  Данный метод проверяет изменения профиля пользователя GameCenter. В случаи изменения, сохраняем данные пилота для отправки их на сервер
		///  при следующей синхронизации.
		/// </summary>
		/// <param name="newGCUserID">New GC user I.</param>
		/// <param name="oldGCUserID">Old GC user I.</param>
		private void checkingOfChangeGCProfile(string newGCUserID, string oldGCUserID)
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("SyncManager.checkingOfChangeGCProfile : checking old and new GameCenter profile; old-<" + oldGCUserID + "> new-<" + newGCUserID + ">");
			}

			// A switch counts only when the stored old id is non-empty and differs; on the first
			// sign-in the old id is empty and only the new id is recorded at the end.
			if (oldGCUserID.Equals(newGCUserID) == false && oldGCUserID.Equals(string.Empty) == false)
			{
				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("SyncManager.checkingOfChangeGCProfile : OldGCUserID not equals GCUserID, start replacing data");
				}

				// Position i in the "AllGCUserID" list maps to the PlayerPrefs key
				// "GCUserDataBy_i". Example: list [A, B], switching from B to C saves B's current
				// data to GCUserDataBy_1, and C is not found (index -1), so data is cleared and
				// nothing is restored. Switching back from C to B appends C at index 2, saves it
				// there, and restores B from index 1.
				List<string> GCUserIDs = new List<string>(PlayerPrefsX.GetStringArray("AllGCUserID"));
				int oldUserIndex = GCUserIDs.IndexOf(oldGCUserID);
				int newUserIndex = GCUserIDs.IndexOf(newGCUserID);

				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("SyncManager.checkingOfChangeGCProfile : oldUserIndex: " + oldUserIndex);
				}

				// A known old id overwrites its slot in place; an unknown one is appended, so
				// IndexOf returns the last position, and the list is saved only when it grew.
				if (oldUserIndex >= 0)
				{
					// Такой UserID был. Нужно переписать его данные

					// JSon с данными пользователя
					PlayerPrefs.SetString("GCUserDataBy_" + oldUserIndex, CoreDataSync.GetJSonSyncData(oldGCUserID).ToJSon());
				}
				else
				{
					// Такого UserID не было. Добавляем его в список.
					GCUserIDs.Add(oldGCUserID);

					// JSon с данными пользователя
					PlayerPrefs.SetString("GCUserDataBy_" + GCUserIDs.IndexOf(oldGCUserID), CoreDataSync.GetJSonSyncData(oldGCUserID).ToJSon());

					// Сохраняем измениные данные измениные данные
					PlayerPrefsX.SetStringArray("AllGCUserID", GCUserIDs.ToArray());
				}

				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("SyncManager.checkingOfChangeGCProfile : newUserIndex: " + newUserIndex);
				}

				// Opens the lock screen, and clearing profile_synchronization makes throttled
				// uploads wait for a fresh server check.
				blockingTheGame();
				profile_synchronization = false;

				// В новом профиле нужно обнулить все данные, что бы они не конфликтовали с данными предыдущего профиля
				CoreDataSync.ClearSyncData();

				if (Analytics.Instance != null)
				{
					// The third argument reports whether the new user already had a snapshot on
					// this device.
					Analytics.Instance.LogEventUserChangeProfile(oldGCUserID, newGCUserID, newUserIndex >= 0);
				}

				if (newUserIndex >= 0)
				{
					// Если был, вытаскиваем его данные
					string stProfileJSon = PlayerPrefs.GetString("GCUserDataBy_" + newUserIndex);

					if (SplashDevMenu.isLogDebugInfo)
					{
						Debug.Log("SyncManager.checkingOfChangeGCProfile : stProfileJSon: " + stProfileJSon);
					}

					// Rebuilds the new user's saved snapshot and applies it over the freshly
					// cleared data.
					SyncDataPacket dataPacket = new SyncDataPacket(stProfileJSon);
					CoreDataSync.ApplyNewData(dataPacket, false);
				}
				
				// Called whether or not a snapshot was restored; it closes the lock screen and
				// reloads scene 0, and profileCheck then continues and posts its check.
				unblockingTheGame();
			}
			else
			{
				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("SyncManager.checkingOfChangeGCProfile : OldGCUserID equals GCUserID, not replacing data");	
				}
			}

			// Stored in every case, so the next call sees no switch unless the account changes
			// again.
			CoreDataSync.service_OldGCUserID = newGCUserID;
		}

		/// <summary>
		/// Метод объединяет данные с сервера и на устройтве.
		/// </summary>
		private void mergeData()
		{
			// Blocks the game with the lock screen for the whole round trip; only the merge reply
			// or a failure releases it.
			syncIsActive = true;

			blockingTheGame();

			// Сформировать dictionary с данными для отправки на сервер
			Dictionary<string, string> dataToSend = new Dictionary<string, string>();

			dataToSend.Clear();
			dataToSend.Add("device_id", CoreDataSync.service_DeviceID);
			dataToSend.Add("profile", CoreDataSync.GetJSonSyncData().ToJSon());
			dataToSend.Add("user_id", CoreDataSync.service_GCUserID);
			// Besides the profile JSON, the merge request carries Game Center identity
			// verification fields: public key URL, signature, salt and timestamp.
			dataToSend.Add("public_key_url", GameCenterSDK.PublicKeyUrl);
			dataToSend.Add("signature_base_64", GameCenterSDK.SignatureBase64);
			dataToSend.Add("salt_base_64", GameCenterSDK.SaltBase64);
			dataToSend.Add("timestamp", GameCenterSDK.Timestamp.ToString());

			// Отправить данные на сервер
			WWWPost post = WWWManager.Instance.NewPOSTRequest(SyncManager.SYNC_SERVER + "profile_merge", dataToSend, new Dictionary<string, string>());
			post.WWWResponse += this.wwwResponseCallbackMerge;
			post.WWWResponseWithError += wwwResponseErrorCallbackMerge;
		}

		/// <summary>
		///  Метод отправляет данные пилота на сервер.
		/// </summary>
		private void sendDataToServer()
		{
			// Shows only the sync screen; the game is not blocked here, so finishing an upload
			// never reloads the scene.
			syncIsActive = true;

			showSyncSendDataScreen();

			// Сформировать dictionary с данными для отправки на сервер
			Dictionary<string, string> dataToSend = new Dictionary<string, string>();

			dataToSend.Clear();
			dataToSend.Add("device_id", CoreDataSync.service_DeviceID);
			// Unlike the merge request, the upload sends just the device id and the profile JSON,
			// with no user id or signature.
			dataToSend.Add("profile", CoreDataSync.GetJSonSyncData().ToJSon());

			// Отправить данные на сервер
			WWWPost post = WWWManager.Instance.NewPOSTRequest(SyncManager.SYNC_SERVER + "profile_sync", dataToSend, new Dictionary<string, string>());
			post.WWWResponse += this.wwwResponseCallbackSync;
			post.WWWResponseWithError += wwwResponseErrorCallbackSync;
		}
		#endregion
		#endregion
		#region Events
		private void GCWasConnected()
		{
			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("SyncManager.GCWasConnected : game center was connected");
			}

			// Retries the check that was skipped or aborted while Game Center was not connected.
			profileCheck();
		}
		#endregion
		#region WWW
		private void wwwResponseCallbackCheck(WWWPost post, WWW www, Dictionary<string, string> specialData)
		{
			// Each response handler first detaches its pair from the post and clears syncIsActive,
			// so a new check can start even if this reply is rejected.
			post.WWWResponse -= this.wwwResponseCallbackCheck;
			post.WWWResponseWithError -= wwwResponseErrorCallbackCheck;

			syncIsActive = false;

			// Replies that arrive after syncing was turned off are ignored without further action.
			if (profileCanSynchronized == false)
			{
				return;
			}

			// Конвертируем текст в Dictionari
			Dictionary<string, object> dict = JSONExtention.convertJSonToDict(www.text);

			// A body that is not valid JSON is handled as a failure, which turns syncing off.
			if (dict == null)
			{
				exceptionSyncAction(www);
				return;
			}

			// Проверяем что в ответе есть необходимые нам ключи и сохраняем их значения
			if (dict.ContainsKey(CallbackKey.status.ToString()))
			{
				string stStatus = Convert.ToString(dict[CallbackKey.status.ToString()]);

				// "sync" maps to Send and "merge" to Merge; any other string leaves syncState as
				// it was.
				if (stStatus.Equals("sync"))
				{
					syncState = SyncState.Send;
				}
				else if (stStatus.Equals("merge"))
				{
					syncState = SyncState.Merge;
				}
			}
			else
			{
				Debug.LogWarning("SyncManager.wwwResponseCallbackCheck : Callback json not contains " + CallbackKey.status + " key;");
				return;
			}

			if (SplashDevMenu.isLogDebugInfo)
			{
				Debug.Log("SyncManager.wwwResponseCallbackCheck : Sync state: " + syncState);
			}

			// Acts on the value syncState holds now, which is the previous reply's value when this
			// status matched neither string.
			switch (syncState)
			{
				case SyncState.None:
					break;
				case SyncState.Merge:
					mergeData();
					break;
				case SyncState.Send:
					// syncIsActive was cleared above, so this follow-up request can start and sets
					// it again.
					sendDataToServer();
					break;
			}
		}

		private void wwwResponseCallbackSync(WWWPost post, WWW www, Dictionary<string, string> specialData)
		{
			post.WWWResponse -= this.wwwResponseCallbackSync;
			post.WWWResponseWithError -= wwwResponseErrorCallbackSync;

			syncIsActive = false;

			if(profileCanSynchronized == false)
			{
				return;
			}

			// Конвертируем текст в Dictionari
			Dictionary<string, object> dict = JSONExtention.convertJSonToDict(www.text);

			if (dict == null)
			{
				exceptionSyncAction(www);
				return;
			}

			// Проверяем что в ответе есть необходимые нам ключи и сохраняем их значения
			ulong last_sync_id;
			// Both last_sync_id and last_sync_data are required; if either is missing, the stored
			// values and profile_synchronization stay unchanged.
			if (dict.ContainsKey("last_sync_id"))
			{
				// Convert.ToUInt64 throws on a negative or non-numeric value, and the exception
				// propagates out of the handler.
				last_sync_id = Convert.ToUInt64(dict["last_sync_id"]);
				Debug.LogWarning("SyncManager.wwwResponseCallbackSync : Callback json last_sync_id: <" +  last_sync_id + ">");
			}
			else
			{
				Debug.LogWarning("SyncManager.wwwResponseCallbackSync : Callback json not contains last_sync_id key;");
				return;
			}

			string last_sync_data;
			if (dict.ContainsKey("last_sync_data"))
			{
				last_sync_data = Convert.ToString(dict["last_sync_data"]);
				Debug.LogWarning("SyncManager.wwwResponseCallbackSync : Callback json last_sync_data: <" +  last_sync_data + ">");
			}
			else
			{
				Debug.LogWarning("SyncManager.wwwResponseCallbackSync : Callback json not contains last_sync_data key;");
				return;
			}

			// These are saved and feed the last_sync_id of the next profile_check;
			// profile_synchronization and lastSyncTime below open the 120-second throttle window.
			CoreDataSync.service_lastSyncID = last_sync_id;
			CoreDataSync.service_lastSyncData = last_sync_data;
			profile_synchronization = true;

			// Отметим время синхронизации
			lastSyncTime = DateTime.UtcNow;

			hideSyncSendDataScreen();
		}

		private void wwwResponseCallbackMerge(WWWPost post, WWW www, Dictionary<string, string> specialData)
		{
			post.WWWResponse -= this.wwwResponseCallbackMerge;
			post.WWWResponseWithError -= wwwResponseErrorCallbackMerge;

			syncIsActive = false;

			if(profileCanSynchronized == false)
			{
				return;
			}
			
			// Конвертируем текст в Dictionari
			Dictionary<string, object> dict = JSONExtention.convertJSonToDict(www.text);

			if (dict == null)
			{
				exceptionSyncAction(www);
				return;
			}

			// Проверяем что в ответе есть необходимые нам ключи и сохраняем их значения
			if(dict.ContainsKey("profile"))
			{
				// The server returns the merged profile, which replaces the local data.
				string profile = Convert.ToString(dict["profile"]);

				if (SplashDevMenu.isLogDebugInfo)
				{
					Debug.Log("SyncManager.wwwResponseCallbackMerge : Callback json profile: <" +  profile + ">");
				}

				SyncDataPacket dataPacket = new SyncDataPacket(profile);
				CoreDataSync.ApplyNewData(dataPacket, false);
				// The data is applied before unblocking so that the scene-0 reload reads the
				// merged profile.
				unblockingTheGame();

				profile_synchronization = true;
			}
			else
			{
				// Without a profile, the game is still unblocked and reloaded, but nothing is
				// applied and profile_synchronization stays false.
				Debug.LogWarning("SyncManager.wwwResponseCallbackMerge : Callback json not contains profile key;");
				unblockingTheGame();
				return;
			}

			// Отметим время синхронизации
			lastSyncTime = DateTime.UtcNow;
		}

		private void wwwResponseErrorCallbackCheck(WWWPost post, WWW www, Dictionary<string, string> specialData)
		{
			post.WWWResponse -= this.wwwResponseCallbackCheck;
			post.WWWResponseWithError -= wwwResponseErrorCallbackCheck;

			syncIsActive = false;

			if(string.IsNullOrEmpty(www.error) == false)
			{			
				exceptionSyncAction(www);
			}
		}

		private void wwwResponseErrorCallbackMerge(WWWPost post, WWW www, Dictionary<string, string> specialData)
		{
			post.WWWResponse -= this.wwwResponseCallbackMerge;
			post.WWWResponseWithError -= wwwResponseErrorCallbackMerge;

			syncIsActive = false;

			if(string.IsNullOrEmpty(www.error) == false)
			{			
				exceptionSyncAction(www);
			}
		}

		private void wwwResponseErrorCallbackSync(WWWPost post, WWW www, Dictionary<string, string> specialData)
		{
			post.WWWResponse -= this.wwwResponseCallbackSync;
			post.WWWResponseWithError -= wwwResponseErrorCallbackSync;

			syncIsActive = false;

			if(string.IsNullOrEmpty(www.error) == false)
			{			
				exceptionSyncAction(www);
			}
		}

		/// <summary>
		/// Производит действие при перловке синхронизации
		/// </summary>
		/// <param name="www">Www.</param>
		private void exceptionSyncAction(WWW www)
		{
			// Closes both screens, which also reloads scene 0 if the game was blocked, then clears
			// both flags so nothing syncs again until ForceSync re-reads IsSyncEnabled.
			unblockingTheGame();
			hideSyncSendDataScreen();

			profile_synchronization = false;
			profileCanSynchronized = false;

			if(www != null)
			{
				// The try block keeps an exception thrown while reading the response for the log
				// from escaping the handler.
				try
				{
					Debug.LogWarning("SyncManager.exceptionSyncAction : Exception! www.text: " + www.text +
						" www.error: " + www.error);
				}
				catch (Exception e)
				{
					Debug.LogWarning("SyncManager.exceptionSyncAction : Exception: " + e.Message);
				}
			}
			else
			{
				Debug.LogWarning("SyncManager.exceptionSyncAction : Exception!");
			}
		}

		private void blockingTheGame()
		{
			// A second call while already blocked does nothing.
			if(gameWasBlocked == true)
			{
				return;
			}

			// The flag is set even without a SplashController, so a later unblock still reloads
			// scene 0.
			if(SplashController.Instance != null)
			{
				SplashController.Instance.splashLockScreen.OpenSplash();
			}

			gameWasBlocked = true;
		}

		private void unblockingTheGame()
		{
			// Only the change from blocked to unblocked closes the lock screen and reloads, so
			// repeated unblock calls are harmless.
			if(gameWasBlocked == false)
			{
				return;
			}

			if(SplashController.Instance != null)
			{
				SplashController.Instance.splashLockScreen.CloseSplash();
			}

			gameWasBlocked = false;

			// Перезапуск игры для применения данных пилота (на случаи если данные пилота перезаписались)
			SceneManager.LoadScene(0);
		}

		/// <summary>
		/// The sync screen is separate from the lock screen and does not touch gameWasBlocked, so
		/// hiding it never reloads the scene.
		/// </summary>
		private void showSyncSendDataScreen()
		{
			if(SplashController.Instance != null)
			{
				SplashController.Instance.splashSyncScreen.OpenSplash();
			}
		}

		private void hideSyncSendDataScreen()
		{
			if (SplashController.Instance != null)
			{
				SplashController.Instance.splashSyncScreen.CloseSplash();
			}
		}
		#endregion
	}
}
