using RC.Currency;

namespace RC.DataItem.Purchase
{
    /// <summary>
    /// Converts one game currency into another: buyCurrency is spent, gameCurrency is given
    /// (e.g. 40 crystals for 5000 coins).
    /// </summary>
    public class CurrenctyConvertInfo : PurchaseInfo
    {
        public CurrenctyConvertInfo( CoreDataShop.PurchaseType purchaseType, string spriteName, string description, CurrencyItem gameCurrency, CurrencyItem buyCurrency )
            : base( purchaseType, spriteName, string.Empty, description, gameCurrency, buyCurrency )
        {
        }

        public override void PurchaseAction()
        {
            CurrencyManager.TryBuy( BuyCurrency, CurrencyManager.REASON_OF_CHANGE.convert_currency, this, ( object sender ) => CompleteAction() );
        }
    }
}
