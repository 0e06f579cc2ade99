/*
 * Shows the reward a redeemed coupon grants: coins, spins, a part, a part pack or an equipment
 * set. A coupon assigned through ActiveCoupon opens the splash at once only when SplashController
 * has no splash on its stack; otherwise it is parked in one static slot until ShowOffer is called.
 * SetContent reads the coupon's key/value data, matches each key to a Coupon.CouponReward name,
 * and fills one container's icon and labels, with turnOnContainer keeping only that container
 * visible. The close button is hooked in OnEnable and unhooked in OnDisable, and it closes the
 * splash through the base CloseSplash.
 */
using System;
using System.Collections.Generic;
using RC.DataItem;
using RC.UI;
using UnityEngine;
using MiniJSON;

namespace RC
{
    public class SplashCouponReward : SplashBase
    {

        /// <summary>
        /// Ссылки на макет для его работы
        /// </summary>
        [SerializeField]
        private ShadowTextMesh headLabelMesh = null;
        [SerializeField]
        private tk2dTextMesh annotationMesh = null;
        [SerializeField]
        private RC.UI.SimpleBtn btnClose = null;

        [SerializeField]
        private GameObject spinsContainer = null;

        [SerializeField]
        private GameObject coinsContainer = null;

        [SerializeField]
        private GameObject partContainer = null;

        [SerializeField]
        private GameObject packContainer = null;

        [SerializeField]
        private GameObject equipContainer = null;

        [SerializeField]
        private ShadowTextMesh spinsCount = null;

        [SerializeField]
        private ShadowTextMesh spinsText = null;

        [SerializeField]
        private tk2dSprite partIcon = null;

        [SerializeField]
        private ShadowTextMesh partName = null;

        [SerializeField]
        private ShadowTextMesh coinsCount = null;

        [SerializeField]
        private tk2dSprite packIcon = null;

        [SerializeField]
        private ShadowTextMesh packName = null;

        [SerializeField]
        private tk2dSprite equipIcon = null;

        [SerializeField]
        private ShadowTextMesh equipName = null;

        /// <summary>
        /// Holds at most one waiting coupon; a second assignment made while a splash is still open
        /// replaces the first.
        /// </summary>
        private static Coupon activeCouponCache = null;

        /// <summary>
        /// Присвоение активного купона, будет выведен в порядке
        /// очереди
        /// </summary>
        public static Coupon ActiveCoupon
        {
            // Write-only property. If the controller is not in the scene or any splash is on its
            // stack, the coupon is only stored, so rewards never open on top of another window.
            set
            {
                if(SplashController.Instance == null || 
                    SplashController.Instance.GetTopSplash() != null)
                {
                    activeCouponCache = value;
                    return;
                }
                // Content is filled before OpenSplash, so the right container is already active
                // when the splash appears; this relies on the controller's splashCouponReward
                // field being set in the scene.
                SplashController.Instance.splashCouponReward.SetContent(value);
                SplashController.Instance.splashCouponReward.OpenSplash();
            }
        }

        /// <summary>
        /// Opens the parked coupon, if any, and clears the slot so it is not shown twice. The
        /// return value tells the caller whether a splash was opened; unlike the setter, it does
        /// not check whether another splash is on top.
        /// </summary>
        public static bool ShowOffer()
        {
            if (activeCouponCache != null)
            {
                SplashController.Instance.splashCouponReward.SetContent(activeCouponCache);
                SplashController.Instance.splashCouponReward.OpenSplash();
                activeCouponCache = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The object is deactivated right after base setup, so the splash starts hidden and
        /// OnEnable first runs when it is opened.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            gameObject.SetActive(false);
        }

        protected override void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable keeps a single handler, however many
            // times the splash is opened.
            btnClose.OnButtonClick += btnCloseClick;
            // Header, note and button texts are read from TextPresets on every enable, not once at
            // load.
            headLabelMesh.setText(TextPresets.Get(TextPresets.You_received));
            annotationMesh.text = TextPresets.Get(TextPresets.You_can_share_the_coupon);
            btnClose.SetText(TextPresets.Get(TextPresets.OK), 0.65f);
        }
        protected override void OnDisable()
        {
            btnClose.OnButtonClick -= btnCloseClick;
        }

