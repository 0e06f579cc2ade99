/*
 * Runs the buy-or-open button of a seasonal gift box. It chooses one of three states from the
 * collection's missing items and the token balance, and each time the state is set it rewires the
 * button's click handler, texts and pulse. Pressing the button draws a gift from XmasCollection
 * and persists it in PlayerPrefs, then either navigates to targetPageId or opens a gift splash.
 * When the box is enabled while its own page is current, the splash offers any pending gift plus
 * the daily free tokens. Claiming a gift charges 40 tokens unless the free gift is still
 * available, clears the pending gift and increments the opened-box count.
 */
using DG.Tweening;
using RC2;
using RC.SDK;
using RC.UI;
using RC.Currency;
using RC;

public class XmasBox : UnityEngine.MonoBehaviour
{
	// BuyBtn
	private const int BUY_BTN_TEXT = 0;
	private const int BUY_BTN_COST = 1;

	[UnityEngine.Header("buyBt")]
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject buyBtnContainer;

	[UnityEngine.SerializeField]
	private ShadowTextMesh buyBtnTitleText;

	[UnityEngine.SerializeField]
	private tk2dUIItem buyBtn;

	[UnityEngine.SerializeField]
	private ObjectSwitcher switcher;
	[UnityEngine.SerializeField]
	private UnityEngine.Transform buyBtnConst;
	[UnityEngine.SerializeField]
	private ShadowTextMesh buyBtnGet;

	[UnityEngine.Header("Other")]
	[UnityEngine.SerializeField]
	private ShadowTextMesh infoText;

	[UnityEngine.SerializeField]
	private Pages.Id targetPageId;
	[UnityEngine.SerializeField]
	private Page page;


	private Currency tokens;

	private enum BoxStats
	{
		Empty,
		TryGiveGift,
		ShowOffer
	}

	/// <summary>
	/// -1 means not loaded yet; a stored -1 means no gift is pending.
	/// </summary>
	private static int giftCache = -1;
	/// <summary>
	/// Each read re-validates the stored gift through CheckGift, which can replace an already owned
	/// gift with another pool entry or with -1. A changed result is written back, so PlayerPrefs
	/// keeps the valid ID.
	/// </summary>
	private static int gift 
	{
		get 
		{
			if (giftCache < 0)
			{ 
				giftCache = UnityEngine.PlayerPrefs.GetInt("Xmas2016Gift", -1);
			}
			int checkedGift = XmasCollection.Instance.CheckGift(giftCache);
			if (checkedGift != giftCache)
			{
				gift = checkedGift;
			}
			return checkedGift;
		}
		set
		{
			giftCache = value;
			UnityEngine.PlayerPrefs.SetInt("Xmas2016Gift", value);
		}
	}

	private DG.Tweening.Tween pulseTweenCache;
	/// <summary>
	/// States that should not pulse assign null here; replacing the running tween is left to
	/// DOEAnimation.SetTween.
	/// </summary>
	private DG.Tweening.Tween pulseTween
	{
		set
		{
			DOEAnimation.SetTween(ref pulseTweenCache, value);
		}
	}

	private XmasCollection collection;
	private BoxStats statCache;
	/// <summary>
	/// There is no equal-value check. The old state's handler is removed first, under the same
	/// conditions it was added, and the new one is added after, so setting the same state again
	/// still leaves a single subscription.
	/// </summary>
	private BoxStats stat
	{
		set
		{
			switch (statCache)
			{
				case BoxStats.Empty:
					// Empty subscribes only when a target page exists, so it unsubscribes only
					// then.
					if (targetPageId != Pages.Id.None)
					{
						buyBtn.OnClick -= pressButton;
					}
					break;
				case BoxStats.TryGiveGift:
					buyBtn.OnClick -= pressButton;
					break;
				case BoxStats.ShowOffer:
					buyBtn.OnClick -= showOffer;
					break;
			}
			statCache = value;

			updateText();

			switch (statCache)
			{
				case BoxStats.Empty:
					pulseTween = null;
					// Without a target page an Empty box has nothing to offer, so its button is
					// hidden; with one, the button stays and leads to that page.
					if (targetPageId == Pages.Id.None)
					{
						hideBuyBtnContainer();
					}
					else
					{
						resetBuyBtnContainer();
						buyBtn.OnClick += pressButton;	
					}
					break;
				case BoxStats.TryGiveGift:
					resetBuyBtnContainer();
					pulseAnimation();
					buyBtn.OnClick += pressButton;
					break;
				case BoxStats.ShowOffer:
					resetBuyBtnContainer();
					pulseTween = null;
					buyBtn.OnClick += showOffer;
					break;
			}
		}
	}

