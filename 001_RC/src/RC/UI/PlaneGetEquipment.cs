/*
 * A shop card that shows either a rover part (wheels, frames, utils) or an equipment item
 * (cockpits, clothes, decors). Its front face holds the icon, price and main button, and its back
 * face holds part properties or a perk text. One of the two SetContent overloads fills the card,
 * and parts are then kept current by UpdateContent. setSubWin can attach the card to a pack
 * splash, and after that the button opens the splash instead of raising BtnClick. Static shop
 * events move equipment cards into the Purchased or Use state, and the card clears its "new" flag
 * when it becomes visible. The discount in gameCoins and the click sound in planeState both read
 * category, so category must be assigned before them.
 */
using UnityEngine;
using DG.Tweening;
using RC.RoverPart;
using RC.Currency;
using RC.DataItem;

namespace RC.UI
{
    /// <summary>
    /// ui-модуль для покупки и одевания деталей и экипировки
    /// </summary>
    public class PlaneGetEquipment : BasePlane
    {
        /// <summary>
        /// Def shows the price. Purchased keeps the button and relabels it as equip. Use hides the
        /// button and shows the use label and the under-button text.
        /// </summary>
        public enum PlaneState
        {
            Def,
            Use,
            Purchased
        }

        /// <summary>
        /// The face currently shown, recorded by SetFrontSide and SetBackSide.
        /// </summary>
        public enum PlaneSide
        {
            Front,
            Back
        }

        /// <summary>
        /// wheels, frames and utils are handled as parts keyed by PartType, and cockpits, clothes
        /// and decors as equipment keyed by ID. coins and None match no branch in this class's
        /// switches, and None also turns off the event discount.
        /// </summary>
        public enum PlaneCategory
        {
            wheels,
            frames,
            utils,
            cockpits,
            clothes,
            decors,
            coins,
            None
        }

        #region SERIALIZABLE_FIELD

        [System.Serializable]
        public struct FrontSide
        {
            public Transform frontSideRoot;
            public ShadowTextMesh gameCoinsMesh;
            public tk2dSprite iconSprite;
            public tk2dSprite useLabelSprite;
            public tk2dSprite newItemSprite;
            public Transform labelTransform;
            public ShadowTextMesh labelMesh;
            public tk2dTextMesh annotationMesh;
            public tk2dTextMesh underbuttonText;
            public ShadowTextMesh countPartMesh;
            public BaseButton button;
            public tk2dTextMesh avalibleText;
            public VisibleAlerter visibleAlerter;
            public BaseButton btnViewInfo;
        }

        [System.Serializable]
        public struct BackSide
        {
            public Transform backSideRoot;
            public Transform labelTransform;
            public ShadowTextMesh labelMesh;
            public tk2dTextMesh annotationMesh;
            public float distanceBeetwenProperties;
            public Transform propertiesRoot;
            public Transform propertyPrefab;
            public BaseButton btnCloseInfo;
            public PropertyRow[] propertyRows;
            public Transform perkTransform;
            public ShadowTextMesh perkAnnotationMesh;
        }

        /// <summary>
        /// One stat line on the back face: the localized name, the value at the part's current
        /// level, and an upgrade bar.
        /// </summary>
        [System.Serializable]
        public struct PropertyRow
        {
            public Transform propertyRowRoot;
            public tk2dTextMesh nameMesh;
            public tk2dTextMesh valueMesh;
            public PartUpgradeBar upgradeBar;
        }

        #endregion

        [SerializeField]
        private FrontSide frontSide;
        [SerializeField]
        private BackSide backSide;
        [SerializeField]
        private AnimationCurve coupCurve;

        /// <summary>
        /// Raised by the main button only while no pack splash is attached (subWin is Null).
        /// </summary>
        public System.EventHandler BtnClick = delegate { };

