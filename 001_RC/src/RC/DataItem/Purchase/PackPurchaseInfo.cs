using RC.Currency;
using RC.SDK;
using UnityEngine.Purchasing;

namespace RC.DataItem.Purchase
{
    /// <summary>
    /// A store pack (starter packs, carbon packs, day tiers): its content is given by the store
    /// through GamePartData / CoreDataShop when the transaction is provided.
    /// </summary>
    public class PackPurchaseInfo : InApplicationPurchaseInfo
    {
        public PackPurchaseInfo( CoreDataShop.PurchaseType purchaseType, string bundleId, string productSuffix, ProductType typeOfProduct, int statMoney )
            : base( purchaseType, string.Empty, string.Empty, string.Empty,
                    new CurrencyItem( 0, CurrencyType.COINS ), new CurrencyItem( 0, CurrencyType.COINS ),
                    bundleId, productSuffix, typeOfProduct, statMoney )
        {
        }

        /// <summary>
        /// The store's formatted price of the pack of this type; the BUY caption when the type is
        /// not a store entry.
        /// </summary>
        public static string GetPrice( CoreDataShop.PurchaseType purchaseType )
        {
            PurchaseInfo info;
            if ( CoreDataShop.Purchases.TryGetValue( purchaseType, out info ) )
            {
                InApplicationPurchaseInfo inApp = info as InApplicationPurchaseInfo;
                if ( inApp != null )
                    return NativeSDK.GetFormattedPriceByProductID( inApp.ProductID );
            }

            return TextPresets.Get( TextPresets.BUY );
        }
    }
}
