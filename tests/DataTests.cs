// Tests of the game's data jobs: shipped assets, remote config, saved progress and its check, options.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using RC;
using RC.Currency;
using RC.RoverPart;
using UnityEngine;
using Xunit;

public class DataTests
{
    /// <summary>What GameLoader does at start: the shipped tables, then the saved progress (its loaded flags
    /// cleared first, as ClearSyncData does, since they outlive a test).</summary>
    internal static void Boot()
    {
        CoreDataLoader.LoadContentFromAsset();
        // Clearing the loaded flags here means LoadAllData reads the save again instead of
        // counting it as already loaded.
        CoreDataLoader.ClearAllLoadedPointer();
        CoreDataLoader.LoadAllData();
    }

    /// <summary>A new start of the program on the same data folder: the tables a process starts without are empty again.</summary>
    internal static void Restart(string dataPath)
    {
        Host.Fresh(dataPath);
        // Host.Fresh(dataPath) keeps the folder. These static tables are cleared by hand because
        // they would otherwise still hold the values written before the restart, and the tests
        // would pass without reading anything back.
        CoreData.AllLevel.Clear();
        GamePartData.UserParts.Clear();
        GamePartData.NewParts.Clear();
        Boot();
    }

    [Fact]
    public void LoadingTheAssetsFillsTheShopTables()
    {
        Host.Fresh();
        // All five shop tables are emptied, so the counts below come from LoadContentFromAsset
        // alone.
        CoreDataShop.AllParts.Clear();
        CoreDataShop.AllEquipComplect.Clear();
        CoreDataShop.AllTrophyTask.Clear();
        CoreDataShop.AllTrophies.Clear();
        CoreDataShop.AllLevelsInfo.Clear();

        CoreDataLoader.LoadContentFromAsset();

        Assert.True(CoreDataLoader.AllAssetWasLoaded);
        // These counts and sample values are those of the shipped assets, and they change if the
        // asset data changes. The first price of box_base, for example, is 100 coins.
        Assert.Equal(59, CoreDataShop.AllParts.Count);
        Assert.Equal(100, CoreDataShop.AllParts[CoreDataShop.PartType.box_base].CurrencyPrices[0].Money);
        Assert.Equal(51, CoreDataShop.AllEquipComplect.Count);
        Assert.True(CoreDataShop.AllEquipComplect.ContainsKey(120));
        Assert.Equal(3, CoreDataShop.AllTrophyTask.Count);
        Assert.True(CoreDataShop.AllTrophyTask.ContainsKey(CoreDataShop.TrophyTask.SET_M_350_TITAN));
        Assert.Equal(3, CoreDataShop.AllTrophies.Count);
        Assert.Equal("Bigfoot", CoreDataShop.AllTrophies[561].Name);
        Assert.Equal(16, CoreDataShop.AllLevelsInfo.Count);
        Assert.Equal(500, CoreDataShop.AllLevelsInfo[RC.Level.Level.LevelName.Mercury].AwardForFirstComplete.Money);
    }

    [Theory]
    [InlineData(3, CoreDataShop.PartType.turbine)]      // mission 3 carries a turbine in row 1
    [InlineData(99, CoreDataShop.PartType.None)]        // no such mission: the base rover
    public void DailyMissionLoadsItsRover(int mission, CoreDataShop.PartType rowOneCellThree)
    {
        Host.Fresh();
        // Set to true first, so the assert below can show that LoadDailyMission cleared it.
        CoreData.CarConstructor.DailyRoverZoneIsClear = true;

        CoreDataLoader.LoadDailyMission(mission);

        Assert.False(CoreData.CarConstructor.DailyRoverZoneIsClear);
        // Cell [1,3] is the only one that differs between the two cases: a turbine for mission 3,
        // None for an unknown mission. The cabin at [1,4] and the battery at [3,4] are expected in
        // both.
        Assert.Equal(rowOneCellThree, CoreData.CarConstructor.PreloadedRoverZone[1, 3].ObjectType);
        Assert.Equal(CoreDataShop.PartType.cabin, CoreData.CarConstructor.PreloadedRoverZone[1, 4].ObjectType);
        Assert.Equal(CoreDataShop.PartType.battery_base, CoreData.CarConstructor.PreloadedRoverZone[3, 4].ObjectType);
    }

