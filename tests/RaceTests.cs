/*
 * These tests drive race-time game code one frame at a time and check what it leaves in the
 * current LevelParam, the CoreData statics and the wallet. Almost every test first calls Run or
 * Host.Fresh, so the level and game state that later components read are already in place. Each
 * test then builds only the GameObjects it needs, fills private references with FirstScene.Set
 * while the objects are inactive, switches them on and advances frames with EngineHost.RunFrames.
 * The state is static and shared between tests, so tests that leave objects running or statics
 * changed switch them off, unsubscribe or reset them at the end.
 */
using System;
using System.Collections.Generic;
using RC;
using RC.CarElement;
using RC.Level;
using RC.Trigger;
using RC.UI;
using UnityEngine;
using Xunit;
using static SceneObjects;

public class RaceTests
{
    /// <summary>A fresh run in normal mode, in the given state, with a long level (mission 19, which has no planet
    /// entry, so its bonus is the fallback one whatever planets are loaded).</summary>
    internal static LevelParam Run(CoreData.GameState state = CoreData.GameState.gameRuning)
    {
        Host.Fresh();
        CoreData.gameMode = CoreData.GameModes.Normal;
        CoreData.CurrentLevel = new LevelParam { levelID = 19, maxLevelLenght = 1000f };
        // Going through mainMenu first means the requested state is always entered from mainMenu,
        // not from whatever state the previous test left behind.
        CoreData.gameState = CoreData.GameState.mainMenu;
        CoreData.gameState = state;
        return CoreData.CurrentLevel;
    }

    /// <summary>A collision of the wheel collider (receiver) with a piece of ground, as the wheel gets it.</summary>
    private static Collision2D Touch(Collider2D wheel, string groundTag = "Untagged")
    {
        // The ground gets its own collider and tag so a test can choose the surface; the default
        // "Untagged" is plain ground.
        var ground = new GameObject("Ground").AddComponent<BoxCollider2D>();
        ground.tag = groundTag;
        // The ground is the collider and the wheel is the other collider, with zero relative
        // velocity and a single contact at the origin whose normal points up.
        return new Collision2D(ground, wheel, Vector2.zero, new ContactPoint2D(Vector2.zero, Vector2.up, ground, wheel));
    }

    private static CarBlackBox Cabin()
    {
        // The Rigidbody2D is added before CarBlackBox, so the body already exists when the black
        // box is attached.
        var cabin = new GameObject("Cabin");
        cabin.AddComponent<Rigidbody2D>();
        return cabin.AddComponent<CarBlackBox>();
    }

    [Fact]
    public void CabinMovesCountMileageOnlyForward()
    {
        LevelParam level = Run();
        CarBlackBox box = Cabin();

        // The asserts expect half of each coordinate: x = 100 gives 50 m of mileage and y = 6
        // gives an altitude of 3.
        box.transform.position = new Vector3(100f, 6f, 0f);
        EngineHost.RunFrames(1);
        // Moving back 20 units must leave both mileage and total distance at 50, so only forward
        // progress counts, while exactSpeed turns negative.
        box.transform.position = new Vector3(80f, 6f, 0f);
        EngineHost.RunFrames(1);

        Assert.Equal(50f, level.mileage, 3);
        Assert.Equal(50f, level.totalDistanceTravelled, 3);
        Assert.Equal(3f, level.altitude, 3);
        Assert.True(CarBlackBox.exactSpeed < 0f);
    }

    [Fact]
    public void AMileageHandlerReadsTheNewMileage()
    {
        Host.Fresh();
        float seen = -1f;
        // The handler reads Mileage inside the event, so the test passes only if SetMileage stores
        // the value before it raises MileageWasChanged.
        EventHandler read = (sender, e) => seen = CoreData.MainData.Mileage;
        CoreData.MainData.MileageWasChanged += read;
        try
        {
            CoreData.MainData.SetMileage(42);
        }
        finally
        {
            // The handler is removed in finally because MainData is shared, and later tests would
            // otherwise run it.
            CoreData.MainData.MileageWasChanged -= read;
        }

        Assert.Equal(42f, seen);
    }

    [Fact]
    public void EachFlightAddsToTotalFlyTimeAndTheLongestIsKept()
    {
        LevelParam level = Run();
        Cabin();
        // The same id is passed to both UpdateCollision and DeleteCollision, so each call adds or
        // removes the same wheel contact.
        const int wheelId = 9001;
        Collision2D ground = Touch(new GameObject("Wheel").AddComponent<CircleCollider2D>());

        foreach (int frames in new[] { 150, 50 })
        {
            // The wheel touches the ground for 2 frames and is then airborne for 150 frames, then
            // for 50 frames; the asserts treat these as 3 s and 1 s, that is 0.02 s per frame.
            CarBlackBox.UpdateCollision(ground, wheelId);
            EngineHost.RunFrames(2);
            CarBlackBox.DeleteCollision(wheelId);
            EngineHost.RunFrames(frames);
        }
        // Landing again ends the second flight, so it is counted: total 3 + 1 = 4 s, and the
        // longest flight stays 3 s.
        CarBlackBox.UpdateCollision(ground, wheelId);
        EngineHost.RunFrames(1);
        CarBlackBox.DeleteCollision(wheelId);

        Assert.Equal(4f, level.totalFlyTime, 3);
        Assert.Equal(3f, level.flightTime, 3);
    }

