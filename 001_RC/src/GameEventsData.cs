using System;
using System.Collections.Generic;
using RC;
using RC.DataItem;
using RC.UI;

/// <summary>
/// The monthly calendar of game events (discounts, double rewards). An event runs from midnight
/// of its DayActivated in the current month for its Duration, as BtnGameEventTimer counts it
/// down. The events follow each other from the 1st, the last to the end of the month, so one runs
/// on any day; none starts after the 28th, which every month has.
/// </summary>
public static class GameEventsData
{
    /// <summary>
    /// One event for each effect the game applies, with the description of TextPresets' events
    /// and its banner, numbered in the calendar's order.
    /// </summary>
    private static readonly List<GameEvent> scheduledEvents = new List<GameEvent>
    {
        new GameEvent(1, TimeSpan.FromDays(3), TextPresets.EVENT_DOUBLE_COINS_ADS, 0, GameEvent.EventType.DoubleCount, GameEvent.EventTarget.Ad),
        new GameEvent(4, TimeSpan.FromDays(3), TextPresets.EVENT_DOUBLE_SKULLFRAME_BONUS, 1, GameEvent.EventType.DoubleCount, GameEvent.EventTarget.LevelEnd, CoreDataShop.PartType.box_skul),
        new GameEvent(7, TimeSpan.FromDays(3), TextPresets.EVENT_DISCOUNT25_WHEELS, 2, GameEvent.EventType.Discount25, GameEvent.EventTarget.PlaneCategory, PlaneGetEquipment.PlaneCategory.wheels),
        new GameEvent(10, TimeSpan.FromDays(3), TextPresets.EVENT_DOUBLE_ROULETTE, 3, GameEvent.EventType.DoubleCount, GameEvent.EventTarget.Roulette),
        new GameEvent(13, TimeSpan.FromDays(3), TextPresets.EVENT_DISCOUNT25_CLOTH, 4, GameEvent.EventType.Discount25, GameEvent.EventTarget.PlaneCategory, PlaneGetEquipment.PlaneCategory.clothes),
        new GameEvent(16, TimeSpan.FromDays(3), TextPresets.EVENT_DISCOUNT25_FRAME, 5, GameEvent.EventType.Discount25, GameEvent.EventTarget.PlaneCategory, PlaneGetEquipment.PlaneCategory.frames),
        new GameEvent(19, TimeSpan.FromDays(2), TextPresets.EVENT_DOUBLE_CHALLENGE_BONUS, 6, GameEvent.EventType.DoubleCount, GameEvent.EventTarget.Daily),
        new GameEvent(21, TimeSpan.FromDays(2), TextPresets.EVENT_DISCOUNT25_UTILITY_PARTS, 7, GameEvent.EventType.Discount25, GameEvent.EventTarget.PlaneCategory, PlaneGetEquipment.PlaneCategory.utils),
        new GameEvent(23, TimeSpan.FromDays(2), TextPresets.EVENT_DOUBLE_COINS_ON_LEVEL, 8, GameEvent.EventType.DoubleCount, GameEvent.EventTarget.Loots),
        new GameEvent(25, TimeSpan.FromDays(2), TextPresets.EVENT_DISCOUNT25_COCKPITS, 9, GameEvent.EventType.Discount25, GameEvent.EventTarget.PlaneCategory, PlaneGetEquipment.PlaneCategory.cockpits),
        // To the 31st; in a shorter month it ends with the month, as the 1st starts the next event.
        new GameEvent(27, TimeSpan.FromDays(5), TextPresets.EVENT_DISCOUNT25_PART_UPGRADES, 10, GameEvent.EventType.Discount25, GameEvent.EventTarget.Upgrade)
    };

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
