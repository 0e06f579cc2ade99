/*
 * Tracks which collection items the player still lacks: parts, each with a required count, and
 * single equipment pieces. It hands out gift IDs from a pool of at most four candidates persisted
 * in PlayerPrefs. UpdateView fills the list of missing slots and the totals, and genPull builds
 * the pool from that list, so UpdateView must run before a pool is generated. GenGift removes a
 * random pool entry and passes it through CheckGift, which discards already owned items and
 * redraws. An emptied pool is regenerated from the current missing slots, and the opened-box count
 * gates rare parts.
 */
using System.Collections.Generic;
using System.Linq;
using RC2;
using RC.UI;
using System;
using RC;
using UnityEngine;

public class XmasCollection : MonoBehaviour
{
	/// <summary>
	/// Upper bound on pool entries and on the number of checks CheckGift makes.
	/// </summary>
	private const int SIZE_OF_PULL = 4;

	/// <summary>
	/// Number of opened boxes needed before rare useful parts may enter the pool.
	/// </summary>
	private const int NUMBER_OF_GIFTS_TO_GIVE_RARE_PARTS = 8;

	[UnityEngine.SerializeField]
	private Page page;
	[UnityEngine.SerializeField]
	private UnityEngine.Transform container;

	private Dictionary<int, XmasPartSlot> idToSlot = new Dictionary<int, XmasPartSlot>();
	private List<XmasPartSlot> slots = new List<XmasPartSlot>();

	private static XmasCollection instanceCache;
	public static XmasCollection Instance
	{
		get
		{
			return RC2Utill.GetInstance(ref instanceCache);
		}
	}

	/// <summary>
	/// Slots are read from each grandchild of container. A grandchild without an XmasPartSlot, or a
	/// repeated id, makes Awake throw, since Dictionary.Add rejects duplicate keys. The object is
	/// deactivated after setup.
	/// </summary>
	private void Awake()
	{
		instanceCache = this;
		page.OnComeInStart = onComeInStart;

		foreach(UnityEngine.Transform child in this.container)
		{
			foreach(UnityEngine.Transform grandChild in child)
			{
				XmasPartSlot slot = grandChild.GetComponent<XmasPartSlot>();
				slots.Add(slot);
				idToSlot.Add(slot.id, slot);
			}
		}
		gameObject.SetActive(false);
	}

	[UnityEngine.Header("Titile")]
	[UnityEngine.SerializeField]
	private  tk2dBaseSprite leftTitileIcon;
	[UnityEngine.SerializeField]
	private  UnityEngine.Vector3 offsetLeftTitileIcon;
	[UnityEngine.SerializeField]
	private  ShadowTextMesh titleText;
	[UnityEngine.SerializeField]
	private  tk2dBaseSprite rightTitleIcon;
	[UnityEngine.SerializeField]
	private  UnityEngine.Vector3 offsetRightTitleIcon;

	/// <summary>
	/// Places the two icons on either side of the title. For example, an estimated width of 4 puts
	/// the left icon at x = -2 and the right icon at x = +2 before the offsets are added.
	/// </summary>
	private void OnEnable()
	{
		titleText.setText(TextPresets.Get(TextPresets.XMAS2016_COLLECTION));
		float halfSize = titleText.MainMesh.GetEstimatedMeshBoundsForString(titleText.text).size.x / 2.0f;

		leftTitileIcon.transform.localPosition = halfSize * UnityEngine.Vector3.left + offsetLeftTitileIcon;
		rightTitleIcon.transform.localPosition = (halfSize) * UnityEngine.Vector3.right + offsetRightTitleIcon;
	}

	private List<XmasPartSlot> gifts = new List<XmasPartSlot>();
	/// <summary>
	/// Rebuilds gifts and both totals from scratch on every call.
	/// </summary>
	public void UpdateView()
	{
		gifts.Clear();
		allGiftCountCache = 0;
		usedPrtOrdEquipmentsCache = 0;
		foreach (XmasPartSlot slot in slots)
		{
			if (slot.type == XmasPartSlot.SlotType.Part)
			{
				CoreDataShop.PartType partType = (CoreDataShop.PartType)slot.id;
				// The owned count is capped at what the slot needs. A slot needing 3 with 5 owned
				// counts 3 and is complete; with 1 owned it counts 1 and stays a gift.
				slot.countOfUserParts = UnityEngine.Mathf.Min(slot.count, RC.RoverPart.GamePartData.GetCountOfPart(partType));
				usedPrtOrdEquipmentsCache += slot.countOfUserParts;
				allGiftCountCache  += slot.count;
				if (slot.countOfUserParts < slot.count)
				{
					gifts.Add(slot);
				}
			}
			else
			{
				// Equipment counts as one item whether it is owned or not.
				if (CoreDataShop.EquipmentWasPurchased(slot.id))
				{
					slot.countOfUserParts = 1;
				}
				else
				{
					slot.countOfUserParts = 0;
					gifts.Add(slot);
				}
				allGiftCountCache++;
				usedPrtOrdEquipmentsCache += slot.countOfUserParts; 
			}
			slot.UpdateView();
		}
	}

