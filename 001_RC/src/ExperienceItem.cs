/// <summary>
/// An amount of experience points given to the player (ExperienceManager.AddExperience).
/// </summary>
public class ExperienceItem
{
    public int Value { get; set; }

    public ExperienceItem( int value )
    {
        Value = value;
    }
}
