/*
 * Json.NET shapes for tournament standings: the player's own position, name and result, the names
 * and results just above and below, and a list of leaders, with JsonProperty mapping the
 * snake_case keys.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RC
{

	public class HalloweenTournament
	{
		public class NameResult
		{
			[JsonProperty(PropertyName = "name")]
			public String Name;

			[JsonProperty(PropertyName = "result")]
			public Int32 Result;
		}

		public class PositionExt
		{
			[JsonProperty(PropertyName = "position")]
			public Int32 Position;

			[JsonProperty(PropertyName = "name")]
			public String Name;

			[JsonProperty(PropertyName = "result")]
			public Int32 Result;
		}

		[JsonProperty(PropertyName = "position_my")]
		public PositionExt Position_My;

		[JsonProperty(PropertyName = "position_up")]
		public NameResult Position_Up;

		[JsonProperty(PropertyName = "position_down")]
		public NameResult Position_Down;

		/// <summary>
		/// Starts as an empty list, so it stays empty rather than null when the "top" key is
		/// absent.
		/// </summary>
		[JsonProperty(PropertyName = "top")]
		public List<NameResult> Leaders = new List<NameResult>();
	}

}
