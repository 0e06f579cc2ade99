using Facebook.Unity;

namespace RC.SDK
{
    /// <summary>
    /// Starts the Facebook SDK and reports purchases to it. Events sent before the SDK reports
    /// itself initialized are dropped.
    /// </summary>
    public class FacebookSDK : BaseSDK
    {
        public override void Init()
        {
            if (!WasInit)
            {
                FB.Init();
                WasInit = true;
            }
        }

        public static void SendPurchaseEvent(float price, string currencyCode)
        {
            if (FB.IsInitialized)
                FB.LogPurchase(price, currencyCode);
        }
    }
}
