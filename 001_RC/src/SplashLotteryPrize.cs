/*
 * Shows lottery prizes one after another from a queue, gives each prize when OK is pressed, and
 * closes after the last one. A Gift is a coin-style currency amount or an id that is checked
 * against equipment and then parts; an id found in neither becomes type None and is skipped.
 * Callers fill the queue with Clear, AddFirst and AddLast, then open the splash. OnEnable takes
 * the first usable gift. Each OK press gives the current gift, takes the next one, and plays a
 * close tween; when the tween finishes the view is updated and an open tween runs.
 */
using RC;
using RC.Currency;
using RC2;
using UnityEngine;
using System;
using System.Collections.Generic;
using RC.UI;
using RC.DataItem;
using RC.RoverPart;

public class SplashLotteryPrize : RC.SplashBase
{
    public enum Type
    {
        None,
        Part,
        Equipment,
        Currency
    }
    public class Gift
    {
        public int spriteId;
        public int money;
        public CurrencyType currency;
        public Action<Gift> onPressOk;
        public string text;
        public readonly Type type;
        public Gift(int spriteId, string text, CurrencyType currency, int money, Action<Gift> onPressOk)
        {
            type = Type.Currency;
            this.spriteId = spriteId;
            this.currency = currency;
            this.money = money;
            this.text = text;
            this.onPressOk = onPressOk;
        }
        /// <summary>
        /// Classifies the id: equipment is checked first, then parts; an id in neither keeps type
        /// None and the text is the localized "Error".
        /// </summary>
        public Gift(int spriteId, Action<Gift> onPressOk)
        {
            string text = "Error";
            type = Type.None;
            this.spriteId = spriteId;
            if (CoreDataShop.AllEquipComplect.ContainsKey(spriteId))
            {
                type = Type.Equipment;
                text = CoreDataShop.AllEquipComplect[spriteId].LocalizationCodeName;
            }
            else if (CoreDataShop.AllParts.ContainsKey((CoreDataShop.PartType)spriteId))
            {
                type = Type.Part;
                PartData part = CoreDataShop.AllParts[(CoreDataShop.PartType)spriteId];
                text = part.LocalizationCodeName;
            }
            this.text = TextPresets.Get(text);
            this.onPressOk = onPressOk;
        }
        public void GiveGift()
        {
            // Type None gives nothing; analytics is logged only when an Analytics instance exists.
            switch (type)
            {
                case Type.Part:
                    GamePartData.AddNewPart((CoreDataShop.PartType)spriteId);
                    if (RC.SDK.Analytics.Instance != null)
                    {
                        RC.SDK.Analytics.Instance.LogEventUseTiket(spriteId.ToString(), 1);
                    }
                    break;
                case Type.Equipment:
                    CoreDataShop.PurchaseEquipment(spriteId);
                    if (RC.SDK.Analytics.Instance != null)
                    {
                        RC.SDK.Analytics.Instance.LogEventUseTiket(spriteId.ToString(), 1);
                    }
                    break;
                case Type.Currency:
                    CurrencyManager.GetCurrency(currency).AddMoney(money);
                    if (RC.SDK.Analytics.Instance != null)
                    {
                        RC.SDK.Analytics.Instance.LogEventBalanceChange(CurrencyManager.REASON_OF_CHANGE.lottery, money, CurrencyManager.GetCurrency(currency).BalanceItem);
                        RC.SDK.Analytics.Instance.LogEventUseTiket(currency.ToString(), money);
                    }
                    break;
            }
        }
        public void PressOk()
        {
            // A callback replaces the default giving, so it must call GiveGift itself if the prize
            // should still be granted.
            if (onPressOk == null)
            {
                GiveGift();
            }
            else
            {
                onPressOk(this);
            }
        }
    }//Gift


    [SerializeField]
    public ShadowTextMesh titleText;
    [SerializeField]
    public float titleTextWidth;
    [SerializeField]
    public tk2dBaseSprite partIcon;
    [SerializeField]
    public SimpleBtn okBtn;
    [SerializeField]
    public ShadowTextMesh countText;

