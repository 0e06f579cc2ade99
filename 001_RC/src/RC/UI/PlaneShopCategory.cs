/*
 * Drives one category tile in the plane shop. SetContent sets the category, icon and click
 * callback. The tile shows a sale badge when an active Discount25 event targets its category, a
 * new-item badge when an unlocked, unviewed item of its category has InVersion of at least 130,
 * and a count badge while AvailableCount is positive. The click handler is attached only between
 * OnEnable and OnDisable. The new badge is rechecked on enable only after CheckIsNew has run once.
 */
#region

using System;
using RC.DataItem;
using UnityEngine;

#endregion

namespace RC.UI
{
    public class PlaneShopCategory : BasePlane
    {
        /// <summary>
        /// Call this before the tile can be clicked, because OnCategoryClicked invokes onClick
        /// directly. The sale badge is rechecked here because the category may have changed since
        /// OnEnable.
        /// </summary>
        public void SetContent(PlaneGetEquipment.PlaneCategory category, string spriteName, Action<PlaneShopCategory> onClickAction)
        {
            onClick = onClickAction;
            this.category = category;
            icon.SetSprite(spriteName);

            checkSale();
        }

        [SerializeField] tk2dSprite icon;
        [SerializeField] tk2dSprite newItemSprite;
        [SerializeField] tk2dSprite saleSprite;
        [SerializeField] PartManager partManager;
        [SerializeField] ShadowTextMesh availableCountTextMesh;

        [HideInInspector]
        public PlaneGetEquipment.PlaneCategory category;

        /// <summary>
        /// Set by the first CheckIsNew call. Until then, OnEnable skips the new-item scan.
        /// </summary>
        bool isDataFilled;

        private int _availableCount;

        /// <summary>
        /// Setting the count refreshes the badge at once. Awake also refreshes it, so a count of 0
        /// hides the badge from the start.
        /// </summary>
        public int AvailableCount
        {
            get
            {
                return _availableCount;
            }
            set
            {
                _availableCount = value;
                updateTextMeshCount();
            }
        }

        Action<PlaneShopCategory> onClick;

        tk2dUIItem uiItemCache; 
        /// <summary>
        /// Falls back to GetComponent and caches the result when uiItemCache is still empty.
        /// </summary>
        tk2dUIItem uiItem
        {
            get
            {
                if (uiItemCache == null)
                {
                    uiItemCache = GetComponent<tk2dUIItem>();
                }
                return uiItemCache;
            }
        }

        AudioManager.ClipNameID clickTypeCache = AudioManager.ClipNameID.Click_base;
        public AudioManager.ClipNameID clickType
        {
            get { return clickTypeCache; }
            set { clickTypeCache = value; }
        }

        void Awake()
        {
            uiItemCache = GetComponent<tk2dUIItem>();
            updateTextMeshCount();
        }

        void OnEnable()
        {
            if (isDataFilled) CheckIsNew();
            uiItem.OnClick += OnCategoryClicked;
            checkSale();
        }

        void OnDisable()
        {
            uiItem.OnClick -= OnCategoryClicked;
            // The new badge stays hidden after re-enabling unless CheckIsNew finds a match again.
            newItemSprite.gameObject.SetActive(false);
        }

