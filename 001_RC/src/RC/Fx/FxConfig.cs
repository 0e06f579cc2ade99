namespace RC.Fx
{
    /// <summary>
    /// Kinds of effect that BangFX shows.
    /// </summary>
    public static class FxConfig
    {
        public enum EffectType
        {
            BrokePart,
            GapConnection,
            HeadKick
        }
    }
}
