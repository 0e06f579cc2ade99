using System;
using System.Collections.Generic;
using UnityEngine;

namespace RC
{
    /// <summary>
    /// Special loot that starts again every day: up to lootNeeded pieces can be found per day
    /// (by the network time when it is known). The day of the ids kept is saved under
    /// "&lt;name&gt;_Day".
    /// </summary>
    public class DailySpecialLoot : SpecialLoot
    {
        private string foundedDay;

        public DailySpecialLoot( string lootName, int lootNeeded ) : base( lootName, lootNeeded )
        {
        }

        private string DayKey
        {
            get
            {
                return lootName + "_Day";
            }
        }

        private static string today()
        {
            DateTime now = NTP.IsOk ? NTP.Instance.DateNow : DateTime.Now;
            return now.ToString( "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture );
        }

        protected override List<string> getFoundedIds()
        {
            string day = today();
            if ( foundedIds == null || foundedDay != day )
            {
                foundedDay = day;
                if ( PlayerPrefs.GetString( DayKey, string.Empty ) == day )
                {
                    foundedIds = new List<string>( PlayerPrefsX.GetStringArray( FoundedKey ) );
                }
                else
                {
                    foundedIds = new List<string>();
                }
            }
            return foundedIds;
        }

        protected override void save()
        {
            PlayerPrefs.SetString( DayKey, foundedDay );
            base.save();
        }
    }
}