    [Fact]
    public void LevelRecordAndMainDataSurviveARestart()
    {
        Host.Fresh();
        string data = EngineHost.DataPath;
        Boot();
        // Only the level is saved explicitly. Main data and parts are just set, and the asserts
        // after the restart expect them back from the folder too.
        var level = new LevelData(3, true, false) { RecordMileage = 1234.5f, RecordFlightTime = 17.25f, CountOfTry = 7, WasComplete = true };
        CoreData.AllLevel[3] = level;
        CoreDataSaver.SaveLevelByID(3);
        CoreData.MainData.TotalRaceCount = 12;
        CoreData.MainData.CountOfStartingGame = 4;
        CoreDataShop.PartType part = CoreDataShop.PartType.turbine;
        GamePartData.AddNewPart(part);
        // Adding the same part twice is expected to give a count of 2 after the restart.
        GamePartData.AddNewPart(part);

        Restart(data);

        LevelData loaded = CoreData.AllLevel[3];
        Assert.Equal(1234.5f, loaded.RecordMileage);
        Assert.Equal(17.25f, loaded.RecordFlightTime);
        Assert.Equal(7, loaded.CountOfTry);
        Assert.True(loaded.WasComplete);
        Assert.True(loaded.Purchased);
        Assert.Equal(12, CoreData.MainData.TotalRaceCount);
        Assert.Equal(4, CoreData.MainData.CountOfStartingGame);
        Assert.Equal(2, GamePartData.UserParts[part]);
    }

    [Fact]
    public void TamperedSavedValuesAreCaughtByTheSaveCheck()
    {
        Host.Fresh();
        string data = EngineHost.DataPath;
        Boot();
        CoreData.AllLevel[3] = new LevelData(3, true, false) { RecordMileage = 100f };
        CoreDataSaver.SaveLevelByID(3);
        GamePartData.AddNewPart(CoreDataShop.PartType.turbine);

        // Edited outside the game: a better record and more turbines, without the check value.
        string[] record = PlayerPrefsX.GetStringArray("Level_3");
        // The second entry of the saved level array and the raw turbine count (50) are
        // overwritten, while the check value stays as it was saved.
        record[1] = "3=9999";
        PlayerPrefsX.SetStringArray("Level_3", record);
        PlayerPrefs.SetInt("Part_" + (int)CoreDataShop.PartType.turbine, 50);

        Restart(data);

        // A failed check drops the data entirely: level 3 is gone with its key, and the turbine
        // count is 0 with its key deleted. Neither is put back to the earlier saved value.
        Assert.False(CoreData.AllLevel.ContainsKey(3));
        Assert.False(PlayerPrefs.HasKey("Level_3"));
        Assert.Equal(0, GamePartData.UserParts[CoreDataShop.PartType.turbine]);
        Assert.False(PlayerPrefs.HasKey("Part_" + (int)CoreDataShop.PartType.turbine));
    }

    private static JObject ShippedConfig()
    {
        // The shipped config sits in a Config folder beside the Resources folder.
        return JObject.Parse(File.ReadAllText(Path.Combine(EngineHost.ResourcesPath, "..", "Config", "game_config.json")));
    }

    private static int BoxPrice()
    {
        // The first price of box_base; the shipped config makes it 100.
        return CoreDataShop.AllParts[CoreDataShop.PartType.box_base].CurrencyPrices[0].Money;
    }

    /// <summary>GameLoader's download of the config from the server stand-in; returns what LoadingCompleted said.</summary>
    private static bool? DownloadConfig(int maxFrames = 500)
    {
        // applied stays null when LoadingCompleted never fires within maxFrames. RunUntil's result
        // is ignored, so that null is what the caller sees.
        bool? applied = null;
        System.Action<bool> done = ok => applied = ok;
        CoreDataConfigLoader.LoadingCompleted += done;
        try
        {
            // Resetting the flag first lets the callers check ConfigWasLoaded anew after this
            // download.
            CoreDataConfigLoader.SetConfigNotLoaded();
            CoreDataConfigLoader.LoadParametrs();
            Host.RunUntil(() => applied != null, maxFrames);
        }
        finally
        {
            // LoadingCompleted is static, so a handler left attached would still write into this
            // closure during later tests.
            CoreDataConfigLoader.LoadingCompleted -= done;
        }
        return applied;
    }

