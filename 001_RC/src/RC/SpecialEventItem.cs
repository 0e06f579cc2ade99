using System;
using RC.DataItem;

namespace RC
{
    /// <summary>
    /// A dated special event (e.g. Xmas2016): its period, the loot collected during it and the
    /// gift it gives. CoreData.FindSpecialEvent tells it, by the network time, whether it is
    /// active, not started, just ended or long over.
    /// </summary>
    public class SpecialEventItem
    {
        public string EventName;
        /// <summary>Sprite id of the event's icon.</summary>
        public int IconID;
        public DateTime StartTime;
        public DateTime EndTime;
        /// <summary>The loot collected in the event's levels; null when it has none.</summary>
        public SpecialLoot Loot;
        /// <summary>The gift the event gives (SplashGiveGift).</summary>
        public Gift EventGift = new Gift();
        /// <summary>Localisation key of the text shown with the gift.</summary>
        public string CongratulationsText = string.Empty;

        /// <summary>Called with this event and whether it was active on the previous run.</summary>
        public Action<SpecialEventItem, bool> OnEventIsActive;
        /// <summary>Called once the event's period is over, with whether it was active on the previous run.</summary>
        public Action<SpecialEventItem, bool> OnEventJustEnded;
        /// <summary>Called when the event's timer button is clicked; null when the event has no button.</summary>
        public Action<SpecialEventItem> OnSpecialEventTimerButtonClick;

        private bool isActive;

        /// <summary>True while the event is running (set by EventIsActive).</summary>
        public bool IsActive
        {
            get
            {
                return isActive;
            }
        }

        public void EventIsActive( bool wasActive )
        {
            isActive = true;
            if ( OnEventIsActive != null )
                OnEventIsActive( this, wasActive );
        }

        public void EventIsNotEvenStarted()
        {
            isActive = false;
        }

        public void EventHasAlreadyPassed()
        {
            isActive = false;
        }

        /// <summary>The period is over: the event is recorded as completed for good.</summary>
        public void EventJustEnded( bool wasActive )
        {
            isActive = false;
            if ( OnEventJustEnded != null )
                OnEventJustEnded( this, wasActive );
            CoreDataSaver.SetCompletedEvent( EventName );
        }
    }
}
