/*
 * Builds the scrolling list of challenge tier pages, with one ChallengeTierPlane for every ten
 * levels of the current challenge mode, and decides where that list is scrolled.
 * preGenerationInitialize registers the singleton, hooks the page's show and hide callbacks and
 * gives the plane prefab its ten level buttons. When the page comes in, UpdateContent sets the
 * tier count, assigns each plane its level range, refreshes the views and then runs updateScroll.
 * updateScroll either plays unlock animations for locked tiers the player's experience level now
 * reaches, or moves the cached scroll position off a locked tier. While the object is enabled,
 * zoom changes resize the planes and level changes rerun the scroll logic.
 */
using UnityEngine;

using RC;

namespace RC2
{
    public class ChallengeTierGenerator : PlaneGenerator<ChallengeTierPlane>
    {
        [Header("ChallengeTierGenerator")]
        [SerializeField]
        Page page;

        /// <summary>
        /// Filled by preGenerationInitialize, or looked up through RC2Utill.GetInstance when still
        /// null.
        /// </summary>
        static ChallengeTierGenerator _instance = null;

        GameModeChallenges gameMode;

        public static ChallengeTierGenerator Instance
        {
            get{ return RC2Utill.GetInstance<ChallengeTierGenerator>(ref _instance); }
        }

        public GameModeChallenges GameMode{ get{ return gameMode; } }

        /// <summary>
        /// Static, so the scroll position is kept between openings of the page. updateScroll
        /// rewrites it, and saveScrollPosition receives it together with a setter that writes back
        /// into it.
        /// </summary>
        public static float scrollPositionCache;

        /// <summary>
        /// Returns null instead of throwing when the index is outside [0, numberOfPlanes) or when
        /// there is no scroll manager yet. ChallengeTierPlane.Provide relies on this null to end
        /// its loop.
        /// </summary>
        public ChallengeTierPlane GetPlane(int i){
            if (scrollManager == null || i < 0 || i >= numberOfPlanes)
            {
                return null;
            }
            return scrollManager.Planes[i];
        }

        protected override void OnEnable ()
        {
            base.OnEnable();
            // Subscribed here and removed in OnDisable, so both handlers run only while this
            // generator is enabled.
            CameraConfig.OnCameraZoomFactorChanged += updateSize;
            ExperienceManager.OnLevelChanged += updateScroll;

            // CHENGE SIZE AFTER ALL INITING SCRIPTS
            updateSize();
        }
        protected override void OnDisable ()
        {
            base.OnDisable();
            CameraConfig.OnCameraZoomFactorChanged -= updateSize;
            ExperienceManager.OnLevelChanged -= updateScroll;
        }

