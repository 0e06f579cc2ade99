namespace RC.UI
{
    /// <summary>
    /// Popup for switching the game's language, opened from the settings.
    /// </summary>
    public class SplashSwitchLanguage : SplashBase
    {
    }
}
