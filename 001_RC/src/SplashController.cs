using System.Collections.Generic;
using System.Linq;
using RC;
using RC.UI;
using UnityEngine;

/// <summary>
/// Keeps every popup by name and a stack of open popups; only the top of the stack is the active
/// popup.
/// </summary>
public class SplashController : MonoBehaviour
{

    /// <summary>
    /// Explicit values leave gaps: 2 and 25–26 are unused. Values may be stored or sent elsewhere,
    /// so existing members should not be renumbered.
    /// </summary>
    public enum SplashNames
    {
        SplashCoinShop = 0,         //магазин монет
        SplashEquipmentShop = 1,    //магазин экипировок
        SplashGiveGift = 3,         //подарки
        SplashLevelEnded,           //заверешние уровня
        SplashPartShop,             //магазин запчастей
        SplashPause,                //пауза в игре
        UpgradeMenuSplash,          //сплэш апгрейда
        SplashCategoryShop,         //магазин категорий
        SplashStarterPack,          //Окно стартерпака
        SplashSpecialEventInfo,     //Окно спец предложения
        SplashMessageBox,           //Окно с текстом
        SplashYesNoMessageBox,      //Окно с текстом и выбором да или нет
        SplashRateMe,               //Окно ожидающее оценку игрока
        SplashNoDailyLives,         //Сплэш оффера недостаточности эекстра жизней
        SplashTutorial_1,
        SplashTutorial_2,
        SplashTutorial_3,
        SplashTutorial_4,
        SplashTutorial_5,
        SplashStatistics,           //Статистика игрока
        SplashHelpshiftInfo,        //Окно связанное с информацией о Helpshift саппорте
        SplashLockScreen,             //Окно блокировки игры
        SplashSyncScreen,             //Окно синхронизации
        SplashUpdateScreen,           //Предупреждение, что нужно обновиться            
        SplashHelp,
        SplashCarbonPartDlg = 27,
        SplashCarbonPack,
        /// <summary>
        /// GetSplash returns null for this name instead of doing a lookup.
        /// </summary>
        Null,
        SplashCouponReward,
        SplashADSMessage,           // Окно с предложением ввести параметр и посмотреть видео. После просмотра в подарок участнику дается бонус
        SplashGameEventInfo,
        SplashSwitchLanguage,       // смена языка
        SplashGarage,
        SplashDevMenu,
        SplashTrophies,            //Трофеи
        TophyTskNotification,   //нотиф. о трофее
        SplashTrophiesComplete, //Просмотр выполенных трофеев
        StopADSOffer,
        BigfootOffer,
        DailyChallengeOffer,
        XmasEventOffer,
        SplashGift,
        XmasIsOverOffer,
        GetTokensOffer,
        SplashLotteryPrize,
        SplashLevelUp
    }

    /// <summary>
    /// Окно магазина монет
    /// </summary>
    public SplashCoinsShop         splashCoinsShop         = null;

    /// <summary>
    /// Окно магазина оборудования
    /// </summary>
    public SplashEquipmentShop     splashEquipmentShop     = null;

    /// <summary>
    /// Окно для получения подарков
    /// </summary>
    public SplashGiveGift          splashGiveGift          = null;

    /// <summary>
    /// Окно, которое появляется после окончания уровня
    /// </summary>
    public SplashLevelEnded        splashLevelEnded        = null;

    /// <summary>
    /// Окно магазина игровых запчастей
    /// </summary>
    public SplashPartsShop         splashPartShop          = null;

    /// <summary>
    /// Окно паузы
    /// </summary>
    public SplashPause             splashPause             = null;

    /// <summary>
    /// Окно непосредственно магазина
    /// </summary>
    public SplashCategoryShop       splashCategoryShop      = null;

    /// <summary>
    /// Окно закрытия комплектов
    /// </summary>
    public SplashStarterPack       splashStarterPack       = null;

    /// <summary>
    /// Окно спец. предложения
    /// </summary>
    public SplashSpecialEventInfo    splashSpecialEventInfo     = null;

    /// <summary>
    /// Окно статистики игрока
    /// </summary>
    public SplashStatistics splashStatistics;

    /// <summary>
    /// Окно информации о Helpshift саппорте
    /// </summary>
    public SplashHelpshiftInfo splashHelpShiftInfo;

    /// <summary>
    /// Окно сообщения
    /// </summary>
    public MessageBox               splashMessageBox        = null;

