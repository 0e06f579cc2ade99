/*
 * Shows an offer window whose buy button starts the CRYSTAL_SACK purchase, with the store price on
 * the button and the crystal amount in the title. Awake stores the first instance as a template
 * for later copies and hides the window. OnEnable fills the texts, then subscribes to the button
 * and to two store events. OnDisable removes exactly those subscriptions, so reopening never adds
 * duplicate handlers. When the store reports loaded prices the texts are refreshed, and when it
 * sends its purchase callback the window closes.
 */
using UnityEngine;
using RC.UI;
using RC.DataItem.Purchase;
using RC2;
using RC.DataItem;
using RC.SDK;

namespace RC.UI
{
    public class StopADSOffer : BaseWindow
    {
        [SerializeField]
        private SimpleBtn btnBuy;
        [SerializeField]
        private tk2dTextMesh btnText;

        [SerializeField]
        private tk2dTextMesh annotationText;
        [SerializeField]
        private ShadowTextMesh titleText;
        [SerializeField]
        private tk2dBaseSprite titleIcon;

        /// <summary>
        /// Holds the first instance that ran Awake; later copies leave it unchanged.
        /// </summary>
        static StopADSOffer instanceCache;

        public static StopADSOffer instance
        {
            get
            {
                return instanceCache;
            }
        }

        /// <summary>
        /// Returns null until some instance has run Awake. Activating the clone runs its Awake, which
        /// hides it again; OpenSplash shows it, and OnEnable then sets its text and hooks its events.
        /// </summary>
        public static StopADSOffer Instantiate(Vector3 localPosition, Transform parentTransform = null)
        {
            if (instanceCache != null)
            {
                StopADSOffer _effect = Instantiate<StopADSOffer>(instanceCache);
                _effect.transform.parent = parentTransform;
                _effect.transform.localPosition = localPosition;
                _effect.gameObject.SetActive(true);
                return _effect;
            }
            return null;
        }

        StopADSOffer()
            : base()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            // Only the first Awake sets the cache, so clones made by Instantiate do not replace
            // the template.
            if (instanceCache == null)
            {
                instanceCache = gameObject.GetComponent<StopADSOffer>();
            }
            // The window starts hidden and is shown only through OpenSplash or activation.
            gameObject.SetActive(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            
            updatePlaneTextAndPrice();
            
            btnBuy.OnButtonClick += buyAction;
            NativeSDK.ShopPriceWasLoaded += shopPriceWasLoadedAction;
            NativeSDK.StoreSendCallbackEvent += storeSendCallbackEvent;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            btnBuy.OnButtonClick -= buyAction;
            NativeSDK.ShopPriceWasLoaded -= shopPriceWasLoadedAction;
            NativeSDK.StoreSendCallbackEvent -= storeSendCallbackEvent;
        }

        /// <summary>
        /// Expects Purchases to contain CRYSTAL_SACK, because the indexer is used here without a
        /// key check.
        /// </summary>
        void buyAction(System.Object sender)
        {
            CoreDataShop.Purchases[CoreDataShop.PurchaseType.CRYSTAL_SACK].PurchaseAction();
        }

        void shopPriceWasLoadedAction()
        {
            updatePlaneTextAndPrice();
        }

        void storeSendCallbackEvent()
        {
            CloseSplash();
        }

        /// <summary>
        /// Uses the splash controller when it exists so the close is registered there; without one
        /// it just deactivates the object.
        /// </summary>
        public override void CloseSplash()
        {
            if (SplashController.Instance != null)
            {
                SplashController.Instance.CloseSplash(splashName);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Replaces the base menu-click handling with no action.
        /// </summary>
        protected override void menuUIItemClick()
        {
        }

        void updatePlaneTextAndPrice()
        {
            // The price and title are left as they are when the entry is missing or is not a
            // CurrencyPurchaseInfo; only the annotation is always set.
            if (CoreDataShop.Purchases.ContainsKey(CoreDataShop.PurchaseType.CRYSTAL_SACK))
            {
                var purchase = CoreDataShop.Purchases[CoreDataShop.PurchaseType.CRYSTAL_SACK] as CurrencyPurchaseInfo;
                if (purchase != null)
                {
                    var price = NativeStore.Instance.GetFormattedPriceByProductID(purchase.ProductID);
                    btnText.text = price;
                    // The base amount and the sale bonus are added together: Money 100 and sale
                    // Money 20 give a title of "120", then the CRYSTALS text, then " +".
                    var count = purchase.GameCurrency.Money + purchase.GameCurrencySale.Money;
                    titleText.setText(count + TextPresets.CRYSTALS + " +");
                    // Re-centres the icon against the title, since the title width changes with
                    // the number.
                    RC2Utill.PositionIconAndText(titleIcon, titleText.MainMesh, RC2Utill.Anchor.Middle, 0.1f,true,true);
                }
            }

            annotationText.text = TextPresets.Get(TextPresets.Ads_will_be_removed);
        }
    }//StopADSOffer
}