    [Theory]
    [InlineData(100f, 1, 1)]     // 50 m ahead: 50 coins, under one crystal: the minimum
    [InlineData(400f, 1, 2)]     // 200 m: 200 coins = 1 crystal and 75 more, over half: 2
    [InlineData(240f, 1, 1)]     // 120 m rounds up to 150 coins = 1 crystal and 25 more: 1
    [InlineData(500f, 3, 6)]     // 250 m: 250 coins x 3 tries = 750 coins = 6 crystals
    [InlineData(-500f, 1, 1)]    // already past it
    public void CheckpointPriceGrowsWithDistanceAndTries(float startX, int tries, int crystals)
    {
        Run();
        // The car container sits at the origin, and the expected prices match a distance of half
        // the gizmo's x from it; for example, 400 gives 200 m.
        GameController.carContainerTransform = new GameObject("CarContainer").transform;
        var point = new GameObject("CheckPoint").AddComponent<CheckPoint>();
        point.countOfTry = tries;
        point.checkpointSettings = new CheckpointSettings { gizmoCenter = new GameObject("Gizmo").transform };
        point.checkpointSettings.gizmoCenter.position = new Vector3(startX, 5f, 0f);
        // Fixing the rate at 125 coins per crystal keeps the InlineData prices independent of the
        // configured value.
        CoreData.COINS_TO_CRYSTAL_COEF = 125;

        Assert.Equal(crystals, point.PriceInCrystalsOfCheckpoint());
    }

    private static Loot Loot(BaseLoot.LootType type)
    {
        var loot = Make<Loot>("Loot");
        // lootTypeCash is private, so it is set by name; the frame that follows runs the loot's
        // frame callbacks with that type already chosen.
        FirstScene.Set(loot, "lootTypeCash", type);
        EngineHost.RunFrames(1);
        return loot;
    }

    [Fact]
    public void LootPaysOnceAndOnlyWhileRacing()
    {
        LevelParam level = Run();
        BaseLoot.CoeffCoins = 1f;
        BaseLoot.EnableLoot = true;
        // The expected coins are one Money05 pickup plus one drop box, each passed through
        // EconomyTests.Today for loot events, with the coin coefficient fixed at 1.
        int coins = EconomyTests.Today(CoreDataShop.LootCoins[BaseLoot.LootType.Money05], RC.DataItem.GameEvent.EventTarget.Loots)
                    + EconomyTests.Today(CoreDataShop.CoinsInDropBox, RC.DataItem.GameEvent.EventTarget.Loots);
        Loot money = Loot(BaseLoot.LootType.Money05);
        Loot box = Loot(BaseLoot.LootType.DropBox);
        // The energy limits are set before the battery is created; the pickup should fill energy
        // from 10 up to the 100 limit.
        level.energyLimit = level.energyRealLimit = 100f;
        level.energy = 10f;
        Loot battery = Loot(BaseLoot.LootType.Battary);

        money.SendMessage("OnTriggerEnter2D", (Collider2D)null);
        // A second trigger on the same money loot must not add to level.Coin again.
        money.SendMessage("OnTriggerEnter2D", (Collider2D)null);
        box.SendMessage("OnTriggerEnter2D", (Collider2D)null);
        battery.SendMessage("OnTriggerEnter2D", (Collider2D)null);

        Assert.Equal(coins, level.Coin);
        Assert.Equal(1, level.countOfBox);
        Assert.Equal(100f, level.energy);
        Assert.Equal(1, level.totalJerrycansCollected);

        // After the state leaves racing, a newly made loot must pay nothing, so Coin stays at the
        // earlier total.
        CoreData.gameState = CoreData.GameState.restart;
        Loot late = Loot(BaseLoot.LootType.Money05);
        late.SendMessage("OnTriggerEnter2D", (Collider2D)null);
        Assert.Equal(coins, level.Coin);
    }

