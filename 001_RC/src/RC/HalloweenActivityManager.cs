/*
 * Keeps one persistent manager, cloned from a given prefab, that fetches Halloween tournament data
 * from the sync server and posts a player's result there. The static entry points do nothing until
 * Init has run and InitWasSuccess is set. A fetch deserializes the JSON response with Newtonsoft
 * into HalloweenTournamentData and raises the static DataLoaded. It raises DataLoadFailed instead
 * when the request errors or the body deserializes to null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RC
{
    public class HalloweenActivityManager : BaseSDKManager
    {
        public const string SYNC_SERVER = "https://rc-sync.example/android/";

        public HalloweenTournament HalloweenTournamentData;

        private static HalloweenActivityManager instanceCache;

        public static HalloweenActivityManager Instance { get { return instanceCache; } }

        /// <summary>
        /// True only for an existing instance whose InitWasSuccess, a BaseSDKManager member, has
        /// been set.
        /// </summary>
        public static bool WasInit
        {
            get
            {
                if (Instance != null && Instance.InitWasSuccess)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private HalloweenActivityManager() { }

        public static void Init(HalloweenActivityManager activityManager)
        {
            // Only the first call creates the instance; the argument is a template that
            // Instantiate clones, and later calls are ignored even with a different template.
            if (instanceCache == null)
            {
                HalloweenActivityManager manager = (HalloweenActivityManager)Instantiate(activityManager);
                instanceCache = manager;
                Instance.InitHalloweenActivityManager();
            }
        }

        public void InitHalloweenActivityManager()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("HalloweenActivityManager.InitHalloweenActivityManager");
            }
            // DontDestroyOnLoad keeps the clone and its data alive across scene loads.
            DontDestroyOnLoad(gameObject);
            InitWasSuccess = true;
        }

        /// <summary>
        /// Both start as empty delegates so they can be invoked without subscribers; the null
        /// checks before each call still cover a field set to null elsewhere.
        /// </summary>
        public static Action DataLoaded = () => { };
        public static Action DataLoadFailed = () => { };


        public static void SendData(int result)
        {
            if (WasInit)
            {
                Instance.SendTrnData(result);
            }
        }

        public static void GetTournamentData()
        {
            if (WasInit)
            {
                Instance.GetTrnData();
            }
        }

        public void GetTrnData()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("HalloweenActivityManager.GetTrnData : GameCenterManager was init");
            }
            Dictionary<string, string> sPOST = new Dictionary<string, string>();
            // The locale is always sent; gc_id is added only when the Game Center manager is
            // initialized.
            sPOST.Add("locale", CoreDataSync.service_Country);
            if (SDK.GameCenterManager.WasInit)
            {
                sPOST.Add("gc_id", SDK.GameCenterManager.Instance.GetUserID());
            }

            WWWPost post = WWWManager.Instance.NewPOSTRequest(SYNC_SERVER + "halloween_event", sPOST, new Dictionary<string, string>());
            // Both handlers are attached, and whichever of the two runs detaches both from this
            // post.
            post.WWWResponse += wwwResponseCallbackTournamentData;
            post.WWWResponseWithError += wwwResponseErrorCallbackTournamentData;
        }

        public void SendTrnData(int result)
        {
            // Besides the result, the post carries the Game Center identity fields from
            // GameCenterSDK: public key URL, Base64 signature and salt, and timestamp. gc_id and
            // user_id both take service_GCUserID.
            Dictionary<string, string> sPOST = new Dictionary<string, string>();
            sPOST.Add("locale", CoreDataSync.service_Country);
            sPOST.Add("name", CoreDataSync.service_GCUserName);
            sPOST.Add("gc_id", CoreDataSync.service_GCUserID);
            sPOST.Add("result", result.ToString());
            sPOST.Add("user_id", CoreDataSync.service_GCUserID);

            sPOST.Add("public_key_url", SDK.GameCenterSDK.PublicKeyUrl);
            sPOST.Add("signature_base_64", SDK.GameCenterSDK.SignatureBase64);
            sPOST.Add("salt_base_64", SDK.GameCenterSDK.SaltBase64);
            sPOST.Add("timestamp", SDK.GameCenterSDK.Timestamp.ToString());

            WWWPost post = WWWManager.Instance.NewPOSTRequest(SYNC_SERVER + "halloween_event_result", sPOST, new Dictionary<string, string>());
            // Only an error handler is attached, and it just detaches itself; a successful
            // response is not read.
            post.WWWResponseWithError += wwwResponseErrorSendTournamentData;
        }

        private void wwwResponseCallbackTournamentData(WWWPost post, WWW www, Dictionary<string, string> specialData)
        {
            post.WWWResponse -= wwwResponseCallbackTournamentData;
            post.WWWResponseWithError -= wwwResponseErrorCallbackTournamentData;

            // A body of "null" deserializes to null and takes the failure path.
            var t = JsonConvert.DeserializeObject<HalloweenTournament>(www.text);
            if (t != null)
            {
                HalloweenTournamentData = t;
                if (DataLoaded != null)
                {
                    DataLoaded();
                }
            }
            else
            {
                Debug.LogWarning("HalloweenActivityManager.wwwResponseCallbackTournamentData : www.text not deserialize to HalloweenTournament");
                if (DataLoadFailed != null)
                {
                    DataLoadFailed();
                }
            }
        }

        private void wwwResponseErrorCallbackTournamentData(WWWPost post, WWW www, Dictionary<string, string> specialData)
        {
            post.WWWResponse -= wwwResponseCallbackTournamentData;
            post.WWWResponseWithError -= wwwResponseErrorCallbackTournamentData;
            if (DataLoadFailed != null)
            {
                DataLoadFailed();
            }
        }

        private void wwwResponseErrorSendTournamentData(WWWPost post, WWW www, Dictionary<string, string> specialData)
        {
            post.WWWResponseWithError -= wwwResponseErrorSendTournamentData;
        }
    }
}
