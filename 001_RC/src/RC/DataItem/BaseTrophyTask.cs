using System;
using UnityEngine;

namespace RC.DataItem
{
    /// <summary>
    /// One task of a trophy, kept as a component on a prefab in Resources/DataStorage/Trophy/Task.
    /// Subclasses subscribe to the game's events in ConnectToEvents and call completeTask when the
    /// task is done. The state is saved as "TrophyTask_&lt;id&gt;" = ["1=&lt;state&gt;"].
    /// </summary>
    public abstract class BaseTrophyTask : MonoBehaviour
    {
        /// <summary>Saved as numbers and merged by maximum in the cloud sync: keep the order.</summary>
        public enum TrophyTaskState
        {
            none = 0,
            NOT_COMPLETE = 1,
            COMPLETE = 2
        }

        /// <summary>Field numbers of the saved "N=value" entries.</summary>
        public enum TrophyTaskDataType
        {
            none = 0,
            State = 1
        }

        [SerializeField]
        private CoreDataShop.TrophyTask id;
        [SerializeField]
        private string localizationCodeDescription = string.Empty;
        [SerializeField]
        private int experience;

        private TrophyTaskState state = TrophyTaskState.NOT_COMPLETE;

        /// <summary>True while the task is subscribed to its events.</summary>
        protected bool connected;

        /// <summary>Raised when the task changes its state by itself (e.g. it was completed).</summary>
        public Action<CoreDataShop.TrophyTask, TrophyTaskState> StateChangeAction = ( CoreDataShop.TrophyTask taskId, TrophyTaskState taskState ) => { };

        public CoreDataShop.TrophyTask ID
        {
            get
            {
                return id;
            }
        }

        public string LocalizationCodeDescription
        {
            get
            {
                return localizationCodeDescription;
            }
        }

        /// <summary>XP given when the completed task is shown (TrophyTskNotification).</summary>
        public ExperienceItem Experience
        {
            get
            {
                return new ExperienceItem( experience );
            }
        }

        /// <summary>Setting the state only stores it (the loader and the trophy use it); it saves nothing.</summary>
        public TrophyTaskState State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }

        /// <summary>Restores the saved state (CoreDataLoader.GetTrophyTaskData).</summary>
        public void LoadTrophyTaskData()
        {
            CoreDataLoader.GetTrophyTaskData( ID );
        }

        public virtual void ConnectToEvents()
        {
            connected = true;
        }

        public virtual void DisconnectEvents()
        {
            connected = false;
        }

        /// <summary>
        /// Marks the task complete once: saves it, stops listening and raises StateChangeAction.
        /// </summary>
        protected void completeTask()
        {
            if ( State == TrophyTaskState.COMPLETE )
                return;

            SetStateAndNotify( TrophyTaskState.COMPLETE );
            DisconnectEvents();
        }

        /// <summary>Stores, saves and announces a new state.</summary>
        public void SetStateAndNotify( TrophyTaskState newState )
        {
            State = newState;
            CoreDataSaver.SetTrophyTaskData( this );
            StateChangeAction( ID, State );
        }
    }
}
