using System;
using System.Collections.Generic;
using UnityEngine;

namespace RC.SDK
{
	public class MobInAppService : BaseSDKManager
	{
		private static MobInAppService instanceCache;
		/// <summary>
		/// Pending validations keyed by transaction id. An entry is removed only by IsValidInApp,
		/// and only once it is both complete and verified.
		/// </summary>
		public static Dictionary<string, ValidatetPurchase> ValidDictInApp = new Dictionary<string, ValidatetPurchase>();

		public class ValidatetPurchase
		{
			public bool Verify;
			public bool TansactionComplete;
			public int TryValidIteration;

			public string ProductIdentifier;
			public string TransactionIdentifier;
			public string Receipt;
			public NativeStore.RCTransactionState RCTransState;


			public ValidatetPurchase()
			{
			}

			/// <summary>
			/// Refills this same object and resets the retry count to 0. Verify keeps its old
			/// value. Returns this so it can be stored in one expression.
			/// </summary>
			public ValidatetPurchase ValidatetPurchaseInApp(bool tansactionComplete, string productIdentifier, string transactionIdentifier, string receipt, NativeStore.RCTransactionState RCTransState)
			{
				Debug.Log("MobInAppService.ValidatetPurchaseInApp : (transaction state: " + tansactionComplete + 
					", product id: " + productIdentifier + 
					", transaction id: " + transactionIdentifier +
					", RCTransState: " + RCTransState + ")");
				TansactionComplete = tansactionComplete;
				ProductIdentifier = productIdentifier;
				TransactionIdentifier = transactionIdentifier;
				Receipt = receipt;
				TryValidIteration = 0;
				this.RCTransState = RCTransState;

				return this;
			}
		}

		private MobInAppService() {}

		/// <summary>
		/// КОНСТАНТЫ
		/// </summary>
		public const int MAX_TRY_OF_VALIDATION = 5;
		public const string VERIFICATION_SERVER = "https://v2.verification.example/rc";

		//-------------------------------------------------------------
		// СТАТИЧЕСКИЙ ИНТЕРФЕЙС
		//-------------------------------------------------------------
		public static MobInAppService Instance {
			get{return instanceCache; }
		}

		public static bool WasInit{
			get{return (Instance != null && Instance.InitWasSuccess);}
		}

		public static void Init(MobInAppService prefabForInit){
			if(instanceCache == null){
				var newService = Instantiate<MobInAppService>(prefabForInit);
				instanceCache = newService;

				instanceCache.InitMobInAppService();
			}
		}

		//-------------------------------------------------------------
		// ИНИЦИАЛИЗАЦИЯ
		//-------------------------------------------------------------
		/// <summary>
		/// Инициализзация интернет-потдержки
		/// </summary>
		public void InitMobInAppService(){
			// устанавливаем текущий префаб не удоляемым
			DontDestroyOnLoad(this.gameObject);
			InitWasSuccess = true;
		}
		/// <summary>
		/// Disabling makes WasInit false while Instance stays set, so Init will not create a new
		/// copy.
		/// </summary>
		void OnDisable(){
			InitWasSuccess = false;
		}