    [Fact]
    public void ServedConfigChangesPricesAndTheSameHashIsNotAppliedTwice()
    {
        Host.Fresh();
        Boot();
        // In the main menu the download is allowed; the gameRuning test below checks the opposite.
        CoreData.gameState = CoreData.GameState.mainMenu;
        JObject earlier = ShippedConfig();
        // An earlier hash with a box price of 999 is applied locally first, so the served config
        // counts as new and must bring the price back to 100.
        earlier["hash"] = "an earlier config";
        earlier["parts"][0]["buy_prices"][0]["count"] = 999;
        Assert.True(CoreDataConfigLoader.StartParsingConfig(earlier.ToString()));
        Assert.Equal(999, BoxPrice());

        Assert.True(DownloadConfig());
        Assert.Equal(100, BoxPrice());
        Assert.True(CoreDataConfigLoader.ConfigWasLoaded);

        // The price is set back to 999 by hand. A second download returns false and leaves 999, so
        // a config with the hash already applied is not applied again.
        CoreDataShop.AllParts[CoreDataShop.PartType.box_base].CurrencyPrices = new List<CurrencyItem> { new CurrencyItem(999, CurrencyType.COINS) };
        Assert.False(DownloadConfig());
        Assert.Equal(999, BoxPrice());
    }

    [Fact]
    public void NoConfigIsDownloadedDuringARun()
    {
        Host.Fresh();
        Boot();
        CoreData.gameState = CoreData.GameState.gameRuning;
        try
        {
            // A 50-frame budget; null means LoadingCompleted never fired at all.
            Assert.Null(DownloadConfig(50));
            Assert.False(CoreDataConfigLoader.ConfigWasLoaded);
        }
        finally
        {
            // gameState is static, so it is set back even when an assert fails.
            CoreData.gameState = CoreData.GameState.mainMenu;
        }
    }

    [Theory]
    [InlineData("roulette", null)]                                // a whole section missing
    [InlineData("parts[0].upgrade_prices", null)]                 // a key of one part missing
    [InlineData("parts[0].buy_prices[1].currency", "GOLD")]       // a currency the game does not know
    public void ConfigWithABadRequiredKeyIsRefusedWithoutApplying(string path, string replacement)
    {
        Host.Fresh();
        Boot();
        JObject bad = ShippedConfig();
        bad["hash"] = "a bad config";
        // The 999 price makes any partial apply of the bad config visible in BoxPrice.
        bad["parts"][0]["buy_prices"][0]["count"] = 999;
        // With no replacement, the whole property holding the token is removed (its Parent is the
        // JProperty). Otherwise its value is replaced with the string.
        JToken token = bad.SelectToken(path);
        if (replacement == null)
            token.Parent.Remove();
        else
            token.Replace(replacement);

        Assert.False(CoreDataConfigLoader.StartParsingConfig(bad.ToString(), true));

        // Still the shipped 100, so none of the bad config took effect.
        Assert.Equal(100, BoxPrice());
        // Neither its hash nor the config itself is kept for the next start.
        PlayerPrefs.Save();
        Assert.DoesNotContain("a bad config", File.ReadAllText(Path.Combine(EngineHost.DataPath, "PlayerPrefs.json")));
    }

    /// <summary>GameSystemInitializer's start of the time counter, then the host's focus on start.</summary>
    private static void StartTimeCounter()
    {
        GlobalTimeCounter.InitGlobalTimeCounter(EngineHost.NewPrefab("GlobalTimeCounter").AddComponent<GlobalTimeCounter>());
        EngineHost.SendApplicationFocus(true);
    }

