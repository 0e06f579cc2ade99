/*
 * Shows the crystal and coin shop as a sideways-scrolling row of purchase planes. Each time the
 * panel is enabled, it lays out the scroll area and rebuilds one plane per available purchase in
 * the fixed purchasesType order. It then fills in store prices and sets the ad-free banner and the
 * optional need-more-crystals message. Price and store events arrive through handlers attached by
 * the subscribeDelegates setter, while each plane's click and each purchase's completion are wired
 * per plane and detached when planes are cleared or the panel is disabled. savedPrices carries
 * prices across rebuilds.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DG.Tweening;

using RC.DataItem;
using RC.DataItem.Purchase;
using RC.SDK;

using RC2;

namespace RC.UI
{
	public class SplashCoinsShop : SplashBase
	{
		[SerializeField]
		PlaneGetCoins planeGetCoinsPref;
		[SerializeField]
		Transform trAnchorLoverLeft;
		[SerializeField]
		Transform trAnchorMiddleLeft;
		[SerializeField]
		Transform trAnchorUpperCenter;
		[SerializeField]
		Transform trAnchorUpperRight;
		[SerializeField]
		Transform trScrollingContent;
		[SerializeField]
		Transform trScrollingContentOffset;
		[SerializeField]
		tk2dUIScrollableArea scrollableAreaController;
		[SerializeField]
		BoxCollider scrollAreaCollider;
		[SerializeField]
		tk2dUIItem btnReturn;
		[SerializeField]
		SimpleBtn btnRestorePurchase;
		[SerializeField]
		ShadowTextMesh adFreeTextMesh;
		[HideInInspector]
		public int needCrystals = -1;
		[SerializeField]
		GameObject adFreeBlock;
		[SerializeField]
		tk2dTextMesh messageText;

		/// <summary>
		/// Assigning the value it already holds does nothing, so handlers are never attached twice;
		/// NativeStore handlers are touched only if NativeStore.Instance exists at that moment.
		/// </summary>
		bool subscribeDelegates{
			set{
				if(subscribeDelegatesCache == value){
					return;
				}
				subscribeDelegatesCache = value;
				if(value){
					btnReturn.OnRelease += returnBtnClick;
					btnRestorePurchase.OnButtonClick += btnRestorePurchaseClick;
					NativeSDK.ShopPriceWasLoaded += shopPriceWasLoadedAction;
					if(NativeStore.Instance != null){
						NativeStore.Instance.ContentWasProvided += contentWasProvidedAction;
					}
				} else {
					btnReturn.OnRelease -= returnBtnClick;
					btnRestorePurchase.OnButtonClick -= btnRestorePurchaseClick;
					NativeSDK.ShopPriceWasLoaded -= shopPriceWasLoadedAction;
					if(NativeStore.Instance != null){
						NativeStore.Instance.ContentWasProvided -= contentWasProvidedAction;
					}
				}
			}
		}
		Tween messageTween{
			set{
				DOEAnimation.SetTween(ref messageTweenCache, value);
			}
		}
		/// <summary>
		/// Assigning stops the previously stored coroutine first, so assigning null simply cancels
		/// a pending message fade.
		/// </summary>
		Coroutine messageCoroutine{
			set{
				if(messageCoroutineCache != null){
					StopCoroutine(messageCoroutineCache);
				}
				messageCoroutineCache = value;
			}
		}
		/// <summary>
		/// The order of this list is the left-to-right order of planes; types missing from
		/// CoreDataShop.Purchases or not available are skipped without leaving a gap.
		/// </summary>
		List<CoreDataShop.PurchaseType> purchasesType = new List<CoreDataShop.PurchaseType>{
			CoreDataShop.PurchaseType.WATCH_VIDEO_CRYSTAL,
			CoreDataShop.PurchaseType.CRYSTAL_PACK,
			CoreDataShop.PurchaseType.CRYSTAL_SACK,
			CoreDataShop.PurchaseType.CRYSTAL_BAG,
			CoreDataShop.PurchaseType.CRYSTAL_TRUCK,
			CoreDataShop.PurchaseType.CRYSTAL_MOUNTAIN,
			CoreDataShop.PurchaseType.COINS_BAG,
			CoreDataShop.PurchaseType.COINS_BOX
		};
		/// <summary>
		/// Last formatted price per purchase type, kept so planes rebuilt later show a price at
		/// once instead of waiting for the next price load.
		/// </summary>
		Dictionary<CoreDataShop.PurchaseType, string> savedPrices = new Dictionary<CoreDataShop.PurchaseType, string>();
		float scrollingContentOffset = 2.1f;
		List<PlaneGetCoins> allPlane;
		GameObject	objectForReturn;
		bool subscribeDelegatesCache;
		Tween messageTweenCache;
		Coroutine messageCoroutineCache;

		/// <summary>
		/// The shop starts hidden, and allPlane is created here so clearing and OnDisable can
		/// iterate it before any content exists.
		/// </summary>
		protected override void Awake ()
		{
			base.Awake ();
			gameObject.SetActive(false);
			allPlane = new List<PlaneGetCoins>();
		}

		protected override void Start ()
		{
			base.Start ();
		}

		/// <summary>
		/// priceUpdate only touches planes already in allPlane, so it has to run after
		/// instantiateShopContent has built them.
		/// </summary>
		protected override void OnEnable ()
		{
			btnRestorePurchase.gameObject.SetActive(false);
			NativeSDK.LoadStoreContent();
			subscribeDelegates = true;
			configurateDefaultPositionOfElement();	//set position of element
			instantiateShopContent();				//instantiate all prefabs of shop and parm it
			priceUpdate();                          //update real money of shop
			updateAdFreeTextMeshLabel();            //update Ad_Free Text mesh  
			updateMessageText();
		}
		
		protected override void Update ()
		{
			base.Update ();
		}

		/// <summary>
		/// Cancels the pending message fade and its tween and detaches the global handlers; the
		/// planes stay in allPlane until the next clearShopContent destroys them.
		/// </summary>
		protected override void OnDisable ()
		{		
			messageCoroutine = null;
			messageTween = null;
			subscribeDelegates = false;
			if(allPlane == null || allPlane.Count == 0){
				return;
			}
			foreach(PlaneGetCoins plane in allPlane)
			{
				plane.btnClick -= buyAction;
				plane.PurchaseInfo.onComplete -= completePurchase;
			}
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy ();			
		}

		#region MEthod
		//set position of element
		void configurateDefaultPositionOfElement()
		{
			// Example: a prefab 4 wide with a 0.2 border gives an offset of 2.2 along x.
			scrollingContentOffset = planeGetCoinsPref.Width / 2f + planeGetCoinsPref.Border;
			trScrollingContentOffset.localPosition = Vector3.right * scrollingContentOffset;
			// Collider width is the screen width in world units, e.g. 1136 px at zoom 1 and 100 px
			// per unit gives 11.36; its height matches one plane.
			scrollAreaCollider.size = new Vector3(
				CameraConfig.ScreenWidth / (CameraConfig.CameraZoomFactor * CameraConfig.PixelsPerMeter),
				planeGetCoinsPref.Height,
				0.05f
			);
			
			scrollAreaCollider.center = new Vector3(-trAnchorMiddleLeft.localPosition.x, scrollAreaCollider.center.y, scrollAreaCollider.center.z);
		}

		//delete all availiable plane
		void clearShopContent()
		{
			// Handlers are removed before each plane is destroyed, so its purchase info no longer
			// calls completePurchase or buyAction for a removed plane.
			foreach(PlaneGetCoins plane in allPlane){
				if(plane != null){
					plane.PurchaseInfo.onComplete -= completePurchase;
					plane.btnClick -= buyAction;
					GameObject.Destroy(plane.gameObject);
				}
			}
			allPlane.Clear();
		}
		
		//instantiate new plane and add to list
		PlaneGetCoins instantiateNewCoinsPlane(int position)
		{
			PlaneGetCoins newPlane = GameObject.Instantiate(planeGetCoinsPref) as PlaneGetCoins;
			newPlane.transform.parent = trScrollingContent;
			// Planes are spaced one width plus one border apart: index 2 with width 4 and border
			// 0.2 lands at x = 8.4.
			newPlane.transform.localPosition = new Vector3(
				position * (newPlane.Width + newPlane.Border),
				0,
				0
			);
			newPlane.btnClick += buyAction;
			allPlane.Add(newPlane);
			return newPlane;
		}

		void ChangedLanguage(LanguageCode code){
			instantiateShopContent();
		}
		
		
		//instantiate all available plane for purchase
		void instantiateShopContent()
		{
			clearShopContent();
			int i = 0;
			foreach (CoreDataShop.PurchaseType purchaseType in purchasesType) {
				if (!CoreDataShop.Purchases.ContainsKey(purchaseType)) {
					continue;
				}

				PurchaseInfo info = CoreDataShop.Purchases[purchaseType];
				// Show purchases only if it is available.
				if (info.Available()) {
					PlaneGetCoins plane = instantiateNewCoinsPlane(i++);
					plane.SetContent(info);
					if (savedPrices.ContainsKey(purchaseType)) {
						plane.UpdateRealMoney(savedPrices[purchaseType]);
					}

					// Subscribed on every rebuild; clearShopContent and OnDisable remove it again
					// through each plane's PurchaseInfo.
					info.onComplete += completePurchase;
				}
			}

			// Content length counts only the shown planes: 5 planes with TotalWidth 4.2 and border
			// 0.2 give 21.2.
			float countShowPlane = i * planeGetCoinsPref.TotalWidth + planeGetCoinsPref.Border;
			scrollableAreaController.VisibleAreaLength = (
				CameraConfig.ScreenWidth / 
				(CameraConfig.PixelsPerMeter * CameraConfig.CameraZoomFactor)
			);
			scrollableAreaController.ContentLength = countShowPlane;
		}

		void shopPriceWasLoadedAction(){
			priceUpdate();
		}

		void contentWasProvidedAction(CoreDataShop.PurchaseType purchaseType){
			updateAdFreeTextMeshLabel();
		}
		
		void priceUpdate()
		{
			foreach (var plane in allPlane) {
				// Only CurrencyPurchaseInfo planes carry a store product ID; other planes are left
				// as they are.
				if ((plane.PurchaseInfo is CurrencyPurchaseInfo)) {
					var purchaseInfo = plane.PurchaseInfo as CurrencyPurchaseInfo;
					string formatPrice = NativeSDK.GetFormattedPriceByProductID(purchaseInfo.ProductID);
					// Cached so instantiateShopContent can reapply it after a rebuild.
					savedPrices[purchaseInfo.PurchaseType] = formatPrice;
					plane.UpdateRealMoney(formatPrice);
				}
			}
		}

		/// <summary>
		/// Stores the object to reactivate when the shop is closed; returnBtnClick uses it once and
		/// then clears it.
		/// </summary>
		public void ReturnedSplash(GameObject go)
		{
			objectForReturn = go;
		}
		#endregion
		public void UpdateMessageText(){
			updateMessageText();
		}

		#region Action
		//call, when his need to by something
		void buyAction(object sender, EventArgs e)
		{
			// The sender has to be a PlaneGetCoins; any other type makes this cast throw
			// InvalidCastException.
			PlaneGetCoins plane = (PlaneGetCoins)sender;

			if(SplashDevMenu.isLogDebugInfo){
				Debug.Log("SplashCoinsShop.buyAction : button clicked " + plane.PurchaseInfo.PurchaseType);
			}
			
			plane.PurchaseInfo.PurchaseAction();
		}
		
		void completePurchase(object sender, EventArgs e)
		{
			PurchaseInfo info = sender as PurchaseInfo;
			if (info != null)
			{
				// A purchase that stays available keeps its plane; one that is no longer available
				// triggers a rebuild that drops its plane.
				if (!info.Available())
				{
					instantiateShopContent();
				}
			}
		}

		void btnRestorePurchaseClick(object sender){
			if(SplashDevMenu.isLogDebugInfo){
				Debug.Log("SplashCoinsShop.btnRestorePurchaseClick : click on restore purchase button");
			}
			NativeSDK.ResoreContent();
		}
		
		
		void returnBtnClick()
		{
			// Calls the base method directly because the override below routes back here, which
			// would otherwise recurse.
			base.menuUIItemClick();
			if(objectForReturn != null){
				objectForReturn.SetActive(true);
				objectForReturn = null;
			}
		}
		
		protected override void menuUIItemClick()
		{
			returnBtnClick();
		}
		#endregion

		void updateAdFreeTextMeshLabel(){
			if(adFreeBlock == null){
				return;
			}
			// The banner is hidden if a receipt index is saved, SeqiAP is positive, interstitials
			// are inactive or the option is off; it shows only when none of these hold.
			if(PlayerPrefs.GetInt("TransactionReceiptIndex", 0) > 0 
			   || CoreData.MainData.SeqiAP > 0 
			   || !MobMediationSDK.IsInterstitialActive 
			   || !CoreDataOptions.noADSTextEnabled){
				adFreeBlock.SetActive(false);
			} else {
				adFreeBlock.SetActive(true);
			}
			if(adFreeTextMesh != null){
				adFreeTextMesh.setText(TextPresets.Get(TextPresets.Adfree_with_every_purchase));
			}
		}

		void updateMessageText(){
			// needCrystals is a one-shot request, and zero or the default -1 hides the message.
			if(needCrystals <= 0){
				messageText.gameObject.SetActive(false);
				return;
			}
			messageText.gameObject.SetActive(true);
			// The colour is reset because a previous fade leaves the text fully transparent.
			messageText.color = ColorPresets.NORMAL;
			// Example: needCrystals of 25 replaces the NUM placeholder with 25.
			messageText.text = TextPresets.Get(TextPresets.Need_N_more_crytals).Replace(TextPresets.NUM, needCrystals.ToString());
			// Reset so the message appears only for the enable it was set for, unless a caller
			// sets it again.
			needCrystals = -1;
			// After 3 seconds the text fades to alpha 0 over 1 second; both the wait and the tween
			// are stored so OnDisable can stop them.
			messageCoroutine = RC2Utill.WaitAndInvokeAction(this, 3.0f, () =>{
				messageTween = messageText.DOFade(0f, 1f);
			});
		}
	}
}
