// Stand-in for the AppsFlyer Unity plug-in (static AppsFlyer): the tracking service cannot be reached, so events
// are kept in memory for tests to read, and conversion data answers with an error on a later frame.
using System.Collections.Generic;
using StandIns;

public static class AppsFlyer
{
    private static string devKey;
    private static string appId;
    private static string currencyCode;
    private static readonly List<KeyValuePair<string, Dictionary<string, string>>> trackedEvents =
        new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void setAppsFlyerKey(string key)
    {
        devKey = key;
    }

    public static void setAppID(string id)
    {
        appId = id;
    }

    public static void setCurrencyCode(string code)
    {
        currencyCode = code;
    }

    /// <summary>Without the service there is no conversion data: the error method of the named object is called.</summary>
    public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
    {
        LaterCalls.SendLater(callbackObject, callbackFailedMethod, "AppsFlyer service is not available.");
    }

    public static void trackEvent(string eventName, string eventValue)
    {
        trackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName,
            new Dictionary<string, string> { { "value", eventValue } }));
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        trackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName,
            new Dictionary<string, string>(eventValues)));
    }
}