        private PlaneSide planeSideCache;
        private PlaneState planeStateCache;
        private CurrencyItem gameCoinsCache;
        private CoreDataShop.EquipmentPackType equipmentTypeCache;
        private CoreDataShop.PartType partTypeCache;
        /// <summary>
        /// For part cards this holds the PartType cast to int, so purchase, lock and event checks
        /// can compare one ID for both kinds of card.
        /// </summary>
        private int equipmentIDCache;
        /// <summary>
        /// Starts at None, which skips the discount and every category-specific branch until a
        /// value is assigned.
        /// </summary>
        private PlaneCategory categoryCache = PlaneCategory.None;
        /// <summary>
        /// Null means the card sells directly. Any other value names the splash the button opens,
        /// and the price text then reads GET.
        /// </summary>
        private SplashController.SplashNames subWin = SplashController.SplashNames.Null;
        private string gameVersion;

        /// <summary>
        /// Horizontal margin kept free on each side of the label when it is scaled to fit.
        /// </summary>
        private readonly float padding = 0.5f;
        /// <summary>
        /// Fixed icon offsets for equipment cards, with cockpit icons placed higher; part icons are
        /// centred on their own bounds instead.
        /// </summary>
        private readonly Vector3 positionIconForEquip = new Vector3(0, -0.3f, 0);
        private readonly Vector3 positionIconForCockpitEquip = new Vector3(0, 0.6f, 0);

        #region PROPERTIES

        public PlaneSide planeSide
        {
            get
            {
                return planeSideCache;
            }
        }

        public PlaneState planeState
        {
            get
            {
                return planeStateCache;
            }

            // Chooses the button's click sound. Purchased and Use make the same choice: the
            // put-part sound for cockpits and the clothes sound for every other category.
            set
            {
                planeStateCache = value;

                switch(planeStateCache)
                {
                    case PlaneState.Def:
                        frontSide.button.clickType = AudioManager.ClipNameID.Click_base;
                        break;
                    case PlaneState.Purchased:
                        if(category == PlaneCategory.cockpits)
                        {
                            frontSide.button.clickType = AudioManager.ClipNameID.Click_putpart;
                        }
                        else
                        {
                            frontSide.button.clickType = AudioManager.ClipNameID.Click_clothes;
                        }
                        break;
                    case PlaneState.Use:
                        if (category == PlaneCategory.cockpits)
                        {
                            frontSide.button.clickType = AudioManager.ClipNameID.Click_putpart;
                        }
                        else
                        {
                            frontSide.button.clickType = AudioManager.ClipNameID.Click_clothes;
                        }
                        break;
                    default:
                        frontSide.button.clickType = AudioManager.ClipNameID.Click_base;
                        break;
                }

            }
        }

        public PlaneCategory category
        {
            get
            {
                return categoryCache;
            }
            set
            {
                categoryCache = value;
            }
        }

        public CurrencyItem gameCoins
        {
            get
            {
                return gameCoinsCache;
            }
            // Assigning null is ignored, so the previous price stays.
            set
            {
                // The discount is written into a copy, so the caller's object keeps its price.
                var valuecache = value;

                if (valuecache != null)
                {
                    // The discount needs a positive price, a category other than None and an
                    // active game event that targets plane categories with type Discount25.
                    if (valuecache.Money > 0 && category != PlaneCategory.None && GameEventsData.SomeGameEventIsActive)
                    {
                        var ae = GameEventsData.ActiveGameEvent;

                        if (ae.CurrentEventTarget == GameEvent.EventTarget.PlaneCategory && ae.CurrentEventType == GameEvent.EventType.Discount25)
                        {
                            // Only wheels, clothes, frames, utils and cockpits can be discounted,
                            // and only when the event lists this card's category; decors and coins
                            // never are.
                            if (ae.HasCategory(PlaneCategory.wheels) && category == PlaneCategory.wheels ||
                                ae.HasCategory(PlaneCategory.clothes) && category == PlaneCategory.clothes ||
                                ae.HasCategory(PlaneCategory.frames) && category == PlaneCategory.frames ||
                                ae.HasCategory(PlaneCategory.utils) && category == PlaneCategory.utils ||
                                ae.HasCategory(PlaneCategory.cockpits) && category == PlaneCategory.cockpits)
                            {
                                // The cut is truncated, so the price rounds up: for a price of
                                // 150, 150*0.25 = 37.5 becomes 37 and the shown price is 113.
                                valuecache = new CurrencyItem(valuecache.Money - (int)(valuecache.Money * 0.25), valuecache.CurrencyType);
                            }
                        }
                    }

                    gameCoinsCache = valuecache;
                }
            }
        }


