using System;
using System.Globalization;
using UnityEngine;

namespace RC.MiniGame
{
    /// <summary>
    /// When the roulette last gave its free spins. The time is kept on the player's local clock:
    /// network time (NTP) plus the local offset from UTC saved with it (PrevFreeSpinTimeOffset),
    /// because the spin hours (TimerPresets.SpinsTimes) are local hours.
    /// </summary>
    public static class SpinTime
    {
        private const string PREV_FREE_SPIN_TIME_KEY = "PrevFreeSpinTime";
        private const string PREV_FREE_SPIN_TIME_OFFSET_KEY = "PrevFreeSpinTimeOffset";

        /// <summary>The last time free spins were given (local clock); null before the first one.</summary>
        public static DateTime? PrevFreeSpinTime
        {
            get
            {
                string saved = PlayerPrefs.GetString( PREV_FREE_SPIN_TIME_KEY, string.Empty );
                long ticks;
                if ( saved.Length > 0 && long.TryParse( saved, NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks ) )
                    return new DateTime( ticks );
                return null;
            }
        }

        /// <summary>Offset of the local clock from network time saved with PrevFreeSpinTime.</summary>
        public static TimeSpan PrevFreeSpinTimeOffset
        {
            get
            {
                string saved = PlayerPrefs.GetString( PREV_FREE_SPIN_TIME_OFFSET_KEY, string.Empty );
                long ticks;
                if ( saved.Length > 0 && long.TryParse( saved, NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks ) )
                    return new TimeSpan( ticks );
                return TimeZoneInfo.Local.GetUtcOffset( DateTime.Now );
            }
        }

        /// <summary>Records now (network time on the local clock) as the time of the last free spins.</summary>
        public static void SaveSpinTime()
        {
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset( DateTime.Now );
            DateTime now = ( NTP.IsOk ? NTP.Instance.DateNow : DateTime.UtcNow ) + offset;

            PlayerPrefs.SetString( PREV_FREE_SPIN_TIME_OFFSET_KEY, offset.Ticks.ToString( CultureInfo.InvariantCulture ) );
            PlayerPrefs.SetString( PREV_FREE_SPIN_TIME_KEY, now.Ticks.ToString( CultureInfo.InvariantCulture ) );
            PlayerPrefs.Save();
        }

        /// <summary>The next spin hour after the last free spins; null before the first ones.</summary>
        public static DateTime? GetNextSpinTime()
        {
            DateTime? prev = PrevFreeSpinTime;
            if ( prev == null )
                return null;
            return TimerPresets.TimeToGiveSpin( prev.Value );
        }

        /// <summary>
        /// How many spin hours have come since the last free spins (network time). Missed days do
        /// not add up: TimerPresets.TimeToGiveSpin starts again from today's first hour.
        /// </summary>
        public static int CountOfDateToGiveSpin()
        {
            DateTime? prev = PrevFreeSpinTime;
            if ( prev == null || !NTP.IsOk || TimerPresets.SpinsTimes.Count == 0 )
                return 0;

            DateTime now = NTP.Instance.DateNow + PrevFreeSpinTimeOffset;
            int count = 0;
            DateTime spinTime = TimerPresets.TimeToGiveSpin( prev.Value );
            while ( spinTime <= now && count <= TimerPresets.SpinsTimes.Count )
            {
                count++;
                DateTime next = TimerPresets.TimeToGiveSpin( spinTime );
                if ( next <= spinTime )
                    break;
                spinTime = next;
            }
            return count;
        }
    }
}