        public void SetContent(Coupon coupon)
        {
            object dataObject = coupon.CouponData;
            // Without coupon data the method returns before touching any container, so whatever an
            // earlier coupon left visible stays on screen.
            if(dataObject == null)
            {
                Debug.LogWarning("SplashCouponReward.SetContent : Coupon data not loaded, but you try get it!");
                return;
            }
            // Hides every container first, so nothing from a previous coupon stays visible if no
            // key in this coupon is recognised.
            turnOnContainer(ContainerType.None);
            // The data is assumed to be a string-keyed dictionary; any other object type makes
            // this cast throw InvalidCastException.
            Dictionary<string, object> data = (Dictionary<string, object>) dataObject;
            
            // Each recognised reward calls turnOnContainer, which hides the others, so when the
            // data holds several valid rewards only the one handled last stays visible.
            foreach (KeyValuePair<string, object> pair in data)
            {
                // Enum.IsDefined with a string compares names case-sensitively, so a key such as
                // "Coins" or an unknown key is skipped without a warning.
                if(Enum.IsDefined(typeof(Coupon.CouponReward) ,pair.Key))
                {
                    switch ((Coupon.CouponReward) Enum.Parse(typeof(Coupon.CouponReward), pair.Key))
                    {
                        case Coupon.CouponReward.coins:
                            int coins;
                            // The value goes through ToString before parsing, so both 500 and
                            // "500" become 500 coins, while "12.5" fails and the entry is skipped.
                            if (Int32.TryParse(pair.Value.ToString(), out coins))
                            {
                                turnOnContainer(ContainerType.Coins);
                                coinsCount.setText(TextFormatter.FormatCoins(coins));
                            }
                            break;
                        case Coupon.CouponReward.part:
                            int partCode;
                            // partType starts at None, so a non-numeric value or a number not
                            // defined in PartType leaves it None and the part container stays
                            // hidden.
                            CoreDataShop.PartType partType = CoreDataShop.PartType.None;
                            if (Int32.TryParse(pair.Value.ToString(), out partCode) && 
                                Enum.IsDefined(typeof(CoreDataShop.PartType), partCode))
                            {
                                partType = (CoreDataShop.PartType)partCode;
                            }
                            
                            if(partType != CoreDataShop.PartType.None)
                            {
                                turnOnContainer(ContainerType.Part);
                                // The numeric part code is used directly as the sprite id in
                                // partIcon's sprite collection.
                                partIcon.SetSprite((int)partType);
                                partName.setText(TextPresets.Get(CoreDataShop.AllParts[partType].LocalizationCodeName));
                            }
                            break;
                        case Coupon.CouponReward.spin:
                            int spins;
                            if (Int32.TryParse(pair.Value.ToString(), out spins))
                            {
                                turnOnContainer(ContainerType.Spins);
                                // During a Roulette event of type DoubleCount the label shows
                                // twice the coupon amount; for example, 3 spins are displayed as
                                // 6.
                                if (GameEventsData.SomeGameEventIsActive)
                                {
                                    GameEvent activeEvent = GameEventsData.ActiveGameEvent;
                                    if(activeEvent.CurrentEventTarget == GameEvent.EventTarget.Roulette
                                        && activeEvent.CurrentEventType == GameEvent.EventType.DoubleCount)
                                    {
                                        spins *= 2;
                                    }
                                }
                                spinsCount.setText(TextFormatter.FormatNumber(spins));
                                spinsText.setText(TextPresets.Get(TextPresets.Spins));
                            }
                            break;
                        case Coupon.CouponReward.partPack:
                            // Only "StarterPack" and "CarbonPack" are recognised; any other pack
                            // name leaves every container hidden.
                            switch (pair.Value.ToString())
                            {
                                case "StarterPack":
                                    turnOnContainer(ContainerType.Pack);
                                    packIcon.SetSprite("coupon_starterpack");
                                    packName.setText(TextPresets.Get(TextPresets.Starter_pack));
                                    break;
                                case "CarbonPack":
                                    turnOnContainer(ContainerType.Pack);
                                    packIcon.SetSprite("coupon_carbonpack");
                                    packName.setText(TextPresets.Get(TextPresets.Carbon_pack));
                                    break;
                            }
                            break;
                        case Coupon.CouponReward.equipment:
                            int equipCode;
                            // Unlike the part case, the code is not checked against an enum; it is
                            // used directly as the sprite id and as the key into
                            // CoreDataShop.AllEquipComplect.
                            if (Int32.TryParse(pair.Value.ToString(), out equipCode))
                            {
                                turnOnContainer(ContainerType.Equip);
                                equipIcon.SetSprite(equipCode);
                                equipName.setText(TextPresets.Get(CoreDataShop.AllEquipComplect[equipCode].LocalizationCodeName));
                            }
                            break;
                        default:
                            break;
                    }
                }
            }     
        }

        private void btnCloseClick(object sender)
        {
            CloseSplash();
        }

        /// <summary>
        /// Hides all five containers and then turns on at most one; ContainerType.None leaves them
        /// all hidden.
        /// </summary>
        private void turnOnContainer(ContainerType container)
        {
            spinsContainer.gameObject.SetActive(false);
            coinsContainer.gameObject.SetActive(false);
            partContainer.gameObject.SetActive(false);
            packContainer.gameObject.SetActive(false);
            equipContainer.gameObject.SetActive(false);
            switch (container)
            {
                case ContainerType.Coins:
                    coinsContainer.gameObject.SetActive(true);
                    break;
                case ContainerType.Pack:
                    packContainer.gameObject.SetActive(true);
                    break;
                case ContainerType.Part:
                    partContainer.gameObject.SetActive(true);
                    break;
                case ContainerType.Spins:
                    spinsContainer.gameObject.SetActive(true);
                    break;
                case ContainerType.Equip:
                    equipContainer.gameObject.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Input of length 0 or 1 returns an empty dictionary without parsing; longer text is
        /// deserialised with MiniJSON and cast, so a JSON array or scalar throws on the cast, and
        /// null throws on the Length check.
        /// </summary>
        private Dictionary<string, object> convertJSonToDict(string json)
        {
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("SplashCouponReward.convertJSonToDict : json: " + json);
            if (json.Length <= 1)
                return new Dictionary<string, object>();
            object dictionary = MiniJSON.Json.Deserialize(json);
            return (Dictionary<string, object>)dictionary;
        }
        /// <summary>
        /// None has no container of its own and exists to hide all of them.
        /// </summary>
        private enum ContainerType{
            None,
            Spins,
            Coins,
            Part,            
            Pack,
            Equip
        }        
    }
}
