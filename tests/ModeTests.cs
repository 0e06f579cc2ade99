using System;
using System.Linq;
using RC;
using RC.DataItem;
using UnityEngine;
using Xunit;

/// <summary>
/// Game modes and their boards: planets, moon challenges, the daily challenge, the Xmas and
/// Halloween events, the tournament.
/// </summary>
public class ModeTests
{
    private static void freshWithData()
    {
        Host.Fresh();
        CoreDataLoader.LoadContentFromAsset();
        CoreDataLoader.LoadAllData();
    }

    private static T prefab<T>() where T : Component
    {
        return EngineHost.NewPrefab(typeof(T).Name).AddComponent<T>();
    }

    [Fact]
    public void HalloweenResultSentToServerComesBackOnTheBoard()
    {
        freshWithData();
        HalloweenActivityManager.Init(prefab<HalloweenActivityManager>());
        HalloweenActivityManager.SendData(4321);
        Host.RunUntil(() => false, 50);

        bool loaded = false;
        Action onLoaded = () => loaded = true;
        HalloweenActivityManager.DataLoaded += onLoaded;
        try
        {
            HalloweenActivityManager.GetTournamentData();
            Assert.True(Host.RunUntil(() => loaded, 500));
        }
        finally
        {
            HalloweenActivityManager.DataLoaded -= onLoaded;
        }
        Assert.Contains(HalloweenActivityManager.Instance.HalloweenTournamentData.Leaders, l => l.Result == 4321);
    }

    [Fact]
    public void TournamentBoardFromServerFillsSocialDataAndItsSeedBuildsTheLevel()
    {
        freshWithData();
        SyncManager.Init(prefab<SyncManager>());
        CoreDataSocial.Tournament.tournamentData = new TournamentData();

        bool loaded = false;
        Action onLoaded = () => loaded = true;
        SyncManager.TournamentDataLoaded += onLoaded;
        try
        {
            SyncManager.GetTournamentData();
            Assert.True(Host.RunUntil(() => loaded, 500));
        }
        finally
        {
            SyncManager.TournamentDataLoaded -= onLoaded;
        }
        DateTime today = DateTime.UtcNow.Date;
        int seed = today.Year * 10000 + today.Month * 100 + today.Day;
        Assert.Equal(seed, CoreDataSocial.Tournament.tournamentData.Seed);
        Assert.True(GlobalTimeCounter.GetLeftTime(CoreDataSocial.Tournament.LeftTime) > 0);

        LevelConstructor.seed = 1235;
        CoreData.gameMode = CoreData.GameModes.Tournament;
        Assert.NotNull(CoreData.gameMode.LoadLevel());
        Assert.Equal(seed, LevelConstructor.seed);
    }
}
