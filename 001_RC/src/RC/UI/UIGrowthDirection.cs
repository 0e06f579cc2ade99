namespace RC.UI
{
    /// <summary>
    /// Direction in which a row or column of UI elements grows from its anchor.
    /// </summary>
    public enum UIGrowthDirection
    {
        Right,
        Left,
        Down,
        Up
    }
}
