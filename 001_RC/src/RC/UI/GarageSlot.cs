/*
 * Drives one garage save slot whose state (not bought, empty, full) lives in PlayerPrefs under a
 * key built from SlotNumber. Writing slotState saves it and raises SlotStateChanged. While the
 * slot is enabled, UpdateSlot listens to that event to show the buy, save or load buttons and, for
 * a full slot, a preview rover. Buying goes through CurrencyManager.TryBuy. Saving and loading
 * first ask for confirmation in GarageController's shared yes/no box, then store or restore the
 * construction zone under the slot's own key.
 */
using System.Linq;
using UnityEngine;
using RC.Currency;
using RC.SDK;

namespace RC.UI{
    
    public class GarageSlot : MonoBehaviour {

        public enum SlotState{
            NotBuyed,
            Empty,
            Full
        }
        
        /// <summary>
        /// Suffix for both PlayerPrefs keys, e.g. slot 2 uses GarageSlotState2 and
        /// ConstructionZoneSlot2.
        /// </summary>
        [SerializeField]private int SlotNumber;
        [SerializeField]private SimpleBtn SaveButton;
        [SerializeField]private SimpleBtn LoadButton;
        [SerializeField]private SimpleBtn BuyButton;
        [SerializeField]private Transform buildZoneAnchor;
        [SerializeField]private ShadowTextMesh slotCostTextmesh;
        [SerializeField]private RC2.ViewOfRover view;

        public System.Action SlotStateChanged = () => {};

        /// <summary>
        /// Stays 0 until UpdateSlotPrice is called.
        /// </summary>
        int slotPrice = 0;
        
        /// <summary>
        /// Read from PlayerPrefs on every access, defaulting to NotBuyed when the key is missing.
        /// The setter writes even an unchanged value and always raises SlotStateChanged.
        /// </summary>
        public SlotState slotState{
            get{
                return (SlotState)PlayerPrefs.GetInt("GarageSlotState"+SlotNumber.ToString(), (int)SlotState.NotBuyed);
            }
            set{
                PlayerPrefs.SetInt("GarageSlotState"+SlotNumber.ToString(), (int)value);
                SlotStateChanged.Invoke();
            }
        }
        
        /// <summary>
        /// UpdateSlot runs before its subscription, so the buttons match the stored state at once;
        /// OnDisable undoes every subscription.
        /// </summary>
        void OnEnable(){
            UpdateSlot();
            SlotStateChanged += UpdateSlot;
            BuyButton.OnButtonClick += onBuyButtonClick;
            SaveButton.OnButtonClick += onButtonSaveClick;
            LoadButton.OnButtonClick += onButtonLoadClick;
        }
        
        void OnDisable(){
            SlotStateChanged -= UpdateSlot;
            BuyButton.OnButtonClick -= onBuyButtonClick;
            SaveButton.OnButtonClick -= onButtonSaveClick;
            LoadButton.OnButtonClick -= onButtonLoadClick;
            clearYesActionDelegates();
        }
        
        /// <summary>
        /// Start runs after the first OnEnable, so the preview is hidden and then rebuilt only if
        /// the slot is Full.
        /// </summary>
        void Start()
        {
            view.gameObject.SetActive(false);
            UpdateSlot();
        }

        public void UpdateSlot(){
            switch(slotState){
                 case SlotState.NotBuyed:
                    SaveButton.gameObject.SetActive(false); LoadButton.gameObject.SetActive(false); BuyButton.gameObject.SetActive(true); 
                    break;
                case SlotState.Empty:
                    SaveButton.gameObject.SetActive(true); LoadButton.gameObject.SetActive(false); BuyButton.gameObject.SetActive(false); 
                    break;
                case SlotState.Full:
                    SaveButton.gameObject.SetActive(true); LoadButton.gameObject.SetActive(true); BuyButton.gameObject.SetActive(false); 
                    // buildMiniRover sets Empty when no saved zone exists. This raises
                    // SlotStateChanged and re-enters UpdateSlot once, hiding the load button.
                    buildMiniRover(); 
                    break;
            }
        }

        public void UpdateSlotPrice(int price){
            slotPrice = price;
            slotCostTextmesh.setText(slotPrice.ToString() + TextPresets.COINS);
        }
        
        void onBuyButtonClick(object sender){
            // buyGarageSlot is handed to TryBuy as a callback, so the slot becomes Empty only when
            // the currency manager invokes it.
            CurrencyManager.TryBuy(new CurrencyItem(slotPrice, CurrencyType.COINS), CurrencyManager.REASON_OF_CHANGE.buy_garage_slot, null, buyGarageSlot, null);
        }
        
