/*
 * A two-step rate-the-game dialog. The first step asks whether the player likes the game. "Great"
 * leads to a review prompt and "Needs improvements" to a feedback prompt, and both reuse the same
 * two answer buttons with rewired handlers. The review answer opens a store URL, while the
 * feedback answer grants 250 coins and opens a Helpshift conversation. Each final answer sets
 * CountOfRacing to -1, and each call to CloseSplash increments a count of closings.
 */
using RC.Currency;
using UnityEngine;

namespace RC.UI
{
    public class RateMe : BaseWindow
    {
        private RateMe()
        {
        }

        public static RateMe instance
        {
            get
            {
                return RateMe.instanceCache;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (RateMe.instanceCache == null)
            {
                RateMe.instanceCache = base.gameObject.GetComponent<RateMe>();
            }
            base.gameObject.SetActive(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            this.btn_Great.OnButtonClick += this.clickBtn_GreatAction;
            this.btn_NeedImprovements.OnButtonClick += this.clickBtn_NeedImprovementsAction;
            // Every enable restarts at the first step.
            this.SetLikeTheGameContent();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            this.btn_Great.OnButtonClick -= this.clickBtn_GreatAction;
            this.btn_NeedImprovements.OnButtonClick -= this.clickBtn_NeedImprovementsAction;
            // The answer buttons are wired per step rather than in OnEnable, so their handlers are
            // dropped here.
            this.btn_I_Do.UnsubscribeAll();
            this.btn_I_dont_mind.UnsubscribeAll();
        }

        protected override void menuUIItemClick()
        {
        }

        public override void CloseSplash()
        {
            base.CloseSplash();
            // The count is increased after the base close, for every caller of CloseSplash,
            // including the decline and feedback paths.
            CoreData.MainData.CountOfClosingRateMeSplash++;
        }

        private void dontRateAction(object sender)
        {
            this.CloseSplash();
            CoreData.MainData.CountOfRacing = -1;
        }

        private void rateAppAction(object sender)
        {
            // Closes through closeWindowAction rather than CloseSplash, so this path does not
            // reach the override above.
            this.closeWindowAction(sender);
            CoreData.MainData.CountOfRacing = -1;
            Application.OpenURL(URLPresets.GooglePlay_Rate_RoverCraft);
        }

        private void clickBtn_NeedImprovementsAction(object sender)
        {
            this.SetFeedBackContent();
        }

        private void clickBtn_GreatAction(object sender)
        {
            this.SetReviewContent();
        }

        public void showRateMeBox()
        {
            this.OpenSplash();
            // Content is set again after opening so a box that was already visible also returns to
            // the first step.
            this.SetLikeTheGameContent();
        }

        private void SetLikeTheGameContent()
        {
            this.messageTextCaption.text = TextPresets.Get(TextPresets.Like_the_game);
            this.messageText.text = TextPresets.Get(TextPresets.Please_give_easy_answer);
            this.btn_NeedImprovements.gameObject.SetActive(true);
            this.btn_Great.gameObject.SetActive(true);
            this.btn_I_Do.gameObject.SetActive(false);
            this.btn_I_dont_mind.gameObject.SetActive(false);
        }

        private void SetReviewContent()
        {
            this.messageTextCaption.text = TextPresets.Get(TextPresets.Review);
            this.messageText.text = TextPresets.Get(TextPresets.Do_you_mind_writing_review_GooglePlay);
            this.btn_NeedImprovements.gameObject.SetActive(false);
            this.btn_Great.gameObject.SetActive(false);
            this.btn_I_Do.gameObject.SetActive(true);
            this.btn_I_dont_mind.gameObject.SetActive(true);
            this.btn_I_Do.UnsubscribeAll();
            this.btn_I_dont_mind.UnsubscribeAll();
            this.btn_I_dont_mind.OnButtonClick += this.rateAppAction;
            this.btn_I_Do.OnButtonClick += this.dontRateAction;
        }

        private void SetFeedBackContent()
        {
            this.messageTextCaption.text = TextPresets.Get(TextPresets.Feedback);
            this.messageText.text = TextPresets.Get(TextPresets.Do_you_mind_writing_a_short_feedback);
            this.btn_NeedImprovements.gameObject.SetActive(false);
            this.btn_Great.gameObject.SetActive(false);
            this.btn_I_Do.gameObject.SetActive(true);
            this.btn_I_dont_mind.gameObject.SetActive(true);
            this.btn_I_Do.UnsubscribeAll();
            this.btn_I_dont_mind.UnsubscribeAll();
            this.btn_I_dont_mind.OnButtonClick += this.OpenHelpShift;
            this.btn_I_Do.OnButtonClick += this.dontRateAction;
        }

        private void OpenHelpShift(object sender)
        {
            // The 250-coin reward is granted before the conversation opens and the dialog closes.
            this.AddMoneyToPlayer();
            RC.SDK.HelpshiftSDK.ShowConversation();
            this.CloseSplash();
            CoreData.MainData.CountOfRacing = -1;
        }

        private void AddMoneyToPlayer()
        {
            CurrencyItem pCurrency = new CurrencyItem(250, CurrencyType.COINS);
            CurrencyManager.AddMoney(pCurrency, CurrencyManager.REASON_OF_CHANGE.rate_me);
        }

        [SerializeField]
        private SimpleBtn btn_I_Do;
        [SerializeField]
        private SimpleBtn btn_I_dont_mind;
        [SerializeField]
        private SimpleBtn btn_Great;
        [SerializeField]
        private SimpleBtn btn_NeedImprovements;
        [SerializeField]
        private tk2dTextMesh messageTextCaption;
        [SerializeField]
        private tk2dTextMesh messageText;
        private static RateMe instanceCache;
    }
}
