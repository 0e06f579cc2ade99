/*
 * A trophy task that completes once the car's speed reaches TargetSpeed during a running game,
 * checked on every speed change signalled by CarBlackBox.
 */
namespace RC.DataItem
{
	public class TrTskSetSpeed : BaseTrophyTask
	{
		[UnityEngine.SerializeField]private float TargetSpeed;

		public override void ConnectToEvents ()
		{
			if(connected) return;
			base.ConnectToEvents ();	
			CarBlackBox.speedWasChanged+=speedWasChangedReaction;
		}
		public override void DisconnectEvents ()
		{
			if(!connected) return;
			base.DisconnectEvents ();
			CarBlackBox.speedWasChanged-=speedWasChangedReaction;
		}
		void speedWasChangedReaction()
		{
			if(CoreData.gameState==CoreData.GameState.gameRuning)
			{
				// The event carries no value, so the current speed is read from CarBlackBox.
				if(CarBlackBox.speed>=TargetSpeed){ completeTask(); }
			}
		}
	}
}
