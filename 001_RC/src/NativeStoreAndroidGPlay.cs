/*
 * Connects the game's shop to Unity IAP. It registers the in-app products from CoreDataShop,
 * starts purchases, validates the returned receipts and grants the bought content. InitStore
 * clones the prefab and marks it persistent. LoadStoreContent then calls
 * UnityPurchasing.Initialize, whose result arrives asynchronously in OnInitialized or
 * OnInitializeFailed. The controller and extension provider live in static fields, and
 * NativeStore.ShopPriceIsLoaded is the shared flag that the price lookups and purchase checks test
 * first. A delivered purchase flows through ProcessPurchase, receipt validation and
 * ProvideContent, then into the analytics, callback and server sync in sendContentProvideEvent.
 */
using System;
using RC.SDK;
using RC.UI;
using RC;
using UnityEngine;
using static RC.CoreData;
using RC.DataItem;
using static RC.CoreDataShop;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using RC.RoverPart;
using UnityEngine.Purchasing.Security;
using RC.DataItem.Purchase;

public class NativeStoreAndroidGPlay : BaseSDKManager, IStoreListener
{
    //google play
    private static IStoreController m_StoreController;
    /// <summary>
    /// Both this and m_StoreController are assigned only in OnInitialized; while either is null,
    /// IsInitialized reports false and BuyProductID refuses to buy.
    /// </summary>
    private static IExtensionProvider m_StoreExtensionProvider;
    private static NativeStoreAndroidGPlay instanceCache;

    private NativeStoreAndroidGPlay() { }

    public static string kProductIDConsumable = "consumable";
    public static string kProductIDNonConsumable = "nonconsumable";
    public static string kProductIDSubscription = "subscription";

    public static NativeStoreAndroidGPlay Instance
    {
        get
        {
            return instanceCache;
        }
    }

    /// <summary>
    /// Only the first call clones the prefab. Init does not contact the store; product loading
    /// starts separately through LoadStoreContent.
    /// </summary>
    public static void InitStore(NativeStoreAndroidGPlay instancePref)
    {
        if (instanceCache == null)
        {
            NativeStoreAndroidGPlay newInstance = UnityEngine.Object.Instantiate(instancePref);
            instanceCache = newInstance;
            Instance.Init();
        }
    }

    public static bool WasInit
    {
        get
        {
            if ((Instance != null) && Instance.InitWasSuccess)
                return true;
            return false;
        }
    }

    public void Init()
    {
        DontDestroyOnLoad(this.gameObject);
        InitWasSuccess = true;
        // Clears the shared restore flag on NativeStore; nothing in this class sets it to true.
        NativeStore.RestoreContentAvalible = false;
    }

    public void LoadStoreContent()
    {
        if (SplashDevMenu.isLogDebugInfo)
            Debug.Log("NativeStoreAndroidGPlay.LoadStoreContent");

        // Once prices are loaded the catalog is not rebuilt, so repeated calls return at once.
        // After OnInitializeFailed the flag is false, so a later call tries initialization again.
        if (NativeStore.ShopPriceIsLoaded)
            return;

        InitializePurchasing();
    }
    public void MakeTransaction(string productID)
    {
        if (SplashDevMenu.isLogDebugInfo)
            Debug.Log("NativeStoreAndroidGPlay.MakeTransaction : preparing to purchase " + productID + " product.");

        // canMakePayments returns false until prices are loaded or when the product is
        // unavailable, so BuyProductID's own checks repeat this gate. No result comes back here:
        // Unity IAP later calls ProcessPurchase on success or OnPurchaseFailed on failure.
        if (canMakePayments(productID))
        {
            BuyProductID(productID);
        }
    }

