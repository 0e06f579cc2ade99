/*
 * Shop hub with one tile per entry of allCategoryInfo. Awake turns the scene's prefab tile into
 * the first tile and clones the rest, pairing tile i with category i. Start lays the tiles out in
 * a grid and loads each equipment item's viewed flag from PlayerPrefs before the tiles check for
 * new items. Every enable recomputes how many parts and equipment items can still be bought and
 * pushes the per-category counts onto the tiles. Clicking a tile opens the part, equipment or coin
 * shop through SplashController. Disabling unhooks the return button and calls ShowShopTutorial.
 */
using System;
using System.Collections.Generic;
using RC.DataItem;
using UnityEngine;
namespace RC.UI
{
    public class SplashCategoryShop : SplashShopBase
    {
        /// <summary>
        /// количество доступных экипировок
        /// </summary>
        [HideInInspector]
        public int equipAvailableCount = 0;

        /// <summary>
        /// количество доступных комплектующих
        /// </summary>
        [HideInInspector]
        public int partsAvailableCount = 0;

        /// <summary>
        /// кол-во доступных колес
        /// </summary>
        private int availableWheelCount;

        /// <summary>
        /// кол-во доступных рамок
        /// </summary>
        private int availableFrameCount;

        /// <summary>
        /// кол-во доступных доп. матерьялов
        /// </summary>
        private int availableUtilsCount;

        /// <summary>
        /// кол-во доступных кабин
        /// </summary>
        private int availableCockpitsCount;

        /// <summary>
        /// кол-во доступных костюмов
        /// </summary>
        private int availableClothCount;
        /// <summary>
        /// Not only a template: this scene object becomes the first tile, and its size, border,
        /// parent and z are used for every tile.
        /// </summary>
        [SerializeField]
        private PlaneShopCategory planeShopCategoryPrefab;

        /// <summary>
        /// кнопка возврата
        /// </summary>
        [SerializeField]
        private tk2dUIItem btnReturn;
        /// <summary>
        /// Number of columns in the grid; with six categories and the default 3, the tiles form two
        /// rows.
        /// </summary>
        [SerializeField]
        private int XPlaneCount = 3;
        private List<PlaneShopCategory> allPlanes = new List<PlaneShopCategory>();
        /// <summary>
        /// List order fixes tile order, because Awake pairs allPlanes[i] with allCategoryInfo[i].
        /// The handlers are static methods, since a field initializer cannot refer to instance
        /// members.
        /// </summary>
        private List<CategoryInfo> allCategoryInfo = new List<CategoryInfo>()
        {
            new CategoryInfo()
            {
                Category = PlaneGetEquipment.PlaneCategory.wheels,
                SpriteName = "shop_wheels",
                OnClick = openPartShop
            },
            new CategoryInfo()
            {
                Category = PlaneGetEquipment.PlaneCategory.frames,
                SpriteName = "shop_frames",
                OnClick = openPartShop
            },
            new CategoryInfo()
            {
                Category = PlaneGetEquipment.PlaneCategory.utils,
                SpriteName = "shop_utilities",
                OnClick = openPartShop
            },
            new CategoryInfo()
            {
                Category = PlaneGetEquipment.PlaneCategory.cockpits,
                SpriteName = "shop_cockpits",
                OnClick = opneEquipmentShop
            },
            new CategoryInfo()
            {
                Category = PlaneGetEquipment.PlaneCategory.clothes,
                SpriteName = "shop_cloth",
                OnClick = opneEquipmentShop
            },
            new CategoryInfo()
            {                
                Category = PlaneGetEquipment.PlaneCategory.coins,
                SpriteName = "shop_treasure",
                OnClick = delegate(PlaneShopCategory plane)
                {
                    // The coin tile only opens the coin shop and does not sort any content.
                    SplashController.Instance.RegisterOpenedSplash(SplashController.SplashNames.SplashCoinShop);
                }
            }
        };