    [Theory]
    [InlineData(CoreData.GameState.gameRuning, CoreData.GameState.finish)]
    [InlineData(CoreData.GameState.fuelEmpty, CoreData.GameState.finish)]   // rolled onto the flag on an empty tank
    [InlineData(CoreData.GameState.pause, CoreData.GameState.pause)]
    public void FinishFlagEndsOnlyARunningRace(CoreData.GameState before, CoreData.GameState after)
    {
        LevelParam level = Run(before);
        // A SplashController is present because the flag's handling is expected to work with one
        // in the scene.
        new GameObject("SplashController").AddComponent<SplashController>();
        var flag = new GameObject("Finish").AddComponent<FinishFlag>();
        FirstScene.Set(flag, "pointerFinishAnimationController", Make<PointerFinishAnimationController>("Pointer"));
        // With the flag at x = 800, maxLevelLenght is expected to become 400 in every case, even
        // from pause, where the state itself stays unchanged.
        flag.transform.localPosition = new Vector3(800f, 0f, 0f);
        EngineHost.RunFrames(1);

        flag.SendMessage("OnTriggerEnter2D");

        Assert.Equal(400f, level.maxLevelLenght);
        Assert.Equal(after, CoreData.gameState);
    }

    [Fact]
    public void NormalModeIsStillSelfAfterTheTournamentModeIsBuilt()
    {
        // Building the tournament mode must not replace the instance that GameModeNormal.Self
        // points to.
        new GameModeTournament();

        Assert.Same(CoreData.GameModes.Normal, GameModeNormal.Self);
    }

    [Theory]
    [InlineData(150, 150)]
    [InlineData(120, 150)]
    [InlineData(40, 100)]
    public void VideoCoinBonusRoundsUpToFifty(int levelCoins, int bonus)
    {
        LevelParam level = Run();
        level.Coin = levelCoins;
        // With coefficient 1, a base of 100 and rounding to 50, a level total of 120 rounds up to
        // 150, and 40 gives 100, which is the GAME_COINS_FOR_VIDEO value.
        CoreDataSocial.GameCoinsRewardvideoCoef = 1f;
        CoreData.GAME_COINS_FOR_VIDEO = 100;
        CoreData.GAME_COINS_FOR_VIDEO_ROUNDER = 50;

        // The expected value goes through EconomyTests.Today with the Ad target, so any event
        // multiplier for the day applies to both sides.
        Assert.Equal(EconomyTests.Today(bonus, RC.DataItem.GameEvent.EventTarget.Ad), CoreData.GetVideoViewBonus(RC.Currency.CurrencyType.COINS));
    }

    [Fact]
    public void TrackIdleWheelsSpinAtTheAverageOfAllJoints()
    {
        Run();
        var go = new GameObject("Track");
        // The object stays inactive until every private field is filled, so the track's start-up
        // code sees the joints, the idle wheel and the renderer together.
        go.SetActive(false);
        var track = go.AddComponent<PartSPhTrack>();
        var joints = new List<WheelJoint2D>();
        foreach (float spin in new[] { 10f, 30f })
        {
            var joint = go.AddComponent<WheelJoint2D>();
            joint.connectedBody = new GameObject("Wheel").AddComponent<Rigidbody2D>();
            // The driven wheels spin at 10 and 30, so the idle wheel should get their mean: (10 +
            // 30) / 2 = 20.
            joint.connectedBody.angularVelocity = spin;
            joints.Add(joint);
        }
        var idle = new GameObject("Idle").AddComponent<Rigidbody2D>();
        FirstScene.Set(track, "allWheelJoints", joints.ToArray());
        FirstScene.Set(track, "nonDrivenWheels", new[] { idle });
        var line = Make<LineRendererController>("Line");
        // An empty transform list and a renderer whose material uses a null shader give the line
        // controller something to hold without drawing anything.
        FirstScene.Set(line, "transformsList", new Transform[0]);
        var lineRenderer = new GameObject("LineRenderer").AddComponent<Renderer>();
        lineRenderer.material = new Material((Shader)null);
        FirstScene.Set(line, "myRenderer", lineRenderer);
        FirstScene.Set(track, "trackRenderer", line);
        go.SetActive(true);

        EngineHost.RunFrames(1);

        Assert.Equal(20f, idle.angularVelocity, 3);
    }

    [Fact]
    public void AWheelBuffIsAPercentageAsOnTheOtherParts()
    {
        Run();
        var wheel = new GameObject("Wheel").AddComponent<PartSPrWheel>();
        // The constructor order is read from the asserts: MaxRPM 100, Acceleration 10, Consumption
        // 1, MaxTorque 50.
        FirstScene.Set(wheel, "properties", new PartSPrWheel.WheelSpecialProperties(100f, 10f, 1f, 50f));

        // A 20 buff raises each value by 20 percent: 100 → 120, 10 → 12 and 50 → 60, while
        // consumption stays at 1.
        wheel.BuffForSpecialProperties(20f);

        Assert.Equal(120f, wheel.Properties.MaxRPM, 3);
        Assert.Equal(12f, wheel.Properties.Acceleration, 3);
        Assert.Equal(60f, wheel.Properties.MaxTorque, 3);
        Assert.Equal(1f, wheel.Properties.Consumption, 3);
    }

