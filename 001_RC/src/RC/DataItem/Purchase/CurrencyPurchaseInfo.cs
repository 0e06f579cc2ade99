using RC.Currency;
using UnityEngine.Purchasing;

namespace RC.DataItem.Purchase
{
    /// <summary>
    /// A store product that gives game currency: GameCurrency plus the sale bonus GameCurrencySale
    /// (NativeStore.ProvideMoneyContent adds both when the store provides the product).
    /// </summary>
    public class CurrencyPurchaseInfo : InApplicationPurchaseInfo
    {
        public CurrencyItem GameCurrencySale { get; set; }

        public CurrencyPurchaseInfo( CoreDataShop.PurchaseType purchaseType, string spriteName, string description,
                                     CurrencyItem gameCurrency, CurrencyItem gameCurrencySale,
                                     string bundleId, string productSuffix, ProductType typeOfProduct, int statMoney )
            : base( purchaseType, spriteName, string.Empty, description, gameCurrency, new CurrencyItem( 0, CurrencyType.COINS ),
                    bundleId, productSuffix, typeOfProduct, statMoney )
        {
            GameCurrencySale = gameCurrencySale;
        }
    }
}
