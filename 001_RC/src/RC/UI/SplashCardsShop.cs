/*
 * Runs a shop of PlaneGetEquipment cards. The cards are built on the first SortShopContentByType
 * call and rebuilt whenever allPanelsWasInstance reports a missing card. Each sort hides every
 * card, lays out the chosen category left to right, and sizes the scrollable area; short content
 * is centred. One frame later a coroutine fits the scroll collider. Every card in allPlane has
 * buyAction subscribed through addPlane, and that handler is removed before a card is destroyed or
 * the shop goes away.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// Base of the shops of PlaneGetEquipment cards (equipment, parts): the cards are built once,
    /// a category shows its cards in the scrolling area, and a card's click buys.
    /// </summary>
    public abstract class SplashCardsShop : SplashShopBase
    {
        [SerializeField]
        protected PlaneGetEquipment planeGetEquipmentPref;

        [SerializeField]
        protected Transform trScrollingContent;
        [SerializeField]
        Transform trScrollingContentOffset;
        [SerializeField]
        tk2dUIScrollableArea scrollableAreaController;

        [SerializeField]
        BoxCollider scrollAreaCollider;

        [SerializeField]
        tk2dUIItem btnReturn;

        /// <summary>
        /// Every card built so far, across all categories; SortShopContentByType shows only a
        /// subset of it.
        /// </summary>
        protected List<PlaneGetEquipment> allPlane = new List<PlaneGetEquipment>();

        /// <summary>
        /// Stays false until the first sort builds the content.
        /// </summary>
        private bool isInited = false;

        private float scrollingContentOffset;
        /// <summary>
        /// Local position of the offset transform as captured in Awake; it is restored before each
        /// layout.
        /// </summary>
        private Vector3 startPosition;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Detaches buyAction from each card so the cards hold no handler into a destroyed
            // shop.
            foreach (var plane in allPlane)
            {
                plane.BtnClick -= this.buyAction;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Captured before Start shifts the offset, so it keeps the unshifted position.
            startPosition = trScrollingContentOffset.localPosition;
            gameObject.SetActive(false);
        }


        protected override void Start()
        {
            base.Start();
            configurateDefaultPositionOfElement();
        }

        protected override void OnEnable()
        {
            // Subscribed on enable and removed on disable, so reopening the shop never adds a
            // second handler.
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

            // Runs each time the shop closes.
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

        /// <summary>
        /// Builds a card for every item the shop shows, each passed to addPlane.
        /// </summary>
        protected abstract void instantiateShopContent();

        /// <summary>
        /// True only when every item that instantiateShopContent would show already has a card.
        /// </summary>
        protected abstract bool allPanelsWasInstance();

        protected abstract void buyAction(object sender, EventArgs e);

        /// <summary>
        /// Takes a built card into the shop, hidden until its category is shown.
        /// </summary>
        protected void addPlane(PlaneGetEquipment plane)
        {
            // Pairs with the unsubscribes in OnDestroy and in the rebuild inside
            // SortShopContentByType.
            plane.BtnClick += this.buyAction;
            plane.SetFrontSide();

            allPlane.Add(plane);
            plane.gameObject.SetActive(false);
        }

        public void SortShopContentByType(PlaneGetEquipment.PlaneCategory category)
        {
            if (!isInited)
            {
                instantiateShopContent();
                this.isInited = true;
            }
            else
            {
                // Rebuilds all planes when some visible item has no plane yet, so newly
                // unlocked or bought items appear.
                if (!allPanelsWasInstance())
                {
                    foreach (var plane in allPlane)
                    {
                        // Unsubscribes before Destroy, so a card being destroyed leaves no handler
                        // behind.
                        plane.BtnClick -= this.buyAction;
                        Destroy(plane.gameObject);
                    }
                    allPlane.Clear();
                    instantiateShopContent();
                }
            }

            int index = 0;
            float totalWidth = 0;

            // Reset first, so the area never holds the previous category's length while the cards
            // are repositioned.
            scrollableAreaController.ContentLength = 0;

            trScrollingContentOffset.localPosition = startPosition;

            // Every card is hidden; the loop below reactivates only the chosen category.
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
                // Example: Width 4 and Border 0.5 give TotalWidth 5 and halfWidth 2.5, so the
                // centres fall at 2.5, 7.5 and 12.5 and totalWidth reaches 15.
                var halfWidth = plane.Width / 2f + plane.Border;
                plane.gameObject.SetActive(true);

                plane.transform.parent = trScrollingContent;
                plane.transform.localPosition = new Vector3(index * plane.TotalWidth + halfWidth, 0, 0);

                totalWidth += plane.TotalWidth;
                index++;
            }
            // Adds one prefab border as trailing space; in the example the total becomes 15.5.
            totalWidth += planeGetEquipmentPref.Border;

            // Screen width in world units (pixels divided by pixels per metre times zoom), minus
            // the offset's x after the reset to startPosition.
            scrollableAreaController.VisibleAreaLength = CameraConfig.ScreenWidth / (CameraConfig.PixelsPerMeter * CameraConfig.CameraZoomFactor) - trScrollingContentOffset.localPosition.x;
            scrollableAreaController.ContentLength = totalWidth;

            // Content narrower than the view is centred: the anchor moves to the middle and the
            // content starts half its length left of it. Wider content stays anchored on the left
            // at its start position.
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
            // The collider is refitted one frame later in ReconstructCollider.
            StartCoroutine(ReconstructCollider());
        }

        IEnumerator ReconstructCollider()
        {
            yield return null;
            // Spans one screen width in world units, one card's height, and a thin depth.
            this.scrollAreaCollider.size = new Vector3(CameraConfig.ScreenWidth / (CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter),
                                                        planeGetEquipmentPref.Height, 0.05f);
            // Negates the anchor parent's x offset, so the collider's centre stays put when the
            // anchor point changes.
            this.scrollAreaCollider.center = new Vector3(-trScrollingContentOffset.parent.localPosition.x, this.scrollAreaCollider.center.y, this.scrollAreaCollider.center.z);
        }

        void returnBtnClick()
        {
            // The return button closes the shop the same way as the menu item does.
            this.menuUIItemClick();
        }
    }
}