    [Theory]
    [InlineData(CoreDataShop.PartType.jet, CarController.BtnJetState.Normal)]
    [InlineData(CoreDataShop.PartType.turbine, CarController.BtnJetState.Drop)]
    public void PayingCrystalsContinuesFromTheCheckpointAndReArmsAJet(CoreDataShop.PartType engine, CarController.BtnJetState jetButton)
    {
        LevelParam level = Run(CoreData.GameState.fuelEmpty);
        level.energyLimit = level.energyRealLimit = 50f;
        level.energy = 0f;
        level.mileage = 300f;
        // Three time points, with the checkpoint's lastTimePointIndex of 2, should be cut back to
        // the first two: {1, 2}.
        level.RealTimePoint = new List<double> { 1.0, 2.0, 3.0 };
        GameController.carContainerTransform = new GameObject("CarContainer").transform;
        var point = new GameObject("CheckPoint").AddComponent<CheckPoint>();
        point.checkpointSettings = new CheckpointSettings
        {
            gizmoCenter = new GameObject("Gizmo").transform,
            energy = 40f, energyLimit = 50f, energyRealLimit = 50f, mileage = 120f, lastTimePointIndex = 2,
        };
        // The gizmo at x = 1000 is 500 m ahead, which is the distance behind the 4-crystal price
        // asserted below.
        point.checkpointSettings.gizmoCenter.position = new Vector3(1000f, 0f, 0f);
        CheckPoint.LastTakenCheckpoint = point;
        RoverImpact.ClearRoverParts();
        // The saved part counts list the engine once; after the restart, GetCountOfActivePart must
        // report that same count.
        RoverImpact.checkPointSavedcountOfActivePart = new Dictionary<CoreDataShop.PartType, int> { { engine, 1 } };
        CarController.btnJetState = CarController.BtnJetState.Drop;
        var crystals = RC.Currency.CurrencyManager.GetCurrency(RC.Currency.CurrencyType.CRYSTALS);
        // Ten crystals are added so the balance covers the 4-crystal price whatever the wallet
        // held before.
        RC.Currency.CurrencyManager.AddMoney(10, RC.Currency.CurrencyType.CRYSTALS, RC.Currency.CurrencyManager.REASON_OF_CHANGE.none);
        double wallet = crystals.GetBalance();
        var go = new GameObject("CheckpointLevelEnd");
        go.SetActive(false);
        // The screen is created on an inactive object so the ad icon can be set before it starts.
        var screen = (CheckpointLevelEnd)Make(go, typeof(CheckpointLevelEnd));
        FirstScene.Set(screen, "adButtonTextIcon", new GameObject("Icon").AddComponent<tk2dSprite>());
        go.SetActive(true);

        // Paying should restore energy 40 and mileage 120 from the checkpoint settings and count
        // one checkpoint use. A jet's button is set back to Normal, while a turbine's stays at
        // Drop.
        Field<SimpleBtn>(screen, "crystalsButton").GetComponent<tk2dUIItem>().SimulateClick();

        Assert.Equal(wallet - 4, crystals.GetBalance());   // 500 m ahead: 500 coins = 4 crystals
        Assert.Equal(CoreData.GameState.restartFromCheckpoint, CoreData.gameState);
        Assert.Equal(40f, level.energy);
        Assert.Equal(120f, level.mileage);
        Assert.Equal(new List<double> { 1.0, 2.0 }, level.RealTimePoint);
        Assert.Equal(1, level.CountOfUsingCheckpoint);
        Assert.Equal(1, RoverImpact.GetCountOfActivePart(engine));
        Assert.Equal(jetButton, CarController.btnJetState);
        // The screen is switched off so it does not keep running in later frames.
        go.SetActive(false);
    }

    [Fact]
    public void WheelDirtTurnsToSnowOnSnowAndBackOnGround()
    {
        Run();
        var physicsObject = new GameObject("WheelPart");
        physicsObject.SetActive(false);
        var part = physicsObject.AddComponent<Part>();
        // The part's physics must report it as enabled before the wheel reacts to ground contact.
        part.Properties = new PartProperties { SpecialPhysics = physicsObject.AddComponent<PartSPhSpoiler>() };
        part.Properties.SpecialPhysics.PartIsEnable = true;
        part.Id = 9002;
        var emitter = new GameObject("Dirt").AddComponent<ParticleSystem>();
        var dirtRenderer = emitter.gameObject.AddComponent<Renderer>();
        Material dirt = new Material((Shader)null), snow = new Material((Shader)null);
        var go = new GameObject("Wheel");
        go.SetActive(false);
        var wheel = go.AddComponent<Wheel>();
        FirstScene.Set(wheel, "part", part);
        FirstScene.Set(wheel, "DirtEmit", emitter);
        FirstScene.Set(wheel, "wheelRigidbody", go.AddComponent<Rigidbody2D>());
        FirstScene.Set(wheel, "dirtMaterial", dirt);
        FirstScene.Set(wheel, "snowMaterial", snow);
        go.SetActive(true);
        // The tyre collider is added after activation and is passed to Touch as the wheel's own
        // collider.
        var tyre = go.AddComponent<CircleCollider2D>();

        // A Snow-tagged surface should switch the dirt emitter's renderer to the snow material,
        // and plain ground switches it back to dirt.
        wheel.SendMessage("OnCollisionStay2D", Touch(tyre, TagPresets.Snow));
        Assert.Same(snow, dirtRenderer.material);

        wheel.SendMessage("OnCollisionStay2D", Touch(tyre));
        Assert.Same(dirt, dirtRenderer.material);
        // This clears CarBlackBox's contact entry for the part id, which would otherwise carry
        // over into later tests.
        CarBlackBox.DeleteCollision(part.Id);
    }

