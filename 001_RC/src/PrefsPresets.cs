/// <summary>PlayerPrefs keys used in more than one place.</summary>
public static class PrefsPresets
{
    /// <summary>Set once the XP of an old profile was worked out (ExperiencyByContentConvertor, CoreDataSync).</summary>
    public const string ExperienceCalculated = "ExperienceCalculated";
    /// <summary>Moon challenge tries made today.</summary>
    public const string MoonTry = "MoonTry";
    /// <summary>Moon challenge attempts left (CoreDataLoader reads the same key).</summary>
    public const string MoonAttempts = "MoonAttempts";
}
