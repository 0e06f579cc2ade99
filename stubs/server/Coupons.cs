// Stand-in for the game's coupon server (coupon?id=), written for this project's build.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace StandIn.Server
{
    /// <summary>
    /// Answers coupons from the table shipped with the stand-in (coupons.json). A coupon is granted
    /// once per device when the request names the device, otherwise once in all; a used or unknown
    /// id is refused with a non-zero status, which Coupon.AddData reads as expired.
    /// </summary>
    internal sealed class Coupons
    {
        private const int STATUS_OK = 0;
        private const int STATUS_USED = 1;
        private const int STATUS_UNKNOWN = 2;

        private readonly JObject table;
        private readonly HashSet<string> used = new HashSet<string>();

        public Coupons()
        {
            using (Stream stream = typeof(Coupons).Assembly.GetManifestResourceStream("coupons.json"))
            using (var reader = new StreamReader(stream))
            {
                table = JObject.Parse(reader.ReadToEnd());
            }
        }

        public JObject Redeem(string id, string deviceId)
        {
            JToken rewards = table[id];
            if (rewards == null)
            {
                return refusal(STATUS_UNKNOWN, "Unknown coupon");
            }

            string useKey = deviceId + "\n" + id;
            if (!used.Add(useKey))
            {
                return refusal(STATUS_USED, "Coupon already used");
            }

            return new JObject { { "status", STATUS_OK }, { "coupon", rewards.DeepClone() } };
        }

        private static JObject refusal(int status, string message)
        {
            return new JObject { { "status", status }, { "coupon", new JObject() }, { "message", message } };
        }
    }
}
