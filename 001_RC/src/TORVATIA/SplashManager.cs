/*
 * Keeps one persistent instance, created from a prefab by Init, that queues main-menu popups. Each
 * frame, while showing is allowed, the game is in the main menu and no splash is open (or only the
 * sync screen is), it tries to open the level-up splash first and otherwise a trophy notification.
 * Each opened popup gets TryOpenSplash as its close callback, so pending popups chain one after
 * another. InitWasSuccess is set on init and cleared on disable, which WasInit reports.
 */
using UnityEngine;
    
namespace RC
{
    public class SplashManager : BaseSDKManager
    {

        public static bool IsSplashShowingAllowed = true;

        private static SplashManager instanceCache = null;

        public static SplashManager Instance
        {
            get
            {
                return instanceCache;
            }
        }

        public static bool WasInit
        {
            get
            {
                if (Instance != null && Instance.InitWasSuccess)
                {
                    return true;
                }

                return false;
            }
        }


        /// <summary>
        /// Only the first call instantiates the prefab; later calls are ignored, even with a
        /// different prefab.
        /// </summary>
        public static void Init(SplashManager splashManager)
        {
            if (instanceCache == null)
            {
                SplashManager newObject = GameObject.Instantiate(splashManager);
                instanceCache = newObject;
                Instance.InitSplashManager();
            }
        }

        private void Update()
        {
            if (!IsSplashShowingAllowed)
            {
                return;
            }

            if (!CoreData.IsGameStateOneOfThese(CoreData.GameState.mainMenu))
            {
                return;
            }

            SplashController sctl = SplashController.Instance;
            if (sctl == null)
            {
                return;
            }

            // With zero open splashes it falls through to TryOpenSplash; exactly one is tolerated
            // only if it is the sync screen; two or more stop the check.
            int openedSplCnt = sctl.CountOfOpenedSplases;
            if (openedSplCnt == 1)
            {
                SplashBase topSpl = sctl.GetTopSplash();

                if (topSpl == null)
                {
                    return;
                }

                if (topSpl.splashName != SplashController.SplashNames.SplashSyncScreen)
                {
                    return;
                }
            }
            else if (openedSplCnt > 1)
            {
                return;
            }

            TryOpenSplash();
        }

        private void TryOpenSplash()
        {
            RC.UI.SplashLevelUp spLvlUp = SplashController.Instance.splashLevelUp;

            if (spLvlUp.CanOpenSplash())
            {
                // Closing the level-up splash rechecks for the next popup, so several pending ones
                // show in sequence.
                spLvlUp.OnClose = TryOpenSplash;
                spLvlUp.OpenSplash();
                return;
            }


            // Trophy notifications are considered only when no level-up splash can open.
            TrophyActivityManager tCont = TrophyActivityManager.Instance;
            if (tCont != null)
            {
                if (tCont.CanOpenNotification())
                {
                    tCont.OpenNotification(TryOpenSplash);
                    return;
                }
            }
        }

        private void OnDisable()
        { 
            InitWasSuccess = false;
        }
        private void InitSplashManager()
        {
            if (RC.UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("SplashManager.InitSplashManager");
            }

            // This keeps the instance that instanceCache refers to alive across scene loads.
            DontDestroyOnLoad(gameObject);

            InitWasSuccess = true;
        }

    }

}
