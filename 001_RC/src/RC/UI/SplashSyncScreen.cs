namespace RC.UI
{
    /// <summary>
    /// Screen shown while the game sends or receives its synced data; SyncManager opens and closes it.
    /// </summary>
    public class SplashSyncScreen : SplashBase
    {
    }
}