	/// <summary>
	/// True while the Xmas cabin has not been bought. GenGift hands that cabin out first, and
	/// giveGiftAction skips the token charge while this holds.
	/// </summary>
	public bool HasFreeGift
	{
		get
		{
			return !RC.CoreDataShop.EquipmentWasPurchased(CoreDataShop.XMAS2015_XMAS1_CABIN);
		}
	}

	/// <summary>
	/// The button container stays hidden until a state shows it. Registration order matters for
	/// updateText, which switches by the indexes 0 and 1.
	/// </summary>
	private void Awake()
	{
		tokens = CurrencyManager.GetCurrency(CurrencyType.TOKENS);
        
		buyBtnContainer.SetActive(false);

		switcher.AddObject(buyBtnGet.gameObject);
		switcher.AddObject(buyBtnConst.gameObject);
	}

	private void OnEnable()
	{
		collection = XmasCollection.Instance;


		tokens.onBalanceChange += updateView;
		updateView();

		switcher.OnEnable();

		// The gift splash opens only when this box's page is the current page.
		if (PageController.CurrentPage == page.PageId)
		{
			if (SplashDevMenu.isLogDebugInfo)
				UnityEngine.Debug.Log("XmasBox.OnEnable (6ecfc09-0) Try show SplashGift. CurrentPage:" + PageController.CurrentPage);
			showSplash();
		}
		else
		{
			if (SplashDevMenu.isLogDebugInfo)
				UnityEngine.Debug.Log("XmasBox.OnEnable (6ecfc09-1) CurrentPage:" + PageController.CurrentPage);
		}
	}

	/// <summary>
	/// Resetting to Empty stops the pulse and swaps out the state's click handler.
	/// </summary>
	private void OnDisable()
	{
		tokens.onBalanceChange -= updateView;
		stat = BoxStats.Empty;

		switcher.OnDisable();
	}

	private void resetBuyBtnContainer()
	{
		buyBtnContainer.SetActive(true);
		buyBtnContainer.transform.localScale = UnityEngine.Vector3.one;
	}


	/// <summary>
	/// Does nothing if the container is already off. If a parent is hidden, the container is
	/// switched off directly instead of through the hide animation.
	/// </summary>
	private void hideBuyBtnContainer()
	{
		if (!buyBtnContainer.activeSelf) return;
		
		if (!buyBtnContainer.activeInHierarchy)
		{
			buyBtnContainer.SetActive(false);
			return;
		}
		
		AnimationPresets.Instance.Hide(buyBtnContainer.transform);
	}

	private void pulseAnimation()
	{
		buyBtn.transform.localScale = UnityEngine.Vector3.one;

		// The completion callback clears the cached tween once the pulse ends.
		pulseTween = AnimationPresets.Instance.Pulse(buyBtn.transform, pulseTweenCache, () =>
		{
			pulseTweenCache = null;	
		});
	}

	private void updateText()
	{
		if (buyBtnTitleText != null)
		{
			// Shows owned versus total collection items, for example 7/20.
			buyBtnTitleText.setText(collection.usedPartOrdEquipments + "/" + XmasCollection.AllGiftCount);
		}
		if (infoText != null)
		{
			switch (statCache)
			{
				case BoxStats.Empty:
					infoText.setText(TextPresets.Get(TextPresets.XMAS2016_YOUVE_COLLECTED_ALL_PARTS));
					break;
				case BoxStats.TryGiveGift:
					infoText.setText(TextPresets.Get(TextPresets.XMAS2016_COLLECT_TOKENS_AND_GET_NEW_ITEMS));
					break;
				case BoxStats.ShowOffer:
					infoText.setText(TextPresets.Get(TextPresets.XMAS2016_COLLECT_TOKENS_AND_GET_NEW_ITEMS));
					break;
			}
		}

		// Without a target page the button always shows entry 1. With one, entry 0 shows FREE
		// while the free gift remains, or Open when the box is Empty; other states show entry 1.
		if (targetPageId == Pages.Id.None)
		{
			switcher.Switch(1);
		}
		else
		{
			if (HasFreeGift)
			{
				buyBtnGet.setText(TextPresets.Get(TextPresets.FREE));
				switcher.Switch(0);
			}
			else
			{
				switch (statCache)
				{ 
					case BoxStats.Empty:
						buyBtnGet.setText(TextPresets.Get(TextPresets.Open));
						switcher.Switch(0);
						break;
					default:
						switcher.Switch(1);
						break;
				}
			}
		}
	}

