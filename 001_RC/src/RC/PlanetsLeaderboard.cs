/*
 * Drives a planet leaderboard page through a small state machine held in Status. Entering Wait
 * subscribes to SyncManager's load events and requests board data for the static levelName. A load
 * result then moves the page to Available, which fills and shows the rows, or to Unavailable,
 * which shows the unavailable screen. From Available the play button leads to TryPlay, which goes
 * straight on to Play and switches to the game scene for that level. Reactivating the application
 * or a Game Center connection retries from Unavailable, and updateInfo fills up to three leader
 * rows plus up to three rows around the user's own rank.
 */
using System;
using UnityEngine;
using RC.DataItem;
using RC.UI;
using RC2;

namespace RC{
	class PlanetsLeaderboard : MonoBehaviour{

		/// <summary>
		/// Number of top rows shown; createLines allocates this many rows plus three more for the
		/// ranks around the user.
		/// </summary>
		const int DEFAULT_COUNT_OF_LEADERS = 3;

		[SerializeField] Page page;

		[SerializeField] tk2dTextMesh planetName;
		[SerializeField] LeaderboardLine competitorInfo;
        [SerializeField] ViewOfRover rover;

		[SerializeField] float spaceBetweenLines;
		/// <summary>
		/// Width in world units shared by the first-place name and result; updateFirstPlace
		/// shortens the name when both together exceed it, and OnDrawGizmos marks its two edges.
		/// </summary>
		[SerializeField] float firstPlaceLineWidth = 6;

		[SerializeField] tk2dTextMesh firstPlaceNameText;
		[SerializeField] tk2dTextMesh firstPlaceResultText;

		[SerializeField] tk2dSprite planetBackground;

		[SerializeField] tk2dTextMesh notInTopText;
		[SerializeField] tk2dTextMesh getBetterResultText;

		[SerializeField] SimpleBtn playButton;
		[SerializeField] tk2dTextMesh pleasWaitText;

		[SerializeField] tk2dSlicedSprite fadeUnavalibleSlicedSprite;
		[SerializeField] tk2dSlicedSprite mdlfadeUnavalibleSlicedSprite;

		static PlanetsLeaderboard _instance = null;
		public static PlanetsLeaderboard Instance{
			get { return RC2Utill.GetInstance(ref _instance); }
		}

		/// <summary>
		/// Invoked on entering Available and Unavailable respectively; they start as empty
		/// delegates so they can be called without a null check.
		/// </summary>
		public Action OnAvailable = () => {};
		public Action OnUnavailable = () => {};

		/// <summary>
		/// Six rows once createLines has run: indices below countOfLeaders hold top ranks, and the
		/// rest up to countOfUsedLines hold the user's neighbourhood.
		/// </summary>
		LeaderboardLine[] lines;
		int countOfLeaders;
		int countOfUsedLines;

		/// <summary>
		/// Static, so the chosen level is shared by every instance and read by OnEnable and by
		/// every board lookup.
		/// </summary>
		static Level.Level.LevelName levelName; 

		public enum TournamentsStatus{
			Start,
			Wait,
			Unavailable,
			Available,
			TryPlay,
			Play,
		}

