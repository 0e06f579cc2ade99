/*
 * Sells the given coin item for watching a rewarded video ad in the store zone, with a zero-coin
 * currency item passed to the base. Available asks the mediation SDK whether a video is ready, and
 * PurchaseAction shows it. The SDK's success event then drives CompleteAction, which runs base
 * completion, raises onUpdate and logs analytics.
 */
using UnityEngine;

using RC.SDK;
using RC.SDK.AdNetwork;
using RC.Currency;
using RC.UI;
using Metrix = RC.SDK.Analytics;

namespace RC.DataItem.Purchase
{
	public class VideoAdInfo : PurchaseInfo
        {
        public VideoAdInfo( CoreDataShop.PurchaseType purchaseType, CurrencyItem gameCoins ) : base( purchaseType, "icon_shop_videoad", TextPresets.WATCH_VIDEO, TextPresets.COINS_WATCH_VIDEO_AD_DESCRIPTION, gameCoins, new CurrencyItem( 0, CurrencyType.COINS ) )
                {
                }

        public override bool Available()
                {
                return MobMediationSDK.IsRewardedVideoAvalible( MobMediationManager.ADZones.storeCrystals );
                }

        public override void PurchaseAction()
                {
                ShowAd();
                }

        void ShowAd()
                {
                if ( SplashDevMenu.isLogDebugInfo )
					Debug.Log( "VideoAdInfo.ShowAd : ShowRewardedVideo zoneIDcoins" );

                // Availability is checked again because it may have changed since Available; if no
                // video is ready, nothing is shown and no handler is attached.
                if ( MobMediationSDK.IsRewardedVideoAvalible( MobMediationManager.ADZones.storeCrystals ) )
                        {
                        // Removing before adding keeps one subscription when ShowAd runs
                        // repeatedly, so one reward completes once.
                        MobMediationSDK.OnAdRewardedSuccess -= onAdRewardedVideoResultSuccess;
                        MobMediationSDK.OnAdRewardedSuccess += onAdRewardedVideoResultSuccess;

                        MobMediationSDK.ShowRewardedVideo( MobMediationManager.ADZones.storeCrystals, SplashController.SplashNames.SplashCoinShop.ToString() );
                        }
                }

	      void onAdRewardedVideoResultSuccess()
                {
                if ( SplashDevMenu.isLogDebugInfo )
					Debug.Log( "VideoAdInfo.onAdRewardedVideoResultSuccess : AdRewardedVideo finished" );

                // Unsubscribing here stops later success events from completing this item again.
                MobMediationSDK.OnAdRewardedSuccess -= onAdRewardedVideoResultSuccess;


				CompleteAction();
                }

        public override void CompleteAction()
                {
                base.CompleteAction();

                // Listeners are told only after base completion has finished.
                onUpdate( this, System.EventArgs.Empty );

                //@metrix
                if ( Metrix.Instance != null )
                	Metrix.Instance.LogEventFinishWatchAd(SplashController.SplashNames.SplashCoinShop.ToString(), "rewarded", GameCurrency.CurrencyType.ToString(), GameCurrency.Money);
                }
        }
}
