namespace RC.UI
{
    /// <summary>
    /// Element with a size, laid out by UIDirection.
    /// </summary>
    public interface IUIElement
    {
        float Width { get; }

        float Height { get; }
    }
}