		TournamentsStatus statusCache = TournamentsStatus.Start;
		public TournamentsStatus Status{
			get{
				return statusCache;
			}
			// Leaving Wait or TryPlay first removes that state's SyncManager handlers, so a late
			// load event can't act on an old state. Only the transitions listed below run their UI
			// changes and entry actions; any other transition logs a warning and skips both,
			// although the new value is already stored by then.
			private set{
				// Setting the same value does nothing, which is why FillLeaderboard sends the
				// request itself while already in Wait.
				if (statusCache == value)
					return;
			
				switch(statusCache){
				case TournamentsStatus.Wait:
					SyncManager.PlanetLeaderboardDataLoaded -= WaitAction;
					SyncManager.PlanetLeaderboardLoadFailed -= WaitFailedAction;
					break;
				case TournamentsStatus.TryPlay:
					SyncManager.PlanetLeaderboardDataLoaded -= TryPlayAction;
					SyncManager.PlanetLeaderboardLoadFailed -= TryPlayFailedAction;
					break;
				}
			
				var prev = statusCache;
				statusCache = value;

				// Unity's overloaded == is true once the component is destroyed; the state still
				// changes and the handlers are already removed, but no UI work or entry action
				// runs.
				if(this == null)
					return;

				if((prev == TournamentsStatus.Start 
					|| prev == TournamentsStatus.Unavailable
					|| prev == TournamentsStatus.Available)
					&& value == TournamentsStatus.Wait) {
					playButton.gameObject.SetActive (false);
					UnavailableScreen.Close ();
					pleasWaitText.gameObject.SetActive(true);
					hideInfo ();
				} else if ((prev == TournamentsStatus.Wait || prev == TournamentsStatus.TryPlay)
					&& value == TournamentsStatus.Unavailable) {
					if(gameObject.activeSelf)
						UnavailableScreen.Open (this);

					pleasWaitText.gameObject.SetActive(false);
					hideInfo ();
				} else if(prev == TournamentsStatus.Wait && value == TournamentsStatus.Available){
					pleasWaitText.gameObject.SetActive(false);
					playButton.gameObject.SetActive(true);
					updateInfo ();
				} else if(prev == TournamentsStatus.Available && value == TournamentsStatus.TryPlay){
					playButton.gameObject.SetActive(false);
					pleasWaitText.gameObject.SetActive(true);
				} else if (prev == TournamentsStatus.TryPlay && value == TournamentsStatus.Play) {

				} else {
					Debug.LogWarning("PlanetLeaderboard.set_Status : Not expected transition from " + prev + " to " + value);
					return;
				}

				// Entry actions run after the UI change and may set Status again from inside this
				// setter.
				switch (statusCache) {
				case TournamentsStatus.Wait:
					SyncManager.PlanetLeaderboardDataLoaded += WaitAction;
					SyncManager.PlanetLeaderboardLoadFailed += WaitFailedAction;
					// Without Game Center, Wait drops straight to Unavailable through a nested
					// set, which also unsubscribes the two handlers just added.
					if (SDK.GameCenterManager.WasInit) {
						SyncManager.GetPlanetsBoardData ((int)levelName);
					} else {
						Status = TournamentsStatus.Unavailable;
					}
					break;
				case TournamentsStatus.TryPlay:
					// TryPlay does not wait for a load: TryPlayAction sets Play at once, so one
					// play click goes Available to TryPlay to Play.
					TryPlayAction ((int)levelName);
					break;
				case TournamentsStatus.Play:
					CoreData.gameMode = CoreData.GameModes.Normal;
					SceneSwitcher.SwitchToScene (SceneSwitcher.Scene.Game, this);
					RC2.RC2Utill.SetCurrentLevelByMissionId((int)levelName, null);
					break;
				case TournamentsStatus.Available:
					OnAvailable();
					break;
				case TournamentsStatus.Unavailable:
					OnUnavailable();
					break;
				}
			}
		}

		/// <summary>
		/// Row creation is deferred to SequenceInitializer at first priority, so lines stays null
		/// until that runs.
		/// </summary>
		void Awake(){
			
			if (fadeUnavalibleSlicedSprite != null) {
				// Screen size divided by the camera zoom factor, rounded up with Ceil; the mdl
				// sprite below only takes the width.
				fadeUnavalibleSlicedSprite.dimensions = 
					new Vector2 (Mathf.Ceil (CameraConfig.ScreenWidth / CameraConfig.CameraZoomFactor), 
						Mathf.Ceil (CameraConfig.ScreenHeight / CameraConfig.CameraZoomFactor));
			}
			if (mdlfadeUnavalibleSlicedSprite != null) {
				mdlfadeUnavalibleSlicedSprite.dimensions =
					new Vector2 (Mathf.Ceil (CameraConfig.ScreenWidth / CameraConfig.CameraZoomFactor),
						mdlfadeUnavalibleSlicedSprite.dimensions.y);
			}

			
			notInTopText.gameObject.SetActive (false);
			getBetterResultText.gameObject.SetActive (false);

			gameObject.SetActive (false);

			_instance = this;
			page.OnComeInStart = inComeInStart;
			page.OnGoOutStart = onGoOutStart;
			SequenceInitializer.AddInitialization (SequenceInitializer.Priority.first, "PlanetsLeaderboard.Awake() creatLines", createLines);
		}

