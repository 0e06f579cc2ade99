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
    public class SplashEquipmentShop : SplashShopBase
    {
        [SerializeField]
        PlaneGetEquipment planeGetEquipmentPref;

        [SerializeField]
        Transform trAnchorLoverLeft;
        [SerializeField]
        Transform trAnchorMiddleLeft;
        [SerializeField]
        Transform trAnchorUpperRight;

        [SerializeField]
        Transform trScrollingContent;
        [SerializeField]
        Transform trScrollingContentOffset;
        [SerializeField]
        tk2dUIScrollableArea scrollableAreaController;

        [SerializeField]
        BoxCollider scrollAreaCollider;

        [SerializeField]
        tk2dUIItem btnReturn;

        private List<PlaneGetEquipment> allPlane = new List<PlaneGetEquipment>();

        private bool isInited = false;

        private float scrollingContentOffset;
        private Vector3 startPosition;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            foreach (var plane in allPlane)
            {
                plane.BtnClick -= this.buyAction;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Saved before Start shifts the offset, so category sorting can restore the unshifted
            // position.
            startPosition = trScrollingContentOffset.localPosition;
            // Hidden at Awake; callers activate it when the shop opens.
            gameObject.SetActive(false);
        }


        protected override void Start()
        {
            base.Start();
            configurateDefaultPositionOfElement();
        }

        protected override void OnEnable()
        {
            btnReturn.OnRelease += returnBtnClick;
            if (shopButtonContainer != null)
            {
                shopButtonContainer.gameObject.SetActive(true);
            }

            foreach (var plane in allPlane)
            {
                plane.SetFrontSide();
            }
        }

        protected override void OnDisable()
        {
            btnReturn.OnRelease -= returnBtnClick;

            // Runs each time the shop is hidden, before the new labels are refreshed.
            ShowShopTutorial();

            foreach (var plane in allPlane)
            {
                plane.UpdateNewLabel();
            }

            if (shopButtonContainer != null)
            {
                shopButtonContainer.gameObject.SetActive(false);
            }
        }

        void configurateDefaultPositionOfElement()
        {
            trScrollingContentOffset.localPosition = new Vector3(trScrollingContentOffset.localPosition.x + scrollingContentOffset, trScrollingContentOffset.localPosition.y, trScrollingContentOffset.localPosition.z);
        }

        void instantiateShopContent()
        {
            float totalWidth = 0;
            int index = 0;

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
                // Locked items stay hidden unless already bought.
                if (CoreDataShop.IsLockedEquip(equipmentPair.ID) && !CoreDataShop.ListPurchasedEquipmentId.Contains(equipmentPair.ID))
                {
                    continue;
                }

                var plane = Instantiate(planeGetEquipmentPref);
                plane.transform.parent = trScrollingContent;
                // This position is overwritten when a category is shown.
                plane.transform.localPosition = new Vector3(index * plane.TotalWidth, 0, 0);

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
                    // Other pack types keep the prefab's default category.
                    default:
                        break;
                }

                plane.SetContent(equipmentPair.CurrencyPrice, equipmentPair.PackType, equipmentPair.ID, equipmentPair.Name);
                if (CoreDataShop.ListPurchasedEquipmentId.Contains(equipmentPair.ID))
                {
                    plane.SetPurchasedState();

                    // Only a purchased item can be in use; the active pack per type decides which.
                    if (CoreDataShop.ActiveEquipmentPack.ContainsKey(equipmentPair.PackType) && CoreDataShop.ActiveEquipmentPack[equipmentPair.PackType] == equipmentPair.ID)
                    {
                        plane.SetUseState();
                    }
                }
                plane.BtnClick += this.buyAction;
                plane.SetFrontSide();

                allPlane.Add(plane);
                plane.gameObject.SetActive(false);

                totalWidth += plane.TotalWidth;
                index++;
            }

            this.isInited = true;
        }

        public void SortShopContentByType(PlaneGetEquipment.PlaneCategory category)
        {
            if (!isInited)
            {
                instantiateShopContent();
            }
            else
            {
                // Rebuilds all planes when some visible equipment has no plane yet, so newly
                // unlocked or bought items appear.
                if (!allPanelsWasInstance())
                {
                    foreach (var plane in allPlane)
                    {
                        plane.BtnClick -= this.buyAction;
                        Destroy(plane.gameObject);
                    }
                    allPlane.Clear();
                    instantiateShopContent();
                }
            }

            int index = 0;
            float totalWidth = 0;

            // Reset before the planes are laid out, so the scroll area never pairs the new visible
            // length with the old content length.
            scrollableAreaController.ContentLength = 0;

            trScrollingContentOffset.localPosition = startPosition;

            for (int i = 0; i < allPlane.Count; i++)
            {
                var plane = allPlane[i];
                plane.gameObject.SetActive(false);
            }

            var panelsInCategory =
                from _pln in allPlane
                where _pln.category == category
                select _pln;
            foreach (var plane in panelsInCategory)
            {
                // Centers each plane inside its slot: the slot starts at index times TotalWidth
                // and the plane's pivot sits half a width plus a border in.
                var halfWidth = plane.Width / 2f + plane.Border;
                plane.gameObject.SetActive(true);

                plane.transform.parent = trScrollingContent;
                plane.transform.localPosition = new Vector3(index * plane.TotalWidth + halfWidth, 0, 0);

                totalWidth += plane.TotalWidth;
                index++;
            }
            // Adds one trailing border after the last plane.
            totalWidth += planeGetEquipmentPref.Border;

            // Visible length is the screen width in world units less the content offset.
            scrollableAreaController.VisibleAreaLength = CameraConfig.ScreenWidth / (CameraConfig.PixelsPerMeter * CameraConfig.CameraZoomFactor) - trScrollingContentOffset.localPosition.x;
            scrollableAreaController.ContentLength = totalWidth;

            // Content shorter than the screen is centered; otherwise it is left-anchored and
            // scrolls from the saved start.
            if (scrollableAreaController.ContentLength < scrollableAreaController.VisibleAreaLength)
            {
                trScrollingContentOffset.parent.GetComponent<tk2dCameraAnchor>().AnchorPoint = tk2dBaseSprite.Anchor.MiddleCenter;
                trScrollingContentOffset.localPosition = new Vector3(-scrollableAreaController.ContentLength / 2, 0, 0);
            }
            else
            {
                trScrollingContentOffset.parent.GetComponent<tk2dCameraAnchor>().AnchorPoint = tk2dBaseSprite.Anchor.MiddleLeft;
                trScrollingContentOffset.localPosition = startPosition;
            }
            // Deferred so the collider uses the anchor position after the switch above is applied.
            StartCoroutine(ReconstructCollider());
        }

        IEnumerator ReconstructCollider()
        {
            // Waits one frame for the camera anchor to move the parent.
            yield return null;
            this.scrollAreaCollider.size = new Vector3(CameraConfig.ScreenWidth / (CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter),
                                                        planeGetEquipmentPref.Height, 0.05f);
            // Offsets the center by the parent's x so the collider stays over the screen rather
            // than moving with the anchor.
            this.scrollAreaCollider.center = new Vector3(-trScrollingContentOffset.parent.localPosition.x, this.scrollAreaCollider.center.y, this.scrollAreaCollider.center.z);
        }

        private void buyAction( object sender , EventArgs e )
        {
            PlaneGetEquipment a_plane = (PlaneGetEquipment)sender;
            // Unbought items go through a purchase; bought ones are equipped; an item in use does
            // nothing.
            switch (a_plane.planeState)
            {
                case PlaneGetEquipment.PlaneState.Def:
                    CurrencyManager.TryBuy(a_plane.gameCoins, CurrencyManager.REASON_OF_CHANGE.buy_equipment, sender, buyPlaneStateDef, null);
                    break;
                case PlaneGetEquipment.PlaneState.Purchased:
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
            CoreDataShop.PurchaseEquipment(a_plane.equipmentID);
            a_plane.SetPurchasedState();

            if (SDK.Analytics.Instance != null)
            {
                SDK.Analytics.Instance.LogEventBuyUpgradeItem(a_plane.equipmentID, 0);
            }

            updateStateAllPlane(a_plane);
        }

        void returnBtnClick()
        {
            this.menuUIItemClick();
        }

        /// <summary>
        /// True only when every item that instantiateShopContent would show already has a plane;
        /// event items count only while the event is active or once bought.
        /// </summary>
        private bool allPanelsWasInstance()
        {
            foreach (var pair in CoreDataShop.AllEquipComplect)
            {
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

        /// <summary>
        /// Clears the in-use mark from the other plane of the same type before activating this one,
        /// so at most one plane per type is in use.
        /// </summary>
        void updateStateAllPlane(PlaneGetEquipment plane)
        {
            foreach (var p in allPlane)
            {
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
