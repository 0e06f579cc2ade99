// Stand-in for the KTPlay community SDK (KTPlay, KTAccountManager and their data types): the service is not
// available, so it stays disabled, shows nothing, hands out no rewards and every login fails (signed out).
using System;
using System.Collections;
using StandIns;

public class KTUser
{
}

public class KTError
{
    public KTError(long code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public long code { get; private set; }
    public string description { get; private set; }
}

public class KTPlayRewardsItem
{
    public string typeId { get; set; }
    public long value { get; set; }
}

public class KTPlayReward
{
    public ArrayList items = new ArrayList();
}

public static class KTPlay
{
    public delegate void KTPlayDelegate();

    private static Action<bool> availabilityChanged;
    private static Action<bool> activityStatusChanged;
    private static Action viewDidAppear;
    private static Action viewDidDisappear;
    private static Action soundStart;
    private static Action soundStop;
    private static Action<KTPlayReward> didDispatchRewards;
    private static bool notificationEnabled;

    // The handlers are kept as the SDK keeps them; the service never becomes available, so none is raised.
    public static void SetAvailabilityChangedDelegate(Action<bool> handler) { availabilityChanged = handler; }
    public static void SetActivityStatusChangedDelegate(Action<bool> handler) { activityStatusChanged = handler; }
    public static void SetViewDidAppearDelegate(Action handler) { viewDidAppear = handler; }
    public static void SetViewDidDisappearDelegate(Action handler) { viewDidDisappear = handler; }
    public static void SetSoundStartDelegate(Action handler) { soundStart = handler; }
    public static void SetSoundStopDelegate(Action handler) { soundStop = handler; }
    public static void SetDidDispatchRewardsDelegate(Action<KTPlayReward> handler) { didDispatchRewards = handler; }

    public static bool IsEnabled()
    {
        return false;
    }

    /// <summary>The community window cannot open while the service is disabled.</summary>
    public static void Show()
    {
    }

    public static void SetNotificationEnabled(bool enabled)
    {
        notificationEnabled = enabled;
    }

    /// <summary>The community hands out rewards to the game (only a test's own call does this).</summary>
    public static void DispatchRewardsForTest(KTPlayReward reward)
    {
        if (didDispatchRewards != null)
            didDispatchRewards(reward);
    }
}

public static class KTAccountManager
{
    private static Action<bool, KTUser> loginStatusChanged;

    public static void SetLoginStatusChangeDelegate(Action<bool, KTUser> handler)
    {
        loginStatusChanged = handler;
    }

    public static bool isLoggedIn()
    {
        return false;
    }

    /// <summary>The login fails on a later frame with an error: the player stays signed out.</summary>
    public static void LoginWithGameUser(string gameUserId, Action<KTUser, KTError> callback)
    {
        LaterCalls.Post(() => callback(null, new KTError(1, "KTPlay service is not available.")));
    }

    public static void SetNickname(string nickname, Action<KTUser, KTError> callback)
    {
        LaterCalls.Post(() => callback(null, new KTError(2, "Not logged in.")));
    }
}
