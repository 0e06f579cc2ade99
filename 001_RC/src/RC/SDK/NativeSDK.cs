/*
 * Holds the store prefabs as serialized fields and starts the store layer once. It then exposes
 * static calls that reach NativeStore.Instance only after NativeStore.WasInit is true. The two
 * static actions are the events the store code raises when prices load and when a purchase fails.
 */
using UnityEngine;

namespace RC.SDK
{
    public class NativeSDK : BaseSDK
    {
        [SerializeField]
        private NativeStore nativeStore;

        [SerializeField]
        private NativeStoreIOS nativeStoreIOS;

        [SerializeField]
        private NativeStoreAndroidGPlay nativeStoreAndroidGPlay;

        [SerializeField]
        private NativeStoreAndroidMiPay nativeStoreAndroidMiPay;

        /// <summary>
        /// Both start as empty lambdas so the stores can invoke them without checking for
        /// subscribers.
        /// </summary>
        public static System.Action ShopPriceWasLoaded = () => { };
        public static System.Action StoreSendCallbackEvent = () => { };

        public override void Init()
        {
            if (!WasInit)
            {
                if ((nativeStore != null) && (NativeStore.Instance == null))
                {
                    // The MiPay store is created first because NativeStore.InitStore immediately
                    // runs LoadStoreContent, which forwards to NativeStoreAndroidMiPay.Instance
                    // only if that instance already exists.
                    if (nativeStoreAndroidMiPay != null && NativeStoreAndroidMiPay.Instance == null)
                    {
                        if(RC.UI.SplashDevMenu.isLogDebugInfo)
                            Debug.Log("NativeSDK.Init : XIAOMI_BUILD");
                        NativeStoreAndroidMiPay.InitStore(nativeStoreAndroidMiPay);
                    }

                    if (RC.UI.SplashDevMenu.isLogDebugInfo)
                        Debug.Log("NativeSDK.Init : initStore init complete. start");
                    NativeStore.InitStore(nativeStore);
                    if (RC.UI.SplashDevMenu.isLogDebugInfo)
                        Debug.Log("NativeSDK.Init : initStore init complete. end");
                    // Set only when the NativeStore clone is made here. With no prefab assigned,
                    // WasInit stays false and a later Init call tries again.
                    WasInit = true;
                }

            }
        }

        public static void LoadStoreContent()
        {
            if (NativeStore.WasInit)
            {
                NativeStore.Instance.LoadStoreContent();
            }

        }

        public static void ResoreContent()
        {
            if (NativeStore.WasInit)
                NativeStore.Instance.ResoreContent();
        }

        public static void MakeTransaction(string productID)
        {
            if (NativeStore.WasInit)
                NativeStore.Instance.MakeTransaction(productID);
        }

        public static string GetFormattedPriceByProductID(string productID)
        {
            if (NativeStore.WasInit)
                return NativeStore.Instance.GetFormattedPriceByProductID(productID);

            // Before the store is ready, callers get the BUY text preset in place of a price.
            return TextPresets.Get(TextPresets.BUY);
        }
    }
}