        protected override void Awake()
        {
            base.Awake();
            // Because the prefab is tile 0, the loop starts at 1; six categories give five clones.
            allPlanes.Add(planeShopCategoryPrefab);
            for (int i = 1; i < allCategoryInfo.Count; i++)
            {
                PlaneShopCategory newPlaneCategory = (PlaneShopCategory)Instantiate(planeShopCategoryPrefab);
                // Clones share the prefab's parent so that the local positions set in
                // SetPlanesToPosition are all measured in the same space.
                newPlaneCategory.transform.parent = planeShopCategoryPrefab.transform.parent;
                allPlanes.Add(newPlaneCategory);
            }
            for (int i = 0; i < allCategoryInfo.Count; i++)
            {
                PlaneShopCategory plane = allPlanes[i];
                CategoryInfo curCategory = allCategoryInfo[i];
                plane.SetContent(curCategory.Category, curCategory.SpriteName, curCategory.OnClick);
            }
        }
        protected override void OnEnable()
        {
            btnReturn.OnRelease += returnBtnClick;
            // Counts are recomputed on every enable, so purchases made since the shop was last
            // shown appear on the tiles.
            CalculateCount();
        }

        protected override void Start()
        {
            base.Start();
            // Layout and viewed flags are set up once, in Start, after Awake has created every
            // tile.
            instantiateShopContent();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void OnDisable()
        {            
            btnReturn.OnRelease -= returnBtnClick;
            // ShowShopTutorial is called every time the shop is hidden.
            ShowShopTutorial();
        }

        /// <summary>
        /// Инстанцируем экземпляры элементов на окне магазина
        /// </summary>
        private void instantiateShopContent()
        {
            SetPlanesToPosition();
            // Определяем показывалась ли нам экипировка
            foreach (KeyValuePair<int, EquipmentData> equipment in CoreDataShop.AllEquipComplect)
            {
                try
                {
                    // The key is "IsEquipmentViewed_" plus the equipment id, defaulting to 0, so
                    // only a stored value of exactly 1 counts as viewed.
                    int isViewed = PlayerPrefs.GetInt("IsEquipmentViewed_" + equipment.Key, 0);
                    equipment.Value.IsViewed = isViewed == 1;
                }
                catch (Exception ex)
                {
                    // A failure for one item is logged and the loop moves on, so the other items
                    // still get their flags.
                    Debug.LogError("SplashCategoryShop.instantiateShopContent : Error loading of " + equipment.Key + " equipment is viewed. Error: " + ex.Message);
                }
            }
            foreach (PlaneShopCategory plane in allPlanes)
            {
                // Runs only after every IsViewed flag has been set by the loop above.
                plane.CheckIsNew();
            }
        }       

        /// <summary>
        /// Расставителя планет
        /// </summary>
        private void SetPlanesToPosition()
        {
            int curColumn = 0;            
            int curRow = 0;            
            // Cell size includes the border on both sides; for example, Width 100 and Border 5
            // give a 110-unit step.
            float w = planeShopCategoryPrefab.Width + 2 * planeShopCategoryPrefab.Border;
            float h = planeShopCategoryPrefab.Height + 2 * planeShopCategoryPrefab.Border;
            // Integer division happens before the float conversion: 6 tiles with 3 columns give 2,
            // and 7 tiles also give 2.
            float YCount = allPlanes.Count / XPlaneCount;            
            for(int i = 0; i < allPlanes.Count; i++)
            {
                PlaneShopCategory plane = allPlanes[i];
                // Wraps to a new row once a row holds XPlaneCount tiles; with 3 columns, tile
                // index 3 starts row 1.
                if (i >= XPlaneCount - 1 && curColumn == XPlaneCount)
                {
                    curColumn = 0;
                    curRow++;
                }                
                // Centres columns on zero: with 3 columns and a 110 step, x is -110, 0 and 110.
                float posX = (-XPlaneCount/2f + curColumn + 0.5f) * w;
                // Centres rows on zero: with 2 rows, row 0 sits at +0.5h and row 1 at -0.5h.
                float posY = (YCount/2 - curRow - 0.5f) * h;
                // Keeps the prefab's z so all tiles share one depth.
                plane.transform.localPosition = new Vector3(posX, posY, planeShopCategoryPrefab.transform.localPosition.z);
                curColumn++;
            }
        }
        /// <summary>
        /// Подсчитываем кол-во доступных для покупки запчастей
        /// и прочей экипировки
        /// </summary>
        public void CalculateCount()
        {
            equipAvailableCount = 0;
            partsAvailableCount = 0;
            availableWheelCount = CoreDataShop.GetMaxPurchasePartsOfType(CoreDataShop.PartCategory.Wheel, PlaneGetEquipment.PlaneCategory.wheels);
            availableFrameCount = CoreDataShop.GetMaxPurchasePartsOfType(CoreDataShop.PartCategory.Box, PlaneGetEquipment.PlaneCategory.frames);
            // The utilities count is the sum of three part categories: Buff, Energy and Special.
            availableUtilsCount = CoreDataShop.GetMaxPurchasePartsOfType(CoreDataShop.PartCategory.Buff, PlaneGetEquipment.PlaneCategory.utils) +
                                    CoreDataShop.GetMaxPurchasePartsOfType(CoreDataShop.PartCategory.Energy, PlaneGetEquipment.PlaneCategory.utils) +
                                    CoreDataShop.GetMaxPurchasePartsOfType(CoreDataShop.PartCategory.Special, PlaneGetEquipment.PlaneCategory.utils);

            availableCockpitsCount = CoreDataShop.GetMaxPurchaseEquipmentOfType(CoreDataShop.EquipmentPackType.cockpit, PlaneGetEquipment.PlaneCategory.cockpits);
            // The clothes count is the sum of three equipment pack types: bottom_part, helmet and
            // top_part.
            availableClothCount = CoreDataShop.GetMaxPurchaseEquipmentOfType(CoreDataShop.EquipmentPackType.bottom_part, PlaneGetEquipment.PlaneCategory.clothes) +
                                CoreDataShop.GetMaxPurchaseEquipmentOfType(CoreDataShop.EquipmentPackType.helmet, PlaneGetEquipment.PlaneCategory.clothes) +
                                CoreDataShop.GetMaxPurchaseEquipmentOfType(CoreDataShop.EquipmentPackType.top_part, PlaneGetEquipment.PlaneCategory.clothes);
            
            partsAvailableCount = availableWheelCount + availableFrameCount + availableUtilsCount;
            equipAvailableCount = availableCockpitsCount + availableClothCount;
            
            // The coins tile matches no case, so its AvailableCount is never set here.
            foreach (PlaneShopCategory item in allPlanes)
            {
                switch (item.category)
                {
                    case PlaneGetEquipment.PlaneCategory.wheels:
                        item.AvailableCount = availableWheelCount;
                        break;
                    case PlaneGetEquipment.PlaneCategory.frames:
                        item.AvailableCount = availableFrameCount;
                        break;
                    case PlaneGetEquipment.PlaneCategory.utils:
                        item.AvailableCount = availableUtilsCount;
                        break;
                    case PlaneGetEquipment.PlaneCategory.cockpits:
                        item.AvailableCount = availableCockpitsCount;
                        break;
                    case PlaneGetEquipment.PlaneCategory.clothes:
                        item.AvailableCount = availableClothCount;
                        break;
                }
            }            
        }        

        /// <summary>
        /// закрываем окно
        /// </summary>
        private void returnBtnClick()
        {
            // Calls the base implementation explicitly; calling menuUIItemClick without base would
            // hit the override below and recurse forever.
            base.menuUIItemClick();
        }    

        /// <summary>
        /// Sends the base menu-click path through the same return handling as the return button.
        /// </summary>
        protected override void menuUIItemClick()
        {
            returnBtnClick();            
        }

        private static void openPartShop(PlaneShopCategory plane)
        {
            // Opens the part shop through the controller and then sorts it by the clicked tile's
            // category.
            SplashController.Instance.RegisterOpenedSplash(SplashController.SplashNames.SplashPartShop);
            SplashController.Instance.splashPartShop.SortShopContentByType(plane.category);
        }

        private static void opneEquipmentShop(PlaneShopCategory plane)
        {
            // Same flow as openPartShop, but for the equipment shop.
            SplashController.Instance.RegisterOpenedSplash(SplashController.SplashNames.SplashEquipmentShop);
            SplashController.Instance.splashEquipmentShop.SortShopContentByType(plane.category);
        }
    }
}
