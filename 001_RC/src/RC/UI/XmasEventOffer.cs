/*
 * Offers entry to the Xmas2016 event from the main menu, at most once per device, and its button
 * closes the offer and moves to the event page.
 */
using UnityEngine;
using RC.Currency;
using RC2;

namespace RC.UI
{
    public class XmasEventOffer : BaseWindow
    {

        [SerializeField]
        SimpleBtn btn_open;


        protected override void Awake()
        {
            base.Awake();
            gameObject.SetActive(false);
           
        }

        /// <summary>
        /// Write-only; shows or hides the open button.
        /// </summary>
        public bool showOpenButton
        {
            set
            {
                btn_open.gameObject.SetActive(value);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
           
            btn_open.OnButtonClick += openAction;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            btn_open.OnButtonClick -= openAction;
        }


         /// <summary>
         /// Returns true only when the main menu is the current page, the event is active and the
         /// PlayerPrefs flag is not yet stored.
         /// </summary>
         public static bool ShowXmasEventOffer()
        {
            if (PageController.CurrentPage != Pages.Id.MainMenu)
            {
                return false;
            }
            if (CoreData.EventActive("Xmas2016") == false)
            {
                return false;
            }
            if (PlayerPrefs.HasKey("Xmas2016EventOffer"))
            {
                return false;
            }
            // The flag is stored before the splash is registered, so later calls return false even
            // if the offer is never acted on.
            PlayerPrefs.SetInt("Xmas2016EventOffer", 1);
            SplashController.Instance.RegisterOpenedSplash(SplashController.SplashNames.XmasEventOffer);
             return true;
        }

        private void openAction(System.Object sender)
        {
            // Closes first, then changes the page, so the offer is not left open over the event
            // page.
            CloseSplash();
            PageController.MoveToPageFunc(Pages.Instance.XmasEvent);
        }

    }//XmasEventOffer
}
