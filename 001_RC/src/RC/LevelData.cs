/*
 * Holds one level's saved progress: its id and two unlock flags, its best results (mileage, flight
 * time, length and a list of time points), the try and completion counters, and running totals
 * such as race starts, deaths, broken parts, collected coins and jerrycans, fly time and distance.
 * The short constructor makes a blank record, and the long one fills every property at once.
 * DataType gives each stored field its number.
 */
using System.Collections.Generic;

namespace RC
{
    /// <summary>
    /// The saved record of one level (held in CoreData.AllLevel): the counterpart of
    /// RC.Level.LevelParam with PascalCase names. CoreDataSaver writes it as "N=value" entries
    /// under "Level_&lt;id&gt;", where N is the number of the field in DataType.
    /// </summary>
    public class LevelData
    {
        /// <summary>
        /// Field numbers of the saved "N=value" entries. The numbers are part of the save format:
        /// 9 is not used, new fields take a fresh number.
        /// </summary>
        public enum DataType
        {
            LevelId = 1,
            Purchased = 2,
            RecordMileage = 3,
            RecordFlightTime = 4,
            MaxLenght = 5,
            UserLevel = 6,
            CountOfTry = 7,
            WasComplete = 8,
            TotalRaceStarts = 10,
            TotalDeathsByGazoline = 11,
            TotalDeathsByPilotDown = 12,
            TotalPartsWereBrake = 13,
            TotalFinishLevelCount = 14,
            TotalCoinsCollected = 15,
            TotalJerrycansCollected = 16,
            TotalFlyTime = 17,
            TotalDistanceTravelled = 18,
            TotalDeliveredSkullFrame = 19,
            UnlockedByUserLevel = 20
        }

        public int LevelId { get; set; }
        public bool Purchased { get; set; }
        public float RecordMileage { get; set; }
        public float RecordFlightTime { get; set; }
        public float MaxLenght { get; set; }
        public int UserLevel { get; set; }
        public int CountOfTry { get; set; }
        public bool WasComplete { get; set; }
        /// <summary>
        /// Neither constructor leaves this null: the short one makes an empty list and the long one
        /// turns a null argument into one, so readers can loop over it without a check. It is the
        /// only property with no DataType number.
        /// </summary>
        public List<double> RecordTimePoint { get; set; }

        public int TotalRaceStarts { get; set; }
        public int TotalDeathsByGazoline { get; set; }
        public int TotalDeathsByPilotDown { get; set; }
        public int TotalPartsWereBrake { get; set; }
        public int TotalFinishLevelCount { get; set; }
        public int TotalCoinsCollected { get; set; }
        public int TotalJerrycansCollected { get; set; }
        public float TotalFlyTime { get; set; }
        public float TotalDistanceTravelled { get; set; }
        public int TotalDeliveredSkullFrame { get; set; }
        /// <summary>
        /// Purchased and UnlockedByUserLevel are separate flags, each with its own number (2 and
        /// 20), so either can be set without touching the other.
        /// </summary>
        public bool UnlockedByUserLevel { get; set; }

        /// <summary>
        /// A fresh record with no results yet: the level and its two unlock flags.
        /// </summary>
        public LevelData( int levelId, bool purchased, bool unlockedByUserLevel )
        {
            // All other properties keep their defaults: 0 for the records and counters, false for
            // WasComplete, so a new record starts with no tries and no results.
            LevelId = levelId;
            Purchased = purchased;
            UnlockedByUserLevel = unlockedByUserLevel;
            RecordTimePoint = new List<double>();
        }

        /// <summary>
        /// Each argument is copied into the matching property in declaration order. Several
        /// neighbours share a type (the int totals, the float records), so passing two of them
        /// swapped still compiles and stores each value in the other's field.
        /// </summary>
        public LevelData( int levelId, bool purchased, float recordMileage, float recordFlightTime, float maxLenght,
                          int userLevel, int countOfTry, bool wasComplete, List<double> recordTimePoint,
                          int totalRaceStarts, int totalDeathsByGazoline, int totalDeathsByPilotDown,
                          int totalPartsWereBrake, int totalFinishLevelCount, int totalCoinsCollected,
                          int totalJerrycansCollected, float totalFlyTime, float totalDistanceTravelled,
                          int totalDeliveredSkullFrame, bool unlockedByUserLevel )
        {
            LevelId = levelId;
            Purchased = purchased;
            RecordMileage = recordMileage;
            RecordFlightTime = recordFlightTime;
            MaxLenght = maxLenght;
            UserLevel = userLevel;
            CountOfTry = countOfTry;
            WasComplete = wasComplete;
            RecordTimePoint = recordTimePoint ?? new List<double>();
            TotalRaceStarts = totalRaceStarts;
            TotalDeathsByGazoline = totalDeathsByGazoline;
            TotalDeathsByPilotDown = totalDeathsByPilotDown;
            TotalPartsWereBrake = totalPartsWereBrake;
            TotalFinishLevelCount = totalFinishLevelCount;
            TotalCoinsCollected = totalCoinsCollected;
            TotalJerrycansCollected = totalJerrycansCollected;
            TotalFlyTime = totalFlyTime;
            TotalDistanceTravelled = totalDistanceTravelled;
            TotalDeliveredSkullFrame = totalDeliveredSkullFrame;
            UnlockedByUserLevel = unlockedByUserLevel;
        }
    }
}
