/*
 * Xunit tests that drive the game's menu, dev panels, tween data and finish-line pop-ups through a
 * hosted engine loop, advanced explicitly with EngineHost.Step, RunFrames and RunUntil. Each test
 * resets shared state with Host.Fresh or a scene builder, then builds its objects under an
 * inactive root and wires their serialized fields through FirstScene.Set or SceneObjects. It
 * activates the root only after that, so start-up code finds its references in place. After
 * stepping frames and asserting, most tests deactivate what they built or undo global settings in
 * a finally block, because static singletons, PlayerPrefs and the language persist across tests in
 * the same host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RC;
using RC.UI;
using RC.Level;
using RC2;
using RC.Trigger;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class UiTests
{
    /// <summary>
    /// Creates a named GameObject and parents it under parent when one is given; null leaves it at
    /// the scene root. Returns the newly added component, and callers use its gameObject to hang
    /// further children.
    /// </summary>
    private static T Add<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }

    private static SimpleBtn Button(GameObject parent, string name)
    {
        // The tk2dUIItem goes on first and the SimpleBtn joins it on the same object, so Click can
        // later reach the item through GetComponent and simulate a tap.
        return Add<tk2dUIItem>(parent, name).gameObject.AddComponent<SimpleBtn>();
    }

    /// <summary>
    /// Holds Escape for one stepped frame and releases it for another, so code polling the key
    /// during that frame sees one press, and consecutive calls arrive as separate presses rather
    /// than a held key.
    /// </summary>
    private static void Escape()
    {
        Input.SetKey(KeyCode.Escape, true);
        EngineHost.Step();
        Input.SetKey(KeyCode.Escape, false);
        EngineHost.Step();
    }

    /// <summary>The menu scene's navigation objects: pop-ups, pages, page controller, menu controller, start-up queue.</summary>
    private static GameObject BuildMenu()
    {
        // The root stays inactive while children are added and fields are set, so no menu
        // component starts against half-wired references; SetActive(true) at the end starts them
        // all at once.
        var root = new GameObject("Menu");
        root.SetActive(false);

        var switcher = Add<SceneSwitcher>(root, "SceneSwitcher");
        // The scene switcher's fade sprites and progress bar each get their own child object, set
        // into the field of the same name.
        foreach (string field in new[] { "fadeSceneSlicedSprite", "fadeVinetteSceneSlicedSprite", "progressBar" })
            FirstScene.Set(switcher, field, Add<tk2dSlicedSprite>(switcher.gameObject, field));
        FirstScene.Set(switcher, "spaceship", Add<tk2dSprite>(switcher.gameObject, "spaceship"));
        FirstScene.Set(switcher, "fadeBoxCollider", Add<BoxCollider>(switcher.gameObject, "fadeBoxCollider"));

        var splashes = Add<SplashController>(root, "SplashController");
        var messageBox = Add<MessageBox>(splashes.gameObject, "MessageBox");
        FirstScene.Set(messageBox, "btnGetCoins", Button(messageBox.gameObject, "btnGetCoins"));
        FirstScene.Set(messageBox, "messageText", Add<tk2dTextMesh>(messageBox.gameObject, "messageText"));
        FirstScene.Set(messageBox, "btnText", Add<tk2dTextMesh>(messageBox.gameObject, "btnText"));
        // Each pop-up hangs under the controller and is also assigned to its public field, which
        // is how the tests reach it later through SplashController.Instance.
        splashes.splashMessageBox = messageBox;
        var help = Add<SplashHelp>(splashes.gameObject, "SplashHelp");
        foreach (string field in new[] { "btnFaq", "btnHelpshift", "btnClose" })
            FirstScene.Set(help, field, Button(help.gameObject, field));
        splashes.splashHelp = help;
        var levelUp = Add<SplashLevelUp>(splashes.gameObject, "SplashLevelUp");
        foreach (string field in new[] { "levelText", "infoText", "unlockedContentText" })
            FirstScene.Set(levelUp, field, Add<ShadowTextMesh>(levelUp.gameObject, field));
        splashes.splashLevelUp = levelUp;

        Ntp(root);
        var camera = Add<Camera>(root, "MainMenuCamera").gameObject;
        camera.AddComponent<tk2dCamera>();
        // Pulled back along z so the camera sits in front of the pages; PageController moves it
        // between page positions.
        camera.transform.localPosition = new Vector3(0f, 0f, -10f);
        var pageController = Add<PageController>(root, "PageController");
        FirstScene.Set(pageController, "mainMenuCameraTransform", camera.transform);
        FirstScene.Set(pageController, "duration", 0.2f);

        var pages = Add<Pages>(root, "Pages");
        int x = 0;
        // One Page per public Page-typed field of Pages except PlayMenu, laid out along x in the
        // order GetFields returns them: the first at (0,0), the next at (1,0), and so on. Each
        // page is written back into its field on the Pages component.
        foreach (var field in typeof(Pages).GetFields().Where(f => f.FieldType == typeof(Page) && f.Name != "PlayMenu"))
        {
            Page page = Add<Page>(pages.gameObject, field.Name);
            FirstScene.Set(page, "pagePosition", new Vector2(x++, 0f));
            field.SetValue(pages, page);
        }

        var menu = Add<MainMenuController>(root, "MainMenuController");
        FirstScene.Set(menu, "devButton", Button(menu.gameObject, "devButton"));
        FirstScene.Set(menu, "versionText", Add<tk2dTextMesh>(menu.gameObject, "versionText"));
        // Added last; the startup-queue test shows it runs the initializations queued before it
        // starts.
        Add<SequenceInitializer>(root, "SequenceInitializer");

        root.SetActive(true);
        return root;
    }

    /// <summary>The time service the start scene leaves behind for the menu.</summary>
    private static void Ntp(GameObject root)
    {
        // Sets the time service's server and port fields, with the port taken from Host.NtpPort;
        // both the menu and the planets page create it.
        var ntp = Add<NTP>(root, "NTP");
        FirstScene.Set(ntp, "ntpServer", "127.0.0.1");
        FirstScene.Set(ntp, "ntpPort", Host.NtpPort);
    }

    /// <summary>
    /// Loads the content asset first and then all game data; tests that read level tables or
    /// translated text call this after Host.Fresh.
    /// </summary>
    private static void LoadGameData()
    {
        CoreDataLoader.LoadContentFromAsset();
        CoreDataLoader.LoadAllData();
    }

    /// <summary>
    /// A message stored in the static MessageBox.Message before the menu exists must be the top
    /// pop-up after start-up, and once it is closed, assigning a new message must show the same box
    /// again at once.
    /// </summary>
    [Fact]
    public void MenuStartShowsTheStoredMessageFirstAndANewMessageAtOnce()
    {
        Host.Fresh();
        LoadGameData();
        MessageBox.Message = "stored before the menu";

        GameObject menu = BuildMenu();
        // Two frames give the menu components time to start and the startup queue to run.
        EngineHost.RunFrames(2);

        SplashBase top = SplashController.Instance.GetTopSplash();
        Assert.Same(SplashController.Instance.splashMessageBox, top);
        Assert.Equal("stored before the menu", top.transform.Find("messageText").GetComponent<tk2dTextMesh>().text);

        // No frame is stepped between the close and the new message, so the box reappearing with
        // the new text proves that the Message setter itself opens it.
        SplashController.Instance.CloseSplash();
        Assert.False(MessageBox.ShowOffer());
        MessageBox.Message = "new message";
        Assert.True(top.gameObject.activeSelf);
        Assert.Equal("new message", top.transform.Find("messageText").GetComponent<tk2dTextMesh>().text);
        // Deactivated so the menu's components stop updating in later tests that share the host.
        menu.SetActive(false);
    }

    /// <summary>
    /// Walks the back-button order: the top pop-up closes first, then the one beneath, then the
    /// previous page, and on the first page with an empty stack a quit is requested.
    /// </summary>
    [Fact]
    public void BackButtonClosesPopupsTopFirstThenGoesBackAPageThenQuits()
    {
        Host.Fresh();
        LoadGameData();
        GameObject menu = BuildMenu();
        EngineHost.RunFrames(2);
        // Pop-ups opened during start-up are closed and the page stack is reset, so the counts and
        // page state below start from a known base.
        PageController.ClearStack();
        PageController.SetFisrtPage(Pages.Instance.MainMenu);
        SplashController splashes = SplashController.Instance;
        while (splashes.HasOpenedSplases)
            splashes.CloseSplash();

        splashes.RegisterOpenedSplash(SplashController.SplashNames.SplashMessageBox);
        // With hidePrevious set, opening help hides the message box under it: two pop-ups are
        // registered and only help is visible.
        splashes.splashHelp.hidePrevious = true;
        splashes.RegisterOpenedSplash(SplashController.SplashNames.SplashHelp);
        Assert.Equal(2, splashes.CountOfOpenedSplases);
        Assert.False(splashes.splashMessageBox.gameObject.activeSelf);

        // The first Escape closes help and shows the message box again; the second closes it and
        // leaves no pop-ups.
        Escape();
        Assert.Same(splashes.splashMessageBox, splashes.GetTopSplash());
        Assert.False(splashes.splashHelp.gameObject.activeSelf);
        Assert.True(splashes.splashMessageBox.gameObject.activeSelf);
        Escape();
        Assert.False(splashes.HasOpenedSplases);
        Assert.False(splashes.splashMessageBox.gameObject.activeSelf);

        Page settings = Pages.Instance.Settings;
        // The second request comes while the first move is still running; the assertions expect
        // the page to settle on Settings, so that request does not take effect.
        PageController.MoveToPageFunc(settings);
        PageController.MoveToPageFunc(Pages.Instance.TrophyMenu);
        Assert.True(EngineHost.RunUntil(() => PageController.IsComplate, 50));
        Assert.Equal(Pages.Id.Settings, PageController.CurrentPage);
        // The page counts as complete before the camera arrives, so the camera's x is awaited
        // separately, up to 50 frames.
        Assert.True(EngineHost.RunUntil(() => MenuCamera().position.x == settings.transform.position.x, 50));

        // With no pop-ups left, Escape goes back a page to MainMenu, empties the stack and does
        // not quit yet.
        Escape();
        Assert.True(EngineHost.RunUntil(() => PageController.IsComplate, 50));
        Assert.Equal(Pages.Id.MainMenu, PageController.CurrentPage);
        Assert.True(PageController.PageStackIsClean());
        Assert.False(EngineHost.QuitRequested);

        // Escape on the first page with a clean stack is what sets QuitRequested.
        Escape();
        Assert.True(EngineHost.QuitRequested);
        menu.SetActive(false);
    }

    private static Transform MenuCamera()
    {
        // Looks the camera up by the name BuildMenu gave it.
        return GameObject.Find("MainMenuCamera").transform;
    }

    /// <summary>
    /// Queued initializations run in priority order, not insertion order, and the run stops at the
    /// first one that throws.
    /// </summary>
    [Fact]
    public void StartupQueueRunsByPriorityAndStopsAtTheFirstFault()
    {
        Host.Fresh();
        // An earlier scene's initializer takes whatever was queued before this test.
        Add<SequenceInitializer>(null, "EarlierSequenceInitializer");
        // One step lets that earlier initializer start and drain the queue, so only the three
        // entries below are queued for the next one.
        EngineHost.Step();
        var ran = new List<string>();
        // Queued in the order last, first, second, so the result shows that priority rather than
        // insertion decides the order.
        SequenceInitializer.AddInitialization(SequenceInitializer.Priority.last, "late", () => ran.Add("late"));
        SequenceInitializer.AddInitialization(SequenceInitializer.Priority.first, "early", () => ran.Add("early"));
        SequenceInitializer.AddInitialization(SequenceInitializer.Priority.second, "faulty", () => { ran.Add("faulty"); throw new InvalidOperationException(); });
        // Added after queuing; one step runs it.
        Add<SequenceInitializer>(null, "SequenceInitializer");
        EngineHost.Step();

        // "late" is missing because the exception in "faulty" ends the run before the last
        // priority.
        Assert.Equal(new[] { "early", "faulty" }, ran);
    }

    /// <summary>
    /// The mesh is deactivated while the ShadowTextMesh is added and wired, so mainMesh and
    /// needToTranslate = false are set before the text component's enable-time code runs.
    /// </summary>
    private static ShadowTextMesh Text(GameObject parent, string name)
    {
        var mesh = Add<tk2dTextMesh>(parent, name);
        mesh.gameObject.SetActive(false);
        var text = mesh.gameObject.AddComponent<ShadowTextMesh>();
        FirstScene.Set(text, "mainMesh", mesh);
        FirstScene.Set(text, "needToTranslate", false);
        mesh.gameObject.SetActive(true);
        return text;
    }

    /// <summary>
    /// The generator must make one planet card per Simple level in the shop table, in
    /// LevelPositionInMenu order, with lock state and unlock text matching the player's level and
    /// saved progress.
    /// </summary>
    [Fact]
    public void PlanetPlanesAreBuiltFromTheShopLevelTableInMenuOrder()
    {
        Host.Fresh();
        LoadGameData();
        var root = new GameObject("PlanetsPage");
        root.SetActive(false);
        Add<Camera>(root, "Camera").gameObject.AddComponent<tk2dCamera>();
        Ntp(root);
        Page page = Add<Page>(root, "Page");

        // The prefab is only a template that the generator copies; its background and icon share
        // one sprite collection that holds just the two definitions below.
        var plane = EngineHost.NewPrefab("PlanetsPlane").AddComponent<tk2dUIItem>().gameObject.AddComponent<PlanetsPlane>();
        var background = Add<tk2dSprite>(plane.gameObject, "background");
        background.Collection = Add<tk2dSpriteCollectionData>(plane.gameObject, "collection");
        background.Collection.spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "background_1" }, new tk2dSpriteDefinition { name = "planet_1" } };
        FirstScene.Set(plane, "backgroundSprite", background);
        var icon = Add<tk2dSprite>(plane.gameObject, "icon");
        icon.Collection = background.Collection;
        FirstScene.Set(plane, "iconSprite", icon);
        FirstScene.Set(plane, "openCloseAnimation", plane.gameObject.AddComponent<DOEOpeningClosing>());
        FirstScene.Set(plane, "lockedIconSprite", Add<tk2dSprite>(plane.gameObject, "locked"));
        FirstScene.Set(plane, "buttonLeaderboard", Button(plane.gameObject, "leaderboard"));
        foreach (string field in new[] { "infoText", "unlockedOnText", "unlockedLevelText" })
            FirstScene.Set(plane, field, Text(plane.gameObject, field));
        // Empty events, so invoking them reaches no listeners.
        FirstScene.Set(plane, "onUp", new UnityEngine.Events.UnityEvent());
        FirstScene.Set(plane, "onDown", new UnityEngine.Events.UnityEvent());

        var generator = Add<PlanetsPlaneGenerator>(root, "Generator");
        FirstScene.Set(generator, "scroll", Add<tk2dUIScrollableArea>(root, "Scroll"));
        FirstScene.Set(generator, "planePref", plane);
        // The content offset is a separate root object rather than a child of the page.
        FirstScene.Set(generator, "contentOffset", new GameObject("ContentOffset").transform);
        FirstScene.Set(generator, "page", page);
        // Planets the saved progress has already opened stay open whatever the player's level.
        var opened = new HashSet<int>(CoreData.AllLevel.Where(l => l.Value.UnlockedByUserLevel || l.Value.Purchased).Select(l => l.Key));
        root.SetActive(true);
        // Starting the camera's arrival at the page is what the test relies on to trigger the card
        // build; 50 frames give it time to finish.
        page.CameraComesToPageStart();
        EngineHost.RunFrames(50);

        // The expected list is computed independently from the shop table: Simple levels only,
        // sorted by menu position.
        List<LevelInfo> simple = CoreDataShop.AllLevelsInfo.Values.Where(l => l.LevelType == RC.Level.Level.LevelType.Simple)
            .OrderBy(l => l.LevelPositionInMenu).ToList();
        Assert.NotEmpty(simple);
        // Same names in the same order as the generator's own level list.
        Assert.Equal(simple.Select(l => l.LevelName), generator.GetLevelInfo().Select(l => l.LevelName));
        PlanetsPlane[] planes = UnityEngine.Object.FindObjectsOfType<PlanetsPlane>();
        Assert.Equal(simple.Count, planes.Length);
        foreach (LevelInfo level in simple)
        {
            // Cards are matched by name to their level; Single fails if a card is missing or
            // duplicated.
            PlanetsPlane card = planes.Single(p => p.name == level.LevelName.ToString());
            // Locked means the required player level is above the current one and saved progress
            // has not opened the planet. Example: a level needing 5 with the player at 3 and not
            // opened is locked, its lock icon is active and its unlock text ends in " 5".
            bool locked = level.UserLevelUnlocked > ExperienceManager.Level && !opened.Contains((int)level.LevelName);
            Assert.Equal(locked, card.transform.Find("locked").gameObject.activeSelf);
            if (locked)
                Assert.EndsWith(" " + level.UserLevelUnlocked, card.transform.Find("unlockedLevelText").GetComponent<ShadowTextMesh>().text);
        }
        // Cards and root are deactivated so they stop updating in later tests.
        foreach (PlanetsPlane card in planes)
            card.gameObject.SetActive(false);
        root.SetActive(false);
    }

    /// <summary>A dev panel (a plain serialized object inside the dev menu) with its buttons; the panel's OnEnable wires them.</summary>
    internal static Dictionary<string, SimpleBtn> DevPanel(object panel, params string[] buttons)
    {
        // Makes one host object named after the panel's type and one button per name. Each button
        // is stored both in the returned dictionary and in the panel field of the same name, so a
        // repeated name keeps only its last button. The caller must run the panel's OnEnable
        // afterwards for the wiring to happen.
        var go = new GameObject(panel.GetType().Name);
        var result = new Dictionary<string, SimpleBtn>();
        foreach (string field in buttons)
        {
            result[field] = Button(go, field);
            FirstScene.Set(panel, field, result[field]);
        }
        return result;
    }

    private static void Click(SimpleBtn button)
    {
        // Works only on buttons made by Button, whose tk2dUIItem shares the object.
        button.GetComponent<tk2dUIItem>().SimulateClick();
    }

    /// <summary>
    /// The dev setter's plus and minus add and subtract the typed number for the spin counter, and
    /// the result is saved to PlayerPrefs.
    /// </summary>
    [Fact]
    public void DevSetterSpinPlusAndMinusAddLikeTheOtherTypes()
    {
        Host.Fresh();
        // Setter is looked up by name in the assembly holding SplashDevMenu and created with its
        // non-public constructor allowed; OnEnable is then invoked by reflection.
        object setter = Activator.CreateInstance(typeof(SplashDevMenu).Assembly.GetType("RC.UI.Setter"), true);
        var b = DevPanel(setter, "btn_0", "btn_1", "btn_2", "btn_3", "btn_4", "btn_5", "btn_6", "btn_7", "btn_8", "btn_9",
            "btn_del", "btn_minus", "btn_set", "btn_plus", "btn_next");
        var valueText = Add<tk2dTextMesh>(null, "valueText");
        FirstScene.Set(setter, "valueText", valueText);
        setter.GetType().GetMethod("OnEnable").Invoke(setter, null);

        // Four presses of next select the spin counter, as shown by set writing
        // CoreData.SpinsAvailable.
        for (int i = 0; i < 4; i++)
            Click(b["btn_next"]);
        Click(b["btn_5"]);
        Assert.Equal("5\u00be", valueText.text);
        Click(b["btn_set"]);
        Assert.Equal(5, CoreData.SpinsAvailable);
        // The entry stays at 5 after set, so plus gives 5 + 5 = 10 and minus gives 10 − 5 = 5,
        // which is also what PlayerPrefs holds under "SpinsRemains".
        Click(b["btn_plus"]);
        Assert.Equal(10, CoreData.SpinsAvailable);
        Click(b["btn_minus"]);
        Assert.Equal(5, CoreData.SpinsAvailable);
        Assert.Equal(5, PlayerPrefs.GetInt("SpinsRemains"));
        // Del clears the entry, so set then writes 0.
        Click(b["btn_del"]);
        Click(b["btn_set"]);
        Assert.Equal(0, CoreData.SpinsAvailable);
    }

    /// <summary>
    /// The roulette's up and down buttons step through a fixed delay table, and apply stores now
    /// plus the chosen delay or clears it.
    /// </summary>
    [Fact]
    public void DevRouletteStepsMapToDelaysAndApplyKeepsTheNextSpinTime()
    {
        Host.Fresh();
        var roulette = new DevRoulette();
        var b = DevPanel(roulette, "nextSpinDownBtn", "nextSpinUpBtn", "applyBtn");
        var text = Add<tk2dTextMesh>(null, "nextSpinText");
        FirstScene.Set(roulette, "nextSpinText", text);
        roulette.OnEnable();
        try
        {
            // 60 down presses reach the bottom step from any start, shown as "off".
            for (int i = 0; i < 60; i++)
                Click(b["nextSpinDownBtn"]);
            Assert.Equal("off", text.text);
            var seconds = new List<float>();
            // Records the delay after each up press: one-minute steps from 60 to 300, then 600,
            // 1800 by the tenth press and 3600 by the eleventh. The top of 86400 is reached by
            // press 57 and held through press 60, so extra presses stop at the top.
            for (int i = 0; i < 60; i++)
            {
                Click(b["nextSpinUpBtn"]);
                seconds.Add(DevRoulette.NextSpinSeconds);
            }
            Assert.Equal(new[] { 60f, 120f, 180f, 240f, 300f, 600f }, seconds.Take(6));
            Assert.Equal(1800f, seconds[9]);
            Assert.Equal(3600f, seconds[10]);
            Assert.Equal(86400f, seconds[56]);
            Assert.Equal(86400f, seconds[59]);

            // Apply sets SpinsTimes to about now + 86400 s; the range is bracketed by the time
            // before the click and the time after it, with one second of slack on each side.
            DateTime before = DateTime.Now;
            Click(b["applyBtn"]);
            Assert.InRange(DevRoulette.SpinsTimes.Value, before.AddSeconds(86400 - 1), DateTime.Now.AddSeconds(86400 + 1));
            Assert.True(PlayerPrefs.HasKey("spinTimePlayerPrefsKey"));

            // Back down to "off", where apply clears the time to null and deletes the PlayerPrefs
            // key.
            for (int i = 0; i < 60; i++)
                Click(b["nextSpinDownBtn"]);
            Click(b["applyBtn"]);
            Assert.Null(DevRoulette.SpinsTimes);
            Assert.False(PlayerPrefs.HasKey("spinTimePlayerPrefsKey"));
        }
        finally
        {
            // In finally, so OnDisable runs even when an assertion fails.
            roulette.OnDisable();
        }
    }

    /// <summary>
    /// Tween creators loaded from float arrays must write back exactly the same floats, and a
    /// custom ease without a curve is written with a default curve.
    /// </summary>
    [Fact]
    public void DoeTweenSettingsReadBackAndWriteOutTheSameFloats()
    {
        // Data is a float array, so the ease is stored cast to float; both entries put the
        // duration first and the ease second.
        float custom = (float)DG.Tweening.Ease.INTERNAL_Custom;
        var list = new DOE.DOEListOfTweenCreators
        {
            serializableData = new[]
            {
                new DOE.DOEData { Type = DOE.DOETweenCreatorTypes.RandScale, Data = new[] { 0.4f, custom, 2f, 0f, 0f, 0f, 2f, 1f, 1f, 2f, 0f, 1.5f, 2.5f } },
                new DOE.DOEData { Type = DOE.DOETweenCreatorTypes.Fade, Data = new[] { 0.25f, (float)DG.Tweening.Ease.OutQuad, 0.5f } },
            },
        };
        // Builds one creator per serializableData entry, in order.
        list.LoadTweenCreators();

        // The RandScale entry becomes a DOERangScale with a 0.4 duration; because its ease is
        // custom, a two-key curve is read from the same array, with the first key's out tangent at
        // 2.
        Assert.IsType<DOE.DOERangScale>(list.creators[0]);
        Assert.Equal(0.4f, list.creators[0].Duration);
        Assert.Equal(2, list.creators[0].Curve.length);
        Assert.Equal(2f, list.creators[0].Curve[0].outTangent);
        Assert.Equal(DG.Tweening.Ease.OutQuad, list.creators[1].Ease);
        var writer = new DOE.DOEDataWriter();
        // The writer is reset before each creator, so every array is compared on its own against
        // its source data.
        for (int i = 0; i < list.creators.Length; i++)
        {
            writer.Reset();
            list.creators[i].Translate(writer);
            Assert.Equal(list.serializableData[i].Data, writer.ToArray());
        }

        // A custom ease with no curve is written as a straight line from (0,0) to (1,1).
        DOE.DOETweenCreator scale = DOE.DOETweenCreators.Make(DOE.DOETweenCreatorTypes.Scale);
        // A custom ease with Curve set to null makes Translate write its default curve.
        scale.Ease = DG.Tweening.Ease.INTERNAL_Custom;
        scale.Curve = null;
        writer.Reset();
        scale.Translate(writer);
        Assert.Equal(new[] { 0f, custom, 2f, 0f, 0f, 1f, 1f, 1f, 1f, 1f, 1f, 0f }, writer.ToArray());
    }

    /// <summary>
    /// Playing the particle system runs every particle's scale tween from 1 to 3, and the Source
    /// manager reports playing until all of them finish.
    /// </summary>
    [Fact]
    public void DoeParticlePlayRunsItsTweensToTheEndUnderItsManager()
    {
        Host.Fresh();
        Add<SequenceInitializer>(null, "SequenceInitializer");
        var go = new GameObject("Particles");
        go.SetActive(false);
        var system = go.AddComponent<DOE.DOEParticleSystem>();
        // Three particles copied from the "Particle" prefab, each with one linear scale tween of
        // duration 0.2 to a target of 3.
        system.types.Add(new DOE.DOEParticleSystem.DOEParticle
        {
            CountOfParticles = 3,
            Prefabs = { Add<tk2dSprite>(go, "Particle") },
            serializableData = new[] { new DOE.DOEData { Type = DOE.DOETweenCreatorTypes.Scale, Data = new[] { 0.2f, (float)DG.Tweening.Ease.Linear, 3f } } },
        });
        go.SetActive(true);
        // One step after activation spawns the copies; the prefab is filtered out by name, leaving
        // exactly three at unit scale.
        EngineHost.Step();
        tk2dSprite[] particles = go.GetComponentsInChildren<tk2dSprite>().Where(p => p.name != "Particle").ToArray();
        Assert.Equal(3, particles.Length);
        Assert.All(particles, p => Assert.Equal(Vector3.one, p.transform.localScale));

        var manager = Add<DOEFade>(null, "Manager");
        // The manager becomes the system's Source, so its IsPlaying tracks the particles' tweens
        // from the moment DOEPlay is called.
        system.Source = manager;
        system.DOEPlay();
        Assert.True(manager.IsPlaying);
        EngineHost.RunFrames(5);
        // Five frames in, every particle must be strictly between start and end scale, which shows
        // the tween is running and not snapped.
        Assert.All(particles, p => Assert.InRange(p.transform.localScale.x, 1.1f, 2.9f));
        // Up to 30 frames for the manager to stop, after which every particle sits exactly at the
        // end scale.
        Assert.True(EngineHost.RunUntil(() => !manager.IsPlaying, 30));
        Assert.All(particles, p => Assert.Equal(new Vector3(3f, 3f, 3f), p.transform.localScale));
    }

    // ---------------------------------------------------------------- settings pop-ups: language and statistics

    /// <summary>The settings page of the menu scene with the pop-ups it opens (hidden until opened) and a translated label.</summary>
    private static Settings SettingsPage()
    {
        // Both pop-ups start hidden and open only through the settings buttons; the label
        // translates the Statistics_Races_started key.
        var root = new GameObject("Menu");
        root.SetActive(false);
        Add<Camera>(root, "MainMenuCamera").gameObject.AddComponent<tk2dCamera>();
        var splashes = Add<SplashController>(root, "SplashController");
        splashes.splashSwitchLanguage = SceneObjects.Make<SplashSwitchLanguage>(splashes.gameObject, "SplashSwitchLanguage");
        splashes.splashStatistics = SceneObjects.Make<SplashStatistics>(splashes.gameObject, "SplashStatistics");
        splashes.splashSwitchLanguage.gameObject.SetActive(false);
        splashes.splashStatistics.gameObject.SetActive(false);

        var settings = SceneObjects.Make<Settings>(root, "Settings");
        FirstScene.Set(settings, "page", Add<Page>(root, "SettingsPage"));
        FirstScene.Set(settings, "soundMusicButton", SceneObjects.Make<BtnOnOff>(settings.gameObject, "soundMusicButton"));
        FirstScene.Set(settings, "soundEffectButton", SceneObjects.Make<BtnOnOff>(settings.gameObject, "soundEffectButton"));
        ShadowTextMesh label = SceneObjects.Make<ShadowTextMesh>(settings.gameObject, "label");
        label.needToTranslate = true;
        label.keyValue = TextPresets.Statistics_Races_started;
        root.SetActive(true);
        settings.gameObject.SetActive(true);    // the page system shows the page its Awake hid
        return settings;
    }

    [Fact]
    public void LanguageButtonListsTheLanguagesAndATapSwitchesThemAndIsKeptAtTheNextStart()
    {
        Host.Fresh();
        // The data path is captured before the switch, so Host.Fresh(data) can later restart on
        // the same saved data, while Host.Fresh() starts without it.
        string data = EngineHost.DataPath;
        Settings settings = SettingsPage();
        ShadowTextMesh label = settings.transform.Find("label").GetComponent<ShadowTextMesh>();
        Assert.Equal("Races started", label.text);

        Click(SceneObjects.Field<SimpleBtn>(settings, "languageButton"));
        SplashSwitchLanguage popup = SplashController.Instance.splashSwitchLanguage;
        Assert.True(popup.gameObject.activeSelf);
        SimpleBtn[] languages = popup.GetComponentsInChildren<SimpleBtn>();
        // The four expected labels, in this order.
        Assert.Equal(new[] { "English", "\u2460简体中文", "\u2460한국어", "\u2460日本語" },
            languages.Select(b => SceneObjects.Field<ShadowTextMesh>(b, "btnText").text));
        try
        {
            // The third button selects Korean; the pop-up closes and the label now shows the
            // expected retranslated text.
            Click(languages[2]);
            Assert.Equal(LanguageCode.KO, Language.CurrentLanguage());
            Assert.False(popup.gameObject.activeSelf);
            Assert.Equal("\u2460" + TextPresets.Statistics_Races_started, label.text);

            // A fresh start without the saved data falls back to English; restarting with it
            // restores Korean.
            Host.Fresh();
            Assert.Equal(LanguageCode.EN, Language.CurrentLanguage());
            Host.Fresh(data);
            Assert.Equal(LanguageCode.KO, Language.CurrentLanguage());
        }
        finally
        {
            // Restored in finally so later tests start in English.
            Language.SwitchLanguage(LanguageCode.EN);
        }
    }

    /// <summary>
    /// Two more races played from the garage must appear in the statistics pop-up opened from the
    /// menu's settings page.
    /// </summary>
    [Fact]
    public void StatsButtonShowsTheCountersAfterTwoRaces()
    {
        // The game scene of a player past the tutorial (two races already counted).
        GarageTests.Garage garage = GarageTests.Build();
        LoadGameData();
        // Each race presses play, expects the running state after 3 frames, forces finish for 2
        // frames, then returns to car building for 2 frames.
        for (int race = 0; race < 2; race++)
        {
            Click(SceneObjects.Field<SimpleBtn>(garage.Controller, "BtnPlay"));
            EngineHost.RunFrames(3);
            Assert.Equal(CoreData.GameState.gameRuning, CoreData.gameState);
            CoreData.gameState = CoreData.GameState.finish;
            EngineHost.RunFrames(2);
            CoreData.gameState = CoreData.GameState.carBuild;
            EngineHost.RunFrames(2);
        }
        // Back in the menu scene, which replaces the game scene.
        UnityEngine.Object.Destroy(garage.Root);
        // Destroy takes effect at the end of a frame, so one step clears the game scene before the
        // menu page is built.
        EngineHost.Step();
        Settings settings = SettingsPage();
        Click(SceneObjects.Field<SimpleBtn>(settings, "statsButton"));

        SplashStatistics popup = SplashController.Instance.splashStatistics;
        Assert.True(popup.gameObject.activeSelf);
        // The two races counted before plus the two played here give 4.
        Assert.Equal("Races started: 4", SceneObjects.Field<ShadowTextMesh>(popup, "racesStartedText").text);
        // The level record keeps the first finish (saved when the next race starts); the level-end screen,
        // which saves the last one, is not in this scene.
        Assert.Equal("Races completed: 1", SceneObjects.Field<ShadowTextMesh>(popup, "racesCompletedText").text);
        Assert.Equal("Different rovers built: 1", SceneObjects.Field<ShadowTextMesh>(popup, "differentRoversBuiltText").text);
        Assert.Equal("Total air time: 00s", SceneObjects.Field<ShadowTextMesh>(popup, "totalAirtimeText").text);
    }

    /// <summary>
    /// A normal run on the way to the finish line, with the trophy service and the pop-ups the finish opens; no
    /// level table, so only a test raises the player's level. Call TrophyTests.stop with the manager when done.
    /// </summary>
    private static TrophyActivityManager RaceToTheFinish(out SplashController splashes, out FinishFlag flag)
    {
        // The trophy service is started first; both tests stop it with TrophyTests.stop in their
        // finally block.
        TrophyActivityManager manager = TrophyTests.start();
        ExperienceManager.LevelsDestinations = null;
        CoreData.gameMode = CoreData.GameModes.Normal;
        // The level's mileage of 400 is what the trophy test later expects as the record.
        CoreData.CurrentLevel = new LevelParam { levelID = 19, mileage = 400f, RealTimePoint = new List<double> { 20.0, 41.5 } };
        // The running state is set before the finish flag is touched, so the trigger counts as a
        // normal finish.
        CoreData.gameState = CoreData.GameState.gameRuning;
        MetaScene.Camera();
        var root = new GameObject("SplashController");
        // The controller's pop-ups are assigned while it is inactive and started together when it
        // is activated.
        root.SetActive(false);
        splashes = root.AddComponent<SplashController>();
        splashes.splashLevelUp = MetaScene.Part<SplashLevelUp>(root, "splashLevelUp");
        splashes.trophyTskNotification = MetaScene.Part<TrophyTskNotification>(root, "trophyTskNotification");
        splashes.splashLevelEnded = SceneObjects.Make<SplashLevelEnded>(root, "splashLevelEnded");
        root.SetActive(true);
        var pointer = SceneObjects.Make<PointerFinishAnimationController>("Pointer");
        var screen = SceneObjects.Field<tk2dSpriteAnimator>(pointer, "screenAppSpriteAnimator");
        // The pointer's screen animator gets a one-frame clip played once and a clip named
        // "ScreenPlayAnimation".
        SceneObjects.Field<tk2dSpriteAnimation>(screen, "library").clips = new[]
        {
            new tk2dSpriteAnimationClip { frames = new[] { new tk2dSpriteAnimationFrame() }, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once },
            new tk2dSpriteAnimationClip { name = "ScreenPlayAnimation" },
        };
        flag = new GameObject("Finish").AddComponent<FinishFlag>();
        FirstScene.Set(flag, "pointerFinishAnimationController", pointer);
        // The flag sits at x 800; one frame lets the scene start before the test triggers it.
        flag.transform.localPosition = new Vector3(800f, 0f, 0f);
        EngineHost.RunFrames(1);
        return manager;
    }

    /// <summary>Gives a pop-up content whose closing effect shrinks it to nothing over 0.2 s, wired as a scene wires it.</summary>
    internal static Transform ClosingEffect(SplashBase splash)
    {
        // The shrink is a DOEAnimation scaling the content over 0.2; autoPlay is off so it does
        // not run at start, and autoKill is off so it stays around until the close event starts
        // it.
        var content = Add<DOEOpeningClosing>(splash.gameObject, "content");
        var shrink = content.gameObject.AddComponent<DOEAnimation>();
        shrink.target = content.transform;
        shrink.animationType = DOTweenAnimationType.Scale;
        shrink.duration = 0.2f;
        shrink.autoPlay = false;
        shrink.autoKill = false;
        // A persistent call built with its non-public constructor targets the shrink's DOERestart.
        // It is appended to OnClose's persistent list, HasOnClose is set, and the content becomes
        // the pop-up's tweenManager.
        var call = (PersistentCall)Activator.CreateInstance(typeof(PersistentCall), true);
        FirstScene.Set(call, "m_Target", shrink);
        FirstScene.Set(call, "m_MethodName", "DOERestart");
        content.OnClose = new UnityEvent();
        ((List<PersistentCall>)MetaScene.Get(content.OnClose, "m_PersistentCalls")).Add(call);
        content.HasOnClose = true;
        FirstScene.Set(splash, "tweenManager", content);
        return content.transform;
    }

    /// <summary>
    /// One tap closes the level-up through its shrink effect, pays the level rewards once and
    /// leaves the level-end pop-up on top.
    /// </summary>
    [Fact]
    public void OneTapClosesTheLevelUpWithItsEffectPaysItOnceAndTheLevelEndFollows()
    {
        TrophyActivityManager manager = RaceToTheFinish(out SplashController splashes, out FinishFlag flag);
        try
        {
            SplashLevelUp levelUp = splashes.splashLevelUp;
            Transform content = ClosingEffect(levelUp);
            // Rewards indexed by level: index 0 is empty, index 1 pays 100 and index 2 pays 200
            // crystals; with the player at level 3 the expected payout is 100 + 200 = 300.
            ExperienceManager.RewardForLevel = new List<RC.Currency.CurrencyItem>
            {
                null, new RC.Currency.CurrencyItem(100, RC.Currency.CurrencyType.CRYSTALS), new RC.Currency.CurrencyItem(200, RC.Currency.CurrencyType.CRYSTALS),
            };
            ExperienceManager.Level = 3;
            var crystals = RC.Currency.CurrencyManager.GetCurrency(RC.Currency.CurrencyType.CRYSTALS);
            int wallet = crystals.GetBalance();

            // Sending the message with no argument runs the flag's trigger handler as if the car
            // had crossed the line.
            flag.SendMessage("OnTriggerEnter2D");
            Assert.True(EngineHost.RunUntil(() => levelUp.gameObject.activeSelf, 100));
            SceneObjects.Field<tk2dUIItem>(levelUp, "menuUIItem").SimulateClick();

            // Right after the tap the pop-up is still shown, and five frames later the content has
            // only partly shrunk, so the close waits for its effect.
            Assert.True(levelUp.gameObject.activeSelf);
            EngineHost.RunFrames(5);
            Assert.InRange(content.localScale.x, 0.01f, 0.99f);
            Assert.True(levelUp.gameObject.activeSelf);
            Assert.True(EngineHost.RunUntil(() => !levelUp.gameObject.activeSelf, 30));
            Assert.Same(splashes.splashLevelEnded, splashes.GetTopSplash());
            // Thirty extra frames confirm the pop-up stays closed and the balance is still wallet
            // + 300, so the reward is not paid twice.
            EngineHost.RunFrames(30);
            Assert.False(levelUp.gameObject.activeSelf);
            Assert.Equal(wallet + 300, crystals.GetBalance());
        }
        finally
        {
            TrophyTests.stop(manager);
        }
    }

    /// <summary>
    /// A finish that earns a trophy shows its notice first; the level end appears only after the
    /// notice is closed.
    /// </summary>
    [Fact]
    public void RunEndedWithATrophyNoticeShowsTheLevelEndOnceTheNoticeIsClosed()
    {
        TrophyActivityManager manager = RaceToTheFinish(out SplashController splashes, out FinishFlag flag);
        try
        {
            // The speed is set before the finish so the run's trophy check sees it.
            CarBlackBox.speed = 55f;
            int coins = MetaScene.Coins;

            flag.SendMessage("OnTriggerEnter2D");
            Assert.True(EngineHost.RunUntil(() => splashes.trophyTskNotification.gameObject.activeSelf, 100));
            Assert.False(splashes.splashLevelEnded.gameObject.activeSelf);
            SceneObjects.Field<SimpleBtn>(splashes.trophyTskNotification, "btn_x").GetComponent<tk2dUIItem>().SimulateClick();

            Assert.True(EngineHost.RunUntil(() => splashes.splashLevelEnded.gameObject.activeSelf, 100));
            // The run pays 1000 coins, and the record mileage equals the 400 set by
            // RaceToTheFinish.
            Assert.Equal(coins + 1000, MetaScene.Coins);
            Assert.Equal(400, CoreData.CurrentLevel.recordMileage);
        }
        finally
        {
            TrophyTests.stop(manager);
        }
    }

    /// <summary>
    /// Refilling the page view with fewer pages than the remembered pointer resets the pointer to
    /// the first page and rebuilds the dots.
    /// </summary>
    [Fact]
    public void PagesRefilledWithFewerPagesOpenTheFirstPage()
    {
        Host.Fresh();
        CoreData.gameMode = CoreData.GameModes.Normal;
        CoreData.CurrentLevel = new LevelParam { levelID = 3 };
        MetaScene.Camera();
        var go = new GameObject("PageView");
        go.SetActive(false);
        go.AddComponent<TouchScript.Gestures.PanGesture>();
        go.AddComponent<TouchScript.Gestures.FlickGesture>();
        var view = go.AddComponent<PageViewController>();
        MetaScene.Fill(view);
        var pages = new List<Transform>();
        for (int i = 0; i < 3; i++)
            pages.Add(new GameObject("Page" + i).transform);
        // Three pages and a pointer entry mapping the current level 3 to page 2, which the cache
        // then reads back.
        view.SetPagesAreaContent(pages, new Dictionary<RC.Level.Level.LevelName, int> { { (RC.Level.Level.LevelName)3, 2 } });
        Assert.Equal(2, MetaScene.Get(view, "pagesAreaObjectsPointerCache"));

        // With one page, pointer 2 no longer fits, so the cache falls to 0 and only one dot is
        // left.
        view.UpdatePagesAreaContent(pages.Take(1).ToList());

        Assert.Equal(0, MetaScene.Get(view, "pagesAreaObjectsPointerCache"));
        Assert.Single((List<tk2dSprite>)MetaScene.Get(view, "pageDots"));
        go.SetActive(false);
    }
}
