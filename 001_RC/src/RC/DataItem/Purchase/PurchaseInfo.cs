using System;
using RC.Currency;

namespace RC.DataItem.Purchase
{
    /// <summary>
    /// One entry of the shop (CoreDataShop.Purchases). GameCurrency is the game-currency side of
    /// the deal: what an in-app pack, an ad or a like gives, and, for the entries bought inside the
    /// game with game currency (lottery ticket, spins pack, bigfoot pack), the price that their
    /// callers charge with CurrencyManager.TryBuy(GameCurrency) before handing out the goods.
    /// </summary>
    public class PurchaseInfo
    {
        /// <summary>Raised when the shop entry changed (e.g. a reward was given).</summary>
        public EventHandler onUpdate = ( object sender, EventArgs e ) => { };

        /// <summary>Raised once the purchase is complete; sender is this entry.</summary>
        public event EventHandler onComplete = ( object sender, EventArgs e ) => { };

        private readonly bool paidWithGameCurrency;
        private readonly CurrencyItem givenCurrency;

        public CoreDataShop.PurchaseType PurchaseType { get; private set; }

        public string SpriteName { get; private set; }

        /// <summary>Localisation key of the title.</summary>
        public string Title { get; private set; }

        /// <summary>Localisation key of the description.</summary>
        public string Description { get; private set; }

        public CurrencyItem GameCurrency { get; set; }

        /// <summary>What the player pays for the entry (0 coins when it is free: ads, likes).</summary>
        public CurrencyItem BuyCurrency { get; protected set; }

        /// <summary>
        /// An entry bought with game currency whose goods the caller gives itself. It costs
        /// buyCurrency, so GameCurrency (what the callers charge) is buyCurrency; the GameCurrency
        /// argument is the currency the entry itself gives on completion (0 coins: nothing).
        /// </summary>
        public PurchaseInfo( CoreDataShop.PurchaseType purchaseType, CurrencyItem buyCurrency, CurrencyItem GameCurrency )
            : this( purchaseType, string.Empty, string.Empty, string.Empty, buyCurrency, buyCurrency )
        {
            paidWithGameCurrency = true;
            givenCurrency = GameCurrency;
        }

        protected PurchaseInfo( CoreDataShop.PurchaseType purchaseType, string spriteName, string title, string description, CurrencyItem gameCurrency, CurrencyItem buyCurrency )
        {
            PurchaseType = purchaseType;
            SpriteName = spriteName;
            Title = title;
            Description = description;
            GameCurrency = gameCurrency;
            BuyCurrency = buyCurrency;
        }

        /// <summary>Whether the entry can be offered now.</summary>
        public virtual bool Available()
        {
            return true;
        }

        /// <summary>Charges the price; CompleteAction follows only when it was paid.</summary>
        public virtual void PurchaseAction()
        {
            CurrencyManager.TryBuy( BuyCurrency, CurrencyManager.REASON_OF_CHANGE.provide_purchase, this, ( object sender ) => CompleteAction() );
        }

        /// <summary>Gives the entry's currency and raises onComplete.</summary>
        public virtual void CompleteAction()
        {
            CurrencyItem given = paidWithGameCurrency ? givenCurrency : GameCurrency;
            if ( given != null && given.Money > 0 )
            {
                CurrencyManager.AddMoney( new CurrencyItem( given.Money, given.CurrencyType ), CurrencyManager.REASON_OF_CHANGE.provide_purchase );
            }

            raiseComplete();
        }

        protected void raiseComplete()
        {
            onComplete( this, EventArgs.Empty );
        }
    }
}
