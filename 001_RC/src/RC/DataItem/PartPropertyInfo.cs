using System;

namespace RC.DataItem
{
    /// <summary>
    /// One property of a part (the config's "properties" entries and the part asset's list):
    /// its value at level 1 and the amount each upgrade level adds.
    /// </summary>
    [Serializable]
    public class PartPropertyInfo
    {
        public enum PartPropertyInfoType
        {
            Durability,
            Mass,
            Consumption,
            Capacity,
            Power,
            Efficiency,
            Friction
        }

        public PartPropertyInfoType PartType;
        public float StartValue;
        public float UpgradeValue;

        /// <summary>
        /// Level 1 gives StartValue and each further level adds UpgradeValue, the same rule as
        /// CoreDataShop.GetPartPropertyValue: StartValue 10, UpgradeValue 2 at level 3 give 14.
        /// </summary>
        public float GetValueWithLevel( int level )
        {
            return StartValue + ( level - 1 ) * UpgradeValue;
        }
    }
}
