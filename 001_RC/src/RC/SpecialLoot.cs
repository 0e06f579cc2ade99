using System;
using System.Collections.Generic;
using UnityEngine;

namespace RC
{
    /// <summary>
    /// Loot of a special event spread over its levels (pumpkins, tokens): each piece has an id and
    /// is found once. The ids found are kept in PlayerPrefs under "&lt;name&gt;_Founded".
    /// </summary>
    public class SpecialLoot
    {
        protected readonly string lootName;
        protected readonly int lootNeeded;
        protected List<string> foundedIds;

        /// <summary>Called each time a new piece is found.</summary>
        public Action LootFoundedAction = () => { };

        public SpecialLoot( string lootName, int lootNeeded )
        {
            this.lootName = lootName;
            this.lootNeeded = lootNeeded;
        }

        protected string FoundedKey
        {
            get
            {
                return lootName + "_Founded";
            }
        }

        public int SpecialLootNeeded
        {
            get
            {
                return lootNeeded;
            }
        }

        public int SpecialLootsFounded
        {
            get
            {
                return getFoundedIds().Count;
            }
        }

        /// <summary>True when the piece was found already, or when everything there is to find is found.</summary>
        public virtual bool WasFounded( string id )
        {
            List<string> ids = getFoundedIds();
            return ids.Contains( id ) || ids.Count >= lootNeeded;
        }

        /// <summary>Records a new piece (while some are still to find) and calls LootFoundedAction.</summary>
        public virtual void SetLootFounded( string id )
        {
            if ( WasFounded( id ) )
                return;

            getFoundedIds().Add( id );
            save();
            LootFoundedAction();
        }

        protected virtual List<string> getFoundedIds()
        {
            if ( foundedIds == null )
                foundedIds = new List<string>( PlayerPrefsX.GetStringArray( FoundedKey ) );
            return foundedIds;
        }

        protected virtual void save()
        {
            PlayerPrefsX.SetStringArray( FoundedKey, getFoundedIds().ToArray() );
            PlayerPrefs.Save();
        }
    }
}
