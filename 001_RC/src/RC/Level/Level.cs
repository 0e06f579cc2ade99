namespace RC.Level
{
    /// <summary>
    /// Names and kinds of the game's levels. A LevelName's number is the level id
    /// (LevelParam.levelID, the keys of CoreData.AllLevel, "Level_&lt;id&gt;" in the save).
    /// </summary>
    public class Level
    {
        public enum LevelName
        {
            Mercury = 1,
            Venus = 2,
            Earth = 3,
            Moon = 4,
            Mars = 5,
            Neptune = 6,
            Uranus = 7,
            Charon = 8,
            Enceladus = 9,
            Comet = 10,
            Polaris = 11,
            Pandora = 12,
            Steamcraft = 13,
            Cyber931 = 14,
            PSO318 = 15,
            /// <summary>The tournament track (TournamentsLauncherMenu starts mission 8000).</summary>
            Tournament = 8000
        }

        public enum LevelType
        {
            Simple,
            Moons,
            Tournament
        }
    }
}
