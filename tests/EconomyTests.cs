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

/// <summary>Wallet, shortfall dialog, shop, upgrades, XP and level-up rewards.</summary>
public class EconomyTests
{
    // ---------------------------------------------------------------- helpers

    /// <summary>A fresh profile with the shipped catalogue and config, and this wallet.</summary>
    private static void Profile(int coins = 0, int crystals = 0)
    {
        Host.Fresh();
        CurrencyManager.ClearAllCurrency();
        CoreDataLoader.LoadContentFromAsset();
        CoreDataLoader.ClearAllLoadedPointer();
        CoreDataLoader.LoadAllData();
        Assert.True(CoreDataConfigLoader.StartParsingConfig(ConfigJson().ToString(), true));
        CurrencyManager.SetMoney(coins, CurrencyType.COINS);
        CurrencyManager.SetMoney(crystals, CurrencyType.CRYSTALS);
    }

    private static JObject ConfigJson()
    {
        var dir = new FileInfo(typeof(EconomyTests).Assembly.Location).Directory;
        while (!Directory.Exists(Path.Combine(dir.FullName, "001_RC")))
            dir = dir.Parent;
        JObject config = JObject.Parse(File.ReadAllText(Path.Combine(dir.FullName, "001_RC", "Config", "game_config.json")));
        config["hash"] = "shipped";
        return config;
    }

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
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        if (parent != null)
            go.transform.parent = parent;
        return (T)Part(go, typeof(T), 0);
    }

    private static Component Part(GameObject go, Type type, int depth)
    {
        if (typeof(BaseButton).IsAssignableFrom(type) && go.GetComponent<tk2dUIItem>() == null)
            go.AddComponent<tk2dUIItem>();
        var component = (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(go, null);
        if (component is BaseButton)
            FirstScene.Set(component, "uiItem", go.GetComponent<tk2dUIItem>());
        if (component is ShadowTextMesh)
            ((ShadowTextMesh)component).needToTranslate = false;
        Fill(component, go.transform, depth);
        return component;
    }

    private static void Fill(object target, Transform owner, int depth)
    {
        for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                    continue;
                Type ft = f.FieldType;
                object value = f.GetValue(target);
                if (ft.IsArray && value == null)
                {
                    f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                }
                else if (ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && ft.Assembly == typeof(CoreData).Assembly)
                {
                    object boxed = value;
                    Fill(boxed, owner, depth);
                    f.SetValue(target, boxed);
                }
                else if (value == null && depth < 3 && (ft == typeof(GameObject) || ft == typeof(Transform)
                         || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !typeof(SplashBase).IsAssignableFrom(ft))))
                {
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

    /// <summary>The popup controller of a menu scene holding a message box.</summary>
    private static MessageBox Popups()
    {
        new GameObject("Camera").AddComponent<Camera>().gameObject.AddComponent<tk2dCamera>();
        var controller = Scene<SplashController>();
        var box = Scene<MessageBox>(controller.transform);
        box.gameObject.SetActive(true);
        controller.splashMessageBox = box;
        controller.gameObject.SetActive(true);
        Assert.False(box.gameObject.activeSelf);
        Assert.Same(box, MessageBox.instance);
        return box;
    }

    private static string Text(Component owner, string field)
    {
        return ((tk2dTextMesh)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner)).text;
    }

    private static void Click(Component owner, string field)
    {
        var btn = (Component)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        btn.GetComponent<tk2dUIItem>().SimulateClick();
    }

    // ---------------------------------------------------------------- 6. wallet and shortfall dialog

    [Fact]
    public void TryBuySpendsWhenAffordableAndTheBalanceIsKept()
    {
        Profile(coins: 700);
        object paidFor = null;

        CurrencyManager.TryBuy(new CurrencyItem(500, CurrencyType.COINS), CurrencyManager.REASON_OF_CHANGE.buy_part, "part", s => paidFor = s);

        Assert.Equal("part", paidFor);
        Assert.Equal(200, Balance(CurrencyType.COINS));
        CurrencyManager.ClearAllCurrency();
        Assert.Equal(200, Balance(CurrencyType.COINS));
    }

    [Fact]
    public void ShortfallOffersCrystalsForTheMissingCoinsAndPaysWithThem()
    {
        Profile(coins: 300, crystals: 5);
        MessageBox box = Popups();
        object paidFor = null;

        CurrencyManager.TryBuy(new CurrencyItem(500, CurrencyType.COINS), CurrencyManager.REASON_OF_CHANGE.buy_part, "part", s => paidFor = s);

        Assert.Null(paidFor);
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal("2", Text(box, "btnText").Replace(TextPresets.CRYSTALS, string.Empty).Trim());
        Assert.Equal(300, Balance(CurrencyType.COINS));

        Click(box, "btnGetCoins");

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

        CurrencyManager.TryBuy(new CurrencyItem(500, CurrencyType.COINS), CurrencyManager.REASON_OF_CHANGE.buy_part, "part", s => paidFor = s, s => discarded = s);
        Click(box, "btn_x");

        Assert.Null(paidFor);
        Assert.Equal("part", discarded);
        Assert.Equal(300, Balance(CurrencyType.COINS));
        Assert.Equal(5, Balance(CurrencyType.CRYSTALS));
        Assert.False(box.gameObject.activeSelf);
    }

    [Fact]
    public void MessageShowsTheNewTextOrKeepsItForLaterWhileAPopupIsOpen()
    {
        Profile();
        MessageBox box = Popups();

        MessageBox.Message = "first";
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal("first", Text(box, "messageText"));

        MessageBox.Message = "second";
        Assert.Equal("first", Text(box, "messageText"));
        box.CloseSplash();
        Assert.True(MessageBox.ShowOffer());
        Assert.Equal("second", Text(box, "messageText"));
        box.CloseSplash();
        Assert.False(MessageBox.ShowOffer());
    }
}
