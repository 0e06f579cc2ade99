/*
 * Tournament leaderboard data read by Newtonsoft.Json, adding the tournament's timing, yesterday's
 * winner and a seed from which a gravity value and its text label are derived.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace RC.DataItem {

	public class TournamentData : LeaderboardData {

		[JsonProperty(PropertyName = "current_time")]
		public long CurrentTime = 0L;
		[JsonProperty(PropertyName = "end_tournament_time")]
		public long EndTournamentTime = 0L;
		[JsonProperty(PropertyName = "yesterday_winner")]
		public LeaderboardData.PositionWithRover YesterdayWinner;
		[JsonProperty(PropertyName = "tournament_seed")]
		public int Seed = -1;

		private float gravityCache = Single.NaN;

		/// <summary>
		/// Seeds System.Random with Seed and picks band 1, 2 or 3 (3 falls to default), then a
		/// tenth-step value: band 1 gives 5.5 to 6.4, band 2 gives 8.5 to 9.4, and band 3 gives
		/// 11.5 to 12.4. The value is cached after the first read.
		/// </summary>
		public float Gravity {
			get {
				if (Single.IsNaN(gravityCache)) {
					var rand = new System.Random(Seed);

					int place = rand.Next(1, 4);
					float gravity = 0f;
					switch (place) {
					case 1:
						gravity = rand.Next(55, 65)/10.0f;
						break;
					case 2:
						gravity = rand.Next(85, 95)/10.0f;
						break;
					default:
						gravity = rand.Next(115, 125)/10.0f;
						break;
					}

					gravityCache = gravity;
				}

				return gravityCache;
			}
		}

		public string GravityForce {
			get {
				if (5.5f <= Gravity && Gravity < 6.5f) {
					return TextPresets.Get(TextPresets.LOW);
				}

				if (8.5f <= Gravity && Gravity < 9.5f) {
					return TextPresets.Get(TextPresets.NORMAL);
				}

				if (11.5f <= Gravity && Gravity < 12.5f) {
					return TextPresets.Get(TextPresets.HIGH);
				}

				return "ERROR";
			}
		}
	}
}
