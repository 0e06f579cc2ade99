// Stand-in for the game's profile sync server (profile_check, profile_sync, profile_merge), written for this project's build.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandIn.Server
{
    /// <summary>
    /// One stored profile per user and per device, each with the sync id it was stored under. The
    /// profile is the flat SyncDataPacket JSON the game sends.
    /// </summary>
    internal sealed class Profiles
    {
        private sealed class Stored
        {
            public ulong SyncId;
            public JObject Profile;
        }

        private readonly Dictionary<string, Stored> byUser = new Dictionary<string, Stored>();
        private readonly Dictionary<string, Stored> byDevice = new Dictionary<string, Stored>();
        private ulong lastSyncId;

        /// <summary>
        /// "merge" when the server holds a profile for this user (or, without a user, this device)
        /// stored after the sync id the device last got; otherwise "sync".
        /// </summary>
        public JObject Check(string lastSyncIdText, string deviceId, string userId)
        {
            ulong deviceSyncId;
            ulong.TryParse(lastSyncIdText, out deviceSyncId);

            Stored stored = find(deviceId, userId);
            bool newer = stored != null && stored.SyncId > deviceSyncId;
            return new JObject { { "status", newer ? "merge" : "sync" } };
        }

        /// <summary>
        /// Stores the sent profile as it is and answers the sync id and time it got.
        /// </summary>
        public JObject Sync(string deviceId, string profileText)
        {
            JObject profile = JObject.Parse(profileText);
            Stored stored = store(deviceId, userOf(profile), profile);
            return new JObject
            {
                { "last_sync_id", stored.SyncId },
                { "last_sync_data", (string)stored.Profile["service_lastSyncData"] }
            };
        }

        /// <summary>
        /// Merges the sent profile into the stored one by the key prefixes the game's packet uses
        /// (CoreDataSync's legend: acc accumulated, rep replaced, max the larger value, old the
        /// previous value; set a set of ids; service the sending device's own values), stores the
        /// result and answers it as a JSON string. Numbers and number lists under acc_ and repmax_
        /// keep the larger values; any other value comes from the sent profile.
        /// </summary>
        public JObject Merge(string deviceId, string userId, string profileText)
        {
            JObject sent = JObject.Parse(profileText);
            if (string.IsNullOrEmpty(userId))
            {
                userId = userOf(sent);
            }

            Stored old = find(deviceId, userId);
            JObject merged = old == null ? sent : (JObject)merge(old.Profile, sent, string.Empty);
            Stored stored = store(deviceId, userId, merged);
            return new JObject { { "profile", stored.Profile.ToString(Newtonsoft.Json.Formatting.None) } };
        }

        private Stored find(string deviceId, string userId)
        {
            Stored stored;
            if (!string.IsNullOrEmpty(userId))
            {
                return byUser.TryGetValue(userId, out stored) ? stored : null;
            }
            return byDevice.TryGetValue(deviceId ?? string.Empty, out stored) ? stored : null;
        }

        private Stored store(string deviceId, string userId, JObject profile)
        {
            // Ids follow the clock in milliseconds and always increase, so a device's id from an
            // earlier run of the server is never taken for a newer one.
            ulong now = (ulong)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            lastSyncId = Math.Max(lastSyncId + 1, now);

            JObject copy = (JObject)profile.DeepClone();
            copy["service_lastSyncId"] = lastSyncId;
            copy["service_lastSyncData"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

            var stored = new Stored { SyncId = lastSyncId, Profile = copy };
            if (!string.IsNullOrEmpty(deviceId))
            {
                byDevice[deviceId] = stored;
            }
            if (!string.IsNullOrEmpty(userId))
            {
                byUser[userId] = stored;
            }
            return stored;
        }

        /// <summary>
        /// The game treats a user id of one character or less as no user.
        /// </summary>
        private static string userOf(JObject profile)
        {
            string userId = (string)profile["service_GCUserID"];
            return userId != null && userId.Length > 1 ? userId : null;
        }

        private static JToken merge(JToken old, JToken sent, string key)
        {
            if (old == null || old.Type == JTokenType.Null)
            {
                return sent;
            }
            if (sent == null || sent.Type == JTokenType.Null)
            {
                return old;
            }
            if (key.StartsWith("service_", StringComparison.Ordinal))
            {
                return sent;
            }
            if (key.StartsWith("repold_", StringComparison.Ordinal))
            {
                return old;
            }

            if (old.Type == JTokenType.Object && sent.Type == JTokenType.Object)
            {
                var oldObject = (JObject)old;
                var sentObject = (JObject)sent;
                var result = new JObject();
                foreach (string name in oldObject.Properties().Select(p => p.Name).Union(sentObject.Properties().Select(p => p.Name)))
                {
                    result[name] = merge(oldObject[name], sentObject[name], name);
                }
                return result;
            }

            if (old.Type == JTokenType.Array && sent.Type == JTokenType.Array)
            {
                var oldArray = (JArray)old;
                var sentArray = (JArray)sent;
                if (key.StartsWith("set_", StringComparison.Ordinal))
                {
                    var union = new JArray();
                    foreach (JToken item in oldArray.Concat(sentArray))
                    {
                        if (!union.Any(u => JToken.DeepEquals(u, item)))
                        {
                            union.Add(item);
                        }
                    }
                    return union;
                }
                if ((key.StartsWith("acc_", StringComparison.Ordinal) || key.StartsWith("repmax_", StringComparison.Ordinal))
                    && oldArray.Concat(sentArray).All(isNumber))
                {
                    var larger = new JArray();
                    for (int i = 0; i < Math.Max(oldArray.Count, sentArray.Count); i++)
                    {
                        larger.Add(i >= oldArray.Count ? sentArray[i] : i >= sentArray.Count ? oldArray[i] : max(oldArray[i], sentArray[i]));
                    }
                    return larger;
                }
                return sent;
            }

            if (isNumber(old) && isNumber(sent))
            {
                return max(old, sent);
            }
            if (old.Type == JTokenType.Boolean && sent.Type == JTokenType.Boolean)
            {
                return (bool)old || (bool)sent;
            }
            return sent;
        }

        private static bool isNumber(JToken token)
        {
            return token.Type == JTokenType.Integer || token.Type == JTokenType.Float;
        }

        private static JToken max(JToken first, JToken second)
        {
            return (double)second > (double)first ? second : first;
        }
    }
}
