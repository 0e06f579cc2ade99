namespace RC.SDK
{
    /// <summary>
    /// Marks the SDK components (BaseSDK); the initializer calls their Init.
    /// </summary>
    public interface IBaseSDK
    {
    }
}
