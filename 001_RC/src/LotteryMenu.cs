/*
 * Runs a twelve-cell scratch-card lottery and keeps its progress in PlayerPrefs so that a round
 * survives reloads. When the menu is enabled it loads the pool state, builds or restores a prize
 * list of three copies of one real prize plus nine fake entries, and lays the saved opened cells
 * back onto the board. Cells hand out prizes strictly in list order, and each opened cell is
 * recorded so `CheckForWin` can declare a win once the draw index passes the last copy of the real
 * prize. The prize list, the real prize and the win flag are static, so the static draw and win
 * methods work on the same state as the menu instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RC;
using RC.MiniGame;
using RC2;
using UnityEngine;

/// <summary>
/// Must sit on a `GameObject` whose `Awake` runs once before the page is first shown, since `Awake`
/// wires the page callback and then deactivates the object.
/// </summary>
public class LotteryMenu : MonoBehaviour {
	/// <summary>
	/// Equals the length of every generated prize list: three real copies, six fakes in the
	/// shuffled part and three fakes appended after it.
	/// </summary>
	public const int LotteryCellsCount = 12;

	[SerializeField] private LotteryBox lotteryBox;
	[SerializeField] private RC2.Page page;

	[SerializeField] private tk2dUIScrollableArea area;

	[Header("Lottery Cells")]
	[SerializeField] private List<LotteryCell> LotteryCellBtnList;

	[SerializeField] private ShadowTextMesh debugText;

	/// <summary>
	/// Cache of the persisted flag; the property below re-reads PlayerPrefs on every get, so this
	/// field is never read as the source of truth.
	/// </summary>
	private static int _lotteryGameStarted = -1;
	private static LotteryPrize _realPrizeMenu;
	public LotteryPrize realPrizeMenu {
		// Every get decodes the prize again from its stored quaternion, so each read returns the
		// value last saved rather than the field.
		get {
			_realPrizeMenu = LotteryPoolData.QuaternionToLotteryPrize(PlayerPrefsX2.GetQuaternion("LotteryMenuRealPrizeIndex"));
			return _realPrizeMenu;
		}
		set {
			_realPrizeMenu = value;
			PlayerPrefsX2.SetQuaternion("LotteryMenuRealPrizeIndex", LotteryPoolData.LotteryPrizeToQuaternion(_realPrizeMenu));
		}
	}

	/// <summary>
	/// Static so that the static `CheckForWin` and `GetNextPrizeFromCurrentGeneratedList` see the
	/// same list that the menu built; entry i is the prize for the i-th cell opened.
	/// </summary>
	private static List<LotteryPrize> menuGeneratedPrizesList = new List<LotteryPrize>();
	/// <summary>
	/// Holds three fakes whose `PrizeId`s differ from each other and from the real prize, which
	/// keeps `indexOfLastRealPrize` matching only real copies.
	/// </summary>
	private List<LotteryPrize> fakePrizesList = new List<LotteryPrize>();
	private List<LotteryPrize> mixedPrizesList = new List<LotteryPrize>();
	/// <summary>
	/// Stored in the order the cells were opened, and `InitLotteryMenu` relies on that order to
	/// give the i-th entry the i-th generated prize.
	/// </summary>
	private List<int> OpenedCellsIds = new List<int>();

	/// <summary>
	/// Static and not persisted; it is cleared only by `ResetplayField` and guards `CheckForWin` so
	/// `OnPrizeWin` fires once per round.
	/// </summary>
	public static bool isWinned = false;
	private static LotteryPrize currentRealPrize;

	public static bool lotteryGameStarted {
		get {
			_lotteryGameStarted = PlayerPrefs.GetInt("LotteryGameStarted", 0);
			return _lotteryGameStarted > 0;
		}
		set {
			_lotteryGameStarted = value ? 1 : 0;
			PlayerPrefs.SetInt ("LotteryGameStarted", _lotteryGameStarted);
		}
	}

	/// <summary>
	/// Starts with an empty handler, so invoking it never throws for lack of subscribers.
	/// </summary>
	public static event Action<LotteryPrize> OnPrizeWin = a => { };

	void Awake()
	{
		page.OnComeInStart = onComeInStart;
		// I know it's kind of wrong to do something like this, lotteryMenu page must be always showing
		// the real reason of this because of controller doesn't lot of enough check and control stuff
		// it's calling onComeInStart even when controller not shows page, which eventualy breakes smth in MainMenu
		gameObject.SetActive(false);
	}

	void OnEnable ()
	{
		LotteryCell.OnCellOpened += CellOpenedAction;
		OnPrizeWin += WinPrize;
		area.OnScroll += OnScrollAction;
 
		// Value starts at 1, and `OnScrollAction` navigates back once the user drags it below 0.5.
		area.DestValue = 10;
 
		area.Value = 1f;

		// Order matters: the pool state must be loaded before the list is generated, the list
		// before cells are filled, and the cells before the winning ones can be highlighted.
		LoadPrefsData ();
		generatePrizesList ();
		InitLotteryMenu ();
		HighlightWinnedPrize ();

		StartCoroutine (blinkRandomCell ());
	}

	void OnDisable ()
	{
		LotteryCell.OnCellOpened -= CellOpenedAction;
		OnPrizeWin -= WinPrize;
		area.OnScroll -= OnScrollAction;
	}

	/// <summary>
	/// Records the cell and saves before checking for a win, so a win's follow-up animation appends
	/// to an already persisted list.
	/// </summary>
	private void CellOpenedAction(LotteryCell cell)
	{
		OpenedCellsIds.Add (cell.cellId);
		SaveCellsData ();
		CheckForWin ();
	}

	private void LoadPrefsData()
	{
		if (PlayerPrefs.HasKey ("LotteryCurrentPoolIndex")) {
			LotteryPoolData.CurrentPoolIndex = PlayerPrefs.GetInt ("LotteryCurrentPoolIndex", 0);
		} else {
			LotteryPoolData.CurrentPoolIndex = 0;
			PlayerPrefs.SetInt ("LotteryCurrentPoolIndex", LotteryPoolData.CurrentPoolIndex);
		}
		// Every read and write of this key uses the same trailing space, so any new use must match
		// it exactly.
		LotteryPoolData.NextPrizeToOpenIndex = PlayerPrefs.GetInt ("LotteryNextPrizeToOpenIndex ", 0);
		
		LotteryPoolData.CurrentPoolValue = LotteryPoolData.LotteryPoolValues[ LotteryPoolData.CurrentPoolIndex];
		// Restored from prefs on every load; `generatePrizesList` saves it again after drawing a
		// real prize.
		LotteryPoolData.CurrentPoolValue.poolRealPrizeIndex = PlayerPrefs.GetInt ("LotteryPoolRealPrizeIndex", -1);
		if (PlayerPrefs.HasKey ("LotteryPrizesStatusOfPool" + LotteryPoolData.CurrentPoolValue.poolNumber)) {
			LotteryPoolData.CurrentPoolValue.PoolPrizeStatusList = new List<bool> (PlayerPrefsX.GetBoolArray ("LotteryPrizesStatusOfPool" + LotteryPoolData.CurrentPoolValue.poolNumber));
		} else {
			LotteryPoolData.CurrentPoolValue.PoolPrizeStatusList.Clear ();
			LotteryPoolData.CurrentPoolValue.poolRealPrizeIndex = -1;
			PlayerPrefs.SetInt ("LotteryPoolRealPrizeIndex",LotteryPoolData.CurrentPoolValue.poolRealPrizeIndex);
			bool[] newPrizesStatusArray = new bool[LotteryPoolData.CurrentPoolValue.poolPrizesCount];
			newPrizesStatusArray.FillArray<bool> (false);
			LotteryPoolData.CurrentPoolValue.PoolPrizeStatusList = newPrizesStatusArray.ToList ();
			PlayerPrefsX.SetBoolArray ("LotteryPrizesStatusOfPool" + LotteryPoolData.CurrentPoolValue.poolNumber, newPrizesStatusArray);
		}
		// A missing key gives the stored default, which becomes the starting list of opened cells.
		OpenedCellsIds = new List<int> (PlayerPrefsX.GetIntArray ("LotteryOpenedCellInd"));
	}

	/// <summary>
	/// Deletes the saved prize list before regenerating it, so `generatePrizesList` draws a fresh
	/// real prize instead of restoring the old one.
	/// </summary>
	public void ResetplayField()
	{
		ClearPrefsData ();
		OpenedCellsIds.Clear ();
		lotteryGameStarted = false;

		isWinned = false;
		for (int i = 0; i < LotteryCellBtnList.Count; i++) {
			var cell = LotteryCellBtnList [i];
			cell.AnimateOpening (false, false);
		}
		// Not written back here because `ClearPrefsData` already deleted the key, so the next load
		// reads 0.
		LotteryPoolData.NextPrizeToOpenIndex = 0;
		ResetAllCelPrizes ();
		generatePrizesList ();
		InitLotteryMenu ();
	}
		
	void ClearPrefsData()
	{
		if (PlayerPrefs.HasKey ("LotteryOpenedCellInd")) {
			PlayerPrefs.DeleteKey ("LotteryOpenedCellInd");
		}
		if (PlayerPrefs.HasKey ("LotteryNextPrizeToOpenIndex ")) {
			PlayerPrefs.DeleteKey ("LotteryNextPrizeToOpenIndex ");
		}
		if (PlayerPrefs.HasKey ("LotteryGeneratedPrizes")) {
			PlayerPrefs.DeleteKey ("LotteryGeneratedPrizes");
		}
	}

	private void SaveCellsData()
	{
		PlayerPrefsX.SetIntArray("LotteryOpenedCellInd", OpenedCellsIds.ToArray());
	}

	/// <summary>
	/// While a round is running every cell is made available and closed, then each recorded cell is
	/// reopened with its prize; otherwise cells are enabled only if there are tickets left.
	/// </summary>
	public void InitLotteryMenu()
	{
		if (lotteryGameStarted) {
			MakeAllCellsAvailable (true);
			MakeAllcellsOpened (false);
			for (int i = 0; i < OpenedCellsIds.Count; i++) {
				LotteryCellBtnList [OpenedCellsIds[i]].SetOpenClose (true);
				LotteryCellBtnList [OpenedCellsIds[i]].SetAvailable (false);
				var prize = menuGeneratedPrizesList [i];
				LotteryCellBtnList [OpenedCellsIds[i]].SetContent (prize);
			}
		} else {
			MakeAllCellsAvailable (lotteryBox.TicketBalance > 0);
			MakeAllcellsOpened (false);
		}
	}

	private void onComeInStart () {
		RC2.BarController.Show(this);
		RC2.KTplayButtonController.Show(this);
 	}

	/// <summary>
	/// Restores the saved list if one exists. Otherwise it draws an unused real prize from the
	/// current pool and builds a new list, or, when the pool has none left, moves to the next pool
	/// and tries again.
	/// </summary>
	private void generatePrizesList ()
	{
		menuGeneratedPrizesList.Clear ();
		mixedPrizesList.Clear ();
		fakePrizesList.Clear ();
		if (PlayerPrefs.HasKey ("LotteryGeneratedPrizes")) {
			menuGeneratedPrizesList.Clear ();
			List<Quaternion> generatedPrizesQuaternions = PlayerPrefsX2.GetQuaternionArray ("LotteryGeneratedPrizes").ToList ();
			for (int i = 0; i < generatedPrizesQuaternions.Count; i++) {
				var prize = LotteryPoolData.QuaternionToLotteryPrize (generatedPrizesQuaternions [i]);
				menuGeneratedPrizesList.Add (prize);
			}
			currentRealPrize = realPrizeMenu;
		} else {
			LotteryPool currentPool = LotteryPoolData.CurrentPoolValue;
			currentRealPrize = LotteryPoolData.CurrentPoolValue.GetRandomUnusedRealPrize(); 

			PlayerPrefs.SetInt("LotteryPoolRealPrizeIndex", LotteryPoolData.CurrentPoolValue.poolRealPrizeIndex);

			if (currentRealPrize != null) {
				KeyValuePair<int,LotteryPrize.PrizeCategory> realPrizeIdAndCategory;
				// Rerolls until `checkPrizeState` accepts the id; coin ids are negative and always
				// accepted.
				do {
					realPrizeIdAndCategory = GetRandomPrizeIdAndCategory (currentRealPrize.prizeRarity, currentRealPrize.reward);
				} while (!checkPrizeState (realPrizeIdAndCategory.Key));
				currentRealPrize.PrizeId = realPrizeIdAndCategory.Key;
				currentRealPrize.prizeCategory = realPrizeIdAndCategory.Value;

				// Coin prizes carry the amount as a negative id, so an id of -300 gives a reward
				// of 300.
				if (currentRealPrize.prizeCategory == LotteryPrize.PrizeCategory.coins) {
					currentRealPrize.reward = -currentRealPrize.PrizeId;
				}

				mixedPrizesList.Clear ();
				mixedPrizesList.Add (currentRealPrize);
				mixedPrizesList.Add (currentRealPrize);
				mixedPrizesList.Add (currentRealPrize);

				realPrizeMenu = currentRealPrize;


				fakePrizesList.Clear ();


				// Builds three distinct fakes. Any rarity that `rnd.Next(1, 3)` picks is
				// overridden by a weighted key of 1 or 2, or by coins when the key is negative.
				for (int i = 0; i < 3; i++) {
					var rnd = new System.Random (UnityEngine.Random.Range (0, 20000));
					LotteryPrize fakePrize;
					do {
						LotteryPrize.PrizeRarities rarities = (LotteryPrize.PrizeRarities)rnd.Next (1, 3);
						var prizeId = RandomfakePrizeId ();
						switch (prizeId) {
						case 1:
							rarities = LotteryPrize.PrizeRarities.common;
							break;
						case 2:
							rarities = LotteryPrize.PrizeRarities.rare;
							break;
						default:
							break;
						}
						if (prizeId < 0) {
							rarities = LotteryPrize.PrizeRarities.coins;
						}

						fakePrize = new LotteryPrize (rarities, -1,LotteryPrize.PrizeCategory.None);
						KeyValuePair<int, LotteryPrize.PrizeCategory> fakePrizeIdAndCategory = GetRandomFakePrizeIdAndCategory (rarities, prizeId);
						fakePrize.PrizeId = fakePrizeIdAndCategory.Key;
						fakePrize.prizeCategory = fakePrizeIdAndCategory.Value;
						if (fakePrize.prizeCategory == LotteryPrize.PrizeCategory.coins && fakePrize.PrizeId < 0) {
							fakePrize.reward = -fakePrize.PrizeId;
						}
                     
					} while (fakePrize.PrizeId == currentRealPrize.PrizeId || listContainPrizeId (fakePrizesList, fakePrize.PrizeId));
					fakePrizesList.Add (fakePrize);
				}

				// Three real plus two copies of each fake make nine entries, which are shuffled
				// together.
				mixedPrizesList.AddRange (fakePrizesList);
				mixedPrizesList.AddRange (fakePrizesList);
				mixedPrizesList = ShuffleList (mixedPrizesList);

				// `ShuffleList` reorders `fakePrizesList` in place and appends its last three
				// entries, so the real prize's last copy always sits at index 8 or earlier.
				mixedPrizesList.AddRange (ShuffleList (fakePrizesList));

				menuGeneratedPrizesList.Clear ();
				menuGeneratedPrizesList = new List<LotteryPrize> (mixedPrizesList);

				List<Quaternion> generatedPrizesQuaternions = new List<Quaternion> ();
				for (int i = 0; i < menuGeneratedPrizesList.Count; i++) {
					var prize = menuGeneratedPrizesList [i];
					generatedPrizesQuaternions.Add (LotteryPoolData.LotteryPrizeToQuaternion (prize));
				}
				PlayerPrefsX2.SetQuaternionArray ("LotteryGeneratedPrizes", generatedPrizesQuaternions.ToArray ());
			} else {
				// Pool exhausted: moves the index forward, persists it and reloads so the new
				// pool's saved state is picked up.
				LotteryPoolData.CurrentPoolIndex++;
				LotteryPoolData.CurrentPoolValue.poolRealPrizeIndex = -1;
				PlayerPrefs.SetInt ("LotteryCurrentPoolIndex", LotteryPoolData.CurrentPoolIndex);
				LoadPrefsData ();

				// Resets the new pool's status list to all false and saves it before recursing, so
				// the recursive call draws from a fresh pool.
				LotteryPoolData.CurrentPoolValue.PoolPrizeStatusList.Clear ();
				bool[] newPrizesStatusArray = new bool[LotteryPoolData.CurrentPoolValue.poolPrizesCount];
				newPrizesStatusArray.FillArray<bool> (false);
				LotteryPoolData.CurrentPoolValue.PoolPrizeStatusList = newPrizesStatusArray.ToList ();
				PlayerPrefsX.SetBoolArray ("LotteryPrizesStatusOfPool" + LotteryPoolData.CurrentPoolValue.poolNumber, newPrizesStatusArray);
				LotteryPoolData.CurrentPoolValue = LotteryPoolData.LotteryPoolValues [LotteryPoolData.CurrentPoolIndex];
				Debug.Log ("pool filled. next pool id is " + LotteryPoolData.CurrentPoolIndex);
				LotteryPoolData.NextPrizeToOpenIndex = 0;
				PlayerPrefs.SetInt ("LotteryNextPrizeToOpenIndex ", LotteryPoolData.NextPrizeToOpenIndex);
				generatePrizesList ();
			}
		}
	}

	/// <summary>
	/// `NextPrizeToOpenIndex` minus 1 is the index of the prize drawn last. If the last real copy
	/// sits at 7, the 8th draw gives 7 ≥ 7 and wins, while the 7th gives 6 and does not.
	/// </summary>
	public static void CheckForWin()
	{
		if (isWinned) {
			return;
		}
		int nextPrizeInd = LotteryPoolData.NextPrizeToOpenIndex - 1;
		if (nextPrizeInd >= (indexOfLastRealPrize (menuGeneratedPrizesList, currentRealPrize))) {
			isWinned = true;
			OnPrizeWin (currentRealPrize);
		}
	}

	public void WinPrize (LotteryPrize prz)
	{
		Debug.LogWarning ("WIN! Prize is" + prz.prizeCategory + " " + prz.PrizeId);
		HighlightWinnedPrize ();
		// Highlights the winning cells first, then opens the remaining cells in a coroutine that
		// finally grants the prize.
		StartCoroutine (AnimatedelayBeforeOpenOtherCells (prz));
	}

	/// <summary>
	/// Fisher–Yates shuffle done in place; the returned list is the same instance that was passed
	/// in.
	/// </summary>
	private static List<LotteryPrize> ShuffleList(List<LotteryPrize> ListToShuffle)
	{
		System.Random rng = new System.Random();                    
		int numCards = ListToShuffle.Count;                         
		for (int n = 0; n < numCards; ++n)                          
		{
			int ndx = rng.Next(n, numCards);
			LotteryPrize temp = ListToShuffle[ndx];
			ListToShuffle[ndx] = ListToShuffle[n];
			ListToShuffle[n] = temp;
		}
		return ListToShuffle;
	}

	/// <summary>
	/// Scans from the end and compares only `PrizeId`; returns -1 when no entry matches.
	/// </summary>
	private static int indexOfLastRealPrize (List<LotteryPrize> przList, LotteryPrize realPrize)
	{
		int result = -1;
		for (int i = przList.Count - 1; i >= 0; i--) {
			if (przList [i].PrizeId == realPrize.PrizeId) {
				result = i;
				return result;
			} 
		}
		return result;
	}

	/// <summary>
	/// Accepts an equipment set not yet bought, a part whose owned count is below its number of
	/// currency prices, or any negative coin id. A bought equipment set with a non-negative id is
	/// rejected.
	/// </summary>
	private bool checkPrizeState(int id)
	{
		
		if (CoreDataShop.AllEquipComplect.ContainsKey (id)) {
			if (!CoreDataShop.EquipmentWasPurchased (id)) {
				return true;
			}
		} else if (CoreDataShop.AllParts.ContainsKey ((CoreDataShop.PartType)id)) {
			int itemsCount = RC.RoverPart.GamePartData.GetCountOfPart ((CoreDataShop.PartType)id);
			RC.DataItem.PartData itemData = CoreDataShop.AllParts [(CoreDataShop.PartType)id];
			if (itemsCount < itemData.CurrencyPrices.Count) {
				return true;
			}
		}

		if (id < 0) {
			return true;
		}
		return false;
	}

	private IEnumerator AnimatedelayBeforeOpenOtherCells(LotteryPrize prz)
	{
		// Entries after the last real copy are the ones no cell has shown yet. With the last copy
		// at 7, entries 8 through 11 go in turn to the first closed cell in list order.
		int firstFakeInListInd = (indexOfLastRealPrize (menuGeneratedPrizesList, currentRealPrize)) + 1;
		for (int i = firstFakeInListInd;
		     i < menuGeneratedPrizesList.Count;
		     i++) {
			for (int j = 0; j < LotteryCellBtnList.Count; j++) {

				var cell = LotteryCellBtnList [j];
				if (!cell.isCellOpened) {
					cell.SetContent (menuGeneratedPrizesList [i]);
					cell.AnimateOpening (true, true);		
					// Recording these cells keeps `OpenedCellsIds` in draw order, so a restored
					// board maps cell i to prize i.
					OpenedCellsIds.Add (cell.cellId);
					SaveCellsData ();
					break;
				}
			}
			yield return new WaitForSeconds (0.05f);
		}
		// The prize is saved before the splash is shown, after a half-second pause.
		lotteryBox.saveWinnedGift (prz);
		yield return new WaitForSeconds (0.5f);
		lotteryBox.showSplashLotteryPrize (prz);
	}
			
	private void HighlightWinnedPrize()
	{
		if (!isWinned) {
			return;
		}
		// Matches by `PrizeId`, so all three cells holding the real prize are marked.
		var cellToComplite = LotteryCellBtnList.FindAll (p => p.prizeInCell != null && p.prizeInCell.PrizeId == currentRealPrize.PrizeId);
		foreach (var cell in cellToComplite) {
			cell.SetWinState (cell);
		}
	}

	public void MakeAllCellsAvailable(bool isAvailable)
	{
		for (int i = 0; i < LotteryCellBtnList.Count; i++) {
			var cell = LotteryCellBtnList [i];
			cell.SetAvailable (isAvailable);
		}
	}

	private void MakeAllcellsOpened(bool isOpened)
	{
		for (int i = 0; i < LotteryCellBtnList.Count; i++) {
			var cell = LotteryCellBtnList [i];
			cell.SetOpenClose (isOpened);
		}
	}

	private void ResetAllCelPrizes()
	{
		for (int i = 0; i < LotteryCellBtnList.Count; i++) {
			var cell = LotteryCellBtnList [i];
			cell.ResetCellPrize ();	
		}
	}

	private IEnumerator blinkRandomCell()
	{
		// The int overload excludes the upper bound, so this blinks 2 or 3 times, capped by the
		// number of closed cells; the same cell may be picked twice.
		int rndCount = UnityEngine.Random.Range (2, 4);
		for (int i = 0; i < Mathf.Min(closedCellsIds().Count, rndCount); i++) {
			int rnd = UnityEngine.Random.Range (0, closedCellsIds ().Count);
			LotteryCellBtnList [closedCellsIds () [rnd]].BlinkStar ();
		}

		// Waits 2 or 3 whole seconds, then starts a new copy of itself instead of looping.
		yield return new WaitForSeconds (UnityEngine.Random.Range (2,4));
		StartCoroutine (blinkRandomCell ());
	}

	private void OnScrollAction(object sender)
	{
		if (area.Value < 0.5f) {
			RC2.PageController.GoBackFunc ();
		}
	}

	private bool listContainPrizeId (List<LotteryPrize> list, int _id)
	{
		// Checks every entry without stopping early; the result is true when any `PrizeId` equals
		// `_id`.
		bool botBenis = false;
		for (int i = 0; i < list.Count; i++) {
			botBenis = botBenis || list [i].PrizeId == _id;
		}
		return botBenis;
	}

	/// <summary>
	/// Hands out prizes strictly in list order and persists the advanced index right away, which is
	/// what `CheckForWin` compares against.
	/// </summary>
	public static LotteryPrize GetNextPrizeFromCurrentGeneratedList()
	{
		int currentIndex = LotteryPoolData.NextPrizeToOpenIndex;

		LotteryPrize prize = menuGeneratedPrizesList [currentIndex];
		LotteryPoolData.NextPrizeToOpenIndex++;
		PlayerPrefs.SetInt ("LotteryNextPrizeToOpenIndex ", LotteryPoolData.NextPrizeToOpenIndex);
		return prize;
	}

	/// <summary>
	/// For common or rare, makes as many random picks (with repeats) as there are ids and returns
	/// the first that `checkPrizeState` accepts, else a weighted coin id. For coins it returns the
	/// negated reward, so a reward of 300 gives id -300.
	/// </summary>
	public KeyValuePair<int,LotteryPrize.PrizeCategory> GetRandomPrizeIdAndCategory(LotteryPrize.PrizeRarities rarities, int reward = -1)
	{
		LotteryPrize.PrizeCategory prizeCategory;
		var rnd = new System.Random(UnityEngine.Random.Range(0, 100000));

		switch (rarities) {
		case LotteryPrize.PrizeRarities.common:
			var commonPrizeIds = new List<int> (LotteryPoolData.CommonPrizes.Keys);
			for (var i = 0; i < commonPrizeIds.Count; i++) {
				var rndIndex = rnd.Next(commonPrizeIds.Count);
				if (checkPrizeState (commonPrizeIds [rndIndex])) {
					prizeCategory = LotteryPoolData.CommonPrizes [commonPrizeIds [rndIndex]];
					return new KeyValuePair<int, LotteryPrize.PrizeCategory> (commonPrizeIds [rndIndex], prizeCategory);
				}
			}
			return new KeyValuePair<int, LotteryPrize.PrizeCategory> (RandomCoinPrizeId(), LotteryPrize.PrizeCategory.coins);
			
		case LotteryPrize.PrizeRarities.rare:
			var rarePrizeIds = new List<int> (LotteryPoolData.RarePrizes.Keys);
			for (var i = 0; i < rarePrizeIds.Count; i++) {
				var rndIndex = rnd.Next(rarePrizeIds.Count);
				if (checkPrizeState (rarePrizeIds [rndIndex])) {
					prizeCategory = LotteryPoolData.RarePrizes [rarePrizeIds [rndIndex]];
					return new KeyValuePair<int, LotteryPrize.PrizeCategory> (rarePrizeIds [rndIndex], prizeCategory);
				}
			}
			return new KeyValuePair<int, LotteryPrize.PrizeCategory> (RandomCoinPrizeId(), LotteryPrize.PrizeCategory.coins);
		case LotteryPrize.PrizeRarities.coins:
			return new KeyValuePair<int, LotteryPrize.PrizeCategory> (-reward, LotteryPrize.PrizeCategory.coins);
		case LotteryPrize.PrizeRarities.None:
			return new KeyValuePair <int, LotteryPrize.PrizeCategory> (-1, LotteryPrize.PrizeCategory.None);
		default:
			return new KeyValuePair<int, LotteryPrize.PrizeCategory> (-1, LotteryPrize.PrizeCategory.None);
		}
	}

	/// <summary>
	/// Same picking as `GetRandomPrizeIdAndCategory`, but the fallback picks a random key from
	/// `CoinPrizes`. For coins only the category comes from a random coin entry, and the id is the
	/// `prizeId` passed in.
	/// </summary>
	public KeyValuePair<int,LotteryPrize.PrizeCategory> GetRandomFakePrizeIdAndCategory(LotteryPrize.PrizeRarities rarities, int prizeId = 0)
	{
		LotteryPrize.PrizeCategory prizeCategory;
		var rnd = new System.Random(UnityEngine.Random.Range(0, 100000));
		List<int> prizeIds;
		int rndIndex;

		switch (rarities) {
		case LotteryPrize.PrizeRarities.common:
			prizeIds = new List<int> (LotteryPoolData.CommonPrizes.Keys);
			for (var i = 0; i < prizeIds.Count; i++) {
				rndIndex = rnd.Next (prizeIds.Count);
				if (checkPrizeState (prizeIds [rndIndex])) {
					prizeCategory = LotteryPoolData.CommonPrizes [prizeIds [rndIndex]];
					return new KeyValuePair<int, LotteryPrize.PrizeCategory> (prizeIds [rndIndex], prizeCategory);
				}
			}
			prizeIds = new List<int> (LotteryPoolData.CoinPrizes.Keys);
			rndIndex = rnd.Next (prizeIds.Count);
			prizeCategory = LotteryPoolData.CoinPrizes [prizeIds [rndIndex]];
			return new KeyValuePair<int, LotteryPrize.PrizeCategory> (prizeIds [rndIndex], prizeCategory);
			
		case LotteryPrize.PrizeRarities.rare:
			prizeIds = new List<int> (LotteryPoolData.RarePrizes.Keys);
			for (var i = 0; i < prizeIds.Count; i++) {
				rndIndex = rnd.Next (prizeIds.Count);
				if (checkPrizeState (prizeIds [rndIndex])) {
					prizeCategory = LotteryPoolData.RarePrizes [prizeIds [rndIndex]];
					return new KeyValuePair<int, LotteryPrize.PrizeCategory> (prizeIds [rndIndex], prizeCategory);
				}
			}
			prizeIds = new List<int> (LotteryPoolData.CoinPrizes.Keys);
			rndIndex = rnd.Next (prizeIds.Count);
			prizeCategory = LotteryPoolData.CoinPrizes [prizeIds [rndIndex]];
			return new KeyValuePair<int, LotteryPrize.PrizeCategory> (prizeIds [rndIndex], prizeCategory);
		case LotteryPrize.PrizeRarities.coins:
			prizeIds = new List<int> (LotteryPoolData.CoinPrizes.Keys);
			rndIndex = rnd.Next (prizeIds.Count);
			prizeCategory = LotteryPoolData.CoinPrizes [prizeIds [rndIndex]];
			return new KeyValuePair<int, LotteryPrize.PrizeCategory> (prizeId, prizeCategory);
		case LotteryPrize.PrizeRarities.None:
			return new KeyValuePair <int, LotteryPrize.PrizeCategory> (-1, LotteryPrize.PrizeCategory.None);
		default:
			return new KeyValuePair<int, LotteryPrize.PrizeCategory> (-1, LotteryPrize.PrizeCategory.None);
		}
	}
		
	/// <summary>
	/// Returns positions in `LotteryCellBtnList`, not `cellId` values, and callers index that list
	/// with them.
	/// </summary>
	private List<int> closedCellsIds()
	{
		var result = new List<int>();
		for (int i = 0; i < LotteryCellBtnList.Count; i++) {
			if (!LotteryCellBtnList [i].isCellOpened) {
				result.Add (i);
			}
		}
		return result;
	}

	/// <summary>
	/// Weighted roulette over `FakePrizeProb`: with weights 2, 1 and 1 the total is 4, and a roll
	/// of 2.5 passes the first running sum of 2 but not the second of 3, so the second key is
	/// returned.
	/// </summary>
	private int RandomfakePrizeId()
	{
		var sumWeight = 0f;
		foreach (var item in LotteryPoolData.FakePrizeProb) {
			sumWeight += item.Value;
		}

		var equals = 0f;
		var rndValue = UnityEngine.Random.Range (0f, sumWeight);
		for (var i = 0; i < LotteryPoolData.FakePrizeProb.Count; i++) {
			equals += LotteryPoolData.FakePrizeProb.ElementAt (i).Value;
			if (equals >= rndValue) {
				return LotteryPoolData.FakePrizeProb.ElementAt (i).Key;
			}
		}
		// Reached only if rounding leaves the roll above the last running sum.
		return -1;
	}

	/// <summary>
	/// The same roulette restricted to negative keys; with no negative keys the total is 0 and the
	/// method returns -1.
	/// </summary>
	private int RandomCoinPrizeId()
	{
		var sumWeight = 0f;
		foreach (var item in LotteryPoolData.FakePrizeProb) {
			if (item.Key < 0) {
				sumWeight += item.Value;
			}
		}

		var equals = 0f;
		var rndValue = UnityEngine.Random.Range (0f, sumWeight);
		for (var i = 0; i < LotteryPoolData.FakePrizeProb.Count; i++) {
			if (LotteryPoolData.FakePrizeProb.ElementAt (i).Key < 0) {
				equals += LotteryPoolData.FakePrizeProb.ElementAt (i).Value;
				if (equals >= rndValue) {
					return LotteryPoolData.FakePrizeProb.ElementAt (i).Key;
				}
			}
		}
		return -1;
	}

}
