/*
 * Provides one persistent store object that the rest of the game calls for prices and purchases,
 * and passes each request on to the NativeStoreAndroidMiPay instance when one exists. InitStore
 * must run first. It clones the given prefab, caches the clone as Instance, clears
 * ShopPriceIsLoaded and starts LoadStoreContent. With no MiPay instance, transactions and content
 * delivery do nothing, and price lookups return an empty string. ProvideMoneyContent is static and
 * is the shared step that credits coin and crystal packs.
 */
using RC;
using RC.UI;
using static RC.CoreData;
using UnityEngine;
using static RC.CoreDataShop;
using RC.Currency;

public class NativeStore : BaseSDKManager
{
    public enum RCTransactionState
    {
        Purchased,
        Restored
    };

    [System.NonSerialized]
    public static bool ShopPriceIsLoaded = false;
    [System.NonSerialized]
    public static bool RestoreContentAvalible = false;

    private static NativeStore instanceCache;

    /// <summary>
    /// Starts as an empty lambda so it can be invoked with no subscribers without throwing;
    /// listeners attach with +=.
    /// </summary>
    public System.Action<PurchaseType> ContentWasProvided = (PurchaseType purchaseType) => { };

    private NativeStore() { }

    public static NativeStore Instance
    {
        get
        {
            return instanceCache;
        }
    }

    /// <summary>
    /// Only the first call does anything. Later calls with another prefab keep the existing clone.
    /// </summary>
    public static void InitStore(NativeStore instancePref)
    {
        if (instanceCache == null)
        {
            NativeStore newInstance = Object.Instantiate(instancePref);
            instanceCache = newInstance;
            ShopPriceIsLoaded = false;
            Instance.LoadStoreContent();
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

    public void LoadStoreContent()
    {
        if (ShopPriceIsLoaded)
            return;
        if (NativeStoreAndroidMiPay.Instance != null)
            NativeStoreAndroidMiPay.Instance.LoadStoreContent();
        // Marks the clone so later scene changes do not destroy the cached Instance.
        DontDestroyOnLoad(this.gameObject);
        InitWasSuccess = true;
    }

    public void ResoreContent()
    {
    }

    public void MakeTransaction(string productID)
    {
        if (NativeStoreAndroidMiPay.Instance != null)
            NativeStoreAndroidMiPay.Instance.MakeTransaction(productID);
    }

    public void ProvideContent(string productIdentifier, string transactionId, RCTransactionState rcTransactionState)
    {
        if (NativeStoreAndroidMiPay.Instance != null)
            NativeStoreAndroidMiPay.Instance.ProvideContent(productIdentifier, transactionId, rcTransactionState);
    }

    public string GetFormattedPriceByProductID(string productID)
    {
        if (NativeStoreAndroidMiPay.Instance != null)
            return NativeStoreAndroidMiPay.Instance.GetFormattedPriceByProductID(productID);
        return string.Empty;
    }

    public static void ProvideMoneyContent(PurchaseType purchaseType, string productIdentifier)
    {
        if (SplashDevMenu.isLogDebugInfo)
            Debug.Log("NativeStore.provideMoneyContent : start providing " + purchaseType);

        // The regular and sale amounts are looked up and credited independently, each under its
        // own change reason, so one product can grant both. An amount of zero or less is not
        // credited and only logs a warning.
        CurrencyItem moneyPromiced = CoreDataShop.GetGameCurrencyByProductID(productIdentifier);
        if (moneyPromiced.Money > 0)
            CurrencyManager.AddMoney(moneyPromiced, CurrencyManager.REASON_OF_CHANGE.provide_inapp);
        else
            Debug.LogWarning("NativeStore.provideMoneyContent : Transaction " + productIdentifier + " not found.");

        CurrencyItem moneyPromicedSale = CoreDataShop.GetGameCurrencySaleByProductID(productIdentifier);
        if (moneyPromicedSale.Money > 0)
            CurrencyManager.AddMoney(moneyPromicedSale, CurrencyManager.REASON_OF_CHANGE.provide_inapp_sale);
        else
            Debug.LogWarning("NativeStore.provideMoneyContent : Transaction " + productIdentifier + " not found.");
        if (SplashDevMenu.isLogDebugInfo)
            Debug.Log("NativeStore.provideMoneyContent : finish providing " + purchaseType);
    }
}
