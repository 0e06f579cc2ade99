/*
 * Connects the game's shop to a channel-store login service and Unity IAP, then sells and delivers
 * in-app products. The flow starts in InitStore, which clones a prefab once and calls Init. Init
 * configures the purchasing builder and starts the channel service; its initialize-success
 * callback runs InitializePurchasing, which registers every in-app product from CoreDataShop and
 * starts Unity IAP. OnInitialized stores the controller and logs in. Buys go through
 * MakeTransaction; ProcessPurchase validates the receipt, grants content by purchase type and
 * reports the sale. The controller fields are static, so price and purchase calls share one store
 * session.
 */
using RC;
using RC.UI;
using RC2;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;
using RC.DataItem.Purchase;
using UnityEngine.Store;

using RC.SDK;
using RoverPart = RC.RoverPart;

/// <summary>
/// Acts both as the SDK manager singleton and as the Unity IAP listener, so Unity IAP calls
/// OnInitialized, OnInitializeFailed, ProcessPurchase and OnPurchaseFailed on this same object.
/// </summary>
public class NativeStoreAndroidMiPay : BaseSDKManager, IStoreListener
{
    public static string kProductIDConsumable = "consumable";
    public static string kProductIDNonConsumable = "nonconsumable";
    public static string kProductIDSubscription = "subscription";

    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    // the login handler
    UnityChannelLoginHandler unityChannelLoginHandler;

    /// <summary>
    /// Created in Init and filled with products in InitializePurchasing, so Init must run before
    /// purchasing can be initialized.
    /// </summary>
    private ConfigurationBuilder builder;

    /// <summary>
    /// Set once by InitStore and read through Instance; stays null until InitStore has run.
    /// </summary>
    private static NativeStoreAndroidMiPay instanceCache;
    public static NativeStoreAndroidMiPay Instance
    {
        get
        {
            return instanceCache;
        }
    }

