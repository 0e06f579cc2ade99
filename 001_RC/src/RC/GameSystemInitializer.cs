/*
 * Brings up the game's long-lived services each time this component is enabled, in a fixed order:
 * RCiOSCacheCleaner first, then NTP, AnimationPresets, GlobalTimeCounter, AudioManager,
 * MobInAppService, SyncManager, CouponsManager, TrophyActivityManager, HalloweenActivityManager,
 * SplashManager and Analytics. Each service step acts only if its inspector reference is set and
 * that type's static Instance is still null. Enabling the component again, or a second copy in a
 * later scene, therefore leaves running services alone. NTP and AnimationPresets are cloned here
 * with Instantiate, while the other references are handed to a static initializer on their own
 * type.
 */
using RC.SDK;
using RC.UI;
using UnityEngine;

namespace RC
{
   public class GameSystemInitializer : MonoBehaviour
   {
      #region private serialize fields

      /// <summary>
      /// Prefab cloned into the scene when no NTP instance exists yet. Leaving it unassigned skips
      /// NTP setup entirely.
      /// </summary>
      [SerializeField]
      private GameObject        NTPpref;

      [SerializeField]
      private AnimationPresets  animationPresets;

      [SerializeField]
      private GlobalTimeCounter globalTimeCounter;

      [SerializeField]
      private AudioManager      audioManager;

      [SerializeField]
      private MobInAppService   mobInAppService;

      [SerializeField]
      private SyncManager       syncManager;

      [SerializeField]
      private CouponsManager    couponsManager;

      [SerializeField]
      private TrophyActivityManager trophyActivityManager;

      [SerializeField]
      private HalloweenActivityManager halloweenActivityManager;

      [SerializeField]
      private SplashManager         splashManager;

      [SerializeField]
      private Analytics             analytics;

      #endregion



      /// <summary>
      /// Unity constructs MonoBehaviours itself, so setup belongs in OnEnable rather than here.
      /// </summary>
      public GameSystemInitializer () {
      }



      #region Unity API

      /// <summary>
      /// Runs on every enable, not only the first. The service steps below skip themselves once
      /// their Instance exists, but clearGameCache has no such guard and starts cache cleaning
      /// again on each enable.
      /// </summary>
      private void OnEnable () {
         clearGameCache ();
         initNTPServer ();
         initAnimationPresets ();
         initGlobalTimeCounter ();
         initAudio ();
         initMobInAppService ();
         initSyncManager ();
         initCouponsManager ();
         initTrophyActivityManager ();
         initHalloweenActivityManager ();
         initSplashManager ();
         initAnalytics ();
      }

      #endregion



      private void clearGameCache () {
         RCiOSCacheCleaner.StartCleaningCache ();
      }

      private void initNTPServer () {
         // Both checks are needed: a missing prefab leaves nothing to clone, and an existing
         // NTP.Instance means one was already made, so cloning again would add a second copy.
         if (NTPpref != null && NTP.Instance == null) {
            var ntp = Instantiate (NTPpref);
            // Logging happens only while SplashDevMenu.isLogDebugInfo is set. The same gate is
            // used in every step except initAnalytics.
            if (SplashDevMenu.isLogDebugInfo) {
               Debug.Log ("GameSystemInitializer.initNTPServer : GameLoader: NTP init complete." + ntp.name);
            }
         }
      }

      private void initAnimationPresets () {
         if (animationPresets != null && AnimationPresets.Instance == null) {
            var aPresets = Instantiate (animationPresets);
            if (SplashDevMenu.isLogDebugInfo) {
               Debug.Log ("GameSystemInitializer.initNTPServer : GameLoader: AnimationPresets init complete." + aPresets.name);
            }
         }
      }

      private void initGlobalTimeCounter () {
         if (globalTimeCounter != null && GlobalTimeCounter.Instance == null) {
            // Unlike NTP and AnimationPresets, the scene reference is passed to the type's own
            // static initializer instead of being cloned here. The same pattern is used by all the
            // steps that follow.
            GlobalTimeCounter.InitGlobalTimeCounter (globalTimeCounter);
            if (SplashDevMenu.isLogDebugInfo) {
               Debug.Log ("GameSystemInitializer.initGlobalTimeCounter : GameLoader: GlobalTimeCounter init complete.");
            }
         }
      }

      private void initAudio () {
         if (audioManager != null && AudioManager.Instance == null) {
            AudioManager.InitAudio (audioManager);
            if (SplashDevMenu.isLogDebugInfo) {
               Debug.Log ("GameSystemInitializer.initAudio : GameLoader: initAudio init complete.");
            }
         }
      }

      private void initMobInAppService () {
         if (mobInAppService != null && MobInAppService.Instance == null) {
            MobInAppService.Init (mobInAppService);
            if (SplashDevMenu.isLogDebugInfo) {
               Debug.Log ("GameSystemInitializer.initMobInAppService : GameLoader: MobInAppService init complete.");
            }
         }
      }

      private void initSyncManager () {
         if (syncManager != null && SyncManager.Instance == null) {
            SyncManager.Init (syncManager);
            if (SplashDevMenu.isLogDebugInfo) {
               Debug.Log ("GameSystemInitializer.initSyncManager : GameLoader: SyncManager init complete.");
            }
         }
      }

      private void initCouponsManager () {
         if (couponsManager != null && CouponsManager.Instance == null) {
            CouponsManager.Init (couponsManager);
            if (SplashDevMenu.isLogDebugInfo) {
               Debug.Log ("GameSystemInitializer.initCouponsManager : GameLoader: CouponsManager init complete.");
            }
         }
      }

      private void initTrophyActivityManager () {
         if (trophyActivityManager != null && TrophyActivityManager.Instance == null) {
            TrophyActivityManager.Init (trophyActivityManager);
            if (SplashDevMenu.isLogDebugInfo) {
               Debug.Log ("GameSystemInitializer.initTrophyActivityManager : GameLoader: TrophyActivityManager init complete.");
            }
         }
      }

      private void initSplashManager () {
         if (splashManager != null && SplashManager.Instance == null) {
            SplashManager.Init (splashManager);
            if (SplashDevMenu.isLogDebugInfo) {
               Debug.Log ("GameSystemInitializer.initTrophyActivityManager : GameLoader: SplashManager init complete.");
            }
         }
      }

      /// <summary>
      /// The only step that never logs. It otherwise keeps the same null and Instance guard.
      /// </summary>
      private void initAnalytics () {
         if (analytics != null && Analytics.Instance == null) {
            Analytics.InitAnalytics (analytics);
         }
      }

      /// <summary>
      /// Sits after initAnalytics in the file but runs before initSplashManager, because call order
      /// comes only from OnEnable.
      /// </summary>
      private void initHalloweenActivityManager () {
         if (halloweenActivityManager != null && HalloweenActivityManager.Instance == null) {
            HalloweenActivityManager.Init (halloweenActivityManager);
            if (SplashDevMenu.isLogDebugInfo) {
               Debug.Log ("GameSystemInitializer.initHalloweenActivitymanager : GameLoader: HalloweenActivityManager init complete.");
            }
         }
      }
   }
}