	public int giftsCount
	{
		get
		{
			return gifts.Count;
		}
	}

	private int usedPrtOrdEquipmentsCache;
	/// <summary>
	/// Static, and -1 until the first UpdateView.
	/// </summary>
	private static int allGiftCountCache = -1;

	public static int AllGiftCount { get { return allGiftCountCache; } }
	public int usedPartOrdEquipments { get { return usedPrtOrdEquipmentsCache; } }

	private readonly int[] usefulPartsWithRare =
	{
		75,
		631,
		621,
		642,
		635,
		622,
		645			};

	private readonly int[] usefulPartsWithoutRare =
	{
		642,
		635,
		622,
		645			};
	
	/// <summary>
	/// -1 means not loaded yet; the stored default is 0.
	/// </summary>
	private static int numberOfGiftsCache = -1;

	public static int NumberOfGifts                      
	{
		get
		{
			if (numberOfGiftsCache < 0)
			{
				numberOfGiftsCache = UnityEngine.PlayerPrefs.GetInt("Xmas2016NumberOfOpenedBox", 0);
			}
			return numberOfGiftsCache;
		}
		set
		{
			numberOfGiftsCache = value;
			UnityEngine.PlayerPrefs.SetInt("Xmas2016NumberOfOpenedBox", value);
		}
	}


	

	private List<int> pullCache;
	/// <summary>
	/// Loaded lazily, and an empty stored array generates a fresh pool; the getter also regenerates
	/// when draws have emptied it. Regeneration uses the current gifts list, so with nothing
	/// missing the pool stays empty and callers get an empty list.
	/// </summary>
	private List<int> pull
	{
		get
		{
			if (pullCache == null)
			{
				if (SplashDevMenu.isLogDebugInfo)
					UnityEngine.Debug.Log("(16eb3b-0) XmasCollection.pull getter pullCache == null");

				int[] loadedPull = PlayerPrefsX.GetIntArray("Xmas2016Pull");

				if (SplashDevMenu.isLogDebugInfo)
					UnityEngine.Debug.Log("(16eb3b-1) XmasCollection.pull getter loadedPull.Length:" + loadedPull.Length);

				if (loadedPull.Length == 0)
				{
					pull = genPull();
				}
				else
				{
					pullCache = new List<int>(loadedPull);
				}
				if (SplashDevMenu.isLogDebugInfo)
					UnityEngine.Debug.Log("(16eb3b-2) XmasCollection.pull getter loadedPull:" + loadedPull.DebugArray());
			}

			if (pullCache.Count == 0)
			{
				pull = genPull();
			}
			return pullCache;
		}
		set
		{
			// Every assignment writes the whole list back to PlayerPrefs, which is how removals
			// made by GenGift and CheckGift persist.
			pullCache = value;

			if (SplashDevMenu.isLogDebugInfo)
				UnityEngine.Debug.Log("(16eb3b-3) XmasCollection.pull setter loadedPull:" + pullCache.DebugList());

			PlayerPrefsX.SetIntArray("Xmas2016Pull", value.ToArray());
		}
	}

