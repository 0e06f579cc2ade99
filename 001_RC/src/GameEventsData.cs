using System;
using System.Collections.Generic;
using RC.DataItem;

/// <summary>
/// The monthly calendar of game events (discounts, double rewards). An event runs from midnight
/// of its DayActivated in the current month for its Duration, as BtnGameEventTimer counts it
/// down. No event is scheduled in this build, so none is ever active.
/// </summary>
public static class GameEventsData
{
    private static readonly List<GameEvent> scheduledEvents = new List<GameEvent>();

    public static bool SomeGameEventIsActive
    {
        get
        {
            return ActiveGameEvent != null;
        }
    }

    /// <summary>The first scheduled event running now, or null.</summary>
    public static GameEvent ActiveGameEvent
    {
        get
        {
            DateTime now = DateTime.Now;
            int daysInMonth = DateTime.DaysInMonth( now.Year, now.Month );
            foreach ( GameEvent gameEvent in scheduledEvents )
            {
                if ( gameEvent.DayActivated < 1 || gameEvent.DayActivated > daysInMonth )
                    continue;

                DateTime start = new DateTime( now.Year, now.Month, gameEvent.DayActivated, 0, 0, 0 );
                if ( now >= start && now < start.Add( gameEvent.Duration ) )
                    return gameEvent;
            }
            return null;
        }
    }
}
