/*
 * Shop slot for one part type. It shows the part icon, the owned count, a lock overlay, an
 * upgrade-available badge and a level progress bar. Press and release from uiItemPart only set a
 * flag, which Update consumes next frame to raise isDown if the part is owned; clicks raise
 * isClick at once. updateStateIcon recomputes the badge and bar at Start and on each part upgrade
 * or coin or crystal balance change, using subscriptions added in OnEnable and removed in
 * OnDisable. SetType should be called with a known part type so that the lookups use the right
 * part.
 */
using RC.Currency;
using RC.RoverPart;
using System;
using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// Кнопка выбора детают на экране магазина.
    /// </summary>
    public class BtnPart : MonoBehaviour
    {
        private const int iconInfoID = 1;
        private const int iconUpgradeID = 2;
        private const float mouseMoveOffset = 15f;
        /// <summary>
        /// Progress bar sprite used while further upgrades are possible.
        /// </summary>
        private const int canUpgradetSpriteID = 66;
        /// <summary>
        /// Progress bar sprite used when the part is fully upgraded or cannot be upgraded.
        /// </summary>
        private const int finishUpgradetSpriteID = 91;

        [SerializeField] private tk2dSprite icon;
        [SerializeField] private tk2dSprite background;
        [SerializeField] private tk2dSprite iconPartState;
        [SerializeField] private tk2dUIItem uiItemPart;
        [SerializeField] private tk2dTextMesh countMeth;
        [SerializeField] private tk2dClippedSprite lvlProgressBar;
        [SerializeField] private GameObject lockedView;

        private CoreDataShop.PartType partType;

        /// <summary>
        /// No-op defaults let the callbacks be invoked without null checks.
        /// </summary>
        public System.Action<BtnPart> isDown = (BtnPart btnPart)=>{};
		public System.Action<BtnPart> isClick = (BtnPart btnPart)=>{};
		public System.Action isBuyUpdate = ()=>{};

        public CoreDataShop.PartType CurrentPartType
        {
            get
            {
                return partType;
            }
        }

        private Transform elementTransformCache;
        private int countOfPartsCache;

        private bool isPressed;
        private bool isClicked;

        /// <summary>
        /// Stays true from a click until this object's next Update, so other code can check it
        /// within that window.
        /// </summary>
        public bool IsClicked
        {
            get
            {
                return isClicked;
            }
        }

        public Transform elementTransform
        {
            get
            {
                if (elementTransformCache == null)
                {
                    elementTransformCache = gameObject.transform;
                }

                return elementTransformCache;
            }

            set => elementTransformCache = value;
        }

        public int countOfParts
        {
            get
            {
                return countOfPartsCache;
            }

            set
            {
                // Negative counts are stored as 0. At 0, the count label is hidden and the icon is
                // drawn half transparent; for example, setting -2 stores 0.
                countOfPartsCache = value;

                if (countOfPartsCache <= 0)
                {
                    countMeth.gameObject.SetActive(false);
                    icon.color = ColorPresets.TRANSPARENT_0_5;
                    countOfPartsCache = 0;
                }
                else
                {
                    countMeth.gameObject.SetActive(true);
                    icon.color = ColorPresets.NORMAL;
                }

                countMeth.text = countOfPartsCache.ToString();

                // Commit applies the changed text to the tk2d mesh.
                countMeth.Commit();
            }
        }

        /// <summary>
        /// Width and Height are the full size of the background sprite's bounds, twice the extents.
        /// </summary>
        public float Width
        {
            get
            {
                return 2 * background.GetBounds().extents.x;
            }
        }

        public float Height
        {
            get
            {
                return 2 * background.GetBounds().extents.y;
            }
        }

        public float Border
        {
            get
            {
                return 0.15f;
            }
        }

        public void SetType(CoreDataShop.PartType partType, bool isLocked)
        {
            // An unknown part type is ignored, leaving the previous type, icon and lock state as
            // they were.
            if (CoreDataShop.AllParts.ContainsKey(partType))
            {
                this.partType = partType;
                icon.SetSprite(CoreDataShop.AllParts[partType].IconForMenuID);
                lockedView.SetActive(isLocked);
            }
        }

        #region Monobehaviour

        void OnEnable()
        {
            uiItemPart.OnDown += onDownSlot;
            uiItemPart.OnUp += onUpSlot;
            uiItemPart.OnClick += onClick;

            GamePartData.UserPartsUpgraded += updateStateIcon;
            CurrencyManager.GetCurrency(CurrencyType.COINS).onBalanceChange += updateStateIcon;
            CurrencyManager.GetCurrency(CurrencyType.CRYSTALS).onBalanceChange += updateStateIcon;
        }

        void Start()
        {
            updateStateIcon();
        }

        void Update()
        {
            // The flag is consumed once, so a press raises isDown at most once, and only while at
            // least one part is owned.
            if (isPressed)
            {
                isPressed = false;
                if (countOfParts > 0)
                {
                    isDown.Invoke(this);
                }
            }

            if (isClicked)
            {
                isClicked = false;
            }
        }

        void OnDisable()
        {
            uiItemPart.OnDown -= onDownSlot;
            uiItemPart.OnUp -= onUpSlot;
            uiItemPart.OnClick -= onClick;

            GamePartData.UserPartsUpgraded -= updateStateIcon;
            CurrencyManager.GetCurrency(CurrencyType.COINS).onBalanceChange -= updateStateIcon;
            CurrencyManager.GetCurrency(CurrencyType.CRYSTALS).onBalanceChange -= updateStateIcon;
        }

        #endregion Monobehaviour

        #region Event Action

        private void onClick()
        {
            isClicked = true;
            isClick.Invoke(this);
        }

        private void onDownSlot()
        {
            isPressed = true;
        }

        private void onUpSlot()
        {
            // A release before the next Update clears the flag, so a very short press raises no
            // isDown.
            isPressed = false;
        }
        #endregion Event Action

        private void updateStateIcon()
        {
            int maxLvlUpdate = GamePartData.GetPartMaxLvlUpdate(partType);

            // Modes that disallow the upgrade menu hide the badge and fill the bar with the
            // finished sprite to level / max. For example, level 3 of 5 gives 0.6.
            if (CoreData.gameMode.CanUseUpgradeMenu == false)
            {
                iconPartState.gameObject.SetActive(false);
                lvlProgressBar.SetSprite(finishUpgradetSpriteID);
                var lvlValue = 1.0f / (float)maxLvlUpdate * CoreData.gameMode.GetPartLevel(partType);
                lvlProgressBar.ClipRect = new Rect(lvlProgressBar.ClipRect.x, lvlProgressBar.ClipRect.y, lvlProgressBar.ClipRect.width, lvlValue);

                return;
            }

            // A part listed with 0 owned gets an empty bar and no badge. A part missing from
            // UserParts goes on to the normal checks.
            if (GamePartData.UserParts.ContainsKey(partType) && GamePartData.UserParts[partType] == 0)
            {
                iconPartState.gameObject.SetActive(false);
                lvlProgressBar.ClipRect = new Rect(lvlProgressBar.ClipRect.x, lvlProgressBar.ClipRect.y, lvlProgressBar.ClipRect.width, 0);

                return;
            }

            // The badge shows only when all three conditions hold: the level is below max, the
            // upgrade cost is affordable, and the part has upgrades at all.
            if ((CoreData.gameMode.GetPartLevel(partType) < maxLvlUpdate) &&
                       CurrencyManager.CanBuyItem(GamePartData.CostOfUpgrade((int)partType)) && CoreDataShop.AllParts[partType].CountOfUpgrades != 0)
            {
                iconPartState.gameObject.SetActive(true);
                iconPartState.SetSprite(iconUpgradeID);
            }
            else
            {
                iconPartState.gameObject.SetActive(false);
            }

            var upgradeProgress = 1.0f;

            // A maxed or non-upgradable part keeps a full bar with the finished sprite. Otherwise
            // the bar fills to level / max; for example, level 2 of 4 gives 0.5.
            if (CoreData.gameMode.GetPartLevel(partType) == maxLvlUpdate || CoreDataShop.AllParts[partType].CountOfUpgrades == 0)
            {
                lvlProgressBar.SetSprite(finishUpgradetSpriteID);
            }
            else
            {
                lvlProgressBar.SetSprite(canUpgradetSpriteID);
                upgradeProgress = 1.0f / (float)maxLvlUpdate * CoreData.gameMode.GetPartLevel(partType);
            }

            lvlProgressBar.ClipRect = new Rect(lvlProgressBar.ClipRect.x, lvlProgressBar.ClipRect.y, lvlProgressBar.ClipRect.width, upgradeProgress);
        }

        /// <summary>
        /// Handler for the part-upgrade event. It refreshes this slot whatever part type is passed
        /// in.
        /// </summary>
        private void updateStateIcon(CoreDataShop.PartType partType)
        {
            updateStateIcon();
        }
    }
}
