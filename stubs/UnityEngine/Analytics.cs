// Stand-in for Unity Analytics (UnityEngine.Analytics): events are kept in memory and logged, nothing is sent, written for this project's build.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok = 0,
        NotInitialized = 1,
        AnalyticsDisabled = 2,
        TooManyItems = 3,
        SizeLimitReached = 4,
        TooManyRequests = 5,
        InvalidData = 6,
        UnsupportedPlatform = 7
    }

    public static class Analytics
    {
        // One recorded event: its name and its data.
        public class RecordedEvent
        {
            public string name;
            public Dictionary<string, object> data;
        }

        private static readonly List<RecordedEvent> s_Recorded = new List<RecordedEvent>();

        // What the game has sent so far (for tests).
        public static List<RecordedEvent> Recorded
        {
            get
            {
                lock (s_Recorded)
                {
                    return new List<RecordedEvent>(s_Recorded);
                }
            }
        }

        public static void ClearRecorded()
        {
            lock (s_Recorded)
            {
                s_Recorded.Clear();
            }
        }

        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return CustomEvent(customEventName, new Dictionary<string, object>());
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Dictionary<string, object> data = eventData != null ? new Dictionary<string, object>(eventData) : new Dictionary<string, object>();
            Record(customEventName, data);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["productId"] = productId;
            data["amount"] = amount;
            data["currency"] = currency;
            Record("Transaction", data);
            return AnalyticsResult.Ok;
        }

        private static void Record(string name, Dictionary<string, object> data)
        {
            lock (s_Recorded)
            {
                s_Recorded.Add(new RecordedEvent { name = name, data = data });
            }
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, object> pair in data)
                parts.Add(pair.Key + "=" + pair.Value);
            Debug.Log("Analytics: " + name + " {" + string.Join(", ", parts.ToArray()) + "}");
        }
    }
}
