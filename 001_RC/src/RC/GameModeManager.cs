/*
 * Holds scene references for the construction zone and the in-game UI, including object groups
 * tied to each challenge kind. Awake copies the eight inspector arrays into one jagged array
 * indexed by the OBJECT_FOR_ constants. SwitchObjectsTo then turns every grouped object off and
 * turns on just the chosen group. It relies on Awake having run first.
 */
using System;
using static RC.CoreData;
using RC.RoverPart;
using RC.DataItem;
using DG.Tweening;
using RC.UI;
using RC.Currency;

namespace RC
{
	/// <summary>
	/// This class will manage Model of data and View of data in zone of constructor and in zones of game process.
	/// </summary>
	public class GameModeManager : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// Indexes into objectsToHide. They must stay within 0 to 7 to match the array of 8 built
		/// in Awake and the order it is filled in.
		/// </summary>
		public const int OBJECT_FOR_TURN_OFF = 0;
		public const int OBJECT_FOR_SPECIAL_EVENT = 1;
		public const int OBJECT_FOR_TOURNAMENT = 2;
		public const int OBJECT_FOR_DAILY = 3;
		public const int OBJECT_FOR_COMETS = 4;
		public const int OBJECT_FOR_ASTEROIDS = 5;
		public const int OBJECT_FOR_GTOURNAMENT_ROVER = 6;
		public const int OBJECT_FOR_GTOURNAMENT_PARTS = 7;

		public UnityEngine.GameObject RoverDataModel;
		public UnityEngine.GameObject BuildAreaUIView;
		public UIProgressBar RoverMassIndicator;

		public ChallengeMissionStruct ChallengeMission;
		public MessageBooble NewRecordMessageBooble;
		public MessageBooble ContructorMessageBooble;

		[Serializable()]
		public struct ChallengeMissionStruct
		{
			public UnityEngine.GameObject[] ObjectForTurnOff;
			public UnityEngine.GameObject[] ObjectForSpecialEvent;
			public UnityEngine.GameObject[] ObjectForTournament;
			public UnityEngine.GameObject[] ObjectForDaily;
			public UnityEngine.GameObject[] ObjectForComets;
			public UnityEngine.GameObject[] ObjectForAsteroids;
			public UnityEngine.GameObject[] ObjectForGTournamentRover;
			public UnityEngine.GameObject[] ObjectForGTournamentParts;
			public ShadowTextMesh RewardMesh;
			public tk2dBaseSprite RewardIcon;
			public ShadowTextMesh TaskMesh;
			public ShadowTextMesh DayMesh;
			public UnityEngine.BoxCollider LockConstructZoneCollider;
			public LivesBar LivesBarOfUICarControls;
			public LivesBar LivesBarOfUIElement;
		}

		private UnityEngine.GameObject[][] objectsToHide;

		private void Awake()
		{
			objectsToHide = new UnityEngine.GameObject[8][];
			objectsToHide[OBJECT_FOR_TURN_OFF] = ChallengeMission.ObjectForTurnOff;
			objectsToHide[OBJECT_FOR_SPECIAL_EVENT] = ChallengeMission.ObjectForSpecialEvent;
			objectsToHide[OBJECT_FOR_TOURNAMENT] = ChallengeMission.ObjectForTournament;
			objectsToHide[OBJECT_FOR_DAILY] = ChallengeMission.ObjectForDaily;
			objectsToHide[OBJECT_FOR_COMETS] = ChallengeMission.ObjectForComets;
			objectsToHide[OBJECT_FOR_ASTEROIDS] = ChallengeMission.ObjectForAsteroids;
			objectsToHide[OBJECT_FOR_GTOURNAMENT_ROVER] = ChallengeMission.ObjectForGTournamentRover;
			objectsToHide[OBJECT_FOR_GTOURNAMENT_PARTS] = ChallengeMission.ObjectForGTournamentParts;
		}

		/// <summary>
		/// Example: SwitchObjectsTo(OBJECT_FOR_DAILY) deactivates all eight groups, then activates
		/// ObjectForDaily. An object in several groups ends active if the chosen group holds it. An
		/// index outside 0 to 7 throws after everything is already hidden.
		/// </summary>
		public void SwitchObjectsTo(int objectForSomething)
		{
			foreach (UnityEngine.GameObject[] arrayObject in objectsToHide)
			{
				foreach (UnityEngine.GameObject gameObjectsSwitchOff in arrayObject)
				{
					gameObjectsSwitchOff.SetActive(false);
				}
			}
			foreach (UnityEngine.GameObject gameObjectSwitchOn in objectsToHide[objectForSomething])
			{
				gameObjectSwitchOn.SetActive(true);
			}
		}
	}
}
