/*
 * Sends requests to a sync server through WWWManager. The two event senders post a name, the
 * stored user id and Game Center verification fields to separate endpoints, and listen only for
 * errors. GetTckrData posts country and locale and, on reply, stores the ticker value in
 * CoreDataSocial and raises SyncManager's loaded or failed event. Each handler detaches itself
 * from the request it was called for.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace RC
{

public  class SyncExternal
{
  public  SyncExternal()
  {
  }

  public void  SndJackpotEvent( string GameCenterName) {
  Dictionary<string, string> postData = new  Dictionary<string, string>();
  postData.Add( "name",  GameCenterName);
  postData.Add( "user_id",  CoreDataSync.service_GCUserID);
  postData.Add( "public_key_url",  RC.SDK.GameCenterSDK.PublicKeyUrl);
  postData.Add( "signature_base_64",  RC.SDK.GameCenterSDK.SignatureBase64);
  postData.Add( "salt_base_64",  RC.SDK.GameCenterSDK.SaltBase64);
  postData.Add( "timestamp",  RC.SDK.GameCenterSDK.Timestamp.ToString());
  // The headers dictionary is empty. Only the error event is subscribed, so a successful reply is
  // not read.
  WWWPost www =  WWWManager.Instance.NewPOSTRequest("https://sync.example/v2/store/jackpot", postData, new Dictionary<string, string>());
  www.WWWResponseWithError  +=  wwwResponseErrorCallbackJeckpotData;
  }

  public void  SndBigfootEvent( string GameCenterName) {
  Dictionary<string, string> postData = new Dictionary<string, string>();
  postData.Add( "name",  GameCenterName);
  postData.Add( "user_id",  CoreDataSync.service_GCUserID);
  postData.Add( "public_key_url",  RC.SDK.GameCenterSDK.PublicKeyUrl);
  postData.Add( "signature_base_64",  RC.SDK.GameCenterSDK.SignatureBase64);
  postData.Add( "salt_base_64",  RC.SDK.GameCenterSDK.SaltBase64);
  postData.Add( "timestamp",  RC.SDK.GameCenterSDK.Timestamp.ToString());
  WWWPost www =  WWWManager.Instance.NewPOSTRequest("https://sync.example/v2/store/bigfoot", postData, new Dictionary<string, string>());
  www.WWWResponseWithError  +=  wwwResponseErrorCallbackbigfootData;
  }

  public void GetTckrData(){
    Dictionary<string,string> postData = new Dictionary<string, string>();
    postData.Add( "country",  CoreDataSync.service_Country);
    // Locale is sent as the enum name of the current language.
    postData.Add( "locale",  Language.CurrentLanguage().ToString());

    WWWPost www = WWWManager.Instance.NewPOSTRequest("https://sync.example/v2/store/ticker_json", postData, new Dictionary<string, string>());
    www.WWWResponse += wwwResponseCallbackTickerData;
    www.WWWResponseWithError += wwwResponseErrorCallbackTickerData;
  }

  private void wwwResponseCallbackTickerData(WWWPost post, WWW www, Dictionary<string, string> specialData){
    // Both handlers are removed so neither fires again for this request object.
    post.WWWResponse -= wwwResponseCallbackTickerData;
    post.WWWResponseWithError -= wwwResponseErrorCallbackTickerData;

    Dictionary<string, string> jsonData = new Dictionary<string, string> ();
    try {
      JsonSerializerSettings courseJSONDeserialiserSettings = new JsonSerializerSettings ();

      // Null JSON values are skipped rather than stored.
      courseJSONDeserialiserSettings.NullValueHandling = NullValueHandling.Ignore;
      // Expects a flat JSON object of strings, for example {"ticker":"abc"}. On a parse exception
      // jsonData keeps the empty dictionary. A JSON null yields null, which the check below
      // handles.
      jsonData = JsonConvert.DeserializeObject<Dictionary<string, string>> (www.text, courseJSONDeserialiserSettings);
    } catch (Exception e) {
      Debug.LogError (e.Message);
    }

    // Only a present ticker key counts as success. Bad JSON, a null result or a missing key all
    // end in TickerDataLoadFailed.
    if (jsonData != null && jsonData.ContainsKey ("ticker")) {
      CoreDataSocial.TickerData = jsonData ["ticker"];
      if (SyncManager.TickerDataLoaded != null) {
        SyncManager.TickerDataLoaded ();
      }
      return;
    }

    Debug.LogWarning ("SyncTournament.wwwResponseCallbackTickerData : www.text not deserialize to Dictionary");
    if (SyncManager.TickerDataLoadFailed != null) {
      SyncManager.TickerDataLoadFailed ();
    }
  }

  /// <summary>
  /// Only detaches itself; the error is not reported further.
  /// </summary>
  private void  wwwResponseErrorCallbackbigfootData( WWWPost post,  WWW www,  Dictionary<string, string> specialData) {
  post.WWWResponseWithError  -=  wwwResponseErrorCallbackbigfootData;
  }

  private void  wwwResponseErrorCallbackJeckpotData( WWWPost post,  WWW www,  Dictionary<string, string> specialData) {
  post.WWWResponseWithError  -=  wwwResponseErrorCallbackJeckpotData;
  }

  /// <summary>
  /// Detaches both handlers. Neither TickerDataLoaded nor TickerDataLoadFailed is raised on this
  /// path.
  /// </summary>
  private void wwwResponseErrorCallbackTickerData(WWWPost post, WWW www, Dictionary<string, string> specialData){
    post.WWWResponse -= wwwResponseCallbackTickerData;
    post.WWWResponseWithError -= wwwResponseErrorCallbackTickerData;
  }
}
}