    [Header("Coins")]
    [SerializeField]
    public ShadowTextMesh lotteryCoinsTextMesh;
    private Gift currentGift = null;
    /// <summary>
    /// Gifts waiting to be shown, taken from the front; the gift currently on screen is no longer
    /// in it.
    /// </summary>
    private LinkedList<Gift> allGifts = new LinkedList<Gift>();
    protected override void Awake()
    {
        // Only hides the window; no base Awake is called.
        gameObject.SetActive(false);
    }
    protected override void OnEnable()
    {
        okBtn.OnButtonClick += okBtnClick;
        // The first usable gift is taken on open; with none, the splash closes straight away.
        if (!findGift())
        {
            Debug.LogWarning("SplashLoteryPrize.OnEnable (4284ea) : giftType : None");
            CloseSplash();
        }
        else
        {
            UpdateView();
        }
    }
    protected override void OnDisable()
    {
        okBtn.OnButtonClick -= okBtnClick;
        // The gift on screen is dropped when the window hides, while the rest of the queue stays.
        currentGift = null;
    }

    private void UpdateView()
    {
        if (currentGift == null)
        {
            CloseSplash();
            return;
        }

        // Both optional elements are hidden first, and each case then turns on what it needs.
        lotteryCoinsTextMesh.gameObject.SetActive(false);
        partIcon.gameObject.SetActive(false);
        switch (currentGift.type)
        {
            case Type.Currency:
                countText.gameObject.SetActive(true);
                lotteryCoinsTextMesh.gameObject.SetActive(true);
                lotteryCoinsTextMesh.setText(TextFormatter.FormatCurrency(currentGift.money, currentGift.currency));
                partIcon.SetSprite(currentGift.spriteId);
                break;
            case Type.Equipment:
                partIcon.gameObject.SetActive(true);
                countText.gameObject.SetActive(false);
                partIcon.SetSprite(currentGift.spriteId);
                break;
            case Type.Part:
                partIcon.gameObject.SetActive(true);
                countText.gameObject.SetActive(false);
                CoreDataShop.PartType partID = (CoreDataShop.PartType)currentGift.spriteId;
                if (CoreDataShop.AllParts.ContainsKey(partID))
                {
                    // A part prize shows the part's menu icon rather than its raw id.
                    partIcon.SetSprite(CoreDataShop.AllParts[partID].IconForMenuID);
                }
                break;
            default:
                CloseSplash();
                return;
        }
       
        
        // The gift's text is fitted to titleTextWidth, scaling down to no less than 0.75.
        RC2Utill.SetTextWithScaling(titleText, titleTextWidth, currentGift.text, 0.75f);
    }

    public SplashLotteryPrize Clear()
    {
        allGifts.Clear();
        return this;
    }

    /// <summary>
    /// Puts the gift ahead of all queued gifts, so it is shown next.
    /// </summary>
    public SplashLotteryPrize AddFirst(Gift gift)
    {
        allGifts.AddFirst(gift);
        return this;
    }

    public SplashLotteryPrize AddLast(Gift gift)
    {
        allGifts.AddLast(gift);
        return this;
    }

    /// <summary>
    /// currentGift is already the next gift here, but the view is only updated in onCompleteAction,
    /// after the close tween ends.
    /// </summary>
    private SplashLotteryPrize nextGift()
    {
        if (findGift())
        {
            tweenManager.Close();
            tweenManager.OnComplete += onCompleteAction;
        }
        else
        {
            CloseSplash();
        }
        return this;
    }

    private bool findGift()
    {
        if (allGifts.Count == 0)
        {
            return false;
        }
        // Skips None gifts: a queue of [None, Part] pops both and returns the Part, while [None]
        // pops it, finds the queue empty and returns false.
        do
        {
            currentGift = allGifts.First.Value;
            allGifts.RemoveFirst();
        } while (currentGift.type == Type.None && allGifts.Count > 0);

        if (currentGift.type == Type.None)
        {
            currentGift = null;
            return false;
        }
        return true;
    }

    void okBtnClick(System.Object obj)
    {
        if (currentGift != null)
        {
            currentGift.PressOk();
            currentGift = null;
        }
        // The next gift is taken even when currentGift was null, so the queue still moves forward
        // or the splash closes.
        nextGift();
    }

    void onCompleteAction()
    {
        // The handler removes itself first, so each close tween leads to only one update.
        tweenManager.OnComplete -= onCompleteAction;
        UpdateView();
        tweenManager.Open();
    }
}//SplashLotteryPrize
