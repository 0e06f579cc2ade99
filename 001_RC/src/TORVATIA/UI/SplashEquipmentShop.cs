/*
 * An equipment shop splash built on SplashCardsShop. It fills the scrolling content with one plane
 * per shown equipment item and reacts when a plane is pressed. Pressing an unbought item starts a
 * currency purchase, and its callback records the purchase and equips the item. Pressing a bought
 * item equips it, and pressing the item in use does nothing. Equipping demotes the plane of the
 * same type that was in use and activates the chosen pack in CoreDataShop. allPanelsWasInstance
 * reports whether every item that should be shown already has a plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using RC.DataItem;
using UnityEngine;
using System.Collections;
using RC.Currency;

namespace RC.UI
{
    public class SplashEquipmentShop : SplashCardsShop
    {
        [SerializeField]
        Transform trAnchorLoverLeft;
        [SerializeField]
        Transform trAnchorMiddleLeft;
        [SerializeField]
        Transform trAnchorUpperRight;

        protected override void instantiateShopContent()
        {
            float totalWidth = 0;
            int index = 0;

            // Copies the dictionary values so they can be ordered by InShopPosition; List.Sort is
            // unstable, so items with equal positions have no fixed order.
            List<EquipmentData> a_list = new List<EquipmentData>();
            foreach (var pair in CoreDataShop.AllEquipComplect)
            {
                a_list.Add(
                    pair.Value
                    );
            }
            a_list.Sort(
                (firstPair, nextPair) =>
                {
                    return firstPair.InShopPosition.CompareTo(nextPair.InShopPosition);
                }
                );

            foreach (var equipmentPair in a_list)
            {
                // A locked item is shown only once it has been purchased.
                if (CoreDataShop.IsLockedEquip(equipmentPair.ID) && !CoreDataShop.ListPurchasedEquipmentId.Contains(equipmentPair.ID))
                {
                    continue;
                }

                var plane = Instantiate(planeGetEquipmentPref);
                plane.transform.parent = trScrollingContent;
                // index counts only placed planes, so skipped items leave no gap: the third placed
                // plane sits at x = 2 * TotalWidth.
                plane.transform.localPosition = new Vector3(index * plane.TotalWidth, 0, 0);

                // Pack types not listed here keep the plane's default category.
                switch (equipmentPair.PackType)
                {
                    case CoreDataShop.EquipmentPackType.cockpit:
                        plane.category = PlaneGetEquipment.PlaneCategory.cockpits;
                        break;
                    case CoreDataShop.EquipmentPackType.helmet:
                    case CoreDataShop.EquipmentPackType.top_part:
                    case CoreDataShop.EquipmentPackType.bottom_part:
                        plane.category = PlaneGetEquipment.PlaneCategory.clothes;
                        break;
                    default:
                        break;
                }

                plane.SetContent(equipmentPair.CurrencyPrice, equipmentPair.PackType, equipmentPair.ID, equipmentPair.Name);
                if (CoreDataShop.ListPurchasedEquipmentId.Contains(equipmentPair.ID))
                {
                    plane.SetPurchasedState();

                    // Checking ContainsKey first avoids a missing-key exception when no pack of
                    // this type is active yet.
                    if (CoreDataShop.ActiveEquipmentPack.ContainsKey(equipmentPair.PackType) && CoreDataShop.ActiveEquipmentPack[equipmentPair.PackType] == equipmentPair.ID)
                    {
                        plane.SetUseState();
                    }
                }
                addPlane(plane);

                totalWidth += plane.TotalWidth;
                index++;
            }
        }

        protected override void buyAction( object sender , EventArgs e )
        {
            PlaneGetEquipment a_plane = (PlaneGetEquipment)sender;
            switch (a_plane.planeState)
            {
                case PlaneGetEquipment.PlaneState.Def:
                    // A negative price marks an item not sold for currency (packs, trophies, event
                    // loot), as CoreDataShop counts the items on sale.
                    if (a_plane.gameCoins.Money >= 0)
                    {
                        // buyPlaneStateDef is passed as the callback, so the purchase is recorded
                        // and the item equipped only there, not here.
                        CurrencyManager.TryBuy(a_plane.gameCoins, CurrencyManager.REASON_OF_CHANGE.buy_equipment, sender, buyPlaneStateDef, null);
                    }
                    break;
                case PlaneGetEquipment.PlaneState.Purchased:
                    // Pressing an item that is already bought equips it without any charge.
                    updateStateAllPlane(a_plane);
                    break;
                case PlaneGetEquipment.PlaneState.Use:
                    break;
                default:
                    break;
            }
        }

        /// <summary> 
        /// selected for shopping
        /// </summary>
        private void buyPlaneStateDef(object sender)
        {
            var a_plane = (PlaneGetEquipment)sender;
            // The purchase is recorded before the plane changes state, and the new item is
            // equipped straight away by updateStateAllPlane.
            CoreDataShop.PurchaseEquipment(a_plane.equipmentID);
            a_plane.SetPurchasedState();

            // The analytics event is skipped when Analytics.Instance is null.
            if (SDK.Analytics.Instance != null)
            {
                SDK.Analytics.Instance.LogEventBuyUpgradeItem(a_plane.equipmentID, 0);
            }

            updateStateAllPlane(a_plane);
        }

        protected override bool allPanelsWasInstance()
        {
            foreach (var pair in CoreDataShop.AllEquipComplect)
            {
                // Uses the same lock rule as instantiateShopContent; while the Xmas2015 event is
                // not active, unbought event items are skipped too.
                if (CoreDataShop.IsLockedEquip(pair.Key) && !CoreDataShop.ListPurchasedEquipmentId.Contains(pair.Key))
                {
                    continue;
                }

                if (!CoreData.ActiveSpecialEvents.Contains("Xmas2015"))
                {
                    if (pair.Value.EquipmentOfEvent != CoreDataShop.GameSpecialEvents.None && !CoreDataShop.ListPurchasedEquipmentId.Contains(pair.Key))
                    {
                        continue;
                    }
                }

                var wasInited = false;
                // Searches the created planes one by one for a matching ID.
                foreach (var plane in allPlane)
                {
                    if (plane.equipmentID == pair.Key)
                    {
                        wasInited = true;
                        break;
                    }
                }
                if (!wasInited)
                {
                    return false;
                }
            }
            return true;
        }

        void updateStateAllPlane(PlaneGetEquipment plane)
        {
            foreach (var p in allPlane)
            {
                // Demotes the plane in use for the same type before promoting the chosen one; if
                // the chosen plane was itself in use, it is demoted and then promoted again.
                if (p.equipmentType == plane.equipmentType && p.planeState == PlaneGetEquipment.PlaneState.Use)
                {
                    p.SetPurchasedState();
                }
            }
            
            CoreDataShop.ActivateEquipmentPack(plane.equipmentType, plane.equipmentID);

            plane.SetUseState();
        }
    }
}