    /// <summary>
    /// Окно сообщения с выбором
    /// </summary>
    public YesNoMessageBox          splashYesNoMessageBox   = null;

    /// <summary>
    /// Окно оценки, что другие думают о игре
    /// </summary>
    public RateMe splashRateMe = null;

    /// <summary>
    /// Окно нотификации о трофее
    /// </summary>
    public TrophyTskNotification trophyTskNotification = null;

    /// <summary>
    /// Окно о выполнении всех трофеев
    /// </summary>
    public SplashTrophiesComplete splashTrophiesComplete = null;

    /// <summary>
    /// Окно информации о наличии недостаточного числа экстра жизней
    /// </summary>
    public NoDailyLivesMessage      splashNoDailyLivesMessage   = null;

    // Сплэши туториалов
    public TutorialMenuSplash       splashTutorial_1            = null;
    public TutorialMenuSplash       splashTutorial_2            = null;
    public TutorialMenuSplash       splashTutorial_3            = null;
    public TutorialMenuSplash       splashTutorial_4            = null;
    public TutorialMenuSplash       splashTutorial_5            = null;

    /// <summary>
    /// Окно помощи
    /// </summary>
    public SplashHelp splashHelp = null;

    /// <summary>
    /// открыть окно отображения купленной детали из углерода
    /// </summary>
    public SplashCarbonPartDlg splashCarbonPartDlg = null;
    
    /// <summary>
    /// Окно покупки пака с углеродными деталями
    /// </summary>
    public SplashCarbonPack splashCarbonPack = null;

    /// <summary>
    /// Окно на случай информационного сообщения
    /// </summary>
    public SplashADSMessage splashADSMessage = null;

    /// <summary>
    /// Splash для меню смены языка
    /// </summary>
    public SplashSwitchLanguage splashSwitchLanguage;

    public SplashDevMenu splashDevMenu;

    /// <summary>
    /// Игровое события сообщение начала или конца действия
    /// </summary>
    public SplashSpecialEventInfo splashGameEventInfo;
    public SplashLockScreen splashLockScreen;
    public SplashUpdateScreen splashUpdateScreen;

    /// <summary>
    /// Сплэш синхронизации
    /// </summary>
    public SplashSyncScreen splashSyncScreen;
    
    public SplashGarage splashGarage;

    public SplashTrophies splashTrophies;

    public SplashCouponReward splashCouponReward;

    #region Главные события

    public StopADSOffer stopADSOffer;
    public BigfootOffer bigfootOffer;
    public DailyChallengeOffer dailyChallengeOffer;
    public XmasEventOffer xmasEventOffer;    
    public SplashGift splashGift;
    public XmasIsOverOffer xmasIsOverOffer;
    public GetTokensOffer getTokensOffer;
    
    public SplashLotteryPrize splashLotteryPrize;

    #endregion

    public SplashLevelUp splashLevelUp;

    private static SplashController _instance;

    /// <summary>
    /// Коллекция всех возможных окон
    /// </summary>
    private Dictionary<SplashController.SplashNames, SplashBase> AllSplashes = new Dictionary<SplashController.SplashNames, SplashBase>();

    /// <summary>
    /// Стэк открытых окон
    /// </summary>
    private Stack<SplashBase> SplashesStack = new Stack<SplashBase>();

    /// <summary>
    /// Окна, которые нельзы закрыть обычным образом
    /// </summary>
    private List<SplashNames> noClosedSplashes = new List<SplashNames>() { SplashNames.SplashLockScreen, SplashNames.SplashUpdateScreen };