    /// <summary>
    /// True only when an instance exists and its InitWasSuccess flag is set; that flag is set by
    /// Init and updated by the login callbacks.
    /// </summary>
    public static bool WasInit
    {
        get
        {
            if (Instance != null && Instance.InitWasSuccess == true)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Private, so code elsewhere cannot create instances with new; instances come from InitStore
    /// cloning a prefab.
    /// </summary>
    private NativeStoreAndroidMiPay()
    {
    }

    #region INIT

    /// <summary>
    /// Later calls do nothing once instanceCache is set, so the prefab is cloned and initialized at
    /// most once.
    /// </summary>
    public static void InitStore(NativeStoreAndroidMiPay instancePref)
    {
        if (instanceCache == null)
        {
            NativeStoreAndroidMiPay newInstance = Instantiate(instancePref);
            instanceCache = newInstance;
            Instance.Init();
        }
    }

    /// <summary>
    /// Only starts the channel service; purchasing is set up later from the initialize-success
    /// callback, and prices stay unavailable until Unity IAP reports OnInitialized.
    /// </summary>
    public void Init()
    {
        // Keeps the store object alive across scene loads, so the static controller and the
        // listener callbacks keep a live target.
        DontDestroyOnLoad(gameObject);

        // Set to true here before any login result; loginSucceededAction sets it again and
        // loginFailedAction clears it, so WasInit follows the latest login outcome.
        InitWasSuccess = true;
        NativeStore.RestoreContentAvalible = false;
        var module = StandardPurchasingModule.Instance();
        module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

        builder = ConfigurationBuilder.Instance(module);
        // Asks the channel store to return the receipt payload with each purchase, which
        // ProcessPurchase needs when productIsValid validates the receipt.
        builder.Configure<IUnityChannelConfiguration>().fetchReceiptPayloadOnPurchase = true;
        // 游戏ID
        AppInfo appInfo = new AppInfo()
        {
            // 游戏ID
            appId = "YOUR_APP_ID",
            // 游戏ID对应的Key
            appKey = "YOUR_APP_KEY",
        };

        // 登录的ClientId
        appInfo.clientId = "YOUR_CLIENT_ID";
        // 登录的ClientId对应的SecretKey
        appInfo.clientKey = "YOUR_CLIENT_KEY";

        // login handler
        unityChannelLoginHandler = new UnityChannelLoginHandler()
        {
            initializeFailedAction = (string message) =>
            {
                Debug.LogError("unityChannelLoginHandler : initializeFailedAction Failed to initialize and login to UnityChannel: " + message);
            },
            initializeSucceededAction = () =>
            {
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("unityChannelLoginHandler : initializeSucceededAction NativeStoreAndroidMiPay.LoadStoreContent");
                // Purchasing starts only after the channel service reports that it is initialized,
                // so a failed initialize leaves the store without products or prices.
                InitializePurchasing();
            },
            loginSucceededAction = (UserInfo userInfo) =>
            {
                InitWasSuccess = true;
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("unityChannelLoginHandler : loginSucceededAction userChannel " + userInfo.channel + " userID " + userInfo.userId);
            },
            loginFailedAction = (string message) =>
            {
                InitWasSuccess = false;
                Debug.LogError("unityChannelLoginHandler : loginFailedAction Failed logging into UnityChannel: " + message);
            }

        };

        // Starts the asynchronous channel setup; the outcome arrives later through the handler's
        // delegates, not as a return value.
        StoreService.Initialize(appInfo, unityChannelLoginHandler);


    }

    /// <summary>
    /// Lets callers request prices again, for example after a failed start. It does nothing once
    /// prices are loaded, and InitializePurchasing also returns early if the controller already
    /// exists.
    /// </summary>
    public void LoadStoreContent()
    {
        if (SplashDevMenu.isLogDebugInfo) UnityEngine.Debug.Log("NativeStoreAndroidMiPay.LoadStoreContent");
        if (NativeStore.ShopPriceIsLoaded == true) return;

        InitializePurchasing();
    }

    #endregion

    #region BUY

    // Buy product
    public void MakeTransaction(string productID)
    {
        // Checks availability with canMakePayments before buying, so nothing is bought while
        // ShopPriceIsLoaded is false or the product is marked unavailable.
        if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.MakeTransaction : preparing to purchase " + productID + " product.");
        if (canMakePayments(productID))
        {
            BuyProductID(productID);
        }

    }

    /// <summary>
    /// Only starts the purchase. Its result comes back later through ProcessPurchase or
    /// OnPurchaseFailed, and the failure branches here only log.
    /// </summary>
    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.BuyProductID " + productId);

            // If we found the product from purchasing and if it's available to purchase...
            Product product = m_StoreController.products.WithID(productId);
            // Requires both that the ID is known to the controller and that the store marks it
            // purchasable.
            if (product != null && product.availableToPurchase)
            {
                if (SplashDevMenu.isLogDebugInfo) Debug.Log(string.Format("NativeStoreAndroidMiPay.BuyProductID : '{0}'", product.definition.id));

                // ... buy the product. Expect an asynchronous PurchaseProcessingResult and the Processing UI.
                m_StoreController.InitiatePurchase(product);

            }
            // Otherwise...
            else
            {
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.BuyProductID : FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.BuyProductID : FAIL. Not initialized.");
        }
    }

    #endregion

    #region INIT_PURCHASING

    /// <summary>
    /// Builds the product catalog and hands it to Unity IAP. On success, Unity IAP calls back
    /// OnInitialized; on failure, it calls OnInitializeFailed.
    /// </summary>
    private void InitializePurchasing()
    {
        // A controller from an earlier successful start makes this a no-op.
        if (IsInitialized())
        {
            return;
        }

        if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.InitializePurchasing");

        // Add a product to sell.. Use the products in your game
        var purchases = CoreDataShop.Purchases;

        // Only entries that are InApplicationPurchaseInfo are registered with their store ID and
        // product type; other purchase kinds are skipped, so the store never learns of them.
        foreach (var purchase in purchases.Values)
        {
            var inAppPurchaseInfo = purchase as InApplicationPurchaseInfo;
            if (inAppPurchaseInfo != null)
            {
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.InitializePurchasing : AddProduct:" + inAppPurchaseInfo.ProductID);
                builder.AddProduct(inAppPurchaseInfo.ProductID, inAppPurchaseInfo.TypeOfProduct);
            }
        }

        // Initialize Unity IAP with builder configurations
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Called by Unity IAP once products are fetched. It starts the channel login, keeps the
    /// controller and extensions for all later price and buy calls, then marks prices as loaded.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.OnInitialized : PASS");

        StoreService.Login(unityChannelLoginHandler);

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Set before the event fires, so listeners that read prices during the event already pass
        // the ShopPriceIsLoaded checks in the price getters.
        NativeStore.ShopPriceIsLoaded = true;
        NativeSDK.ShopPriceWasLoaded.Invoke();

        // Logs each product's price for debugging only; nothing is changed here.
        foreach (Product product in controller.products.all)
        {
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreIOS.loadProducts : item " + product.transactionID + " price " + product.metadata.localizedPriceString);
        }
    }

    /// <summary>
    /// The store counts as ready only when both static references from OnInitialized are set. It
    /// logs on every call, including from BuyProductID and InitializePurchasing.
    /// </summary>
    private bool IsInitialized()
    {
        bool isInit = (m_StoreController != null && m_StoreExtensionProvider != null);
        if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.IsInitialized : " + isInit);
        return isInit;
    }

    /// <summary>
    /// Leaves the controller unset and clears the loaded flag, so price getters return the fallback
    /// text and canMakePayments returns false.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.OnInitializeFailed : InitializationFailureReason:" + error);
        NativeStore.ShopPriceIsLoaded = false;
    }

