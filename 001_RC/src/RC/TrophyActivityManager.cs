/*
 * Keeps one persistent manager, cloned from a given prefab, that watches every trophy and trophy
 * task in CoreDataShop and queues completed tasks for a notification. Once all assets are loaded,
 * it restores the saved queue of tasks not yet shown, then subscribes to each task and then each
 * trophy. Each queue change is saved right away. OpenNotification shows the head of the queue in
 * SplashController's trophy task notification and removes it, and OnDisable clears the init flag
 * and removes all subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RC
{
    /// <summary>
    /// Trophy
    /// </summary>
    public class TrophyActivityManager : BaseSDKManager
    {
        /// <summary>
        /// Raised for every COMPLETE report of a task, including repeats of a task already queued.
        /// </summary>
        public Action<CoreDataShop.TrophyTask> SomeTrophyTaskCompleted = id => { };
        public Action<int> SomeTrophyCompleted = id => { };
        public Action<int> TrophyChangedState = id => { };

        private List<CoreDataShop.TrophyTask> completedTask = new List<CoreDataShop.TrophyTask>();

        private static TrophyActivityManager instanceCache;

        public static TrophyActivityManager Instance { get { return instanceCache; } }

        public static bool WasInit
        {
            get
            {
                if (Instance != null && Instance.InitWasSuccess)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        private TrophyActivityManager() { }

        public static void Init(TrophyActivityManager trophyActivityManager)
        {
            // Only the first call creates the instance; later calls are ignored.
            if (instanceCache == null)
            {
                TrophyActivityManager manager = (TrophyActivityManager)Instantiate(trophyActivityManager);
                instanceCache = manager;
                Instance.InitTrophyActivityManager();
            }
        }

        private void OnDisable()
        {
            this.InitWasSuccess = false;
            disconnectAllTrophy();
            disconnectAllTrophyTask();
            CoreDataLoader.AllAssetWasLoadedAction -= AllAssetWasLoadedReaction;
        }

        public bool CanOpenNotification()
        {
            // Only one notification at a time: it opens when the queue has a task,
            // SplashController exists and its notification is not already active.
            if (completedTask.Count > 0 && SplashController.Instance != null && !SplashController.Instance.trophyTskNotification.isActiveAndEnabled)
            {
                return true;
            }
            return false;
        }

        public void OpenNotification(Action onClose = null)
        {
            if (!CanOpenNotification())
            {
                return;
            }

            CoreDataShop.TrophyTask taskID = completedTask[0];
            var t = CoreDataShop.GetTrophyDataGyTask(taskID);
            // A task without trophy data is dropped from the queue unshown, while a task missing
            // from AllTrophyTask stays at the head, so each later call stops at it again.
            if (t == null)
            {
                removeCompletedTask(taskID);
                return;
            }

            var taskData = CoreDataShop.AllTrophyTask.ContainsKey(taskID) ? CoreDataShop.AllTrophyTask[taskID] : null;
            if (taskData == null)
            {
                return;
            }

            var notification = SplashController.Instance.trophyTskNotification;
            notification.OnClose = onClose;
            notification.ShowNotificationBox(t, taskData);
            removeCompletedTask(taskID);
        }

        public void InitTrophyActivityManager()
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("TrophyActivityManager.InitTrophyActivityManager");
            }
            // When assets are already loaded the reaction runs now; the handler is also subscribed
            // for later AllAssetWasLoadedAction raises.
            if (CoreDataLoader.AllAssetWasLoaded)
            {
                AllAssetWasLoadedReaction();
            }
            DontDestroyOnLoad(gameObject);
            InitWasSuccess = true;
            CoreDataLoader.AllAssetWasLoadedAction += AllAssetWasLoadedReaction;
        }

        public void ReloadData()
        {
            if (InitWasSuccess && CoreDataLoader.AllAssetWasLoaded)
            {
                reloadData();
            }
        }

        private void addCompletedTask(CoreDataShop.TrophyTask id)
        {
            completedTask.Add(id);
            // Each change saves the whole queue, so the saved copy matches the list after every
            // add or remove.
            CoreDataSaver.SetNotShowedTrophyTasks(completedTask);
        }

        private void removeCompletedTask(CoreDataShop.TrophyTask id)
        {
            completedTask.Remove(id);
            CoreDataSaver.SetNotShowedTrophyTasks(completedTask);
        }

        private void loadNotShowedTasks()
        {
            // Replaces the list, dropping any tasks queued before this call.
            completedTask = CoreDataLoader.GetNotShowedTrophyTasks();
        }

        private void AllAssetWasLoadedReaction()
        {
            // The saved queue is loaded first, so a task completed during the connect calls below
            // is added to it.
            loadNotShowedTasks();
            // Tasks are connected before trophies, so their data is loaded by the time each trophy
            // connects to task events and runs CheckState.
            connectToAllTrophyTask();
            connectToAllTrophy();
        }

        private void reloadData()
        {
            // Disconnecting first keeps each handler subscribed once; reconnecting without it
            // would add a second subscription and run the handlers twice per change. The saved
            // queue is not reloaded here.
            disconnectAllTrophy();
            disconnectAllTrophyTask();
            connectToAllTrophyTask();
            connectToAllTrophy();
        }

        private void connectToAllTrophyTask()
        {

            foreach (var trophyTask in CoreDataShop.AllTrophyTask)
            {
                // The handler is attached before the task's data is loaded and its events
                // connected, so a state change raised during those calls reaches it.
                trophyTask.Value.StateChangeAction += trophyTaskStateChangereaction;
                trophyTask.Value.LoadTrophyTaskData();
                trophyTask.Value.ConnectToEvents();
            }
        }

        private void disconnectAllTrophyTask()
        {
            foreach (var trophyTask in CoreDataShop.AllTrophyTask)
            {
                trophyTask.Value.DisconnectEvents();
                trophyTask.Value.StateChangeAction -= trophyTaskStateChangereaction;
            }
        }

        private void connectToAllTrophy()
        {
            foreach (var trophy in CoreDataShop.AllTrophies)
            {
                trophy.Value.StateChangeAction += trophyStateChangereaction;
                trophy.Value.LoadTrophyData();
                trophy.Value.ConnectToTaskEvents();
                trophy.Value.CheckState();
            }
        }

        private void disconnectAllTrophy()
        {
            foreach (var trophy in CoreDataShop.AllTrophies)
            {
                trophy.Value.DisconnectTaskEvents();
                trophy.Value.StateChangeAction -= trophyStateChangereaction;
            }
        }

        private void trophyTaskStateChangereaction(CoreDataShop.TrophyTask id, DataItem.BaseTrophyTask.TrophyTaskState state)
        {
            if (state == DataItem.BaseTrophyTask.TrophyTaskState.COMPLETE)
            {
                SomeTrophyTaskCompleted(id);
                // The task's enum value is saved under this key on each completion, replacing the
                // previous one.
                PlayerPrefs.SetInt("SomeTrophyTaskCompleted", (int)id);
                if (!completedTask.Contains(id))
                {
                    addCompletedTask(id);
                }
            }
        }

        private void trophyStateChangereaction(int id, DataItem.TrophyData.TrophyState state)
        {
            TrophyChangedState(id);
            if (state == DataItem.TrophyData.TrophyState.COMPLETE)
            {
                // TrophyChangedState is raised for every state; completion of trophy 561 also
                // sends the sync manager's event.
                if (id == 561)
                {
                    SyncManager.SendBigfootEvent();
                }
            }
        }
    }
}