    /// <summary>
    /// The instance is found in the scene on first use and cached. It stays null if no controller
    /// exists yet.
    /// </summary>
    public static SplashController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SplashController>();                
            }
            return _instance;
        }
    }

    private void Awake()
    {
        init();        
    }

    /// <summary>
    /// Обработка всех ссылок на окна
    /// </summary>
    private void init()
    {
        // Each name may be added only once, because Dictionary.Add throws on a duplicate key.
        AllSplashes.Clear();
        add(SplashNames.SplashCoinShop, splashCoinsShop);
        add(SplashNames.SplashEquipmentShop, splashEquipmentShop);
        add(SplashNames.SplashGiveGift, splashGiveGift);
        add(SplashNames.SplashLevelEnded, splashLevelEnded);
        add(SplashNames.SplashPartShop, splashPartShop);
        add(SplashNames.SplashPause, splashPause);
        add(SplashNames.SplashCategoryShop, splashCategoryShop);
        add(SplashNames.SplashStarterPack, splashStarterPack);
        add(SplashNames.SplashSpecialEventInfo, splashSpecialEventInfo);
        add(SplashNames.SplashStatistics, splashStatistics);
        add(SplashNames.SplashHelpshiftInfo, splashHelpShiftInfo);
        add(SplashNames.SplashLockScreen, splashLockScreen);
        add(SplashNames.SplashSyncScreen, splashSyncScreen);
        add(SplashNames.SplashUpdateScreen, splashUpdateScreen);
        add(SplashNames.SplashCouponReward, splashCouponReward);
        add(SplashNames.SplashMessageBox, splashMessageBox);
        add(SplashNames.SplashYesNoMessageBox, splashYesNoMessageBox);
        add(SplashNames.SplashRateMe, splashRateMe);
        add(SplashNames.SplashNoDailyLives, splashNoDailyLivesMessage);
        add(SplashNames.SplashTutorial_1, splashTutorial_1);
        add(SplashNames.SplashTutorial_2, splashTutorial_2);
        add(SplashNames.SplashTutorial_3, splashTutorial_3);
        add(SplashNames.SplashTutorial_4, splashTutorial_4);
        add(SplashNames.SplashTutorial_5, splashTutorial_5);
        add(SplashNames.SplashHelp, splashHelp);
        add(SplashNames.SplashCarbonPartDlg, splashCarbonPartDlg);
        add(SplashNames.SplashCarbonPack, splashCarbonPack);
        add(SplashNames.SplashADSMessage, splashADSMessage);
        add(SplashNames.SplashGameEventInfo, splashGameEventInfo);
        add(SplashNames.SplashSwitchLanguage, splashSwitchLanguage);
        add(SplashNames.SplashGarage, splashGarage);        
        add(SplashNames.SplashDevMenu, splashDevMenu);        
        add(SplashNames.SplashTrophies, splashTrophies);     
        add(SplashNames.TophyTskNotification, trophyTskNotification);
        add(SplashNames.SplashTrophiesComplete, splashTrophiesComplete);

        add(SplashNames.StopADSOffer, stopADSOffer);
        add(SplashNames.BigfootOffer, bigfootOffer);
        add(SplashNames.DailyChallengeOffer, dailyChallengeOffer);
        add(SplashNames.XmasEventOffer, xmasEventOffer);
        add(SplashNames.SplashGift, splashGift);   
        add(SplashNames.XmasIsOverOffer, xmasIsOverOffer);
        add(SplashNames.GetTokensOffer, getTokensOffer);

        add(SplashNames.SplashLotteryPrize, splashLotteryPrize);

        add(SplashNames.SplashLevelUp, splashLevelUp);
    }

    /// <summary>
    /// Регестрирование открытого окна, позволяющую его закрытие обычным методом.
    /// Перевод на верхний слой отображение
    /// </summary>
    /// <param name="splashName"></param>
    public void RegisterOpenedSplash(SplashController.SplashNames splashName)
    {
        // Names never passed to add, such as SplashGiveGift mapped to null, still pass this check.
        // Null popups are handled below.
        if (AllSplashes.ContainsKey(splashName))
        {
            SplashBase topSplash = GetTopSplash();
            // While a lock or update screen is on top, no other popup can be opened over it; the
            // request is dropped silently.
            if (topSplash != null && noClosedSplashes.Contains(topSplash.splashName))
            {
                return;
            }
            SplashBase splash = AllSplashes[splashName];

            // This logging line reads splash.splashName before the null check below.
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("SplashController.RegisterSplash : Now top splash is " + splash.splashName); 

            if (splash != null)
            {
                // A popup with hidePrevious hides everything already on the stack, not only the
                // popup currently on top.
                if (splash.hidePrevious)
                {
                    foreach (SplashBase subSplash in SplashesStack)
                    {
                        subSplash.hide_thisIsServiceMethod();
                        if (SplashDevMenu.isLogDebugInfo) Debug.Log("SplashController.RegisterSplash : Now hiding splash" + subSplash.splashName); 
                    }
                }
                SplashesStack.Push(splash);
                splash.show_thisIsServiceMethod();
            }
            else
            {
                Debug.LogWarning("SplashController.RegisterSplash : Allsplashes attempt to display null splash " + splashName);
            }
        }
        else
        {
            Debug.LogWarning("SplashController.RegisterSplash : Allsplashes doesnt contain " + splashName);
        }
    }

    /// <summary>
    /// Opens a popup not known in advance and registers it under its own name, replacing any
    /// earlier entry.
    /// </summary>
    public void RegisterOpenedSplash(SplashBase splash)
    {
        SplashBase topSplash = GetTopSplash();
        if (topSplash != null && noClosedSplashes.Contains(topSplash.splashName))
        {
            return;
        }
        AllSplashes[splash.splashName] = splash;
        if (splash.hidePrevious)
        {
            foreach (SplashBase subSplash in SplashesStack)
            {
                subSplash.hide_thisIsServiceMethod();
            }
        }
        SplashesStack.Push(splash);
        splash.show_thisIsServiceMethod();
    }

    /// <summary>
    /// Обычное закрытие нахолящегося наверху окна
    /// </summary>
    public void CloseSplash()
    {
        // Does nothing when no popup is open. Lock screens are not protected here; they can still
        // be popped.
        if (CountOfOpenedSplases > 0)
        {
            SplashBase oldTopSplash = SplashesStack.Pop();
            oldTopSplash.close_thisIsServiceMethod();
            SplashBase newTopSplash = GetTopSplash();
            // The popup underneath is shown again only if the closed one had hidden it.
            if (newTopSplash != null && oldTopSplash.hidePrevious)
            {
                newTopSplash.show_thisIsServiceMethod();
            }
            else
            {
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("SplashController.CloseSplash : No more splashes to close!");
            }
        }
    }

    /// <summary>
    /// Removes every stacked instance of the given name, wherever it sits in the stack, and keeps
    /// the others in their order.
    /// </summary>
    public void CloseSplash(SplashController.SplashNames splashName)
    {
        LinkedList<SplashBase> allSplashes = new LinkedList<SplashBase>();
        bool wasHidePrevious = false;
        while (SplashesStack.Count > 0)
        {
            SplashBase splash = SplashesStack.Pop();
            if (splash.splashName != splashName)
            {
                // Elements are popped top-first; AddFirst puts the top at the end of the list. The
                // Stack constructor pushes in enumeration order, so the original top ends up on
                // top again.
                allSplashes.AddFirst(splash);
            }
            else
            {
                wasHidePrevious = splash.hidePrevious;
                splash.close_thisIsServiceMethod();
            }
        }
        SplashesStack = new Stack<SplashBase>(allSplashes);

        // wasHidePrevious comes from the last matching popup removed, which is the lowest one in
        // the stack.
        if (HasOpenedSplases && wasHidePrevious && GetTopSplash() != null)
        {
            GetTopSplash().show_thisIsServiceMethod();
        }
    }

    /// <summary>
    /// Получить ссылку по имени 
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public SplashBase GetSplash(SplashNames name)
    {
        if (name == SplashNames.Null)
        {
            return null;
        }
        // Throws KeyNotFoundException for a name that was never registered.
        return AllSplashes[name];
    }

    /// <summary>
    /// Получить верхнее открытое окно
    /// </summary>
    /// <returns></returns>
    public SplashBase GetTopSplash()
    {
        if (SplashesStack.Count > 0)
        {
            return SplashesStack.Peek();
        }
        if (SplashDevMenu.isLogDebugInfo) Debug.Log("SplashController.GetTopSplash : Stack of Splashes is empty(no open splashes)");
        return null;
    }

    /// <summary>
    /// Закрытие верхнего окна кнопкой "назад", если оно это позволяет
    /// </summary>
    /// <returns></returns>
    public bool HideTopSplash()
    {
        SplashBase topSplash = GetTopSplash();
        // Returns false when nothing is open or the top popup ignores the back button. Otherwise
        // the result comes from the popup.
        if (topSplash != null && topSplash.canBeClosedByBackButton)
        {
            return topSplash.AndroindBackButtonPress();
        }
        return false;
    }

    public bool HasOpenedSplases
    {
        get { return CountOfOpenedSplases > 0; }
    }

    public int CountOfOpenedSplases
    {
        get{ return SplashesStack.Count; }
    }

    /// <summary>
    /// Регистрация ссылок
    /// </summary>
    /// <param name="splashNames"></param>
    /// <param name="splashBase"></param>
    private void add(SplashNames splashNames, SplashBase splashBase)
    {
        // Null references are stored too, so the name counts as registered while its popup is
        // missing.
        AllSplashes.Add(splashNames, splashBase);
        if (splashBase != null)
        {
            splashBase.splashName = splashNames;
        }
    }
}
