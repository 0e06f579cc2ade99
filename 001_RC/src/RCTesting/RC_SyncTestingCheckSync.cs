/*
 * Integration test that posts to the sync server's profile_check endpoint with the user id
 * "G:0000000000" and passes only when the reply's status is "sync". Start clears PlayerPrefs and
 * sends last_sync_id "0" with the device id. The success handler parses the JSON body into the
 * syncState field and calls Pass or Fail, while the error handler only logs. Each handler detaches
 * itself when it runs.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using RC;
using RC.UI;
using UnityEngine;

namespace RCTesting
{
	public class RC_SyncTestingCheckSync : MonoBehaviour
	{
        private const string GC_USER_ID_NEW = "G:1000000001";
        private const string GC_USER_NAME_NEW = "SandboxTester1";

        private const string GC_USER_ID_OLD = "G:1000000001";
        private const string GC_USER_NAME_OLD = "SandboxTester1";

        public const string SYNC_SERVER = "http://10.0.101.120:8888/";

        private const string Version = "1.15";

		private SyncState syncState;
		/// <summary>
		/// Sync is 2 and Merge is 4, but only equality is tested; without a recognised status the
		/// field stays None (0).
		/// </summary>
		private enum SyncState
		{
            None = 0,
            Sync = 1 << 1,
			Merge = 1 << 2,
		}

        /// <summary>
        /// CallbackKey.status.ToString() yields the literal JSON key "status" read below.
        /// </summary>
        private enum CallbackKey
        {
            none,
            status,
        }

		void Start ()
		{
            profileCheckingNewDevice ();
		}

        private void profileCheckingNewDevice ()
        {
            // Deletes every saved PlayerPrefs key before the request parameters are built.
            PlayerPrefs.DeleteAll();

            if (SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("RC_SyncTestingCheckSync.profileCheckingNewDevice : Start profile checking");
            }

            // The user_id here is the literal "G:0000000000", not one of the class's user id
            // constants.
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
                    "G:0000000000"
                },
            };

            WWWPost w = WWWManager.Instance.NewPOSTRequest(SYNC_SERVER + "profile_check", positiveParams, new Dictionary<string, string>());
            w.WWWResponse += new WWWPost.WWWPostDelegate(wwwResponseCallbackCheckNewDevice);
            w.WWWResponseWithError += new WWWPost.WWWPostDelegate(wwwResponseErrorCallback);
        }

        private void wwwResponseCallbackCheckNewDevice(WWWPost post, WWW www, Dictionary<string, string> specialData)
        {
            // Delegates compare equal by target and method, so this new instance removes the
            // subscribed handler.
            post.WWWResponse -= new WWWPost.WWWPostDelegate(wwwResponseCallbackCheckNewDevice);

            Dictionary<string, object> wwwCallBack = convertJSonToDict(www.text);

            // Null means Json.Deserialize produced no object; only a log follows, with no test
            // result.
            if (wwwCallBack == null)
            {
                exceptionSyncAction(www);
                return;
            }

            if (wwwCallBack.ContainsKey(CallbackKey.status.ToString()))
            {
                string callbackStatus = Convert.ToString(wwwCallBack[CallbackKey.status.ToString()]);
                // Status values other than "sync" and "merge" leave syncState as it was, None on a
                // fresh component.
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
                Debug.LogWarning("RC_SyncTestingCheckSync.wwwResponseCallbackCheckNewDevice : Callback json not contains " + CallbackKey.status + " key;");
                // Returning here reports neither Pass nor Fail.
                return;
            }

            // Logged as a warning on every response, whatever SplashDevMenu.isLogDebugInfo is.
            Debug.LogWarning("RC_SyncTestingCheckSync.wwwResponseCallbackCheckNewDevice : Sync state: " + syncState + " key;");

            // Only Sync passes; e.g. status "merge" sets 4, not 2, so the default arm fails with
            // both state names.
            switch (syncState) {
            case SyncState.Sync:
                IntegrationTest.Pass ();

                break;
            default:
                IntegrationTest.Fail("Test fail with error: SyncState - " + syncState.ToString () + " need " + SyncState.Sync + ".");
                    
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
                    Debug.LogWarning("RC_SyncTestingCheckSync.exceptionSyncAction : Exception! " + "www.text: " + www.text + " " + "www.error: " + www.error);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("RC_SyncTestingCheckSync.exceptionSyncAction : Exception: " + e.Message);
                }
            }
            else
            {
                Debug.LogWarning("RC_SyncTestingCheckSync.exceptionSyncAction : Exception!");
            }
        }
        
        #endregion
        
		#region JSon Methods
        
        private Dictionary<string, object> convertJSonToDict (string json)
        {
            // Bodies of zero or one character return an empty dictionary, which then triggers the
            // missing-key warning.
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
