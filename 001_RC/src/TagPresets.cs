/// <summary>The game's object tags.</summary>
public static class TagPresets
{
    public const string Hero = "Hero";
    public const string Cabin = "Cabin";
    public const string BrokenObject = "BrokenObject";
    public const string Snow = "Snow";
    /// <summary>An effect audio source that is playing.</summary>
    public const string SoundActive = "SoundActive";
    /// <summary>An effect audio source free for a new sound.</summary>
    public const string SoundFree = "SoundFree";
}
