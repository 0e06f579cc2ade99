/*
 * A splash that congratulates the player and shows a special event's gift. On enable it fills its
 * texts and icon from the current level's special event, or clears the cached event outside
 * special event mode. The take button closes it. Closing hands out the cached event's gift, calls
 * BuyItem with the token currency's balance item, disables tokens and then closes through the base
 * class.
 */
using DG.Tweening;
using RC.Currency;
using RC.DataItem;
using RC.SDK;
using UnityEngine;

namespace RC.UI {
    public class SplashGiveGift : SplashBase
    {
        [SerializeField]
        private ShadowTextMesh headLabelMesh;
        [SerializeField]
        private tk2dTextMesh messageText;
        [SerializeField]
        private tk2dTextMesh moneyText;
        [SerializeField]
        private tk2dSprite giftIcon;
        [SerializeField]
        private SimpleBtn btnTakeIt;

        private SpecialEventItem eventItemCached;

        protected override void Awake()
        {
            base.Awake();
            // Starts hidden until it is shown.
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Empty override, so the base class's OnDestroy body does not run for this splash.
        /// </summary>
        protected override void OnDestroy()
        {

        }

        /// <summary>
        /// Empty override, so the base class's Start body does not run either.
        /// </summary>
        protected override void Start()
        {

        }

        protected override void OnEnable()
        {
            configurateSplashContent();
            this.btnTakeIt.OnButtonClick += btnTakeItClick;
        }

        protected override void OnDisable()
        {
            this.btnTakeIt.OnButtonClick -= btnTakeItClick;
        }

        public override void CloseSplash()
        {
            if (eventItemCached != null)
            {
                eventItemCached.EventGift.GiveGift();
            }

            // Runs even when no event is cached.
            RC.Currency.CurrencyManager.BuyItem(CurrencyManager.GetCurrency(CurrencyType.TOKENS).BalanceItem, CurrencyManager.REASON_OF_CHANGE.buy_gift);

            CurrencyManager.GetCurrency(CurrencyType.TOKENS).DisableCurrency();
            base.CloseSplash();
        }

        private void configurateSplashContent()
        {
            if (CoreData.gameMode.Id != CoreData.GameModeId.SpecialEvent || CoreData.CurrentLevel == null || CoreData.CurrentLevel.SpecialEvent == null)
            {
                // Clearing the cache means a later CloseSplash gives no event gift.
                eventItemCached = null;
                return;
            }
            configurateSplashContent(CoreData.CurrentLevel.SpecialEvent);
        }

        public void configurateSplashContent(SpecialEventItem eventItem)
        {
            eventItemCached = eventItem;

            this.headLabelMesh.setText(TextPresets.Get(TextPresets.Congratulations));
            this.messageText.text = TextPresets.Get(eventItem.CongratulationsText);
            this.messageText.Commit();

            // Only the first sprite ID is used; when there is none, the icon keeps its previous
            // sprite.
            if (eventItem.EventGift.GetGiftSpritesIDs().Count > 0)
            {
                this.giftIcon.SetSprite(eventItem.EventGift.GetGiftSpritesIDs()[0]);
            }

            this.moneyText.text = "+" + eventItem.EventGift.GiftMoney.FormattedValue;
            this.moneyText.Commit();
        }

        void btnTakeItClick(object sender)
        {
            CloseSplash();
        }
    }
}
