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
    private bool adConfigChanged;

    /// <summary>Puts the shipped advertising settings back, as a later config load would.</summary>
    public void Dispose()
    {
        if (adConfigChanged)
            applyAdConfig(null);
    }

    /// <summary>Applies the shipped config with one ad network (all its ad types) turned on, as the config loader does.</summary>
    private void applyAdConfig(string network, int warmup = 60)
    {
        var config = JObject.Parse(File.ReadAllText(StandInServer.FindConfigPath()));
        var advertising = (JObject)config["advertising"];
        if (network != null)
        {
            foreach (string kind in new[] { "", "_interstitial", "_rewarded" })
                advertising["ad_" + network + kind + "_enabled"] = true;
            advertising["ad_warmup"] = warmup;
            adConfigChanged = true;
        }
        config["hash"] = Guid.NewGuid().ToString("N");
        Assert.True(CoreDataConfigLoader.StartParsingConfig(config.ToString()));
    }

    /// <summary>A fresh game with loaded data, the given ad network configured and the mediation started as ExtentionsInitializer does.</summary>
    private void startMediation(string network, int warmup = 0)
    {
        Host.Fresh();
        GlobalTimeCounter.ClearAllAlarms();
        CoreDataLoader.LoadContentFromAsset();
        CoreDataLoader.LoadAllData();
        applyAdConfig(network, warmup);
        GlobalTimeCounter.InitGlobalTimeCounter(EngineHost.NewPrefab("GlobalTimeCounter").AddComponent<GlobalTimeCounter>());

        var mediation = EngineHost.NewPrefab("MobMediationManager").AddComponent<MobMediationManager>();
        FirstScene.Set(mediation, "applovinManager", EngineHost.NewPrefab("AppLovinManager").AddComponent<AppLovinManager>());
        FirstScene.Set(mediation, "unityADSManager", EngineHost.NewPrefab("UnityADSManager").AddComponent<UnityADSManager>());
        FirstScene.Set(mediation, "supersonicManager", EngineHost.NewPrefab("SupersonicManager").AddComponent<SupersonicManager>());
        var sdk = new GameObject("MobMediationSDK").AddComponent<MobMediationSDK>();
        FirstScene.Set(sdk, "mobMediationManager", mediation);
        sdk.Init();
        Assert.True(EngineHost.RunUntil(() => MobMediationManager.WasInit, 1000));
        EngineHost.RunFrames(2);
    }

    private static int balance(CurrencyType type)
    {
        return CurrencyManager.GetCurrency(type).Balance;
    }

    // ---- 9. Rewarded and interstitial ads ----

    [Theory]
    [InlineData("unityads", 1)]
    [InlineData("applovin", 0)]
    [InlineData(null, 0)]
    public void ShopVideoPaysItsCrystalOnlyWhenTheNetworkHasAVideo(string network, int crystalsPaid)
    {
        startMediation(network);
        PurchaseInfo video = CoreDataShop.Purchases[CoreDataShop.PurchaseType.WATCH_VIDEO_CRYSTAL];
        int before = balance(CurrencyType.CRYSTALS);

        Assert.Equal(crystalsPaid > 0, video.Available());
        video.PurchaseAction();
        EngineHost.RunFrames(5);

        Assert.Equal(before + crystalsPaid, balance(CurrencyType.CRYSTALS));
    }

    [Fact]
    public void LevelEndCrystalVideoPaysTheAmountOnItsButtonOnce()
    {
        startMediation("unityads");
        CoreData.CurrentLevel = new RC.Level.LevelParam();
        var configuration = new LevelEndedConfiguration();
        Assert.True(configuration.AdForCrystal(7, MobMediationManager.ADZones.winCrystals));
        int before = balance(CurrencyType.CRYSTALS);

        // SplashLevelEnded hands the reward to the configuration and shows the video of its zone.
        MobMediationSDK.AdRewardedSuccess reward = () => configuration.onAdRewardedVideoResultSuccess();
        MobMediationSDK.OnAdRewardedSuccess += reward;
        try
        {
            MobMediationSDK.ShowRewardedVideo(configuration.adZone, SplashController.SplashNames.SplashLevelEnded.ToString());
            EngineHost.RunFrames(5);
        }
        finally
        {
            MobMediationSDK.OnAdRewardedSuccess -= reward;
        }

        Assert.Equal(before + 7, balance(CurrencyType.CRYSTALS));
        Assert.True(CoreData.CurrentLevel.alreadyActiveVideo);
        Assert.True(GlobalTimeCounter.AlarmIsActive("AdTimer"));
    }

    [Fact]
    public void LevelEndOffersNoVideoWhenNoNetworkIsReady()
    {
        startMediation("applovin");
        var configuration = new LevelEndedConfiguration();
        Assert.False(configuration.AdForCrystalOrCoins(7, MobMediationManager.ADZones.winCrystals, 100, MobMediationManager.ADZones.winCoins));
        Assert.False(configuration.enableAdButton);
    }

    private static int interstitialsShown;

    private static void countInterstitial(MobMediationSDK.AdType type)
    {
        if (type == MobMediationSDK.AdType.Interstitial)
            interstitialsShown++;
    }

    [Theory]
    [InlineData("none", 1)]
    [InlineData("payer", 0)]
    [InlineData("receipt", 0)]
    [InlineData("newInstall", 0)]
    [InlineData("AdWarmup", 0)]
    [InlineData("AdTimer", 0)]
    public void InterstitialIsHeldBackByEachGate(string gate, int shown)
    {
        startMediation("unityads", gate == "AdWarmup" ? 60 : 0);
        oldFreePlayer();
        switch (gate)
        {
            case "payer": CoreData.MainData.SeqiAP = 1; break;
            case "receipt": PlayerPrefs.SetInt("TransactionReceiptIndex", 1); break;
            case "newInstall": CoreData.MainData.CountOfStartingGame = 2; PlayerPrefs.SetString("InstallDataTime", DateTime.UtcNow.Ticks.ToString()); break;
            case "AdTimer": GlobalTimeCounter.AddNewAlarm(gate, 100); break;
        }
        Assert.Equal(shown, showInterstitial());
    }

    /// <summary>An old install, started often, that never paid.</summary>
    private static void oldFreePlayer()
    {
        PlayerPrefs.SetString("InstallDataTime", DateTime.UtcNow.AddDays(-3).Ticks.ToString());
        CoreData.MainData.CountOfStartingGame = 10;
        CoreData.MainData.SeqiAP = 0;
    }

    /// <summary>Asks for an interstitial; returns how many started.</summary>
    private static int showInterstitial()
    {
        interstitialsShown = 0;
        MobMediationSDK.OnAdVideoStarted += countInterstitial;
        try
        {
            MobMediationSDK.ShowInterstitial(MobMediationManager.ADZones.applicationActive, "test");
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

        clickButton(splash, "btnWatchVideo");
        EngineHost.RunFrames(3);

        Assert.True(GlobalTimeCounter.AlarmIsActive("BlockAd"));
        Assert.False(splash.gameObject.activeSelf);
        GlobalTimeCounter.DeleteAlarm("AdTimer");
        Assert.Equal(0, showInterstitial());
    }

    /// <summary>A pop-up as the scene holds it: hidden, with its buttons (tk2dUIItem + SimpleBtn) and text parts.</summary>
    private static T newSplash<T>() where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        T splash = go.AddComponent<T>();
        for (Type t = typeof(T); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (var field in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
            {
                if (!field.IsDefined(typeof(SerializeField), false) || field.GetValue(splash) != null)
                    continue;
                var part = new GameObject(field.Name);
                part.transform.parent = go.transform;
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
        return splash;
    }

    private static void clickButton(Component splash, string field)
    {
        var button = (SimpleBtn)splash.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(splash);
        button.GetComponent<tk2dUIItem>().SimulateClick();
    }
}
