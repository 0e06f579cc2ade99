using System;
using RC.DataItem.Purchase;
using UnityEngine;

namespace RC.UI
{
    /// <summary>
    /// Plane of the coins shop for one purchase: its buy button raises btnClick with the plane as
    /// sender, and it shows the store price.
    /// </summary>
    public class PlaneGetCoins : BasePlane
    {
        [SerializeField]
        private SimpleBtn buyButton;

        [SerializeField]
        private tk2dTextMesh priceText;

        private PurchaseInfo purchaseInfo;

        public event EventHandler btnClick;

        public PurchaseInfo PurchaseInfo
        {
            get { return purchaseInfo; }
        }

        private void OnEnable()
        {
            if (buyButton != null)
            {
                buyButton.OnButtonClick += buyButtonClick;
            }
        }

        private void OnDisable()
        {
            if (buyButton != null)
            {
                buyButton.OnButtonClick -= buyButtonClick;
            }
        }

        public void SetContent(PurchaseInfo purchaseInfo)
        {
            this.purchaseInfo = purchaseInfo;
        }

        /// <summary>
        /// Shows the price the store gives in real money.
        /// </summary>
        public void UpdateRealMoney(string price)
        {
            if (priceText != null)
            {
                priceText.text = price;
            }
        }

        private void buyButtonClick(object sender)
        {
            if (btnClick != null)
            {
                btnClick(this, EventArgs.Empty);
            }
        }
    }
}
