/*
 * Starts the startup components one frame at a time and reports, through AllComponentsWasLoaded,
 * when both they and the config load are done. The controller survives scene loads and keeps
 * itself in a static field, replacing the kept instance when a new one is enabled. Two static
 * flags join the two paths: the coroutine and the config completion handler each fire the action
 * once the other flag is already set. If the config has still not reported after
 * COOLDOWN_LOADER_TIME seconds, the coroutine fires the action anyway.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using RC.Level;
using System.Collections.Generic;

namespace RC
{
    public class GameLoaderController : MonoBehaviour
    {
        /// <summary> Время загрузки и разогрева компонентов</summary>
        public static readonly float COOLDOWN_LOADER_TIME = 10.0f;

        public Action AllComponentsWasLoaded = () => { };

        [SerializeField]
        private GameLoader gameloader;

        [SerializeField]
        private GameSystemInitializer gameSystemInitializer;

        [SerializeField]
        private ExtentionsInitializer extentionsInitializer;

        public static bool LoadingConfigWasCompleteState;
        public static bool AllComponentsWasLoadedState;

        /// <summary>The controller kept from the first scene loaded last.</summary>
        private static GameLoaderController current;

        bool componentWasLoaded;

        private void Awake()
        {
            RCDebug.StartLogWriter();
            // Runs while the "AndroidIntVer" key is missing and the last sync ID is nonzero: the
            // ID is set to 1 and the key written, so later launches skip this.
            if (CoreDataSync.service_lastSyncID != 0 && PlayerPrefs.HasKey("AndroidIntVer") == false)
            {
                CoreDataSync.service_lastSyncID = 1;
                PlayerPrefs.SetInt("AndroidIntVer", 130003);
            }
        }

        void OnEnable()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameLoaderController.OnEnable (6ace42) : componentWasLoaded:" + componentWasLoaded);
            }

            // componentWasLoaded keeps a disable and re-enable of the same object from restarting
            // the coroutine; the event subscription below is redone each time because OnDisable
            // removes it.
            if (!componentWasLoaded)
            {
                componentWasLoaded = true;
                // The first scene loaded again (account switch, merge) replaces the controller kept
                // from the last one, so that only this one takes the config, and its components load anew.
                if (current != null)
                {
                    Destroy(current.gameObject);
                }
                current = this;
                AllComponentsWasLoadedState = false;
                DontDestroyOnLoad(this);
                StartCoroutine("turnOnComponents");
            }

            CoreDataConfigLoader.LoadingCompleted += loadingConfigWasCompleteAction;
        }

        void OnDisable()
        {
            CoreDataConfigLoader.LoadingCompleted -= loadingConfigWasCompleteAction;
        }

        IEnumerator turnOnComponents()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameLoaderController.turnOnComponents (18d825-0) : start");
            }



            // Each yield waits one frame; activating the extensions object runs its OnEnable,
            // which calls Init on each SDK.
            yield return null;
            extentionsInitializer.gameObject.SetActive(true);

            yield return null;
            AllComponentsWasLoadedState = true;

            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameLoaderController.turnOnComponents (18d825-1) : LoadingConfigWasCompleteState:" + LoadingConfigWasCompleteState);
            }
            if (LoadingConfigWasCompleteState)
            {
                AllComponentsWasLoaded();
            }


            // Trace: if the config never completes, the flag is forced true after 10 seconds and
            // the action fires. If the config completed earlier, the action already fired above or
            // from the handler and is not fired again here.
            yield return new WaitForSeconds(COOLDOWN_LOADER_TIME);


            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.LogFormat("GameLoaderController.turnOnComponents (18d825-2) : LoadingConfigWasCompleteState:{0}, AllComponentsWasLoadedState:{1}",
                    LoadingConfigWasCompleteState, AllComponentsWasLoadedState);
            }
            if (!(LoadingConfigWasCompleteState && AllComponentsWasLoadedState))
            {
                LoadingConfigWasCompleteState = true;
                AllComponentsWasLoaded();
            }


            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameLoaderController.turnOnComponents (18d825-3) : end");
            }
        }

        private void loadingConfigWasCompleteAction(bool configWasApply)
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("GameLoaderController.loadingConfigWasCompleteAction : configWasApply " + configWasApply);
            }

            // Before the components are up, only the flag is set and the coroutine fires the
            // action; afterwards the action fires on the first completion only.
            if (AllComponentsWasLoadedState)
            {
                if (!LoadingConfigWasCompleteState)
                {
                    LoadingConfigWasCompleteState = true;
                    AllComponentsWasLoaded();
                }
            }
            else
            {
                LoadingConfigWasCompleteState = true;
            }
        }
    }
}
