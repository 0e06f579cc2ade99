/*
 * Shows one trophy's task progress, with an Open button that leads to the trophy menu. The first
 * copy to wake becomes a hidden template held in a static field, and Instantiate clones it. Each
 * enabled clone fills its texts from TextPresets and the trophy data. Pressing Open closes the
 * window, moves to the trophy menu page and may open the trophy splash that matches the trophy's
 * state. Closing goes through SplashController when one exists; otherwise the object is just
 * deactivated.
 */
using UnityEngine;
using RC.Level;
using RC.DataItem;

namespace RC.UI
{
    using RC2;

    public class BigfootOffer : BaseWindow
    {
        #region VARIABLE
        #region STATIC VAR

        /// <summary>
        /// Key into CoreDataShop.AllTrophies for the trophy this window reports on; OnEnable and
        /// openTrophyAction both read it.
        /// </summary>
        static private readonly int BIGFOOT_TROPHY_ID = 561;
        /// <summary>
        /// Holds the first copy that woke; later copies never replace it.
        /// </summary>
        static private BigfootOffer instanceCache     = null;

        #endregion

        #region SERIALIZE FIELD

        [SerializeField]
        private SimpleBtn       btn_open;
        [SerializeField]
        private ShadowTextMesh  progressTextMesh;
        [SerializeField]
        private tk2dTextMesh    headerTextMesh;

        #endregion
        #endregion

        private BigfootOffer( )
        {
        }

        #region METHOD

        #region GET SET

        static public BigfootOffer instance
        {
            get { return instanceCache; }
        }
        
        #endregion

        #region PUBLIC

        // Instantiate window
        static public BigfootOffer Instantiate( Vector3 localPosition, Transform parentTransform = null )
        {
            // Clones the template; activating the clone runs its Awake, which hides it until the
            // caller's OpenSplash. Returns null while no template has registered.
            if ( instanceCache != null )
            {
                BigfootOffer weekly = GameObject.Instantiate( instanceCache );
                weekly.transform.parent = parentTransform;
                weekly.transform.localPosition = localPosition;
                weekly.gameObject.SetActive( true );
                return weekly;
            }
            return null;
        }

        #endregion

        #region PROTECTED

        /// <summary>
        /// Every copy deactivates itself on Awake. Only the first one becomes the template, and a
        /// clone made by Instantiate is shown with OpenSplash, as a YesNoMessageBox clone is.
        /// </summary>
        protected override void Awake( )
        {
            base.Awake();
            if ( instanceCache == null )
            {
                instanceCache = gameObject.GetComponent< BigfootOffer >();
            }
            gameObject.SetActive( false );
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            btn_open.SetText( TextPresets.Get( TextPresets.Open ), 0.65f );
            headerTextMesh.text = TextPresets.Get( TextPresets.Get_it_by_completing_ingame_tasks );
            // Builds completed/total, so 3 done of 8 tasks gives "3/8", shown after the localized
            // Progress label as "Progress: 3/8".
            string str = CoreDataShop.AllTrophies[ BIGFOOT_TROPHY_ID ].GetCountCompletedTask().ToString() + "/" + CoreDataShop.AllTrophies[ BIGFOOT_TROPHY_ID ].TaskList.Count.ToString();
            progressTextMesh.setText( TextPresets.Get( TextPresets.Progress ) + ": " + str );
            // Paired with the removal in OnDisable, so each enable adds exactly one handler.
            btn_open.OnButtonClick += openTrophyAction;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            btn_open.OnButtonClick -= openTrophyAction;
        }

        private void openTrophyAction( object sender )
        {
            CloseSplash();
            PageController.MoveToPageFunc( Pages.Instance.TrophyMenu );
            // The page move runs first, then the splash is chosen by state: EMPTY opens
            // splashTrophiesComplete and NOT_COMPLETE opens splashTrophies. Any other state, or a
            // missing key, leaves just the trophy menu.
            if ( CoreDataShop.AllTrophies.ContainsKey( BIGFOOT_TROPHY_ID ) )
            {
                if ( CoreDataShop.AllTrophies[ BIGFOOT_TROPHY_ID ].State == RC.DataItem.TrophyData.TrophyState.EMPTY )
                {
                    SplashController.Instance.splashTrophiesComplete.SetContent( BIGFOOT_TROPHY_ID );
                    SplashController.Instance.splashTrophiesComplete.OpenSplash();
                }
                else if ( CoreDataShop.AllTrophies[ BIGFOOT_TROPHY_ID ].State == RC.DataItem.TrophyData.TrophyState.NOT_COMPLETE )
                {
                    SplashController.Instance.splashTrophies.SetContent( BIGFOOT_TROPHY_ID );
                    SplashController.Instance.splashTrophies.OpenSplash();
                }
            }
        }

        public override void CloseSplash( )
        {
            if( SplashController.Instance != null )
            {
                SplashController.Instance.CloseSplash( splashName );
            }
            else
            {
                gameObject.SetActive( false );
            }
        }

        /// <summary>
        /// Empty override, so menu item clicks do nothing in this window.
        /// </summary>
        protected override void menuUIItemClick()
        {
        }

        #endregion
        #endregion
    }
}