		/// <summary>
		/// Each showing refreshes the title and background for levelName and subscribes to retry
		/// and click events; loading starts only from Start or Unavailable, so an Available page
		/// keeps its rows.
		/// </summary>
		void OnEnable(){
			planetName.text = levelName.ToString ();
			planetBackground.SetSprite ("background_rover_" + levelName);

			UnavailableScreen.FillText (TextPresets.SPLASH_TOURNAMENT_NETWORK_UNAVAILABLE, TextPresets.SPLASH_LEADERBOARD_need_login);

			notInTopText.gameObject.SetActive (false);
			getBetterResultText.gameObject.SetActive (false);

			SDK.GameCenterSDK.ConnectWasSuccess += GCWasConnectedAction;

			playButton.OnButtonClick += playButtonClick;
			GlobalTimeCounter.OnApplicationActive += onApplicationActive;

			if (Status == TournamentsStatus.Start || Status == TournamentsStatus.Unavailable) {
				UpdateContent();
			}
		}

		/// <summary>
		/// Removes exactly the three subscriptions OnEnable adds, so repeated show and hide doesn't
		/// stack handlers.
		/// </summary>
		void OnDisable(){
			SDK.GameCenterSDK.ConnectWasSuccess -= GCWasConnectedAction;

			playButton.OnButtonClick -= playButtonClick;
			GlobalTimeCounter.OnApplicationActive -= onApplicationActive;
		}

		/// <summary>
		/// Draws two vertical one-unit lines, starting half a unit above the first-place result
		/// text and firstPlaceLineWidth apart, marking the width budget used by updateFirstPlace.
		/// </summary>
		void OnDrawGizmos(){
			var firstLinePosition = firstPlaceResultText.transform.position;
			firstLinePosition.y += 0.5f;
			var secondLinePosition = firstLinePosition + Vector3.down;
			Vector3 shiftLeft = Vector3.right * firstPlaceLineWidth;
			Gizmos.DrawLine(firstLinePosition, secondLinePosition);
			Gizmos.DrawLine(firstLinePosition + shiftLeft, secondLinePosition + shiftLeft);
		}
		
		public void UpdateContent(){
			Status = TournamentsStatus.Wait;
		}

		/// <summary>
		/// While already in Wait, setting Wait again would be ignored, so the request is sent
		/// directly; the Wait handlers then match on the new level id.
		/// </summary>
		public void FillLeaderboard(Level.Level.LevelName levelName){
			PlanetsLeaderboard.levelName = levelName;
			if (Status == TournamentsStatus.Wait) {
				SyncManager.GetPlanetsBoardData ((int)levelName);
			} else {
				UpdateContent ();
			}
		}

		void hideInfo(){
			foreach (var item in lines) {
				item.gameObject.SetActive(false);
			}
			firstPlaceNameText.gameObject.SetActive(false);
			firstPlaceResultText.gameObject.SetActive(false);
			rover.gameObject.SetActive(false);
		}

		/// <summary>
		/// Order matters: updateLeaders resets and sets countOfLeaders and countOfUsedLines,
		/// updateUserPlace appends after them, and the layout step reads both.
		/// </summary>
		void updateInfo(){
			updateLeaders ();
			updateUserPlace ();
			updateFirstPlace ();

			updatePositionOfUsedLines ();
		}

		void updateLeaders(){
			countOfLeaders = 0;
			countOfUsedLines = 0;
			// Returning here leaves both counts at zero, so no leader row shows and any neighbour
			// rank of 1 or more can take a row.
			if (CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Leaders == null)
				return;

			// Clears the previous highlight before the rows are refilled.
			foreach (var item in lines) {
				item.SetColor(ColorPresets.NORMAL);
			}

			// Example: 7 leaders give 3 rows, and 2 leaders give 2.
			countOfLeaders = 
				Mathf.Min (CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Leaders.Count, DEFAULT_COUNT_OF_LEADERS);

			countOfUsedLines = countOfLeaders;

			for (int j = 0; j < countOfLeaders; j++) {
				var name = CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Leaders [j].Name;
				string result = getCompetitorResult (CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Leaders [j]);
				lines [j].SetText (j + 1, name, result).gameObject.SetActive (true);
			}
		}

