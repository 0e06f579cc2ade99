namespace RC.UI
{
    /// <summary>
    /// Pause popup of the game scene.
    /// </summary>
    public class SplashPause : SplashBase
    {
    }
}