    public void BuyProductID(string productId)
    {

        if (this.IsInitialized())
        {
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("NativeStoreAndroidGPlay.BuyProductID " + productId);
            // WithID returns null for an identifier that was not registered during initialization,
            // which is why the result is checked before buying.
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                if (SplashDevMenu.isLogDebugInfo)
                    Debug.Log(string.Format("NativeStoreAndroidGPlay.BuyProductID : '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                if (SplashDevMenu.isLogDebugInfo)
                    Debug.Log("NativeStoreAndroidGPlay.BuyProductID : FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("NativeStoreAndroidGPlay.BuyProductID : FAIL. Not initialized.");
        }
    }

    private void InitializePurchasing()
    {
        // Stops Unity IAP from being configured a second time once a controller has been received.
        if (this.IsInitialized())
        {
            return;
        }
        if (SplashDevMenu.isLogDebugInfo)
            Debug.Log("NativeStoreAndroidGPlay.InitializePurchasing");

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Only InApplicationPurchaseInfo entries become store products; other PurchaseInfo kinds
        // in the dictionary are skipped. Each is registered under its ProductID with its own
        // product type, and these IDs are what WithID and ProcessPurchase later see.
        foreach(PurchaseInfo currentItem in CoreDataShop.Purchases.Values)
        {
            InApplicationPurchaseInfo infoItem = currentItem as InApplicationPurchaseInfo;
            if (infoItem != null)
            {
                if (SplashDevMenu.isLogDebugInfo)
                    Debug.Log("NativeStoreAndroidGPlay.InitializePurchasing : AddProduct:" + infoItem.ProductID);
                builder.AddProduct(infoItem.ProductID, infoItem.TypeOfProduct);
            }
        }

        // Initialization is asynchronous, and this object is passed as the listener, so the result
        // arrives in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        if (SplashDevMenu.isLogDebugInfo)
            Debug.Log("NativeStoreAndroidGPlay.OnInitialized : PASS");
        
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        // Setting this flag unlocks the price getters and canMakePayments. It is set after the
        // controller is stored, and the getters rely on that order when they dereference
        // m_StoreController. NativeSDK.ShopPriceWasLoaded then tells its subscribers that prices
        // are available.
        NativeStore.ShopPriceIsLoaded = true;
        NativeSDK.ShopPriceWasLoaded();
    }


    private bool IsInitialized()
    {
        // Both references are set together in OnInitialized, so either being null means
        // initialization has not succeeded yet.
        bool launchResult = (m_StoreController != null && m_StoreExtensionProvider != null);
        if (SplashDevMenu.isLogDebugInfo)
            Debug.Log("NativeStoreAndroidGPlay.IsInitialized : " + launchResult);
        return launchResult;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        if (SplashDevMenu.isLogDebugInfo)
            Debug.Log("NativeStoreAndroidGPlay.OnInitializeFailed : InitializationFailureReason:" + error);
        // Prices stay unloaded, so the getters keep returning their fallbacks and LoadStoreContent
        // may try again.
        NativeStore.ShopPriceIsLoaded = false;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if (SplashDevMenu.isLogDebugInfo)
            Debug.Log(string.Format("NativeStoreAndroidGPlay.OnPurchaseFailed : FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        // On failure only NativeSDK.StoreSendCallbackEvent is raised; no content is granted and no
        // counters change.
        NativeSDK.StoreSendCallbackEvent();
    }

    /// <summary>
    /// Content is granted and reported only when productIsValid accepts the receipt. Complete is
    /// returned either way, so Unity IAP treats the transaction as finished and does not deliver it
    /// again, whether or not content was given.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string productIdentifier = args.purchasedProduct.definition.id;
        string transactionId = args.purchasedProduct.transactionID;
        if (SplashDevMenu.isLogDebugInfo)
            Debug.Log("NativeStoreAndroidGPlay.ProcessPurchase : start providing  content with " + productIdentifier);
        // The type is resolved before validation so it can be logged and passed to
        // sendContentProvideEvent; ProvideContent looks it up again on its own.
        PurchaseType purchaseType = CoreDataShop.GetPurchaseTypeByProductID(productIdentifier);
        if (SplashDevMenu.isLogDebugInfo)
            Debug.Log("NativeStoreAndroidGPlay.ProcessPurchase : purchaseType " + purchaseType);
        if (productIsValid(args))
        {
	        ProvideContent(productIdentifier, transactionId, NativeStore.RCTransactionState.Purchased);
            sendContentProvideEvent(productIdentifier, transactionId, purchaseType);
        }
        return PurchaseProcessingResult.Complete;

    }

    private void sendContentProvideEvent(string productIdentifier, string transactionId, PurchaseType purchaseType)
    {
        // Increments the purchase count and adds this product's money value to the running total
        // in MainData before the analytics calls.
        MainData.SeqiAP++;
        MainData.MoneyiAP += CoreDataShop.GetPurchaseMoneyByProductID(productIdentifier);

        // Price and currency come from the store metadata. If prices were not loaded, the price is
        // 0 and the currency argument becomes the BUY text preset.
        RC.SDK.Analytics.Instance.LogEventBuyIAP(productIdentifier, 
            GetCurrencyCodeByProductID(productIdentifier), 
            GetFloatPriceByProductID(productIdentifier).ToString());
        RC.SDK.AppsFlyerSDK.SendEvent(AppsFlyerSDK.EventName.completed_IAP, 
            GetCurrencyCodeByProductID(productIdentifier), 
            GetFloatPriceByProductID(productIdentifier).ToString());
        RC.SDK.FacebookSDK.SendPurchaseEvent(GetFloatPriceByProductID(productIdentifier), GetCurrencyCodeByProductID(productIdentifier));

        if (SplashDevMenu.isLogDebugInfo)
            Debug.Log("NativeStoreAndroidGPlay.ProcessPurchase : transaction " + transactionId + " finished.");

        // Unity Analytics takes a decimal amount, so the float price is converted back for this
        // call.
        UnityEngine.Analytics.Analytics.Transaction(productIdentifier, (decimal)GetFloatPriceByProductID(productIdentifier), GetCurrencyCodeByProductID(productIdentifier));

        // Runs after ProvideContent, so listeners of the NativeStore callback see the purchase
        // type only once its content has been granted.
        NativeStore.Instance.ContentWasProvided(purchaseType);

        // Sends the changed data, including the updated purchase counters, to the server as the
        // last step.
        SyncManager.SendDataToSrv();
    }

    private bool productIsValid(PurchaseEventArgs args)
    {
        bool validPurchase = true; // Presume valid for platforms with no R.V.

        // The validator is built from the Google Play, Apple and Unity Channel tangle data plus
        // the app identifier. Validate throws IAPSecurityException for a receipt it rejects.
        CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), UnityChannelTangle.Data(), Application.identifier);
        IPurchaseReceipt[] result = null;
        try
        {
            // On Google Play, result will have a single product Id.
            // On Apple stores result will be an array containing all purchased products.
           result = validator.Validate(args.purchasedProduct.receipt);
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("NativeStoreAndroidGPlay.productIsValid : Receipt is valid. Contents:");
       	}
        catch (IAPSecurityException ex1)
        {
            // A rejected receipt lands here. Any other exception, caught below, also marks the
            // purchase invalid but always logs a warning.
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("NativeStoreAndroidGPlay.productIsValid : Invalid receipt, not unlocking content");
            validPurchase = false;
        }
        catch(System.Exception ex2)
        {
            Debug.LogWarning("NativeStoreAndroidGPlay.productIsValid : Unexpected exception " + ex2);
            validPurchase = false;
        }

        // For informational purposes, we list the receipt(s)
        if (result != null)
        foreach (IPurchaseReceipt productReceipt in result) {
                // result stays null when Validate threw, so receipts are listed only after a
                // successful validation; the listing does not change the return value.
                string message = "productID " + productReceipt.productID + 
                    " purchaseDate " + productReceipt.purchaseDate + 
                    " transactionID " + productReceipt.transactionID;
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("NativeStoreAndroidGPlay.productIsValid : " + message);

        }

        return validPurchase;
    }

    public void ProvideContent(string productIdentifier, string transactionId, NativeStore.RCTransactionState rcTransactionState)
    {
        // Chooses the reward routine by the product's purchase type alone.
        PurchaseType purchaseType = CoreDataShop.GetPurchaseTypeByProductID(productIdentifier);
        switch (purchaseType)
        {
            // All coin and crystal packs share the currency path, which credits the regular and
            // sale amounts CoreDataShop lists for the product ID.
            case PurchaseType.COINS_PACK_1:
            case PurchaseType.COINS_PACK_2:
            case PurchaseType.COINS_PACK_3:
            case PurchaseType.COINS_PACK_4:
            case PurchaseType.COINS_PACK_5:
            case PurchaseType.CRYSTAL_PACK:
            case PurchaseType.CRYSTAL_SACK:
            case PurchaseType.CRYSTAL_BAG:
            case PurchaseType.CRYSTAL_TRUCK:
            case PurchaseType.CRYSTAL_MOUNTAIN:
                NativeStore.ProvideMoneyContent(purchaseType, productIdentifier);
                break;
            case PurchaseType.STARTER_PACK:
                GamePartData.ProvideStarterPack(PurchaseType.STARTER_PACK);
                
                break;
            // The _UP starter pack variants call the same routine as their base packs with true as
            // an extra argument; the base packs omit it.
            case PurchaseType.STARTER_PACK_UP:
                GamePartData.ProvideStarterPack(PurchaseType.STARTER_PACK_UP, true);
                break;
            case PurchaseType.STARTER_PACK_2:
                GamePartData.ProvideStarterPack(PurchaseType.STARTER_PACK_2);
                break;
            case PurchaseType.STARTER_PACK_2_UP:
                GamePartData.ProvideStarterPack(PurchaseType.STARTER_PACK_2_UP, true);
                break;
            // Carbon pack 1 grants the parts and equipment lists without the extra flag; packs 2
            // to 4 grant the same lists with true.
            case PurchaseType.CARBONPACK1:
                GamePartData.ProvidePartsPack(SplashController.SplashNames.SplashCarbonPartDlg, CoreDataShop.PartsForCarbonPack, CoreDataShop.EquipmentsForCarbonPack);
                break;
            case PurchaseType.CARBONPACK2:
            case PurchaseType.CARBONPACK3:
            case PurchaseType.CARBONPACK4:
                GamePartData.ProvidePartsPack(SplashController.SplashNames.SplashCarbonPartDlg, CoreDataShop.PartsForCarbonPack, CoreDataShop.EquipmentsForCarbonPack, true);
                break;
            // Each DAY_TIER_n grants tier n for the Moon game mode; for example, DAY_TIER_7 calls
            // Provide(GameModeId.Moon, 7).
            case PurchaseType.DAY_TIER_1:
                RC2.ChallengeTierPlane.Provide(GameModeId.Moon, 1);
                break;
            case PurchaseType.DAY_TIER_2:
                RC2.ChallengeTierPlane.Provide(GameModeId.Moon, 2);
                break;
            case PurchaseType.DAY_TIER_3:
                RC2.ChallengeTierPlane.Provide(GameModeId.Moon, 3);
                break;
            case PurchaseType.DAY_TIER_4:
                RC2.ChallengeTierPlane.Provide(GameModeId.Moon, 4);
                break;
            case PurchaseType.DAY_TIER_5:
                RC2.ChallengeTierPlane.Provide(GameModeId.Moon, 5);
                break;
            case PurchaseType.DAY_TIER_6:
                RC2.ChallengeTierPlane.Provide(GameModeId.Moon, 6);
                break;
            case PurchaseType.DAY_TIER_7:
                RC2.ChallengeTierPlane.Provide(GameModeId.Moon, 7);
                break;
            case PurchaseType.DAY_TIER_8:
                RC2.ChallengeTierPlane.Provide(GameModeId.Moon, 8);
                break;
            case PurchaseType.DAY_TIER_9:
                RC2.ChallengeTierPlane.Provide(GameModeId.Moon, 9);
                break;
            case PurchaseType.DAY_TIER_10:
                RC2.ChallengeTierPlane.Provide(GameModeId.Moon, 10);
                break;
            case PurchaseType.DAY_TIER_11:
                RC2.ChallengeTierPlane.Provide(GameModeId.Moon, 11);
                break;
            case PurchaseType.DAY_TIER_12:
                RC2.ChallengeTierPlane.Provide(GameModeId.Moon, 12);
                break;
            case PurchaseType.DAY_TIER_13:
                RC2.ChallengeTierPlane.Provide(GameModeId.Moon, 13);
                break;
            case PurchaseType.DAY_TIER_14:
                RC2.ChallengeTierPlane.Provide(GameModeId.Moon, 14);
                break;
            // These types are recognised but grant nothing here.
            case PurchaseType.CANDY1:
            case PurchaseType.CANDY2:
            case PurchaseType.STARTS1:
            case PurchaseType.STARTS2:
                break;
            case PurchaseType.BIGFOOT_PACK:
                CoreDataShop.TrophyProvide(CoreDataShop.TrophyIDs.Bigfoot);
                break;
            case PurchaseType.LOTTERY_TICKET:
                CoreDataShop.provideTickets(CoreDataShop.LOTTERY_TICKET_COUNT);
                break;
            // Any other type grants nothing and is only logged when debug logging is on.
            default:
                if (SplashDevMenu.isLogDebugInfo)
                    Debug.Log("NativeStoreAndroidGPlay.ProvideContent : default not providing " + purchaseType);
                break;
        }
        
    }
    /// <summary>
    /// Returns the store's localized price string. Until prices are loaded, or while the product
    /// list is empty, it returns the BUY text preset.
    /// </summary>
    public string GetFormattedPriceByProductID(string productID)
    {
        if (!NativeStore.ShopPriceIsLoaded)
            return TextPresets.Get(TextPresets.BUY);
        if (m_StoreController.products != null && m_StoreController.products.all.Length > 0)
        {
            // productID must be one registered in InitializePurchasing, because the WithID result
            // is dereferenced directly.
            string tempStr = m_StoreController.products.WithID(productID).metadata.localizedPriceString;
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("NativeStoreAndroidGPlay.GetFormattedCodeByProductID : " + tempStr);
            return tempStr;
        }
        return TextPresets.Get(TextPresets.BUY);
    }

    /// <summary>
    /// Uses the same gating as the string getters, but the fallback is 0f. The store's decimal
    /// price is cast to float, so 4.99 becomes 4.99f.
    /// </summary>
    public float GetFloatPriceByProductID(string productID)
    {
        if(!NativeStore.ShopPriceIsLoaded)
            return 0f;
        if (m_StoreController.products != null && m_StoreController.products.all.Length > 0)
        {
			var price = (float)m_StoreController.products.WithID(productID).metadata.localizedPrice;
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("NativeStoreAndroidGPlay.GetFloatPriceByProductID : " + price);
            return price;
        }
        return 0f;
    }

    /// <summary>
    /// Returns the ISO currency code, such as USD. Before prices load, the fallback is the BUY text
    /// preset, and the analytics calls then receive that text as their currency.
    /// </summary>
    public string GetCurrencyCodeByProductID(string productID)
    {
        if (!NativeStore.ShopPriceIsLoaded)
            return TextPresets.Get(TextPresets.BUY);
        if (m_StoreController.products != null && m_StoreController.products.all.Length > 0)
        {
            string tempStr = m_StoreController.products.WithID(productID).metadata.isoCurrencyCode;
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("NativeStoreAndroidGPlay.GetCurrencyCodeByProductID : " + tempStr);
            return tempStr;
        }
        return TextPresets.Get(TextPresets.BUY);
    }

    /// <summary>
    /// Returns the same localized price string as GetFormattedPriceByProductID, with the same
    /// fallbacks; only the debug log text differs.
    /// </summary>
    public string GetPriceByProductID(string productID)
    {
        if (!NativeStore.ShopPriceIsLoaded)
            return TextPresets.Get(TextPresets.BUY);
        if (m_StoreController.products != null && m_StoreController.products.all.Length > 0)
        {
            string tempStr = m_StoreController.products.WithID(productID).metadata.localizedPriceString;
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("NativeStoreAndroidGPlay.GetPriceByProductID : " + tempStr);
            return tempStr;
        }
        return TextPresets.Get(TextPresets.BUY);
    }

    /// <summary>
    /// Used by MakeTransaction as its gate. It is false until prices are loaded or when the catalog
    /// is empty; otherwise it returns the product's availableToPurchase flag.
    /// </summary>
    private bool canMakePayments(string productID)
    {
        if (!NativeStore.ShopPriceIsLoaded)
            return false;
        if (m_StoreController.products != null && m_StoreController.products.all.Length > 0)
        {
            bool availableToPurchase = m_StoreController.products.WithID(productID).availableToPurchase;
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("NativeStoreAndroidGPlay.canMakePayments : " + availableToPurchase);
            return availableToPurchase;
        }
        return false;
    }
}
