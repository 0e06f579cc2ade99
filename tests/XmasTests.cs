using System.Linq;
using System.Reflection;
using RC;
using RC.Currency;
using RC.Level;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The Xmas event (12 to 28 December 2016), played from a start whose device clock and network time are inside
/// its days: tests/run runs this class on its own under faketime, with SERVER_NTP_TIME at 2016-12-20T12:00:00Z.
/// </summary>
[Trait("clock", "Xmas2016")]
public class XmasTests
{
    /// <summary>The start as the player makes it, on a fresh data folder; then the event's menu page, shown.</summary>
    private static XmasEvenetMenu start()
    {
        Host.Fresh();
        FirstScene.Build("127.0.0.1", Host.NtpPort);
        EngineHost.SendApplicationFocus(true);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name != "MainLoader", 2000));
        Assert.True(Host.RunUntil(() => NTP.IsOk, 500));
        ModeTests.menuScene();
        XmasEvenetMenu menu = ModeTests.build<XmasEvenetMenu>();
        // Awake hides the menu; the page system then shows it.
        menu.gameObject.SetActive(true);
        menu.gameObject.SetActive(true);
        return menu;
    }

    [Fact]
    public void EventMenuStartsTheDaysLevelsAndAFinishedRunEarnsTokens()
    {
        XmasEvenetMenu menu = start();
        GameModeSpecialEvent xmas = CoreData.GameModes.SpecialEvent;
        Assert.True(CoreData.EventActive("Xmas2016"));
        Assert.Contains("Xmas2016", PlayerPrefsX.GetStringArray("ActiveSpecialEventNames"));
        Assert.DoesNotContain("Xmas2016", PlayerPrefsX.GetStringArray("SpecialEvents"));
        // 20 December is the event's ninth day (day 8), which plays set (11 + 8) % 14 = 5.
        Assert.Equal(30, xmas.LastLevels);

        // The countdown to the next set is refreshed once a second.
        var timerText = (tk2dTextMesh)MetaScene.Get(menu, "timerText");
        timerText.text = "shown";
        EngineHost.RunFrames(10);
        Assert.Equal("shown", timerText.text);
        EngineHost.RunFrames(50);
        Assert.NotEqual("shown", timerText.text);

        menu.GetComponentsInChildren<XmasLevel>().Single(l => l.name == "Level1").GetComponent<tk2dUIItem>().SimulateClick();
        Assert.Same(xmas, CoreData.gameMode);
        Assert.Equal(GameModeSpecialEvent.LEVELS_ID[30], xmas.levelId);
        // The game scene takes the menu's place.
        Assert.True(Host.RunUntil(() => menu == null && SceneManager.GetActiveScene().name == "Game", 200));

        int tokens = CurrencyManager.GetCurrency(CurrencyType.TOKENS).GetBalance();
        xmas.TryRunGame();
        Assert.NotNull(xmas.LoadLevel());
        CoreData.gameState = CoreData.GameState.finish;
        xmas.Finish();
        xmas.SplashLevelEnded_Finish();
        Assert.Equal(xmas.MaxAttempts - 1, xmas.Attempts);
        Assert.Equal(ChallengeData.ChallengeStatus.COMPLETED, GameModeSpecialEvent.LevelsStatus[30]);
        Assert.Equal(tokens + 5, CurrencyManager.GetCurrency(CurrencyType.TOKENS).GetBalance());
    }

    /// <summary>Part ids the player can still get, for gift slots.</summary>
    private static int[] missingParts(int count)
    {
        return CoreDataShop.AllParts.Where(p => p.Value.CountOfParts > 0 && RC.RoverPart.GamePartData.GetCountOfPart(p.Key) == 0)
            .Select(p => (int)p.Key).Take(count).ToArray();
    }

    /// <summary>The collection page with one gift slot per (part id, useful) pair.</summary>
    private static XmasCollection xmasCollection(params object[] slots)
    {
        XmasCollection collection = ModeTests.build<XmasCollection>();
        var container = new GameObject("container");
        FirstScene.Set(collection, "container", container.transform);
        container.transform.parent = collection.transform;
        var row = new GameObject("row");
        row.transform.parent = container.transform;
        for (int i = 0; i < slots.Length; i += 2)
        {
            XmasPartSlot slot = ModeTests.build<XmasPartSlot>();
            slot.gameObject.SetActive(true);
            slot.transform.parent = row.transform;
            slot.type = XmasPartSlot.SlotType.Part;
            slot.id = (int)slots[i];
            slot.isUseful = (bool)slots[i + 1];
        }
        collection.gameObject.SetActive(true);
        return collection;
    }

    /// <summary>The gift box on its page as the scene holds it, shown.</summary>
    private static XmasBox xmasBox()
    {
        var page = new GameObject("page");
        page.SetActive(false);
        XmasBox box = MetaScene.Part<XmasBox>(page, "box");
        page.SetActive(true);
        return box;
    }

    /// <summary>Hides and shows the box's page, as the page system does when the player comes back to it.</summary>
    private static void reopen(XmasBox box)
    {
        box.gameObject.SetActive(false);
        box.gameObject.SetActive(true);
    }

    private static void closed(SplashGift splash)
    {
        Assert.True(Host.RunUntil(() => !splash.gameObject.activeSelf, 100));
    }

    [Fact]
    public void BoxGivesItsGiftsThroughSplashGiftAndReplacesAPendingGiftAlreadyOwned()
    {
        start();
        int[] ids = missingParts(2);
        xmasCollection(ids[0], true, ids[1], false);
        // The menu scene's gift pop-up with the parts it shows (its Awake hides it).
        SplashGift splash = MetaScene.Splashes("splashGift").splashGift;
        Currency tokens = CurrencyManager.GetCurrency(CurrencyType.TOKENS);
        int balance = tokens.GetBalance();

        // The box's page is shown: the day's free tokens come first.
        XmasBox box = xmasBox();
        Assert.Equal("5", splash.countText.text);
        splash.okBtn.GetComponent<tk2dUIItem>().SimulateClick();
        closed(splash);
        Assert.Equal(balance + 5, tokens.GetBalance());

        // The first box is the free cabin; the player leaves it (the back button) and gets the cabin elsewhere.
        ((tk2dUIItem)MetaScene.Get(box, "buyBtn")).SimulateClick();
        Assert.Equal(CoreDataShop.XMAS2015_XMAS1_CABIN, splash.partIcon.spriteId);
        SplashController.Instance.HideTopSplash();
        closed(splash);
        CoreDataShop.PurchaseEquipment(CoreDataShop.XMAS2015_XMAS1_CABIN);

        // Back on the box's page, the pending cabin is replaced from the pool, which holds each gift once,
        // and the replacement stays pending until it is taken.
        reopen(box);
        int gift = splash.partIcon.spriteId;
        Assert.Equal(ids.OrderBy(id => id), new[] { gift }.Concat(PlayerPrefsX.GetIntArray("Xmas2016Pull")).OrderBy(id => id));
        SplashController.Instance.HideTopSplash();
        closed(splash);
        reopen(box);
        Assert.True(splash.gameObject.activeSelf);
        Assert.Equal(gift, splash.partIcon.spriteId);

        // Taken, it costs the box's 40 tokens.
        tokens.AddMoney(35);
        splash.okBtn.GetComponent<tk2dUIItem>().SimulateClick();
        closed(splash);
        Assert.Equal(1, RC.RoverPart.GamePartData.GetCountOfPart((CoreDataShop.PartType)gift));
        Assert.Equal(balance, tokens.GetBalance());
    }

    [Fact]
    public void XmasOfferShownTwiceClosesOnce()
    {
        ModeTests.freshWithData();
        RC.UI.XmasEventOffer offer = ModeTests.build<RC.UI.XmasEventOffer>();
        // Awake hides the offer; it is then shown, hidden and shown again.
        offer.gameObject.SetActive(true);
        int closed = 0;
        offer.OnClose += () => closed++;
        offer.gameObject.SetActive(true);
        offer.gameObject.SetActive(false);
        offer.gameObject.SetActive(true);

        var closeButton = (RC.UI.SimpleBtn)typeof(RC.BaseWindow).GetField("btn_x", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(offer);
        closeButton.GetComponent<tk2dUIItem>().SimulateClick();

        Assert.Equal(1, closed);
        Assert.False(offer.gameObject.activeSelf);
    }

    [Fact]
    public void XmasEventFailureEndsAsAPlanetRunNotAsATournamentRun()
    {
        ModeTests.freshWithData();
        SyncManager.Init(ModeTests.prefab<SyncManager>());
        CoreData.gameMode = CoreData.GameModes.SpecialEvent;
        CoreData.CurrentLevel = new LevelParam { levelID = 1, mileage = 555 };
        CoreData.gameState = CoreData.GameState.fuelEmpty;

        CoreData.gameMode.SplashLevelEnded_Failure();
        Assert.True(ModeTests.repliesIn());

        ModeTests.loadTournament();
        Assert.Null(CoreDataSocial.Tournament.tournamentData.Position_My);
    }
}
