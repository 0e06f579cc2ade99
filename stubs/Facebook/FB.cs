// Stand-in for the Facebook SDK (Facebook.Unity.FB), written for this project's build: a sign-in service that
// cannot be had here; it initialises, nobody is signed in, and logged purchases go to the log only.
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init()
        {
            IsInitialized = true;
        }

        public static void LogPurchase(float logPurchase, string currency)
        {
            Debug.Log("FB.LogPurchase : " + logPurchase + " " + currency);
        }
    }
}