        /// <summary>
        /// Валидация покупки
        /// </summary>
        public void ValidateInApp(string receipt, string transactionId, bool tansactionComplete, string productIdentifier, NativeStore.RCTransactionState rcTransactionState)
        {
            if(RC.UI.SplashDevMenu.isLogDebugInfo)
            {
                UnityEngine.Debug.Log("MobInAppService.ValidateInApp : receipt" + receipt + " Transaction " + transactionId + " productIdentifier " + productIdentifier);
            }
            // The first call for a transaction creates its entry. A repeat call for a complete,
            // verified entry returns without sending anything. Any other repeat overwrites the
            // entry's data and resets its retry count.
            if (!ValidDictInApp.ContainsKey(transactionId))
            {
                var validatetPurchase = new ValidatetPurchase();
                ValidDictInApp.Add(transactionId, validatetPurchase.ValidatetPurchaseInApp(tansactionComplete, productIdentifier, transactionId, receipt, rcTransactionState));
            }
            else
            {
                if (ValidDictInApp[transactionId].TansactionComplete && ValidDictInApp[transactionId].Verify)
                {
                    if(RC.UI.SplashDevMenu.isLogDebugInfo)
                    {
                        UnityEngine.Debug.Log("MobInAppService.ValidateInApp : Tansaction " + ValidDictInApp[transactionId].TansactionComplete + " and " + ValidDictInApp[transactionId].Verify);
                    }
                    return;
                }
                else
                {
                    ValidDictInApp[transactionId] = ValidDictInApp[transactionId].ValidatetPurchaseInApp(tansactionComplete, productIdentifier, transactionId, receipt, rcTransactionState);
                }
            }

            // Only the receipt goes in the POST body. The transaction id travels as special data
            // so both callbacks can find the entry.
            var postParams = new Dictionary<string, string>();
            postParams.Add("receipt", receipt);

            var specData = new Dictionary<string, string>();
            specData.Add(ReceiptKeywords.transaction_id.ToString(), transactionId);

            var post = WWWManager.Instance.NewPOSTRequest(VERIFICATION_SERVER, postParams, specData);
            // Each callback removes both handlers on the first response, so every request is
            // handled only once.
            post.WWWResponse += wwwResponseCallback;
            post.WWWResponseWithError += wwwResponseErrorCallback;
        }

		//-------------------------------------------------------------
		// РЕСИВЕРЫ
		//-------------------------------------------------------------
		/// <summary>
		/// Проверяет вылиднус ли покупка для транзакции
		/// если покупка проверена, то возвращает true и удоляет данные о проверке
		/// </summary>
		public bool IsValidInApp(string transactionId)
		{
			// True is returned only once per transaction, because the entry is removed here. A
			// second call with the same id returns false.
			if (ValidDictInApp.ContainsKey (transactionId) && 
				ValidDictInApp [transactionId].TansactionComplete && 
				ValidDictInApp [transactionId].Verify) {

				ValidDictInApp.Remove (transactionId);

                if(RC.UI.SplashDevMenu.isLogDebugInfo)
                {
				    Debug.Log("MobInAppService.IsValidInApp : Transaction " + transactionId + " is valid. Return true.");
                }
				return true;
			} else {
                if(RC.UI.SplashDevMenu.isLogDebugInfo)
                {
					 Debug.Log("MobInAppService.IsValidInApp : Transactiov verify: " + transactionId + " not valid. Return false.");
                }
				return false;
			}
		}

		private void wwwResponseCallback(WWWPost post, WWW www,
			Dictionary<string, string> specialData)
		{
			post.WWWResponse -= wwwResponseCallback;
			post.WWWResponseWithError -= wwwResponseErrorCallback;

			var wwwData = www.text;
			// A body of 0 or 1 characters is dropped. No retry is sent and no failure is counted.
			if (wwwData.Length <= 1)
			{
				return;
			}

			// Stays -1 when the response has no status. That value reaches the exception handler
			// and is logged as "Other exception".
			int status = -1;
			var deserideData = MiniJSON.Json.Deserialize(wwwData);
			var deserideDictionary = (Dictionary<string, object>) deserideData;

			if (deserideDictionary.ContainsKey ("status")) {
				status = System.Convert.ToInt32 (deserideDictionary ["status"]);
			}

			// Any non-zero status, or a missing receipt, goes to the exception handler. Only 21005
			// leads to a retry from there.
			if (status != 0 || !deserideDictionary.ContainsKey ("receipt")) {

				validationExceptionCallback (post, status, www, specialData);
				return;
			}

			var receipt = (Dictionary<string, object>)deserideDictionary ["receipt"];

			// A receipt without a transaction id is treated like a failed request. It is counted
			// and retried.
			var transactionId = receipt.ContainsKey("transaction_id") ? receipt["transaction_id"].ToString() : string.Empty;
			if (transactionId.Equals(string.Empty)) {

				wwwResponseErrorCallback (post, www, specialData);
				return;
			}

			// The whole response body is saved before completion is reported.
			CoreDataSaver.SaveReceipt(wwwData);
			verificationComplete(true, transactionId);
		}

