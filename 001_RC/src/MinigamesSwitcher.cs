/*
 * Sends the player from the roulette page to the lottery page, either on request or once roulette
 * spins run out. On enable it resets the scroll area and subscribes to the button, scroll and
 * spins-changed events, and it removes those handlers on disable. Start then places the scroll at
 * its midpoint without raising an event and runs the spin check. Every path first checks that the
 * lottery is enabled: scrolling past halfway or pressing the button opens the lottery page, and
 * zero spins opens it after the minigame reports Unavailable and two more seconds pass.
 */
using System.Collections;
using UnityEngine;

public class MinigamesSwitcher : MonoBehaviour {

    [SerializeField] private RC.UI.SimpleBtn btn;
    [SerializeField] private RC2.Page roulettePage;
    [SerializeField] private RC2.Page lotteryPage;
    [SerializeField] private tk2dUIScrollableArea area;

    private void OnEnable()
    {
        // Both DestValue and Value are zeroed so the area starts from its beginning each time the
        // object is re-enabled.
        area.DestValue = 0;
        area.Value = 0;

        btn.OnButtonClick += btnClickAction;
        area.OnScroll += OnScrollAction;
        RC.CoreData.OnSpinsAvailableChanged += onSpinsAvailableChanged;

        // With the lottery off, only the button is hidden; the scroll area stays visible, but
        // OnScrollAction ignores it.
        if (!RC.MiniGame.LotteryPoolData.LotteryEnabled)
        {
            btn.gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        btn.OnButtonClick -= btnClickAction;
        area.OnScroll -= OnScrollAction;
        RC.CoreData.OnSpinsAvailableChanged -= onSpinsAvailableChanged;
    }

    void Awake()
    {
    }

    void Start()
    {
        StartCoroutine(CheckRouletteSpins());
        // Start runs after OnEnable, so this replaces the zero set there; 0.5 alone cannot trigger
        // the move, which needs a value above 0.5.
        area.SetScrollPercentWithoutEvent(0.5f);
    }

    void Update()
    {
    }

    private void OnScrollAction(object sender)
    {
        if (!RC.MiniGame.LotteryPoolData.LotteryEnabled)
        {
            return;
        }
        if (area.Value > .5f)
        {
            RC2.PageController.MoveToPageFunc(RC2.Pages.Instance.Lottery);
        }
    }

    private void onComeInStart()
    {
        RC2.BarController.Show(this);
        RC2.KTplayButtonController.Show(this);
    }

    private void btnClickAction(object sender)
    {
        if (!RC.MiniGame.LotteryPoolData.LotteryEnabled)
        {
            return;
        }
        RC2.PageController.MoveToPageFunc(RC2.Pages.Instance.Lottery);
    }

    private void DisableLottery()
    {
        btn.gameObject.SetActive(false);
        area.gameObject.SetActive(false);
    }

    private void onSpinsAvailableChanged()
    {
        // Each change starts a separate coroutine, so several checks can wait at the same time.
        StartCoroutine(CheckRouletteSpins());
    }

    private IEnumerator CheckRouletteSpins()
    {
        if (!RC.MiniGame.LotteryPoolData.LotteryEnabled)
        {
            yield break;
        }
        // Only exactly zero spins redirects. The status is polled once per frame until it becomes
        // Unavailable, then a fixed two-second pause runs before the page change.
        if (RC.CoreData.SpinsAvailable == 0)
        {
            while (RC.MiniGame.MiniGames.instance.status != RC.MiniGame.MiniGames.Statuses.Unavailable)
                yield return null;
            yield return new WaitForSeconds(2f);
            RC2.PageController.MoveToPageFunc(RC2.Pages.Instance.Lottery);
        }
        yield break;
    }
}
