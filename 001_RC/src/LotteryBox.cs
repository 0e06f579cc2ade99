/*
 * Drives the lottery ticket box. It watches the ticket balance, switches the box between a "tap
 * and match" prompt and a cost/buy view, and turns the lottery menu's cells on or off to match.
 * OnEnable subscribes to balance, store-price and info-button events, applies the current balance
 * at once, and then offers again any prize still saved under the "LotteryGift" key. saveWinnedGift
 * queues a won prize on the prize splash and persists it; when the splash returns the gift,
 * giveGiftAction grants it, stores the pool status, deletes the saved key and resets the play
 * field. Buying a ticket spends game currency, and its completion callback provides tickets, which
 * changes the balance and refreshes the view.
 */
using System;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class LotteryBox : MonoBehaviour {
    /// <summary>
    /// Used to look up the ticket's game-currency price for both the cost label and buyTicket.
    /// </summary>
    RC.CoreDataShop.PurchaseType purchaseType = RC.CoreDataShop.PurchaseType.LOTTERY_TICKET;

    // TAP & MATCH
    const int TAP_AND_MATCH = 0;
    /// <summary>
    /// Both indices follow the order in which Awake adds objects to the switcher: the tap-and-match
    /// text first (0), then the buy button container (1).
    /// </summary>
    const int COST = 1;

    //Menu
    [Header("Menu")]
    [SerializeField] LotteryMenu lotteryMenu;
    
    // Buy button

    [Header("buyBt")]
    [SerializeField] GameObject buyBtnContainer;
    [SerializeField] ShadowTextMesh buyBtnTitleText;
    [SerializeField] tk2dUIItem buyBtn;
    [SerializeField] tk2dUIItem infoBtn;
    [SerializeField] RC2.ObjectSwitcher switcher;
    [SerializeField] Transform buyBtnConst;

    [SerializeField] ShadowTextMesh TapAndMatchTextMesh;
    [SerializeField] ShadowTextMesh CostTextMesh;

    /// <summary>
    /// Write-only state. Repeated values return early, so buyTicket is attached to the buy button
    /// at most once per switch to NoTickets and detached on HasTicket. statCache starts at None, so
    /// the first assignment always takes effect.
    /// </summary>
    BoxStats stat {
        set {
            if (statCache == value)
                return;

            statCache = value;
            switch (statCache) {
                case BoxStats.HasTicket:
                    pulseTween = null;
                    buyBtn.OnClick -= buyTicket;
                    switcher.Switch(TAP_AND_MATCH);
                break;

                case BoxStats.NoTickets:
                    pulseAnimation();
                    // Shows the game-currency price. UpdateTicketPrice may later overwrite the
                    // same label with the store's formatted price.
                    var cost = TextFormatter.FormatCurrency(RC.CoreDataShop.GetGameCurrencyByPurchaseType(this.purchaseType));
                    switcher.Switch(COST);
                    CostTextMesh.setText(cost);
                    buyBtn.OnClick += buyTicket;
                break;
            }
        }
    }

    // Others

    [Header("Other")]
    [SerializeField] ShadowTextMesh infoText;

    /// <summary>
    /// Holds the running pulse tween; the setter hands it by ref to DOEAnimation.SetTween, which
    /// decides how the cached value is replaced.
    /// </summary>
    Tween pulseTweenCache;
    Tween pulseTween {
        set {
            DOEAnimation.SetTween(ref pulseTweenCache, value);
        }
    }

    /// <summary>
    /// Awake runs before OnEnable, so ticketsCache exists before OnEnable subscribes to it. The buy
    /// container stays hidden until the switcher picks a view.
    /// </summary>
    void Awake() {
        ticketsCache = RC.Currency.CurrencyManager.GetCurrency(RC.Currency.CurrencyType.TICKET);
        buyBtnContainer.SetActive(false);
        switcher.AddObject(TapAndMatchTextMesh.gameObject);
        switcher.AddObject(buyBtnContainer);
    }

    LotteryCollection collection;
    /// <summary>
    /// The handler is called right after subscribing so the box matches the current balance without
    /// waiting for a change. The saved-prize check comes last and opens the splash over the
    /// refreshed box.
    /// </summary>
    void OnEnable() {
        collection = LotteryCollection.Instance;
        ticketsCache.onBalanceChange += OnTicketBalanceChangedAction;
        RC.SDK.NativeSDK.ShopPriceWasLoaded += shopPriceWasLoadedAction;
        RC.SDK.NativeSDK.StoreSendCallbackEvent += storeSendCallbackEvent;
        infoBtn.OnClick += infoButtonClickedAction;
        OnTicketBalanceChangedAction();
        switcher.OnEnable();

        checkUngivedPrize();
    }

    void OnDisable() {
        ticketsCache.onBalanceChange -= OnTicketBalanceChangedAction;
        RC.SDK.NativeSDK.ShopPriceWasLoaded -= shopPriceWasLoadedAction;
        RC.SDK.NativeSDK.StoreSendCallbackEvent -= storeSendCallbackEvent;
        infoBtn.OnClick -= infoButtonClickedAction;
        switcher.OnDisable();
    }

    //Animation
    void resetBuyBtnContainer() {
        buyBtnContainer.SetActive(true);
        buyBtnContainer.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// The scale is reset first so the pulse always starts from unit size. The current cache is
    /// passed to the preset, and the completion callback clears it.
    /// </summary>
    void pulseAnimation() {
        buyBtn.transform.localScale = Vector3.one;
        pulseTween = AnimationPresets.Instance.Pulse(buyBtn.transform, pulseTweenCache, () => {
            pulseTweenCache = null;
        });
    }

    //================================
    //BUSINESS LOGIC BELOW==============
    //===============================

    RC.Currency.Currency ticketsCache;
    /// <summary>
    /// Read live from the currency on every access; nothing is cached here.
    /// </summary>
    public int TicketBalance { get { return ticketsCache.GetBalance(); } }

    BoxStats statCache;

    /// <summary>
    /// While a game is running, the box stays on the tap view whatever the balance, and cell
    /// availability is left untouched. Otherwise a balance of 1 or more enables every cell, and a
    /// balance of 0 shows the price and disables them.
    /// </summary>
    void OnTicketBalanceChangedAction() {
        if (LotteryMenu.lotteryGameStarted) {
            showHaveTicketsView();
            return;
        }

        if (TicketBalance > 0) {
            showHaveTicketsView();
            lotteryMenu.MakeAllCellsAvailable(true);
        } else {
            showNoTicketsView();
            lotteryMenu.MakeAllCellsAvailable(false);
        }
    }

    /// <summary>
    /// None is the default value, so statCache begins there and the first real state is never
    /// skipped.
    /// </summary>
    enum BoxStats {
        None,
        HasTicket,
        NoTickets,
    }

    /// <summary>
    /// A prize persisted as a quaternion under "LotteryGift" means it was won but not yet given. It
    /// is queued and the splash is opened again.
    /// </summary>
    void checkUngivedPrize() {
        if (PlayerPrefs.HasKey("LotteryGift")) {
            RC.MiniGame.LotteryPrize prize = RC.MiniGame.LotteryPoolData.QuaternionToLotteryPrize(PlayerPrefsX2.GetQuaternion("LotteryGift"));
            saveWinnedGift(prize);
            showSplashLotteryPrize(prize);
        }
    }

    //Showed some sprites
    private void showNoTicketsView() {
        stat = BoxStats.NoTickets;
    }

    private void showHaveTicketsView() {
        stat = BoxStats.HasTicket;
    }
    // ==============================================


    // Saved
    public void saveWinnedGift(RC.MiniGame.LotteryPrize prize) {
        // The splash queue is cleared first, so this prize is the only gift this method leaves in
        // it.
        var splash = SplashController.Instance.splashLotteryPrize;
        splash.Clear();

        SplashLotteryPrize.Gift gift = null;
        // Coins use a fixed sprite id, a label and the reward amount. Part and equip share the
        // constructor that takes PrizeId. Any other category builds no gift, so nothing is queued
        // or saved.
        switch (prize.prizeCategory) {
            case RC.MiniGame.LotteryPrize.PrizeCategory.coins:
                gift = new SplashLotteryPrize.Gift(651, TextPresets.ChineseJapaneseKoreanLanguages + "金币", RC.Currency.CurrencyType.COINS, prize.reward, giveGiftAction);
                break;

            case RC.MiniGame.LotteryPrize.PrizeCategory.part:
            case RC.MiniGame.LotteryPrize.PrizeCategory.equip:
                gift = new SplashLotteryPrize.Gift(prize.PrizeId, giveGiftAction);
                break;
            default:
                break;
        }

        if (gift != null) {
            splash.AddFirst(gift);
            // Written only when a gift exists. checkUngivedPrize reads this key, and
            // giveGiftAction deletes it.
            PlayerPrefsX2.SetQuaternion("LotteryGift", RC.MiniGame.LotteryPoolData.LotteryPrizeToQuaternion(prize));
        }
    }

    /// <summary>
    /// Opens whatever saveWinnedGift queued; the prize argument is not read here.
    /// </summary>
    public void showSplashLotteryPrize(RC.MiniGame.LotteryPrize prize) {
        var splash = SplashController.Instance.splashLotteryPrize;
        splash.OpenSplash();
    }

    /// <summary>
    /// The gift is granted before any bookkeeping, so it is given even when the status index check
    /// below fails.
    /// </summary>
    void giveGiftAction(SplashLotteryPrize.Gift gift) {
        gift.GiveGift();

        // Only when the real-prize index lies inside the status list is it marked as given;
        // otherwise the saved gift key is deleted and the method returns early, so the prize is
        // not offered again on the next enable.
        if (RC.MiniGame.LotteryPoolData.CurrentPoolValue.PoolPrizeStatusList.Count > RC.MiniGame.LotteryPoolData.CurrentPoolValue.poolRealPrizeIndex) {
            RC.MiniGame.LotteryPoolData.CurrentPoolValue.PoolPrizeStatusList[RC.MiniGame.LotteryPoolData.CurrentPoolValue.poolRealPrizeIndex] = true;
        } else {
            if (RC.UI.SplashDevMenu.isLogDebugInfo) {
                Debug.LogError("LotteryBox.giveGiftAction : PoolPrizeStatusList havent index " + RC.MiniGame.LotteryPoolData.CurrentPoolValue.poolRealPrizeIndex);
            }
            PlayerPrefs.DeleteKey("LotteryGift");
            PlayerPrefs.Save();
            return;
        }

        // The status array is saved per pool number; for pool 2 the key is
        // "LotteryPrizesStatusOfPool2".
        PlayerPrefs.SetInt("LotteryPoolRealPrizeIndex", RC.MiniGame.LotteryPoolData.CurrentPoolValue.poolRealPrizeIndex);
        bool[] res = RC.MiniGame.LotteryPoolData.CurrentPoolValue.PoolPrizeStatusList.ToArray();
        PlayerPrefsX.SetBoolArray("LotteryPrizesStatusOfPool" + RC.MiniGame.LotteryPoolData.CurrentPoolValue.poolNumber, res);

        // Clearing the started flag lets the next balance change drive the view again. Deleting
        // the key stops the prize from being offered on the next enable.
        LotteryMenu.lotteryGameStarted = false;
        PlayerPrefs.DeleteKey("LotteryGift");
        PlayerPrefs.Save();

        switch (gift.type) {
            case SplashLotteryPrize.Type.Currency:
                break;
            case SplashLotteryPrize.Type.Part:
            case SplashLotteryPrize.Type.Equipment:
                // Only parts or equipment whose sprite id is in the real-prize list send the
                // player to the collection page; currency prizes stay here.
                if (RC.MiniGame.LotteryPoolData.LotteryCollectionRealPrizesIds.Contains(gift.spriteId)) {
                    RC2.PageController.MoveToPageFunc(collection.page);
                }
                break;
            default:
                break;
        }

        // Ends the round: the field is reset and the box shows the ticket price.
        lotteryMenu.ResetplayField();
        showNoTicketsView();
    }

    void buyTicket() {
        if (RC.UI.SplashDevMenu.isLogDebugInfo) {
            Debug.Log("LotteryMenu.buyTicket (3f3xcfe-0)");
        }
        // The price is taken from the shop entry for purchaseType. completeReaction is passed as
        // the purchase's callback.
        RC.Currency.CurrencyManager.TryBuy(RC.CoreDataShop.Purchases[purchaseType].GameCurrency, RC.Currency.CurrencyManager.REASON_OF_CHANGE.buy_ticket, this, (Action<object>)completeReaction);
    }

    void infoButtonClickedAction() {
        collection.UpdateView();
        RC2.PageController.MoveToPageFunc(collection.page);
    }

    //============================================

    void shopPriceWasLoadedAction() {
        UpdateTicketPrice();
    }

    void storeSendCallbackEvent() {
    }

    /// <summary>
    /// The `as` cast gives null when the ticket is not an in-app purchase entry, leaving the
    /// game-currency cost shown by the stat setter.
    /// </summary>
    void UpdateTicketPrice() {
        var lotteryData = RC.CoreDataShop.Purchases[RC.CoreDataShop.PurchaseType.LOTTERY_TICKET] as RC.DataItem.Purchase.InApplicationPurchaseInfo;
        if (lotteryData != null) {
            string priceStr = NativeStore.Instance.GetFormattedPriceByProductID(lotteryData.ProductID);
            CostTextMesh.setText(priceStr);
        }
    }

    void completeReaction(object sender) {
        // Adding tickets raises the balance event, which switches the box back to the tap view and
        // enables the cells.
        RC.CoreDataShop.provideTickets(RC.CoreDataShop.LOTTERY_TICKET_COUNT);
    }

    //================================================
    //================================================
}
