/*
 * A trophy task that completes when the car's mileage reaches a target while the game is running
 * on one chosen level, listening to CarBlackBox mileage changes between ConnectToEvents and
 * DisconnectEvents.
 */
using RC.Level;

namespace RC.DataItem
{
	public class TrTskSetMeterOnPlanet : BaseTrophyTask
	{
		[UnityEngine.SerializeField]private float targetMileage;
		[UnityEngine.SerializeField]private Level.Level.LevelName levelNameForFinish;	

		public override void ConnectToEvents ()
		{
			if(connected) return;
			base.ConnectToEvents ();
			CarBlackBox.MileageChangeAction += mileageChangeReaction;
		}
		public override void DisconnectEvents ()
		{
			base.DisconnectEvents ();
			CarBlackBox.MileageChangeAction -= mileageChangeReaction;
		}
		void mileageChangeReaction(float mileage)
		{
			// The chosen level enum value is cast to int and compared with the current level's
			// numeric ID.
			if( CoreData.gameState == CoreData.GameState.gameRuning && CoreData.CurrentLevel != null && CoreData.CurrentLevel.levelID == (int)levelNameForFinish && mileage >= targetMileage )
				completeTask();
		}
	}
}
