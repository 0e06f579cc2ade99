/*
 * Handles a pickup that is collected when a 2D collider enters its trigger. Start picks a reaction
 * delegate by loot type and records the starting position and colors. OnTriggerEnter2D runs that
 * reaction once, plays a sound, then floats the pickup upward while fading it, and deactivates it
 * at the end. Collected instances are kept in a shared static list, so ActivateLootsOfType can
 * reset them and show them again. Region enter/exit reports and camera visibility changes are
 * forwarded through static events.
 */
using DG.Tweening;
using RC;
using static RC.CoreData;
using RC.DataItem;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseLoot : MonoBehaviour
{
    /// <summary>
    /// The numeric value of each member is used directly as the icon's sprite id, so changing a
    /// value changes which sprite is shown.
    /// </summary>
    public enum LootType
    {
        Money00 = 67,
        Money01 = 176,
        Money03 = 177,
        Money05 = 5,
        Battary = 69,
        DropBox = 68,
        Pumpkin = 89,
        Token = 108,
        HalloweenBox1 = 323,
        HalloweenBox2 = 322,
        Candy = 598
    }

    [UnityEngine.SerializeField]
    protected string id;

    /// <summary>
    /// Global multiplier applied to coin rewards before they are truncated to int; see
    /// dropBoxReaction for a worked number.
    /// </summary>
    [HideInInspector]
    public static float CoeffCoins = 1f;

    [SerializeField]
    protected LootType lootTypeCash;

    /// <summary>
    /// Set on collection. It blocks repeat collection and region updates until ActivateLootsOfType
    /// clears it.
    /// </summary>
    private bool isEmpty;

    [SerializeField]
    protected tk2dSprite icon;

    [SerializeField]
    protected tk2dSprite glow;

    [SerializeField]
    protected tk2dTextMesh coinsCoutMesh;

    [SerializeField]
    public float indicationDistanceX;

    [SerializeField]
    public float indicationDistanceMaxY;

    [SerializeField]
    public float indicationDistanceMinY;

    /// <summary>
    /// Shared by every instance. Entries are added on collection, and the list is emptied whenever
    /// any instance runs Start.
    /// </summary>
    public static List<BaseLoot> allCollectedLootsList = new List<BaseLoot>();

    /// <summary>
    /// Global switch read by canGetLoot; while it is false nothing can be collected.
    /// </summary>
    public static bool EnableLoot = true;

    public static Action<bool, bool, BaseLoot> VisibleRegionAction = delegate (bool regionIsActive, bool lootOnFocus, BaseLoot instance) {
    };

    public static Action<bool, bool, BaseLoot> LootVisibilityChanged = delegate (bool lootOnFocus, bool regionIsActive, BaseLoot instance) {
    };

    public Action LootWasActivated = delegate () {
    };

    [UnityEngine.SerializeField]
    private BatteryIndicationRegion region;

    private Vector3 startPos;

    private Color iconStartColor;

    private Color glowStartColor;

    private const float lootAnimationTime = 0.85f;

    private const float ozDefPosition = 1f;

    private bool regionIsActiveCache;

    private bool lootOnFocusCache;

    /// <summary>
    /// Starts as a no-op. Types that Start gives no reaction, such as Money00 and the Halloween
    /// boxes, still animate and play a sound when collected but grant nothing.
    /// </summary>
    private Action gotLoot = delegate () {
    };

    private Transform lootTransformCash;

    private Transform glowTransformDefault;

    private Transform glowTransformCash;

    private bool regionIsActive
    {
        get
        {
            return regionIsActiveCache;
        }
        set
        {
            regionIsActiveCache = value;
            // Raised on every assignment, even when the value is unchanged.
            VisibleRegionAction(regionIsActiveCache, lootOnFocus, this);
        }
    }

    private bool lootOnFocus
    {
        get
        {
            return lootOnFocusCache;
        }
        set
        {
            lootOnFocusCache = value;
            // Losing focus is always reported; gaining focus is reported only while the region is
            // active.
            if (!lootOnFocusCache || (regionIsActive && lootOnFocusCache))
            {
                LootVisibilityChanged(lootOnFocusCache, regionIsActive, this);
            }
        }
    }

    /// <summary>
    /// Cached on first read. This transform is the one that is moved on collection and repositioned
    /// on reset.
    /// </summary>
    public Transform lootTransform
    {
        get
        {
            if (lootTransformCash == null)
            {
                lootTransformCash = base.gameObject.transform;
            }
            return lootTransformCash;
        }
        set
        {
            lootTransformCash = value;
        }
    }

    protected Transform glowTransform
    {
        get
        {
            if (glowTransformCash == null)
            {
                glowTransformCash = glow.transform;
            }
            return glowTransformCash;
        }
        set
        {
            glowTransformCash = value;
        }
    }

    public LootType lootType
    {
        get
        {
            return lootTypeCash;
        }
        set
        {
            lootTypeCash = value;
            // updateType dereferences icon, so it is skipped while icon is unassigned.
            if (icon != null)
            {
                updateType();
            }
        }
    }

    protected void updateType()
    {
        if (icon.spriteId != (int)lootTypeCash)
        {
            icon.SetSprite((int)lootTypeCash);
        }
    }

    protected void setDefaultOzPosition()
    {
        // Forces local z to 1 only when it differs, leaving x and y unchanged.
        if (lootTransform.localPosition.z != 1f)
        {
            lootTransform.localPosition = new Vector3(lootTransform.localPosition.x, lootTransform.localPosition.y, 1f);
        }
    }

    /// <summary>
    /// Called when the collection move tween completes.
    /// </summary>
    protected virtual void destroyObject()
    {
        base.gameObject.SetActive(value: false);
    }

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable means a deactivated pickup receives no
        // region events.
        if (region != null)
        {
            region.RegionTriggered += regionAction;
        }
    }

    protected virtual void Start()
    {
        // Every instance clears the shared list as it starts, so the list only holds pickups
        // collected after the most recent Start.
        allCollectedLootsList.Clear();
        // ActivateLootsOfType restores these recorded values.
        startPos = lootTransform.position;
        iconStartColor = icon.color;
        glowStartColor = glow.color;
        coinsCoutMesh.gameObject.SetActive(value: false);
        if (region != null)
        {
            // Sizes the region's collider from the three distances; OnDrawGizmos draws the same
            // box.
            region.GenerateVisibilityCollider(indicationDistanceX, indicationDistanceMaxY, indicationDistanceMinY);
        }
        switch (lootTypeCash)
        {
            case LootType.Battary:
                gotLoot = battaryReaction;
                lootTransform.gameObject.AddComponent<MeshRenderer>();
                break;
            case LootType.DropBox:
                gotLoot = dropBoxReaction;
                break;
            case LootType.Money01:
                gotLoot = addCoinsForMoneyLoot;
                break;
            case LootType.Money03:
                gotLoot = addCoinsForMoneyLoot;
                break;
            case LootType.Money05:
                gotLoot = addCoinsForMoneyLoot;
                break;
            case LootType.Pumpkin:
                // Outside SpecialEvent mode a pumpkin keeps the no-op reaction and stays visible.
                if (CoreData.gameMode.Id != CoreData.GameModeId.SpecialEvent)
                {
                    break;
                }
                // A pumpkin whose id is already recorded as found is hidden at start, so it cannot
                // be collected again; tokens work the same way below.
                if (CoreData.CurrentLevel.SpecialEvent.Loot.WasFounded(id))
                {
                    base.gameObject.SetActive(value: false);
                }
                else
                {
                    gotLoot = pumpkinReaction;
                }
                break;
            case LootType.Token:
                if (CoreDataShop.Xmas2016EventItem.Loot.WasFounded(id))
                {
                    base.gameObject.SetActive(value: false);
                }
                else
                {
                    gotLoot = tokenReaction;
                }
                break;
            case LootType.Candy:
                // Candy is always hidden at start.
                base.gameObject.SetActive(value: false);
                break;
        }
        // Runs for every type, hidden ones included, to apply the type's sprite and set z to 1.
        updateType();
        setDefaultOzPosition();
    }

    private void OnDisable()
    {
        if (region != null)
        {
            region.RegionTriggered -= regionAction;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Any 2D collider entering the trigger counts; the other collider is not inspected.
        if (canGetLoot())
        {
            if (!isEmpty)
            {
                // Marking the pickup empty first means a second trigger during the 0.85 s
                // animation does nothing.
                isEmpty = true;
                allCollectedLootsList.Add(this);
                gotLoot();
                LootWasActivated();
                StartCoroutine(activeLootFx());
                // The target is 2.5 units straight up. The move and both fades share the same 0.85
                // s linear timing, and the end of the move deactivates the object.
                Vector3 endValue = new Vector3(lootTransform.position.x, lootTransform.position.y + 2.5f, lootTransform.position.z);
                // Sprites that are already effectively transparent are not faded.
                if (icon.color.a > 0.001f)
                {
                    icon.DOColor(ColorPresets.TRANSPARENT, 0.85f).SetEase(Ease.Linear);
                }
                if (glow.color.a > 0.001f)
                {
                    glow.DOColor(ColorPresets.TRANSPARENT, 0.85f).SetEase(Ease.Linear);
                }
                lootTransform.DOMove(endValue, 0.85f).SetEase(Ease.Linear).OnComplete(destroyObject);
            }
        }
    }

    private IEnumerator activeLootFx()
    {
        AudioManager.PlayLootFx(lootTypeCash);
        yield return null;
    }

    protected virtual void OnBecameVisible()
    {
        lootOnFocus = true;
    }

    protected virtual void OnBecameInvisible()
    {
        lootOnFocus = false;
    }

    private void OnDrawGizmos()
    {
        if (lootTypeCash == LootType.Battary)
        {
            // Example with scale k = METRIC_COEFF, X 10, MaxY 4, MinY 2: the center is offset
            // (-5k, +1k) and the size is 10k by 6k. The box therefore spans x from -10k to 0 and y
            // from -2k to +4k around the pickup.
            Gizmos.DrawWireCube(new Vector3(base.transform.position.x - (indicationDistanceX * CarBlackBox.METRIC_COEFF) / 2f, base.transform.position.y + (indicationDistanceMaxY - indicationDistanceMinY) * CarBlackBox.METRIC_COEFF / 2f), new Vector3(indicationDistanceX * CarBlackBox.METRIC_COEFF, (indicationDistanceMaxY + indicationDistanceMinY) * CarBlackBox.METRIC_COEFF));
        }
    }

    private void regionAction(bool isActive)
    {
        // Once collected, region changes are ignored, so an empty pickup raises no further region
        // events.
        if (!isEmpty)
        {
            regionIsActive = isActive;
        }
    }

    private void battaryReaction()
    {
        GameController.needActiveSplashEnd = false;
        // Refills energy to energyRealLimit and counts one more jerrycan. Setting regionIsActive
        // to false then raises VisibleRegionAction with false.
        CoreData.CurrentLevel.energy = CoreData.CurrentLevel.energyRealLimit;
        CoreData.CurrentLevel.totalJerrycansCollected++;
        regionIsActive = false;
    }

    private void dropBoxReaction()
    {
        if (!canGetLoot())
        {
            return;
        }
        // Example: 33 coins with CoeffCoins 1.5 gives 49.5, truncated to 49. A loot-targeted
        // DoubleCount event makes it 98, and the doubled value is both added and counted in
        // totalCoinsCollected.
        int coins = (int)(CoreDataShop.CoinsInDropBox * CoeffCoins);
        if (GameEventsData.SomeGameEventIsActive)
        {
            GameEvent activeGameEvent = GameEventsData.ActiveGameEvent;
            if (activeGameEvent.CurrentEventTarget == GameEvent.EventTarget.Loots && activeGameEvent.CurrentEventType == GameEvent.EventType.DoubleCount)
            {
                coins *= 2;
            }
        }
        CoreData.CurrentLevel.addCoin(coins);
        CoreData.CurrentLevel.totalCoinsCollected += coins;
        CoreData.CurrentLevel.countOfBox++;
        coinsCoutMesh.gameObject.SetActive(value: true);
        // Shows the awarded amount, doubling included, above the pickup while it fades.
        coinsCoutMesh.text = "+" + TextFormatter.FormatNumber(coins);
        coinsCoutMesh.Commit();
        // After collection the icon switches to the Money00 sprite id.
        icon.SetSprite(67);
    }

    private void addCoinsForMoneyLoot()
    {
        if (!canGetLoot())
        {
            return;
        }
        // Types with no entry in LootCoins award nothing. Others get the same multiplier,
        // truncation and doubling as dropBoxReaction.
        if (CoreDataShop.LootCoins.ContainsKey(lootTypeCash))
        {
            int coins = (int)(CoreDataShop.LootCoins[lootTypeCash] * CoeffCoins);
            if (GameEventsData.SomeGameEventIsActive)
            {
                GameEvent activeGameEvent = GameEventsData.ActiveGameEvent;
                if (activeGameEvent.CurrentEventTarget == GameEvent.EventTarget.Loots && activeGameEvent.CurrentEventType == GameEvent.EventType.DoubleCount)
                {
                    coins *= 2;
                }
            }
            CoreData.CurrentLevel.addCoin(coins);
            CoreData.CurrentLevel.totalCoinsCollected += coins;
        }
    }

    private void pumpkinReaction()
    {
        if (canGetLoot() && CoreData.gameMode.Id == CoreData.GameModeId.SpecialEvent)
        {
            SpecialLoot loot = CoreData.CurrentLevel.SpecialEvent.Loot;
            // Records this id as found, so Start hides the pumpkin next time. It then shows a
            // found/needed counter, shifted left, instead of a coin amount.
            loot.SetLootFounded(id);
            coinsCoutMesh.gameObject.SetActive(value: true);
            coinsCoutMesh.transform.localPosition = new Vector3(-1.13f, 0f, coinsCoutMesh.transform.localPosition.z);
            coinsCoutMesh.text = loot.SpecialLootsFounded + "/" + loot.SpecialLootNeeded;
            coinsCoutMesh.Commit();
            icon.SetSprite(89);
        }
    }

    private void tokenReaction()
    {
        // Same flow as pumpkinReaction, but tracked in the Xmas2016EventItem loot and with no
        // game-mode check.
        if (canGetLoot())
        {
            SpecialLoot loot = CoreDataShop.Xmas2016EventItem.Loot;
            loot.SetLootFounded(id);
            coinsCoutMesh.gameObject.SetActive(value: true);
            coinsCoutMesh.transform.localPosition = new Vector3(-1.13f, 0f, coinsCoutMesh.transform.localPosition.z);
            coinsCoutMesh.text = loot.SpecialLootsFounded + "/" + loot.SpecialLootNeeded;
            coinsCoutMesh.Commit();
            icon.SetSprite(108);
        }
    }

    private void addCandy()
    {
        if (canGetLoot())
        {
            CoreData.CurrentLevel.addCandy(1);
        }
    }

    private static bool canGetLoot()
    {
        // Collection is refused while loot is disabled globally or the game is in the main menu or
        // restarting.
        if (!EnableLoot || CoreData.gameState == CoreData.GameState.mainMenu || CoreData.gameState == CoreData.GameState.restart)
        {
            return false;
        }
        return true;
    }

    public static void ActivateLootsOfType(LootType _lootType)
    {
        // The loop walks the original list while entries are removed from a copy. Reassigning the
        // field inside the loop does not change which list the foreach is walking.
        List<BaseLoot> list = new List<BaseLoot>(allCollectedLootsList);
        foreach (BaseLoot allCollectedLoots in allCollectedLootsList)
        {
            if (allCollectedLoots.lootType == _lootType)
            {
                list.Remove(allCollectedLoots);
                // Clearing isEmpty allows collection again, and position and colors return to the
                // values from Start. Matching entries leave the list; other types remain in it.
                allCollectedLoots.isEmpty = false;
                allCollectedLoots.gameObject.SetActive(value: true);
                allCollectedLoots.lootTransform.position = allCollectedLoots.startPos;
                allCollectedLoots.icon.color = allCollectedLoots.iconStartColor;
                allCollectedLoots.glow.color = allCollectedLoots.glowStartColor;
            }
            allCollectedLootsList = list;
        }
    }
}
