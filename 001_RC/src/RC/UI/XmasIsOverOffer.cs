/*
 * Tells the player the Xmas event has ended and turns leftover tokens into coins at 50 coins per
 * token when the OK button is pressed. A static flag, set by the event-ended callback or by
 * finding a positive token balance after the event, decides whether ShowXmasIsOverOffer opens the
 * window. The flag is cleared once the window opens. OnEnable shows the expected coin amount, and
 * closeWindowAction performs the exchange before closing.
 */
using UnityEngine;
using System;

using RC.Currency;
using RC.DataItem;

namespace RC.UI
{
    public class XmasIsOverOffer : BaseWindow
    {
        [SerializeField]
        private SimpleBtn btn_ok;
        [SerializeField]
        private ShadowTextMesh titleText;
        [SerializeField]
        private tk2dTextMesh infoText;
        /// <summary>
        /// Width the title is scaled to fit, also drawn as editor guides by OnDrawGizmos.
        /// </summary>
        [SerializeField]
        private float widthOfText;
        [SerializeField]
        private ShadowTextMesh textContent;

        private RC.Currency.Currency token;

        public XmasIsOverOffer() : base()
        {

        }

        protected override void Awake()
        {
            base.Awake();

            // The tokens currency is looked up once here and reused by OnEnable and tokensToCoins.
            token = CurrencyManager.GetCurrency(CurrencyType.TOKENS);

            gameObject.SetActive(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            RC2.RC2Utill.SetTextWithScaling(titleText, widthOfText, TextPresets.Get(TextPresets.XMAS2016_SANTA_FLEW_AWAY), 0.85f);
            btn_ok.OnButtonClick += closeWindowAction;
            // Shows what the exchange will give: a balance of 3 tokens shows "+150" followed by
            // the COINS text.
            textContent.setText("+" + (token.Balance * 50) + TextPresets.COINS);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            btn_ok.OnButtonClick -= closeWindowAction;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

        }

        /// <summary>
        /// Draws two vertical guide lines widthOfText apart, centred on the title's x, reaching
        /// from 0.5 above to 0.5 below its position.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (titleText == null)
            {
                return;
            }
            Vector3 pos1 = titleText.transform.position;
            pos1.y += 0.5f;
            pos1.x -= widthOfText / 2;

            var pos2 = pos1 + Vector3.down;

            var propCube = Vector3.right * widthOfText;

            Gizmos.DrawLine(pos1, pos2);
            Gizmos.DrawLine(pos1 + propCube, pos2 + propCube);
        }

        private void tokensToCoins()
        {
            // Does nothing for a zero or negative balance; otherwise adds balance times 50 coins
            // and then sets tokens to 0.
            if (token.Balance > 0)
            {
                CurrencyManager.GetCurrency(CurrencyType.COINS).AddMoney(token.Balance * 50);
                token.SetBalance(0);
            }
        }

        /// <summary>
        /// Set when the offer should be shown and cleared right after ShowXmasIsOverOffer opens it.
        /// </summary>
        private static bool showOffer = false;

        public static void Xmas2016OnEventJustEnded(SpecialEventItem specialEventItem, bool wasActive)
        {
            if (SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("XmasIsOverOffer.Xmas2016OnEventJustEnded (f7b574b-0) wasActive:" + wasActive);
            }
            // Overwrites the flag with wasActive, so an event that was not active clears any
            // pending offer.
            showOffer = wasActive;
        }

        public static bool ShowXmasIsOverOffer()
        {
            var balance = CurrencyManager.GetCurrency(CurrencyType.TOKENS).GetBalance();
            var isActive = CoreData.EventActive("Xmas2016");

            Debug.LogFormat("XmasIsOverOffer.ShowXmasIsOverOffer (f7b574b-1) isActive:{0}, balance:{1}, showOffer:{2}", isActive, balance, showOffer);
            // Even without the event-ended callback, a positive token balance after the event sets
            // the flag, so leftover tokens always lead to the offer.
            if (isActive == false && balance > 0)
            {
                if (SplashDevMenu.isLogDebugInfo)
                {
                    Debug.Log("XmasIsOverOffer.ShowXmasIsOverOffer (f7b574b-2) showOffer = true");
                }
                showOffer = true;
            }

            if (showOffer)
            {
                if (SplashDevMenu.isLogDebugInfo)
                {
                    Debug.Log("XmasIsOverOffer.ShowXmasIsOverOffer (f7b574b-3) showOffer");
                }
                SplashController.Instance.xmasIsOverOffer.OpenSplash();
                showOffer = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exchanges tokens before closing, so the OK press is what turns tokens into coins.
        /// </summary>
        protected override void closeWindowAction(System.Object sender)
        {
            tokensToCoins();
            CloseSplash();
        }
    }
}
