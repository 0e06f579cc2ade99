/*
 * Defines the base game mode that the rest of the game queries for rules and hooks: which menus
 * are allowed, how a level is loaded, how the rover construction grid is filled, and what happens
 * on run, restart, finish and failure. Subclasses change behaviour by overriding the virtual init,
 * which the constructor calls, and any of the mostly empty virtual hooks. All modes share one
 * GameModeManager looked up lazily through Instance. Attempt counting lives behind
 * IDataOfGameMode, whose DefaultDataOfGameMode gives a three-attempt counter with a change
 * callback.
 */
namespace RC
{
    using System;
    using System.Collections.Generic;
    using DataItem;
    using JetBrains.Annotations;
    using RC.Currency;
    using RC.CarElement;
    using RC.Level;
    using RC.RoverPart;
    using RC.SDK;
    using RC.UI;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class GameMode
    {
        /// <summary>
        /// Static, so one cached manager is shared by every game mode instance and subclass.
        /// </summary>
        private static GameModeManager _instance;

        protected CoreData.GameModeId id;
        protected IDataOfGameMode data;
        protected bool savable = true;
        protected bool initPartBtnAnyway = false;
        protected bool canAppendPartBtn = true;
        public GameMode()
        {
            // init is virtual and runs from the base constructor, so a subclass override executes
            // before the subclass's own constructor body; anything that body assigns would
            // overwrite what init set.
            init();
        }

        protected static GameModeManager Instance
        {
            get 
            { 
                // The search runs only while the cache is null, so if no GameModeManager exists in
                // the loaded scenes, null is returned and the search repeats on the next access.
                if (_instance == null)
                {
                    _instance = GameObject.FindObjectOfType<GameModeManager>();
                }
                return _instance;
            }
        }
        





        public CoreData.GameModeId Id
        {
            get
            {
                return id;
            }
        }
        public bool Savable
        {
            get
            {
                return savable;
            }
        }
        virtual public IDataOfGameMode Data
        {
            get
            {
                return data;
            }
        }
        virtual
        public bool TutorialEnable
        {
            get
            {
                return false;
            }
        }
        public bool InitPartBtnAnyway
        {
            get
            {
                return initPartBtnAnyway;
            }
        }

        /// <summary>
        /// Когда есть задания требующие какой то минимальный набор деталей то нельзя добавлять новые детали в меню
        /// </summary>
        public bool CanAppendPartBtn { get { return canAppendPartBtn; } }

        virtual public bool CanChangeCockpit
        {
            get { return true; }
        }
        virtual public bool CanUseUpgradeMenu
        {
            get { return true; }
        }

        virtual public bool NeedMinimap
        {
            get { return true; }
        }
        




        virtual protected void init()
        {
            id = CoreData.GameModeId.None;
            savable = true;
            // The base mode uses the plain three-attempt counter; subclasses swap in their own
            // data object here.
            data = new DefaultDataOfGameMode();
        }
        virtual public void OnEnable()
        {
            CoreDataOptions.EveryplayActive = true;
        }
        virtual public AsyncOperation LoadLevel()
        {
            // Marks the normal mode as current and adds the scene additively, keeping the scenes
            // already loaded; the caller gets the AsyncOperation to wait on.
            CoreData.gameMode = CoreData.GameModes.Normal;
            return SceneManager.LoadSceneAsync("Lvl_1", LoadSceneMode.Additive);
        }

        virtual public int GetPartLevel(CoreDataShop.PartType partType)
        {
            return 0;
        }
        virtual public string GetLocationName()
        {
            return CoreData.CurrentLevel.levelName;
        }
        virtual public int SetActivePointerOfPage(Dictionary<Level.Level.LevelName, int> nameLevelPerPosition, int pagesAreaObjectsPointer)
        {
			// When the current level has an entry in the map, its page position wins; otherwise
			// the pointer is shifted past the special-event pages, so pointer 2 with three active
			// events gives 5.
			if(CoreData.CurrentLevelIsNull() == false && nameLevelPerPosition.ContainsKey((Level.Level.LevelName)CoreData.CurrentLevel.levelID))
			{
				return nameLevelPerPosition[(Level.Level.LevelName)CoreData.CurrentLevel.levelID];
			}

			return pagesAreaObjectsPointer + CoreData.ActiveSpecialEvents.Count;
        }

        virtual protected void levelCompleteFirstTime(Level.Level.LevelName levelName)
        {
        }

        /// <summary>
        /// Init parts of rover of current game mode. 
        /// </summary>
        virtual public Dictionary<CoreDataShop.PartType, int> InitPartBtn()
        {
            // null here means the mode sets up no part buttons of its own.
            return null;
        }

        /// <summary>
        /// Проверяет можно ли включать кружочек детали в соответствии с ограничениями по миссиям
        /// </summary>
        virtual public bool CanDndDrop(BtnPartSlot slot, PartDnd dndObject)
        {
            return true;
        }
        virtual public void SaveConstructionZone(PartSlot[,] constructionZoneGM, PartSlot slot = null)
        {
        }
        virtual public void InitConstructionZone(PartSlot[,] constructionZoneGM, Action<PartSlot> slotWasUpdated)
        {
        }
        protected void initEmptyConstructionZone(RoverDataModel model, BuildAreaUIView buildAreaUIView, PartSlot[,] constructionZoneGM, Action<PartSlot> slotWasUpdated)
        {
            // Builds a fresh 5 by 10 grid, replacing every cell, with each slot wired to
            // slotWasUpdated; the cabin goes to the model's default position since no coordinates
            // are passed.
            for (var i = 0; i < 5; i++)
            {
                for (var j = 0; j < 10; j++)
                {
                    PartSlot partSlot = new PartSlot(i, j);
                    partSlot.WasUpdated += slotWasUpdated;
                    constructionZoneGM[i, j] = partSlot;
                }
            }
            model.SetCabinPosition();
            buildAreaUIView.UpdateCenterOfMass();
        }
        protected void initConstructionZoneByRoverZone(RoverDataModel model, BuildAreaUIView buildAreaUIView, PartSlot[,] constructionZoneGM, Action<PartSlot> slotWasUpdated)
        {
            var isCabinPosition = false;
            for (var i = 0; i < 5; i++)
            {
                for (var j = 0; j < 10; j++)
                {
                    var slot = new PartSlot(i, j);
                    slot.WasUpdated += slotWasUpdated;
                    // Only cells still empty in the grid and holding a preloaded part are filled;
                    // every other cell keeps its current value, which may stay null, and the slot
                    // created for it is discarded.
                    if (constructionZoneGM[i, j] == null && CoreData.CarConstructor.PreloadedRoverZone[i, j] != null)
                    {
                        var typeOfInstalledPart = CoreData.CarConstructor.PreloadedRoverZone[i, j].ObjectType;
                        // The first cabin met in row-by-row order fixes the cabin position on the
                        // model and is not placed in the grid; any later cabin cell is treated
                        // like any other part.
                        if (typeOfInstalledPart == CoreDataShop.PartType.cabin && !isCabinPosition)
                        {
                            model.SetCabinPosition(i, j);
                            isCabinPosition = true;
                        }
                        else
                        {
                            var roverRotate = CoreData.CarConstructor.PreloadedRoverZone[i, j].RotatePosition;
                            slot.SetType(typeOfInstalledPart, model.GetPartSideConnectors(typeOfInstalledPart), roverRotate);
                            constructionZoneGM[i, j] = slot;
                        }
                    }
                }
            }
            // Child slots are linked only after the whole grid is filled, because a part's child
            // cells may lie in rows or columns not yet visited.
            InitChildPartSlots(constructionZoneGM);
            buildAreaUIView.UpdateCenterOfMass();
        }

        /// <summary>
        /// Метод предназначен дла инициализации массива child слотов для каждой установленной в конструктор машинки детали
        /// </summary>
        /// <param name="constructionZoneGM">Construction zone GM.</param>
        void InitChildPartSlots(PartSlot[,] constructionZoneGM)
        {
            for (var i = 0; i < 5; i++)
            {
                for (var j = 0; j < 10; j++)
                {
                    if (constructionZoneGM[i, j] != null)
                    {
                        PartSlot slotTmp = constructionZoneGM [i, j];

                        // Skips locked cells and cells whose part type is the enum's zero value,
                        // which carry no part to expand.
                        if (slotTmp.CurrentPartType != CoreDataShop.PartType.Locked && (int) slotTmp.CurrentPartType != 0)
                        {
                            Part part = GameController.Instance.partManager.GetPartPref(slotTmp.CurrentPartType);
                            // Cleared first so that rerunning the linking does not append
                            // duplicates.
                            slotTmp.allChildSlots.Clear();
                            foreach (var curChildSlotPosition in part.PartMatrix)
                            {
                                var cellPosition = curChildSlotPosition.GetCellByRotation(slotTmp.GetRotatePosition, curChildSlotPosition);
                                // Each cell in the part's matrix is rotated to the slot's
                                // orientation and offset from the slot's row and column; the
                                // result must stay inside the 5 by 10 grid, and an entry can be
                                // null where that cell holds no slot.
                                slotTmp.allChildSlots.Add(constructionZoneGM[slotTmp.PosI + cellPosition.Yoffset, slotTmp.PosJ + cellPosition.Xoffset]);
                            }
                        }
                    }
                }
            }
        }





        
        virtual public void ChallengeMissionOnEnable()
        {
        }
        virtual public void ChallengeMissionUpdate()
        {   
        }
        virtual public void ChallengeMissionOnDisable()
        {
        }


        virtual public void TryRunGame()
        {
        }
        virtual public void TryRestartGame()
        {
        }
        virtual public void TryRestartFromCheckPoint()
        {
        }

        virtual public void RoverBuilderMenu()
        {}
        virtual public void CarBuild()
        {}

        virtual public void StartGame()
        {}
        virtual public void ReturnToGame()
        {}
        virtual public void GameRuning()
        {}
        virtual public void Pause()
        {}
        virtual public void PilotDown()
        {}
        virtual public void FuelEmpty()
        {}
        virtual public void TimeIsOwer()
        {}
        virtual public void CriticalAltitude()
        {}
        virtual public void Restart()
        {
            // Stops recording and clears level state and black-box stats before the scene switch,
            // so the reloaded Game scene starts from zero.
            SDK.EveryplaySDK.StopRecording();
            CoreData.CurrentLevel.clearLevel();
            CarBlackBox.ClearAllStats();
            SceneSwitcher.SwitchToScene(SceneSwitcher.Scene.Game, Instance);
        }
        virtual public void ToMainMenu()
        {
        }
        virtual public void Finish()
        {
        }


        virtual public void OnMileageChanged(ref float oldRecordMileage)
        {
			// A zero old record means either no previous record or that the bubble was already
			// shown this run; writing 0 back through the ref parameter makes the message appear at
			// most once, the first time mileage passes the old record.
			if (CoreData.CurrentLevel.mileage > oldRecordMileage && oldRecordMileage != 0)
			{
				Instance.NewRecordMessageBooble.ShowBooble(TextPresets.Get(TextPresets.NEW_RECORD), 1.5f);
				oldRecordMileage = 0;
				AudioManager.PlayFx(AudioManager.ClipNameID.Loot_newrecord);
			}
        }
        virtual public LevelEndedConfiguration SplashLevelEnded_Finish()
        {
            return new LevelEndedConfiguration();
        }
        virtual public bool SplashLevelEnd_WatchReplayBtn
        {
            get { return false; }
        }
        virtual public LevelEndedConfiguration SplashLevelEnded_Failure()
        {
            return new LevelEndedConfiguration();
        }
        virtual public void SplashLevelEnded_Click()
        {
        }
        virtual public void SplashPause_SpecialCloseReaction()
        {
        }

        virtual public void OnFinishFlag()
        {}
        virtual public void OnGetCheckPoint()
        {}





        #region Single player specific stuff

        virtual public int GetExperienceValueByLevel()
        {
            return 0;
        }

        virtual public void AddExperienceByLevel()
        {
        }

        virtual public string GetLevelNameForShareVideo(int levelId)
        {
            // Casts the numeric id back to the level enum and returns its name; an id with no enum
            // member prints as the number.
            return ((Level.Level.LevelName) levelId).ToString();
        }

        #endregion

        public interface IDataOfGameMode
        {
            int AttemptsBigIcon { get; }
            int AttemptsSmallIcon { get; }
            CurrencyItem AttemptsPrice { get; }
            void OnBuyAttempts();
            int Attempts { get; set; }
            Action LivesWasChanged { get; set; }
            int MaxAttempts { get; set; }
            float NextAttemptsIn { get; }
            bool DoesAttemptsExists { get; }
        }

        public class DefaultDataOfGameMode : IDataOfGameMode
        {
            public DefaultDataOfGameMode()
            {}

            public const int DEFAULT_MAX_ATTEMPTS = 3;
            [PublicAPI]
            protected const int ERROR = -947975;
            protected int attempts;
            /// <summary>
            /// ERROR is a sentinel meaning "not yet set"; the getter replaces it with
            /// DEFAULT_MAX_ATTEMPTS on first read.
            /// </summary>
            protected int maxAttempts = ERROR;

            public virtual int MaxAttempts
            {
                get
                {
                    if (maxAttempts == ERROR)
                    {
                        maxAttempts = DEFAULT_MAX_ATTEMPTS;
                    }
                    return maxAttempts;
                }
                set
                {
                    // Lowering the maximum below the current count pulls attempts down directly
                    // through the field, so LivesWasChanged is not raised for that drop.
                    if (attempts > value)
                    {
                        attempts = value;
                    }
                    maxAttempts = value;
                }
            }

            public Action LivesWasChanged { get; set; }

            public int AttemptsBigIcon
            {
                get
                {
                    return (int) Icon.Lives;
                }
            }

            public int AttemptsSmallIcon
            {
                get { return (int) Icon.Lives_small; }
            }

            public virtual float NextAttemptsIn
            {
                get { return 0f;}
            }

            public virtual int Attempts
            {
                get
                {
                    return attempts;
                }
                set
                {
                    // Assigning the current value is a no-op with no event; other values are
                    // floored at 0 and then LivesWasChanged fires, so decrementing from 0 stores 0
                    // yet still notifies listeners.
                    if (attempts == value)
                    {
                        return;
                    }
                    attempts = Mathf.Max(value, 0);
                    if (LivesWasChanged != null)
                    {
                        LivesWasChanged();
                    }
                }
            }

            public CurrencyItem AttemptsPrice
            {
                // A new item on each read: the daily life price times the number of lives bought
                // at once, paid in coins.
                get { return new CurrencyItem(ChallengeData.DailyLivePrice*ChallengeData.LIFE_BUY_COUNT, CurrencyType.COINS); }
            }

            public void OnBuyAttempts()
            {}

            public virtual bool DoesAttemptsExists
            {
                get { return false; }
            }
        }
    }
}
