namespace RC.UI
{
    /// <summary>
    /// Player statistics popup, opened from the settings.
    /// </summary>
    public class SplashStatistics : SplashBase
    {
        /// <summary>
        /// Opens the popup from the settings.
        /// </summary>
        public void OpenAndSetContent()
        {
            OpenSplash();
        }
    }
}
