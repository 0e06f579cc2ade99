/*
 * Tests the ad mediation, analytics delivery, ticker events, local notifications and server calls
 * against a local server and the shipped config. Each test starts from a fresh host.
 * startMediation loads data, rewrites the advertising part of the config through applyAdConfig,
 * and wires the three network managers into MobMediationManager before waiting for its init.
 * Helpers then drive ads the way the game's triggers do and count what starts through the SDK's
 * static events, unsubscribing in finally. xUnit makes a new instance for each test and calls
 * Dispose after it, which parses the config again when a test changed it and clears alarms and
 * check results.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;
using RC;
using RC.Currency;
using RC.DataItem.Purchase;
using RC.SDK;
using RC.SDK.AdNetwork;
using RC.UI;
using StandIn.Server;
using UnityEngine;
using Xunit;

/// <summary>Ads and their gates, analytics to the Firehose stand-in, ticker events, notifications, the server checks.</summary>
public class SdkTests : IDisposable
{
    /// <summary>
    /// Set once a test has parsed an edited advertising config; only then does Dispose parse the
    /// shipped one again.
    /// </summary>
    private bool adConfigChanged;

    /// <summary>Puts the shipped advertising settings back, as a later config load would.</summary>
    public void Dispose()
    {
        if (adConfigChanged)
            applyAdConfig(null);
        GlobalTimeCounter.ClearAllAlarms();
        IntegrationTest.ClearResult();
    }

    /// <summary>Applies the shipped config as the config loader does; with a network named, that one alone (all its ad types) is on ("none": no network).</summary>
    private void applyAdConfig(string network, int warmup = 0, int timer = 0)
    {
        // The config file is read fresh on each call, so edits from an earlier call do not carry
        // over.
        var config = JObject.Parse(File.ReadAllText(StandInServer.FindConfigPath()));
        var advertising = (JObject)config["advertising"];
        if (network != null)
        {
            // Nine flags are written, three ad types for each of three networks: with "unityads",
            // ad_unityads_enabled, ad_unityads_interstitial_enabled and
            // ad_unityads_rewarded_enabled become true and the other six false; "none" matches no
            // name and turns all nine off.
            foreach (string name in new[] { "applovin", "unityads", "supersonic" })
                foreach (string kind in new[] { "", "_interstitial", "_rewarded" })
                    advertising["ad_" + name + kind + "_enabled"] = name == network;
            // warmup and timer go in as ad_warmup and ad_timer; the gate tests pass 60 to hold
            // interstitials back.
            advertising["ad_warmup"] = warmup;
            advertising["ad_timer"] = timer;
            adConfigChanged = true;
        }
        // Each call, including the null call from Dispose, gives the config a new random hash.
        config["hash"] = Guid.NewGuid().ToString("N");
        // Parsing has to succeed, or the test stops here.
        Assert.True(CoreDataConfigLoader.StartParsingConfig(config.ToString()));
    }

    /// <summary>A fresh game with loaded data, the given ad network configured and the mediation started as ExtentionsInitializer does.</summary>
    private void startMediation(string network, int warmup = 0, int timer = 0)
    {
        // Alarms are cleared before the data loads, so no alarm from an earlier test is still
        // running.
        Host.Fresh();
        GlobalTimeCounter.ClearAllAlarms();
        CoreDataLoader.LoadContentFromAsset();
        CoreDataLoader.LoadAllData();
        // The config goes in after the data; the time counter is started next, for the ad alarms.
        applyAdConfig(network, warmup, timer);
        GlobalTimeCounter.InitGlobalTimeCounter(EngineHost.NewPrefab("GlobalTimeCounter").AddComponent<GlobalTimeCounter>());

        var mediation = EngineHost.NewPrefab("MobMediationManager").AddComponent<MobMediationManager>();
        // The three network managers are set into MobMediationManager's private fields by name
        // before sdk.Init starts the mediation.
        FirstScene.Set(mediation, "applovinManager", EngineHost.NewPrefab("AppLovinManager").AddComponent<AppLovinManager>());
        FirstScene.Set(mediation, "unityADSManager", EngineHost.NewPrefab("UnityADSManager").AddComponent<UnityADSManager>());
        FirstScene.Set(mediation, "supersonicManager", EngineHost.NewPrefab("SupersonicManager").AddComponent<SupersonicManager>());
        var sdk = new GameObject("MobMediationSDK").AddComponent<MobMediationSDK>();
        FirstScene.Set(sdk, "mobMediationManager", mediation);
        sdk.Init();
        // Init is waited for up to a limit of 1000, and two more frames run before the test acts.
        Assert.True(EngineHost.RunUntil(() => MobMediationManager.WasInit, 1000));
        EngineHost.RunFrames(2);
    }

    private static int balance(CurrencyType type)
    {
        return CurrencyManager.GetCurrency(type).Balance;
    }

    // ---- Rewarded and interstitial ads ----

    [Theory]
    [InlineData("applovin", true, 1)]
    [InlineData("applovin", false, 0)]
    [InlineData("none", false, 0)]
    public void ShopVideoPaysItsCrystalOnlyWhenTheNetworkHasAVideo(string network, bool appLovinFilled, int crystalsPaid)
    {
        // The fill is made ready before the mediation starts, so AppLovin has a video when it
        // comes up.
        if (appLovinFilled)
            AppLovin.MakeRewardedReadyForTest();
        startMediation(network);
        PurchaseInfo video = CoreDataShop.Purchases[CoreDataShop.PurchaseType.WATCH_VIDEO_CRYSTAL];
        int before = balance(CurrencyType.CRYSTALS);

        // The card is offered only in the row that pays a crystal; PurchaseAction is called either
        // way, and with no video the balance must stay the same.
        Assert.Equal(crystalsPaid > 0, video.Available());
        video.PurchaseAction();
        EngineHost.RunFrames(5);

        Assert.Equal(before + crystalsPaid, balance(CurrencyType.CRYSTALS));
    }

    [Fact]
    public void GameIsFrozenOnlyWhileAnAdPlays()
    {
        startMediation("unityads");
        float timeScaleDuringAd = -1;
        bool lockedDuringAd = false;
        // The handler samples the time scale and the lock at the moment the ad starts.
        MobMediationSDK.AdVideoStarted started = type =>
        {
            timeScaleDuringAd = CoreDataOptions.GameTimeScale;
            lockedDuringAd = CoreDataOptions.LockTimeScaleByAD && MobMediationSDK.GUIActive;
        };
        MobMediationSDK.OnAdVideoStarted += started;
        try
        {
            CoreDataShop.Purchases[CoreDataShop.PurchaseType.WATCH_VIDEO_CRYSTAL].PurchaseAction();
            EngineHost.RunFrames(3);
        }
        finally
        {
            MobMediationSDK.OnAdVideoStarted -= started;
        }

        Assert.Equal(0f, timeScaleDuringAd);
        Assert.True(lockedDuringAd);
        // After the frames the game runs at scale 1 again, and both the lock and the GUI flag are
        // off.
        Assert.Equal(1f, CoreDataOptions.GameTimeScale);
        Assert.False(CoreDataOptions.LockTimeScaleByAD || MobMediationSDK.GUIActive);
    }

    [Fact]
    public void ShippedConfigServesUnityAdsFromAFreshStart()
    {
        Host.Fresh();
        // A new process: no config loaded yet.
        CoreDataConfigLoader.SetConfigNotLoaded();
        // Boots the first scene against the local addresses; the shipped config must make UnityADS
        // the active network.
        FirstScene.Build("127.0.0.1", Host.NtpPort);
        Assert.True(Host.RunUntil(() => MobMediationManager.WasInit, 500));
        Assert.Equal("UnityADS", MobMediationSDK.GetActiveNetworkName());
        // The boot ends in the next scene, where the shop is.
        Assert.True(Host.RunUntil(BootTests.firstSceneLeft, 1000));

        // The coin shop's video card shows, and its tap pays the card's amount.
        PurchaseInfo card = CoreDataShop.Purchases[CoreDataShop.PurchaseType.WATCH_VIDEO_CRYSTAL];
        int before = balance(CurrencyType.CRYSTALS);
        Assert.True(card.Available());
        card.PurchaseAction();
        EngineHost.RunFrames(5);
        // The card pays its own GameCurrency amount.
        Assert.Equal(before + card.GameCurrency.Money, balance(CurrencyType.CRYSTALS));

        // A level-end video button pays the amount on it.
        CoreData.CurrentLevel = new RC.Level.LevelParam();
        var configuration = new LevelEndedConfiguration();
        // AdForCrystal(7, ...) returns true when a video can be offered; watching it pays exactly
        // 7 and marks the level's video as used.
        Assert.True(configuration.AdForCrystal(7, MobMediationManager.ADZones.winCrystals));
        before = balance(CurrencyType.CRYSTALS);
        watchLevelEndVideo(configuration);
        Assert.Equal(before + 7, balance(CurrencyType.CRYSTALS));
        Assert.True(CoreData.CurrentLevel.alreadyActiveVideo);

        // No interstitial at its trigger until the new install's first starts have passed.
        Assert.Equal(1, CoreData.MainData.CountOfStartingGame);
        Assert.Equal(0, showInterstitial());
        // The gate needs CountOfStartingGame above AdBeforeStartsIteration: a count of 1 shows
        // none, a count of exactly AdBeforeStartsIteration shows none, and one start more shows
        // one.
        CoreData.MainData.CountOfStartingGame = CoreDataSocial.AdBeforeStartsIteration;
        Assert.Equal(0, showInterstitial());
        CoreData.MainData.CountOfStartingGame++;
        Assert.Equal(1, showInterstitial());
    }

    /// <summary>As SplashLevelEnded does: the reward goes to the configuration, the video shown is its zone's.</summary>
    private static void watchLevelEndVideo(LevelEndedConfiguration configuration)
    {
        // The handler hands the reward to the configuration, which pays what its Ad... call set
        // up; removing it in finally keeps later ads from paying this configuration again.
        MobMediationSDK.AdRewardedSuccess reward = () => configuration.onAdRewardedVideoResultSuccess();
        MobMediationSDK.OnAdRewardedSuccess += reward;
        try
        {
            // The splash name is passed as the placement, and it shows up later in the analytics
            // record as window_id.
            MobMediationSDK.ShowRewardedVideo(configuration.adZone, SplashController.SplashNames.SplashLevelEnded.ToString());
            EngineHost.RunFrames(5);
        }
        finally
        {
            MobMediationSDK.OnAdRewardedSuccess -= reward;
        }
    }

    /// <summary>The pop-up controller of the scene, holding the level-end pop-up.</summary>
    private static void levelEndScene()
    {
        // The controller's object stays inactive until the level-end pop-up is in its private
        // field, so the controller finds it when it wakes on activation.
        var scene = new GameObject("SplashController");
        scene.SetActive(false);
        var controller = scene.AddComponent<SplashController>();
        var levelEnded = newSplash<SplashLevelEnded>();
        levelEnded.transform.parent = scene.transform;
        FirstScene.Set(controller, "splashLevelEnded", levelEnded);
        scene.SetActive(true);
    }

    [Fact]
    public void LevelEndCoinsVideoPaysTheVideoBonusNotTheButtonAmount()
    {
        startMediation("unityads");
        levelEndScene();
        CoreData.CurrentLevel = new RC.Level.LevelParam();
        // The bonus has to differ from the button's 3, or the test could not tell which one was
        // paid.
        int bonus = CoreData.GetVideoViewBonus(CurrencyType.COINS);
        Assert.NotEqual(3, bonus);
        var configuration = new LevelEndedConfiguration();
        Assert.True(configuration.AdForCoins(3, MobMediationManager.ADZones.winCoins));
        int before = balance(CurrencyType.COINS);

        watchLevelEndVideo(configuration);

        Assert.Equal(before + bonus, balance(CurrencyType.COINS));
    }

    [Fact]
    public void LevelEndRefuelVideoRefillsAndReportsTheSplashName()
    {
        startMediation("unityads");
        Analytics.InitAnalytics(EngineHost.NewPrefab("Analytics").AddComponent<Analytics>());
        levelEndScene();
        // energyLimit is 100 and energyRealLimit 50; the refill must bring energy to 50, the real
        // limit.
        CoreData.CurrentLevel = new RC.Level.LevelParam { energyLimit = 100, energyRealLimit = 50 };
        CoreData.gameState = CoreData.GameState.fuelEmpty;

        var configuration = new LevelEndedConfiguration();
        Assert.True(configuration.AdForRefuel());
        watchLevelEndVideo(configuration);

        Assert.Equal(50f, CoreData.CurrentLevel.energy);
        Assert.Equal(CoreData.GameState.returnToGame, CoreData.gameState);
        // The analytics record names the splash, the ad type and the reward.
        Assert.Contains("\"window_id\":\"SplashLevelEnded\",\"type\":\"rewarded\",\"reward\":\"refuel\"", analyticsRecords());
    }

    [Fact]
    public void LevelEndOffersNoVideoWhenNoNetworkIsReady()
    {
        // AppLovin was not made ready, so no network has a video; the configuration offers none
        // and keeps its ad button off.
        startMediation("applovin");
        var configuration = new LevelEndedConfiguration();
        Assert.False(configuration.AdForCrystalOrCoins(7, MobMediationManager.ADZones.winCrystals, 100, MobMediationManager.ADZones.winCoins));
        Assert.False(configuration.enableAdButton);
    }

    /// <summary>
    /// Static because countInterstitial is a static handler; showInterstitial sets it to zero
    /// before each count.
    /// </summary>
    private static int interstitialsShown;

    private static void countInterstitial(MobMediationSDK.AdType type)
    {
        // Only interstitial starts are counted; rewarded starts are ignored.
        if (type == MobMediationSDK.AdType.Interstitial)
            interstitialsShown++;
    }

    [Theory]
    [InlineData("payer", 0)]
    [InlineData("receipt", 0)]
    [InlineData("fewStartsLongAgo", 1)]
    [InlineData("AdWarmup", 0)]
    [InlineData("AdTimer", 0)]
    [InlineData("AdTimerAfterRewarded", 0)]
    public void InterstitialIsHeldBackByEachGate(string gate, int shown)
    {
        // Each row changes one thing from the oldFreePlayer baseline, which on its own would show
        // one interstitial; 60 sets ad_warmup for the AdWarmup row and ad_timer for both AdTimer
        // rows.
        startMediation("unityads", gate == "AdWarmup" ? 60 : 0, gate.StartsWith("AdTimer") ? 60 : 0);
        oldFreePlayer();
        switch (gate)
        {
            // payer sets SeqiAP to 1 and receipt stores a receipt index. fewStartsLongAgo has only
            // 2 starts on the three-day-old install and still shows one. In AdTimer a first
            // interstitial shows and starts the timer, and in AdTimerAfterRewarded a rewarded
            // video does.
            case "payer": CoreData.MainData.SeqiAP = 1; break;
            case "receipt": PlayerPrefs.SetInt("TransactionReceiptIndex", 1); break;
            case "fewStartsLongAgo": CoreData.MainData.CountOfStartingGame = 2; break;
            case "AdTimer": Assert.Equal(1, showInterstitial()); break;
            case "AdTimerAfterRewarded": CoreDataShop.Purchases[CoreDataShop.PurchaseType.WATCH_VIDEO_CRYSTAL].PurchaseAction(); EngineHost.RunFrames(3); break;
        }
        Assert.Equal(shown, showInterstitial());
    }

    /// <summary>An old install, started often, that never paid.</summary>
    private static void oldFreePlayer()
    {
        // The install time is stored as the ticks of the UTC time three days back, written as a
        // string.
        PlayerPrefs.SetString("InstallDataTime", DateTime.UtcNow.AddDays(-3).Ticks.ToString());
        CoreData.MainData.CountOfStartingGame = 10;
        CoreData.MainData.SeqiAP = 0;
    }

    /// <summary>Asks for an interstitial as its trigger (the build area's start) does; returns how many started.</summary>
    private static int showInterstitial()
    {
        interstitialsShown = 0;
        MobMediationSDK.OnAdVideoStarted += countInterstitial;
        try
        {
            // The ad is asked for only when the video zone has an interstitial, as the trigger
            // checks; starts are counted over three frames.
            if (MobMediationSDK.IsInterstitialAvalible(MobMediationManager.ADZones.video))
                MobMediationSDK.ShowInterstitial(MobMediationManager.ADZones.video, "InBuildArea", false);
            EngineHost.RunFrames(3);
        }
        finally
        {
            MobMediationSDK.OnAdVideoStarted -= countInterstitial;
        }
        return interstitialsShown;
    }

    [Fact]
    public void StopAdsVideoRewardBlocksInterstitials()
    {
        startMediation("unityads");
        oldFreePlayer();
        var splash = newSplash<SplashADSMessage>();
        splash.gameObject.SetActive(true);

        // Watching the stop-ads pop-up's video must start the BlockAd alarm and close the pop-up.
        button(splash, "btnWatchVideo").GetComponent<tk2dUIItem>().SimulateClick();
        EngineHost.RunFrames(3);

        Assert.True(GlobalTimeCounter.AlarmIsActive("BlockAd"));
        Assert.False(splash.gameObject.activeSelf);
        // The AdTimer alarm that a rewarded video also starts is removed, so only BlockAd can hold
        // the interstitial back.
        GlobalTimeCounter.DeleteAlarm("AdTimer");
        Assert.Equal(0, showInterstitial());
    }

    [Theory]
    [InlineData("unityads", true)]
    [InlineData("applovin", false)]
    public void NoLivesVideoGivesAttemptsOnlyWhenAVideoIsReady(string network, bool videoReady)
    {
        startMediation(network);
        CoreData.gameMode = CoreData.GameModes.Moon;
        ChallengeData moon = CoreData.GameModes.Moon.ChallengeData;
        // No attempts left, the state in which this pop-up appears.
        moon.Attempts = 0;
        var splash = newSplash<NoDailyLivesMessage>();
        splash.gameObject.SetActive(true);
        // The video button shows only when the network has a video ready; the click is made even
        // when the button is hidden.
        Assert.Equal(videoReady, button(splash, "btnWatchVideo").gameObject.activeSelf);

        button(splash, "btnWatchVideo").GetComponent<tk2dUIItem>().SimulateClick();
        EngineHost.RunFrames(3);

        // A watched video gives LIFE_BUY_COUNT attempts and closes the pop-up; otherwise the
        // attempts stay at 0 and the pop-up stays open.
        Assert.Equal(videoReady ? ChallengeData.LIFE_BUY_COUNT : 0, moon.Attempts);
        Assert.Equal(!videoReady, splash.gameObject.activeSelf);
    }

    [Fact]
    public void MediationNeverPicksANetworkWithNoWeight()
    {
        Host.Fresh();
        var config = JObject.Parse(File.ReadAllText(StandInServer.FindConfigPath()));
        foreach (string network in new[] { "applovin", "unityads" })
            config["advertising"]["ad_" + network + "_enabled"] = true;
        // Both networks are on, but the ratio for applovin is 0, giving it no weight.
        config["advertising"]["ad_mediate_applovin_ratio"] = 0;
        config["hash"] = Guid.NewGuid().ToString("N");
        adConfigChanged = true;
        Assert.True(CoreDataConfigLoader.StartParsingConfig(config.ToString()));

        // Ten starts, each on a fresh host, must all pick UnityADS.
        for (int run = 0; run < 10; run++)
        {
            Host.Fresh();
            var mediation = EngineHost.NewPrefab("MobMediationManager").AddComponent<MobMediationManager>();
            FirstScene.Set(mediation, "applovinManager", EngineHost.NewPrefab("AppLovinManager").AddComponent<AppLovinManager>());
            FirstScene.Set(mediation, "unityADSManager", EngineHost.NewPrefab("UnityADSManager").AddComponent<UnityADSManager>());
            MobMediationManager.Init(mediation);
            Assert.True(EngineHost.RunUntil(() => MobMediationManager.WasInit, 1000));
            Assert.Equal("UnityADS", MobMediationSDK.GetActiveNetworkName());
        }
    }

    /// <summary>A pop-up as the scene loads it (its Awake hides it), with its buttons (tk2dUIItem + SimpleBtn) and text parts.</summary>
    private static T newSplash<T>() where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T splash = go.AddComponent<T>();
        // The type walk stops at MonoBehaviour, so T has to derive from it.
        for (Type t = typeof(T); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (var field in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
            {
                // Only [SerializeField] fields still null are filled; public fields without the
                // attribute are left alone.
                if (!field.IsDefined(typeof(SerializeField), false) || field.GetValue(splash) != null)
                    continue;
                var part = new GameObject(field.Name);
                part.transform.parent = go.transform;
                // Only SimpleBtn, tk2dTextMesh and tk2dSprite fields get a component; a button
                // also gets a tk2dUIItem on its object, which tests click through
                // GetComponent<tk2dUIItem>().
                if (field.FieldType == typeof(SimpleBtn))
                {
                    part.AddComponent<tk2dUIItem>();
                    field.SetValue(splash, part.AddComponent<SimpleBtn>());
                }
                else if (field.FieldType == typeof(tk2dTextMesh))
                    field.SetValue(splash, part.AddComponent<tk2dTextMesh>());
                else if (field.FieldType == typeof(tk2dSprite))
                    field.SetValue(splash, part.AddComponent<tk2dSprite>());
            }
        }
        go.SetActive(true);
        return splash;
    }

    private static SimpleBtn button(Component splash, string field)
    {
        // Reads a private field declared on the splash's own type.
        return (SimpleBtn)splash.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(splash);
    }

    // ---- Analytics records to the Firehose client ----

    private static string streamFile()
    {
        // The file the Firehose client writes for the RC_log stream; delivered records are read
        // from it.
        return Amazon.KinesisFirehose.AmazonKinesisFirehoseClient.StreamFilePath("RC_log");
    }

    private static string delivered()
    {
        // Empty until something has been delivered.
        return File.Exists(streamFile()) ? File.ReadAllText(streamFile()) : string.Empty;
    }

    /// <summary>Every analytics record so far: those delivered and those the queue still holds (saved on pause).</summary>
    private static string analyticsRecords()
    {
        // Pausing first makes the queue save its undelivered records to FirehoseQueue.dat.
        EngineHost.SendApplicationPause(true);
        return delivered() + File.ReadAllText(Path.Combine(EngineHost.DataPath, "FirehoseQueue.dat"));
    }

    [Fact]
    public void BootStartsAnalyticsAndDeliversTheInstallRecord()
    {
        Host.Fresh();
        FirstScene.Build("127.0.0.1", Host.NtpPort);

        // The boot counts as done once the install record has been delivered.
        Assert.True(Host.RunUntil(() => delivered().Contains("\"event\":\"install\""), 500));
        Assert.NotNull(Analytics.Instance);
        // The other services of the first scene are up too, the SDKs once ExtentionsInitializer ran.
        EngineHost.RunFrames(3);
        // Each Instance converts to bool, so a missing or destroyed service fails the check.
        Assert.True(NTP.Instance && AnimationPresets.Instance && GlobalTimeCounter.Instance && AudioManager.Instance
            && MobInAppService.Instance && SyncManager.Instance && CouponsManager.Instance && TrophyActivityManager.Instance
            && HalloweenActivityManager.Instance && SplashManager.Instance);
        Assert.True(NativeStore.Instance && RC.SDK.AdNetwork.MobMediationManager.Instance && RC.SDK.KTPlayManager.Instance);
    }

    [Fact]
    public void RecordsThatCannotBeDeliveredAreKeptAndSentAtTheNextStart()
    {
        Host.Fresh();
        string data = EngineHost.DataPath;
        // The stream cannot take records: its file's place is taken.
        Directory.CreateDirectory(streamFile());
        Analytics.InitAnalytics(EngineHost.NewPrefab("Analytics").AddComponent<Analytics>());
        // A start-level record for planet 42 cannot be delivered and stays queued.
        Analytics.Instance.LogEventStartLevel(42);
        EngineHost.RunFrames(10);
        // The pause saves the queue, which must now hold the record.
        EngineHost.SendApplicationPause(true);
        Assert.Contains("\"planet_id\":42", File.ReadAllText(Path.Combine(data, "FirehoseQueue.dat")));

        // A new start on the same data folder, with the stream writable again, must deliver the
        // kept record.
        Host.Fresh(data);
        Directory.Delete(streamFile());
        Analytics.InitAnalytics(EngineHost.NewPrefab("Analytics").AddComponent<Analytics>());
        EngineHost.RunFrames(10);

        Assert.Contains("\"planet_id\":42", delivered());
    }

    // ---- Ticker, jackpot and bigfoot events ----

    [Fact]
    public void JackpotAndBigfootEventsComeBackInTheTickerBar()
    {
        Host.Fresh();
        CoreDataLoader.LoadContentFromAsset();
        CoreDataLoader.LoadAllData();
        SyncManager.Init(EngineHost.NewPrefab("SyncManager").AddComponent<SyncManager>());
        // A random name, so ticker lines left from other runs cannot match.
        string player = "Pilot" + Guid.NewGuid().ToString("N").Substring(0, 8);
        // SyncManager sends these only for a player signed in to Game Center, with the name from there.
        var events = new SyncExternal();
        events.SndJackpotEvent(player);
        events.SndBigfootEvent(player);
        // A request in flight keeps its post active; a finished one is put away.
        Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<WWWPost>() == null, 500));

        new GameObject("Camera").AddComponent<Camera>().gameObject.AddComponent<tk2dCamera>();
        var bar = new GameObject("TickerBar");
        bar.SetActive(false);
        var text = new GameObject("Text").AddComponent<tk2dTextMesh>();
        // The text mesh goes into the bar's textMesh field before the bar is activated.
        FirstScene.Set(bar.AddComponent<TickerBar>(), "textMesh", text);
        bar.SetActive(true);

        // Both events must appear in the bar's text once the ticker data comes back.
        Assert.True(Host.RunUntil(() => text.text.Contains(player + " found Bigfoot"), 500));
        Assert.Contains(player + " hit the jackpot", text.text);
    }

    // ---- Local notifications ----

    [Fact]
    public void AttemptsNotificationIsReceivedOnlyAfterTheLastRefillAlarm()
    {
        Host.Fresh();
        GlobalTimeCounter.ClearAllAlarms();
        CoreDataLoader.LoadContentFromAsset();
        CoreDataLoader.LoadAllData();
        // Two refill alarms, at 0.2 and 1.0; the sleeps of 300 and then 800 ms check once between
        // them and once after both.
        GlobalTimeCounter.AddNewAlarm("MoonAttempts1", 0.2f);
        GlobalTimeCounter.AddNewAlarm("MoonAttempts2", 1.0f);

        CoreData.GameModes.Moon.ChallengeData.UpdateNotifiaction();
        System.Threading.Thread.Sleep(300);
        Assert.Empty(NotificationManager.GetAllReceivedNotifiactionID());
        System.Threading.Thread.Sleep(800);

        // A single MoonAttempts notification arrives, after the last alarm.
        Assert.Equal(new[] { "MoonAttempts" }, NotificationManager.GetAllReceivedNotifiactionID());
    }

    [Fact]
    public void CancelAllOnTheDevPanelLeavesNoNotificationToBeReceived()
    {
        Host.Fresh();
        // The dev panel's notification page is an internal type, made through reflection with its
        // buttons and text.
        object panel = Activator.CreateInstance(typeof(SplashDevMenu).Assembly.GetType("RC.UI.Notification"), true);
        var buttons = UiTests.DevPanel(panel, "idPrevButton", "idNextButton", "test", "cancellNotificationBtn", "cancellAllNotificationBtn");
        FirstScene.Set(panel, "text", new GameObject("text").AddComponent<tk2dTextMesh>());
        panel.GetType().GetMethod("OnEnable").Invoke(panel, null);
        // Due in 0.1; the 200 ms sleep after the cancel goes past that time.
        NotificationManager.SetOnesNotification("MoonAttempts", "attempts restored", 0.1);

        buttons["cancellAllNotificationBtn"].GetComponent<tk2dUIItem>().SimulateClick();
        System.Threading.Thread.Sleep(200);

        Assert.Empty(NotificationManager.GetAllReceivedNotifiactionID());
    }

    [Fact]
    public void DailyChallengeNotificationReceivedInTheBackgroundStartsTheChallengeOnReturn()
    {
        Host.Fresh();
        FirstScene.Build("127.0.0.1", Host.NtpPort);
        EngineHost.SendApplicationFocus(true);
        Assert.True(Host.RunUntil(BootTests.firstSceneLeft, 1000));
        // The menu scene's controller sets its state; no daily challenge is running.
        CoreData.gameState = CoreData.GameState.mainMenu;
        CoreData.gameMode = CoreData.GameModes.Normal;
        CoreData.CurrentLevel = new RC.Level.LevelParam { levelID = 5 };
        // The daily challenge timer is off, so a new challenge can start.
        GameModeDailyChallenges.Timer.Disable();
        // Due at once; the pause must leave no id received, so the checks after the return see
        // only the new notification.
        NotificationManager.SetOnesNotification("Old", "handled before", 0);

        EngineHost.SendApplicationPause(true);
        Assert.Empty(NotificationManager.GetAllReceivedNotifiactionID());
        // Delivered while in the background: due in 0.1, with a 200 ms sleep before the return.
        NotificationManager.SetOnesNotification("DailyChallengeTimer", "a new daily challenge", 0.1);
        System.Threading.Thread.Sleep(200);
        EngineHost.SendApplicationPause(false);

        // The return must start the daily challenge at level 1, clear the received list and log
        // the notification.
        Assert.IsType<GameModeDailyChallenges>(CoreData.gameMode);
        Assert.Equal(1, CoreData.CurrentLevel.levelID);
        Assert.Empty(NotificationManager.GetAllReceivedNotifiactionID());
        Assert.Contains("\"event\":\"notification\",\"params\":{\"list\":[\"DailyChallengeTimer\"]}", analyticsRecords());
    }

    // ---- The RCTesting server checks, as Unity Test Tools runs them ----

    [Theory]
    [InlineData(typeof(RCTesting.RC_SyncTestingCheckSync))]
    [InlineData(typeof(RCTesting.RC_SyncTestingCheckMerge))]
    [InlineData(typeof(RCTesting.RC_WWWTesting))]
    public void ServerCheckPassesAgainstTheServerStandIn(Type check)
    {
        Host.Fresh();
        IntegrationTest.ClearResult();
        // The merge check needs a profile for the tester's id already on the server, sent from
        // another device.
        if (check == typeof(RCTesting.RC_SyncTestingCheckMerge))
        {
            // The sandbox tester's profile was synced from another device before.
            using (var client = new System.Net.WebClient())
            {
                client.UploadValues("http://127.0.0.1:" + Host.HttpPort + "/profile_sync", new System.Collections.Specialized.NameValueCollection
                {
                    { "device_id", "other-device" },
                    { "profile", "{\"service_GCUserID\":\"G:1000000001\"}" },
                });
            }
        }

        // Adding the check's component starts it, as Unity Test Tools would in a scene.
        typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(check).Invoke(new GameObject(check.Name), null);

        // Its fixed address is not reachable from here: only the engine's server address setting gets it an answer.
        Assert.True(Host.RunUntil(() => IntegrationTest.Passed != null && UnityEngine.Object.FindObjectOfType<WWWPost>() == null, 1500));
        Assert.True(IntegrationTest.Passed, IntegrationTest.FailureMessage);
    }

    // ---- Receipts, request retries ----

    [Fact]
    public void ReceiptIsNotValidatedWhenTheVerificationServerRefusesIt()
    {
        Host.Fresh();
        MobInAppService.Init(EngineHost.NewPrefab("MobInAppService").AddComponent<MobInAppService>());
        string transaction = Guid.NewGuid().ToString("N");

        // Sends the "receipt-data" string for a new transaction id; the verification server
        // refuses it.
        MobInAppService.Instance.ValidateInApp("receipt-data", transaction, true, "crystals_pack_1", NativeStore.RCTransactionState.Purchased);
        EngineHost.RunFrames(2);
        // Waits for the validation request to finish before asking for the result.
        Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<WWWPost>() == null, 500));

        Assert.False(MobInAppService.Instance.IsValidInApp(transaction));
    }

    [Fact]
    public void ReusedRequestThatFailedBeforeIsRetriedAgain()
    {
        Host.Fresh();
        // Binding to port 0 gets a free port from the system, which the listener then takes.
        var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        int requests = 0;
        // A server that is down: every request gets 503.
        var listener = new System.Net.HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        // Answers on a pool thread; closing the listener makes GetContext throw, and that ends the
        // loop.
        System.Threading.ThreadPool.QueueUserWorkItem(_ =>
        {
            try
            {
                while (true)
                {
                    var context = listener.GetContext();
                    // Interlocked, since the count is raised on the pool thread and read by the
                    // test.
                    System.Threading.Interlocked.Increment(ref requests);
                    context.Response.StatusCode = 503;
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
            }
        });
        // Requests go to the engine's server address, so the listener receives them.
        EngineHost.ServerAddress = "http://127.0.0.1:" + port;
        try
        {
            int failures = 0;
            WWWPost first = WWWManager.Instance.NewPOSTRequest("https://sync.example/v2/store/ticker_json");
            first.WWWResponseWithError += (post, www, data) => failures++;
            // Four requests come before one error event: the post tries four times before it
            // reports the failure.
            Assert.True(Host.RunUntil(() => failures == 1, 1000));
            Assert.Equal(4, requests);

            WWWPost second = WWWManager.Instance.NewPOSTRequest("https://sync.example/v2/store/ticker_json");
            // The same URL returns the same post object, and it tries again from the start: four
            // more requests, eight in all.
            Assert.Same(first, second);
            second.WWWResponseWithError += (post, www, data) => failures++;
            Assert.True(Host.RunUntil(() => failures == 2, 1000));
            Assert.Equal(8, requests);
        }
        finally
        {
            listener.Close();
        }
    }
}
