/*
 * Trophy completion popup. SetContent caches the trophy data and chooses the purchase type, which
 * is offered only while the trophy is not complete. OnEnable then lays out the view from that
 * choice, so SetContent must run before the popup opens. Buying spends the purchase's game
 * currency, and on success the cached trophy is granted.
 */
using UnityEngine;
using RC.Currency;

namespace RC{
	public class SplashTrophiesComplete : SplashBase {
		[SerializeField]
		ShadowTextMesh titleText;
		[SerializeField]
		tk2dTextMesh annotationText;
		[SerializeField]
		tk2dSprite trophiesSprite;
		[SerializeField]
		Vector3 trophiesSpriteOffsetWithoutPurchases = new Vector3(0, -0.65f, -0.5f);
		[SerializeField]
		Vector3 trophiesSpriteOffsetWithPurchases = new Vector3(0, 0, -0.5f);
		[SerializeField]
		RC.UI.SimpleBtn buyBtn;

		string purchaseAnnotation = string.Empty;
		CoreDataShop.PurchaseType purchaseType = CoreDataShop.PurchaseType.NONE;
		RC.DataItem.TrophyData data;

		protected override void Awake () {
			base.Awake ();
			gameObject.SetActive (false);
		}

		protected override void OnEnable () {
			buyBtn.OnButtonClick += buyBtnClick;
			updateView ();
		}

		protected override void OnDisable () {
			buyBtn.OnButtonClick -= buyBtnClick;
			// Clearing the type means reopening without SetContent shows no buy button.
			purchaseType = CoreDataShop.PurchaseType.NONE;
		}

		public void SetContent(int trophyID){
			// The sprite is set even for an unknown ID. In that case the cached data, text and
			// purchase type keep their previous values.
			trophiesSprite.SetSprite(trophyID);
			if(!CoreDataShop.AllTrophies.ContainsKey(trophyID)){
				return;
			}

			data = CoreDataShop.AllTrophies[trophyID];
			if(data.State == RC.DataItem.TrophyData.TrophyState.NOT_COMPLETE){
				purchaseType = data.PurchaseType;
			}
			else{
				purchaseType = CoreDataShop.PurchaseType.NONE;
			}

			titleText.setText(TextPresets.Get(data.LocalizationCodeName));
			purchaseAnnotation = TextPresets.Get(data.LocalizationCodePurchaseAnnotation);
		}
		void updateView(){
			// With nothing to buy, the popup shows the items-added text, hides the button and
			// moves the trophy sprite down to fill the space.
			if(purchaseType == CoreDataShop.PurchaseType.NONE){
				annotationText.text = TextPresets.Get(TextPresets.Items_added_to_the_constructor);
				buyBtn.gameObject.SetActive(false);
				trophiesSprite.transform.localPosition = trophiesSpriteOffsetWithoutPurchases; 
			}
			else{
				trophiesSprite.transform.localPosition = trophiesSpriteOffsetWithPurchases; 
				annotationText.text = purchaseAnnotation;
				buyBtn.gameObject.SetActive(true);
				buyBtn.SetText(TextFormatter.FormatCurrency(CoreDataShop.GetGameCurrencyByPurchaseType(purchaseType)), 0.65f);
			}
		}

		void buyBtnClick(object obj){
			if(purchaseType != CoreDataShop.PurchaseType.NONE){
				// The splash closes before the purchase attempt; the trophy is granted only in the
				// success callback. Closing resets purchaseType (OnDisable), so it is read first.
				var type = purchaseType;
				CloseSplash();
				CurrencyManager.TryBuy(CoreDataShop.Purchases[type].GameCurrency, CurrencyManager.REASON_OF_CHANGE.provide_trophy, this, completeReaction);
			}

		}

		void completeReaction(object sender){
			// Grants the trophy from the last data SetContent accepted, casting its ID to the
			// trophy enum.
			CoreDataShop.TrophyProvide((CoreDataShop.TrophyIDs)data.ID);
		}
	}
}
