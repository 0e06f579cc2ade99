using System;
using System.Collections.Generic;

namespace RC.DataItem
{
    /// <summary>
    /// Dictionary of equipment element type to sprite id, kept on the equipment asset
    /// (EquipmentData.Parts) and read as key/value pairs by Hero.
    /// </summary>
    [Serializable]
    public class SerDictEquptypeInt : Dictionary<CoreDataShop.EquipmentElementType, int>
    {
    }
}
