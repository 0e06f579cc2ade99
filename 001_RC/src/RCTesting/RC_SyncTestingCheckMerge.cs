/*
 * Integration test that posts to the sync server's profile_check endpoint and passes only when the
 * reply's status is "merge". Start clears PlayerPrefs and sends last_sync_id "0", the device id
 * and a fixed user id. The success handler parses the JSON body into the syncState field and calls
 * Pass or Fail, while the error handler only logs. Each handler detaches itself when it runs.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using RC;
using RC.UI;
using UnityEngine;

namespace RCTesting
{
	public class RC_SyncTestingCheckMerge : MonoBehaviour
	{
        private const string GC_USER_ID_NEW = "G:1000000001";
        private const string GC_USER_NAME_NEW = "SandboxTester1";

        private const string GC_USER_ID_OLD = "G:1000000001";
        private const string GC_USER_NAME_OLD = "SandboxTester1";

        public const string SYNC_SERVER = "http://10.0.101.120:8888/";

        private const string Version = "1.15";

		private SyncState syncState;
		/// <summary>
		/// Sync is 2 and Merge is 4, but they are only compared for equality; a reply with no
		/// recognised status leaves the field at None (0).
		/// </summary>
		private enum SyncState
		{
            None = 0,
            Sync = 1 << 1,
			Merge = 1 << 2,
		}

        /// <summary>
        /// Member names serve as JSON keys through ToString, so CallbackKey.status reads the
        /// literal key "status".
        /// </summary>
        private enum CallbackKey
        {
            none,
            status,
        }

		void Start ()
		{
            profileCheckingOldDevice ();
		}

        private void profileCheckingOldDevice ()
        {
            // Runs before the parameters are built, so the check is sent with every saved
            // PlayerPrefs key deleted.
            PlayerPrefs.DeleteAll();

            if (SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("RC_SyncTestingCheckMerge.profileCheckingOldDevice : Start profile checking");
            }

            Dictionary<string, string> positiveParams = new Dictionary<string, string>
            {
                {
                    "last_sync_id", 
                    "0"
                },
                {
                    "device_id",
                    CoreDataSync.service_DeviceID
                },
                {
                    "user_id",
                    GC_USER_ID_NEW
                },
            };

            WWWPost w = WWWManager.Instance.NewPOSTRequest(SYNC_SERVER + "profile_check", positiveParams, new Dictionary<string, string>());
            w.WWWResponse += new WWWPost.WWWPostDelegate(wwwResponseCallbackCheckOldDevice);
            w.WWWResponseWithError += new WWWPost.WWWPostDelegate(wwwResponseErrorCallback);
        }

        private void wwwResponseCallbackCheckOldDevice(WWWPost post, WWW www, Dictionary<string, string> specialData)
        {
            // A new delegate instance still removes the handler because delegates compare equal by
            // target and method.
            post.WWWResponse -= new WWWPost.WWWPostDelegate(wwwResponseCallbackCheckOldDevice);

            Dictionary<string, object> wwwCallBack = convertJSonToDict(www.text);

            // Null means Json.Deserialize produced no object; the handler logs and reports no test
            // result.
            if (wwwCallBack == null)
            {
                exceptionSyncAction(www);
                return;
            }

            if (wwwCallBack.ContainsKey(CallbackKey.status.ToString()))
            {
                string callbackStatus = Convert.ToString(wwwCallBack[CallbackKey.status.ToString()]);
                // Any other status leaves syncState unchanged (None on a fresh component), which
                // the switch below fails.
                if (callbackStatus.Equals("sync"))
                {
                    syncState = SyncState.Sync;
                }
                else if (callbackStatus.Equals("merge"))
                {
                    syncState = SyncState.Merge;
                }
            }
            else
            {
                Debug.LogWarning("RC_SyncTestingCheckMerge.wwwResponseCallbackCheckOldDevice : Callback json not contains " + CallbackKey.status + " key;");
                // Returning here reports neither Pass nor Fail.
                return;
            }

            if (SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("RC_SyncTestingCheckMerge.wwwResponseCallbackCheckOldDevice : Sync state: " + syncState + " key;");
            }

	        // The default arm matches every value except Merge; e.g. status "sync" sets 2, not 4,
	        // so Fail names both states.
	        switch (syncState) {
	        default:
	            IntegrationTest.Fail("Test fail with error: SyncState - " + syncState.ToString () + " need " + SyncState.Merge + ".");
	                
		        break;
	        case SyncState.Merge:
	            IntegrationTest.Pass ();
	                
	            break;
	        }
        }

        #region Exceptions
        
        private void exceptionSyncAction(WWW www)
        {
            if (www != null)
            {
                try
                {
                    Debug.LogWarning("RC_SyncTestingCheckMerge.exceptionSyncAction : Exception! " + "www.text: " + www.text + " " + "www.error: " + www.error);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("RC_SyncTestingCheckMerge.exceptionSyncAction : Exception: " + e.Message);
                }
            }
            else
            {
                Debug.LogWarning("RC_SyncTestingCheckMerge.exceptionSyncAction : Exception!");
            }
        }
        
        #endregion

		#region JSon Methods

        private Dictionary<string, object> convertJSonToDict (string json)
        {
            // A body of zero or one character skips the parser and returns an empty dictionary,
            // which then fails the status-key check.
            if (json.Length <= 1)
            {
                return new Dictionary<string, object>();
            }
            var wwwCallback = (Dictionary<string, object>) Json.Deserialize(json);
            return wwwCallback;
        }

		#endregion
		
        private void wwwResponseErrorCallback(WWWPost post, WWW www, Dictionary<string, string> specialData)
        {
            post.WWWResponseWithError -= new WWWPost.WWWPostDelegate(wwwResponseErrorCallback);

            if (!String.IsNullOrEmpty(www.error))
            {
                exceptionSyncAction(www);
            }
        }
	}
}
