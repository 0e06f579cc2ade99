namespace RC.UI
{
    /// <summary>
    /// Popup showing a bought carbon part.
    /// </summary>
    public class SplashCarbonPartDlg : SplashBase
    {
    }
}
