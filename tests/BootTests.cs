/*
 * Runs the game headless and checks its start-up path. One test checks that a player start loads
 * the config, reaches the Game scene and saves a count of starts to the data folder. Another
 * checks that only the GameLoaderController root outlives the MainLoader scene. Two more check
 * that a profile merge shows the lock screen and then sends the game back through the first scene.
 * Each test begins with Host.Fresh. Frame-driven waits go through Host.RunUntil with a frame
 * budget, and their result is asserted.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using RC;
using RC.Currency;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    /// <summary>The PlayerPrefs that a start saved in its data folder.</summary>
    internal static JObject Prefs(string dataPath)
    {
        // The file is read again on each call, so the result is whatever the last save wrote to
        // disk.
        return JObject.Parse(File.ReadAllText(Path.Combine(dataPath, "PlayerPrefs.json")));
    }

    private static int prefInt(string dataPath, string key)
    {
        // Each pref is an object keyed by its type. A missing key makes the indexer chain throw,
        // and the test fails.
        return (int)Prefs(dataPath)[key]["int"];
    }

    [Fact]
    public void StartLoadsConfigAndFirstSceneThenSecondStartKeepsProgress()
    {
        Host.Fresh();
        string data = Host.NewDataFolder();

        string first = Host.StartPlayer(data);
        Assert.Contains("player: config loaded True", first);
        Assert.Contains("player: reached scene Game", first);
        Assert.DoesNotContain("[Exception]", first);
        // Every start on the same folder adds one: 1 after the first start, 2 after the second.
        Assert.Equal(1, prefInt(data, "countOfStartingGame"));

        string second = Host.StartPlayer(data);
        Assert.Contains("player: reached scene Game", second);
        Assert.DoesNotContain("[Exception]", second);
        Assert.Equal(2, prefInt(data, "countOfStartingGame"));
    }

    internal static bool firstSceneLeft()
    {
        // True as soon as the active scene is any scene other than MainLoader.
        return SceneManager.GetActiveScene().name != "MainLoader";
    }

    [Fact]
    public void OnlyWhatAskedToBeKeptOutlivesTheFirstSceneAndTheNextScenesPopUpsServeIt()
    {
        Host.Fresh();
        List<GameObject> roots = FirstScene.Build("127.0.0.1", Host.NtpPort);
        Assert.True(Host.RunUntil(firstSceneLeft, 1000));

        // Where(root => root) keeps only live objects, because Unity's bool conversion is false
        // for destroyed ones. So exactly one root, GameLoaderController, must survive.
        Assert.Equal(new[] { "GameLoaderController" }, roots.Where(root => root).Select(root => root.name));
        Assert.True(Object.FindObjectOfType<GameLoader>());
        SplashController splashes = MetaScene.Splashes("splashMessageBox");
        Assert.Same(splashes, SplashController.Instance);
        CurrencyManager.SetMoney(0, CurrencyType.COINS);
        // With 0 coins, a 500-coin buy cannot succeed. The message box that reports this must be
        // the top splash of the kept SplashController.
        CurrencyManager.TryBuy(new CurrencyItem(500, CurrencyType.COINS), CurrencyManager.REASON_OF_CHANGE.buy_part, "part", s => { });
        Assert.Same(splashes.splashMessageBox, splashes.GetTopSplash());
    }

    /// <summary>Syncs this device's profile, then checks it again as a device that never synced: the server holds a newer one, so the game merges.</summary>
    private static void merge()
    {
        SyncManager.Instance.DevelopSyncForTesting();
        // The first sync must record an id within 200 frames. Setting the id back to 0 makes the
        // second check look like a device that never synced.
        Assert.True(Host.RunUntil(() => CoreDataSync.service_lastSyncID > 0, 200));
        CoreDataSync.service_lastSyncID = 0;
        SyncManager.Instance.DevelopSyncForTesting();
    }

    [Fact]
    public void AMergeInTheFirstSceneShowsItsLockScreen()
    {
        Host.Fresh();
        FirstScene.Build("127.0.0.1", Host.NtpPort);
        RC.UI.SplashLockScreen lockScreen = SplashController.Instance.splashLockScreen;
        var exceptions = new List<string>();
        Application.LogCallback onLog = (text, stack, type) =>
        {
            if (type == LogType.Exception)
                exceptions.Add(text);
        };
        Application.logMessageReceived += onLog;
        try
        {
            merge();
            Assert.True(Host.RunUntil(() => lockScreen && lockScreen.gameObject.activeSelf, 200));
        }
        finally
        {
            Application.logMessageReceived -= onLog;
        }

        Assert.Same(lockScreen, SplashController.Instance.GetTopSplash());
        Assert.Empty(exceptions);
    }

    [Fact]
    public void AfterAMergeTheFirstSceneIsBuiltAgainAndTheGameReachesItsNextScene()
    {
        Host.Fresh();
        FirstScene.Open("127.0.0.1", Host.NtpPort);
        Assert.True(Host.RunUntil(firstSceneLeft, 1000));

        merge();

        // The merge sends the game back to MainLoader; the next wait checks that it leaves it
        // again.
        Assert.True(Host.RunUntil(() => !firstSceneLeft(), 500));
        Assert.True(SplashController.Instance);
        Assert.True(Host.RunUntil(firstSceneLeft, 1000));
    }
}