		/// <summary>
		/// A non-negative ResultTime is shown as stopwatch time; a negative one falls back to
		/// mileage with an "m" suffix.
		/// </summary>
		string getCompetitorResult(LeaderboardData.NameResult competitor){
			return competitor.ResultTime >= 0 ? 
				TextFormatter.FormatTimeForStopwatcher (competitor.ResultTime) :
				TextFormatter.FormatNumber(competitor.ResultMileage) + "m";
		}

		/// <summary>
		/// Appends rows for ranks userPlace - 1, userPlace and userPlace + 1 (Position_Down,
		/// Position_My, Position_Up) in that order, so ranks ascend down the list, then highlights
		/// the user's row.
		/// </summary>
		void updateUserPlace(){
			if (!SDK.GameCenterManager.WasInit) {
				return;
			}
			// Stays -1 when the user has no position, so the fallback below highlights nothing.
			int userPlace = -1;
			LeaderboardLine refLine = null;

			if (CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard.ContainsKey (levelName) 
				&& CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Position_My != null) {

				userPlace = Convert.ToInt32 (CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Position_My.Position);

				if (CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Position_Down != null) {
					var name = CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Position_Down.Name;
					string result = getCompetitorResult (CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Position_Down);

					// Example: with 3 leaders and userPlace 4, rank 3 is skipped as already shown,
					// and ranks 4 and 5 get rows.
					addBorderPosition (userPlace - 1, name, result);
				}

				{
					var name = CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Position_My.Name;
					string result = getCompetitorResult (CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Position_My);

					refLine = addBorderPosition (userPlace, name, result);
				}

				if (CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Position_Up != null) {
					var name = CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Position_Up.Name;
					string result = getCompetitorResult (CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Position_Up);

					addBorderPosition (userPlace + 1, name, result);
				}
			} else if (CoreData.AllLevel.ContainsKey((int)levelName) && CoreData.AllLevel[(int)levelName].CountOfTry > 0) {

				notInTopText.text = TextPresets.Get (TextPresets.SPLASH_LEADERBOARD_you_are_not_in_top);
				getBetterResultText.text = TextPresets.Get (TextPresets.SPLASH_LEADERBOARD_get_betterr_result);

				notInTopText.gameObject.SetActive (true);
				getBetterResultText.gameObject.SetActive (true);
				return;
			}
			// highlight userLine
			if (refLine == null) {
				if (userPlace >= 1 && userPlace <= countOfLeaders) {
					refLine = lines [userPlace - 1];
				}
			}

			if (refLine != null){
				refLine.SetColor (ColorPresets.LIGHT_GREEN);
			}
		}

		/// <summary>
		/// Shows the winner's name, result and rover only when Game Center is initialised, then
		/// fits name and result into firstPlaceLineWidth.
		/// </summary>
		void updateFirstPlace () {
			if (CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Winner == null)
				return;
			if (SDK.GameCenterManager.WasInit) {
				string name = CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Winner.Name;
				if (name != null) {
					firstPlaceNameText.gameObject.SetActive (true);
					firstPlaceNameText.text = name;

					firstPlaceResultText.gameObject.SetActive (true);
					firstPlaceResultText.text = getCompetitorResult (CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Winner);

					if(CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard [levelName].Winner.GetRoverParts () != null){
						rover.gameObject.SetActive (true);
                        rover.BuildView (CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard[levelName].Winner.GetRoverParts ());
					}

				}
			}

			// Example: width 6, result text 2.5 wide and name 4 wide leave -0.5, so an overflow of
			// 0.5 is passed with the current name. This runs on whatever text the meshes hold,
			// even when the branch above set nothing.
			var nameSize = firstPlaceLineWidth;
			nameSize -= firstPlaceResultText.GetEstimatedMeshBoundsForString (firstPlaceResultText.text).size.x;
			nameSize -= firstPlaceNameText.GetEstimatedMeshBoundsForString (firstPlaceNameText.text).size.x;

			if (nameSize < 0)
				RC2Utill.SetTextAndPastEllipsis (firstPlaceNameText, -nameSize, firstPlaceNameText.text);
		}

