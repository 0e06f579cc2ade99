// Stand-in for the Supersonic ad plug-in (Supersonic.Agent, SupersonicEvents), written for this project's build:
// an ad service that cannot be had here, so no ad is ever available and a show answers with its fail event.
using System;

public class Supersonic
{
    private static readonly Supersonic agent = new Supersonic();

    public static Supersonic Agent
    {
        get { return agent; }
    }

    public void start()
    {
    }

    public void initRewardedVideo(string appKey, string userId)
    {
    }

    public void initInterstitial(string appKey, string userId)
    {
    }

    public void loadInterstitial()
    {
    }

    /// <summary>
    /// Always false in this stub. The real agent asks the native ad SDK whether a video is ready.
    /// </summary>
    public bool isInterstitialReady()
    {
        return false;
    }

    public bool isRewardedVideoAvailable()
    {
        return false;
    }

    /// <summary>
    /// The fail event is raised at once, inside this call. The real plug-in reports show results
    /// later, through callbacks from native code.
    /// </summary>
    public void showRewardedVideo(string placementName)
    {
        SupersonicEvents.RaiseRewardedVideoShowFail(new SupersonicError(509, "No ads to show"));
    }

    public void showInterstitial(string placementName)
    {
        SupersonicEvents.RaiseInterstitialShowFailed(new SupersonicError(509, "No ads to show"));
    }
}

public static class SupersonicEvents
{
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<SupersonicPlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<SupersonicError> onRewardedVideoShowFailEvent;
    public static event Action onInterstitialShowSuccessEvent;
    public static event Action onInterstitialCloseEvent;
    public static event Action<SupersonicError> onInterstitialShowFailedEvent;

    internal static void RaiseRewardedVideoShowFail(SupersonicError error)
    {
        if (onRewardedVideoShowFailEvent != null)
            onRewardedVideoShowFailEvent(error);
    }

    internal static void RaiseInterstitialShowFailed(SupersonicError error)
    {
        if (onInterstitialShowFailedEvent != null)
            onInterstitialShowFailedEvent(error);
    }
}

public class SupersonicPlacement
{
}

public class SupersonicError
{
    private readonly int code;
    private readonly string description;

    public SupersonicError(int code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public override string ToString()
    {
        return code + " : " + description;
    }
}