	/// <summary>
	/// Only missing slots are considered, sorted into useful non-rare parts, useful parts including
	/// rare ones, and all the rest.
	/// </summary>
	private List<int> genPull()
	{
		List<XmasPartSlot> usefulParts = new List<XmasPartSlot>();
			
		List<XmasPartSlot> usefulPartsAndRareParts = new List<XmasPartSlot>();
			
		List<XmasPartSlot> otherParts = new List<XmasPartSlot>();
			
		List<int> pull = new List<int>();

		foreach (XmasPartSlot gift in gifts)
		{
			if (gift.isUseful)
			{
				if (!gift.isRare)
				{
					usefulParts.Add(gift);
				}
				usefulPartsAndRareParts.Add(gift);
			}
			else
			{
				otherParts.Add(gift);
			}
		}

		Debug.LogFormat("(5f3290-0) XmasCollection.genPull usefulParts.Count:{0}, usefulPartsAndRareParts.Count:{1}, otherParts:{2}, NumberOfGifts:{3}",
			usefulParts.Count, usefulPartsAndRareParts.Count, otherParts.Count, NumberOfGifts);

		// Rare useful parts are allowed after 8 opened boxes, or earlier when no non-rare useful
		// part is missing.
		if (NumberOfGifts >= NUMBER_OF_GIFTS_TO_GIVE_RARE_PARTS
			|| usefulParts.Count == 0)
		{
			if (SplashDevMenu.isLogDebugInfo)
				UnityEngine.Debug.Log("(5f3290-1) XmasCollection.genPull NumberOfGifts >= NUMBER_OF_GIFTS_TO_GIVE_RARE_PARTS || usefulParts.Count == 0");
			usefulParts = usefulPartsAndRareParts;
		}

		// One useful part goes in first, so the pool holds one whenever any exists. Other items
		// fill the remaining places, and any places still free are topped up with useful parts.
		// Example: 2 useful and 5 other give 1 useful then 3 other; 2 useful and 1 other give
		// useful, other, useful.
		if (usefulParts.Count > 0)
		{
			if (SplashDevMenu.isLogDebugInfo)
				UnityEngine.Debug.Log("(5f3290-2) XmasCollection.genPull usefulParts.Count > 0");
			int usefulGiftIndex = UnityEngine.Random.Range(0, usefulParts.Count);
			pull.Add(usefulParts[usefulGiftIndex].id);
			usefulParts.RemoveAt(usefulGiftIndex);
		}

		int countOfOtherGifts = UnityEngine.Mathf.Min(SIZE_OF_PULL - pull.Count, otherParts.Count);
		for (int i = 0; i < countOfOtherGifts; i++)
		{
			int otherGiftIndex = UnityEngine.Random.Range(0, otherParts.Count);
			pull.Add(otherParts[otherGiftIndex].id);
			otherParts.RemoveAt(otherGiftIndex);
		}
		Debug.LogFormat("(5f3290-3) XmasCollection.genPull pull.Count:{0}, usefulParts.Count:{1}", pull.Count, usefulParts.Count);
		while (pull.Count < SIZE_OF_PULL && usefulParts.Count > 0)
		{
			int usefulGiftIndex = UnityEngine.Random.Range(0, usefulParts.Count);
			pull.Add(usefulParts[usefulGiftIndex].id);
			usefulParts.RemoveAt(usefulGiftIndex);
		}
		if (SplashDevMenu.isLogDebugInfo)
			UnityEngine.Debug.Log("(5f3290-4) XmasCollection.genPull pull.Count:" + pull.Count);
		return pull;
	}

	/// <summary>
	/// The cabin is returned first while it is unowned, without touching the pool. Otherwise a
	/// random pool entry is removed, saved and validated, and -1 is returned when nothing is left.
	/// </summary>
	public int GenGift()
	{
		if (SplashDevMenu.isLogDebugInfo)
			UnityEngine.Debug.Log("(7d8ec0-0) XmasCollection.GenGift NumberOfGifts:" + NumberOfGifts);

		if (!CoreDataShop.EquipmentWasPurchased(CoreDataShop.XMAS2015_XMAS1_CABIN))
		{
			if (SplashDevMenu.isLogDebugInfo)
				UnityEngine.Debug.Log("(7d8ec0-1) XmasCollection.GenGift EquipmentWasPurchased(CoreDataShop.XMAS2015_XMAS1_CABIN) == true");
			return CoreDataShop.XMAS2015_XMAS1_CABIN;
		}

		List<int> p;

		p = pull;
		if (p.Count == 0)
		{
			if (SplashDevMenu.isLogDebugInfo)
				UnityEngine.Debug.Log("(7d8ec0-3) pull.Count == 0");
			return -1;
		}

		int giftIndex = UnityEngine.Random.Range(0, p.Count);
		int gift = p[giftIndex];
		p.RemoveAt(giftIndex);
		this.pull = p;
		UnityEngine.Debug.LogFormat("(7d8ec0-4) giftIndex:{0}, gift:{1}", giftIndex, gift);
		return CheckGift(gift);
	}

	/// <summary>
	/// Returns the ID while it is still worth giving: unpurchased equipment, or a part owned fewer
	/// times than CountOfParts. Otherwise, including IDs that are neither equipment nor part, it
	/// draws another pool entry and retries, up to SIZE_OF_PULL checks. It returns -1 when the pool
	/// runs dry or the checks run out.
	/// </summary>
	public int CheckGift(int gift)
	{
		for (int i = 0; i < SIZE_OF_PULL; i++)
		{
			if (gift == -1) return -1;
			if (CoreDataShop.AllEquipComplect.ContainsKey(gift))
			{
				if (!CoreDataShop.EquipmentWasPurchased(gift))
				{
					return gift;
				}
			}
			else if (CoreDataShop.AllParts.ContainsKey((CoreDataShop.PartType)gift))
			{
				int countOfPart = RC.RoverPart.GamePartData.GetCountOfPart((CoreDataShop.PartType)gift);
				RC.DataItem.PartData pd = CoreDataShop.AllParts[(CoreDataShop.PartType)gift];
				if (pd.CountOfParts > countOfPart)
				{
					return gift;
				}
			}

			// Each redraw removes the entry from the saved pool, and reading pull can regenerate
			// an empty pool before the count is checked.
			List<int> p = this.pull;
			if (p.Count == 0)
			{
				return -1;
			}
			
			int giftIndex = UnityEngine.Random.Range(0, p.Count);
			gift = p[giftIndex];
			p.RemoveAt(giftIndex);
			
			this.pull = p;
		}

		return -1;
	}

	private void onComeInStart()
	{
		BarController.Show(this);
		KTplayButtonController.Show(this);
	}
}