        public CoreDataShop.EquipmentPackType equipmentType
        {
            get
            {
                return equipmentTypeCache;
            }
        }

        public CoreDataShop.PartType partType
        {
            get
            {
                return partTypeCache;
            }
        }

        public int equipmentID
        {
            get
            {
                return equipmentIDCache;
            }
        }

        public override float Border
        {
            get
            {
                return base.Border + 0.15f;
            }
        }

        #endregion

        #region BASE_UI_PLANE

        /// <summary>
        /// Visibility and shop events are attached only while the card is enabled, so a disabled
        /// card misses purchase and activation events. The button handlers attached in Start stay
        /// until OnDestroy.
        /// </summary>
        private void OnEnable()
        {
            frontSide.visibleAlerter.OnObjectVisible += OnVisibleAction;
            frontSide.visibleAlerter.OnObjectInvisible += OnInvisibleAction;
            CoreDataShop.NewEquipmentIsActive += equipmentIsActive;
            CoreDataShop.NewEquipmentWasPurchased += equipmentWasPurchased;
        }

        protected override void Start()
        {
            base.Start();

            frontSide.button.OnButtonClick += buttonClick;
            frontSide.btnViewInfo.OnButtonClick += onBtnViewInfoClick;
            backSide.btnCloseInfo.OnButtonClick += onBtnCloseInfoClick;
        }

        protected override void Update()
        {
            base.Update();
        }

        private void OnDisable()
        {
            frontSide.visibleAlerter.OnObjectVisible -= OnVisibleAction;
            frontSide.visibleAlerter.OnObjectInvisible -= OnInvisibleAction;
            CoreDataShop.NewEquipmentIsActive -= equipmentIsActive;
            CoreDataShop.NewEquipmentWasPurchased -= equipmentWasPurchased;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            frontSide.button.OnButtonClick -= buttonClick;
            frontSide.btnViewInfo.OnButtonClick -= onBtnViewInfoClick;
            backSide.btnCloseInfo.OnButtonClick -= onBtnCloseInfoClick;
        }

        #endregion

        #region VISIBLE_ALERTER

        /// <summary>
        /// Clears the "new" flag once the card is seen, both in saved data and in the in-memory
        /// records. The marker sprite itself is not touched here; UpdateNewLabel redraws it.
        /// </summary>
        private void OnVisibleAction()
        {
            switch(category)
            {
                case PlaneCategory.cockpits:
                case PlaneCategory.clothes:
                case PlaneCategory.decors:
                    CoreDataSaver.SaveIsEquipmentNew(equipmentIDCache, false);

                    if(CoreDataShop.AllEquipComplect.ContainsKey(equipmentID))
                    {
                        CoreDataShop.AllEquipComplect[equipmentID].IsViewed = true;
                    }
                    break;
                case PlaneCategory.wheels:
                case PlaneCategory.frames:
                case PlaneCategory.utils:
                    CoreDataSaver.SaveIsPartNew(partType, false);

                    if (CoreDataShop.AllParts.ContainsKey(partType))
                    {
                        CoreDataShop.AllParts[partType].IsViewed = true;
                    }

                    if (GamePartData.NewParts.ContainsKey(partType))
                    {
                        GamePartData.NewParts[partType] = false;
                    }
                    break;
            }
        }

        private void OnInvisibleAction()
        {
        }

        #endregion

        #region SETUP_PLANE

        /// <summary>
        /// Attaches the card to a pack splash unless the item is already purchased or locked; in
        /// those cases subWin keeps its current value.
        /// </summary>
        public void setSubWin(SplashController.SplashNames name)
        {
            if (CoreDataShop.ListPurchasedEquipmentId.Contains(equipmentID))
            {
                return;
            }

            // An ID equal to the part enum value is treated as a part card here.
            if (equipmentID == (int)partType && CoreDataShop.IsLockedPart(partType))
            {
                return;
            }

            if (partType == CoreDataShop.PartType.None && CoreDataShop.IsLockedEquip(equipmentID))
            {
                return;
            }

            // If the splash is missing or is not a SplashForPack, nothing is attached and subWin
            // is unchanged.
            var splash = SplashController.Instance.GetSplash(name) as SplashForPack;

            if(splash != null)
            {
                splash.AddPlane(this);
                subWin = name;
            }
        }

