// Stand-in for the game's servers (config, profile sync, coupons, boards, receipts, NTP) on 127.0.0.1, written for this project's build.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIn.Server
{
    /// <summary>
    /// Answers the game's HTTP requests by the last segment of their path (the engine stand-in sends
    /// every request to this address with the game's path and query), and NTP requests over UDP.
    /// All state lives in the instance that Start returns.
    /// </summary>
    public static class StandInServer
    {
        public const int DEFAULT_HTTP_PORT = 8787;
        public const int DEFAULT_NTP_PORT = 8123;

        /// <summary>
        /// ntpStart: the moment (UTC) the NTP answer starts from, running on with the clock; null answers the current time.
        /// </summary>
        public static IDisposable Start(int httpPort, int ntpPort, string configPath = null, DateTime? ntpStart = null)
        {
            var instance = new Instance(httpPort, ntpPort, configPath ?? FindConfigPath(), ntpStart);
            instance.Run();
            return instance;
        }

        /// <summary>The moment SERVER_NTP_TIME names (UTC), or null when it is not set.</summary>
        public static DateTime? NtpStartSetting()
        {
            string ntpTime = Environment.GetEnvironmentVariable("SERVER_NTP_TIME");
            return string.IsNullOrEmpty(ntpTime) ? (DateTime?)null
                : DateTime.Parse(ntpTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }

        public static void Main(string[] args)
        {
            int httpPort = readPort(args, 0, "SERVER_HTTP_PORT", DEFAULT_HTTP_PORT);
            int ntpPort = readPort(args, 1, "SERVER_NTP_PORT", DEFAULT_NTP_PORT);
            string configPath = args.Length > 2 ? args[2] : Environment.GetEnvironmentVariable("SERVER_CONFIG");
            DateTime? ntpStart = NtpStartSetting();

            using (Start(httpPort, ntpPort, string.IsNullOrEmpty(configPath) ? null : configPath, ntpStart))
            {
                Console.WriteLine("server stand-in listening on http://127.0.0.1:" + httpPort + "/ and udp " + ntpPort
                    + (ntpStart.HasValue ? ", NTP time from " + ntpStart.Value.ToString("u", CultureInfo.InvariantCulture) : ""));
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <summary>
        /// 001_RC/Config/game_config.json under the nearest folder, from the current one up, that holds 001_RC.
        /// </summary>
        public static string FindConfigPath()
        {
            for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "001_RC")))
                {
                    return Path.Combine(dir.FullName, "001_RC", "Config", "game_config.json");
                }
            }
            return null;
        }

        /// <summary>
        /// The wire encoding that RC.Crypt.CryptUtils.DecryptString reads: the game's own CryptStream in Crypt mode.
        /// </summary>
        private static byte[] encodeConfig(byte[] plain)
        {
            var encoded = new MemoryStream();
            new RC.Crypt.CryptStream(encoded, RC.Crypt.CryptMode.Crypt, RC.CoreDataConfigLoader.DEFAULT_XOR_KEY).Write(plain, 0, plain.Length);
            return encoded.ToArray();
        }

        private static int readPort(string[] args, int index, string variable, int fallback)
        {
            string text = args.Length > index ? args[index] : Environment.GetEnvironmentVariable(variable);
            int port;
            return int.TryParse(text, out port) ? port : fallback;
        }

        private sealed class Instance : IDisposable
        {
            private readonly int httpPort;
            private readonly int ntpPort;
            private readonly string configPath;
            private readonly TimeSpan ntpOffset;
            private readonly object stateLock = new object();
            private HttpListener listener;
            private UdpClient udp;
            private volatile bool stopped;

            private readonly Profiles profiles = new Profiles();
            private readonly Coupons coupons = new Coupons();
            private readonly Boards boards;
            private const int TICKER_COUNT = 10;
            private readonly List<string> storeEvents = new List<string>();

            public Instance(int httpPort, int ntpPort, string configPath, DateTime? ntpStart)
            {
                this.httpPort = httpPort;
                this.ntpPort = ntpPort;
                this.configPath = configPath;
                ntpOffset = ntpStart.HasValue ? ntpStart.Value - DateTime.UtcNow : TimeSpan.Zero;

                int seed;
                boards = new Boards(int.TryParse(Environment.GetEnvironmentVariable("SERVER_TOURNAMENT_SEED"), out seed) ? (int?)seed : null);
            }

            public void Run()
            {
                listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
                listener.Start();

                udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, ntpPort));

                new Thread(httpLoop) { IsBackground = true, Name = "server stand-in http" }.Start();
                new Thread(ntpLoop) { IsBackground = true, Name = "server stand-in ntp" }.Start();
            }

            public void Dispose()
            {
                stopped = true;
                try { listener.Close(); } catch (Exception) { }
                try { udp.Close(); } catch (Exception) { }
            }

            #region http
            private void httpLoop()
            {
                while (!stopped)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        if (stopped)
                        {
                            return;
                        }
                        continue;
                    }
                    ThreadPool.QueueUserWorkItem(_ => handle(context));
                }
            }

            private void handle(HttpListenerContext context)
            {
                var response = context.Response;
                try
                {
                    var request = context.Request;
                    string body;
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }

                    var fields = Form.Parse(request.Url.Query.TrimStart('?'));
                    foreach (var pair in Form.Parse(body))
                    {
                        fields[pair.Key] = pair.Value;
                    }

                    string[] segments = request.Url.AbsolutePath.Trim('/').Split('/');
                    string route = segments[segments.Length - 1];

                    Reply reply;
                    lock (stateLock)
                    {
                        reply = answer(route, fields);
                    }

                    response.StatusCode = reply.Status;
                    response.ContentType = reply.ContentType;
                    response.ContentLength64 = reply.Body.Length;
                    response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                }
                catch (Exception e)
                {
                    try
                    {
                        byte[] text = Encoding.UTF8.GetBytes(e.Message);
                        bool badRequest = e is KeyNotFoundException || e is FormatException || e is JsonException;
                        response.StatusCode = badRequest ? 400 : 500;
                        response.ContentType = "text/plain; charset=utf-8";
                        response.ContentLength64 = text.Length;
                        response.OutputStream.Write(text, 0, text.Length);
                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    try { response.Close(); } catch (Exception) { }
                }
            }

            private Reply answer(string route, Dictionary<string, string> fields)
            {
                switch (route)
                {
                    case "game_config_v2.cfg":
                        return config();

                    case "profile_check":
                        return Reply.Json(profiles.Check(field(fields, "last_sync_id"), field(fields, "device_id"), field(fields, "user_id")));
                    case "profile_sync":
                        return Reply.Json(profiles.Sync(field(fields, "device_id"), field(fields, "profile")));
                    case "profile_merge":
                        return Reply.Json(profiles.Merge(field(fields, "device_id"), field(fields, "user_id"), field(fields, "profile")));

                    case "coupon":
                        return Reply.Json(coupons.Redeem(field(fields, "id"), field(fields, "device_id")));

                    case "planet_board_result":
                        return Reply.Json(boards.AddPlanetResult(fields));
                    case "planet_board":
                        return Reply.Json(boards.PlanetBoard(field(fields, "planet_id"), field(fields, "gc_id")));
                    case "tournament_result":
                        return Reply.Json(boards.AddTournamentResult(fields));
                    case "tournament":
                        return Reply.Json(boards.TournamentBoard(field(fields, "gc_id")));
                    case "halloween_event_result":
                        return Reply.Json(boards.AddHalloweenResult(fields));
                    case "halloween_event":
                        return Reply.Json(boards.HalloweenBoard(field(fields, "gc_id")));

                    case "jackpot":
                        return Reply.Json(storeEvent(field(fields, "name") + " hit the jackpot"));
                    case "bigfoot":
                        return Reply.Json(storeEvent(field(fields, "name") + " found Bigfoot"));
                    case "ticker_json":
                        return Reply.Json(new JObject { { "ticker", string.Join("   ", storeEvents) } });

                    // The receipt verification (verify.example/ios, v2.verification.example/rc)
                    // refuses every receipt: status 21003, "the receipt could not be authenticated".
                    case "ios":
                    case "rc":
                        return Reply.Json(new JObject { { "status", 21003 } });

                    default:
                        return Reply.Text(404, "unknown path");
                }
            }

            /// <summary>
            /// The shipped config, read afresh for each request; a config without "hash" gets the
            /// MD5 of the file's bytes, so an unchanged file keeps its hash.
            /// </summary>
            private Reply config()
            {
                if (configPath == null || !File.Exists(configPath))
                {
                    return Reply.Text(404, "no game config at " + configPath);
                }

                byte[] fileBytes = File.ReadAllBytes(configPath);
                var json = JObject.Parse(Encoding.UTF8.GetString(fileBytes));
                if (json["hash"] == null)
                {
                    using (var md5 = System.Security.Cryptography.MD5.Create())
                    {
                        json["hash"] = BitConverter.ToString(md5.ComputeHash(fileBytes)).Replace("-", "").ToLowerInvariant();
                    }
                }

                byte[] plain = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
                return new Reply(200, "application/octet-stream", encodeConfig(plain));
            }

            /// <summary>
            /// The ticker shows the latest jackpot and bigfoot events, oldest first.
            /// </summary>
            private JObject storeEvent(string text)
            {
                storeEvents.Add(text);
                if (storeEvents.Count > TICKER_COUNT)
                {
                    storeEvents.RemoveAt(0);
                }
                return new JObject { { "status", 0 } };
            }

            private static string field(Dictionary<string, string> fields, string name)
            {
                string value;
                return fields.TryGetValue(name, out value) ? value : string.Empty;
            }
            #endregion

            #region ntp
            private static readonly DateTime ntpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            /// <summary>
            /// Answers each 48-byte client request with a 48-byte server reply whose receive and
            /// transmit timestamps are the current time, moved by the offset of the start moment.
            /// </summary>
            private void ntpLoop()
            {
                while (!stopped)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] request;
                    try
                    {
                        request = udp.Receive(ref from);
                    }
                    catch (Exception)
                    {
                        if (stopped)
                        {
                            return;
                        }
                        continue;
                    }

                    // Neither the mode nor the version bits of the request are read, so any
                    // datagram of 48 bytes or more gets a version 3 server reply. A standard NTP
                    // server answers only client-mode requests and copies the client's version 3
                    // or 4 into its reply.
                    if (request.Length < 48)
                    {
                        continue;
                    }

                    var reply = new byte[48];
                    reply[0] = 0x1C; // LI 0, version 3, mode 4 (server)
                    reply[1] = 1;    // stratum 1
                    reply[2] = request[2];
                    reply[3] = 0xEC; // precision about a microsecond
                    Encoding.ASCII.GetBytes("LOCL", 0, 4, reply, 12);
                    Array.Copy(request, 40, reply, 24, 8); // originate = the client's transmit time
                    DateTime now = DateTime.UtcNow + ntpOffset;
                    // This first timestamp is the reference time. A standard NTP server sets it to
                    // when its clock was last set, but here it is the same shifted now as the
                    // receive time.
                    writeTimestamp(reply, 16, now);
                    writeTimestamp(reply, 32, now);
                    writeTimestamp(reply, 40, DateTime.UtcNow + ntpOffset);

                    try
                    {
                        udp.Send(reply, reply.Length, from);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            private static void writeTimestamp(byte[] buffer, int offset, DateTime time)
            {
                long ticks = (time - ntpEpoch).Ticks;
                ulong seconds = (ulong)(ticks / TimeSpan.TicksPerSecond);
                ulong fraction = (ulong)(ticks % TimeSpan.TicksPerSecond) * 0x100000000UL / TimeSpan.TicksPerSecond;
                ulong value = (seconds << 32) | (fraction & 0xFFFFFFFFUL);
                for (int i = 0; i < 8; i++)
                {
                    buffer[offset + i] = (byte)(value >> (56 - 8 * i));
                }
            }
            #endregion
        }

        private sealed class Reply
        {
            public readonly int Status;
            public readonly string ContentType;
            public readonly byte[] Body;

            public Reply(int status, string contentType, byte[] body)
            {
                Status = status;
                ContentType = contentType;
                Body = body;
            }

            public static Reply Json(JToken json)
            {
                return new Reply(200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(json.ToString(Formatting.None)));
            }

            public static Reply Text(int status, string text)
            {
                return new Reply(status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
            }
        }
    }

    /// <summary>
    /// application/x-www-form-urlencoded (and query string) fields.
    /// </summary>
    internal static class Form
    {
        public static Dictionary<string, string> Parse(string text)
        {
            var fields = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(text))
            {
                return fields;
            }

            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int equals = pair.IndexOf('=');
                string name = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                fields[decode(name)] = decode(value);
            }
            return fields;
        }

        private static string decode(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }
    }
}