    [Fact]
    public void AlarmAndTimerSurviveARestartAndFireAfterTheirTime()
    {
        Host.Fresh();
        string data = EngineHost.DataPath;
        StartTimeCounter();
        // A 3 s alarm and a 3 s local-time timer. The quit makes the game store both before the
        // restart.
        GlobalTimeCounter.AddNewAlarm("TestAlarm", 3f);
        GlobalTimeCounter.AddTimer(new GlobalTimeCounter.Timer("TestTimer").SetParameters(GlobalTimeCounter.TimerType.LocalTime, 3f));
        EngineHost.SendApplicationQuit();

        Host.Fresh(data);
        // The in-memory copies left from before are dropped, so anything active after
        // StartTimeCounter must come from the saved data.
        GlobalTimeCounter.ClearAllAlarms();
        GlobalTimeCounter.DeleteTimerById("TestTimer");
        StartTimeCounter();

        GlobalTimeCounter.Timer timer = GlobalTimeCounter.GetOrCreateTimer("TestTimer");
        Assert.True(GlobalTimeCounter.AlarmIsActive("TestAlarm"));
        // The 0.5 to 3 s range allows for the time spent since the alarm was set.
        Assert.InRange(GlobalTimeCounter.GetLeftTime("TestAlarm"), 0.5f, 3f);
        Assert.True(timer.IsActive);
        Assert.InRange(timer.Remaining, 0.5f, 3f);
        bool fired = false;
        // The |= keeps fired true once TestAlarm fires, even if other alarms fire later.
        System.Action<string> onAlarm = id => fired |= id == "TestAlarm";
        GlobalTimeCounter.AlarmActivate += onAlarm;
        try
        {
            Assert.True(Host.RunUntil(() => fired, 400));
        }
        finally
        {
            GlobalTimeCounter.AlarmActivate -= onAlarm;
        }
        Assert.False(GlobalTimeCounter.AlarmIsActive("TestAlarm"));
        // The timer ends shortly after the alarm, within 50 more frames.
        Assert.True(Host.RunUntil(() => !timer.IsActive, 50));
        Assert.True(timer.IsComplete);
    }

    /// <summary>GameSystemInitializer's start of the NTP object, its server and port pointed at the given port on loopback.</summary>
    private static void StartNtp(int port)
    {
        NTP prefab = EngineHost.NewPrefab("NTP").AddComponent<NTP>();
        // The fields are set on the prefab before Instantiate, so the copy starts with the
        // loopback server and the given port.
        FirstScene.Set(prefab, "ntpServer", "127.0.0.1");
        FirstScene.Set(prefab, "ntpPort", port);
        Object.Instantiate(prefab.gameObject);
    }

    /// <summary>Passes the NTP request held at the relay to the server stand-in, and its reply back.</summary>
    private static void RelayNtp(UdpClient relay)
    {
        // A 5 s timeout makes a lost packet fail the test instead of hanging it.
        relay.Client.ReceiveTimeout = 5000;
        // Receive fills this endpoint with the game's address and port, so the reply can be sent
        // back to it.
        var game = new IPEndPoint(IPAddress.Any, 0);
        byte[] request = relay.Receive(ref game);
        var server = new IPEndPoint(IPAddress.Loopback, Host.NtpPort);
        relay.Send(request, request.Length, server);
        byte[] reply = relay.Receive(ref server);
        relay.Send(reply, reply.Length, game);
    }

    [Fact]
    public void ServerTimeTimerCountsTheTimeAwayByNetworkTime()
    {
        Host.Fresh();
        string data = EngineHost.DataPath;
        StartNtp(Host.NtpPort);
        StartTimeCounter();
        Assert.True(Host.RunUntil(() => NTP.IsOk, 500));
        // Network time must be within 5 s of the machine's UTC clock.
        Assert.InRange((NTP.Instance.DateNow - System.DateTime.UtcNow).TotalSeconds, -5, 5);
        GlobalTimeCounter.AddTimer(new GlobalTimeCounter.Timer("ServerTimer").SetParameters(GlobalTimeCounter.TimerType.ServerTime, 60f));
        EngineHost.SendApplicationQuit();

        // Two minutes away by the network's clock, while the device clock shows no time away.
        System.DateTime validTime = System.DateTime.Parse(PlayerPrefs.GetString("LocalTimeWasValid"));
        // The saved valid time is moved two minutes back, giving 120 s away by network time.
        PlayerPrefs.SetString("LocalTimeWasValid", validTime.AddMinutes(-2).ToString());
        Host.Fresh(data);
        GlobalTimeCounter.DeleteTimerById("ServerTimer");
        GlobalTimeCounter.Timer timer = GlobalTimeCounter.GetOrCreateTimer("ServerTimer");
        // The reply is held until the timers are loaded, as a device's comes frames later; on loopback it could
        // otherwise be in before the load, which then counts the time away at once.
        using (var relay = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            StartNtp(((IPEndPoint)relay.Client.LocalEndPoint).Port);
            StartTimeCounter();
            Assert.True(timer.IsActive);
            // Until the held reply arrives, the timer has counted almost nothing: 0 to 5 s.
            Assert.InRange(timer.seconds, 0f, 5f);
            RelayNtp(relay);
        }
        Assert.True(Host.RunUntil(() => !timer.IsActive, 500));
        Assert.True(timer.IsComplete);
        // The 120 to 125 s range allows for the two minutes plus the test's own run time.
        Assert.InRange(timer.seconds, 120f, 125f);
    }

