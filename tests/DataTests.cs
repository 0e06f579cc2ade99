// Tests of the game's data jobs: shipped assets, remote config, saved progress and its check, options.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using RC;
using RC.Currency;
using RC.RoverPart;
using UnityEngine;
using Xunit;

public class DataTests
{
    /// <summary>What GameLoader does at start: the shipped tables, then the saved progress.</summary>
    internal static void Boot()
    {
        CoreDataLoader.LoadContentFromAsset();
        CoreDataLoader.ClearAllLoadedPointer();
        CoreDataLoader.LoadAllData();
    }

    /// <summary>A new start of the program on the same data folder: the tables a process starts without are empty again.</summary>
    internal static void Restart(string dataPath)
    {
        Host.Fresh(dataPath);
        CoreData.AllLevel.Clear();
        GamePartData.UserParts.Clear();
        GamePartData.NewParts.Clear();
        CurrencyManager.ClearAllCurrency();
        Boot();
    }

    [Fact]
    public void LoadingTheAssetsFillsTheShopTables()
    {
        Host.Fresh();
        CoreDataShop.AllParts.Clear();
        CoreDataShop.AllEquipComplect.Clear();
        CoreDataShop.AllTrophyTask.Clear();
        CoreDataShop.AllTrophies.Clear();
        CoreDataShop.AllLevelsInfo.Clear();

        CoreDataLoader.LoadContentFromAsset();

        Assert.True(CoreDataLoader.AllAssetWasLoaded);
        Assert.Equal(59, CoreDataShop.AllParts.Count);
        Assert.Equal(100, CoreDataShop.AllParts[CoreDataShop.PartType.box_base].CurrencyPrices[0].Money);
        Assert.Equal(50, CoreDataShop.AllEquipComplect.Count);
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
        CoreData.CarConstructor.DailyRoverZoneIsClear = true;

        CoreDataLoader.LoadDailyMission(mission);

        Assert.False(CoreData.CarConstructor.DailyRoverZoneIsClear);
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
        var level = new LevelData(3, true, false) { RecordMileage = 1234.5f, RecordFlightTime = 17.25f, CountOfTry = 7, WasComplete = true };
        CoreData.AllLevel[3] = level;
        CoreDataSaver.SaveLevelByID(3);
        CoreData.MainData.TotalRaceCount = 12;
        CoreData.MainData.CountOfStartingGame = 4;
        CoreDataShop.PartType part = CoreDataShop.PartType.turbine;
        GamePartData.UserParts[part] = 2;
        CoreDataSaver.SavePart(part, 2);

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
        CoreDataSaver.SavePart(CoreDataShop.PartType.turbine, 1);

        // Edited outside the game: a better record and more turbines, without the check value.
        string[] record = PlayerPrefsX.GetStringArray("Level_3");
        record[1] = "3=9999";
        PlayerPrefsX.SetStringArray("Level_3", record);
        PlayerPrefs.SetInt("Part_" + (int)CoreDataShop.PartType.turbine, 50);

        Restart(data);

        Assert.False(CoreData.AllLevel.ContainsKey(3));
        Assert.False(PlayerPrefs.HasKey("Level_3"));
        Assert.Equal(0, GamePartData.UserParts[CoreDataShop.PartType.turbine]);
        Assert.False(PlayerPrefs.HasKey("Part_" + (int)CoreDataShop.PartType.turbine));
    }

    private static JObject ShippedConfig()
    {
        return JObject.Parse(File.ReadAllText(Path.Combine(EngineHost.ResourcesPath, "..", "Config", "game_config.json")));
    }

    private static int BoxPrice()
    {
        return CoreDataShop.AllParts[CoreDataShop.PartType.box_base].CurrencyPrices[0].Money;
    }

    /// <summary>GameLoader's download of the config from the server stand-in; returns what LoadingCompleted said.</summary>
    private static bool? DownloadConfig()
    {
        bool? applied = null;
        System.Action<bool> done = ok => applied = ok;
        CoreDataConfigLoader.LoadingCompleted += done;
        try
        {
            CoreDataConfigLoader.SetConfigNotLoaded();
            CoreDataConfigLoader.LoadParametrs();
            Host.RunUntil(() => applied != null, 500);
        }
        finally
        {
            CoreDataConfigLoader.LoadingCompleted -= done;
        }
        return applied;
    }

    [Fact]
    public void ServedConfigChangesPricesAndTheSameHashIsNotAppliedTwice()
    {
        Host.Fresh();
        Boot();
        CoreData.gameState = CoreData.GameState.mainMenu;
        JObject earlier = ShippedConfig();
        earlier["hash"] = "an earlier config";
        earlier["parts"][0]["buy_prices"][0]["count"] = 999;
        Assert.True(CoreDataConfigLoader.StartParsingConfig(earlier.ToString()));
        Assert.Equal(999, BoxPrice());

        Assert.True(DownloadConfig());
        Assert.Equal(100, BoxPrice());
        Assert.True(CoreDataConfigLoader.ConfigWasLoaded);

        CoreDataShop.AllParts[CoreDataShop.PartType.box_base].CurrencyPrices = new List<CurrencyItem> { new CurrencyItem(999, CurrencyType.COINS) };
        Assert.False(DownloadConfig());
        Assert.Equal(999, BoxPrice());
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
        bad["parts"][0]["buy_prices"][0]["count"] = 999;
        JToken token = bad.SelectToken(path);
        if (replacement == null)
            token.Parent.Remove();
        else
            token.Replace(replacement);

        Assert.False(CoreDataConfigLoader.StartParsingConfig(bad.ToString(), true));

        Assert.Equal(100, BoxPrice());
        Assert.NotEqual("a bad config", PlayerPrefs.GetString("OldConfHash"));
        Assert.False(PlayerPrefs.HasKey("torralioJsonParam"));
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
        GlobalTimeCounter.AddNewAlarm("TestAlarm", 3f);
        GlobalTimeCounter.AddTimer(new GlobalTimeCounter.Timer("TestTimer").SetParameters(GlobalTimeCounter.TimerType.LocalTime, 3f));
        EngineHost.SendApplicationQuit();

        Host.Fresh(data);
        GlobalTimeCounter.ClearAllAlarms();
        GlobalTimeCounter.DeleteTimerById("TestTimer");
        StartTimeCounter();

        GlobalTimeCounter.Timer timer = GlobalTimeCounter.GetOrCreateTimer("TestTimer");
        Assert.True(GlobalTimeCounter.AlarmIsActive("TestAlarm"));
        Assert.InRange(GlobalTimeCounter.GetLeftTime("TestAlarm"), 0.5f, 3f);
        Assert.True(timer.IsActive);
        Assert.InRange(timer.Remaining, 0.5f, 3f);
        bool fired = false;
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
        Assert.True(Host.RunUntil(() => !timer.IsActive, 50));
        Assert.True(timer.IsComplete);
    }

    [Fact]
    public void NetworkTimeIsTakenFromTheServer()
    {
        Host.Fresh();
        NTP prefab = EngineHost.NewPrefab("NTP").AddComponent<NTP>();
        FirstScene.Set(prefab, "ntpServer", "127.0.0.1");
        FirstScene.Set(prefab, "ntpPort", Host.NtpPort);
        Object.Instantiate(prefab.gameObject);

        NTP.RequestDate();

        Assert.True(Host.RunUntil(() => NTP.IsOk, 500));
        Assert.InRange((NTP.Instance.DateNow - System.DateTime.UtcNow).TotalSeconds, -5, 5);
    }
}
