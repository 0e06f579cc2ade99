// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics): the service cannot be reached, so events are
// kept in memory for tests to read, and each call answers as the real API does when an event is queued.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        InvalidData
    }

    public static class Analytics
    {
        private static readonly List<KeyValuePair<string, Dictionary<string, object>>> sentEvents =
            new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName))
            {
                return AnalyticsResult.InvalidData;
            }
            sentEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName,
                eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData)));
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            sentEvents.Add(new KeyValuePair<string, Dictionary<string, object>>("transaction", new Dictionary<string, object>
            {
                { "productId", productId },
                { "amount", amount },
                { "currency", currency }
            }));
            return AnalyticsResult.Ok;
        }
    }
}