    /// <summary>The game scene's controller with the objects its Start and handlers use; disable it when done.</summary>
    internal static GameController Controller()
    {
        CoreData.MainData.TotalRaceCount = 2;
        PlayerPrefs.SetInt("splashTutorial_1", 1);
        PlayerPrefs.SetInt("splashHelpshiftInfo", 1);
        CoreData.ActiveSpecialEvents = new List<string>();
        new GameObject("Camera").AddComponent<Camera>().gameObject.AddComponent<tk2dCamera>();
        var splashes = new GameObject("SplashController");
        // The splash object stays inactive while its shop reference is set, so the
        // SplashController starts with the shop already assigned.
        splashes.SetActive(false);
        var shop = new GameObject("SplashCategoryShop");
        shop.SetActive(false);
        splashes.AddComponent<SplashController>().splashCategoryShop = shop.AddComponent<SplashCategoryShop>();
        splashes.SetActive(true);
        Make<YesNoMessageBox>("YesNoMessageBox").gameObject.SetActive(false);
        GameController controller = Make<GameController>("GameController");
        EngineHost.RunFrames(2);
        return controller;
    }

    [Fact]
    public void GameControllerHandlesOnlyTheLatestStateChangeOfAFrame()
    {
        LevelParam level = Run(CoreData.GameState.carBuild);
        GameController controller = Controller();
        try
        {
            // Both changes happen before any frame runs, so the controller should see only finish
            // and count exactly one finished level.
            CoreData.gameState = CoreData.GameState.gameRuning;
            CoreData.gameState = CoreData.GameState.finish;
            EngineHost.RunFrames(2);

            Assert.Equal(1, level.totalFinishLevelCount);
        }
        finally
        {
            // The controller is switched off in finally so it does not react to later tests' state
            // changes.
            controller.gameObject.SetActive(false);
        }
    }

    [Fact]
    public void FlyingOutOfTheLevelForTwoSecondsEndsTheRun()
    {
        Run(CoreData.GameState.carBuild);
        GameController controller = Controller();
        CarBlackBox box = Cabin();
        try
        {
            CoreData.gameState = CoreData.GameState.gameRuning;
            EngineHost.RunFrames(2);
            // Each 60-frame stay at y = 70 lasts 1.2 s at the rate the flight test implies. A
            // frame back at y = 0 comes between the two stays, so they do not add up to two
            // seconds, and the race keeps running.
            foreach (int frames in new[] { 60, 60 })
            {
                box.transform.position = new Vector3(0f, 70f, 0f);
                EngineHost.RunFrames(frames);
                box.transform.position = Vector3.zero;
                EngineHost.RunFrames(1);
            }
            Assert.Equal(CoreData.GameState.gameRuning, CoreData.gameState);

            box.transform.position = new Vector3(0f, -50f, 0f);
            // After 105 frames below the level, about 2.1 s, the run should end in
            // criticalAltitude.
            EngineHost.RunFrames(105);

            Assert.Equal(CoreData.GameState.criticalAltitude, CoreData.gameState);
        }
        finally
        {
            controller.gameObject.SetActive(false);
        }
    }

    [Fact]
    public void TheCameraFollowsTheRoversHead()
    {
        Run();
        var camera = new GameObject("Camera").AddComponent<Camera>();
        // The MainCamera tag makes this camera Camera.main; the head should keep it 5 units ahead
        // in x, at the head's y and at z = -10.
        camera.gameObject.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 0f, -10f);
        Head head = Make<Head>("Head");

