/// <summary>Sprite ids of the game's icons.</summary>
public enum Icon
{
    Lives = 0,
    Lives_small = 1
}
