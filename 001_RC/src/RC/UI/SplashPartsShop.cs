namespace RC.UI
{
    /// <summary>
    /// Shop of rover parts, opened from the category shop on one category.
    /// </summary>
    public class SplashPartsShop : SplashShopBase
    {
        private PlaneGetEquipment.PlaneCategory category = PlaneGetEquipment.PlaneCategory.None;

        /// <summary>
        /// Shows the parts of the given category.
        /// </summary>
        public void SortShopContentByType(PlaneGetEquipment.PlaneCategory category)
        {
            this.category = category;
        }
    }
}
