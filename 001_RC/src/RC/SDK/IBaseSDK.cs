namespace RC.SDK
{
    /// <summary>
    /// What every SDK component offers the initializer: one Init call that starts its manager.
    /// </summary>
    public interface IBaseSDK
    {
        void Init();
    }
}
