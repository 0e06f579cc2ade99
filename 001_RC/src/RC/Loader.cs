/*
 * Runs the loading screen. When the game loader reports that all components are loaded, it updates
 * the launch counters, the starter-pack alarm and the per-session offer keys. It then loads the
 * first scene asynchronously while a progress bar stretches across the screen. Start sizes the
 * fade sprites and the bar's full width to the screen in camera units. OnEnable and OnDisable keep
 * the load event subscription paired. The first scene is the game on a fixed mission until a race
 * has been played, and the menu after that.
 */
using System;
using System.Collections;
using RC2;
using RC.UI;
using RC.Currency;
using RC.DataItem;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RC
{
    public sealed class Loader : MonoBehaviour
    {
        [SerializeField]
        private GameLoaderController gameLoaderController;

        [SerializeField]
        private tk2dSlicedSprite fadeSlicedSprite;
        [SerializeField]
        private tk2dSlicedSprite crossFadeSlicedSprite;

        [SerializeField]
        private tk2dSlicedSprite progressBar;
        private float maxSizeBar = 625;

        private void OnEnable()
        {
            gameLoaderController.AllComponentsWasLoaded += startLoadMenu;
            progressBar.gameObject.SetActive(false);
        }
			
		private void Start(){
			// Screen pixels divided by the zoom factor give world-unit size. Rounding up and
			// adding 10 lets the fades overhang the screen edges.
			fadeSlicedSprite.dimensions 	= new Vector2(Mathf.Ceil(CameraConfig.ScreenWidth / CameraConfig.CameraZoomFactor) + 10, Mathf.Ceil(CameraConfig.ScreenHeight/ CameraConfig.CameraZoomFactor)+ 10);
			crossFadeSlicedSprite.dimensions	= new Vector2(Mathf.Ceil(CameraConfig.ScreenWidth / CameraConfig.CameraZoomFactor) + 10, Mathf.Ceil(CameraConfig.ScreenHeight/ CameraConfig.CameraZoomFactor)+ 10);

			// Replaces the default 625 so that a full bar spans the screen width in camera units.
			maxSizeBar = Mathf.Ceil(CameraConfig.ScreenWidth / CameraConfig.CameraZoomFactor);
		}

        private void OnDisable()
        {
            gameLoaderController.AllComponentsWasLoaded -= startLoadMenu;
        }

        private void startLoadMenu()
        {
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("Loader.startLoadMenu (4b7eb7-0)");
            CoreData.gameState = CoreData.GameState.mainMenu;

            // loadLevel waits one second before choosing and loading a scene, so the state changes
            // below are made first.
            StartCoroutine(loadLevel());

            // A start count of zero marks the first launch, which starts the starter-pack alarm
            // and records the first launch time in UTC.
            if (CoreData.MainData.CountOfStartingGame == 0)
            {
                GlobalTimeCounter.AddNewAlarm("starterPackAlarm", TimerPresets.Starter_pack_alarm_time, false);
                CoreData.MainData.FirstLaunchDate = DateTime.UtcNow;
            }

            // On later launches the starter-pack alarm is started again if the offer is still
            // available, not yet completed, and its alarm is not active.
            if (PlayerPrefs.GetInt("StarterPackAvailable", 1) == 1 &&
                PlayerPrefs.GetInt("StarterPackComplete", 0) == 0 &&
                !GlobalTimeCounter.AlarmIsActive("starterPackAlarm")
            )
                GlobalTimeCounter.AddNewAlarm("starterPackAlarm", TimerPresets.Starter_pack_alarm_time, false);

            CoreData.MainData.CountOfStartingGame++;

            ExperiencyByContentConvertor.CalculateUserXP();

            PlayerPrefs.DeleteKey("BigfootOfferInCurrentSession");
            PlayerPrefs.DeleteKey("DailyChallengeOfferInCurrentSession");

            // The iterator cycles within 3..12 after the first passes. For example, 12 becomes 13,
            // which wraps to 3.
            CoreDataSocial.BigFootOfferIterator ++;
            if(CoreDataSocial.BigFootOfferIterator > 12) CoreDataSocial.BigFootOfferIterator = 3;

            if (SplashDevMenu.isLogDebugInfo) Debug.Log("Loader.startLoadMenu (4b7eb7-1) : end");
        }

        private SceneSwitcher.Scene getFirstScene()
        {
            // With no races played, splashes are suppressed and normal mode starts on mission 19
            // directly in the game scene.
            if (CoreData.MainData.TotalRaceCount == 0)
            {
                SplashManager.IsSplashShowingAllowed = false;
                CoreData.gameMode = CoreData.GameModes.Normal;				
				RC2Utill.SetCurrentLevelByMissionId(19, null);
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("Loader.getFirstScene (9317f3) : return SceneSwitcher.Scene.Game");
                return SceneSwitcher.Scene.Game;
            }
            else
            {
                if (SplashDevMenu.isLogDebugInfo) Debug.Log("Loader.getFirstScene (9317f3) : return SceneSwitcher.Scene.MenuNew");
                return SceneSwitcher.Scene.MenuNew;
            }
        }

        private IEnumerator loadLevel()
        {
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("Loader.loadLevel (4d6e7-0)");
            yield return new WaitForSeconds(1);
            progressBar.gameObject.SetActive(true);
            CoreData.gameState = CoreData.GameState.startLoadingMenu;
            AsyncOperation async = SceneManager.LoadSceneAsync((int)getFirstScene());
            while (!async.isDone)
            {
                // The bar width follows load progress. For example, progress 0.5 with a maxSizeBar
                // of 1000 gives a bar 500 wide.
                progressBar.dimensions = new Vector2(maxSizeBar * async.progress, progressBar.dimensions.y);
                yield return null;
            }
            // Forces the bar to full width once loading is done, whatever the last reported
            // progress was.
            progressBar.dimensions = new Vector2(maxSizeBar, progressBar.dimensions.y);
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("Loader.loadLevel (4d6e7-1) : end");
        }
    }
}
