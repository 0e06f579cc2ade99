using RC.Currency;
using RC.SDK;
using UnityEngine.Purchasing;

namespace RC.DataItem.Purchase
{
    /// <summary>
    /// A shop entry sold by the platform store. The product id is the bundle id and the suffix
    /// joined with a dot, e.g. "<bundle id>.starterpack". The store gives the content
    /// (NativeStore.ProvideContent); this entry only starts the transaction and reports completion.
    /// </summary>
    public class InApplicationPurchaseInfo : PurchaseInfo
    {
        public string ProductID { get; private set; }

        public ProductType TypeOfProduct { get; private set; }

        /// <summary>Price in real money used by the statistics (CoreData.MainData.MoneyiAP).</summary>
        public int StatMoney { get; private set; }

        protected InApplicationPurchaseInfo( CoreDataShop.PurchaseType purchaseType, string spriteName, string title, string description,
                                             CurrencyItem gameCurrency, CurrencyItem buyCurrency,
                                             string bundleId, string productSuffix, ProductType typeOfProduct, int statMoney )
            : base( purchaseType, spriteName, title, description, gameCurrency, buyCurrency )
        {
            ProductID = bundleId + "." + productSuffix;
            TypeOfProduct = typeOfProduct;
            StatMoney = statMoney;
        }

        public override void PurchaseAction()
        {
            if ( NativeStore.WasInit )
            {
                NativeStore.Instance.ContentWasProvided -= contentWasProvided;
                NativeStore.Instance.ContentWasProvided += contentWasProvided;
            }

            NativeSDK.MakeTransaction( ProductID );
        }

        void contentWasProvided( CoreDataShop.PurchaseType providedType )
        {
            if ( providedType != PurchaseType )
                return;

            if ( NativeStore.WasInit )
                NativeStore.Instance.ContentWasProvided -= contentWasProvided;

            CompleteAction();
        }

        /// <summary>
        /// The store has already given the content, so nothing is given here again.
        /// </summary>
        public override void CompleteAction()
        {
            raiseComplete();
        }
    }
}
