namespace RC.UI
{
    /// <summary>
    /// Popup offering the starter pack.
    /// </summary>
    public class SplashStarterPack : SplashForPack
    {
    }
}
