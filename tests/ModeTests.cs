/*
 * Each test drives a game mode end to end. It starts a fresh host, loads content and saved data,
 * and builds the scene parts it needs. It then acts through the calls the UI makes and checks
 * CoreData, the social boards or the saved files. Shared helpers keep the setup in one place:
 * freshWithData and restart rebuild the data, build and fill make inactive components with child
 * parts through reflection, and repliesIn, loadTournament and reachScene run frames until
 * requests, board loads or scene changes finish. Each static event a test subscribes to is removed
 * again in a finally block, so a failed assertion leaves no handler behind.
 */
using System;
using System.Linq;
using System.Reflection;
using RC;
using RC.DataItem;
using RC.Level;
using UnityEngine;
using Xunit;

/// <summary>
/// Game modes and their boards: planets, moon challenges, the daily challenge, the Halloween
/// event and the events' end gift, the tournament. The Xmas event's tests are in XmasTests.
/// </summary>
public class ModeTests
{
    /// <summary>
    /// The host is reset first, then the asset content is read, then the level list is emptied
    /// before the saved data goes in; the menu scene parts are built last.
    /// </summary>
    internal static void freshWithData()
    {
        Host.Fresh();
        CoreDataLoader.LoadContentFromAsset();
        // A new process starts with no level data; the loaders add only what is saved.
        CoreData.AllLevel.Clear();
        CoreDataLoader.LoadAllData();
        menuScene();
    }

    /// <summary>The menu scene's camera and scene switcher.</summary>
    internal static void menuScene()
    {
        Camera camera = new GameObject("Camera").AddComponent<Camera>();
        // The MainCamera tag lets Camera.main find this camera.
        camera.gameObject.tag = "MainCamera";
        camera.gameObject.AddComponent<tk2dCamera>();
        // DontDestroyOnLoad keeps the camera when a test loads another scene, such as "Game".
        UnityEngine.Object.DontDestroyOnLoad(camera.gameObject);
        // build leaves the switcher inactive with its parts filled; activating it wakes it up.
        build<SceneSwitcher>().gameObject.SetActive(true);
    }

    /// <summary>A new start on the same data folder: the saved data is read again.</summary>
    private static void restart()
    {
        // Unlike freshWithData, the asset content is not read again and no menu scene is built;
        // only what the data folder holds comes back, so a check after restart shows what was
        // saved.
        Host.Fresh(EngineHost.DataPath);
        // A new process starts with no level data; the loaders add only what is saved.
        CoreData.AllLevel.Clear();
        CoreDataLoader.LoadAllData();
    }

    /// <summary>Runs frames until every request sent so far has its reply.</summary>
    internal static bool repliesIn()
    {
        // A post still active or in progress keeps the wait going; the call returns false if the
        // limit of 500 passes first, so callers assert on the result.
        return Host.RunUntil(() => UnityEngine.Object.FindObjectsOfType<WWWPost>()
            .All(p => p.State != WWWPost.PostState.active && p.State != WWWPost.PostState.inprogress), 500);
    }

    /// <summary>
    /// T is added to a new prefab object from the engine host, the form the managers' Init calls
    /// take.
    /// </summary>
    internal static T prefab<T>() where T : Component
    {
        return EngineHost.NewPrefab(typeof(T).Name).AddComponent<T>();
    }

