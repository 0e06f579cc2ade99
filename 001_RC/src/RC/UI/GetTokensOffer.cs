/*
 * Shows two token-pack purchase buttons whose labels carry store prices. It hides itself in Awake
 * and opens only while the "Xmas2016" special event is active. On enable it fills the labels from
 * the price info currently known, subscribes the buttons and the price-loaded event, and then asks
 * the store to load content so the labels refresh when prices arrive. OnDisable removes each
 * subscription added in OnEnable.
 */
using RC.DataItem.Purchase;

namespace RC.UI
{
    public class GetTokensOffer : BaseWindow
    {
        public GetTokensOffer()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            base.gameObject.SetActive(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Runs before the store request so the labels show known prices at once rather than
            // waiting for the load event.
            this.priceUpdate();
            // The wiring is add50Tokens to STARTS1 and add300Tokens to STARTS2; the handler names
            // do not match the field names.
            this.add50Tokens.OnButtonClick += this.add100CandyAction;
            this.add300Tokens.OnButtonClick += this.add1000CandyAction;
            RC.SDK.NativeSDK.ShopPriceWasLoaded += this.priceUpdate;
            RC.SDK.NativeSDK.LoadStoreContent();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            RC.SDK.NativeSDK.ShopPriceWasLoaded -= this.priceUpdate;
            this.add50Tokens.OnButtonClick -= this.add100CandyAction;
            this.add300Tokens.OnButtonClick -= this.add1000CandyAction;
        }

        private void add100CandyAction(object sender)
        {
            CoreDataShop.Purchases[CoreDataShop.PurchaseType.STARTS1].PurchaseAction();
        }

        private void add1000CandyAction(object sender)
        {
            CoreDataShop.Purchases[CoreDataShop.PurchaseType.STARTS2].PurchaseAction();
        }

        private void priceUpdate()
        {
            this.add50Tokens.SetText(PackPurchaseInfo.GetPrice(CoreDataShop.PurchaseType.STARTS1), 0.65f);
            this.add300Tokens.SetText(PackPurchaseInfo.GetPrice(CoreDataShop.PurchaseType.STARTS2), 0.65f);
        }

        /// <summary>
        /// Refreshes special-event state first. If the event is not active, the call returns
        /// without opening anything.
        /// </summary>
        public override void OpenSplash()
        {
            CoreData.FindSpecialEvent();
            if (CoreData.EventActive("Xmas2016"))
            {
                base.OpenSplash();
            }
        }

        [UnityEngine.SerializeField]
        private SimpleBtn add50Tokens;
        [UnityEngine.SerializeField]
        private SimpleBtn add300Tokens;
    }
}
