/*
 * Lottery prize collection page. Awake registers it as the singleton, hooks page entry, indexes
 * every XmasPartSlot two levels under container and hides the page. UpdateView, run on each enable
 * and from the lottery box's info button, compares owned against required counts per slot, lists
 * incomplete slots as gifts and totals both counts.
 */
using System.Collections.Generic;
using UnityEngine;

public class LotteryCollection : MonoBehaviour {
    const int SIZE_OF_PULL = 4;
    private const int NUMBER_OF_GIFTS_TO_GIVE_RARE_PARTS = 8;
    private const int MinimalPrizeCoins = 10000;

    // данные для работы лотереии
    int usedPrtOrdEquipmentsCache;

    void OnEnable() {
        UpdateView();
        // The minimum coin prize, 10000, is inserted into the description text.
        descriptionText.setText(TextPresets.Get(TextPresets.MINIMAL_PRIZE).Replace(TextPresets.NUM, MinimalPrizeCoins.ToString()));
    }

    [SerializeField] public RC2.Page page;
    [SerializeField] Transform container;

    [Header("Titile")]
    [SerializeField] ShadowTextMesh titleText;
    [SerializeField] ShadowTextMesh descriptionText;

    Dictionary<int, XmasPartSlot> idToSlot = new Dictionary<int, XmasPartSlot>();
    List<XmasPartSlot> slots = new List<XmasPartSlot>();
    List<XmasPartSlot> gifts = new List<XmasPartSlot>();

    static LotteryCollection instanceCache;
    public static LotteryCollection Instance {
        get { return RC2.RC2Utill.GetInstance(ref instanceCache); }
    }

    /// <summary>
    /// Static and -1 until the first UpdateView.
    /// </summary>
    static int allGiftCountCache = -1;
    public static int AllGiftCount { get { return allGiftCountCache; } }

    public int usedPartOrdEquipments { get { return usedPrtOrdEquipmentsCache; } }
    public int giftsCount { get { return gifts.Count; } }


    void Awake() {
        instanceCache = this;

        page.OnComeInStart = onComeInStart;

        // Slots are expected as grandchildren of container. A duplicate slot id makes
        // Dictionary.Add throw.
        foreach (Transform child in container) {
            foreach (Transform t in child) {
                XmasPartSlot slot = t.GetComponent<XmasPartSlot>();
                slots.Add(slot);
                idToSlot.Add(slot.id, slot);
            }
        }
        gameObject.SetActive(false);
    }

    public void UpdateView() {
        gifts.Clear();
        allGiftCountCache = 0;
        usedPrtOrdEquipmentsCache = 0;
        foreach (var slot in slots) {
            if (slot.type == XmasPartSlot.SlotType.Part) {
                RC.CoreDataShop.PartType partType = (RC.CoreDataShop.PartType)slot.id;
                // Owned parts are capped at the slot's need. With a need of 3, owning 5 counts as
                // 3 and the slot is complete; owning 1 keeps it in gifts.
                slot.countOfUserParts = Mathf.Min(slot.count, RC.RoverPart.GamePartData.GetCountOfPart(partType));
                usedPrtOrdEquipmentsCache += slot.countOfUserParts;
                allGiftCountCache += slot.count;
                if (slot.countOfUserParts < slot.count) {
                    gifts.Add(slot);
                }
            } else {
                // Equipment counts as one item, either purchased or still a gift.
                if (RC.CoreDataShop.EquipmentWasPurchased(slot.id)) {
                    slot.countOfUserParts = 1;
                } else {
                    slot.countOfUserParts = 0;
                    gifts.Add(slot);
                }
                allGiftCountCache += 1;
                usedPrtOrdEquipmentsCache += slot.countOfUserParts;
            }
            slot.UpdateView();
        }
    }

    void onComeInStart() {
        RC2.KTplayButtonController.Show(this);
    }
}
