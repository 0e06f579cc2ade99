using RC.DataItem;

namespace RC.UI
{
    /// <summary>
    /// Popup telling about a game event; BtnGameEventTimer opens it and then sets the event.
    /// </summary>
    public class SplashSpecialEventInfo : SplashBase
    {
        private GameEvent gameEvent;

        public void SetContent(GameEvent gameEvent)
        {
            this.gameEvent = gameEvent;
        }
    }
}
