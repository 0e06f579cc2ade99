/*
 * Holds a plane shop category, its sprite name and a click handler.
 */
using System;

namespace RC.UI
{
	internal class CategoryInfo
	{
		public PlaneGetEquipment.PlaneCategory Category;

		public string SpriteName;

		public Action<PlaneShopCategory> OnClick;
	}
}