        protected override void preGenerationInitialize()
        {
            if(RC.UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("ChallengeTierGenerator.preGenerationInitialize (469105)");

            _instance = this;

            page.OnComeInStart = onComeInStart;
            page.OnGoOutEnd = onGoOutEnd;

            // These are placeholder counts. UpdateContent replaces them with the real tier count.
            numberOfPlanes = 10;
            numberOfDotPage = 10;
            visibleAreaLength = 0;

            planePref.Init();

            gameMode = CoreData.gameMode as GameModeChallenges;
        }

        protected override void setContentOfPlane(ChallengeTierPlane basePlane, int index)
        {
        }

        protected override void postGenerationInitialize()
        {
        }

        public void StartDailyChallenge()
        {
            if (GameModeDailyChallenges.Timer.IsActive)
                return;
            
            if(SplashController.Instance != null) 
            {
                PlayerPrefs.SetInt("DailyChallengeOfferInCurrentSession", 1);
                SplashController.Instance.RegisterOpenedSplash(SplashController.SplashNames.DailyChallengeOffer);
            }
        }

        /// <summary>
        /// A null argument falls back to the Moon mode. The field is assigned before the checks, so
        /// GameMode reflects the chosen mode even when the method returns early.
        /// </summary>
        public void UpdateContent(GameModeChallenges gameMode = null)
        {
            if(RC.UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("ChallengeTierGenerator.UpdateContent (fd337)");

            gameMode = gameMode == null ? CoreData.GameModes.Moon : gameMode;
            this.gameMode = gameMode;

            if (gameMode.ChallengeData.LevelsStatus == null)
            {
                Debug.LogWarning("ChallengeTierGenerator.UpdateContent (fd337) : LevelsStatus is null");
                return;
            }
            
            if (gameMode.ChallengeData.LevelsStatus.Length == 0)
            {
                Debug.LogWarning("ChallengeTierGenerator.UpdateContent (fd337) : LevelsStatus.Length == 0");
                return;
            }

            // Rounds up to whole tiers of ten. For example, 25 levels give 2.5, so 3 tiers, while
            // 20 levels give exactly 2.
            int tierCount = Mathf.CeilToInt(gameMode.ChallengeData.LevelsStatus.Length / 10f);
            numberOfPlanes = tierCount;
            numberOfDotPage = tierCount;

            // Order matters here. Planes must get their level ranges before their views are drawn,
            // and updateScroll reads each plane's TierStatus.
            updateStatusOfTiers();

            updateViewOfTiers();

            updateScroll();

            saveScrollPosition(scrollPositionCache, x => { scrollPositionCache = x; });
        }

        public void UnlockNextTier()
        {
        }

        /// <summary>
        /// Returns the 1-based number of the first locked tier. Example with statuses U,U,L,L: it
        /// reads plane 0 (U), then plane 1 (U, i=2), then plane 2 (L, i=3), and returns 3, which is
        /// index 2. If plane 0 is locked it returns 1. If no plane is locked it returns Count,
        /// whose plane is not locked.
        /// </summary>
        private int findFirstLockedTierNumber()
        {
            Pool<ChallengeTierPlane> planePool = scrollManager.Planes;
            var tier = planePool[0];
            var tierStatus = tier.TierStatus;

            int i = 1;
            while (i < scrollManager.Planes.Count
                   && tierStatus != ChallengeData.ChallengeStatus.LOCKED)
            {
                tierStatus = planePool[i++].TierStatus;
            }

            return i;
        }

        private void updateStatusOfTiers()
        {
            for (int i = 0; i < numberOfPlanes; i++)
            {
                var tier = planes [i];

                // Tier i covers levels i*10 through i*10+9. For example, index 2 starts at level
                // 20.
                tier.SetContent(i * 10);
            }
        }

        private void updateViewOfTiers()
        {
            for (int i = 0; i < numberOfPlanes; i++)
            {
                var tier = planes [i];

                tier.UpdateView();
            }
        }

        /// <summary>
        /// When the first locked tier is reachable by experience level, this snaps the scroll to it
        /// and animates unlocks for consecutive reachable tiers. Otherwise, if the cached position
        /// lands on a locked tier, it moves the position to the next unlocked tier after it, or
        /// else to the first non-locked tier from the start.
        /// </summary>
        private void updateScroll()
        {
            var scrollManager = base.scrollManager;
            int tier = findFirstLockedTierNumber();
            // Index tier - 1 is the plane of the first locked tier itself, not the one before it.
            var planePrev = planes [tier - 1];
            bool unlock = ExperienceManager.Level >= GameModeChallenges.GetLevelToUnlockTier(tier);
            if (planePrev.TierStatus == ChallengeData.ChallengeStatus.LOCKED && unlock)
            {
                scrollPositionCache = scrollManager.GetPositionOfPlane(tier - 1);
                // Moves the scroll to that tier before the unlock animations start.
                scrollManager.FindeCurrentPlane(scrollPositionCache, true, sensitivity, true);

                do
                {
                    planePrev.AnimatedUnlockTier();
                    ++tier;
                    // Stops once the tier number passes LevelToUnlockTierCount, before
                    // GetLevelToUnlockTier and planes are used with it.
                    if(tier > GameModeChallenges.LevelToUnlockTierCount)// break after next game config updated
                        break;

                    unlock = ExperienceManager.Level >= GameModeChallenges.GetLevelToUnlockTier(tier);
                    planePrev = planes[tier - 1];
                }
                while (planePrev.TierStatus == ChallengeData.ChallengeStatus.LOCKED && unlock);
            }
            else
            {
                // In this branch nothing is unlocked. Only the cached scroll position may change.
                int indx = scrollManager.GetPlanesIndexByScrollPosition(scrollPositionCache);
                planePrev = planes [indx];

                if (planePrev.TierStatus == ChallengeData.ChallengeStatus.LOCKED)
                {
                    int i = indx + 1;
                    for (; i < numberOfPlanes; ++i)
                    {
                        var statusNext = planes[i].TierStatus;
                        if (statusNext == ChallengeData.ChallengeStatus.UNLOCKED)
                        {
                            break;
                        }
                    }

                    if (i < numberOfPlanes)// find unlock next
                    {
                        scrollPositionCache = scrollManager.GetPositionOfPlane(i);
                    }
                    else// find tier on position 0 in previos region
                    {
                        i = 0;
                        for (; i < numberOfPlanes; ++i)
                        {
                            var status = planes[i].TierStatus;
                            if (status != ChallengeData.ChallengeStatus.LOCKED)
                            {
                                break;
                            }
                        }

                        // If every plane is locked, the loop leaves i equal to numberOfPlanes, and
                        // the clamp picks the last plane. For example, 3 planes give i = 3,
                        // clamped to 2.
                        i = Mathf.Clamp(i, 0, numberOfPlanes - 1);
                        scrollPositionCache = scrollManager.GetPositionOfPlane(i);
                    }
                }
            }
        }

        void onGoOutEnd()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// On page entry this shows the generator and the bar, hides the play button, and refreshes
        /// content with the default Moon mode.
        /// </summary>
        void onComeInStart()
        {
            gameObject.SetActive(true);
            BarController.Show(this);
            KTplayButtonController.Instance.gameObject.SetActive(false);
            UpdateContent();
        }

        void updateSize()
        {
            if(RC.UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("ChallengeTierGenerator.updateSize (8291eb)");

            // OnEnable calls this immediately and may run before generation finishes, so it waits
            // for postGenerationComplate.
            if(!postGenerationComplate)
            {
                Debug.LogWarning("ChallengeTierGenerator.updateSize (8291eb) : postGeneration not complate");
                return;
            }

            visibleAreaLength = 0;
            for (int i = 0; i < planes.Count; i++)
            {
                var plane = planes [i];
                plane.UpdateSize();

                setPositiontOfPlane(plane, i);
            }
        }
    }
}