    #endregion

    #region PURCHASE

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if (SplashDevMenu.isLogDebugInfo) Debug.LogFormat("NativeStoreAndroidMiPay.OnPurchaseFailed : FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason);
        // Fires the shared store callback event so listeners can react to the failed purchase; no
        // content is granted.
        NativeSDK.StoreSendCallbackEvent.Invoke();
    }

    /// <summary>
    /// Called by Unity IAP for each purchase, including purchases it delivers again after a
    /// restart. Content is granted only when the receipt validates.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string productIdentifier = args.purchasedProduct.definition.id;

        string transactionId = args.purchasedProduct.transactionID;

        if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.ProcessPurchase : start providing  content with " + productIdentifier);

        CoreDataShop.PurchaseType purchaseType = CoreDataShop.GetPurchaseTypeByProductID(productIdentifier);

        if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.ProcessPurchase : purchaseType " + purchaseType);

        // Grants the content before sending reports, so the counters, analytics and server sync in
        // sendContentProvideEvent run after the player's data has changed.
        if (productIsValid(args))
        {
            ProvideContent(productIdentifier, transactionId, NativeStore.RCTransactionState.Purchased);

            sendContentProvideEvent(productIdentifier, transactionId, purchaseType);
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Records a completed sale. It bumps the purchase counter and money total, sends the sale to
    /// each analytics service and to Unity Analytics, fires ContentWasProvided, then pushes data to
    /// the server.
    /// </summary>
    private void sendContentProvideEvent(string productIdentifier, string transactionId, CoreDataShop.PurchaseType purchaseType)
    {
        // SeqiAP counts purchases and MoneyiAP adds the amount CoreDataShop gives for this
        // product; for example, two sales of the same product raise SeqiAP by 2 and MoneyiAP by
        // twice that amount.
        RC.CoreData.MainData.SeqiAP += 1;
        RC.CoreData.MainData.MoneyiAP += CoreDataShop.GetPurchaseMoneyByProductID(productIdentifier);

        // The price comes from the store metadata as a float turned into text; a localized price
        // of 6.00 becomes "6". If prices are not loaded, it is 0.
        RC.SDK.Analytics.Instance.LogEventBuyIAP(productIdentifier, GetCurrencyCodeByProductID(productIdentifier), GetFloatPriceByProductID(productIdentifier).ToString());

        AppsFlyerSDK.SendEvent(AppsFlyerSDK.EventName.completed_IAP, GetCurrencyCodeByProductID(productIdentifier), GetFloatPriceByProductID(productIdentifier).ToString());

        FacebookSDK.SendPurchaseEvent(GetFloatPriceByProductID(productIdentifier), GetCurrencyCodeByProductID(productIdentifier));

        if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.ProcessPurchase : transaction " + transactionId + " finished.");

        UnityEngine.Analytics.Analytics.Transaction(productIdentifier, (decimal)GetFloatPriceByProductID(productIdentifier), GetCurrencyCodeByProductID(productIdentifier));

        NativeStore.Instance.ContentWasProvided.Invoke(purchaseType);

        // Runs last, so the server receives the content and counters already updated above.
        SyncManager.SendDataToSrv();
    }

    /// <summary>
    /// Checks the receipt offline with CrossPlatformValidator. Any exception, whether a security
    /// failure or something else, makes the result false.
    /// </summary>
    private bool productIsValid(PurchaseEventArgs args)
    {
        var valid = true;

        // Prepare the validator with the secrets we prepared in the Editor
        // obfuscation window.
        var validator = new UnityEngine.Purchasing.Security.CrossPlatformValidator(UnityEngine.Purchasing.Security.GooglePlayTangle.Data(), UnityEngine.Purchasing.Security.AppleTangle.Data(), UnityEngine.Purchasing.Security.UnityChannelTangle.Data(), Application.identifier);

        // On Google Play, result has a single product ID.
        // On Apple stores, receipts contain multiple products.
        UnityEngine.Purchasing.Security.IPurchaseReceipt[] result = null;

        // Validate throws rather than returning false on a bad receipt, so the result is decided
        // by which catch runs.
        try
        {
            result = validator.Validate(args.purchasedProduct.receipt);
            if (SplashDevMenu.isLogDebugInfo) UnityEngine.Debug.Log("NativeStoreAndroidMiPay.productIsValid : Receipt is valid. Contents:");

        }
        catch (UnityEngine.Purchasing.Security.IAPSecurityException)
        {
            if (SplashDevMenu.isLogDebugInfo) UnityEngine.Debug.Log("NativeStoreAndroidMiPay.productIsValid : Invalid receipt, not unlocking content");
            valid = false;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogWarning("NativeStoreAndroidMiPay.productIsValid : Unexpected exception " + e);
            valid = false;
        }

        // result stays null when Validate threw, so receipts are logged only for a validated
        // purchase.
        if (result != null)
        {
            // For informational purposes, we list the receipt(s)
            foreach (var receipt in result)
            {
                var allToString = "productID " + receipt.productID + " purchaseDate " + receipt.purchaseDate + " transactionID " + receipt.transactionID;
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.productIsValid : " + allToString);
            }
        }

        return valid;
    }

    /// <summary>
    /// Maps the product's purchase type to the grant routine. The rcTransactionState argument is
    /// not read here.
    /// </summary>
    public void ProvideContent(string productIdentifier, string transactionId, NativeStore.RCTransactionState rcTransactionState)
    {
        CoreDataShop.PurchaseType purchaseType = CoreDataShop.GetPurchaseTypeByProductID(productIdentifier);

        switch (purchaseType)
        {
            case CoreDataShop.PurchaseType.COINS_PACK_1:
            case CoreDataShop.PurchaseType.COINS_PACK_2:
            case CoreDataShop.PurchaseType.COINS_PACK_3:
            case CoreDataShop.PurchaseType.COINS_PACK_4:
            case CoreDataShop.PurchaseType.COINS_PACK_5:
            case CoreDataShop.PurchaseType.CRYSTAL_PACK:
            case CoreDataShop.PurchaseType.CRYSTAL_SACK:
            case CoreDataShop.PurchaseType.CRYSTAL_BAG:
            case CoreDataShop.PurchaseType.CRYSTAL_TRUCK:
            case CoreDataShop.PurchaseType.CRYSTAL_MOUNTAIN:
                NativeStore.ProvideMoneyContent(purchaseType, productIdentifier);
                break;
            // Each starter pack passes its own purchase type; the boolean is true only for the UP
            // variants.
            case CoreDataShop.PurchaseType.STARTER_PACK:
                RoverPart.GamePartData.ProvideStarterPack(CoreDataShop.PurchaseType.STARTER_PACK, false);
                break;
            case CoreDataShop.PurchaseType.STARTER_PACK_UP:
                RoverPart.GamePartData.ProvideStarterPack(CoreDataShop.PurchaseType.STARTER_PACK_UP, true);
                break;
            case CoreDataShop.PurchaseType.STARTER_PACK_2:
                RoverPart.GamePartData.ProvideStarterPack(CoreDataShop.PurchaseType.STARTER_PACK_2, false);
                break;
            case CoreDataShop.PurchaseType.STARTER_PACK_2_UP:
                RoverPart.GamePartData.ProvideStarterPack(CoreDataShop.PurchaseType.STARTER_PACK_2_UP, true);
                break;

            // All four carbon packs grant the same parts and equipment lists; only CARBONPACK1
            // passes false, while packs 2 to 4 pass true.
            case CoreDataShop.PurchaseType.CARBONPACK1:
                RoverPart.GamePartData.ProvidePartsPack(SplashController.SplashNames.SplashCarbonPartDlg, CoreDataShop.PartsForCarbonPack, CoreDataShop.EquipmentsForCarbonPack, false);
                break;
            case CoreDataShop.PurchaseType.CARBONPACK2:
            case CoreDataShop.PurchaseType.CARBONPACK3:
            case CoreDataShop.PurchaseType.CARBONPACK4:
                RoverPart.GamePartData.ProvidePartsPack(SplashController.SplashNames.SplashCarbonPartDlg, CoreDataShop.PartsForCarbonPack, CoreDataShop.EquipmentsForCarbonPack, true);
                break;

            // Each DAY_TIER_n grants tier n of the Moon game mode, so DAY_TIER_7 calls Provide
            // with Moon and 7.
            case CoreDataShop.PurchaseType.DAY_TIER_1:
                ChallengeTierPlane.Provide(RC.CoreData.GameModeId.Moon, 1);
                break;
            case CoreDataShop.PurchaseType.DAY_TIER_2:
                ChallengeTierPlane.Provide(RC.CoreData.GameModeId.Moon, 2);
                break;
            case CoreDataShop.PurchaseType.DAY_TIER_3:
                ChallengeTierPlane.Provide(RC.CoreData.GameModeId.Moon, 3);
                break;
            case CoreDataShop.PurchaseType.DAY_TIER_4:
                ChallengeTierPlane.Provide(RC.CoreData.GameModeId.Moon, 4);
                break;
            case CoreDataShop.PurchaseType.DAY_TIER_5:
                ChallengeTierPlane.Provide(RC.CoreData.GameModeId.Moon, 5);
                break;
            case CoreDataShop.PurchaseType.DAY_TIER_6:
                ChallengeTierPlane.Provide(RC.CoreData.GameModeId.Moon, 6);
                break;
            case CoreDataShop.PurchaseType.DAY_TIER_7:
                ChallengeTierPlane.Provide(RC.CoreData.GameModeId.Moon, 7);
                break;
            case CoreDataShop.PurchaseType.DAY_TIER_8:
                ChallengeTierPlane.Provide(RC.CoreData.GameModeId.Moon, 8);
                break;
            case CoreDataShop.PurchaseType.DAY_TIER_9:
                ChallengeTierPlane.Provide(RC.CoreData.GameModeId.Moon, 9);
                break;
            case CoreDataShop.PurchaseType.DAY_TIER_10:
                ChallengeTierPlane.Provide(RC.CoreData.GameModeId.Moon, 10);
                break;
            case CoreDataShop.PurchaseType.DAY_TIER_11:
                ChallengeTierPlane.Provide(RC.CoreData.GameModeId.Moon, 11);
                break;
            case CoreDataShop.PurchaseType.DAY_TIER_12:
                ChallengeTierPlane.Provide(RC.CoreData.GameModeId.Moon, 12);
                break;
            case CoreDataShop.PurchaseType.DAY_TIER_13:
                ChallengeTierPlane.Provide(RC.CoreData.GameModeId.Moon, 13);
                break;
            case CoreDataShop.PurchaseType.DAY_TIER_14:
                ChallengeTierPlane.Provide(RC.CoreData.GameModeId.Moon, 14);
                break;

            // These types grant nothing here, though the purchase still completes and is reported
            // in sendContentProvideEvent.
            case CoreDataShop.PurchaseType.CANDY1:
            case CoreDataShop.PurchaseType.CANDY2:
            case CoreDataShop.PurchaseType.STARTS1:
            case CoreDataShop.PurchaseType.STARTS2:
                break;

            // Grants the Bigfoot trophy through CoreDataShop.
            case CoreDataShop.PurchaseType.BIGFOOT_PACK:
                CoreDataShop.TrophyProvide(CoreDataShop.TrophyIDs.Bigfoot);
                break;

            // Grants the fixed ticket count in CoreDataShop.LOTTERY_TICKET_COUNT.
            case CoreDataShop.PurchaseType.LOTTERY_TICKET:
                CoreDataShop.provideTickets(CoreDataShop.LOTTERY_TICKET_COUNT);
                break;

            // Unmatched types only log, so a new purchase type needs its own case here to grant
            // anything.
            default:
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.ProvideContent : default not providing " + purchaseType);
                break;
        }
    }

    #endregion

    #region PRICE_PRODUCT

    /// <summary>
    /// Returns the store's localized price string. Before prices load, or when the controller has
    /// no products, it returns the localized BUY text instead.
    /// </summary>
    public string GetFormattedPriceByProductID(string productID)
    {
        if (NativeStore.ShopPriceIsLoaded == false) return TextPresets.Get(TextPresets.BUY);

        // ShopPriceIsLoaded is set only in OnInitialized after the controller is stored, so the
        // controller is expected to be set once the check above passes.
        if (m_StoreController.products != null && m_StoreController.products.all.Length > 0)
        {
            string price = m_StoreController.products.WithID(productID).metadata.localizedPriceString;
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.GetFormattedCodeByProductID : " + price);
            return price;
        }
        else
        {
            return TextPresets.Get(TextPresets.BUY);
        }
    }

    /// <summary>
    /// Returns 0 when prices are not loaded or the product list is empty. Callers in
    /// sendContentProvideEvent then report a zero amount.
    /// </summary>
    public float GetFloatPriceByProductID(string productID)
    {
        if (NativeStore.ShopPriceIsLoaded == false) return 0;

        if (m_StoreController.products != null && m_StoreController.products.all.Length > 0)
        {
            // localizedPrice is a decimal narrowed to float, so very precise amounts may be
            // rounded.
            float price = (float)m_StoreController.products.WithID(productID).metadata.localizedPrice;
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.GetFloatPriceByProductID : " + price);
            return price;
        }
        else
        {
            return 0f;
        }
    }

    /// <summary>
    /// Returns the ISO currency code from the product metadata, using the same load and empty-list
    /// checks as the other price getters.
    /// </summary>
    public string GetCurrencyCodeByProductID(string productID)
    {
        if (NativeStore.ShopPriceIsLoaded == false) return TextPresets.Get(TextPresets.BUY);

        if (m_StoreController.products != null && m_StoreController.products.all.Length > 0)
        {
            string currencyCode = m_StoreController.products.WithID(productID).metadata.isoCurrencyCode;
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.GetCurrencyCodeByProductID : " + currencyCode);
            return currencyCode;
        }
        else
        {
            return TextPresets.Get(TextPresets.BUY);
        }
    }

    /// <summary>
    /// Returns the same localized price string as GetFormattedPriceByProductID, with identical
    /// fallbacks.
    /// </summary>
    public string GetPriceByProductID(string productID)
    {
        if (NativeStore.ShopPriceIsLoaded == false) return TextPresets.Get(TextPresets.BUY);

        if (m_StoreController.products != null && m_StoreController.products.all.Length > 0)
        {
            string price = m_StoreController.products.WithID(productID).metadata.localizedPriceString;
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.GetPriceByProductID : " + price);
            return price;
        }
        else
        {
            return TextPresets.Get(TextPresets.BUY);
        }
    }

    /// <summary>
    /// Gate for MakeTransaction: false until prices are loaded or when there are no products;
    /// otherwise it returns the product's availableToPurchase flag.
    /// </summary>
    private bool canMakePayments(string productID)
    {
        if (NativeStore.ShopPriceIsLoaded == false) return false;

        if (m_StoreController.products != null && m_StoreController.products.all.Length > 0)
        {
            bool product = m_StoreController.products.WithID(productID).availableToPurchase;
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("NativeStoreAndroidMiPay.canMakePayments : " + product);
            return product;
        }
        else
        {
            return false;
        }
    }

    #endregion

    #region LOGIN_HANDLER

    /// <summary>
    /// Adapts the channel store's listener interface to delegates, so Init can supply callbacks as
    /// lambdas. Init assigns all four delegates before the handler is passed to StoreService.
    /// </summary>
    private class UnityChannelLoginHandler : ILoginListener
    {
        internal Action initializeSucceededAction;
        internal Action<string> initializeFailedAction;
        internal Action<UserInfo> loginSucceededAction;
        internal Action<string> loginFailedAction;

        /// <summary>
        /// Each method here only forwards its arguments to the matching delegate.
        /// </summary>
        public void OnInitialized()
        {
            initializeSucceededAction.Invoke();
        }

        public void OnInitializeFailed(string message)
        {
            initializeFailedAction.Invoke(message);
        }

        public void OnLogin(UserInfo userInfo)
        {
            loginSucceededAction.Invoke(userInfo);
        }

        public void OnLoginFailed(string message)
        {
            loginFailedAction.Invoke(message);
        }
    }

    #endregion
}