        /// <summary>
        /// Scans equipment sets first and then parts, and shows the new badge at the first match
        /// for this tile's category. Locked items are skipped, as are event items while their event
        /// is inactive. Equipment only counts for cockpits and clothes, and parts only for wheels,
        /// frames and utils. Utils takes every part category except Wheel and Box.
        /// </summary>
        public void CheckIsNew()
        {
            isDataFilled = true;
            foreach (var equip in CoreDataShop.AllEquipComplect)
            {
                if (CoreDataShop.IsLockedEquip(equip.Key)) continue;
                if(!CoreData.ActiveSpecialEvents.Contains("Xmas2015") && equip.Value.EquipmentOfEvent != CoreDataShop.GameSpecialEvents.None) continue;

                if (category == PlaneGetEquipment.PlaneCategory.cockpits)
                {
                    if (equip.Value.PackType == CoreDataShop.EquipmentPackType.cockpit && !equip.Value.IsViewed && equip.Value.InVersion >= 130)
                    {
                        newItemSprite.gameObject.SetActive(true);
                        return;
                    }
                }
                else if (category == PlaneGetEquipment.PlaneCategory.clothes)
                {
                    if (equip.Value.PackType == CoreDataShop.EquipmentPackType.helmet || equip.Value.PackType == CoreDataShop.EquipmentPackType.bottom_part || equip.Value.PackType == CoreDataShop.EquipmentPackType.top_part)
                    {
                        // Clothing also needs a Money price other than -1 to count as new.
                        if (!equip.Value.IsViewed && equip.Value.CurrencyPrice.Money != -1  && equip.Value.InVersion >= 130)
                        {
                            newItemSprite.gameObject.SetActive(true);
                            return;
                        }
                    }
                }
            }
            foreach (var partCom in CoreDataShop.AllParts)
            {
                if (CoreDataShop.IsLockedPart(partCom.Key)) continue;
                if (!CoreData.ActiveSpecialEvents.Contains(CoreDataShop.XmasEvent.EventName) && partCom.Value.PartOfEvent != CoreDataShop.GameSpecialEvents.None) continue;

                if (category == PlaneGetEquipment.PlaneCategory.wheels)
                {
                    // Category and version are read from the AllParts entry keyed by PartType,
                    // while the new flag is keyed by the part's own key. A key missing from
                    // NewParts counts as not new.
                    if (CoreDataShop.AllParts[partCom.Value.PartType].Category == CoreDataShop.PartCategory.Wheel && RoverPart.GamePartData.NewParts.ContainsKey(partCom.Key) && RoverPart.GamePartData.NewParts[partCom.Key] && CoreDataShop.AllParts[partCom.Value.PartType].InVersion >= 130)
                    {
                        newItemSprite.gameObject.SetActive(true);
                        return;
                    }
                }
                else if (category == PlaneGetEquipment.PlaneCategory.frames)
                {
                    if (CoreDataShop.AllParts[partCom.Value.PartType].Category == CoreDataShop.PartCategory.Box && RoverPart.GamePartData.NewParts.ContainsKey(partCom.Key) && RoverPart.GamePartData.NewParts[partCom.Key] && CoreDataShop.AllParts[partCom.Value.PartType].InVersion >= 130)
                    {
                        newItemSprite.gameObject.SetActive(true);
                        return;
                    }
                }
                else if (category == PlaneGetEquipment.PlaneCategory.utils)
                {
                    if (CoreDataShop.AllParts[partCom.Value.PartType].Category != CoreDataShop.PartCategory.Wheel && CoreDataShop.AllParts[partCom.Value.PartType].Category != CoreDataShop.PartCategory.Box && RoverPart.GamePartData.NewParts.ContainsKey(partCom.Key) && RoverPart.GamePartData.NewParts[partCom.Key] && CoreDataShop.AllParts[partCom.Value.PartType].InVersion >= 130)
                    {
                        newItemSprite.gameObject.SetActive(true);
                        return;
                    }
                }
                // This runs for each part that does not match, so the badge is cleared. A later
                // matching part still turns it back on and returns.
                newItemSprite.gameObject.SetActive(false);
            }
            
        }

        void checkSale()
        {
            saleSprite.gameObject.SetActive(false);
            // The badge is hidden first and is shown only if all three event conditions hold.
            if (GameEventsData.SomeGameEventIsActive)
            {
                var gameEvent = GameEventsData.ActiveGameEvent;
                if (gameEvent.CurrentEventTarget == GameEvent.EventTarget.PlaneCategory && gameEvent.CurrentEventType == GameEvent.EventType.Discount25 &&
                    gameEvent.HasCategory(category))
                {
                    saleSprite.gameObject.SetActive(true);
                }
            }
        }

        void updateTextMeshCount()
        {
            // The whole parent object is toggled, not just the text. For example, a count of 3
            // shows "3", while 0 or a negative count hides the badge.
            if (AvailableCount > 0)
            {
                availableCountTextMesh.transform.parent.gameObject.SetActive(true);
                availableCountTextMesh.setText(AvailableCount.ToString());
            }
            else
            {
                availableCountTextMesh.transform.parent.gameObject.SetActive(false);
            }
        }

        void OnCategoryClicked()
        {
            onClick(this);
            AudioManager.PlayFx(clickTypeCache);
        }
    }
}