	/// <summary>
	/// The collection is refreshed first so giftsCount is current. Example: 3 items missing, 25
	/// tokens and the cabin already owned gives ShowOffer; 40 or more tokens, or an unowned cabin,
	/// gives TryGiveGift.
	/// </summary>
	private void updateView()
	{
		collection.UpdateView();
		if (collection.giftsCount == 0)
		{
			stat = BoxStats.Empty;
		}
		else
		{
			if (tokens.GetBalance() >= 40 || HasFreeGift)
			{
				stat = BoxStats.TryGiveGift;
			}
			else
			{
				stat = BoxStats.ShowOffer;
			}
		}


	}

	private void showSplash()
	{
		// Read once, because each read of gift can draw a replacement from the pool.
		int g = gift;
		// Returns when there are neither free tokens nor a pending gift.
		if (!CoreDataShop.HasFreeTokens && g < 0) return;

		SplashGift spl = SplashController.Instance.splashGift;
		spl.Clear();

		// The free-token entry goes first and grants 5 tokens; the pending gift follows it.
		if (CoreDataShop.HasFreeTokens)
		{
			spl.AddFirst(new SplashGift.Gift(108,
											 TextPresets.Get(TextPresets.XMAS2016_COME_EVERYDAY_FOR_FREE_TOKENS),
											 CurrencyType.TOKENS,
											 5,
											 giveFreeTokensAction));
		}
		if (g >= 0)
		{
			
			spl.AddLast(new SplashGift.Gift(g, giveGiftAction));
		}

		spl.OpenSplash();
	}

	/// <summary>
	/// Charges 40 tokens only after the free cabin has been claimed. It then clears the pending
	/// gift and saves PlayerPrefs at once so the cleared value survives a restart, and the
	/// incremented count feeds XmasCollection's rare-part threshold.
	/// </summary>
	private void giveGiftAction(SplashGift.Gift gift)
	{
		if (!HasFreeGift)
		{
			CurrencyManager.Buy(40, CurrencyType.TOKENS, CurrencyManager.REASON_OF_CHANGE.none);
			if(Analytics.Instance != null)
			{
				Analytics.Instance.LogEventBalanceTokensChange(CurrencyManager.REASON_OF_CHANGE.chest_buy, -40, tokens.Balance);
			}
		}

		gift.GiveGift();
		XmasBox.gift = -1;
		UnityEngine.PlayerPrefs.Save();
		XmasCollection.NumberOfGifts ++;

		if(Analytics.Instance != null)
		{
			Analytics.Instance.LogEventChestOpen(XmasCollection.NumberOfGifts, gift.spriteId.ToString());
		}
		updateView();
	}

	private void giveFreeTokensAction(SplashGift.Gift gift)
	{
		gift.GiveGift();
		CoreDataShop.HasFreeTokens = false;

		Currency tkn = CurrencyManager.GetCurrency(CurrencyType.TOKENS);
		if(Analytics.Instance != null)
		{
			Analytics.Instance.LogEventBalanceTokensChange(CurrencyManager.REASON_OF_CHANGE.gift, 5, tkn.Balance);
		}
	}

	/// <summary>
	/// Draws a new gift and persists it before navigating, so it stays pending for showSplash on a
	/// later enable. Without a target page, the splash opens at once.
	/// </summary>
	private void pressButton()
	{
		
		gift = collection.GenGift();

		if (targetPageId != Pages.Id.None)
		{
			PageController.MoveToPageByIdFunc(targetPageId);
			return;
		}

		showSplash();
	}

	/// <summary>
	/// With too few tokens, this either moves to the target page or opens the token offer splash.
	/// </summary>
	private void showOffer()
	{
		if (targetPageId != Pages.Id.None)
		{
			PageController.MoveToPageByIdFunc(targetPageId);
		}
		else
		{
			SplashController.Instance.getTokensOffer.OpenSplash();
		}
	}
}
