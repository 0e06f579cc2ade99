/*
 * One tappable cell of the lottery grid. A tap on a closed, available cell opens it when no prize
 * has been won and no other cell is mid-flip. If no game is running yet, the tap first starts one
 * and sets the ticket balance to 0. The cell then takes the next prize from LotteryMenu's
 * generated list, shows it and plays a flip. The static isAnyCellOpeningNow flag is shared by all
 * cells so only one flips at a time; it is cleared when the flip's open callback runs. The static
 * OnCellOpened event reports each real opening, and availability shows or hides an animated tap
 * label.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class LotteryCell : MonoBehaviour {
    // При обновлении ассетов аксепщна - id поменяются
    int cellBgSpriteId = 41; // открытая
    /// <summary>
    /// These background sprite ids serve the open, win and tappable-closed states used by
    /// SetOpenClose, SetWinState and AnimateOpening.
    /// </summary>
    int cellBgWinSpriteId = 43; // в случае выигрыша
    int cellBgTapSpriteId = 42; // закрытая куда нужно тапать

    // Для отображения того что на выигрыш
    [SerializeField] Transform animationObject;
    [SerializeField] AnimationCurve animCurve;

    [Header("Animation")] // Стары анимация
    [SerializeField] tk2dSprite starSprite1;
    [SerializeField] tk2dSprite starSprite2;

    public int cellId = -1;
    public bool isCellOpened = false;
    public RC.MiniGame.LotteryPrize prizeInCell;

    [SerializeField] RC.UI.SimpleBtn item;

    [SerializeField] tk2dSprite prizesSprite;
    [SerializeField] ShadowTextMesh prizesCoinTextmesh;
    [SerializeField] tk2dSprite prizesCoinSprite;
    [SerializeField] tk2dSprite backgroundSprite;
    [SerializeField] tk2dTextMesh tapTextMesh;
    [SerializeField] ShadowTextMesh text;

    /// <summary>
    /// Per-category icon placement: equipment icons sit 0.3 lower, and cockpit icons are drawn at
    /// half size; the others keep the default.
    /// </summary>
    readonly Vector3 defPositionIcon = new Vector3(0.0f, 0.0f, -0.02f);
    readonly Vector3 defScaleIcon = new Vector3(1f, 1f, 1f);
    readonly Vector3 positionIconForEquip = new Vector3(0.0f, -0.3f, -0.02f);
    readonly Vector3 scaleIconForEquip = new Vector3(1f, 1f, 1f);
    readonly Vector3 positionIconForCockpit = new Vector3(0.0f, 0.0f, -0.02f);
    readonly Vector3 scaleIconForCockpit = new Vector3(0.5f, 0.5f, 1f);
    readonly Vector3 positionIconForPart = new Vector3(0.0f, 0.0f, -0.02f);
    readonly Vector3 scaleIconForPart = new Vector3(1f, 1f, 1f);

    RC.AudioManager.ClipNameID clickTypeCache = RC.AudioManager.ClipNameID.Click_base;

    /// <summary>
    /// Starts with an empty handler, so raising the event with no subscribers does not throw a
    /// NullReferenceException.
    /// </summary>
    public static event Action<LotteryCell> OnCellOpened = (LotteryCell a) => {};

    RC.Currency.Currency tickets;

    bool cellAvailableCache;
    /// <summary>
    /// Static, so one cell's flip blocks taps on every other cell until SetOpenStateCallback runs.
    /// </summary>
    static bool isAnyCellOpeningNow = false;
    /// <summary>
    /// Setting true shows the tap label. It scales in with an elastic ease after 0.3 s and starts
    /// an endless shake, using ids 1 and 2. Setting false shrinks the label over 0.3 s and then
    /// deactivates it, but only if it is currently active.
    /// </summary>
    bool cellAvailable {
        get { return cellAvailableCache; }
        set {
            cellAvailableCache = value;
            if (value) {
                tapTextMesh.gameObject.SetActive(true);
                tapTextMesh.transform.DOScale(Vector3.one, 0.8f).SetEase(Ease.OutElastic).SetDelay(0.3f).SetId(1);
                tapTextMesh.transform.DOShakeRotation(2, new Vector3(0, 0, 25), 10, 10).SetEase(Ease.InOutQuart).SetId(2).SetLoops(-1);
            } else {
                if (tapTextMesh.gameObject.activeSelf) {
                    tapTextMesh.transform.DOScale(Vector3.zero, 0.3f).OnComplete(()=> tapTextMesh.gameObject.SetActive(false));
                }
            }
        }
    }

    Tween animationTweenCache;
    Tween animationTween {
        set {
            DOEAnimation.SetTween(ref animationTweenCache, value);
        }
    }

    void OnEnable() {
        // The ticket currency is fetched again on each enable.
        tickets = RC.Currency.CurrencyManager.GetCurrency(RC.Currency.CurrencyType.TICKET);
        item.OnButtonUp += onUp;
        item.OnButtonDown += onDown;
        item.OnButtonClick += onClick;
    }

    void OnDisable() {
        item.OnButtonUp -= onUp;
        item.OnButtonDown -= onDown;
        item.OnButtonClick -= onClick;
    }

    void Start() {

    }

    /// <summary>
    /// Closing hides every prize visual. Opening only swaps the background and the flag; SetContent
    /// decides what becomes visible.
    /// </summary>
    public void SetOpenClose(bool isOpened) {
        if (isOpened) {
            backgroundSprite.SetSprite(cellBgSpriteId);
            isCellOpened = true;
        } else {
            backgroundSprite.SetSprite(cellBgTapSpriteId);
            prizesCoinTextmesh.gameObject.SetActive(false);
            prizesCoinSprite.gameObject.SetActive(false);
            prizesSprite.gameObject.SetActive(false);
            isCellOpened = false;
        }
    }

    public void SetAvailable(bool _isAvailable) {
        cellAvailable = _isAvailable;
    }

    /// <summary>
    /// Icon position and scale are reset first, so an offset from an earlier prize category does
    /// not carry over to this one.
    /// </summary>
    public void SetContent(RC.MiniGame.LotteryPrize prize) {
        prizesSprite.transform.localPosition = defPositionIcon;
        prizesSprite.scale = defScaleIcon;

        prizeInCell = prize;
        switch (prizeInCell.prizeCategory) {
            case RC.MiniGame.LotteryPrize.PrizeCategory.coins:
                prizesCoinTextmesh.gameObject.SetActive(true);
                prizesCoinTextmesh.setText(TextFormatter.FormatNumber(prizeInCell.reward));

                prizesCoinSprite.gameObject.SetActive(true);
                prizesSprite.gameObject.SetActive(false);
                break;

            case RC.MiniGame.LotteryPrize.PrizeCategory.part:
                // For parts, PrizeId is read as a PartType. The icon is set only when the shop
                // knows that part; otherwise the previous sprite stays.
                RC.CoreDataShop.PartType partType = (RC.CoreDataShop.PartType)prizeInCell.PrizeId;
                if (RC.CoreDataShop.AllParts.ContainsKey(partType)) {
                    prizesSprite.SetSprite(RC.CoreDataShop.AllParts[partType].IconForMenuID);
                }
                prizesCoinTextmesh.gameObject.SetActive(false);
                prizesCoinSprite.gameObject.SetActive(false);
                prizesSprite.gameObject.SetActive(true);
                prizesSprite.transform.localPosition = positionIconForPart;
                prizesSprite.scale = scaleIconForPart;


                break;

            case RC.MiniGame.LotteryPrize.PrizeCategory.equip:
                prizesCoinTextmesh.gameObject.SetActive(false);
                prizesCoinSprite.gameObject.SetActive(false);
                prizesSprite.gameObject.SetActive(true);
                // For equipment, PrizeId is used directly as the sprite id. If the id is missing
                // from AllEquipComplect, the default placement from the top of the method stays.
                prizesSprite.SetSprite(prizeInCell.PrizeId);

                if (RC.CoreDataShop.AllEquipComplect.ContainsKey(prizeInCell.PrizeId)) {
                    if (RC.CoreDataShop.AllEquipComplect[prizeInCell.PrizeId].PackType == RC.CoreDataShop.EquipmentPackType.cockpit) {
                        prizesSprite.transform.localPosition = positionIconForCockpit;
                        prizesSprite.scale = scaleIconForCockpit;
                    } else {
                        prizesSprite.transform.localPosition = positionIconForEquip;
                        prizesSprite.scale = scaleIconForEquip;
                    }
                }
                break;

            default:
                break;
        }
    }

    void onDown(object sender) {
    }

    void onUp(object sender) {
    }

    void onClick(object sender) {
        // All four checks must pass: the cell is closed, it is available, no prize has been won
        // yet, and no cell is mid-flip.
        if (!isCellOpened && cellAvailable && !LotteryMenu.isWinned && !isAnyCellOpeningNow) {
            RC.AudioManager.PlayFx(clickTypeCache);

            // Если для открытия ячейки не было потрачен билет

            if (!LotteryMenu.lotteryGameStarted) {
                // Поняя что началась игра, выстовляим статус начала игры
                LotteryMenu.lotteryGameStarted = true;
                // Списываем бесплатный билет
                tickets.SetBalance(0);

                // И сохраняем статус билетов что такого игра была начата живет пока не погибнет
                PlayerPrefs.Save();
                if (RC.UI.SplashDevMenu.isLogDebugInfo) {
                    Debug.Log("LotteryMenu.GameStarted!");
                }
            }
            OpenNextCell();
        }
    }

    // Открываем следующую ячейку
    void OpenNextCell() {
        // The prize comes from the shared generated list in draw order, not from content set
        // earlier on this cell.
        RC.MiniGame.LotteryPrize cellPrize = LotteryMenu.GetNextPrizeFromCurrentGeneratedList();

        prizeInCell = cellPrize;

        SetContent(cellPrize);

        AnimateOpening(true);
        // Set after the flip starts; the open callback at the flip's midpoint clears it.
        isAnyCellOpeningNow = true;
    }

    // Ставим выигрышный бакграунд
    public void SetWinState(bool isWinState) {
        // Passing false does not restore the plain open background; it closes the cell and hides
        // its prize.
        if (isWinState) {
            backgroundSprite.SetSprite(cellBgWinSpriteId);
        } else {
            SetOpenClose(false);
        }
    }

    /// <summary>
    /// A flip lasting 0.25 s: the background squashes to zero width in 0.125 s, a callback runs,
    /// then it grows back over 0.125 s along animCurve. The state and sprite change immediately,
    /// before the squash ends. A real opening raises OnCellOpened synchronously and queues
    /// SetOpenStateCallback. A fake opening does neither. Closing queues SetOpenClose(false) for
    /// the midpoint.
    /// </summary>
    public void AnimateOpening(bool isOpen, bool fakeOpening = false) {
        var seq = DOTween.Sequence();
        seq.Append(backgroundSprite.transform.DOScale(new Vector3(0, 1, 1), 0.125f));
        if (isOpen) {
            SetOpenClose(true);
            SetAvailable(false);
            backgroundSprite.SetSprite(cellBgSpriteId);
            if (!fakeOpening) {
                OnCellOpened(this);
                seq.AppendCallback(SetOpenStateCallback);
            }
        } else {
            backgroundSprite.SetSprite(cellBgTapSpriteId);
            seq.AppendCallback(SetClosedStateCallback);
        }
        seq.Append(backgroundSprite.transform.DOScale(Vector3.one, 0.125f).SetEase(animCurve));
        seq.Play();
    }


    /// <summary>
    /// Runs at the flip's midpoint: it frees other cells to open and stops and hides both stars.
    /// </summary>
    public void SetOpenStateCallback() {

        isAnyCellOpeningNow = false;
        starSprite1.DOKill();
        starSprite2.DOKill();

        starSprite1.gameObject.SetActive(false);
        starSprite2.gameObject.SetActive(false);
    }

    public void SetClosedStateCallback() {
        SetOpenClose(false);
    }


    public void ResetCellPrize() {
        prizeInCell = null;
    }

    // Именно мигающая звезда
    public void BlinkStar() {
        // Passing true completes any running star tweens before new ones start, so restarted
        // blinks do not stack.
        starSprite1.DOKill(true);
        starSprite2.DOKill(true);

        starSprite1.gameObject.SetActive(true);
        starSprite2.gameObject.SetActive(true);

        // Рандомим местоположение и задаем 2 анимации движения
        moveStars(starSprite1.transform);
        moveStars(starSprite2.transform);

        // Each star spins to a random angle of up to 1440° (four turns) over 0.5–1 s.
        starSprite1.transform.DOLocalRotate(new Vector3(0, 0, UnityEngine.Random.Range(0f, 1440f)), UnityEngine.Random.Range(0.5f, 1f));
        starSprite2.transform.DOLocalRotate(new Vector3(0, 0, UnityEngine.Random.Range(0f, 1440f)), UnityEngine.Random.Range(0.5f, 1f));


        // The stars blink one after the other. For example, a delay of 0.7, a duration of 0.7 and
        // a 0.6 pause give star 1 0.7 + 0.7 + 0.7 s plus the pause, or 2.7 s, before star 2's own
        // delay starts.
        var seq = DOTween.Sequence();
        float duration = UnityEngine.Random.Range(0.6f, 0.8f);
        float delay = UnityEngine.Random.Range(0.6f, 0.8f);
        seq.Append(starSprite1.DOFade(1, duration).SetDelay(delay).SetEase(Ease.OutExpo));
        seq.Append(starSprite1.DOFade(0, duration).SetEase(Ease.OutSine));
        seq.AppendInterval(UnityEngine.Random.Range(0.5f, 0.8f));

        duration = UnityEngine.Random.Range(0.6f, 0.8f);
        delay = UnityEngine.Random.Range(0.6f, 0.8f);
        seq.Append(starSprite2.DOFade(1, duration).SetDelay(delay).SetEase(Ease.OutExpo));
        seq.Append(starSprite2.DOFade(0, duration).SetEase(Ease.OutSine));
        seq.Play();
    }

    void moveStars(Transform moveTransform) {
        // A random spot within ±0.75 on x and y; z becomes 0.
        moveTransform.localPosition = new Vector3(UnityEngine.Random.Range(-0.75f, 0.75f), UnityEngine.Random.Range(-0.75f, 0.75f));
    }
}
