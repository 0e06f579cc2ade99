/*
 * Maps page ids and their names to the Page components in the scene. OnEnable registers each
 * inspector field under its id and writes the id back into the Page, which is how Page.PageId gets
 * set. Both Get overloads use Instance, which is found in the scene if needed, and return null for
 * a key that was never registered.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RC2
{
	[AddComponentMenu("RC2/Pages")]
	public class Pages : MonoBehaviour
	{
		private static Pages _instance;

		public enum Id
		{
			None,
			MainMenu,
			/// <summary>
			/// Setting this to 3 makes the later ids continue at 4, 5 and so on. The value 2 has no
			/// name.
			/// </summary>
			TiersOfChallengesMenu = 3,
			TournamentsType,
			TournamentsLauncher,
			TrophyMenu,
			Settings,
			MiniGamesRoulette,
			XmasEvent,
			XmasCollection,
			MiniGamesLottery,
			MiniGamesLotteryCollection,
			PlanetLeaderboard
		}

		private Dictionary<Id, Page> idToPage = new Dictionary<Id, Page>();
		private Dictionary<string, Page> nameToPage = new Dictionary<string, Page>();


		[SerializeField]
		public Page MainMenu;

		[SerializeField]
		public Page PlayMenu;

		[SerializeField]
		public Page TiersOfChallengesMenu;

		[SerializeField]
		public Page TournamentsType;

		[SerializeField]
		public Page TournamentsLauncher;
		
		[SerializeField]
		public Page TrophyMenu;

		[SerializeField]
		public Page Settings;
		
		[SerializeField]
		public Page MiniGamesRoulette;

		[SerializeField]
		public Page XmasEvent;

		[SerializeField]
		public Page XmasCollection;

		[SerializeField]
		public Page Lottery;

		[SerializeField]
		public Page LotteryCollection;

		[SerializeField]
		public Page PlanetLeaderboard;

		
		public static Pages Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<Pages>();
				}
				return _instance;
			}
		}

		private void OnEnable()
		{
			// Dictionary.Add throws for a key already present, so each id and name can be
			// registered only once in these dictionaries.
			add(Id.MainMenu, MainMenu);
			add(Id.TiersOfChallengesMenu, TiersOfChallengesMenu);
			add(Id.TournamentsType, TournamentsType);
			add(Id.TournamentsLauncher, TournamentsLauncher);
			add(Id.TrophyMenu, TrophyMenu);
			add(Id.Settings, Settings);
			add(Id.MiniGamesRoulette, MiniGamesRoulette);
			add(Id.XmasEvent, XmasEvent);
			add(Id.XmasCollection, XmasCollection);
			add(Id.MiniGamesLottery, Lottery);
			add(Id.MiniGamesLotteryCollection, LotteryCollection);
			add(Id.PlanetLeaderboard, PlanetLeaderboard);
		}

		public static Page Get(Id id)
		{
			Pages p = Instance;
			if (p.idToPage.ContainsKey(id))
			{
				return p.idToPage[id];
			}
			return null;
		}

		public static Page Get(string name)
		{
			Pages p = Instance;
			if (p.nameToPage.ContainsKey(name))
			{
				return p.nameToPage[name];
			}
			return null;
		}

		private void add(Id id, Page page)
		{
			idToPage.Add(id, page);
			// The name key is the enum name. For example, Lottery is found as "MiniGamesLottery".
			nameToPage.Add(id.ToString(), page);
			// This is the only place that sets PageId.
			page.PageId = id;
		}
	}
}