        /// <summary>
        /// Detaches the card from its splash and redraws it. Equipment cards take the given state,
        /// and Def only rewrites the price. Part cards ignore the state and rebuild through
        /// UpdateContent, which now shows the price again because subWin is Null.
        /// </summary>
        public void ResetSubWin(PlaneState state = PlaneState.Def)
        {
            subWin = SplashController.SplashNames.Null;

            switch(category)
            {
                case PlaneCategory.cockpits:
                case PlaneCategory.clothes:
                case PlaneCategory.decors:
                    switch(state)
                    {
                        case PlaneState.Def:
                            frontSide.gameCoinsMesh.setText(gameCoins.FormattedValue);
                            break;
                        case PlaneState.Purchased:
                            SetPurchasedState();
                            break;
                        case PlaneState.Use:
                            SetUseState();
                            break;
                    }
                    break;
                case PlaneCategory.wheels:
                case PlaneCategory.frames:
                case PlaneCategory.utils:
                    UpdateContent(partType);
                    break;
            }
        }

        /// <summary>
        /// Updatecontent without changing icon
        /// </summary>
        /// <param name="partType"></param>
        public void UpdateContent(CoreDataShop.PartType partType)
        {
            // Redraws the counts, button and stat values of a part card from its owned count and
            // its current level.
            int gamepartCount = GamePartData.GetCountOfPart(partType);
            int shopPartCount = CoreDataShop.AllParts[partType].CountOfParts;

            // A locked part, or one whose owned count has reached the shop count, hides the button
            // and shows the under-button text, which SetContent sets to sold out.
            if (CoreDataShop.IsLockedPart(partType) || gamepartCount == shopPartCount)
            {
                frontSide.underbuttonText.gameObject.SetActive(true);
                frontSide.button.gameObject.SetActive(false);
            }
            else
            {
                // The price is fetched again on every refresh, so a change in shop pricing or in
                // the event discount shows up here.
                if(subWin == SplashController.SplashNames.Null)
                {
                    gameCoins = CoreDataShop.GetCurrencyPriceOfPart(partType, false);
                    frontSide.gameCoinsMesh.setText(gameCoins.FormattedValue);
                }
                else
                {
                    frontSide.gameCoinsMesh.setText(TextPresets.Get(TextPresets.GET));
                }

                frontSide.button.gameObject.SetActive(true);
                frontSide.underbuttonText.gameObject.SetActive(false);
            }

            frontSide.countPartMesh.gameObject.SetActive(true);
            // For example, 2 owned out of 5 sold gives "2/5".
            frontSide.countPartMesh.setText(gamepartCount + "/" + shopPartCount);

            var partPropertiesList = CoreDataShop.AllParts[partType].AllPartsPropertiesInfo;

            for (int i = 0; i < backSide.propertyRows.Length; i++)
            {
                if(i < partPropertiesList.Count)
                {
                    var curRow = backSide.propertyRows[i];

                    int currentLvlOfPart = GamePartData.GetPartLevel(partType);

                    // The value is rounded up for display, so 12.2 is shown as 13. This loop only
                    // writes values; SetContent decides which rows are visible.
                    curRow.valueMesh.text = Mathf.CeilToInt(partPropertiesList[i].GetValueWithLevel(currentLvlOfPart)).ToString();
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Caches the part type and ID first because setSubWin reads them, and calls setSubWin
        /// before UpdateContent so the price text follows the splash choice.
        /// </summary>
        public void SetContent(CoreDataShop.PartType partType)
        {
            frontSide.useLabelSprite.gameObject.SetActive(false);

            partTypeCache = partType;
            equipmentIDCache = (int)partType;

            setSubWin(CoreDataShop.AllParts[partType].SubWin);

            UpdateContent(partType);

            if (CoreDataShop.AllParts.ContainsKey(partType))
            {
                frontSide.labelMesh.setText(TextPresets.Get(CoreDataShop.AllParts[partType].LocalizationCodeName));
                backSide.labelMesh.setText(TextPresets.Get(CoreDataShop.AllParts[partType].LocalizationCodeName));

                // The scale is (Width - 2*padding) / text length, capped at 1. With Width 3 and a
                // text length of 4 it is 2/4 = 0.5; with a text length of 1.5 it stays at 1.
                frontSide.labelTransform.localScale = Vector3.one * Mathf.Clamp01((Width - padding * 2) / frontSide.labelMesh.getTextLenght());
                backSide.labelTransform.transform.localScale = Vector3.one * Mathf.Clamp01((Width - padding * 2) / backSide.labelMesh.getTextLenght());

                frontSide.annotationMesh.text = TextPresets.Get(CoreDataShop.AllParts[partType].LocalizationCodeAnnotation);
                backSide.annotationMesh.text = TextPresets.Get(CoreDataShop.AllParts[partType].LocalizationCodeFullAnnotation);
            }
            else
            {
                frontSide.labelMesh.setText(TextPresets.Get(TextPresets.EMPTY_PLANE_LABEL));
                backSide.labelMesh.setText(TextPresets.Get(TextPresets.EMPTY_PLANE_LABEL));

                frontSide.annotationMesh.text = TextPresets.Get(TextPresets.EMPTY_ANNOTATION);
                backSide.annotationMesh.text = TextPresets.Get(TextPresets.EMPTY_ANNOTATION);
            }

            if (CoreDataShop.AllParts.ContainsKey(partType))
            {
                // Items with InVersion below 130 never show the new marker. If NewParts has no
                // entry for the part, the marker is left as it was.
                if (CoreDataShop.AllParts[partType].InVersion < 130)
                {
                    frontSide.newItemSprite.gameObject.SetActive(false);
                }
                else
                {
                    if (GamePartData.NewParts.ContainsKey(partType))
                    {
                        if (GamePartData.NewParts[partType])
                        {
                            frontSide.newItemSprite.gameObject.SetActive(true);
                        }
                        else
                        {
                            frontSide.newItemSprite.gameObject.SetActive(false);
                        }
                    }
                }
            }

            frontSide.iconSprite.SetSprite((int)partType);
            // Moving the sprite by minus its bounds centre puts the visual centre of the icon at
            // the card's origin.
            frontSide.iconSprite.transform.localPosition = -frontSide.iconSprite.GetBounds().center;

            planeState = PlaneState.Def;
            frontSide.underbuttonText.text = TextPresets.Get(TextPresets.SOLD_OUT);
            frontSide.underbuttonText.Commit();

            frontSide.btnViewInfo.gameObject.SetActive(true);

            var partPropertiesList = CoreDataShop.AllParts[partType].AllPartsPropertiesInfo;

            for (int i = 0; i < backSide.propertyRows.Length; i++)
            {
                var curRow = backSide.propertyRows[i];

                if (i < partPropertiesList.Count)
                {
                    var curProperty = partPropertiesList[i];

                    PartPropertyInfo.PartPropertyInfoType partpropertyinfotype = curProperty.PartType;

                    curRow.propertyRowRoot.gameObject.SetActive(true);
                    curRow.nameMesh.text = TextPresets.Get(TextPresets.PartPropertiesName[partpropertyinfotype]);

                    curRow.upgradeBar.SetCurrentUpgradeValue = curProperty.GetValueWithLevel(GamePartData.GetPartLevel(partType));
                    // The bar limit is the level-0 value plus one upgrade step per possible level:
                    // a base of 10, a step of 2 and a max level of 5 give a limit of 20.
                    curRow.upgradeBar.SetUpgradeLimit = curProperty.GetValueWithLevel(0) + curProperty.UpgradeValue * GamePartData.GetPartMaxLvlUpdate(partType);
                }
                else
                {
                    curRow.propertyRowRoot.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Fills an equipment card. The price goes through the gameCoins setter so the event
        /// discount applies, and the part-only count and availability texts are hidden.
        /// </summary>
        public void SetContent(CurrencyItem gameCoins, CoreDataShop.EquipmentPackType equipmentType, int equipmentID, string labelText)
        {
            frontSide.useLabelSprite.gameObject.SetActive(false);
            frontSide.countPartMesh.gameObject.SetActive(false);
            frontSide.avalibleText.gameObject.SetActive(false);

            this.gameCoins = gameCoins;
            equipmentTypeCache = equipmentType;
            equipmentIDCache = equipmentID;

            setSubWin(CoreDataShop.AllEquipComplect[equipmentID].SubWin);

            frontSide.iconSprite.SetSprite(equipmentID);
            frontSide.iconSprite.transform.localPosition = equipmentTypeCache == CoreDataShop.EquipmentPackType.cockpit ? positionIconForCockpitEquip : positionIconForEquip;

            if (subWin == SplashController.SplashNames.Null)
            {
                frontSide.gameCoinsMesh.setText(this.gameCoins.FormattedValue);
            }
            else
            {
                frontSide.gameCoinsMesh.setText(TextPresets.Get(TextPresets.GET));
            }

            planeState = PlaneState.Def;

            if (CoreDataShop.AllEquipComplect.ContainsKey(equipmentID))
            {
                if (CoreDataShop.AllEquipComplect[equipmentID].InVersion < 130)
                {
                    frontSide.newItemSprite.gameObject.SetActive(false);
                }
                else
                {
                    // A new-era item shows the marker until its record is marked viewed, which
                    // OnVisibleAction does.
                    frontSide.newItemSprite.gameObject.SetActive(CoreDataShop.AllEquipComplect[equipmentIDCache].IsViewed == false);
                }

                var labelCode = TextPresets.Get(CoreDataShop.AllEquipComplect[equipmentID].LocalizationCodeName);
                // An empty annotation code gives an empty perk text; otherwise the code is
                // localized.
                var perkCode = CoreDataShop.AllEquipComplect[equipmentID].LocalizationCodeAnnotation.Equals(string.Empty) ? string.Empty : TextPresets.Get(CoreDataShop.AllEquipComplect[equipmentID].LocalizationCodeAnnotation);

                frontSide.labelMesh.setText(labelCode);
                frontSide.labelMesh.transform.localScale = Vector3.one * Mathf.Clamp01((Width - padding * 2) / frontSide.labelMesh.getTextLenght());


                frontSide.annotationMesh.gameObject.SetActive(false);

                // Without perk text there is nothing to show on the back face, so the info button
                // is hidden.
                if (perkCode == null || perkCode.Equals(string.Empty))
                {
                    frontSide.btnViewInfo.gameObject.SetActive(false);
                }
                else
                {
                    backSide.labelMesh.setText(labelCode);
                    backSide.labelTransform.transform.localScale = Vector3.one * Mathf.Clamp01((Width - padding * 2) / backSide.labelMesh.getTextLenght());
                    backSide.perkAnnotationMesh.setText(perkCode);
                    backSide.perkTransform.gameObject.SetActive(true);

                    frontSide.btnViewInfo.gameObject.SetActive(true);
                }
            }

            // Equipment cards never use the part annotation or the property rows on the back face.
            backSide.annotationMesh.gameObject.SetActive(false);
            backSide.propertiesRoot.gameObject.SetActive(false);

            // This text appears when SetUseState shows the under-button text.
            frontSide.underbuttonText.text = TextPresets.Get(TextPresets.EQUIPPED);
        }

        #endregion

        #region FRONT_BACK_SIDE

        /// <summary>
        /// Does nothing if the target face is already recorded. Otherwise it squashes the card to
        /// zero width in 0.125 s, swaps faces at that point and scales back in 0.125 s along
        /// coupCurve, 0.25 s in all. planeSideCache changes only when the swap callback runs,
        /// halfway through.
        /// </summary>
        public void ShowSide(PlaneSide side)
        {
            if(planeSideCache != side)
            {
                var seq = DOTween.Sequence();

                seq.Append(transform.DOScale(new Vector3(0, 1, 1), 0.125f));

                switch(side)
                {
                    case PlaneSide.Front:
                        seq.AppendCallback(SetFrontSide);
                        break;
                    case PlaneSide.Back:
                        seq.AppendCallback(SetBackSide);
                        break;
                }

                seq.Append(transform.DOScale(1, 0.125f).SetEase(coupCurve));

                seq.Play();

            }
        }

        /// <summary>
        /// Switches faces instantly; ShowSide calls this in the middle of its animation.
        /// </summary>
        public void SetFrontSide()
        {
            backSide.backSideRoot.gameObject.SetActive(false);
            frontSide.frontSideRoot.gameObject.SetActive(true);
            planeSideCache = PlaneSide.Front;
        }

        public void SetBackSide()
        {
            frontSide.frontSideRoot.gameObject.SetActive(false);
            backSide.backSideRoot.gameObject.SetActive(true);
            planeSideCache = PlaneSide.Back;
        }

        #endregion

        #region TARGET_RESULT

        /// <summary>
        /// Marks the item as currently equipped: the button is hidden and the under-button text and
        /// use label are shown.
        /// </summary>
        public void SetUseState()
        {
            frontSide.underbuttonText.gameObject.SetActive(true);
            frontSide.useLabelSprite.gameObject.SetActive(true);
            frontSide.button.gameObject.SetActive(false);

            planeState = PlaneState.Use;
        }

        /// <summary>
        /// Marks the item as owned but not equipped: the button comes back with an equip caption.
        /// </summary>
        public void SetPurchasedState()
        {
            frontSide.useLabelSprite.gameObject.SetActive(false);
            frontSide.button.gameObject.SetActive(true);
            frontSide.underbuttonText.gameObject.SetActive(false);

            frontSide.gameCoinsMesh.setText(TextPresets.Get(TextPresets.EQUIP));

            planeState = PlaneState.Purchased;
        }

        #endregion

        #region NEW PLANE

        /// <summary>
        /// Redraws the new marker with the same rules SetContent uses, for when viewed flags have
        /// changed since the card was filled.
        /// </summary>
        public void UpdateNewLabel()
        {
            switch (category)
            {
                case PlaneCategory.cockpits:
                case PlaneCategory.clothes:
                case PlaneCategory.decors:
                    if (CoreDataShop.AllEquipComplect.ContainsKey(equipmentID))
                    {
                        if (CoreDataShop.AllEquipComplect[equipmentID].InVersion < 130)
                        {
                            frontSide.newItemSprite.gameObject.SetActive(false);
                        }
                        else
                        {
                            frontSide.newItemSprite.gameObject.SetActive(CoreDataShop.AllEquipComplect[equipmentIDCache].IsViewed == false);
                        }
                    }
                    break;

                case PlaneCategory.wheels:
                case PlaneCategory.frames:
                case PlaneCategory.utils:
                    if (CoreDataShop.AllParts.ContainsKey(partType))
                    {
                        if (CoreDataShop.AllParts[partType].InVersion < 130)
                        {
                            frontSide.newItemSprite.gameObject.SetActive(false);
                        }
                        else
                        {
                            if (GamePartData.NewParts.ContainsKey(partType))
                            {
                                frontSide.newItemSprite.gameObject.SetActive(GamePartData.NewParts[partType]);
                            }
                        }
                    }
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Matches by ID only and ignores the pack type. Part categories do not react.
        /// </summary>
        private void equipmentIsActive(CoreDataShop.EquipmentPackType type, int equipmentID)
        {
            if (this.equipmentID == equipmentID)
            {
                switch (category)
                {
                    case PlaneCategory.clothes:
                    case PlaneCategory.cockpits:
                    case PlaneCategory.decors:
                        SetUseState();
                        break;
                }
            }
        }

        /// <summary>
        /// Matches by ID only; part cards do not react.
        /// </summary>
        private void equipmentWasPurchased(int equipmentID)
        {
            if (this.equipmentID == equipmentID)
            {
                switch (category)
                {
                    case PlaneCategory.clothes:
                    case PlaneCategory.cockpits:
                    case PlaneCategory.decors:
                        SetPurchasedState();
                        break;
                }
            }
        }


        /// <summary>
        /// With a splash attached, the click opens that splash instead of notifying BtnClick
        /// listeners.
        /// </summary>
        private void buttonClick(object sender)
        {
            if (subWin == SplashController.SplashNames.Null)
            {
                BtnClick(this, System.EventArgs.Empty);
            }
            else
            {
                SplashController.Instance.RegisterOpenedSplash(subWin);
            }
        }

        private void onBtnViewInfoClick(object sender)
        {
            ShowSide(PlaneSide.Back);
        }

        private void onBtnCloseInfoClick(object sender)
        {
            ShowSide(PlaneSide.Front);
        }
    }
}
