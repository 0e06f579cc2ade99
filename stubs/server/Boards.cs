// Stand-in for the game's leaderboard servers (planet boards, the daily tournament, the Halloween board), written for this project's build.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandIn.Server
{
    /// <summary>
    /// Ranks the results sent to each board (best result per id) and answers the top entries, the
    /// requester's place and the entries beside it. As the game shows them, "position_down" is the
    /// place above the requester (place - 1) and "position_up" the place below (place + 1).
    /// </summary>
    internal sealed class Boards
    {
        public const int TOP_COUNT = 10;

        private sealed class Entry
        {
            public string Id;
            public string Name;
            public int Result;
            public bool Finished;
            public double Time;
            public string Rover;
            public long Order;
        }

        private sealed class Board
        {
            private readonly Comparison<Entry> better;
            private readonly Dictionary<string, Entry> best = new Dictionary<string, Entry>();

            public Board(Comparison<Entry> better)
            {
                this.better = better;
            }

            public void Add(Entry entry)
            {
                Entry current;
                if (!best.TryGetValue(entry.Id, out current) || better(entry, current) < 0)
                {
                    best[entry.Id] = entry;
                }
            }

            /// <summary>
            /// Best first; equal results keep the order they were sent in.
            /// </summary>
            public List<Entry> Ranked()
            {
                var ranked = best.Values.ToList();
                ranked.Sort((a, b) =>
                {
                    int order = better(a, b);
                    return order != 0 ? order : a.Order.CompareTo(b.Order);
                });
                return ranked;
            }
        }

        private readonly int? seedSetting;
        private readonly Dictionary<int, Board> planets = new Dictionary<int, Board>();
        private readonly Dictionary<DateTime, Board> tournaments = new Dictionary<DateTime, Board>();
        private readonly Board halloween = new Board(byResult);
        private long order;

        /// <param name="seedSetting">The tournament seed; when null it is taken from the day.</param>
        public Boards(int? seedSetting)
        {
            this.seedSetting = seedSetting;
        }

        #region planet boards
        public JObject AddPlanetResult(Dictionary<string, string> fields)
        {
            int planetId = int.Parse(fields["planet_id"], CultureInfo.InvariantCulture);
            Board board;
            if (!planets.TryGetValue(planetId, out board))
            {
                board = new Board(byFinishThenTime);
                planets[planetId] = board;
            }

            board.Add(new Entry
            {
                Id = fields["gc_id"],
                Name = fields["name"],
                Result = int.Parse(fields["result_m"], CultureInfo.InvariantCulture),
                Finished = fields["use_time"] == "1",
                Time = double.Parse(fields["result_t"], CultureInfo.InvariantCulture),
                Rover = fieldOrEmpty(fields, "rover"),
                Order = ++order
            });
            return new JObject { { "status", 0 } };
        }

        public JObject PlanetBoard(string planetIdText, string requesterId)
        {
            int planetId = int.Parse(planetIdText, CultureInfo.InvariantCulture);
            Board board;
            List<Entry> ranked = planets.TryGetValue(planetId, out board) ? board.Ranked() : new List<Entry>();

            JObject reply = boardReply(ranked, requesterId, planetEntry);
            if (ranked.Count > 0)
            {
                reply["winner"] = withRover(planetEntry(ranked[0]), ranked[0]);
            }
            return reply;
        }

        /// <summary>
        /// A finished run (with a time) beats any unfinished one; finished runs rank by shorter
        /// time, unfinished ones by longer distance.
        /// </summary>
        private static int byFinishThenTime(Entry a, Entry b)
        {
            if (a.Finished != b.Finished)
            {
                return a.Finished ? -1 : 1;
            }
            return a.Finished ? a.Time.CompareTo(b.Time) : b.Result.CompareTo(a.Result);
        }

        private static JObject planetEntry(Entry entry)
        {
            return new JObject
            {
                { "name", entry.Name },
                { "result", entry.Result },
                { "result_t", entry.Finished ? entry.Time : -1 },
                { "result_m", entry.Result }
            };
        }
        #endregion

        #region tournament
        public JObject AddTournamentResult(Dictionary<string, string> fields)
        {
            tournament(DateTime.UtcNow.Date).Add(new Entry
            {
                Id = fields["gc_id"],
                Name = fields["name"],
                Result = int.Parse(fields["result"], CultureInfo.InvariantCulture),
                Rover = fieldOrEmpty(fields, "rover"),
                Order = ++order
            });
            return new JObject { { "status", 0 } };
        }

        /// <summary>
        /// Today's board (UTC); the tournament ends at the end of the current UTC day, and
        /// yesterday's best becomes the yesterday winner.
        /// </summary>
        public JObject TournamentBoard(string requesterId)
        {
            DateTime now = DateTime.UtcNow;
            DateTime today = now.Date;

            JObject reply = boardReply(tournament(today).Ranked(), requesterId, resultEntry);
            reply["current_time"] = unixSeconds(now);
            reply["end_tournament_time"] = unixSeconds(today.AddDays(1));
            reply["tournament_seed"] = seedSetting ?? (today.Year * 10000 + today.Month * 100 + today.Day);

            List<Entry> yesterday = tournament(today.AddDays(-1)).Ranked();
            if (yesterday.Count > 0)
            {
                reply["yesterday_winner"] = withRover(resultEntry(yesterday[0]), yesterday[0]);
            }
            return reply;
        }

        private Board tournament(DateTime day)
        {
            Board board;
            if (!tournaments.TryGetValue(day, out board))
            {
                board = new Board(byResult);
                tournaments[day] = board;
            }
            return board;
        }
        #endregion

        #region halloween
        public JObject AddHalloweenResult(Dictionary<string, string> fields)
        {
            halloween.Add(new Entry
            {
                Id = fields["gc_id"],
                Name = fields["name"],
                Result = int.Parse(fields["result"], CultureInfo.InvariantCulture),
                Order = ++order
            });
            return new JObject { { "status", 0 } };
        }

        public JObject HalloweenBoard(string requesterId)
        {
            return boardReply(halloween.Ranked(), requesterId, resultEntry);
        }
        #endregion

        private static int byResult(Entry a, Entry b)
        {
            return b.Result.CompareTo(a.Result);
        }

        private static JObject resultEntry(Entry entry)
        {
            return new JObject { { "name", entry.Name }, { "result", entry.Result } };
        }

        private static JObject withRover(JObject json, Entry entry)
        {
            json["gc_id"] = entry.Id;
            json["rover"] = entry.Rover;
            json["skin"] = string.Empty;
            return json;
        }

        private static JObject boardReply(List<Entry> ranked, string requesterId, Func<Entry, JObject> toJson)
        {
            var reply = new JObject { { "top", new JArray(ranked.Take(TOP_COUNT).Select(toJson)) } };

            int index = string.IsNullOrEmpty(requesterId) ? -1 : ranked.FindIndex(e => e.Id == requesterId);
            if (index >= 0)
            {
                JObject mine = toJson(ranked[index]);
                mine["position"] = index + 1;
                reply["position_my"] = mine;
                if (index > 0)
                {
                    reply["position_down"] = toJson(ranked[index - 1]);
                }
                if (index + 1 < ranked.Count)
                {
                    reply["position_up"] = toJson(ranked[index + 1]);
                }
            }
            return reply;
        }

        private static long unixSeconds(DateTime time)
        {
            return (long)(time - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        private static string fieldOrEmpty(Dictionary<string, string> fields, string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : string.Empty;
        }
    }
}