        void buyGarageSlot(object sender = null){
            slotState = SlotState.Empty;
            if(Analytics.Instance)
                Analytics.Instance.LogEventBuyGarageSlot();
        }
        
        void onButtonSaveClick(object sender){
            GarageController.Instance.yesNoMessageBox.ShowMessageBox(TextPresets.Get(TextPresets.GARAGE_SLOT_SAVE_MESSAGE), 3, new System.Collections.Generic.Dictionary<YesNoMessageBox.ButtonType, string>{
                {YesNoMessageBox.ButtonType.Yes, "Yesss"},
                {YesNoMessageBox.ButtonType.No, "No"}
            }, TextPresets.Get(TextPresets.GARAGE_SLOT_SAVE_HEADER), TextMeshConfigurator.TextSize.Per65, 570);
            // Every handler already on the shared Yes event is removed first, so only this slot's
            // save runs on confirmation.
            clearYesActionDelegates();
            GarageController.Instance.yesNoMessageBox.onYesButtonClick += messageBoxSaveAction;
        }
        
        void messageBoxSaveAction(){
            // The zone is stored before the state becomes Full, so the preview built by the state
            // change finds the saved data.
            CoreDataSaver.SaveConstructionZone("ConstructionZoneSlot" + SlotNumber.ToString());
            if(SplashDevMenu.isLogDebugInfo)
                Debug.Log("GarageSlot.messageBoxSaveAction : Construction zone saved to slot " + SlotNumber.ToString() + "!");
            slotState = SlotState.Full;
            if(Analytics.Instance)
                Analytics.Instance.LogEventUseGarage(true, false);
            SplashController.Instance.CloseSplash(SplashController.SplashNames.SplashGarage);
        }
        
        void onButtonLoadClick(object sender){
            GarageController.Instance.yesNoMessageBox.ShowMessageBox(TextPresets.Get(TextPresets.GARAGE_SLOT_LOAD_Message), 3, new System.Collections.Generic.Dictionary<YesNoMessageBox.ButtonType, string>{
                {YesNoMessageBox.ButtonType.Yes, "Yesss"},
                {YesNoMessageBox.ButtonType.No, "No"}
            }, TextPresets.Get(TextPresets.GARAGE_SLOT_LOAD_HEADER), TextMeshConfigurator.TextSize.Per65, 570);
            clearYesActionDelegates();
            GarageController.Instance.yesNoMessageBox.onYesButtonClick += messageBoxLoadAction;
        }
        
        void messageBoxLoadAction(){
            // The current zone is cleared before loading. Then the rover data model is reset and
            // restarted, and its cabin position is set again from its own value, truncated to
            // ints.
            GameController.Instance.clearConstructorZone();
            CoreDataLoader.LoadConstructionZone("ConstructionZoneSlot" + SlotNumber.ToString());
            if(SplashDevMenu.isLogDebugInfo)
                Debug.Log("GarageSlot.messageBoxLoadAction : Construction zone from slot " + SlotNumber.ToString() + "loaded!");
            GameController.Instance.buildAreaUIView.roverDataModel.NullConstructionZone();
            GameController.Instance.buildAreaUIView.roverDataModel.Start();
            GameController.Instance.buildAreaUIView.roverDataModel.SetCabinPosition((int)GameController.Instance.buildAreaUIView.roverDataModel.GetCabinPosition().x, (int)GameController.Instance.buildAreaUIView.roverDataModel.GetCabinPosition().y);
            SplashController.Instance.CloseSplash(SplashController.SplashNames.SplashGarage);
            if (Analytics.Instance)
                Analytics.Instance.LogEventUseGarage(false, true);
        }

        /// <summary>
        /// Removes every delegate from the Yes event, including ones added elsewhere; does nothing
        /// when there is no GarageController instance or no handler.
        /// </summary>
        void clearYesActionDelegates(){
            if(GarageController.Instance != null && GarageController.Instance.yesNoMessageBox.onYesButtonClick != null)
            foreach (System.Action action in GarageController.Instance.yesNoMessageBox.onYesButtonClick.GetInvocationList()){
                    GarageController.Instance.yesNoMessageBox.onYesButtonClick -= action;
                }
        }
        
        /// <summary>
        /// Without a saved zone the slot falls back to Empty; otherwise the preview is shown and
        /// built from the stored string array.
        /// </summary>
        void buildMiniRover(){
            if (!PlayerPrefs.HasKey("ConstructionZoneSlot" + SlotNumber.ToString())){
                slotState = SlotState.Empty;
                return;
            }
            System.Collections.Generic.List<string> constructData = PlayerPrefsX.GetStringArray("ConstructionZoneSlot" + SlotNumber.ToString()).ToList();
            view.gameObject.SetActive(true);
            view.BuildView(constructData);
        }
    }
}