    /// <summary>
    /// A component on an inactive object, its unset serialized parts (objects, transforms,
    /// components, and their own parts three levels down) filled with child objects the way the
    /// scene holds them; the caller activates it.
    /// </summary>
    internal static T build<T>() where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        fill(component);
        return component;
    }

    /// <summary>
    /// Walks the type and its bases up to MonoBehaviour and takes each declared instance field that
    /// is public or marked [SerializeField] and still null; fields that already hold a value are
    /// kept.
    /// </summary>
    private static void fill(Component component, int depth = 0)
    {
        for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(component) != null)
                    continue;
                // A tk2dUIItem goes on the component's own object, and one already there is
                // reused, so tests reach it with GetComponent<tk2dUIItem>() on that object.
                if (f.FieldType == typeof(tk2dUIItem))
                {
                    f.SetValue(component, component.GetComponent<tk2dUIItem>() ?? component.gameObject.AddComponent<tk2dUIItem>());
                    continue;
                }
                // A field typed tk2dBaseSprite gets a tk2dSprite; any field whose type is neither
                // GameObject nor a concrete Component is left unset.
                Type partType = f.FieldType == typeof(tk2dBaseSprite) ? typeof(tk2dSprite) : f.FieldType;
                bool part = typeof(Component).IsAssignableFrom(partType) && !partType.IsAbstract;
                if (f.FieldType != typeof(GameObject) && !part)
                    continue;
                // Each filled field gets its own child object, named after the field and parented
                // under the component.
                var child = new GameObject(f.Name);
                child.transform.parent = component.transform;
                if (f.FieldType == typeof(GameObject))
                {
                    f.SetValue(component, child);
                }
                else if (f.FieldType == typeof(Transform))
                {
                    // Every GameObject already has its Transform, so the child's own is used
                    // rather than added.
                    f.SetValue(component, child.transform);
                }
                else
                {
                    // AddComponent<T> is generic, so the closed method is made at run time for the
                    // field's type.
                    Component c = (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(partType).Invoke(child, null);
                    // Only the game assembly's components are filled further, and only while depth
                    // is below 3: the top component is depth 0, so parts down to depth 3 get
                    // filled and their own parts stay as they come.
                    if (depth < 3 && (c.GetType().Assembly == typeof(CoreData).Assembly))
                        fill(c, depth + 1);
                    f.SetValue(component, c);
                }
            }
        }
    }

    [Fact]
    public void HalloweenResultSentToServerComesBackOnTheBoard()
    {
        freshWithData();
        HalloweenActivityManager.Init(prefab<HalloweenActivityManager>());
        // 4321 is the result that must show up later among the board's leaders.
        HalloweenActivityManager.SendData(4321);
        Assert.True(repliesIn());

        bool loaded = false;
        Action onLoaded = () => loaded = true;
        // The handler is attached before the request so that no raise of the event is missed.
        HalloweenActivityManager.DataLoaded += onLoaded;
        try
        {
            HalloweenActivityManager.GetTournamentData();
            Assert.True(Host.RunUntil(() => loaded, 500));
        }
        finally
        {
            // The event is static; removing the handler keeps later loads from setting this test's
            // flag.
            HalloweenActivityManager.DataLoaded -= onLoaded;
        }
        Assert.Contains(HalloweenActivityManager.Instance.HalloweenTournamentData.Leaders, l => l.Result == 4321);
    }

    /// <summary>
    /// Requests the tournament board and waits for TournamentDataLoaded; a board that does not come
    /// within the limit fails the calling test.
    /// </summary>
    internal static void loadTournament()
    {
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
    }

    [Fact]
    public void TournamentBoardFromServerFillsSocialDataAndItsSeedBuildsTheLevel()
    {
        freshWithData();
        SyncManager.Init(prefab<SyncManager>());
        // A new TournamentData, so the seed checked below can only come from the server's board.
        CoreDataSocial.Tournament.tournamentData = new TournamentData();

        loadTournament();
        DateTime today = DateTime.UtcNow.Date;
        // The board's seed is today's UTC date as one number: year times 10000, plus month times
        // 100, plus day, giving eight digits in year, month, day order.
        int seed = today.Year * 10000 + today.Month * 100 + today.Day;
        Assert.Equal(seed, CoreDataSocial.Tournament.tournamentData.Seed);
        // A positive time left means the tournament is still running.
        Assert.True(GlobalTimeCounter.GetLeftTime(CoreDataSocial.Tournament.LeftTime) > 0);

        // Any seed other than today's, so the check after LoadLevel shows the level took the
        // board's seed.
        LevelConstructor.seed = 1235;
        CoreData.gameMode = CoreData.GameModes.Tournament;
        Assert.NotNull(CoreData.gameMode.LoadLevel());
        Assert.Equal(seed, LevelConstructor.seed);
    }

    [Fact]
    public void SignedInPlayerStartsTheTournamentRunFromItsMenu()
    {
        SyncTests.StartGame("G:1002,Tour Pilot");
        // The menu scene's own camera: the first scene's is gone with it.
        new GameObject("MainMenuCamera").AddComponent<Camera>().gameObject.AddComponent<tk2dCamera>();
        RC2.TournamentsLauncherMenu menu = build<RC2.TournamentsLauncherMenu>();
        menu.gameObject.SetActive(true);    // Awake hides the page and queues its start-up
        build<RC2.SequenceInitializer>().gameObject.SetActive(true);
        EngineHost.RunFrames(1);
        menu.gameObject.SetActive(true);    // the page system shows it
        Assert.True(Host.RunUntil(() => menu.Status == RC2.TournamentsLauncherMenu.TournamentsStatus.Available, 500));

        // playButton is private, so reflection reaches the button the page shows.
        var play = (RC.UI.SimpleBtn)typeof(RC2.TournamentsLauncherMenu).GetField("playButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);
        play.GetComponent<tk2dUIItem>().SimulateClick();

        Assert.True(Host.RunUntil(() => menu.Status == RC2.TournamentsLauncherMenu.TournamentsStatus.Play, 500));
        Assert.Same(CoreData.GameModes.Tournament, CoreData.gameMode);
        // Starting the run makes mission 8000, the tournament level, the current one.
        Assert.Equal(8000, CoreData.CurrentLevel.levelID);
    }

    internal static bool reachScene(string name)
    {
        // True once the active scene has the given name; false after a limit of 200.
        return Host.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == name, 200);
    }

    [Fact]
    public void PlanetUnlocksAtItsPlayerLevelAndATapOnTheCentredCardStartsIt()
    {
        freshWithData();
        // Picks the planet that opens at the lowest player level above the current one, so raising
        // the level to that value opens it; the tournament is left out. First throws if every
        // planet is already open.
        LevelInfo info = CoreDataShop.AllLevelsInfo.Values.Where(l => l.UserLevelUnlocked > ExperienceManager.Level && l.LevelName != RC.Level.Level.LevelName.Tournament)
            .OrderBy(l => l.UserLevelUnlocked).First();
        int id = (int)info.LevelName;
        RC2.NewMainMenuPlane plane = build<RC2.NewMainMenuPlane>();
        plane.gameObject.SetActive(true);

        // At the current player level the card stays closed.
        plane.SetContent(info);
        Assert.False(plane.isPanelAvalible);

        // Exactly the unlock level opens the card, asks for the unlock animation and marks the
        // level as unlocked in its data.
        ExperienceManager.Level = info.UserLevelUnlocked;
        plane.SetContent(info);
        Assert.True(plane.isPanelAvalible);
        Assert.True(plane.needAnimationUnlocking);
        Assert.True(CoreData.AllLevel[id].UnlockedByUserLevel);

        // The carousel selects the card it centres; a tap on the selected card opens it.
        plane.SetSelected(true);
        plane.GetComponent<tk2dUIItem>().SimulateClick();
        Assert.Same(CoreData.GameModes.Normal, CoreData.gameMode);
        Assert.Equal(id, CoreData.CurrentLevel.levelID);
        // The tap sets that planet as the current level in normal mode and loads the game scene.
        Assert.True(reachScene("Game"));

        // After the saved data is read back, the planet is still unlocked.
        restart();
        Assert.True(CoreData.AllLevel[id].UnlockedByUserLevel);
    }

    [Fact]
    public void MoonChallengeProvidedTierIsPlayedAndFinishedForAnAttempt()
    {
        freshWithData();
        GameModeChallenges moon = CoreData.GameModes.Moon;
        Assert.Equal(ChallengeData.ChallengeStatus.LOCKED, moon.ChallengeData.LevelsStatus[12]);
        // Providing tier 2 opens moon levels up to index 19; index 20, past that tier, stays
        // locked.
        RC2.ChallengeTierPlane.Provide(CoreData.GameModeId.Moon, 2);
        Assert.Equal(ChallengeData.ChallengeStatus.UNLOCKED, moon.ChallengeData.LevelsStatus[19]);
        Assert.Equal(ChallengeData.ChallengeStatus.LOCKED, moon.ChallengeData.LevelsStatus[20]);

        CoreData.gameMode = moon;
        // ChallengeId 13 is the level held at index 12, as the COMPLETED check after Finish shows.
        moon.ChallengeId = 13;
        CoreData.CurrentLevel = new RC.Level.LevelParam();
        int attempts = moon.Data.Attempts;
        // TryRunGame moves the state to startGame; LoadLevel then builds the moon level before
        // StartGame.
        moon.TryRunGame();
        Assert.Equal(CoreData.GameState.startGame, CoreData.gameState);
        Assert.NotNull(moon.LoadLevel());
        moon.StartGame();
        // Finish is called from the finish state, as at the end of a real run.
        CoreData.gameState = CoreData.GameState.finish;
        moon.Finish();

        Assert.Equal(attempts - 1, moon.Data.Attempts);
        Assert.Equal(ChallengeData.ChallengeStatus.COMPLETED, moon.ChallengeData.LevelsStatus[12]);
        // The COMPLETED status must come back from the saved data after restart.
        restart();
        Assert.Equal(ChallengeData.ChallengeStatus.COMPLETED, moon.ChallengeData.LevelsStatus[12]);
    }

    [Fact]
    public void DailyChallengeOfferStartsItAndTheFinishPaysAndLocksItUntilTomorrow()
    {
        freshWithData();
        // A fresh offer opens with its play button shown while the challenge is not yet locked.
        RC.UI.DailyChallengeOffer offer = build<RC.UI.DailyChallengeOffer>();
        offer.gameObject.SetActive(true);
        offer.OpenSplash();
        // btn_play is private, so reflection reaches it.
        var play = (RC.UI.SimpleBtn)typeof(RC.UI.DailyChallengeOffer).GetField("btn_play", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(offer);
        Assert.True(play.gameObject.activeSelf);

        play.GetComponent<tk2dUIItem>().SimulateClick();
        GameModeDailyChallenges daily = CoreData.GameModes.DailyChallenges;
        Assert.Same(daily, CoreData.gameMode);
        Assert.True(reachScene("Game"));

        // The balances are read before the finish so the rewards can be checked as differences.
        int crystals = RC.Currency.CurrencyManager.GetCurrency(RC.Currency.CurrencyType.CRYSTALS).GetBalance();
        int spins = CoreData.SpinsAvailable;
        int attempts = daily.Data.Attempts;
        CoreData.gameState = CoreData.GameState.finish;
        // Between them, Finish and SplashLevelEnded_Finish take one attempt, pay
        // REWARD_DAILY_CHALLENGE_CRYSTALS and REWARD_DAILY_CHALLENGE_SPIN, and start the challenge
        // timer.
        daily.Finish();
        daily.SplashLevelEnded_Finish();

        Assert.Equal(attempts - 1, daily.Data.Attempts);
        Assert.Equal(crystals + ChallengeData.REWARD_DAILY_CHALLENGE_CRYSTALS, RC.Currency.CurrencyManager.GetCurrency(RC.Currency.CurrencyType.CRYSTALS).GetBalance());
        Assert.Equal(spins + ChallengeData.REWARD_DAILY_CHALLENGE_SPIN, CoreData.SpinsAvailable);
        Assert.True(GameModeDailyChallenges.Timer.IsActive);

        // A second offer built while the timer runs hides its play button.
        offer = build<RC.UI.DailyChallengeOffer>();
        offer.gameObject.SetActive(true);
        offer.OpenSplash();
        play = (RC.UI.SimpleBtn)typeof(RC.UI.DailyChallengeOffer).GetField("btn_play", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(offer);
        Assert.False(play.gameObject.activeSelf);
    }

    [Fact]
    public void TournamentRunEndPutsTheDistanceOnTheBoardAndLogsTheFinish()
    {
        freshWithData();
        // Analytics is set up so that the run's end can be logged.
        RC.SDK.Analytics.InitAnalytics(prefab<RC.SDK.Analytics>());
        SyncManager.Init(prefab<SyncManager>());
        loadTournament();
        CoreData.gameMode = CoreData.GameModes.Tournament;
        // Mission 8000 is the tournament level.
        RC2.RC2Utill.SetCurrentLevelByMissionId(8000);
        CoreData.CurrentLevel.mileage = 777;
        // fuelEmpty is the state of a run that ran out of fuel; SplashLevelEnded_Failure handles
        // that end and sends the distance.
        CoreData.gameState = CoreData.GameState.fuelEmpty;

        CoreData.gameMode.SplashLevelEnded_Failure();
        Assert.True(repliesIn());

        // After the board is reloaded, the 777 metres show as the player's own result.
        loadTournament();
        Assert.Equal(777, CoreDataSocial.Tournament.tournamentData.Position_My.Result);
        // Going to the background keeps the records not yet sent in the data folder.
        EngineHost.SendApplicationPause(true);
        // Every file in the data folder is read, whichever one holds the saved records.
        string records = string.Join("\n", System.IO.Directory.GetFiles(EngineHost.DataPath).Select(System.IO.File.ReadAllText));
        // The logged finish carries the board's seed and the distance.
        Assert.Contains("\"seed_id\":" + CoreDataSocial.Tournament.tournamentData.Seed, records);
        Assert.Contains("\"mileage\":777", records);
    }

    [Fact]
    public void EventEndGiftTakesAllTokensAndTurnsThemOff()
    {
        freshWithData();
        // Tokens are turned on and given 30, so the gift has a balance to take.
        RC.Currency.Currency tokens = RC.Currency.CurrencyManager.GetCurrency(RC.Currency.CurrencyType.TOKENS);
        tokens.EnableCurrency();
        tokens.AddMoney(30);
        RC.UI.SplashGiveGift splash = build<RC.UI.SplashGiveGift>();
        splash.gameObject.SetActive(true);
        splash.OpenSplash();

        // btnTakeIt is private, so reflection reaches it.
        var take = (RC.UI.SimpleBtn)typeof(RC.UI.SplashGiveGift).GetField("btnTakeIt", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(splash);
        take.GetComponent<tk2dUIItem>().SimulateClick();

        // The tap empties the balance, turns the currency off and closes the splash.
        Assert.Equal(0, tokens.GetBalance());
        Assert.False(tokens.Enabled);
        Assert.False(splash.gameObject.activeSelf);
        // The currency is turned back on after the checks.
        tokens.EnableCurrency();
    }

    /// <summary>
    /// Builds a box as a level holds it and lets a rover collider touch it; the caller reads which
    /// reward parts are showing.
    /// </summary>
    private static HalloweenLoot pickHalloweenBox(BaseLoot.LootType box)
    {
        HalloweenLoot loot = build<HalloweenLoot>();
        // region, which build filled, is set back to null, and the bomb container starts hidden,
        // so a visible one afterwards can only come from this pick.
        FirstScene.Set(loot, "region", null);
        ((Transform)typeof(HalloweenLoot).GetField("bombContainer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loot)).gameObject.SetActive(false);
        loot.lootType = box;
        loot.gameObject.SetActive(true);
        // One frame lets the box start before it is touched.
        EngineHost.RunFrames(1);
        // The trigger message is sent directly, with a collider on a new object standing for the
        // rover touching the box.
        loot.SendMessage("OnTriggerEnter2D", new GameObject("rover").AddComponent<BoxCollider2D>());
        return loot;
    }

    [Fact]
    public void HalloweenBoxGivesPumpkinBombCoinsOrOutfitAndOnlyPumpkinsOutsideARace()
    {
        freshWithData();
        // A blank level, so its coin count comes from these picks alone.
        CoreData.CurrentLevel = new LevelParam();
        // Outside a race (state finish), the box shows the sprite id that the loop below counts as
        // a pumpkin.
        CoreData.gameState = CoreData.GameState.finish;
        FieldInfo iconField = typeof(BaseLoot).GetField("icon", BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.Equal(324, ((tk2dSprite)iconField.GetValue(pickHalloweenBox(BaseLoot.LootType.HalloweenBox1))).spriteId);

        // During a race, 40 picks alternating between the two box types must show at least three
        // of the four kinds of reward.
        CoreData.gameState = CoreData.GameState.gameRuning;
        var kinds = new System.Collections.Generic.HashSet<string>();
        int coinsShown = 0;
        for (int i = 0; i < 40; i++)
        {
            HalloweenLoot loot = pickHalloweenBox(i % 2 == 0 ? BaseLoot.LootType.HalloweenBox1 : BaseLoot.LootType.HalloweenBox2);
            var icon = (tk2dSprite)iconField.GetValue(loot);
            var coins = (tk2dTextMesh)typeof(BaseLoot).GetField("coinsCoutMesh", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loot);
            var bomb = (Transform)typeof(HalloweenLoot).GetField("bombContainer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(loot);
            // The reward is told apart by what the box shows: the bomb container, the coin count,
            // the pumpkin sprite, or else an outfit.
            if (bomb.gameObject.activeSelf)
                kinds.Add("bomb");
            else if (coins.gameObject.activeSelf)
            {
                kinds.Add("coins");
                // The coin text reads "+N"; the plus is trimmed before parsing, and the sum over
                // all picks must match the level's coins.
                coinsShown += int.Parse(coins.text.TrimStart('+'));
            }
            else if (icon.spriteId == 324)
                kinds.Add("pumpkin");
            else
            {
                // An outfit must be one of the Halloween items and must now count as purchased.
                Assert.Contains(icon.spriteId, CoreDataShop.HalloweenEquipment);
                Assert.True(CoreDataShop.EquipmentWasPurchased(icon.spriteId));
                kinds.Add("outfit");
            }
        }
        // If fewer than three kinds turn up, the message lists the ones seen.
        Assert.True(kinds.Count >= 3, string.Join(",", kinds));
        Assert.Equal(coinsShown, CoreData.CurrentLevel.Coin);
    }

    [Fact]
    public void PlanetRunEndIsRankedOnThePlanetBoardFromTheServer()
    {
        freshWithData();
        SyncManager.Init(prefab<SyncManager>());
        // Planet 2 is both the mission id and, cast to a level name, the board's key.
        const int planet = 2;
        CoreData.gameMode = CoreData.GameModes.Normal;
        RC2.RC2Utill.SetCurrentLevelByMissionId(planet);
        CoreData.CurrentLevel.mileage = 321;
        CoreData.gameState = CoreData.GameState.fuelEmpty;

        // The failure end sends the 321 metres to the planet board.
        CoreData.gameMode.SplashLevelEnded_Failure();
        Assert.True(repliesIn());

        int loaded = -1;
        // The handler records which planet's board arrived, and the wait is only for this
        // planet's.
        Action<int> onLoaded = id => loaded = id;
        SyncManager.PlanetLeaderboardDataLoaded += onLoaded;
        try
        {
            SyncManager.GetPlanetsBoardData(planet);
            Assert.True(Host.RunUntil(() => loaded == planet, 500));
        }
        finally
        {
            SyncManager.PlanetLeaderboardDataLoaded -= onLoaded;
        }
        // Boards are kept per planet, keyed by the level name cast from the id.
        LeaderboardData board = CoreDataSocial.PlanetsLeaderboard.AllPlanetsBoard[(RC.Level.Level.LevelName)planet];
        Assert.Equal(321, board.Position_My.Result);
    }

    [Fact]
    public void TournamentPaysExperienceOnlyForMetresBeyondTheRecordOfTheSameSeed()
    {
        freshWithData();
        // A known seed, whose record the runs below build up.
        CoreDataSocial.Tournament.tournamentData = new TournamentData { Seed = 4242 };
        CoreData.gameMode = CoreData.GameModes.Tournament;
        RC2.RC2Utill.SetCurrentLevelByMissionId(8000);
        CoreData.gameState = CoreData.GameState.finish;
        LevelInfo info = CoreDataShop.AllLevelsInfo[RC.Level.Level.LevelName.Tournament];
        // Experience per metre must be above zero, or the amounts paid could not be told apart.
        Assert.True(info.getExpByMeters(150) > 0);

        // Only metres past the best run for the seed pay: 500 pays for 500 from no record, 400 is
        // under 500 and pays for 0, and 650 pays for 650 - 500 = 150 and becomes the record.
        int[] runs = { 500, 400, 650 };
        int[] paidFor = { 500, 0, 150 };
        for (int i = 0; i < runs.Length; i++)
        {
            int before = ExperienceManager.ExperienceTotal;
            CoreData.CurrentLevel.mileage = runs[i];
            CoreData.gameMode.AddExperienceByLevel();
            Assert.Equal(info.getExpByMeters(paidFor[i]), ExperienceManager.ExperienceTotal - before);
        }
        Assert.Equal(650, CoreDataSocial.Tournament.OldRecord);
    }

    [Fact]
    public void MoonTiersOpenAsThePlayerReachesTheirLevel()
    {
        freshWithData();
        GameModeChallenges moon = CoreData.GameModes.Moon;
        CoreData.gameMode = moon;
        // The tier generator gets a frame to start before its content is drawn.
        RC2.ChallengeTierGenerator tiers = build<RC2.ChallengeTierGenerator>();
        tiers.gameObject.SetActive(true);
        EngineHost.RunFrames(1);
        tiers.UpdateContent();
        ChallengeData moonData = moon.ChallengeData;
        // Tier 3 needs a higher level than tier 2, so setting exactly tier2 can open tier 2 alone.
        int tier2 = GameModeChallenges.GetLevelToUnlockTier(2);
        Assert.True(GameModeChallenges.GetLevelToUnlockTier(3) > tier2);
        Assert.Equal(ChallengeData.ChallengeStatus.UNLOCKED, moonData.GetTierStatus(1));

        // One level short keeps tier 2 locked; the frames give the generator time to react to each
        // level change.
        ExperienceManager.Level = tier2 - 1;
        EngineHost.RunFrames(5);
        Assert.Equal(ChallengeData.ChallengeStatus.LOCKED, moonData.GetTierStatus(2));

        ExperienceManager.Level = tier2;
        EngineHost.RunFrames(5);
        Assert.Equal(ChallengeData.ChallengeStatus.UNLOCKED, moonData.GetTierStatus(2));
        Assert.Equal(ChallengeData.ChallengeStatus.LOCKED, moonData.GetTierStatus(3));
    }
}
