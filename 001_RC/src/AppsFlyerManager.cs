/*
 * Wraps AppsFlyer tracking in one Unity object that persists across scene loads. The static Init
 * instantiates a prefab copy once, configures the SDK on it and marks it initialised. WasInit then
 * reports whether that copy exists and finished setup. The instance methods forward game events
 * either as a plain event plus a success-flagged rich event, or, for purchases, as a rich event
 * carrying currency, revenue and quantity.
 */
using RC.SDK;
using RC.UI;
using UnityEngine;

public class AppsFlyerManager : BaseSDKManager
{
    private static AppsFlyerManager instanceCache;

    private AppsFlyerManager()
    {
    }

    public static AppsFlyerManager Instance
    {
        get { return instanceCache; }
    }

    public static bool WasInit
    {
        get
        {
            if (Instance != null && Instance.InitWasSuccess)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Only the first call does anything: it instantiates the given prefab, caches the copy and
    /// initialises it. Later calls are ignored while the cached copy exists.
    /// </summary>
    public static void Init(AppsFlyerManager appsFlyerManager)
    {
        if (instanceCache == null)
        {
            var obj = Instantiate(appsFlyerManager);   //создаем префаб
            instanceCache = obj; //Записываем в instanceCache
            Instance.InitAppsFlyer(); //проводим старт компонента
        }
    }

    public void InitAppsFlyer()
    {
        if (SplashDevMenu.isLogDebugInfo)
            Debug.Log("AppsFlyerManager.InitAppsFlyer : init");

        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
        
        AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");
        
        DontDestroyOnLoad(gameObject);  //Говорим компоненту ниразу не уничтожать этот префаб
        // Set last, so WasInit stays false until the key, app ID and conversion callbacks are
        // configured.
        InitWasSuccess = true;
    }

    /// <summary>
    /// Reports each event twice: as a plain event with eventData.ToString(), so eventData must not
    /// be null, and as a rich event whose only value is af_success "true".
    /// </summary>
    public void SendEvent(AppsFlyerSDK.EventName eventName, object eventData)
    {
        if (SplashDevMenu.isLogDebugInfo) Debug.Log("AppsFlyerManager.SendEvent : " + eventName + " with data: " + eventData);
        AppsFlyer.trackEvent(eventName.ToString(), eventData.ToString());
        var eventValue = new System.Collections.Generic.Dictionary<string, string>();
        eventValue.Add("af_success", "true");
        AppsFlyer.trackRichEvent(eventName.ToString(), eventValue);
    }

    public void SendEvent(AppsFlyerSDK.EventName eventName, string currencyCode, string formatted_price)
    {
        if (SplashDevMenu.isLogDebugInfo) Debug.Log("AppsFlyerManager.SendEvent : " + eventName + " code " + currencyCode + " with formatted_price: " + formatted_price);

        // Only completed_IAP sends anything; other names are logged and dropped. For example,
        // completed_IAP with "USD" and "0.99" sends af_currency USD, af_revenue 0.99 and
        // af_quantity 1.
        switch (eventName)
        {
            case AppsFlyerSDK.EventName.completed_IAP:
                AppsFlyer.setCurrencyCode(currencyCode);
                var eventValue = new System.Collections.Generic.Dictionary<string, string>();
                eventValue.Add("af_currency", currencyCode);
                eventValue.Add("af_revenue", formatted_price);
                eventValue.Add("af_quantity", "1");
                AppsFlyer.trackRichEvent(eventName.ToString(), eventValue);
                break;
        }
    }


}