    [Fact]
    public void NetworkTimeRunsOnWhenARefreshFails()
    {
        Host.Fresh();
        StartNtp(Host.NtpPort);
        NTP.RequestDate();
        Assert.True(Host.RunUntil(() => NTP.IsOk, 500));
        // A free port with nothing serving on it, so the refresh request fails.
        FirstScene.Set(NTP.Instance, "ntpPort", Host.FreePort());
        System.DateTime before = NTP.Instance.DateNow;
        NTP.RequestDate();
        Assert.False(Host.RunUntil(() => NTP.IsOk, 250));
        // A failed refresh does not stop or reset the clock: DateNow still advances 2 to 10 s from
        // its last good value.
        Assert.InRange((NTP.Instance.DateNow - before).TotalSeconds, 2, 10);
    }

    [Fact]
    public void NetworkTimeAYearFromTheDeviceClockIsRefused()
    {
        Host.Fresh();
        int ntpPort = Host.FreePort();
        using (StandIn.Server.StandInServer.Start(Host.FreePort(), ntpPort, null, System.DateTime.UtcNow.AddDays(-366)))
        {
            StartNtp(ntpPort);
            NTP.RequestDate();
            // A refused answer is asked for three times over about 3 s.
            Assert.False(Host.RunUntil(() => NTP.IsOk, 250));
        }
    }

    /// <summary>The settings page as the menu scene holds it, opened by the page system.</summary>
    internal sealed class SettingsPage
    {
        public RC2.Settings Settings;
        public RC.UI.SimpleBtn Synchronize;
        public RC.UI.BtnOnOff Effects;
        public RC.UI.BtnOnOff Music;
        public RC.UI.SimpleBtn StopAds;

        public static SettingsPage Open()
        {
            var go = new GameObject("Settings");
            go.SetActive(false);
            var page = new SettingsPage { Settings = go.AddComponent<RC2.Settings>() };
            // The private positionings field gets an empty array of its own element type, so the
            // page has nothing to position.
            System.Reflection.FieldInfo positionings = typeof(RC2.Settings).GetField("positionings", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            positionings.SetValue(page.Settings, System.Array.CreateInstance(positionings.FieldType.GetElementType(), 0));
            FirstScene.Set(page.Settings, "page", EngineHost.NewPrefab("Page").AddComponent<RC2.Page>());
            FirstScene.Set(page.Settings, "languageButton", Button<RC.UI.SimpleBtn>(go, "Language"));
            FirstScene.Set(page.Settings, "statsButton", Button<RC.UI.SimpleBtn>(go, "Stats"));
            FirstScene.Set(page.Settings, "synchronizeButton", page.Synchronize = Button<RC.UI.SimpleBtn>(go, "Synchronize"));
            FirstScene.Set(page.Settings, "stopAdsButton", page.StopAds = Button<RC.UI.SimpleBtn>(go, "StopAds"));
            FirstScene.Set(page.Settings, "soundEffectButton", page.Effects = Button<RC.UI.BtnOnOff>(go, "SoundEffect"));
            FirstScene.Set(page.Settings, "soundMusicButton", page.Music = Button<RC.UI.BtnOnOff>(go, "SoundMusic"));
            go.SetActive(true);     // Awake hides the page
            go.SetActive(true);     // the page system shows it
            // One frame lets the page's start-up code run before the test reads the buttons.
            EngineHost.RunFrames(1);
            return page;
        }

        /// <summary>Closing the page drops its handlers of the game's static events.</summary>
        public void Close()
        {
            Settings.gameObject.SetActive(false);
        }

        private static T Button<T>(GameObject parent, string name) where T : RC.UI.BaseButton
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            // Each button object also gets a tk2dUIItem, whose SimulateClick the tests use to
            // press it.
            go.AddComponent<tk2dUIItem>();
            T button = go.AddComponent<T>();
            if (button is RC.UI.TooltipBtn)
            {
                // TooltipBtn buttons are given two sprites, On and Off.
                FirstScene.Set(button, "btnFirstSprite", new GameObject("On").AddComponent<tk2dSprite>());
                FirstScene.Set(button, "btnSecondSprite", new GameObject("Off").AddComponent<tk2dSprite>());
            }
            return button;
        }
    }

