using System;
using System.Collections.Generic;
using UnityEngine;

namespace RC.DataItem
{
    /// <summary>
    /// Editor-authored asset of one trophy (Resources/DataStorage/Trophy/Pack): a list of tasks;
    /// when all are complete the trophy can be claimed for its parts and equipment. It can also be
    /// bought (PurchaseType). The state is saved as "Trophy_&lt;id&gt;" = ["1=&lt;state&gt;"].
    /// </summary>
    public class TrophyData : ScriptableObject
    {
        /// <summary>
        /// Saved as numbers and merged by maximum in the cloud sync, so the order follows the
        /// progress: NOT_COMPLETE (tasks left), COMPLETE (reward to claim), EMPTY (claimed).
        /// </summary>
        public enum TrophyState
        {
            none = 0,
            BLOCKED = 1,
            NOT_COMPLETE = 2,
            COMPLETE = 3,
            EMPTY = 4
        }

        /// <summary>Field numbers of the saved "N=value" entries.</summary>
        public enum TrophyDataType
        {
            none = 0,
            State = 1
        }

        public int ID;
        public string Name = string.Empty;
        public float Position;
        public string LocalizationCodeName = string.Empty;
        public string LocalizationCodeAnnotation = string.Empty;
        public string LocalizationCodePurchaseAnnotation = string.Empty;
        /// <summary>The shop entry that buys the trophy at once; NONE when it cannot be bought.</summary>
        public CoreDataShop.PurchaseType PurchaseType = CoreDataShop.PurchaseType.NONE;
        public List<CoreDataShop.TrophyTask> TaskList = new List<CoreDataShop.TrophyTask>();
        /// <summary>Parts given when the trophy is claimed.</summary>
        public List<CoreDataShop.PartType> RewardParts = new List<CoreDataShop.PartType>();
        /// <summary>Equipment ids given when the trophy is claimed.</summary>
        public List<int> RewardEquipments = new List<int>();

        private TrophyState state = TrophyState.NOT_COMPLETE;

        /// <summary>Raised with the trophy id when the trophy changes its state by itself.</summary>
        public Action<int, TrophyState> StateChangeAction = ( int trophyId, TrophyState trophyState ) => { };

        public TrophyState State
        {
            get
            {
                return state;
            }
        }

        /// <summary>Stores a state without saving or announcing it (used when loading).</summary>
        public void SetState( TrophyState newState )
        {
            state = newState;
        }

        /// <summary>Restores the saved state (CoreDataLoader.GetTrophyData).</summary>
        public void LoadTrophyData()
        {
            CoreDataLoader.GetTrophyData( ID );
        }

        public void ConnectToTaskEvents()
        {
            foreach ( BaseTrophyTask task in getTasks() )
            {
                task.StateChangeAction -= taskStateChangeReaction;
                task.StateChangeAction += taskStateChangeReaction;
            }
        }

        public void DisconnectTaskEvents()
        {
            foreach ( BaseTrophyTask task in getTasks() )
            {
                task.StateChangeAction -= taskStateChangeReaction;
            }
        }

        /// <summary>A trophy still in progress becomes COMPLETE once all its tasks are complete.</summary>
        public void CheckState()
        {
            if ( state != TrophyState.NOT_COMPLETE && state != TrophyState.none )
                return;

            if ( TaskList.Count > 0 && GetCountCompletedTask() >= TaskList.Count )
            {
                changeState( TrophyState.COMPLETE );
            }
            else if ( state == TrophyState.none )
            {
                state = TrophyState.NOT_COMPLETE;
            }
        }

        public int GetCountCompletedTask()
        {
            int count = 0;
            foreach ( CoreDataShop.TrophyTask taskId in TaskList )
            {
                if ( CoreDataShop.AllTrophyTask.ContainsKey( taskId ) &&
                     CoreDataShop.AllTrophyTask[ taskId ].State == BaseTrophyTask.TrophyTaskState.COMPLETE )
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>Completes every task of the trophy (after it was bought), then checks the trophy.</summary>
        public void MakeAllTaskComplate()
        {
            foreach ( BaseTrophyTask task in getTasks() )
            {
                if ( task.State != BaseTrophyTask.TrophyTaskState.COMPLETE )
                {
                    task.SetStateAndNotify( BaseTrophyTask.TrophyTaskState.COMPLETE );
                    task.DisconnectEvents();
                }
            }
            CheckState();
        }

        /// <summary>Claims a complete trophy: gives its parts and equipment and marks it EMPTY.</summary>
        public void GetAllPartsAndEquips()
        {
            if ( state != TrophyState.COMPLETE )
                return;

            foreach ( CoreDataShop.PartType part in RewardParts )
            {
                RoverPart.GamePartData.AddNewPart( part );
            }
            foreach ( int equipmentID in RewardEquipments )
            {
                CoreDataShop.PurchaseEquipment( equipmentID );
            }

            changeState( TrophyState.EMPTY );
        }

        private void changeState( TrophyState newState )
        {
            state = newState;
            CoreDataSaver.SetTrophyData( this );
            StateChangeAction( ID, state );
        }

        private void taskStateChangeReaction( CoreDataShop.TrophyTask taskId, BaseTrophyTask.TrophyTaskState taskState )
        {
            if ( taskState == BaseTrophyTask.TrophyTaskState.COMPLETE )
            {
                CheckState();
            }
        }

        private List<BaseTrophyTask> getTasks()
        {
            List<BaseTrophyTask> tasks = new List<BaseTrophyTask>();
            foreach ( CoreDataShop.TrophyTask taskId in TaskList )
            {
                if ( CoreDataShop.AllTrophyTask.ContainsKey( taskId ) )
                    tasks.Add( CoreDataShop.AllTrophyTask[ taskId ] );
            }
            return tasks;
        }
    }
}