		/// <summary>
		/// Leader rows sit at i * spaceBetweenLines; neighbour rows are pushed one extra step,
		/// leaving a gap. Example: spacing 1, 3 leaders, 6 used rows give offsets 0, 1, 2, then 4,
		/// 5, 6.
		/// </summary>
		void updatePositionOfUsedLines(){
			int i = 0;
			for (;i < countOfLeaders; ++i){
				lines[i].SetPosition(i * spaceBetweenLines);
			}

			for (;i < countOfUsedLines; ++i){
				lines[i].SetPosition(i * spaceBetweenLines + spaceBetweenLines);
			}
		}

		/// <summary>
		/// Takes the next free row after the used ones. Ranks covered by leader rows, or a missing
		/// name, return null without using a row.
		/// </summary>
		LeaderboardLine addBorderPosition (int position, string name, string result) {
			if (position <= countOfLeaders || name == null)
				return null;

			var refLine = lines [countOfUsedLines];
			refLine.SetText (position, name, result).gameObject.SetActive (true);
			countOfUsedLines++;
			return refLine;
		}

		void createLines(){
			// Row 0 is the scene's own competitorInfo template; rows 1 to 5 are copies under the
			// same parent, all first stacked at j * spaceBetweenLines.
			lines = new LeaderboardLine[DEFAULT_COUNT_OF_LEADERS + 3];

			lines [0] = competitorInfo;
			for (int j = 1; j < lines.Length; j++)
                lines [j] = RC2Utill.CopyToSameParent (competitorInfo);
			
			for (int j = 0; j < lines.Length; j++) {
				lines [j].SetPosition (j * spaceBetweenLines);
			}

		}

		/// <summary>
		/// Load events are shared by every level, so results for another level id are ignored. The
		/// page counts as Available only when board data for levelName now exists.
		/// </summary>
		void WaitAction(int levelId) {
			if (levelId != (int)levelName)
				return;
			if (CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard.ContainsKey (levelName)) {
				Status = TournamentsStatus.Available;
			} else {
				Status = TournamentsStatus.Unavailable;
			}
		}

		void WaitFailedAction(int levelId) {
			if (levelId != (int)levelName)
				return;
			Status = TournamentsStatus.Unavailable;
		}

		/// <summary>
		/// Ignores levelId and moves straight to Play; the TryPlay entry action calls it directly.
		/// </summary>
		void TryPlayAction(int levelId){
			Status = TournamentsStatus.Play;
		}

		void TryPlayFailedAction(int levelId) {
			Status = TournamentsStatus.Unavailable;
		}

		/// <summary>
		/// Retries loading when the app becomes active with a positive stat, but only from
		/// Unavailable.
		/// </summary>
		void onApplicationActive(int stat){
			if (Status == TournamentsStatus.Unavailable && stat > 0) {
				Status = TournamentsStatus.Wait;
			}
		}

		/// <summary>
		/// Retries from Unavailable once Game Center reports a connection and is initialised.
		/// </summary>
		void GCWasConnectedAction() {
			if (Status == TournamentsStatus.Unavailable && SDK.GameCenterManager.WasInit) {
				Status = TournamentsStatus.Wait;
			}
		}

		void playButtonClick(object obj){
			Status = TournamentsStatus.TryPlay;
		}

		/// <summary>
		/// On page entry the bar is hidden and the KTplay button is shown for this page.
		/// </summary>
		void inComeInStart(){
			BarController.Instance.gameObject.SetActive (false);

			KTplayButtonController.Show (this);
		}
	
		/// <summary>
		/// Leaving the page closes any unavailable screen that Status may have opened.
		/// </summary>
		void onGoOutStart(){
			UnavailableScreen.Close ();
		}
	}
}
