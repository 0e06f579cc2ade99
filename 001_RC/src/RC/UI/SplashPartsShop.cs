using System;
using System.Collections.Generic;
using RC.Currency;
using RC.DataItem;
using RC.RoverPart;

namespace RC.UI
{
    /// <summary>
    /// Shop of rover parts, opened from the category shop on one category: a card a part, bought
    /// copy by copy with game currency.
    /// </summary>
    public class SplashPartsShop : SplashCardsShop
    {
        protected override void instantiateShopContent()
        {
            List<PartData> a_list = new List<PartData>(CoreDataShop.AllParts.Values);
            a_list.Sort(
                (firstPart, nextPart) =>
                {
                    return firstPart.InShopPosition.CompareTo(nextPart.InShopPosition);
                }
                );

            foreach (var part in a_list)
            {
                if (isHidden(part.PartType))
                {
                    continue;
                }

                var plane = Instantiate(planeGetEquipmentPref);
                plane.transform.parent = trScrollingContent;

                // Set before the content, so the card's price gets its category's discount.
                switch (part.Category)
                {
                    case CoreDataShop.PartCategory.Wheel:
                        plane.category = PlaneGetEquipment.PlaneCategory.wheels;
                        break;
                    case CoreDataShop.PartCategory.Box:
                        plane.category = PlaneGetEquipment.PlaneCategory.frames;
                        break;
                    case CoreDataShop.PartCategory.Buff:
                    case CoreDataShop.PartCategory.Energy:
                    case CoreDataShop.PartCategory.Special:
                        plane.category = PlaneGetEquipment.PlaneCategory.utils;
                        break;
                    // Other categories (the cabin) keep the prefab's default category.
                    default:
                        break;
                }

                plane.SetContent(part.PartType);
                addPlane(plane);
            }
        }

        protected override bool allPanelsWasInstance()
        {
            foreach (var partType in CoreDataShop.AllParts.Keys)
            {
                if (!isHidden(partType) && !allPlane.Exists(plane => plane.partType == partType))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Locked parts stay hidden unless the player has some.
        /// </summary>
        private static bool isHidden(CoreDataShop.PartType partType)
        {
            return CoreDataShop.IsLockedPart(partType) && GamePartData.GetCountOfPart(partType) == 0;
        }

        protected override void buyAction(object sender, EventArgs e)
        {
            PlaneGetEquipment a_plane = (PlaneGetEquipment)sender;
            // A negative price marks a part not sold for currency (packs, trophies, event loot),
            // as CoreDataShop counts the parts on sale.
            if (a_plane.gameCoins.Money >= 0)
            {
                CurrencyManager.TryBuy(a_plane.gameCoins, CurrencyManager.REASON_OF_CHANGE.buy_part, sender, buyPart, null);
            }
        }

        /// <summary>
        /// One more copy of the part; the card then shows the next copy's price, or sold out.
        /// </summary>
        private void buyPart(object sender)
        {
            var a_plane = (PlaneGetEquipment)sender;
            GamePartData.AddNewPart(a_plane.partType);
            a_plane.UpdateContent(a_plane.partType);

            if (SDK.Analytics.Instance != null)
            {
                SDK.Analytics.Instance.LogEventBuyUpgradeItem((int)a_plane.partType, 0);
            }
        }
    }
}
