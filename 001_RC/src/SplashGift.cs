/*
 * Presents queued gifts of parts, equipment or currency one at a time. Callers fill the queue
 * through the chainable Clear, AddFirst and AddLast, then open the splash, and OnEnable shows the
 * first usable gift or closes at once. OK applies the current gift and advances: if another usable
 * gift exists, the tween closes, the completion handler redraws the view and the tween reopens;
 * otherwise the splash closes. The queue survives closing, while the current gift does not.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RC;
using RC.DataItem;
using RC.UI;
using RC.Currency;
using RC2;
using RC.RoverPart;

public class SplashGift : RC.SplashBase
{
    public enum Type
    {
        /// <summary>
        /// None marks an id that matched neither equipment nor a part; findGift drops such gifts.
        /// </summary>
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
        /// -тип подарка
        public readonly Type type;

        /// -действие на кнопку Ок. Если передано null то будет произведено действие самого подарка.
        public Action<Gift> onPressOk;
        public string text;

        /// <summary>
        /// Создает подарок, по добавлению которого в колекцию к денег игрока будет начислена валюта.
        /// </summary>
        public Gift(int spriteId, string text, CurrencyType currency, int money, Action<Gift> onPressOk)
        {
            this.type = Type.Currency;
            this.spriteId = spriteId;
            this.currency = currency;
            this.money = money;
            this.text = text;
            this.onPressOk = onPressOk;
        }
        /// <summary>
        /// Создание подарка для детали или экипировки.
        /// </summary>       
        public Gift(int spriteId, Action<Gift> onPressOk)
        {
            string locaCode = "Error";
            type = Type.None;
            this.spriteId = spriteId;
            if (CoreDataShop.AllEquipComplect.ContainsKey(spriteId))
            {
                type = Type.Equipment;
                locaCode = CoreDataShop.AllEquipComplect[spriteId].LocalizationCodeName;
            }
            else if (CoreDataShop.AllParts.ContainsKey((CoreDataShop.PartType)spriteId))
            {
                type = Type.Part;
                PartData part = CoreDataShop.AllParts[(CoreDataShop.PartType)spriteId];
                locaCode = part.LocalizationCodeName;
            }
            text = TextPresets.Get(locaCode);
            this.onPressOk = onPressOk;
        }

        /// <summary>
        /// Начисление приза.
        /// </summary>
        public void GiveGift()
        {
            // A None gift awards nothing.
            switch (type)
            {
                case Type.Part: GamePartData.AddNewPart((CoreDataShop.PartType)spriteId); break;
                case Type.Equipment: CoreDataShop.PurchaseEquipment(spriteId); break;
                case Type.Currency: CurrencyManager.GetCurrency(currency).AddMoney(money); break;
            }
        }

        /// <summary>
        /// A supplied callback replaces the default award entirely; it must call GiveGift itself if
        /// the gift should still be granted.
        /// </summary>
        public void PressOk()
        {
            if (onPressOk == null)
            {
                GiveGift();
            }
            else
            {
                onPressOk(this);
            }
        }
    }



    // Inspector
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

    // Members
    LinkedList<Gift> allGifts = new LinkedList<Gift>();
    Gift currentGift;

    // Functions
    protected override void Awake()
    {
        gameObject.SetActive(false);
    }

    protected override void OnEnable()
    {
        okBtn.OnButtonClick += okBtnClick;
        // This branch is taken for an empty queue or one holding only None gifts.
        if (!findGift())
        {
            Debug.LogWarning("SplashGift.OnEnable (4284ea) : giftType : None");
            CloseSplash();
            return;
        }
        UpdateView();
    }

    protected override void OnDisable()
    {
        okBtn.OnButtonClick -= okBtnClick;
        // Only the current gift is dropped; gifts still queued are shown on the next opening.
        currentGift = null;
    }

    private void UpdateView()
    {
        if (currentGift == null)
        {
            CloseSplash();
            return;
        }
        switch (currentGift.type)
        {
            case Type.Currency: 
                countText.gameObject.SetActive(true); 
                countText.setText(currentGift.money.ToString()); 
                break;
            case Type.Part:
            case Type.Equipment: 
                countText.gameObject.SetActive(false); 
                break;
            // Not reached through findGift, which never leaves a None gift current; it is kept as
            // a guard.
            default: CloseSplash(); return;
        }
        // The gift's id doubles as the icon's sprite id.
        partIcon.SetSprite(currentGift.spriteId);
        RC2Utill.SetTextWithScaling(titleText, titleTextWidth, currentGift.text, 0.75f);
    }

    /// <summary>
    /// Очищает очередь подарков.
    /// </summary>
    public SplashGift Clear()
    {
        allGifts.Clear();
        return this;
    }

    /// <summary>
    /// Добавить подарок в начало очереди.
    /// </summary>
    public SplashGift AddFirst(Gift gift)
    {
        allGifts.AddFirst(gift);
        return this;
    }

    /// <summary>
    /// Добавить подарок в конец очереди.
    /// </summary>
    public SplashGift AddLast(Gift gift)
    {
        allGifts.AddLast(gift);
        return this;
    }

    /// <summary>
    /// findGift advances currentGift at once, but the view is redrawn only in onCompleteAction, so
    /// the old gift stays visible during the closing tween.
    /// </summary>
    private SplashGift nextGift()
    {
        if (findGift())
        {
            tweenManager.Close();
            // One-shot subscription: onCompleteAction removes itself before doing anything else.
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
        // Discards None gifts from the front. For the queue [None, None, Part], it takes None and
        // then None, stops at Part with an empty queue, and returns true. For the queue [None], it
        // takes None, stops at the empty queue, and returns false.
        do
        {
            currentGift = allGifts.First.Value;
            allGifts.RemoveFirst();
        }
        while (currentGift.type == Type.None && allGifts.Count > 0);
        if (currentGift.type == Type.None) 
        {
            currentGift = null;
            return false;
        }
        return true;
    }

    /// <summary>
    /// PressOk runs before advancing, so a callback that calls AddFirst places its gift next in
    /// line.
    /// </summary>
    private void okBtnClick(object obj)
    {
        if (currentGift != null)
        {
            currentGift.PressOk();
        }
        nextGift();
    }

    private void onCompleteAction()
    {
        tweenManager.OnComplete -= onCompleteAction;
        UpdateView();
        tweenManager.Open();
    }
}
