using RC.Currency;
using UnityEngine;

namespace RC.DataItem.Purchase
{
    /// <summary>
    /// Reward for liking the game's Facebook page: opens the page and gives buyCurrency once.
    /// Whether it was given is kept in PlayerPrefs.
    /// </summary>
    public class FacebookLikeInfo : PurchaseInfo
    {
        private const string FACEBOOK_LIKE_PREFS_KEY = "FacebookLikeRewarded";

        public FacebookLikeInfo( CurrencyItem buyCurrency )
            : base( CoreDataShop.PurchaseType.FACEBOOK_LIKE, "icon_shop_facebook", TextPresets.FACEBOOK_LIKE, TextPresets.COINS_FACEBOOK_LIKE_DESCRIPTION, buyCurrency, new CurrencyItem( 0, CurrencyType.COINS ) )
        {
        }

        public override bool Available()
        {
            return PlayerPrefs.GetInt( FACEBOOK_LIKE_PREFS_KEY, 0 ) == 0;
        }

        public override void PurchaseAction()
        {
            if ( !Available() )
                return;

            Application.OpenURL( URLPresets.Facebook_Like_RoverCraft );

            PlayerPrefs.SetInt( FACEBOOK_LIKE_PREFS_KEY, 1 );
            PlayerPrefs.Save();

            CompleteAction();
            onUpdate( this, System.EventArgs.Empty );
        }
    }
}
