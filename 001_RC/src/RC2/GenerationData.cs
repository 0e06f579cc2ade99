namespace RC2
{
    /// <summary>
    /// Base of the data a plane generator builds its planes with (ScrollManager).
    /// </summary>
    public abstract class GenerationData
    {
    }
}
