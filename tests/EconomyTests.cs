/*
 * Checks the game's money paths end to end: wallet spending, the shortfall dialog, the equipment
 * and part shops with each day's event discount, part upgrades, XP levels with their rewards,
 * crystal-priced shop entries and the in-app store. Each test first calls Profile to wipe the
 * profile and load the shipped catalogue and config. It then builds the scene objects it needs
 * with Scene, which reflects over serialized fields through Part and Fill so components wake with
 * non-null references. It then drives them through simulated clicks or direct calls and asserts
 * balances, owned items and which splash is on top. Expected prices go through Today, so the
 * asserts hold on any day of the event calendar.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;
using RC;
using RC.Currency;
using RC.DataItem;
using RC.RoverPart;
using RC.UI;
using UnityEngine;
using Xunit;

/// <summary>Wallet and shortfall dialog, shop and discounts, part upgrades, XP and level-up rewards, the in-app store.</summary>
public class EconomyTests
{
    // ---------------------------------------------------------------- helpers

    /// <summary>
    /// A fresh profile (the game's own wipe, so that nothing an earlier test bought stays in memory) with the
    /// shipped catalogue and config, and this wallet.
    /// </summary>
    internal static void Profile(int coins = 0, int crystals = 0)
    {
        // The wipe comes first, then the catalogue, then the sync data is cleared and the config
        // parsed; the wallet is set last, after all of these have run.
        Host.Fresh();
        CoreDataLoader.LoadContentFromAsset();
        CoreDataSync.ClearSyncData();
        // The assert makes a rejected config fail the test here rather than in a later, less clear
        // check.
        Assert.True(CoreDataConfigLoader.StartParsingConfig(ConfigJson().ToString(), true));
        CurrencyManager.SetMoney(coins, CurrencyType.COINS);
        CurrencyManager.SetMoney(crystals, CurrencyType.CRYSTALS);
    }

    private static JObject ConfigJson()
    {
        // Walks up from the test assembly's folder until one holds 001_RC, so the assembly must
        // sit somewhere below that directory.
        var dir = new FileInfo(typeof(EconomyTests).Assembly.Location).Directory;
        while (!Directory.Exists(Path.Combine(dir.FullName, "001_RC")))
            dir = dir.Parent;
        JObject config = JObject.Parse(File.ReadAllText(Path.Combine(dir.FullName, "001_RC", "Config", "game_config.json")));
        config["hash"] = "shipped";     // as the server stand-in adds one to a config without it
        return config;
    }

    /// <summary>
    /// Reads the live balance through CurrencyManager, not a cached copy, so each assert sees the
    /// effect of the last action.
    /// </summary>
    private static int Balance(CurrencyType type)
    {
        return CurrencyManager.GetCurrency(type).Balance;
    }

    /// <summary>
    /// Creates a component as the scene holds it: on an inactive object (activate it to wake it), with
    /// each serialized reference it leaves empty pointed at a part of its own.
    /// </summary>
    private static T Scene<T>(Transform parent = null) where T : Component
    {
        // The object starts inactive so that Unity defers Awake until activation, by which time
        // Fill has set every reference the component reads.
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        if (parent != null)
            go.transform.parent = parent;
        // Depth 0 is the root; Fill stops creating children once depth reaches 4, which bounds
        // chains of components that reference further components.
        return (T)Part(go, typeof(T), 0);
    }

    private static Component Part(GameObject go, Type type, int depth)
    {
        // A field typed as BaseButton is given a SimpleBtn, since AddComponent needs a concrete
        // type to create.
        if (type == typeof(BaseButton))
            type = typeof(SimpleBtn);
        // The tk2dUIItem is added before the button so that the button finds it when woken and
        // SimulateClick has an item to act on.
        if (typeof(BaseButton).IsAssignableFrom(type) && go.GetComponent<tk2dUIItem>() == null)
            go.AddComponent<tk2dUIItem>();
        // AddComponent<T> is called through reflection because the type is only known at run time
        // here.
        var component = (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(go, null);
        if (component is BaseButton)
            FirstScene.Set(component, "uiItem", go.GetComponent<tk2dUIItem>());
        // Turning off translation makes text meshes keep the literal strings the tests compare
        // against.
        if (component is ShadowTextMesh)
            ((ShadowTextMesh)component).needToTranslate = false;
        Fill(component, go.transform, depth);
        return component;
    }

    private static void Fill(object target, Transform owner, int depth)
    {
        // Walks up the inheritance chain so that serialized fields declared on base classes are
        // filled too; it stops at MonoBehaviour, object or ValueType, so Unity's own fields are
        // never touched.
        for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only fields Unity would serialize are handled: public ones, or non-public ones
                // marked SerializeField.
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                    continue;
                Type ft = f.FieldType;
                object value = f.GetValue(target);
                if (ft.IsArray && value == null)
                {
                    // A null array becomes an empty one of the element type, so loops over it run
                    // zero times instead of throwing.
                    f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                }
                else if (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && ft.Assembly == typeof(CoreData).Assembly)
                {
                    // A struct field is read as a boxed copy, filled in place and written back;
                    // without the SetValue, the filled copy would be lost.
                    object boxed = value;
                    Fill(boxed, owner, depth);
                    f.SetValue(target, boxed);
                }
                else if (value == null && depth < 4 && (ft == typeof(GameObject) || ft == typeof(Transform)
                         || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !typeof(SplashBase).IsAssignableFrom(ft))))
                {
                    // Each created child is named after its field and parented to the owner, so it
                    // moves and activates with the owner.
                    var child = new GameObject(f.Name);
                    child.transform.parent = owner;
                    if (ft == typeof(GameObject))
                        f.SetValue(target, child);
                    else if (ft == typeof(Transform))
                        f.SetValue(target, child.transform);
                    else
                        f.SetValue(target, Part(child, ft, depth + 1));
                }
            }
        }
    }

    /// <summary>The popup controller of a menu scene holding a message box (and the popups the scene adds).</summary>
    internal static MessageBox Popups(Action<SplashController> scene = null)
    {
        // A camera with a tk2dCamera is created first so the tk2d UI parts built below have a
        // camera to use when they wake.
        new GameObject("Camera").AddComponent<Camera>().gameObject.AddComponent<tk2dCamera>();
        var controller = Scene<SplashController>();
        var box = Scene<MessageBox>(controller.transform);
        // The box is activated inside the still-inactive controller; the assert below shows that
        // waking the controller then hides it.
        box.gameObject.SetActive(true);
        controller.splashMessageBox = box;
        controller.splashCoinsShop = Scene<SplashCoinsShop>(controller.transform);
        controller.splashCoinsShop.gameObject.SetActive(true);
        // The caller's hook runs before the controller wakes, so any popup it adds is already
        // assigned when the controller starts.
        if (scene != null)
            scene(controller);
        controller.gameObject.SetActive(true);
        Assert.False(box.gameObject.activeSelf);
        // Confirms the box registered itself as the static instance that CurrencyManager and
        // MessageBox.Message go through.
        Assert.Same(box, MessageBox.instance);
        return box;
    }

    internal static string Text(Component owner, string field)
    {
        // GetField on the runtime type with NonPublic only finds fields declared on that type
        // itself, not private ones on a base class; a wrong name throws.
        return ((tk2dTextMesh)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner)).text;
    }

    internal static void Click(Component owner, string field)
    {
        var btn = (Component)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        // Clicks through the tk2dUIItem, so the click takes the same path as a real tap and
        // reaches the button's handlers.
        btn.GetComponent<tk2dUIItem>().SimulateClick();
    }


    /// <summary>
    /// The value as today's event of the shipped calendar (one runs every day) makes it where it has this target
    /// (and plane category): doubled, or a quarter off.
    /// </summary>
    internal static int Today(int value, GameEvent.EventTarget target, PlaneGetEquipment.PlaneCategory category = PlaneGetEquipment.PlaneCategory.None)
    {
        // Today's event comes from the shipped calendar; the assert makes a day without an event
        // fail visibly instead of quietly skipping the discount.
        GameEvent today = GameEventsData.ActiveGameEvent;
        Assert.NotNull(today);
        // The value passes unchanged when the event targets something else, or when it targets
        // plane categories but not this one.
        if (today.CurrentEventTarget != target || target == GameEvent.EventTarget.PlaneCategory && !today.HasCategory(category))
            return value;
        // The quarter off uses integer division, so the discount rounds down: 5000 gives 3750, and
        // 203 gives 203 - 50 = 153.
        return today.CurrentEventType == GameEvent.EventType.DoubleCount ? value * 2 : value - value / 4;
    }

    /// <summary>The equipment shop of a menu scene, open on one category.</summary>
    private static SplashEquipmentShop EquipmentShop(PlaneGetEquipment.PlaneCategory category, Action<SplashController> scene = null)
    {
        // The popups come first so that the shop's buy path has a message box and coin shop to
        // open.
        Popups(scene);
        var shop = Scene<SplashEquipmentShop>();
        shop.gameObject.AddComponent<tk2dCameraAnchor>();
        shop.gameObject.SetActive(true);
        // Opens the shop, then filters to one category; RunFrames(1) lets the cards settle before
        // the test reads them.
        shop.OpenSplash();
        shop.SortShopContentByType(category);
        EngineHost.RunFrames(1);
        return shop;
    }

    /// <summary>The category shop of a menu scene, open, with the part shop it opens.</summary>
    private static SplashCategoryShop CategoryShop()
    {
        // An empty list of active special events is set before the shop wakes, so that it is not
        // null when the shop reads it.
        CoreData.ActiveSpecialEvents = new List<string>();
        SplashCategoryShop categories = null;
        Popups(controller =>
        {
            categories = controller.splashCategoryShop = Scene<SplashCategoryShop>(controller.transform);
            ((Component)typeof(SplashCategoryShop).GetField("planeShopCategoryPrefab", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(categories)).gameObject.AddComponent<tk2dUIItem>();
            controller.splashPartShop = Scene<SplashPartsShop>();
            controller.splashPartShop.gameObject.AddComponent<tk2dCameraAnchor>();
            controller.splashPartShop.gameObject.SetActive(true);
        });
        // Registering the opened splash puts the category shop on the controller's stack, so the
        // part shop it opens can be checked as the top splash.
        SplashController.Instance.RegisterOpenedSplash(SplashController.SplashNames.SplashCategoryShop);
        EngineHost.RunFrames(1);
        return categories;
    }

    private static PlaneGetEquipment Card(Component shop, int equipmentID)
    {
        // Searches inactive and active cards alike and returns the first with the id; a missing id
        // throws, naming the id.
        foreach (PlaneGetEquipment card in shop.GetComponentsInChildren<PlaneGetEquipment>())
            if (card.equipmentID == equipmentID)
                return card;
        throw new InvalidOperationException("no card " + equipmentID);
    }

    private static Component Front(PlaneGetEquipment card, string field)
    {
        // The card's front side is a private object whose own fields are public, so two reflection
        // steps reach the button or text mesh.
        object front = typeof(PlaneGetEquipment).GetField("frontSide", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(card);
        return (Component)front.GetType().GetField(field).GetValue(front);
    }

    private static void ClickCard(PlaneGetEquipment card)
    {
        Front(card, "button").GetComponent<tk2dUIItem>().SimulateClick();
    }

    // ---------------------------------------------------------------- wallet and shortfall dialog

    [Fact]
    public void TryBuySpendsWhenAffordableAndTheBalanceIsKept()
    {
        // With 700 coins and a 500-coin price, the purchase goes through directly and 200 coins
        // are left.
        Profile(coins: 700);
        object paidFor = null;

        CurrencyManager.TryBuy(new CurrencyItem(500, CurrencyType.COINS), CurrencyManager.REASON_OF_CHANGE.buy_part, "part", s => paidFor = s);

        // The success callback receives the object passed to TryBuy, here the string "part".
        Assert.Equal("part", paidFor);
        Assert.Equal(200, Balance(CurrencyType.COINS));
        // After the in-memory currency is cleared the balance still reads 200, so the spend was
        // stored and not just held in memory.
        CurrencyManager.ClearAllCurrency();
        Assert.Equal(200, Balance(CurrencyType.COINS));
    }

    [Fact]
    public void ShortfallOffersCrystalsForTheMissingCoinsAndPaysWithThem()
    {
        // 300 coins against a 500 price leaves 200 coins missing, which the dialog prices at 2
        // crystals.
        Profile(coins: 300, crystals: 5);
        MessageBox box = Popups();
        object paidFor = null;

        CurrencyManager.TryBuy(new CurrencyItem(500, CurrencyType.COINS), CurrencyManager.REASON_OF_CHANGE.buy_part, "part", s => paidFor = s);

        // Nothing is paid and no coins move until the player accepts the offer.
        Assert.Null(paidFor);
        Assert.True(box.gameObject.activeSelf);
        // The button text is the crystal cost with the crystal label; removing the label and
        // trimming leaves just the number.
        Assert.Equal("2", Text(box, "btnText").Replace(TextPresets.CRYSTALS, string.Empty).Trim());
        Assert.Equal(300, Balance(CurrencyType.COINS));

        Click(box, "btnGetCoins");

        // Accepting spends 2 of the 5 crystals and all 300 coins, makes the purchase, and closes
        // the box.
        Assert.Equal("part", paidFor);
        Assert.Equal(3, Balance(CurrencyType.CRYSTALS));
        Assert.Equal(0, Balance(CurrencyType.COINS));
        Assert.False(box.gameObject.activeSelf);
    }

    [Fact]
    public void ShortfallClosedWithoutPayingGivesNothing()
    {
        Profile(coins: 300, crystals: 5);
        MessageBox box = Popups();
        object paidFor = null, discarded = null;

        // The second callback reports a declined purchase and gets the same object as the first
        // would.
        CurrencyManager.TryBuy(new CurrencyItem(500, CurrencyType.COINS), CurrencyManager.REASON_OF_CHANGE.buy_part, "part", s => paidFor = s, s => discarded = s);
        Click(box, "btn_x");

        Assert.Null(paidFor);
        Assert.Equal("part", discarded);
        Assert.Equal(300, Balance(CurrencyType.COINS));
        // Closing with the x leaves both balances as they were.
        Assert.Equal(5, Balance(CurrencyType.CRYSTALS));
        Assert.False(box.gameObject.activeSelf);
    }

    [Fact]
    public void MessageShowsTheNewTextOrKeepsItForLaterWhileAPopupIsOpen()
    {
        Profile();
        MessageBox box = Popups();

        // Setting Message with no popup open shows the box straight away with that text.
        MessageBox.Message = "first";
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal("first", Text(box, "messageText"));

        // A second message while the box is open does not replace the text on screen.
        MessageBox.Message = "second";
        Assert.Equal("first", Text(box, "messageText"));
        box.CloseSplash();
        // ShowOffer shows the held message and returns true; once nothing is held it returns
        // false.
        Assert.True(MessageBox.ShowOffer());
        Assert.Equal("second", Text(box, "messageText"));
        box.CloseSplash();
        Assert.False(MessageBox.ShowOffer());
    }

    // ---------------------------------------------------------------- shop

    /// <summary>Cards on sale for coins, a quarter off on their category's discount days, and the base item of each type.</summary>
    [Theory]
    [InlineData(PlaneGetEquipment.PlaneCategory.cockpits, CoreDataShop.EquipmentPackType.cockpit, 200, 5000, 49)]
    [InlineData(PlaneGetEquipment.PlaneCategory.clothes, CoreDataShop.EquipmentPackType.helmet, 201, 1000, 120)]
    public void EquipmentShopBuysAnItemWithCoinsAtTodaysPriceAndEquipsTheChosenOne(PlaneGetEquipment.PlaneCategory category, CoreDataShop.EquipmentPackType type, int id, int fullPrice, int baseId)
    {
        // 6000 coins covers either row's full price, so the purchase never reaches the shortfall
        // dialog.
        Profile(coins: 6000);
        int price = Today(fullPrice, GameEvent.EventTarget.PlaneCategory, category);
        SplashEquipmentShop shop = EquipmentShop(category);
        PlaneGetEquipment item = Card(shop, id);
        // The card shows today's price, which is what the click charges below.
        Assert.Equal(new CurrencyItem(price, CurrencyType.COINS), item.gameCoins);

        ClickCard(item);

        Assert.Equal(6000 - price, Balance(CurrencyType.COINS));
        // The discount only changes what is shown and charged; the catalogue's full price stays as
        // it was.
        Assert.Equal(fullPrice, CoreDataShop.AllEquipComplect[id].CurrencyPrice.Money);
        Assert.True(CoreDataShop.EquipmentWasPurchased(id));
        Assert.Equal(PlaneGetEquipment.PlaneState.Use, item.planeState);
        // Buying also equips the item, so it becomes the active one for its pack type.
        Assert.Equal(id, CoreDataShop.ActiveEquipmentPack[type]);

        PlaneGetEquipment other = Card(shop, baseId);
        // The base item of each type is already owned, so clicking it equips it without charge,
        // and the item bought before goes back to Purchased.
        Assert.Equal(PlaneGetEquipment.PlaneState.Purchased, other.planeState);
        ClickCard(other);

        Assert.Equal(6000 - price, Balance(CurrencyType.COINS));
        Assert.Equal(baseId, CoreDataShop.ActiveEquipmentPack[type]);
        Assert.Equal(PlaneGetEquipment.PlaneState.Purchased, item.planeState);
    }

    [Fact]
    public void StarterPackCockpitOpensThePackAndNoCardBuysAtANegativePrice()
    {
        Profile(coins: 500);
        // The hook adds the starter pack popup before the controller wakes, so the starter card
        // has a popup to open.
        SplashEquipmentShop shop = EquipmentShop(PlaneGetEquipment.PlaneCategory.cockpits,
            controller => controller.splashStarterPack = Scene<SplashStarterPack>(controller.transform));
        PlaneGetEquipment starter = Card(shop, 262);
        // Instead of a coin price, the starter card shows the GET label.
        Assert.Equal(TextPresets.Get(TextPresets.GET), ((ShadowTextMesh)Front(starter, "gameCoinsMesh")).text);

        ClickCard(starter);
        // The click opens the starter pack popup on top rather than buying the card.
        Assert.Same(SplashController.Instance.splashStarterPack, SplashController.Instance.GetTopSplash());
        ClickCard(Card(shop, 556));     // won with the Bigfoot trophy, whose pop-up takes no cards

        // Neither card was bought and the wallet is untouched.
        Assert.Equal(500, Balance(CurrencyType.COINS));
        Assert.False(CoreDataShop.EquipmentWasPurchased(262));
        Assert.False(CoreDataShop.EquipmentWasPurchased(556));
    }

    [Fact]
    public void WheelsTileShowsTheWheelCardsAndBuysPartsWhileTheyAreAffordable()
    {
        Profile(coins: 500);
        // The data path is saved before the scene is built, so the profile can be reloaded from it
        // at the end.
        string data = EngineHost.DataPath;
        SplashCategoryShop categories = CategoryShop();

        // Clicks the wheels tile only; the other tiles are left alone.
        foreach (PlaneShopCategory tile in categories.GetComponentsInChildren<PlaneShopCategory>())
            if (tile.category == PlaneGetEquipment.PlaneCategory.wheels)
                tile.GetComponent<tk2dUIItem>().SimulateClick();
        EngineHost.RunFrames(1);

        SplashPartsShop shop = SplashController.Instance.splashPartShop;
        Assert.Same(shop, SplashController.Instance.GetTopSplash());
        var shown = new List<CoreDataShop.PartType>();
        foreach (PlaneGetEquipment card in shop.GetComponentsInChildren<PlaneGetEquipment>())
            if (card.gameObject.activeSelf && card.category != PlaneGetEquipment.PlaneCategory.None)
                shown.Add(card.partType);
        Assert.Contains(CoreDataShop.PartType.wheel_sport, shown);
        // Every card shown is a wheel part, the sport wheel among them, and the xmas wheel is left
        // out.
        Assert.All(shown, part => Assert.Equal(CoreDataShop.PartCategory.Wheel, CoreDataShop.AllParts[part].Category));
        Assert.DoesNotContain(CoreDataShop.PartType.wheel_xmas, shown);

        PlaneGetEquipment wheel = Card(shop, (int)CoreDataShop.PartType.wheel_base);
        int owned = GamePartData.GetCountOfPart(CoreDataShop.PartType.wheel_base);
        int spent = 0;
        for (int i = 0; i < 2; i++)
        {
            // The full price is read again on each pass, so the card's label is compared with the
            // price at that moment before the click.
            CurrencyItem full = CoreDataShop.GetCurrencyPriceOfPart(CoreDataShop.PartType.wheel_base);
            var price = new CurrencyItem(Today(full.Money, GameEvent.EventTarget.PlaneCategory, PlaneGetEquipment.PlaneCategory.wheels), full.CurrencyType);
            Assert.Equal(price.FormattedValue, ((ShadowTextMesh)Front(wheel, "gameCoinsMesh")).text);
            spent += price.Money;
            ClickCard(wheel);
        }
        Assert.Equal(500 - spent, Balance(CurrencyType.COINS));

        // No part is added and no coins are spent.
        ClickCard(Card(shop, (int)CoreDataShop.PartType.wheel_bigfoot_front));     // won with the Bigfoot trophy
        Assert.Equal(0, GamePartData.GetCountOfPart(CoreDataShop.PartType.wheel_bigfoot_front));
        Assert.Equal(500 - spent, Balance(CurrencyType.COINS));

        // With the coins left, the steel wheel cannot be paid for, so the message box opens and no
        // wheel is added.
        ClickCard(Card(shop, (int)CoreDataShop.PartType.wheel_steel));
        Assert.True(SplashController.Instance.splashMessageBox.gameObject.activeSelf);
        Assert.Equal(0, GamePartData.GetCountOfPart(CoreDataShop.PartType.wheel_steel));

        // After a restart from the saved data, the two wheels bought and the lower balance are
        // still there, so both purchases were saved.
        DataTests.Restart(data);
        Assert.Equal(owned + 2, GamePartData.GetCountOfPart(CoreDataShop.PartType.wheel_base));
        Assert.Equal(500 - spent, Balance(CurrencyType.COINS));
    }

    [Fact]
    public void Discount25OnAPartCardStaysAtAQuarterOffOverRefreshes()
    {
        Profile();
        Popups();
        // A bare card is used, not a full shop, to check its price on its own.
        var card = Scene<PlaneGetEquipment>();
        card.category = PlaneGetEquipment.PlaneCategory.frames;
        card.SetContent(CoreDataShop.PartType.box_base);
        int full = CoreDataShop.GetCurrencyPriceOfPart(CoreDataShop.PartType.box_base).Money;
        // Two further refreshes check that the quarter off is not applied again; a full price of
        // 400 must stay at 300, not drop to 225.
        card.UpdateContent(CoreDataShop.PartType.box_base);
        card.UpdateContent(CoreDataShop.PartType.box_base);

        Assert.Equal(Today(full, GameEvent.EventTarget.PlaneCategory, PlaneGetEquipment.PlaneCategory.frames), card.gameCoins.Money);
        // The catalogue price is left undiscounted.
        Assert.Equal(full, CoreDataShop.GetCurrencyPriceOfPart(CoreDataShop.PartType.box_base).Money);
    }

    // ---------------------------------------------------------------- the calendar of game events

    [Fact]
    public void TodaysEventCountsDownOnTheGameScenesTimerButtonWhoseClickShowsIt()
    {
        RaceTests.Run(CoreData.GameState.carBuild);
        GameEvent today = GameEventsData.ActiveGameEvent;
        Assert.NotNull(today);
        // The event ends at its activation day in the current month plus its duration; the timer
        // counts down to that moment.
        DateTime end = new DateTime(DateTime.Now.Year, DateTime.Now.Month, today.DayActivated).Add(today.Duration);
        GameController controller = RaceTests.Controller();
        try
        {
            var info = SceneObjects.Make<SplashSpecialEventInfo>("SplashGameEventInfo");
            SplashController.Instance.splashGameEventInfo = info;
            BtnGameEventTimer button = controller.btnGameEventTimer;
            Assert.True(button.gameObject.activeSelf);
            string before = TextFormatter.FormatTimeHhmmss(end - DateTime.Now);
            EngineHost.RunFrames(1);
            // A second may pass during the frame, so the text may match the time left either
            // before or after it.
            Assert.Contains(SceneObjects.Field<ShadowTextMesh>(button, "timerTextMesh").text, new[] { before, TextFormatter.FormatTimeHhmmss(end - DateTime.Now) });

            button.GetComponent<tk2dUIItem>().SimulateClick();

            // Clicking the timer opens the event info on top, showing the event's description and
            // banner sprite.
            Assert.Same(info, SplashController.Instance.GetTopSplash());
            Assert.Equal(TextPresets.Get(today.DescriptionCode), SceneObjects.Field<ShadowTextMesh>(info, "descriptionTextMesh").text);
            Assert.Equal(today.SpriteBannerID, SceneObjects.Field<tk2dSprite>(info, "bannerSprite").spriteId);
        }
        finally
        {
            // The controller is turned off even if an assert fails, so its updates do not run into
            // later tests.
            controller.gameObject.SetActive(false);
        }
    }

    // ---------------------------------------------------------------- upgrade a part

    [Fact]
    public void UpgradePaysEachStepAndStopsAtTheTopLevel()
    {
        // 2000 coins covers the four upgrade steps from level 1 to level 5.
        Profile(coins: 2000);
        var menu = Scene<UpgradeMenuSplash>();
        menu.InitMenu(CoreDataShop.PartType.box_base, Vector2.zero);
        Assert.Equal(1, GamePartData.GetPartLevel(CoreDataShop.PartType.box_base));

        // Five clicks are made, one more than the number of paid steps, so the last click is the
        // one that must do nothing at the top level.
        for (int i = 0; i < 5; i++)
            Click(menu, "btnUpgrade");

        Assert.Equal(5, GamePartData.GetPartLevel(CoreDataShop.PartType.box_base));
        Func<int, int> step = cost => Today(cost, GameEvent.EventTarget.Upgrade);
        // Each step is charged today's price: 200, 300, 400 and 500 at full price, or each doubled
        // or a quarter off by the event.
        Assert.Equal(2000 - step(200) - step(300) - step(400) - step(500), Balance(CurrencyType.COINS));
        // The stored value for the part is 4, one less than the level reached.
        Assert.Equal(4, PlayerPrefs.GetInt("PropPart_" + (int)CoreDataShop.PartType.box_base));
        // The upgrade button is hidden once the part is at its top level.
        Assert.False(((GameObject)typeof(UpgradeMenuSplash).GetField("btnUpgradeGo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu)).activeSelf);
    }

    [Fact]
    public void UpgradeNotAffordableKeepsTheLevel()
    {
        // One coin less than today's price for the first step.
        int coins = Today(200, GameEvent.EventTarget.Upgrade) - 1;
        Profile(coins: coins);
        var menu = Scene<UpgradeMenuSplash>();
        menu.InitMenu(CoreDataShop.PartType.box_base, Vector2.zero);

        Click(menu, "btnUpgrade");

        // A failed upgrade keeps the level at 1 and leaves the coins as they were.
        Assert.Equal(1, GamePartData.GetPartLevel(CoreDataShop.PartType.box_base));
        Assert.Equal(coins, Balance(CurrencyType.COINS));
    }

    // ---------------------------------------------------------------- XP and level-up rewards

    [Fact]
    public void XpReachesNewLevelsAndTheLevelUpSplashPaysTheirRewardsOnce()
    {
        // An empty profile starts at level 1, and the level-up splash has nothing to show.
        Profile();
        var splash = Scene<SplashLevelUp>();
        splash.gameObject.SetActive(true);
        Assert.False(splash.CanOpenSplash());
        Assert.Equal(1, ExperienceManager.Level);

        // Adds exactly enough XP to make the total 400.
        ExperienceManager.AddExperience(new ExperienceItem(400 - ExperienceManager.Experience), "test");

        Assert.Equal(3, ExperienceManager.Level);
        // Levels 2 and 3 take 100 and 250, leaving 50 of the 400 in the current level.
        Assert.Equal(400 - 100 - 250, ExperienceManager.Experience);
        Assert.True(splash.CanOpenSplash());
        splash.OpenSplash();
        splash.CloseSplash();

        // Opening and closing the splash pays the rewards of both new levels, 200 and 300 coins.
        Assert.Equal(200 + 300, Balance(CurrencyType.COINS));
        Assert.False(splash.CanOpenSplash());
        splash.OpenSplash();
        splash.CloseSplash();
        // A second opening pays nothing more, since the rewards were already paid.
        Assert.Equal(200 + 300, Balance(CurrencyType.COINS));
    }

    // ---------------------------------------------------------------- the config and the purchase family

    [Theory]
    [InlineData(CoreDataShop.PurchaseType.LOTTERY_TICKET, 80, 0)]
    [InlineData(CoreDataShop.PurchaseType.SPINSPACK1, 8, 0)]
    [InlineData(CoreDataShop.PurchaseType.COINS_BAG, 40, 5000)]
    public void GameCurrencyEntriesChargeCrystalsBeforeTheyComplete(CoreDataShop.PurchaseType type, int crystals, int coinsGiven)
    {
        // The profile holds one crystal less than the entry's price.
        Profile(crystals: crystals - 1);
        var entry = CoreDataShop.Purchases[type];
        // The coins bag row skips this check, since its price is read from that entry and not from
        // the row data.
        if (coinsGiven == 0)
            Assert.Equal(new CurrencyItem(crystals, CurrencyType.CRYSTALS), entry.GameCurrency);
        int completed = 0;
        EventHandler done = (o, e) => completed++;
        // The catalogue entry is shared by all tests, so the handler is removed in finally to keep
        // counts from spilling into other tests.
        entry.onComplete += done;
        try
        {
            // One crystal short, the action neither completes nor spends.
            entry.PurchaseAction();
            Assert.Equal(0, completed);
            Assert.Equal(crystals - 1, Balance(CurrencyType.CRYSTALS));

            CurrencyManager.AddMoney(1, CurrencyType.CRYSTALS, CurrencyManager.REASON_OF_CHANGE.DEV);
            // With the price exactly in hand it completes once, spends every crystal and pays out
            // any coins.
            entry.PurchaseAction();
            Assert.Equal(1, completed);
            Assert.Equal(0, Balance(CurrencyType.CRYSTALS));
            Assert.Equal(coinsGiven, Balance(CurrencyType.COINS));
        }
        finally
        {
            entry.onComplete -= done;
        }
    }

    // ---------------------------------------------------------------- in-app store

    /// <summary>Starts the store as ExtentionsInitializer does and waits for the prices.</summary>
    private static void Store()
    {
        // As in a new process: the store listener keeps Unity IAP's controller in statics for the process's life.
        foreach (string field in new[] { "m_StoreController", "m_StoreExtensionProvider" })
            typeof(NativeStoreAndroidMiPay).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        // The SDK gets its two store prefabs before it wakes, and Init then starts the store.
        var sdk = Scene<RC.SDK.NativeSDK>();
        FirstScene.Set(sdk, "nativeStore", EngineHost.NewPrefab("NativeStore").AddComponent<NativeStore>());
        FirstScene.Set(sdk, "nativeStoreAndroidMiPay", EngineHost.NewPrefab("NativeStoreAndroidMiPay").AddComponent<NativeStoreAndroidMiPay>());
        sdk.gameObject.SetActive(true);
        sdk.Init();
        // Waits until the store reports its prices loaded; the test fails if that never happens.
        Assert.True(Host.RunUntil(() => NativeStore.ShopPriceIsLoaded, 100));
    }

    /// <summary>The store's product id of a shop entry, as the game's catalogue names it.</summary>
    private static string ProductID(CoreDataShop.PurchaseType type)
    {
        // Throws if the entry is not an in-app purchase.
        return ((RC.DataItem.Purchase.InApplicationPurchaseInfo)CoreDataShop.Purchases[type]).ProductID;
    }

    /// <summary>
    /// The product id of the crystal pack is read once, when the class is first used.
    /// </summary>
    private static readonly string Crystals1 = ProductID(CoreDataShop.PurchaseType.CRYSTAL_PACK);

    [Fact]
    public void StoreLoadsPricesAndAPurchaseNotPaidGivesNothing()
    {
        Profile();
        UnityEngine.Purchasing.StandInStore.ClearTestSettings();
        // The store is given a price and its formatted text for the crystal pack before it starts.
        UnityEngine.Purchasing.StandInStore.SetPrice(Crystals1, 1.99m, "USD", "$1.99");
        Store();
        // The SDK returns the store's formatted text as it is.
        Assert.Equal("$1.99", RC.SDK.NativeSDK.GetFormattedPriceByProductID(Crystals1));

        int answers = 0;
        Action answered = () => answers++;
        RC.SDK.NativeSDK.StoreSendCallbackEvent += answered;
        try
        {
            // No payment was queued, so the store answers once without a sale.
            CoreDataShop.Purchases[CoreDataShop.PurchaseType.CRYSTAL_PACK].PurchaseAction();
            Assert.True(Host.RunUntil(() => answers == 1, 100));
        }
        finally
        {
            RC.SDK.NativeSDK.StoreSendCallbackEvent -= answered;
        }
        // A purchase not paid gives no crystals and leaves the purchase counter at 0.
        Assert.Equal(0, Balance(CurrencyType.CRYSTALS));
        Assert.Equal(0, CoreData.MainData.SeqiAP);
    }

    [Fact]
    public void PaidPurchaseWhoseReceiptIsRefusedGivesNothing()
    {
        Profile();
        UnityEngine.Purchasing.StandInStore.ClearTestSettings();
        Store();
        int provided = 0;
        NativeStore.Instance.ContentWasProvided += t => provided++;

        // The next purchase of the crystal pack is marked as paid, so it reaches the store's
        // answer.
        UnityEngine.Purchasing.StandInStore.PayNext(Crystals1);
        CoreDataShop.Purchases[CoreDataShop.PurchaseType.CRYSTAL_PACK].PurchaseAction();
        EngineHost.RunFrames(10);

        // Even with payment the content is never provided, and both the crystals and the purchase
        // counter stay at 0.
        Assert.Equal(0, provided);
        Assert.Equal(0, Balance(CurrencyType.CRYSTALS));
        Assert.Equal(0, CoreData.MainData.SeqiAP);
    }

    [Theory]
    [InlineData(CoreDataShop.PurchaseType.CRYSTAL_PACK, 80)]
    [InlineData(CoreDataShop.PurchaseType.CRYSTAL_SACK, 200 + 40)]
    public void ProvidedContentIsGrantedByTheProductsType(CoreDataShop.PurchaseType product, int crystals)
    {
        Profile();
        Store();

        // Calls the delivery step straight away with a purchased state, skipping the store's flow.
        NativeStore.Instance.ProvideContent(ProductID(product), "tx", NativeStore.RCTransactionState.Purchased);

        // The crystals granted follow from the product's type in the catalogue.
        Assert.Equal(crystals, Balance(CurrencyType.CRYSTALS));
    }

    [Fact]
    public void ProvidedStarterPackGivesItsParts()
    {
        Profile();
        Store();

        NativeStore.Instance.ProvideContent(ProductID(CoreDataShop.PurchaseType.STARTER_PACK), "tx", NativeStore.RCTransactionState.Purchased);

        // The starter pack gives two of its wheels and marks equipment 262 as bought.
        Assert.Equal(2, GamePartData.GetCountOfPart(CoreDataShop.PartType.wheel_starterpack));
        Assert.True(CoreDataShop.EquipmentWasPurchased(262));
    }

    [Fact]
    public void CrystalShortfallOpensTheCoinShopWithStorePricesAndItsConversionPays()
    {
        // 50 crystals against an 80-crystal ticket; the store price is set so the coin shop can
        // show it.
        Profile(crystals: 50);
        UnityEngine.Purchasing.StandInStore.ClearTestSettings();
        UnityEngine.Purchasing.StandInStore.SetPrice(Crystals1, 1.99m, "USD", "$1.99");
        Store();
        MessageBox box = Popups();
        SplashCoinsShop shop = SplashController.Instance.splashCoinsShop;
        object paidFor = null;

        CurrencyManager.TryBuy(new CurrencyItem(80, CurrencyType.CRYSTALS), CurrencyManager.REASON_OF_CHANGE.buy_ticket, "ticket", s => paidFor = s);
        // For a crystal shortfall, the dialog's button opens the coin shop instead of paying.
        Click(box, "btnGetCoins");

        Assert.Null(paidFor);
        Assert.Equal(50, Balance(CurrencyType.CRYSTALS));
        Assert.True(shop.gameObject.activeSelf);
        var planes = new Dictionary<CoreDataShop.PurchaseType, PlaneGetCoins>();
        // Cards are keyed by purchase type; those without purchase info are skipped.
        foreach (PlaneGetCoins plane in shop.GetComponentsInChildren<PlaneGetCoins>())
            if (plane.PurchaseInfo != null)
                planes[plane.PurchaseInfo.PurchaseType] = plane;
        // The crystal pack's card shows the price the store reported.
        Assert.Equal("$1.99", Text(planes[CoreDataShop.PurchaseType.CRYSTAL_PACK], "priceText"));

        // One frame passes first so the coin shop finishes setting up its cards before the click.
        EngineHost.RunFrames(1);
        Click(planes[CoreDataShop.PurchaseType.COINS_BAG], "buyButton");

        // The coins bag costs 40 crystals, so 50 becomes 10 and 5000 coins are added.
        Assert.Equal(10, Balance(CurrencyType.CRYSTALS));
        Assert.Equal(5000, Balance(CurrencyType.COINS));
    }

    [Fact]
    public void OldProfileGetsXpForItsContentOnceAndNoLevelUpRewards()
    {
        Profile();
        // Owning a piece of equipment and a part gives the profile content that is worth XP.
        CoreDataShop.PurchaseEquipment(200);
        GamePartData.AddNewPart(CoreDataShop.PartType.box_base);
        int content = ExperiencyByContentConvertor.CalculateXPByData();
        // XP is reset and the start count set to 2, so the profile looks like an older one with no
        // XP recorded.
        ExperienceManager.ResetExpAndLvl();
        CoreData.MainData.CountOfStartingGame = 2;

        ExperiencyByContentConvertor.CalculateUserXP();
        // The second call must add nothing, so the XP is granted once.
        ExperiencyByContentConvertor.CalculateUserXP();
        var splash = Scene<SplashLevelUp>();
        splash.gameObject.SetActive(true);

        Assert.Equal(content, ExperienceManager.ExperienceTotal);
        // The content XP lifts the level above 1, but the level-up splash has no rewards to show.
        Assert.True(ExperienceManager.Level > 1);
        Assert.False(splash.CanOpenSplash());
    }
}
