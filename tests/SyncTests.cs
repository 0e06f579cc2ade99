// Tests of the profile sync against the server stand-in, of the Game Center account switch, and of what a signed-in player sends.
using System.IO;
using RC;
using RC.Currency;
using RC.DataItem;
using RC.SDK;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SyncTests
{
    /// <summary>GameSystemInitializer's start of the sync manager.</summary>
    private static SyncManager StartSync()
    {
        SyncManager.Init(EngineHost.NewPrefab("SyncManager").AddComponent<SyncManager>());
        return SyncManager.Instance;
    }

    /// <summary>
    /// The player's start on a data folder past the first race's tutorial, signed in to Game Center as the given
    /// player ("id,name"; null: no sign-in setting); runs until the game leaves the first scene.
    /// </summary>
    internal static void StartGame(string player)
    {
        Host.Fresh();
        EngineHost.LocalPlayer = player;
        PlayerPrefs.SetInt("splashTutorial_2", 1);
        FirstScene.Build("127.0.0.1", Host.NtpPort);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name != "MainLoader", 1000));
    }

    [Theory]
    [InlineData("G:1001,Ann Pilot", "G:1001")]
    [InlineData(null, "")]
    public void SignedInPlayerSyncsAtTheStartAndAgainFromTheSynchronizeButton(string player, string syncedUser)
    {
        bool signedIn = player != null;
        int frames = signedIn ? 500 : 100;
        StartGame(player);
        Assert.Equal(signedIn, Host.RunUntil(() => CoreDataSync.service_lastSyncID > 0, frames));
        ulong first = CoreDataSync.service_lastSyncID;

        DataTests.SettingsPage.Open().Synchronize.GetComponent<tk2dUIItem>().SimulateClick();

        Assert.Equal(signedIn, Host.RunUntil(() => CoreDataSync.service_lastSyncID > first, frames));
        Assert.Equal(syncedUser, CoreDataSync.service_OldGCUserID);
    }

    [Fact]
    public void BigfootTrophyOfASignedInPlayerComesBackInTheTickerBar()
    {
        StartGame("G:1003,Bigfoot Hunter");
        // A run on Enceladus reaches 600 m, the task of the Bigfoot trophy.
        RC2.RC2Utill.SetCurrentLevelByMissionId((int)RC.Level.Level.LevelName.Enceladus);
        CoreData.gameState = CoreData.GameState.gameRuning;
        CarBlackBox.MileageChangeAction(600f);
        CoreData.gameState = CoreData.GameState.mainMenu;
        Assert.Equal(TrophyData.TrophyState.COMPLETE, CoreDataShop.AllTrophies[(int)CoreDataShop.TrophyIDs.Bigfoot].State);
        Assert.True(Host.RunUntil(() => Object.FindObjectOfType<WWWPost>() == null, 500));

        var bar = new GameObject("TickerBar");
        bar.SetActive(false);
        var text = new GameObject("Text").AddComponent<tk2dTextMesh>();
        FirstScene.Set(bar.AddComponent<TickerBar>(), "textMesh", text);
        bar.SetActive(true);

        Assert.True(Host.RunUntil(() => text.text.Contains("Bigfoot Hunter found Bigfoot"), 500));
    }

    [Fact]
    public void ProfileSyncedFromOneInstallComesBackMergedIntoAFreshOne()
    {
        Host.Fresh();
        string first = EngineHost.DataPath;
        DataTests.Boot();
        CoreData.AllLevel[3] = new LevelData(3, true, false) { RecordMileage = 800f, CountOfTry = 5 };
        CoreDataSaver.SaveLevelByID(3);
        CurrencyManager.SetMoney(5000, CurrencyType.COINS);
        StartSync().DevelopSyncForTesting();
        Assert.True(Host.RunUntil(() => CoreDataSync.service_lastSyncID > 0, 500));

        // The same device with the game installed again: its PlayerPrefs start empty.
        string second = Host.NewDataFolder();
        File.Copy(Path.Combine(first, "device_id.txt"), Path.Combine(second, "device_id.txt"));
        DataTests.Restart(second);
        CoreData.AllLevel[5] = new LevelData(5, true, false) { RecordMileage = 300f };
        CoreDataSaver.SaveLevelByID(5);
        Assert.False(CoreData.AllLevel.ContainsKey(3));
        StartSync().DevelopSyncForTesting();
        Assert.True(Host.RunUntil(() => CoreDataSync.service_lastSyncID > 0, 500));

        Assert.Equal(800f, CoreData.AllLevel[3].RecordMileage);
        Assert.Equal(5, CoreData.AllLevel[3].CountOfTry);
        Assert.Equal(300f, CoreData.AllLevel[5].RecordMileage);
        Assert.True(PlayerPrefs.HasKey("Level_3"));
        Assert.Equal(5000, CurrencyManager.GetCurrency(CurrencyType.COINS).Balance);
    }

    [Fact]
    public void GameCenterAccountChangeSavesTheOldProfileAndWipesTheDevice()
    {
        Host.Fresh();
        DataTests.Boot();
        CoreData.AllLevel[3] = new LevelData(3, true, false) { RecordMileage = 800f };
        CoreDataSaver.SaveLevelByID(3);
        PlayerPrefs.SetInt("GarageSlotState3", 1);
        PlayerPrefs.SetInt("splashTutorial_2", 1);
        CoreDataSync.service_OldGCUserID = "PlayerA";
        GameCenterSDK gameCenter = new GameObject("GameCenterSDK").AddComponent<GameCenterSDK>();
        FirstScene.Set(gameCenter, "gameCenterManager", EngineHost.NewPrefab("GameCenterManager").AddComponent<GameCenterManager>());
        gameCenter.Init();

        // Game Center stays signed out, so the sync that the game starts by itself leaves the profile alone.
        SyncManager sync = StartSync();
        SyncManager.StartForceSync();
        Host.RunUntil(() => false, 25);
        Assert.Equal("PlayerA", CoreDataSync.service_OldGCUserID);
        Assert.Equal(1, PlayerPrefs.GetInt("GarageSlotState3"));

        // The account seen now (none) differs from PlayerA's: PlayerA's profile is put aside and the device wiped.
        sync.DevelopSyncForTesting();
        Host.RunUntil(() => false, 25);

        Assert.Equal(new[] { "PlayerA" }, PlayerPrefsX.GetStringArray("AllGCUserID"));
        var saved = new SyncDataPacket(PlayerPrefs.GetString("GCUserDataBy_0"));
        Assert.Equal("PlayerA", saved.GCUserID);
        Assert.Equal(1, saved.GarageBuyed3);
        Assert.Equal(string.Empty, CoreDataSync.service_OldGCUserID);
        Assert.False(PlayerPrefs.HasKey("GarageSlotState3"));
        Assert.False(PlayerPrefs.HasKey("AllLevels"));
        Assert.False(CoreData.AllLevel.ContainsKey(3));
    }

    [Fact]
    public void AnAccountSwitchAtTheStartBootsTheNewPlayersFreshProfileAndSyncsIt()
    {
        StartGame("G:2001");
        Assert.True(Host.RunUntil(() => CoreDataSync.service_lastSyncID > 0, 500));
        PlayerPrefs.Save();
        string data = EngineHost.DataPath;

        string output = Host.StartPlayer(data, "G:2002");

        Assert.Contains("player: reached scene Game", output);
        var prefs = BootTests.Prefs(data);
        Assert.Equal("G:2002", (string)prefs["OldGCUserID"]["string"]);
        Assert.NotEqual(CoreDataSync.service_lastSyncID.ToString(), (string)prefs["lastSyncID"]["string"]);
    }
}