        foreach (float x in new[] { 100f, 130f })
        {
            head.transform.position = new Vector3(x, 6f, 0f);
            EngineHost.RunFrames(1);
            Assert.Equal(new Vector3(x + 5f, 6f, -10f), camera.transform.position);
        }
    }

    [Fact]
    public void RunningDryAfterACheckpointOffersToContinueFromIt()
    {
        using GarageTests.Garage game = GarageTests.Build();
        CoreData.gameState = CoreData.GameState.startGame;
        EngineHost.RunFrames(2);
        LevelParam level = CoreData.CurrentLevel;
        // The cabin's grid cell is read before the run, so after the restart the rebuilt cabin can
        // be compared with its first position.
        Vector2 cabin = game.Model.GetCabinPosition();
        Vector3 start = game.Impact.GetRoverPart((int)cabin.x, (int)cabin.y).transform.position;
        var point = Make<CheckPoint>("CheckPoint");
        point.checkpointSettings = new CheckpointSettings { gizmoCenter = new GameObject("Gizmo").transform };
        // The checkpoint is at x = 300. Energy 30 and mileage 150 are set after one frame and
        // before the pickup, so those are the values the checkpoint should save.
        point.checkpointSettings.gizmoCenter.position = new Vector3(300f, 5f, 0f);
        EngineHost.RunFrames(1);
        level.energyLimit = level.energyRealLimit = 50f;
        level.energy = 30f;
        level.mileage = 150f;

        point.SendMessage("OnTriggerEnter2D", (Collider2D)null);
        level.energy = 0f;
        // Running out of fuel after the pickup is what should lead the level-end splash to show
        // the checkpoint offer, within 100 frames.
        CoreData.gameState = CoreData.GameState.fuelEmpty;
        EngineHost.RunFrames(2);
        SplashLevelEnded splash = Make<SplashLevelEnded>("SplashLevelEnded");
        splash.OpenSplash();
        var offer = Field<CheckpointLevelEnd>(splash, "checkpointLevelEnd");
        FirstScene.Set(offer, "adButtonTextIcon", new GameObject("Icon").AddComponent<tk2dSprite>());
        Assert.True(EngineHost.RunUntil(() => offer.gameObject.activeSelf, 100));

        int price = point.PriceInCrystalsOfCheckpoint();
        var crystals = RC.Currency.CurrencyManager.GetCurrency(RC.Currency.CurrencyType.CRYSTALS);
        // Adding exactly the quoted price lets the assert check that exactly that amount is taken.
        RC.Currency.CurrencyManager.AddMoney(price, RC.Currency.CurrencyType.CRYSTALS, RC.Currency.CurrencyManager.REASON_OF_CHANGE.none);
        double wallet = crystals.GetBalance();
        Field<SimpleBtn>(offer, "crystalsButton").GetComponent<tk2dUIItem>().SimulateClick();
        EngineHost.RunFrames(2);

        Assert.Equal(wallet - price, crystals.GetBalance());
        // Continuing should raise the try count to 2 and rebuild the cabin at its start position
        // moved by RoverStartPosition, within 0.001 units. It should also restore energy 30 and
        // mileage 150 and resume racing.
        Assert.Equal(2, point.countOfTry);
        Vector3 rebuilt = game.Impact.GetRoverPart((int)cabin.x, (int)cabin.y).transform.position;
        Assert.True((start + point.RoverStartPosition() - rebuilt).magnitude < 1e-3f);
        Assert.Equal(30f, level.energy);
        Assert.Equal(150f, level.mileage);
        Assert.Equal(CoreData.GameState.gameRuning, CoreData.gameState);
        splash.gameObject.SetActive(false);
    }

    private static PartOfLevel[] Regions(PartOfLevel.LevelDifficult difficulty, int count)
    {
        var regions = new PartOfLevel[count];
        for (int i = 0; i < count; i++)
        {
            regions[i] = new GameObject(difficulty + " " + i).AddComponent<PartOfLevel>();
            regions[i].levelDifficult = difficulty;
            // Every segment is 40 long, so each placed segment should begin 40 units after the one
            // before it.
            regions[i].Length = 40f;
        }
        return regions;
    }

    [Fact]
    public void LevelLayoutPutsEachSegmentInItsDifficultySlot()
    {
        Run(CoreData.GameState.carBuild);
        try
        {
            // Five seeds are tried, so the slot order must not depend on the random choice of
            // segment within a difficulty.
            for (int seed = 1; seed <= 5; seed++)
            {
                LevelConstructor.seed = seed;
                var go = new GameObject("LevelConstructor");
                go.SetActive(false);
                var level = go.AddComponent<LevelConstructor>();
                PartOfLevel[] easy = Regions(PartOfLevel.LevelDifficult.Easy, 3);
                FirstScene.Set(level, "easyRegions", easy);
                FirstScene.Set(level, "mediumRegions", Regions(PartOfLevel.LevelDifficult.Medium, 2));
                FirstScene.Set(level, "hardRegions", Regions(PartOfLevel.LevelDifficult.Hard, 2));
                FirstScene.Set(level, "currentRegion", easy[0]);
                // With ten slots per difficulty and 29 preloaded after slot 0 (easy[0]), slots 1
                // to 9 are easy, 10 to 19 medium and 20 to 29 hard.
                level.CountOfEasyRegions = level.CountOfMediumRegions = level.CountOfHardRegions = 10;
                level.StartPreloadedObjects = 29;
                go.SetActive(true);

                for (int slot = 1; slot <= 29; slot++)
                {
                    var expected = slot < 10 ? PartOfLevel.LevelDifficult.Easy
                        : slot < 20 ? PartOfLevel.LevelDifficult.Medium : PartOfLevel.LevelDifficult.Hard;
                    Assert.Equal(expected, level.usedRegions[slot].levelDifficult);
                    Assert.Equal(level.usedRegions[slot - 1].transform.position.x + 40f, level.usedRegions[slot].transform.position.x, 3);
                }
            }
        }
        finally
        {
            // This sets the static seed to a fixed value even when an assert fails, so later tests
            // do not start from the last seed of the loop.
            LevelConstructor.seed = 1235;
        }
    }

    private static int Coins()
    {
        // The coin balance is cast to int so it can be compared with the whole-coin rewards.
        return (int)RC.Currency.CurrencyManager.GetCurrency(RC.Currency.CurrencyType.COINS).GetBalance();
    }

    [Fact]
    public void NormalFinishPaysTheBonusAndKeepsTheBestTime()
    {
        LevelParam level = Run(CoreData.GameState.finish);
        level.mileage = level.maxLevelLenght = 400f;
        level.RealTimePoint = new List<double> { 20.0, 41.5 };
        int wallet = Coins();

        // Mission 19 takes the fallback bonus of 1000, so the wallet grows by 1000. The time is
        // the last time point, 41.5, and the first finish has no earlier record, so deltaTime is
        // 0.
        LevelEndedConfiguration first = CoreData.gameMode.SplashLevelEnded_Finish();

        Assert.Equal(1000, first.coins);
        Assert.Equal(wallet + 1000, Coins());
        Assert.True(level.missionWasComplete);
        Assert.Equal(400, level.recordMileage);
        Assert.Equal(41.5, first.time);
        Assert.Equal(0.0, first.deltaTime);

        // Level coins are set to zero, so the second finish adds only the bonus, and the wallet
        // reaches +2000 after two finishes.
        level.Coin = 0;
        level.RealTimePoint = new List<double> { 18.0, 40.0 };
        LevelEndedConfiguration faster = CoreData.gameMode.SplashLevelEnded_Finish();

        // 40.0 against the record 41.5 gives -1.5, and 40.0 becomes the new record time.
        Assert.Equal(-1.5, faster.deltaTime, 3);
        Assert.Equal(40.0, level.RecordTimePoint[level.RecordTimePoint.Count - 1]);
        Assert.Equal(wallet + 2000, Coins());

        level.RealTimePoint = new List<double> { 25.0, 45.0 };
        LevelEndedConfiguration slower = CoreData.gameMode.SplashLevelEnded_Finish();
        // 45.0 against the record 40.0 gives +5, and the record is left at 40.0.
        Assert.Equal(5.0, slower.deltaTime, 3);
        Assert.Equal(40.0, level.RecordTimePoint[level.RecordTimePoint.Count - 1]);
    }

    [Fact]
    public void NormalFailureRecordsTheBestDistanceWithoutABonus()
    {
        LevelParam level = Run(CoreData.GameState.pilotDown);
        level.recordMileage = 150;
        level.mileage = 210f;
        level.Coin = 30;
        int wallet = Coins();

        // A failure at 210 m beats the 150 record, so the record is updated. The 30 level coins
        // are shown but not paid into the wallet, and the mission stays incomplete.
        LevelEndedConfiguration config = CoreData.gameMode.SplashLevelEnded_Failure();

        Assert.True(config.isDistanceBest);
        Assert.Equal(210, level.recordMileage);
        Assert.Equal(30, config.coins);
        Assert.Equal(wallet, Coins());
        Assert.False(level.missionWasComplete);
    }

    [Fact]
    public void ChallengeFinishPaysItsRewardAndLeavesThePlanetRecords()
    {
        LevelParam level = Run(CoreData.GameState.finish);
        level.mileage = 400f;
        // The Moon mode's private reward is set to 300 before the mode is made current.
        FirstScene.Set(CoreData.GameModes.Moon, "reward", 300);
        CoreData.gameMode = CoreData.GameModes.Moon;
        int wallet = Coins();

        LevelEndedConfiguration config = CoreData.gameMode.SplashLevelEnded_Finish();

        Assert.Equal(300, config.coins);
        Assert.Equal(wallet + 300, Coins());
        Assert.False(config.enableAdButton);
        Assert.False(level.missionWasComplete);
        Assert.Equal(0, level.recordMileage);
        // The mode is set back to normal so later tests that use CoreData.gameMode get the normal
        // rules.
        CoreData.gameMode = CoreData.GameModes.Normal;
    }

    [Fact]
    public void ForwardIsReleasedWhenFuelRunsOutAndPressedAgainAfterRefuel()
    {
        LevelParam level = Run();
        level.energyLimit = level.energyRealLimit = 100f;
        level.energy = 50f;
        new GameObject("Camera").AddComponent<Camera>().gameObject.AddComponent<tk2dCamera>();
        Cabin();
        CarController controls = Make<CarController>("CarController");
        EngineHost.RunFrames(1);
        var forward = new List<bool>();
        Action<bool> record = pressed => forward.Add(pressed);
        CarController.ClickBtnForwardEvent += record;
        try
        {
            var button = Field<tk2dUIItem>(controls, "BtnForward");
            // Across the press, the fuel running out, the re-press while empty and the refuel, the
            // handler must see exactly press, release, press.
            button.SimulateDown();
            level.energy = 0f;
            EngineHost.RunFrames(1);
            Assert.Equal(CoreData.GameState.fuelEmpty, CoreData.gameState);
            button.SimulateUp();
            button.SimulateDown();

            level.energy = 30f;
            EngineHost.RunFrames(1);

            Assert.Equal(CoreData.GameState.gameRuning, CoreData.gameState);
            Assert.Equal(new[] { true, false, true }, forward);
        }
        finally
        {
            CarController.ClickBtnForwardEvent -= record;
            // Unity carries out Destroy at the end of a frame, so one more frame is run to remove
            // the controls before the next test.
            UnityEngine.Object.Destroy(controls.gameObject);
            EngineHost.RunFrames(1);
        }
    }

    [Theory]
    [InlineData(12f, CoreData.GameState.pilotDown, false)]
    [InlineData(8f, CoreData.GameState.gameRuning, true)]
    public void AHitAtTheCabinsHealthDownsThePilot(float impactSpeed, CoreData.GameState after, bool cabinWhole)
    {
        Run();
        var go = new GameObject("Cabin");
        go.SetActive(false);
        var cabin = go.AddComponent<Part>();
        FirstScene.Set(cabin, "info", new PartInfo { Type = CoreDataShop.PartType.cabin, IsCabin = true });
        // Health 10 sets the threshold: an impact at 12 downs the pilot and breaks the cabin,
        // while one at 8 leaves it whole and racing.
        cabin.Properties = new PartProperties { Health = 10f, SpecialPhysics = go.AddComponent<PartSPhBox>() };
        cabin.Connector = new Connector();
        var debris = new GameObject("CabinDebris");
        // The debris holds a "torso" child with a body; the assert checks that the debris becomes
        // active when the cabin breaks.
        new GameObject("torso").AddComponent<Rigidbody2D>().transform.parent = debris.transform;
        // Destroible is created by reflection with nonPublic true, because the test reaches it
        // only through its type name.
        object destroible = Activator.CreateInstance(typeof(Part).Assembly.GetType("RC.CarElement.Destroible"), true);
        FirstScene.Set(destroible, "brokenObjectPref", debris);
        FirstScene.Set(destroible, "brokenObjectsPref", new GameObject[0]);
        var physics = go.AddComponent<PartPhysics>();
        FirstScene.Set(physics, "part", cabin);
        FirstScene.Set(physics, "destroible", destroible);
        go.SetActive(true);
        cabin.Properties.SpecialPhysics.PartIsEnable = true;
        var ground = new GameObject("Ground").AddComponent<BoxCollider2D>();

        // The collision's relative velocity of (0, impactSpeed) is the impact speed that the cabin
        // compares with its health.
        go.SendMessage("OnCollisionEnter2D", new Collision2D(ground, go.AddComponent<BoxCollider2D>(), new Vector2(0f, impactSpeed)));

        Assert.Equal(after, CoreData.gameState);
        Assert.Equal(cabinWhole, go.activeSelf);
        Assert.Equal(!cabinWhole, debris.activeSelf);
        go.SetActive(false);
    }

    [Fact]
    public void LevelEndScreenShowsTheFinishRewardAndSavesTheRecordFlight()
    {
        LevelParam level = Run(CoreData.GameState.finish);
        level.mileage = level.maxLevelLenght = 400f;
        level.RealTimePoint = new List<double> { 20.0, 41.5 };
        level.flightTime = 3f;
        new GameObject("Camera").AddComponent<Camera>().gameObject.AddComponent<tk2dCamera>();
        int wallet = Coins();

        SplashLevelEnded splash = Make<SplashLevelEnded>("SplashLevelEnded");
        splash.OpenSplash();
        // Running 200 frames gives the splash time to pay and show the finish reward: 1000 coins,
        // shown as "+" followed by the formatted amount and the coin text. The 3 s flight should
        // also be saved as the record.
        EngineHost.RunFrames(200);

        Assert.Equal(wallet + 1000, Coins());
        Assert.Equal(3f, level.recordFlightTime);
        Assert.Equal("+" + 1000.FormatNumber() + TextPresets.COINS, Field<ShadowTextMesh>(splash, "rewardText").MainMesh.text);
        splash.gameObject.SetActive(false);
    }
}