		private void wwwResponseErrorCallback(WWWPost post, WWW www,
			Dictionary<string, string> specialData)
		{
			post.WWWResponse -= wwwResponseCallback;
			post.WWWResponseWithError -= wwwResponseErrorCallback;

			// The id is empty when the special data lacks it. Then no entry matches, so nothing is
			// counted or retried.
			var transactionId = specialData.ContainsKey (ReceiptKeywords.transaction_id.ToString()) ? specialData [ReceiptKeywords.transaction_id.ToString()] : string.Empty;

			if(ValidDictInApp.ContainsKey(transactionId)){
				
				ValidDictInApp[transactionId].TryValidIteration++;
				if (ValidDictInApp [transactionId].TryValidIteration < MAX_TRY_OF_VALIDATION) {
					//дополнительная проверка при сбоях сервера
					var retryParams = new Dictionary<string, string>();
					retryParams.Add("receipt", ValidDictInApp[transactionId].Receipt);
					// The retry reuses the failed request's URL and special data, and the receipt
					// last stored for the entry.
					var post_2 = WWWManager.Instance.NewPOSTRequest(www.url, retryParams, specialData);
					post_2.WWWResponse += wwwResponseCallback;
					post_2.WWWResponseWithError += wwwResponseErrorCallback;
				}
			}
		}
			
		private void verificationComplete(bool verified, string transactionId)
		{
            if(RC.UI.SplashDevMenu.isLogDebugInfo)
            {
                UnityEngine.Debug.Log("MobInAppService.verificationComplete : verificationComplete: " + verified);
            }
		}

		/// <summary>
		/// Коллбэк срабатывающий при отказе системы при валидации
		/// </summary>
		private void validationExceptionCallback(WWWPost post, int exceptionID, WWW www,
										 Dictionary<string, string> specialData)
		{
			string description = string.Empty;

			// Status 21005 is the only code passed on for a retry. Every other code is only
			// logged.
			switch (exceptionID) {
			case 0:
				// покупка верифицирована!
				description = "No exceprion.";
				break;

			case 21000:
				description = "The App Store could not read the JSON object you provided.";
				break;

			case 21002:
				description = "The data in the receipt-data property was malformed.";
				break;

			case 21003:
				description = "The receipt could not be authenticated.";
				break;

			case 21004:
				description = "The shared secret you provided does not match the shared secret on file for your account.";
				break;

			case 21005:
				description = "The receipt server is not currently available.";
				wwwResponseErrorCallback (post, www, specialData);
				break;

			case 21006:
				description = "This receipt is valid but the subscription has expired. When this status code is returned to your server, the receipt data is also decoded and returned as part of the response.";
				break;

			case 21007:
				description = "This receipt is a sandbox receipt, but it was sent to the production service for verification.";
				break;

			case 21008:
				description = "This receipt is a production receipt, but it was sent to the sandbox service for verification.";
				break;

			default:
				description = "Other exception with code: " + exceptionID;
				break;
			}

			Debug.LogError ("MobInAppService.validationExceptionCallback : " + description);
		}

        /// <summary>
        /// Names are used as keys through ToString(). Renaming transaction_id breaks the lookups in
        /// both response callbacks.
        /// </summary>
        public enum ReceiptKeywords
        {
            purchase_date_pst, //     Time of the Apple Store subscription purchase, converted to the Pacific time zone.
            product_id, //             Product identifier.
            original_transaction_id, //      Original identification of the Apple Store transaction.
            original_purchase_date_pst, //             Original purchase time of Apple Store subscription, converted to Pacific time zone.
            original_purchase_date,   //            The original purchase date for Apple Store subscriptions.
            bvrs, //             The value of the "Bundle version" key in the Info.plist file at the time the transaction was created.
            original_purchase_date_ms,   //             The original purchase time of Apple Store subscription, converted to milliseconds after 1970-01-01.
            purchase_date,   //             Apple Store subscription purchase time.
            item_id, //             The unique identifier of the product purchased. You create this value when you create the product in iTunes Connect, and use it to refer to the product in server-side code. It is a 64-bit integer. In versions 2.16.2 or earlier, this was in scientific notation (e.g. 1.0E+11) by default.
            purchase_date_ms,   //             Apple Store subscription purchase time, converted to milliseconds after 1970-01-01.
            bid , //             The value of the "Bundle identifier" key in the Info.plist file at the time the transaction was created.
            transaction_id, //             Purchase transaction identification for Apple Store subscriptions.
            quantity, //             Number of purchases has been using the app Apple Store subscription.
        }

	}
}
