/*
 * A reusable message window, mostly used for a currency shortfall. It tells the player how much
 * more is needed and, when crystals can cover it, offers a button that converts crystals or else
 * opens the coin shop. The first instance to wake becomes the static template, and each instance
 * hides itself in Awake. showMessageBox keeps callbacks, sender, reason and crystal cost in fields
 * that OnDisable clears, so they live only while the box is shown. The static Message setter
 * either shows plain text at once or keeps a single pending message for ShowOffer.
 */
using RC.Currency;
using System;
using UnityEngine;

namespace RC.UI
{
    public class MessageBox : BaseWindow
    {
        private MessageBox()
        {
        }

        public static MessageBox instance
        {
            get
            {
                return MessageBox.instanceCache;
            }
        }

        public static MessageBox Instantiate(Vector3 localPosition, Transform parentTransform = null)
        {
            if (MessageBox.instanceCache != null)
            {
                MessageBox messageBox = UnityEngine.Object.Instantiate<MessageBox>(MessageBox.instanceCache);
                messageBox.transform.parent = parentTransform;
                messageBox.transform.localPosition = localPosition;
                messageBox.gameObject.SetActive(true);
                return messageBox;
            }
            return null;
        }

        protected override void Awake()
        {
            base.Awake();
            if (MessageBox.instanceCache == null)
            {
                MessageBox.instanceCache = base.gameObject.GetComponent<MessageBox>();
            }
            base.gameObject.SetActive(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            this.btnGetCoins.OnButtonClick += this.getCoinsAction;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            this.btnGetCoins.OnButtonClick -= this.getCoinsAction;
            // Clearing these means that, after a reopen, a plain-text box whose button is pressed
            // only closes, because the string overloads never set them.
            this.crystalsForConversion = null;
            this.onGetCoins = null;
            this.onDiscard = null;
            this.onGetCoinsSender = null;
            this.reason = CurrencyManager.REASON_OF_CHANGE.none;
            this.targetCurrencyType = CurrencyType.COINS;
        }

        private void getCoinsAction(object sender)
        {
            // A box with no conversion cost simply closes when its button is pressed.
            if (this.crystalsForConversion == null)
            {
                this.CloseSplash();
                return;
            }
            bool canBuyCrystals = CurrencyManager.CanBuy(this.crystalsForConversion.Money, this.crystalsForConversion.CurrencyType);
            // Direct conversion happens only for a non-crystal target the player can pay for in
            // crystals. If onGetCoins is null, nothing is bought but the box still closes.
            if (this.targetCurrencyType != CurrencyType.CRYSTALS && canBuyCrystals)
            {
                if (this.onGetCoins != null)
                {
                    CurrencyManager.Buy(this.crystalsForConversion.Money, this.crystalsForConversion.CurrencyType, this.reason);
                    CurrencyManager.SetMoney(0, this.targetCurrencyType);
                    this.onGetCoins(this.onGetCoinsSender);
                }
            }
            else
            {
                // This branch handles a crystal shortfall or unaffordable crystals: it opens the
                // coin shop with the needed crystal amount and refreshes its text first when it is
                // already showing.
                SplashCoinsShop splashCoinsShop = SplashController.Instance.splashCoinsShop;
                splashCoinsShop.needCrystals = this.crystalsForConversion.Money;
                if (splashCoinsShop.isActiveAndEnabled)
                {
                    splashCoinsShop.UpdateMessageText();
                }
                splashCoinsShop.OpenSplash();
            }
            // Reached from both branches, so the box always closes after a successful button
            // press.
            this.CloseSplash();
        }

        /// <summary>
        /// Dismissing the box with its close button counts as a discard. onDiscard receives the
        /// same sender that onGetCoins would have received.
        /// </summary>
        protected override void closeWindowAction(object sender)
        {
            if (this.onDiscard != null)
            {
                this.onDiscard(this.onGetCoinsSender);
            }
            base.closeWindowAction(sender);
        }

        /// <summary>
        /// A menu-item click is also treated as a discard before the base handling runs.
        /// </summary>
        protected override void menuUIItemClick()
        {
            if (this.onDiscard != null)
            {
                this.onDiscard(this.onGetCoinsSender);
            }
            base.menuUIItemClick();
        }

        /// <summary>
        /// Computes the shortfall with NeedMoreMoney and asks what that amount costs in crystals. A
        /// null cost means no conversion is offered.
        /// </summary>
        public void showMessageBox(CurrencyItem item, CurrencyManager.REASON_OF_CHANGE reason, object onGetCoinsSender, Action<object> onGetCoins, Action<object> onDiscard = null)
        {
            CurrencyItem currencyItem = new CurrencyItem(CurrencyManager.NeedMoreMoney(item), item.CurrencyType);
            this.crystalsForConversion = currencyItem.NeedCrystalsForConversion(null);
            this.targetCurrencyType = item.CurrencyType;
            this.onGetCoins = onGetCoins;
            this.onDiscard = onDiscard;
            this.onGetCoinsSender = onGetCoinsSender;
            this.reason = reason;
            string text = TextPresets.Get(TextPresets.You_need_more_N_to_purchase_this).Replace(TextPresets.NUM, currencyItem.FormattedValue);
            // For a crystal shortfall the button reads "GET" plus CRYSTALS, and getCoinsAction
            // takes the shop branch because the target is crystals.
            if (item.CurrencyType == CurrencyType.CRYSTALS)
            {
                this.btnGetCoins.gameObject.SetActive(true);
                this.btnText.text = TextPresets.Get(TextPresets.GET) + TextPresets.CRYSTALS;
            }
            else if (this.crystalsForConversion == null)
            {
                this.btnGetCoins.gameObject.SetActive(false);
            }
            else
            {
                // Appends a line offering crystals, and the button label becomes the crystal cost.
                text = text + '\n' + TextPresets.Get(TextPresets.Use_crystals);
                this.btnGetCoins.gameObject.SetActive(true);
                this.btnText.text = this.crystalsForConversion.FormattedValue;
            }
            this.messageText.text = text;
            // Commit pushes the new text to the mesh before the window opens.
            this.messageText.Commit();
            this.OpenSplash();
        }

        public void showMessageBox(string message)
        {
            this.btnGetCoins.gameObject.SetActive(false);
            this.messageText.text = message;
            this.messageText.Commit();
            this.OpenSplash();
        }

        /// <summary>
        /// Sets only the texts. The button's effect therefore depends on conversion fields left
        /// from an earlier call; once OnDisable has cleared them, the button only closes the box.
        /// </summary>
        public void showMessageBox(string message, string buttonText)
        {
            this.btnGetCoins.gameObject.SetActive(true);
            this.btnText.text = buttonText;
            this.messageText.text = message;
            this.OpenSplash();
        }

        public override void CloseSplash()
        {
            if (SplashController.Instance != null)
            {
                SplashController.Instance.CloseSplash(this.splashName);
                return;
            }
            base.gameObject.SetActive(false);
        }

        public static string Message
        {
            set
            {
                // When a splash is already on top, or there is no controller yet, the message is
                // stored for ShowOffer. Otherwise the new message is shown.
                if (SplashController.Instance == null || SplashController.Instance.GetTopSplash() != null)
                {
                    MessageBox.messageCache = value;
                    return;
                }
                MessageBox.instance.showMessageBox(value);
            }
        }

        /// <summary>
        /// Shows the pending message, if any, and reports whether one was shown.
        /// </summary>
        public static bool ShowOffer()
        {
            if (MessageBox.messageCache == null)
            {
                return false;
            }
            MessageBox.instance.showMessageBox(MessageBox.messageCache);
            // Passes null through the Message setter, whose storing branch is what clears the
            // pending message.
            MessageBox.Message = null;
            return true;
        }

        [SerializeField]
        private SimpleBtn btnGetCoins;
        [SerializeField]
        private tk2dTextMesh messageText;
        [SerializeField]
        private tk2dTextMesh btnText;
        private static MessageBox instanceCache = null;
        private CurrencyItem crystalsForConversion;
        private CurrencyType targetCurrencyType;
        private Action<object> onGetCoins;
        private Action<object> onDiscard;
        private object onGetCoinsSender;
        private CurrencyManager.REASON_OF_CHANGE reason;
        /// <summary>
        /// Holds at most one message; a newer one overwrites an older one that was not yet shown.
        /// </summary>
        private static string messageCache;
    }
}
