/*
 * Wire shapes of the tournament and planet boards (form POSTs through WWWManager, base
 * SyncManager.SYNC_SERVER = "https://rc-sync.example/v2/partner/"; the host is replaced by the
 * server address in this build, so only the path counts).
 *
 * POST /v2/partner/tournament_result          (SendTrnData; the reply is not read)
 *   name, gc_id, result (metres, int), rover,
 *   public_key_url, signature_base_64, salt_base_64, timestamp (Game Center identity, "" and "0" here)
 *
 * POST /v2/partner/tournament                 (GetTrnData)
 *   gc_id (the Game Center id, or the device id when there is none, as the senders use)
 *   reply, read with Json.NET into RC.DataItem.TournamentData:
 *   { "current_time": <long, unix seconds>, "end_tournament_time": <long, unix seconds>,
 *     "tournament_seed": <int>,
 *     "top": [ {"name": s, "result": int, "result_t": double, "result_m": int}, ... ],
 *     "position_my":   {"position": int, "name": s, "result": int, ...},   (optional)
 *     "position_up":   {"name": s, "result": int, ...},                    (optional)
 *     "position_down": {"name": s, "result": int, ...},                    (optional)
 *     "yesterday_winner": {"name": s, "result": int, "gc_id": s, "rover": s, "skin": s} (optional) }
 *   "name" is required in every entry, "position" in position_my, "rover" in a winner.
 *   "rover" is a JSON array of up to 5 strings "type:rotate|type:rotate|..." written as a string,
 *   exactly as sent; "skin" is a JSON object {EquipmentPackType: int} written as a string.
 *
 * POST /v2/partner/planet_board_result        (SendPlanetBoardData; the reply is not read)
 *   name, gc_id, planet_id (level id, int), result_m (metres, int),
 *   use_time ("1" for a finished run with a time, else "0"), result_t (seconds, invariant "0.###"),
 *   rover, and the four Game Center identity fields as above
 *
 * POST /v2/partner/planet_board               (GetPlanetBoardData)
 *   planet_id, gc_id
 *   reply, read into RC.DataItem.LeaderboardData:
 *   { "top": [...], "position_my": {...}, "position_up": {...}, "position_down": {...},
 *     "winner": {"name": s, "result_t": double, "result_m": int, "gc_id": s, "rover": s, "skin": s} }
 *   An entry with "result_t" >= 0 is shown as a time, otherwise "result_m" as metres.
 *
 * A reply that does not parse (or parses to null) raises the failed event; so does a transport
 * error after WWWPost's retries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using RC.DataItem;
using RC.SDK;
using UnityEngine;

namespace RC
{
    /// <summary>
    /// Sends results to the tournament and planet boards and loads the boards into CoreDataSocial,
    /// raising SyncManager's loaded and failed events.
    /// </summary>
    public class SyncTournament
    {
        private const string PLANET_ID_KEY = "planet_id";

        public SyncTournament()
        {
        }

        public void SendTrnData(string GameCenterName, string GameCenterID, int mileage, string rover)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>();
            postData.Add("name", GameCenterName);
            postData.Add("gc_id", GameCenterID);
            postData.Add("result", mileage.ToString());
            postData.Add("rover", rover);
            addIdentity(postData);

            WWWPost www = WWWManager.Instance.NewPOSTRequest(SyncManager.SYNC_SERVER + "tournament_result", postData, new Dictionary<string, string>());
            www.WWWResponseWithError += wwwResponseErrorCallbackSend;
        }

        public void GetTrnData()
        {
            Dictionary<string, string> postData = new Dictionary<string, string>();
            postData.Add("gc_id", userID());

            WWWPost www = WWWManager.Instance.NewPOSTRequest(SyncManager.SYNC_SERVER + "tournament", postData, new Dictionary<string, string>());
            www.WWWResponse += wwwResponseCallbackTournamentData;
            www.WWWResponseWithError += wwwResponseErrorCallbackTournamentData;
        }

        public void SendPlanetBoardData(string GameCenterName, string GameCenterID, int planetID, int mileage, bool useTime, double time, string rover)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>();
            postData.Add("name", GameCenterName);
            postData.Add("gc_id", GameCenterID);
            postData.Add(PLANET_ID_KEY, planetID.ToString());
            postData.Add("result_m", mileage.ToString());
            postData.Add("use_time", useTime ? "1" : "0");
            postData.Add("result_t", time.ToString("0.###", CultureInfo.InvariantCulture));
            postData.Add("rover", rover);
            addIdentity(postData);

            WWWPost www = WWWManager.Instance.NewPOSTRequest(SyncManager.SYNC_SERVER + "planet_board_result", postData, new Dictionary<string, string>());
            www.WWWResponseWithError += wwwResponseErrorCallbackSend;
        }

        /// <summary>
        /// The planet id rides along in the request's special data, so the reply lands on its board.
        /// </summary>
        public void GetPlanetBoardData(int planetID)
        {
            Dictionary<string, string> postData = new Dictionary<string, string>();
            postData.Add(PLANET_ID_KEY, planetID.ToString());
            postData.Add("gc_id", userID());

            Dictionary<string, string> specialData = new Dictionary<string, string>();
            specialData.Add(PLANET_ID_KEY, planetID.ToString());

            WWWPost www = WWWManager.Instance.NewPOSTRequest(SyncManager.SYNC_SERVER + "planet_board", postData, specialData);
            www.WWWResponse += wwwResponseCallbackPlanetBoardData;
            www.WWWResponseWithError += wwwResponseErrorCallbackPlanetBoardData;
        }

        private static string userID()
        {
            string id = GameCenterSDK.GetUserID();
            return id.Length > 0 ? id : SystemInfo.deviceUniqueIdentifier;
        }

        private static void addIdentity(Dictionary<string, string> postData)
        {
            postData.Add("public_key_url", GameCenterSDK.PublicKeyUrl);
            postData.Add("signature_base_64", GameCenterSDK.SignatureBase64);
            postData.Add("salt_base_64", GameCenterSDK.SaltBase64);
            postData.Add("timestamp", GameCenterSDK.Timestamp.ToString());
        }

        private static T parse<T>(WWW www) where T : class
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(www.text);
            }
            catch (Exception e)
            {
                Debug.LogWarning("SyncTournament.parse : www.text not deserialize to " + typeof(T).Name + " : " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// The tournament's time left becomes the CoreDataSocial.Tournament.LeftTime alarm, and the
        /// seed is kept for the developer menu.
        /// </summary>
        private void wwwResponseCallbackTournamentData(WWWPost post, WWW www, Dictionary<string, string> specialData)
        {
            post.WWWResponse -= wwwResponseCallbackTournamentData;
            post.WWWResponseWithError -= wwwResponseErrorCallbackTournamentData;

            TournamentData data = parse<TournamentData>(www);
            if (data == null)
            {
                SyncManager.TournamentDataLoadFailed();
                return;
            }

            CoreDataSocial.Tournament.tournamentData = data;
            GlobalTimeCounter.AddNewAlarm(CoreDataSocial.Tournament.LeftTime, data.EndTournamentTime - data.CurrentTime);
            PlayerPrefs.SetString("TournamentTodaySeed", data.Seed.ToString());
            SyncManager.TournamentDataLoaded();
        }

        private void wwwResponseErrorCallbackTournamentData(WWWPost post, WWW www, Dictionary<string, string> specialData)
        {
            post.WWWResponse -= wwwResponseCallbackTournamentData;
            post.WWWResponseWithError -= wwwResponseErrorCallbackTournamentData;
            SyncManager.TournamentDataLoadFailed();
        }

        private void wwwResponseCallbackPlanetBoardData(WWWPost post, WWW www, Dictionary<string, string> specialData)
        {
            post.WWWResponse -= wwwResponseCallbackPlanetBoardData;
            post.WWWResponseWithError -= wwwResponseErrorCallbackPlanetBoardData;

            int planetID = int.Parse(specialData[PLANET_ID_KEY]);
            LeaderboardData data = parse<LeaderboardData>(www);
            if (data == null)
            {
                SyncManager.PlanetLeaderboardLoadFailed(planetID);
                return;
            }

            CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard[(Level.Level.LevelName)planetID] = data;
            SyncManager.PlanetLeaderboardDataLoaded(planetID);
        }

        private void wwwResponseErrorCallbackPlanetBoardData(WWWPost post, WWW www, Dictionary<string, string> specialData)
        {
            post.WWWResponse -= wwwResponseCallbackPlanetBoardData;
            post.WWWResponseWithError -= wwwResponseErrorCallbackPlanetBoardData;
            SyncManager.PlanetLeaderboardLoadFailed(int.Parse(specialData[PLANET_ID_KEY]));
        }

        private void wwwResponseErrorCallbackSend(WWWPost post, WWW www, Dictionary<string, string> specialData)
        {
            post.WWWResponseWithError -= wwwResponseErrorCallbackSend;
        }
    }
}