    [Fact]
    public void SoundEffectsSwitchedOffInSettingsStayOffAfterARestart()
    {
        Host.Fresh();
        string data = EngineHost.DataPath;
        Boot();
        SettingsPage settings = SettingsPage.Open();
        // A fresh save starts with sound effects on.
        Assert.True(settings.Effects.stateOn);

        // SimulateClick runs down then up over the item, so OnClick fires and the option switches
        // off.
        settings.Effects.GetComponent<tk2dUIItem>().SimulateClick();
        Assert.False(CoreDataOptions.soundEffectActive);

        Restart(data);
        settings = SettingsPage.Open();
        try
        {
            // After the restart, both the saved options and the button states must show effects
            // off and music on.
            Assert.False(CoreDataOptions.soundEffectActive);
            Assert.True(CoreDataOptions.soundMusicActive);
            Assert.False(settings.Effects.stateOn);
            Assert.True(settings.Music.stateOn);
        }
        finally
        {
            settings.Close();
        }
    }

    [Fact]
    public void MusicChoiceIsLoadedFromItsOwnKey()
    {
        Host.Fresh();
        string data = EngineHost.DataPath;
        // Only SoundMusic is set, so effects must fall back to on while music loads off.
        PlayerPrefs.SetInt("SoundMusic", 0);     // a save holding only the music choice

        Restart(data);

        Assert.True(CoreDataOptions.soundEffectActive);
        Assert.False(CoreDataOptions.soundMusicActive);
    }

    [Theory]
    [InlineData(30, true)]      // a day and six hours after install: past the 24 h without the stop-ads offer
    [InlineData(6, false)]      // six hours after install: still too early
    public void StopAdsButtonShowsOnlyOnceTheHoursAfterInstallHavePassed(int hoursAfterInstall, bool shown)
    {
        Host.Fresh();
        Boot();
        JObject shipped = ShippedConfig();
        shipped["hash"] = string.Empty;
        Assert.True(CoreDataConfigLoader.StartParsingConfig(shipped.ToString()));
        GlobalTimeCounter.ClearAllAlarms();
        // The install time is stored as UTC ticks, set back by the given number of hours.
        PlayerPrefs.SetString("InstallDataTime", System.DateTime.UtcNow.AddHours(-hoursAfterInstall).Ticks.ToString());
        RC.SDK.AdNetwork.MobMediationManager mediation = EngineHost.NewPrefab("MobMediationManager").AddComponent<RC.SDK.AdNetwork.MobMediationManager>();
        FirstScene.Set(mediation, "unityADSManager", EngineHost.NewPrefab("UnityADSManager").AddComponent<RC.SDK.AdNetwork.UnityADSManager>());
        SettingsPage settings = null;
        try
        {
            RC.SDK.AdNetwork.MobMediationManager.Init(mediation);
            // 510 frames give the mediation time to make the stopADS rewarded video available
            // before the page opens.
            EngineHost.RunFrames(510);
            Assert.True(RC.SDK.MobMediationSDK.IsRewardedVideoAvalible(RC.SDK.AdNetwork.MobMediationManager.ADZones.stopADS));

            settings = SettingsPage.Open();

            // The ad is available in both cases, so only the time since install decides whether
            // the button shows.
            Assert.Equal(shown, settings.StopAds.gameObject.activeSelf);
        }
        finally
        {
            // Leave no open page to the next test.
            if (settings != null)
                settings.Close();
        }
    }
}
