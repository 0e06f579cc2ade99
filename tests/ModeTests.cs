using System;
using System.Linq;
using System.Reflection;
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
        new GameObject("Camera").AddComponent<Camera>().gameObject.AddComponent<tk2dCamera>();
    }

    private static T prefab<T>() where T : Component
    {
        return EngineHost.NewPrefab(typeof(T).Name).AddComponent<T>();
    }

    /// <summary>
    /// A component on an inactive object, its unset serialized engine/tk2d parts (and buttons)
    /// filled with child objects the way the scene holds them; the caller activates it.
    /// </summary>
    private static T build<T>(string name = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        fill(component);
        return component;
    }

    private static void fill(Component component)
    {
        for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(component) != null)
                    continue;
                if (f.FieldType == typeof(tk2dUIItem))
                {
                    f.SetValue(component, component.GetComponent<tk2dUIItem>() ?? component.gameObject.AddComponent<tk2dUIItem>());
                    continue;
                }
                bool part = typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract
                    && (f.FieldType.Assembly == typeof(tk2dTextMesh).Assembly || typeof(RC.UI.BaseButton).IsAssignableFrom(f.FieldType)
                        || f.FieldType == typeof(RC2.Page) || f.FieldType == typeof(ShadowTextMesh));
                if (f.FieldType == typeof(GameObject) || part)
                {
                    var child = new GameObject(f.Name);
                    child.transform.parent = component.transform;
                    if (part)
                    {
                        Component c = (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(f.FieldType).Invoke(child, null);
                        if (c is RC.UI.BaseButton || c is ShadowTextMesh)
                            fill(c);
                        f.SetValue(component, c);
                    }
                    else
                    {
                        f.SetValue(component, child);
                    }
                }
            }
        }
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

    /// <summary>Part ids the player can still get, for gift slots.</summary>
    private static int[] missingParts(int count)
    {
        return CoreDataShop.AllParts.Where(p => p.Value.CountOfParts > 0 && RC.RoverPart.GamePartData.GetCountOfPart(p.Key) == 0)
            .Select(p => (int)p.Key).Take(count).ToArray();
    }

    /// <summary>The collection page with one gift slot per (part id, useful) pair.</summary>
    private static XmasCollection xmasCollection(params object[] slots)
    {
        XmasCollection collection = build<XmasCollection>();
        var container = new GameObject("container");
        FirstScene.Set(collection, "container", container.transform);
        container.transform.parent = collection.transform;
        var row = new GameObject("row");
        row.transform.parent = container.transform;
        for (int i = 0; i < slots.Length; i += 2)
        {
            XmasPartSlot slot = build<XmasPartSlot>();
            slot.gameObject.SetActive(true);
            slot.transform.parent = row.transform;
            slot.type = XmasPartSlot.SlotType.Part;
            slot.id = (int)slots[i];
            slot.isUseful = (bool)slots[i + 1];
        }
        collection.gameObject.SetActive(true);
        collection.UpdateView();
        return collection;
    }

    [Fact]
    public void XmasGiftPoolHoldsEachGiftOnce()
    {
        freshWithData();
        int[] ids = missingParts(2);
        CoreDataShop.PurchaseEquipment(CoreDataShop.XMAS2015_XMAS1_CABIN);
        XmasCollection.NumberOfGifts = 0;
        XmasCollection collection = xmasCollection(ids[0], true, ids[1], false);

        int gift = collection.GenGift();

        int[] given = new[] { gift }.Concat(PlayerPrefsX.GetIntArray("Xmas2016Pull")).OrderBy(id => id).ToArray();
        Assert.Equal(ids.OrderBy(id => id).ToArray(), given);
    }

    [Fact]
    public void XmasBoxStoresTheReplacementOfAGiftAlreadyOwned()
    {
        freshWithData();
        int[] ids = missingParts(1);
        CoreDataShop.PurchaseEquipment(CoreDataShop.XMAS2015_XMAS1_CABIN);
        XmasCollection.NumberOfGifts = 0;
        xmasCollection(ids[0], true);
        PropertyInfo gift = typeof(XmasBox).GetProperty("gift", BindingFlags.Static | BindingFlags.NonPublic);
        gift.SetValue(null, CoreDataShop.XMAS2015_XMAS1_CABIN);

        Assert.Equal(ids[0], gift.GetValue(null));
        Assert.Equal(ids[0], PlayerPrefs.GetInt("Xmas2016Gift"));
        Assert.Equal(ids[0], gift.GetValue(null));
    }

    [Fact]
    public void XmasOfferShownTwiceClosesOnce()
    {
        freshWithData();
        RC.UI.XmasEventOffer offer = build<RC.UI.XmasEventOffer>();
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
}
