/*
 * Keeps one persistent iOS store object, created from a prefab by InitStore, which marks it
 * initialised and flags restore as available in NativeStore. The price lookups ignore the product
 * ID and return the BUY text preset or zero, and the transaction, restore and content methods do
 * nothing.
 */
using RC.UI;
using UnityEngine;

public class NativeStoreIOS : BaseSDKManager
{
    private static NativeStoreIOS instanceCache;
    public static NativeStoreIOS Instance
    {
        get
        {
            return instanceCache;
        }
    }

    private NativeStoreIOS()
    {

    }

    /// <summary>
    /// False until InitStore has run, because Instance stays null before then.
    /// </summary>
    public static bool WasInit
    {
        get
        {
            if (Instance != null && Instance.InitWasSuccess)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Only the first call creates an instance; later calls ignore their prefab, so Init runs once.
    /// </summary>
    public static void InitStore(NativeStoreIOS instancePref)
    {
        if (instanceCache == null)
        {
            NativeStoreIOS instance = Instantiate(instancePref);
            instanceCache = instance;
            Instance.Init();
        }
    }

    private void onApplicationActive(int activeState)
    {
        if (SplashDevMenu.isLogDebugInfo)
        {
            Debug.Log("NativeStoreIOS.onApplicationActive : " + activeState);
        }
    }

    public void Init()
    {
        // Keeps the store object alive across scene loads so the cached instance stays valid.
        DontDestroyOnLoad(gameObject);
        InitWasSuccess = true;
        NativeStore.RestoreContentAvalible = true;
    }

    public void LoadStoreContent()
    {
        if (NativeStore.ShopPriceIsLoaded)
        {
            return;
        }
    }

    public void ResoreContent()
    {
    }

    public void MakeTransaction(string productID)
    {
    }

    public void ProvideContent(string productIdentifier, string transactionId, NativeStore.RCTransactionState rcTransactionState)
    {
    }

    public string GetFormattedPriceByProductID(string productID)
    {
        return TextPresets.Get(TextPresets.BUY);
    }

    /// <summary>
    /// Returns 0 for every product ID.
    /// </summary>
    public float GetFloatPriceByProductID(string productID)
    {
        return 0;
    }

    public string GetPriceByProductID(string productID)
    {
        return TextPresets.Get(TextPresets.BUY);
    }

    public string GetCurrencyCodeByProductID(string productID)
    {
        return TextPresets.Get(TextPresets.BUY);
    }
}
