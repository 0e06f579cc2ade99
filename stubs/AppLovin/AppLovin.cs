// Stand-in for the AppLovin Unity plug-in (static AppLovin): no ad is ever filled unless a test's own call makes
// one ready; events reach the listener object by message on a later frame, as the native plug-in sends them.
using StandIns;

public static class AppLovin
{
    private const string EventMethod = "onAppLovinEventReceived";

    private static string sdkKey;
    private static bool sdkInitialized;
    private static string listenerName;
    private static bool interstitialReady;
    private static bool rewardedReady;

    /// <summary>For tests: a rewarded video is filled, so it loads and can be shown (and watched to the end) once.</summary>
    public static void MakeRewardedReadyForTest()
    {
        rewardedReady = true;
    }

    public static void SetSdkKey(string key)
    {
        sdkKey = key;
    }

    public static void InitializeSdk()
    {
        sdkInitialized = true;
    }

    public static void SetUnityAdListener(string gameObjectName)
    {
        listenerName = gameObjectName;
    }

    public static void PreloadInterstitial()
    {
        Send(interstitialReady ? "LOADEDINTER" : "LOADINTERFAILED");
    }

    public static void LoadRewardedInterstitial()
    {
        Send(rewardedReady ? "LOADEDREWARDED" : "LOADREWARDEDFAILED");
    }

    public static bool HasPreloadedInterstitial()
    {
        return interstitialReady;
    }

    public static bool IsIncentInterstitialReady()
    {
        return rewardedReady;
    }

    /// <summary>Shows the loaded interstitial (it is used up); without one nothing is shown.</summary>
    public static void ShowInterstitial(string placement)
    {
        if (!interstitialReady)
        {
            return;
        }
        interstitialReady = false;
        Send("DISPLAYEDINTER");
        Send("HIDDENINTER");
    }

    /// <summary>Plays the loaded rewarded video to its end (it is used up); without one nothing is shown.</summary>
    public static void ShowRewardedInterstitial(string placement)
    {
        if (!rewardedReady)
        {
            return;
        }
        rewardedReady = false;
        Send("DISPLAYEDREWARDED");
        Send("VIDEOBEGAN");
        Send("VIDEOSTOPPED");
        Send("REWARDAPPROVED");
        Send("HIDDENREWARDED");
    }

    private static void Send(string ev)
    {
        if (sdkInitialized && listenerName != null)
        {
            LaterCalls.SendLater(listenerName, EventMethod, ev);
        }
    }
}
