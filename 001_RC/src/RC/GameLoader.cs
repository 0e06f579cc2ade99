/*
 * Runs the game's startup steps when this object is enabled, then handles the app returning to the
 * foreground. OnEnable loads asset content, sets the frame rate and an invariant culture, loads
 * saved data, starts the config load and checks received local notifications. Only after that does
 * it subscribe to the app activity and config loading events. On reactivation it may restart the
 * config load itself. The startLoadConfigFromThisScript flag ties that restart to the splash
 * opened on LoadingStarted and the scene load on LoadingCompleted, so config loads started
 * elsewhere trigger neither.
 */
using RC.SDK;
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RC
{
    public class GameLoader : MonoBehaviour
    {
        /// <summary>
        /// Guards initNotificationAction so received notifications are handled once per activation;
        /// it is cleared when onApplicationActive gets 0.
        /// </summary>
        private bool alreadyLoaded;

        /// <summary>
        /// True from a restart in onApplicationActive until the next LoadingCompleted; the first
        /// load in OnEnable leaves it false.
        /// </summary>
        private bool startLoadConfigFromThisScript;

        void OnEnable()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameLoader.OnEnable.");
            }


            loadAssetContent();
            setTargetFrameRate();
            setCurrentCulture();
            loadDataFromPrefs();
            CoreDataConfigLoader.LoadParametrs();
            initNotificationAction();

            // Subscribed after the first LoadParametrs call; the flag is false at that point, so
            // that load never opens the splash or loads a scene from here.
            GlobalTimeCounter.OnApplicationActive += onApplicationActive;
            CoreDataConfigLoader.LoadingStarted += loadingConfigWasStartedAction;
            CoreDataConfigLoader.LoadingCompleted += loadingConfigWasCompleteAction;
        }

        void OnDisable()
        {
            GlobalTimeCounter.OnApplicationActive -= onApplicationActive;
            CoreDataConfigLoader.LoadingStarted -= loadingConfigWasStartedAction;
            CoreDataConfigLoader.LoadingCompleted -= loadingConfigWasCompleteAction;
        }

        private void onApplicationActive(int activeState)
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameLoader.onApplicationActive : " + activeState);
            }

            // State 0 resets the guard so the next activation reads notifications again, and
            // clears received local notifications before scheduling them anew; any other value
            // runs the reactivation path.
            if (activeState == 0)
            {
                alreadyLoaded = false;
                NotificationManager.ClearReceivedLocalNotifications();
                NotificationManager.UpdateLocalNotifications();
            }
            else
            {
                initNotificationAction();

                // A reload starts only if a config was loaded before and the "CanLoadedNewConfig"
                // alarm is no longer active. The config is marked not loaded and the flag set
                // before LoadParametrs, so the started and completed handlers treat this load as
                // one begun here.
                if (CoreDataConfigLoader.ConfigWasLoaded)
                {
                    if (!GlobalTimeCounter.AlarmIsActive("CanLoadedNewConfig"))
                    {
                        CoreDataConfigLoader.SetConfigNotLoaded();
                        startLoadConfigFromThisScript = true;
                        CoreDataConfigLoader.LoadParametrs();
                    }
                }
                else
                {
                    Debug.LogWarning("GameLoader.onApplicationActive : Config not started loading; prev ConfigWasLoaded: " + CoreDataConfigLoader.ConfigWasLoaded);
                }
            }
        }

        private void loadingConfigWasStartedAction()
        {
            if (startLoadConfigFromThisScript && SplashController.Instance != null)
            {
                SplashController.Instance.splashUpdateScreen.OpenSplash();
            }
        }

        private void loadingConfigWasCompleteAction(bool configWasApply)
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameLoader.loadingConfigWasCompleteAction : configWasApply " + configWasApply);
            }

            // Only a load started from onApplicationActive closes the splash, and the flag is
            // cleared first so a later completion from another source is ignored; a scene is
            // loaded only when the new config was applied.
            if (startLoadConfigFromThisScript)
            {
                startLoadConfigFromThisScript = false;
                if (SplashController.Instance != null)
                {
                    SplashController.Instance.splashUpdateScreen.CloseSplash();
                }

                if (configWasApply)
                {
                    SceneManager.LoadScene(2);
                }
            }
        }

        private void loadAssetContent()
        {
            CoreDataLoader.LoadContentFromAsset();
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameLoader.loadAssetContent : loadAssetContent complete.");
            }
        }

        /// <summary>
        /// 60 fps when the options report forced frame rate support, otherwise 30.
        /// </summary>
        private void setTargetFrameRate()
        {
            if (CoreDataOptions.ForceFrameRateSupported)
            {
                Application.targetFrameRate = 60;
                if (UI.SplashDevMenu.isLogDebugInfo)
                {
                    Debug.Log("GameLoader.setTargetFrameRate: targetFrameRate was changed to 60fps");
                }
            }
            else
            {
                Application.targetFrameRate = 30;
                if (UI.SplashDevMenu.isLogDebugInfo)
                {
                    Debug.Log("GameLoader.setTargetFrameRate: targetFrameRate was changed to 30fps");
                }
            }
        }

        private void setCurrentCulture()
        {
            // The invariant culture makes number and date formatting and parsing on this thread
            // independent of the device locale, e.g. 1.5 is written "1.5" rather than "1,5".
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameLoader.setCurrentCulture: CurrentCulture was changed.");
            }
        }

        private void loadDataFromPrefs()
        {
            CoreDataLoader.LoadAllData();
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameLoader.loadDataFromPrefs : loadAllData complete.");
            }
        }

        private void initNotificationAction()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameLoader.initNotificationAction : start");
            }

            if (alreadyLoaded)
            {
                return;
            }

            // The guard is set before the game state check. Outside the main menu the
            // notifications are therefore skipped, and they are not read again until the app goes
            // inactive.
            alreadyLoaded = true;

            if (CoreData.gameState != CoreData.GameState.mainMenu)
            {
                return;
            }

            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameLoader.initNotificationAction : initNotificationAction active; Load notifications");
            }

            // Analytics gets every received ID, including empty ones, before any are filtered.
            var notificationArray = NotificationManager.GetAllReceivedNotifiactionID();
            if (Analytics.Instance != null)
            {
                Analytics.Instance.LogEventNotification(notificationArray);
            }

            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameLoader.initNotificationAction : initNotificationAction receivedNotifID count: " + notificationArray.Length);
            }

            // IDs are checked in order and the first one that matches a known kind returns, so
            // later IDs in the array are not handled.
            for (int i = 0; i < notificationArray.Length; i++)
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                {
                    Debug.Log("GameLoader.initNotificationAction : initNotificationAction notifID <" + notificationArray[i] + "> PrefsPresets.DailyLives: " + PrefsPresets.MoonAttempts);
                }

                string notifID = notificationArray[i];
                if (notifID.Length <= 0 || notifID.Equals(string.Empty))
                {
                    if (UI.SplashDevMenu.isLogDebugInfo)
                    {
                        Debug.Log("GameLoader.initNotificationAction : notification: <" + notifID + "> is empty");
                    }
                }
                else
                {
                    if (UI.SplashDevMenu.isLogDebugInfo)
                    {
                        Debug.Log("GameLoader.initNotificationAction : notification: <" + notifID + "> not empty");
                    }

                    #region RCAdditionalTimers
                    if (notifID.Contains("DailyChallengeTimer"))
                    {
                        if (UI.SplashDevMenu.isLogDebugInfo)
                        {
                            Debug.Log("GameLoader.initNotificationAction : initNotificationAction is valid");
                        }

                        // When the daily challenge timer is not running, a random next daily
                        // challenge starts in the game scene with a fresh level param: level 1,
                        // zero records and user level 0.
                        if (!GameModeDailyChallenges.Timer.IsActive)
                        {
                            CoreData.gameMode = CoreData.GameModes.DailyChallenges;
                            (CoreData.gameMode as GameModeDailyChallenges).ChallengeId = ChallengeData.GetNextRandomDailyChallenge;
                            SceneSwitcher.SwitchToScene(SceneSwitcher.Scene.Game, this);

                            var _data = new Level.LevelParam();
                            CoreData.CurrentLevel = _data;
                            _data.levelID = 1;
                            _data.recordMileage = 0;
                            _data.recordFlightTime = 0;
                            _data.userLevel = 0;
                        }

                        // Received notifications are cleared whether or not a challenge was
                        // started.
                        NotificationManager.ClearReceivedLocalNotifications();
                        return;
                    }
                    #endregion
                    #region RCAdditionalTimersUn
                    if (notifID.Contains("GameSpecialEvent"))
                    {
                        if (UI.SplashDevMenu.isLogDebugInfo)
                        {
                            Debug.Log("GameLoader.initNotificationAction : initNotificationAction of GameSpecialEvent is valid");
                        }

                        // Unlike the daily challenge case, received notifications are not cleared
                        // here before scene 2 loads.
                        SceneManager.LoadScene(2);
                        return;
                    }
                    #endregion
                }
            }

            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameLoader.initNotificationAction : end");
            }
        }
    }
}
