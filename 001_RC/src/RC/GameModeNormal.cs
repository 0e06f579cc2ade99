/*
 * Runs the normal play mode: it loads level scenes, builds and checks the rover construction grid,
 * and decides whether a race may start. It also keeps distance and time records and builds the
 * end-of-level splash data. Almost all state is static and shared through CoreData, GamePartData
 * and CoreDataShop, not held in fields of this class. The construction grid is 5×10.
 * InitConstructionZone first fills it from the saved layout or with empty slots, then may add a
 * starter rover, then links child slots, and last refreshes the centre of mass. StartGame creates
 * the "LevelStopwatch" timer. Finish appends its reading to RealTimePoint, and
 * SplashLevelEnded_Finish later reads the last entry of that list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using RC.DataItem;
using RC.UI;
using RC.RoverPart;
using RC.Currency;
using RC.SDK;
using RC.SDK.AdNetwork;
using RC.Level;


namespace RC
{
    /// <summary>
    /// Overrides the GameMode hooks for ordinary level play. The per-level state it reads and
    /// writes is reached through CoreData.CurrentLevel.
    /// </summary>
    public class GameModeNormal : GameMode
    {
        #region Members

        /// <summary>
        /// Event invoked when level is finished by user
        /// </summary>
        public static System.Action<Level.Level.LevelName> FinishLevelAction = (Level.Level.LevelName lvlName) => {};

        /// <summary>
        /// Set by the first instance whose init runs. Later instances do not replace it.
        /// </summary>
        private static GameModeNormal self;

        #endregion

        #region Properties

        public GameModeNormal ()
        {
        }

        /// <summary>
        /// Returns null until init has run on some instance.
        /// </summary>
        public static GameModeNormal Self
        {
            get { return self; }
        }

        public override bool TutorialEnable 
        {
            get { return true; }
        }

        #endregion

        #region Methods

        protected override void init ()
        {
            base.init();
            id = CoreData.GameModeId.Normal;
            // Only the first initialised instance becomes the static Self.
            if (self == null) self = this;
        }

        /// <summary>
        /// Levels outside Levels_VisitToNeighbors return early. A first completion of one of those
        /// levels re-checks the whole group for the achievement.
        /// </summary>
        protected override void levelCompleteFirstTime (Level.Level.LevelName levelName) 
        { 
            if ( Array.IndexOf( CoreDataSocial.Levels_VisitToNeighbors, levelName ) < 0 )
            {
                return;
            }

            CheckLevelsForAchievements();
        }

        public override AsyncOperation LoadLevel ()
        {
            // The scene name is "Lvl_" plus the numeric id, so levelID 3 loads "Lvl_3". Additive
            // mode keeps the scenes already open, and the caller can follow progress through the
            // returned operation.
            AsyncOperation rt = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Lvl_" + CoreData.CurrentLevel.levelID, UnityEngine.SceneManagement.LoadSceneMode.Additive);
            return rt;
        }

        public override int GetPartLevel (CoreDataShop.PartType partType)
        {
            return GamePartData.GetPartLevel(partType);
        }

        public override string GetLocationName () 
        {
            // Casts the numeric levelID to the LevelName enum. An id with no enum member prints as
            // its number.
            return ( (Level.Level.LevelName) CoreData.CurrentLevel.levelID ).ToString();
        }
        
        public override int SetActivePointerOfPage (Dictionary<Level.Level.LevelName, int> nameLevelPerPosition, int pagesAreaObjectsPointer)
        {
            // Returns the page position mapped to the current level. It returns 0 when there is no
            // current level or the level has no entry in the map.
            if ( !CoreData.CurrentLevelIsNull() && 
                 nameLevelPerPosition.ContainsKey( (Level.Level.LevelName) CoreData.CurrentLevel.levelID ) )
            {
                return nameLevelPerPosition[ (Level.Level.LevelName) CoreData.CurrentLevel.levelID ];
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// All-or-nothing check: the achievement is reported only if every level in
        /// Levels_VisitToNeighbors counts as completed.
        /// </summary>
        public static void CheckLevelsForAchievements () 
        {
            foreach ( Level.Level.LevelName levelName in CoreDataSocial.Levels_VisitToNeighbors )
            {
                // A level with no saved LevelData counts as not completed.
                bool levelIsSaved = CoreData.AllLevel.ContainsKey( (int) levelName );

                bool wasCompleted = false;
                if ( levelIsSaved )
                {
                    LevelData currentLevel = CoreData.AllLevel[ (int) levelName ];
                    wasCompleted = currentLevel.WasComplete;
                    // A saved level that is not flagged complete still counts if its record
                    // mileage matches its maximum length within 0.01 and both are positive. For
                    // example, MaxLenght 500 and RecordMileage 500.005 passes. The stored
                    // WasComplete flag is then set to true.
                    if ( !wasCompleted && 
                         Math.Abs( currentLevel.MaxLenght - currentLevel.RecordMileage ) < 0.01f && 
                         currentLevel.MaxLenght > 0 && 
                         currentLevel.RecordMileage > 0 )
                    {
                        wasCompleted = currentLevel.WasComplete = true;
                    }
                }

                if ( !wasCompleted )
                {
                    // Stops at the first incomplete level, so the achievement call below is
                    // skipped.
                    return;
                }
            }

            // Reached only after every listed level passed. It reports the value 100 for the
            // VisitToNeighbors achievement.
            GameCenterSDK.SetAchievements( 100, CoreDataSocial.Achievements.VisitToNeighbors );
        }


        public override void SaveConstructionZone (PartSlot[,] constructionZoneGM, PartSlot slot = null)
        {
            // A call without a slot has nothing to store.
            if ( slot == null )
            {
                return;
            }
            
            // Writes the part type and rotation into the persistent layout at the slot's row PosI
            // and column PosJ.
            CoreData.CarConstructor.ConstructionZone[slot.PosI, slot.PosJ] = new CoreData.CarConstructor.PartShortInfo( 
                slot.CurrentPartType, slot.GetRotatePosition 
            );

            // Once the saved zone is no longer clear, initConstructionZone rebuilds slots from
            // this saved layout, and the first-launch starter rover is not placed.
            CoreData.CarConstructor.PreloadedRoverZoneIsClear = false;
        }

        public override Dictionary<CoreDataShop.PartType, int> InitPartBtn ()
        {
            return GamePartData.UserParts;
        }

        public override bool CanDndDrop (BtnPartSlot slot, PartDnd dndObject)
        {
            // An excluded part is refused at drop time. Its localised name is put in place of the
            // TextPresets.TEXT placeholder, and the message shows for 2 seconds.
            CoreDataShop.PartType currentPartType = dndObject.CurrntPartType;

            if ( CoreData.CurrentLevel.ExcludeParts.Contains(currentPartType) )
            {
                string partName = TextPresets.Get( CoreDataShop.AllParts[ currentPartType ].LocalizationCodeName );
                string message = TextPresets.Get( TextPresets.You_use_wrong_parts ).Replace( TextPresets.TEXT, partName );
                GameMode.Instance.ContructorMessageBooble.ShowBooble( message, 2.0f );
                return false;
            }
            return true;
        }
        
        public override void InitConstructionZone (PartSlot[,] constructionZoneGM, System.Action<PartSlot> slotWasUpdated)
        {
            // The order matters. Slots must exist before the starter parts are placed on them.
            // Child links need every part's type and rotation already set. The centre of mass is
            // computed last, from the finished layout.
            RoverDataModel model = GameMode.Instance.RoverDataModel.GetComponent<RoverDataModel>();
            BuildAreaUIView view = GameMode.Instance.BuildAreaUIView.GetComponent<BuildAreaUIView>();

            initConstructionZone( model, constructionZoneGM, slotWasUpdated );

            // The "FirstRover" PlayerPrefs key makes the starter rover a one-time event per
            // device. It is placed only when there is no saved layout.
            if ( !PlayerPrefs.HasKey( "FirstRover" ) && CoreData.CarConstructor.PreloadedRoverZoneIsClear )
            {
                setFirstLaunchCarConfig( model, constructionZoneGM );
                PlayerPrefs.SetInt( "FirstRover", 1 );
            }
            else if ( CoreData.CarConstructor.PreloadedRoverZoneIsClear )
            {
                model.SetCabinPosition();
            }

            InitChildPartSlots( constructionZoneGM );

            view.UpdateCenterOfMass();
        }

        /// <summary>
        /// For each occupied slot, rebuilds the list of grid cells the part covers. Each cell of
        /// the part prefab's PartMatrix is rotated by the slot's rotation. Its Yoffset is added to
        /// the row and its Xoffset to the column. For example, a slot at (2,4) and a cell offset of
        /// X=1, Y=0 gives child (2,5). Offsets that leave the 5×10 grid throw an index exception.
        /// </summary>
        private void InitChildPartSlots (PartSlot[,] constructionZoneGM)
        {
            for ( int i = 0; i < 5; i++ )
            {
                for ( int j = 0; j < 10; j++ )
                {
                    if ( constructionZoneGM[i, j] == null )
                    {
                        continue;
                    }

                    PartSlot parentSlot = constructionZoneGM[i, j];
                    // Locked and None slots hold no part prefab whose cells could be mapped.
                    if ( parentSlot.CurrentPartType == CoreDataShop.PartType.Locked || 
                         parentSlot.CurrentPartType == CoreDataShop.PartType.None )
                    {
                        continue;
                    }

                    CarElement.Part part = GameController.Instance.partManager.GetPartPref( parentSlot.CurrentPartType );
                    // Cleared first so that repeated initialisation does not add the same child
                    // slots twice.
                    parentSlot.allChildSlots.Clear();
                    foreach (CarElement.Part.PartMatrixCell element in part.PartMatrix)
                    {
                        CarElement.Part.PartMatrixCell elementWithRotation = 
                            element.GetCellByRotation( parentSlot.GetRotatePosition, element );
                        parentSlot.allChildSlots.Add
                        (
                            constructionZoneGM [parentSlot.PosI + elementWithRotation.Yoffset, parentSlot.PosJ + elementWithRotation.Xoffset]
                        );
                    }
                }
            }
        }
        
        /// <summary>
        /// Makes a new PartSlot for every cell and subscribes slotWasUpdated to it. With a clear
        /// saved zone, every cell gets that empty slot. Otherwise, cells already present in
        /// constructionZoneGM are kept. Saved parts are restored into new slots, and each one is
        /// counted through model.UsePart.
        /// </summary>
        private void initConstructionZone ( RoverDataModel model, PartSlot[,] constructionZoneGM, System.Action<PartSlot> slotWasUpdated )
        {
            for ( int i = 0; i < 5; i++ )
            {
                for ( int j = 0; j < 10; j++ )
                {
                    PartSlot roverModelSlot = new PartSlot( i, j );
                    roverModelSlot.WasUpdated += slotWasUpdated;
                    if ( !CoreData.CarConstructor.PreloadedRoverZoneIsClear )
                    {
                        if ( constructionZoneGM[i, j] != null )
                        {
                            continue;
                        }

                        // An empty cell in the saved layout gets a blank slot.
                        if ( CoreData.CarConstructor.ConstructionZone[i, j] == null )
                        {
                            constructionZoneGM[i, j] = roverModelSlot;
                            continue;
                        }

                        CoreDataShop.PartType currentPartType = CoreData.CarConstructor.ConstructionZone[i, j].ObjectType;
                        // The cabin position goes to model.SetCabinPosition instead. The cell is
                        // not assigned here and is not counted with UsePart.
                        if (currentPartType == CoreDataShop.PartType.cabin)
                        {
                            model.SetCabinPosition( i, j );
                            continue;
                        }

                        float rotation = CoreData.CarConstructor.ConstructionZone[i, j].RotatePosition;
                        // Restores the saved part with its side connectors and saved rotation,
                        // then records it as used so that the inventory checks in TryRunGame see
                        // it.
                        roverModelSlot.SetType( currentPartType, model.GetPartSideConnectors(currentPartType), rotation, false );
                        model.UsePart( currentPartType );
                    }
                    constructionZoneGM[i, j] = roverModelSlot;
                }
            }
        }

        /// <summary>
        /// Builds the starter rover around the cabin, with x as row and y as column. With the cabin
        /// at (2,4): box at (2,6), battery at (2,3), and wheels at (1,6) and (1,3). The cabin
        /// therefore needs row ≥ 1 and a column from 1 to 7 to stay inside the grid.
        /// </summary>
        private void setFirstLaunchCarConfig ( RoverDataModel model, PartSlot[,] constructionZoneGM )
        {
            model.SetCabinPosition();

            Vector2 cabinPos = model.GetCabinPosition();

            int i = (int)cabinPos.x;
            int j = (int)cabinPos.y;

            constructionZoneGM[i, j + 2].SetType(CoreDataShop.PartType.box_base, model.GetPartSideConnectors(CoreDataShop.PartType.box_base), 0, false);
            constructionZoneGM[i, j - 1].SetType(CoreDataShop.PartType.battery_base, model.GetPartSideConnectors(CoreDataShop.PartType.battery_base), 0, false);
            constructionZoneGM[i - 1, j + 2].SetType(CoreDataShop.PartType.wheel_base, model.GetPartSideConnectors(CoreDataShop.PartType.wheel_base), 0, false);
            constructionZoneGM[i - 1, j - 1].SetType(CoreDataShop.PartType.wheel_base, model.GetPartSideConnectors(CoreDataShop.PartType.wheel_base), 0, false);
            // Each placed part is counted once, so wheel_base is used twice. This keeps the used
            // counts equal to the grid contents.
            model.UsePart(CoreDataShop.PartType.box_base);
            model.UsePart(CoreDataShop.PartType.battery_base);
            model.UsePart(CoreDataShop.PartType.wheel_base);
            model.UsePart(CoreDataShop.PartType.wheel_base);
        }

        public override void ChallengeMissionOnEnable ()
        {
            // In this mode, enabling the challenge mission only switches the UI to the main menu.
            GameMode.Instance.SwitchObjectsTo( UIWindowType.MENU_MAIN );
        }

        public override void ChallengeMissionOnDisable ()
        {
            
        }

        /// <summary>
        /// Runs three checks in order. Any failure returns before the try counters, the save or the
        /// game-state change.
        /// </summary>
        public override void TryRunGame ()
        {
            RoverDataModel model = GameMode.Instance.RoverDataModel.GetComponent<RoverDataModel>();
            BuildAreaUIView view = GameMode.Instance.BuildAreaUIView.GetComponent<BuildAreaUIView>();

            // These are plain labelled blocks used as section names. Execution simply falls
            // through them.
            CheckMaximumUsedParts:
            {
                List<string> excludedPartsInConstructor = new List<string>();
                // Collects the localised names of every level-excluded part on the rover. They are
                // shown together, joined with ", ".
                foreach ( CoreDataShop.PartType partType in CoreData.CurrentLevel.ExcludeParts )
                {
                    if ( model.GetCountOfUsedPart(partType) > 0 )
                    {
                        excludedPartsInConstructor.Add( TextPresets.Get( CoreDataShop.AllParts[partType].LocalizationCodeName ) );
                    }
                }

                if ( excludedPartsInConstructor.Count > 0 )
                {
                    string parts = string.Join( ", ", excludedPartsInConstructor.ToArray() );
                    string message = TextPresets.Get( TextPresets.You_use_wrong_parts ).Replace( TextPresets.TEXT, parts );
                    GameMode.Instance.ContructorMessageBooble.ShowBooble( message, 2.0f );
                    return;
                }
            }

            CheckPartsInPlayerInventory:
            {
                // The rover may not use more of a part than the player owns, nor more than the
                // shop's CountOfParts. A failure only logs a warning and shows the player nothing.
                foreach (KeyValuePair<CoreDataShop.PartType, int> partItem in GamePartData.UserParts)
                {
                    int countOfUsed = model.GetCountOfUsedPart( partItem.Key );
                    if ( countOfUsed > partItem.Value )
                    {
                        Debug.LogWarning( "GameModeNormal.TryRunGame (406c8f-0) : countOfUsed > partItem.Value" );
                        return;
                    }

                    if ( CoreDataShop.AllParts.ContainsKey( partItem.Key ) && 
                         CoreDataShop.AllParts[ partItem.Key ].CountOfParts < countOfUsed )
                    {
                        Debug.LogWarning( "GameModeNormal.TryRunGame (406c8f-1) : AllParts.ContainsKey(partItem.Key) && (AllParts[partItem.Key].Prices.Count < countOfUsed)" );
                        return;
                    }
                }
            }

            CheckWheelAttachment:
            {
                // The rover needs at least one of the eight energy-type parts listed. If none is
                // used, an arrow points at the battery_base button and a one-second message
                // appears.
                if (  model.GetCountOfUsedPart( CoreDataShop.PartType.battery_base ) <= 0 && 
                      model.GetCountOfUsedPart( CoreDataShop.PartType.battery_accumulator ) <= 0 && 
                      model.GetCountOfUsedPart( CoreDataShop.PartType.battery_starterpack ) <= 0 &&
                      model.GetCountOfUsedPart( CoreDataShop.PartType.tank_bigfoot ) <= 0 && 
                      model.GetCountOfUsedPart( CoreDataShop.PartType.battery_halloween ) <= 0 && 
                      model.GetCountOfUsedPart( CoreDataShop.PartType.battery_carbon ) <= 0 &&
                      model.GetCountOfUsedPart( CoreDataShop.PartType.battery_snowmobile ) <= 0 && 
                      model.GetCountOfUsedPart( CoreDataShop.PartType.battery_spXmas ) <= 0
                 )
                {
                    view.SetArrowToPartButton( CoreDataShop.PartType.battery_base );

                    GameMode.Instance.ContructorMessageBooble.ShowBooble( TextPresets.Get(TextPresets.Need_attach_energy_module), 1.0f );

                    if ( SplashDevMenu.isLogDebugInfo )
                    {
                        Debug.Log( "GameModeNormal.TryRunGame (406c8f-3) : Need attach energy module)" );

                    }

                    return;
                }
            }

            // Counted only after every check passes. The level is saved before the state change
            // starts the race.
            CoreData.CurrentLevel.countOfTry ++;
            CoreData.CurrentLevel.totalRaceStarts ++;

            CoreDataSaver.SaveCurrentLevel();

            CoreData.gameState = CoreData.GameState.startGame;
        }

        public override void TryRestartGame ()
        {
            // The flight-time record is raised in memory only. It reaches storage only if the
            // mileage record below also improves and triggers the save.
            if (CoreData.CurrentLevel.flightTime > CoreData.CurrentLevel.recordFlightTime)
            {
                CoreData.CurrentLevel.recordFlightTime = CoreData.CurrentLevel.flightTime;
            }

            // Mileage is truncated before the comparison. For example, 123.9 becomes 123, which
            // beats a record of 120 and causes a save.
            int  mileage = (int) CoreData.CurrentLevel.mileage;

            if ( mileage > CoreData.CurrentLevel.recordMileage )
            {
                CoreData.CurrentLevel.recordMileage = mileage;

                CoreDataSaver.SaveCurrentLevel();
            }
        }

        public override void TryRestartFromCheckPoint ()
        {
            // A checkpoint restart skips all the construction checks that TryRunGame runs.
            CoreData.gameState = CoreData.GameState.startGame;
        }

        public override void StartGame ()
        {
            // Creates the timer that Finish reads. Restart and ToMainMenu delete it by the same
            // name.
            GlobalTimeCounter.AddStopwatch("LevelStopwatch");

            if ( Analytics.Instance != null ) 
            {
                Analytics.Instance.LogEventStartLevel( CoreData.CurrentLevel.levelID );
            }
        }

        public override void Restart ()
        {
            base.Restart();
            GlobalTimeCounter.DeleteStopwatch("LevelStopwatch");
        }

        public override void ToMainMenu ()
        {
            GlobalTimeCounter.DeleteStopwatch("LevelStopwatch");
        }

        public override void Finish ()
        {
            // Appends this run's elapsed time. SplashLevelEnded_Finish reads the last entry as the
            // run time.
            CoreData.CurrentLevel.RealTimePoint.Add( GlobalTimeCounter.GetTimeOfStopwatch("LevelStopwatch") );

            // missionWasComplete is set only in SplashLevelEnded_Finish. So this counter rises
            // only while the level has not been marked complete.
            if ( !CoreData.CurrentLevel.missionWasComplete )
            {
                CoreData.MainData.SeqLocationFinish ++;
            }

            CoreData.CurrentLevel.totalFinishLevelCount ++;
            // Adds the number of skull-frame boxes still active on the rover at the finish.
            CoreData.CurrentLevel.totalDeliveredSkullFrame += RoverImpact.GetCountOfActivePart( CoreDataShop.PartType.box_skul );

            // The default handler is an empty lambda, so this call has a target unless something
            // assigns null.
            FinishLevelAction( (Level.Level.LevelName) CoreData.CurrentLevel.levelID );

             if ( Analytics.Instance != null ) 
            {
                Analytics.Instance.LogEventFinishLevel(
                    CoreData.CurrentLevel.levelID,
                    CoreData.gameState,
                    CoreData.CurrentLevel.mileage,
                    CoreData.CurrentLevel.countOfRefuel > 0,
                    CoreData.CurrentLevel.totalCoinsCollected,
                    CoreData.CurrentLevel.totalFinishLevelCount
                );
            }
        }
        #endregion

        #region Level Ended

        /// <summary>
        /// Builds the failure splash. The header and hint come from the game state: pilot down and
        /// critical altitude share one hint list, and fuel empty uses another. Other states keep
        /// the default hint.
        /// </summary>
        public override UI.LevelEndedConfiguration SplashLevelEnded_Failure () 
        {
            UI.LevelEndedConfiguration config = new UI.LevelEndedConfiguration();

            CoreData.GameState gameState = CoreData.gameState;
            config.headerSprite = SplashLevelEnded.GameStateToHeaderType( gameState );          
            
            switch ( CoreData.gameState )
            {
                case CoreData.GameState.pilotDown:
                case CoreData.GameState.criticalAltitude:
                    {
                        config.hintText 
                            = TextPresets.HintForEndLevel_Pilotdown[ UnityEngine.Random.Range( 0, TextPresets.HintForEndLevel_Pilotdown.Count ) ];

                        int moneyVideoViewReward = CoreData.GetVideoViewBonus( CurrencyType.COINS );
                        // The button text has two lines: the localised free-coins label, then the
                        // coin reward followed by the coin suffix.
                        config.adButtonText = string.Format( "{0}\n{1}{2}" ,TextPresets.Get( TextPresets.GET_FREE_COINS ), moneyVideoViewReward, TextPresets.COINS );
                    }
                    break;
                case CoreData.GameState.fuelEmpty:
                    {
                        config.hintText 
                            = TextPresets.HintForEndLevel_Fuel[ UnityEngine.Random.Range( 0, TextPresets.HintForEndLevel_Fuel.Count ) ];

                        config.adButtonText = TextPresets.Get( TextPresets.REFUEL_THE_ROVER );
                    }
                    break;
            }

            // first session
            if ( CoreData.MainData.CountOfStartingGame <= 1 )
            {
                // In a player's first session (start count ≤ 1), a first-session hint replaces any
                // state-based hint.
                config.hintText 
                     = TextPresets.HintForEndLevel_FirstSession[ UnityEngine.Random.Range( 0, TextPresets.HintForEndLevel_FirstSession.Count ) ];
            }

            config.hintText = TextPresets.GetFormat( "^CFFE702FF{0}", new string[] { config.hintText } );

            config.coins = CoreData.CurrentLevel.Coin;
            config.distance = (int) CoreData.CurrentLevel.mileage;
            // XP is computed before the record is raised below. GetExperienceValueByLevel pays
            // only for distance beyond the current record, so raising the record first would give
            // 0.
            config.xp = GetExperienceValueByLevel();

            // The new distance record is kept in memory only. It is not saved here.
            if ( config.distance > CoreData.CurrentLevel.recordMileage )
            {
                config.isDistanceBest = true;
                CoreData.CurrentLevel.recordMileage = config.distance;
            }

            config.AdsForRefuelOrCoins( gameState, CoreData.GetVideoViewBonus( CurrencyType.COINS ) );

            LevelParam levelParam = CoreData.CurrentLevel;
            if ( Analytics.Instance != null ) 
            {
                Analytics.Instance.LogEventFinishLevel( levelParam.levelID, CoreData.gameState, 
                    levelParam.mileage, levelParam.countOfRefuel > 0, levelParam.totalCoinsCollected,
                    levelParam.totalFinishLevelCount );
            }

            // Called without the finish flag, so the board data is sent with wasFinish false and
            // time 0.
            NormalLevelEnd();
            return config;
        }

        public override bool SplashLevelEnd_WatchReplayBtn 
        { 
            get { return false; }
        }

        public override UI.LevelEndedConfiguration SplashLevelEnded_Finish() 
        {
            UI.LevelEndedConfiguration config = new UI.LevelEndedConfiguration();

            config.headerSprite = SplashLevelEnded.HeaderType.levelComplete;
            config.distance = (int) CoreData.CurrentLevel.mileage;
            config.xp = GetExperienceValueByLevel();
            config.deltaTime = 0;

            LevelParam levelParam = CoreData.CurrentLevel;
            // 1000 is the fallback bonus for levels that have no AllLevelsInfo entry.
            int bonusCoin = 1000;

            Level.Level.LevelName currentLevel = (Level.Level.LevelName) levelParam.levelID;
            // A repeat finish compares the last real time with the last record time, so
            // RecordTimePoint must not be empty. If the old record is ≤ 0.1 and the new time ≥
            // 0.1, the new times become the record. Otherwise deltaTime = new − old. For example,
            // old 42.0 and new 39.5 gives −2.5, and the faster run replaces the record.
            if ( levelParam.missionWasComplete )
            {
                double oldRecord = levelParam.RecordTimePoint [levelParam.RecordTimePoint.Count - 1];
                if (SplashDevMenu.isLogDebugInfo) {Debug.Log("GameMode.Configurate : oldRecordTime " + oldRecord);}
                
                config.time = levelParam.RealTimePoint [levelParam.RealTimePoint.Count - 1];
                if (SplashDevMenu.isLogDebugInfo) {Debug.Log("GameMode.Configurate : RealTime " + config.time);}
                
                if ( oldRecord <= 0.1f && config.time >= 0.1f )
                {
                    levelParam.RecordTimePoint = levelParam.RealTimePoint;
                }
                else
                {
                    config.deltaTime = config.time - oldRecord;
                }

                if (config.deltaTime < 0)
                {
                    CoreData.CurrentLevel.RecordTimePoint = CoreData.CurrentLevel.RealTimePoint;      
                }

                if ( CoreDataShop.AllLevelsInfo.ContainsKey( currentLevel ) )
                {
                    bonusCoin = CoreDataShop.AllLevelsInfo[ currentLevel ].AwardForComplete.Money;
                }
            }
            else
            {
                // First finish: the level is marked complete, the record times and distance are
                // set from this run, the first-completion hook fires, and the first-completion
                // award is used instead of the repeat award.
                levelParam.missionWasComplete = true;

                levelParam.RecordTimePoint = levelParam.RealTimePoint;
                if (SplashDevMenu.isLogDebugInfo) {Debug.Log("GameMode.Configurate : RecordTimePoint count " + levelParam.RecordTimePoint.Count);}
                levelParam.recordMileage = levelParam.maxLevelLenght;
                config.time = levelParam.RealTimePoint [levelParam.RealTimePoint.Count - 1];
                levelCompleteFirstTime( currentLevel );

                if ( CoreDataShop.AllLevelsInfo.ContainsKey(currentLevel) )
                {
                    bonusCoin = CoreDataShop.AllLevelsInfo[currentLevel].AwardForFirstComplete.Money;
                }
            }

            // Send GameCenter Score
            if ( levelParam.RecordTimePoint.Count > 0 )
            {
                // Sends the last entry of the record times to the leaderboard for this level.
                double time = levelParam.RecordTimePoint [ levelParam.RecordTimePoint.Count - 1 ];
                
                GameCenterSDK.SetBoardValue( time, (Level.Level.LevelName) levelParam.levelID );
            }

            // Coin bonus for skul frame
            int bonusForSkul = CoreDataShop.GetBonusForSkulFrame( levelParam.maxLevelLenght ) * 
                                            RoverImpact.GetCountOfActivePart( CoreDataShop.PartType.box_skul );

            // Skull bonus = the per-frame bonus for this level length × the number of active skull
            // boxes. It doubles when the active event targets level end, includes box_skul and is
            // of type DoubleCount. For example, 50 × 3 = 150 becomes 300.
            if ( GameEventsData.SomeGameEventIsActive ) 
            {
                GameEvent gameEvent = GameEventsData.ActiveGameEvent;
                if ( gameEvent.CurrentEventTarget == GameEvent.EventTarget.LevelEnd && gameEvent.HasPart(CoreDataShop.PartType.box_skul) )
                {
                    if ( gameEvent.CurrentEventType == GameEvent.EventType.DoubleCount )
                    {
                        bonusForSkul = bonusForSkul * 2;
                    }
                }
            }

            bonusCoin += bonusForSkul;

            // The hint shows the total bonus, base award plus skull bonus, followed by the coin
            // suffix.
            config.hintText = TextPresets.GetFormat( "^CFFE702FF{0} " + bonusCoin.ToString() + "^CFFFFFFFF" + TextPresets.COINS, new string[] {TextPresets.BONUS} );
            
            config.AdForCrystalOrCoins(CoreData.GetVideoViewBonus(CurrencyType.CRYSTALS), MobMediationManager.ADZones.winCrystals,
                       CoreData.GetVideoViewBonus(CurrencyType.COINS), MobMediationManager.ADZones.winCoins );

            // Coins are added before config.coins is read, so the splash total includes the bonus.
            levelParam.addCoin( bonusCoin );
            config.coins = CoreData.CurrentLevel.Coin;

            // Runs after missionWasComplete is set, so the finish time goes to the board.
            NormalLevelEnd( true );

            // Report to analitics
            if ( Analytics.Instance != null ) 
            {
                // Logs the bonus and the coin balance after it was added.
                Analytics.Instance.LogEventBalanceChange( CurrencyManager.REASON_OF_CHANGE.level_complete_coins,
                                                          bonusCoin, CurrencyManager.GetCurrency( CurrencyType.COINS ).BalanceItem );
            }

            return config;
        }

        public override void SplashPause_SpecialCloseReaction () 
        {
            // Updates the records the same way TryRestartGame does. The flight time is saved only
            // if mileage also sets a new record.
            if ( CoreData.CurrentLevel.flightTime > CoreData.CurrentLevel.recordFlightTime )
            {
                CoreData.CurrentLevel.recordFlightTime = CoreData.CurrentLevel.flightTime;
            }

            int mileage = (int) CoreData.CurrentLevel.mileage;
            if ( mileage > CoreData.CurrentLevel.recordMileage )
            {
                CoreData.CurrentLevel.recordMileage = mileage;
                CoreDataSaver.SaveCurrentLevel();
            }
        }

        public override void OnFinishFlag () 
        {
            // Saves the level data as soon as the finish flag is reached.
            CoreDataSaver.SaveCurrentLevel();
        }

        public override void OnGetCheckPoint () 
        {
        }

        public override void SplashLevelEnded_Click () 
        {
            // A finished run returns to the main menu. Any other end state restarts the level.
            if ( CoreData.gameState == CoreData.GameState.finish )
            {
                CoreData.gameState = CoreData.GameState.mainMenu;
                return;
            }

            // if isn't finish
            CoreData.gameState = CoreData.GameState.restart;

            return;
        }

        /// <summary>
        /// This method update score board, invok inside SplashEndLevel, SAVE and SEND DATA TO SERVER
        /// </summary>
        private void NormalLevelEnd (bool isFinish = false) 
        {
            // Mileage is truncated to whole units. A run of zero distance sends nothing to the
            // board.
            int lenght = (int)CoreData.CurrentLevel.mileage;

            if (lenght <= 0)
            {
                return;
            }

            double realTime = 0;
            bool wasFinish = false;

            // A time is sent only for a finish of a completed mission that has at least one
            // recorded run time. Otherwise time 0 is sent with wasFinish false.
            if ( CoreData.CurrentLevel.missionWasComplete && isFinish && CoreData.CurrentLevel.RealTimePoint.Count > 0 )
            {
                realTime = CoreData.CurrentLevel.RealTimePoint[ CoreData.CurrentLevel.RealTimePoint.Count-1 ];
                wasFinish = true;
            }

            // When Game Center is initialised and returns a non-empty user id, that name and id
            // are sent and the method returns. Otherwise it sends "No name" with the device's
            // unique identifier.
            if ( GameCenterManager.WasInit )
            {
                string userID = GameCenterManager.Instance.GetUserID();

                if ( userID.Length > 0 && !userID.Equals( String.Empty ) )
                {
                    SyncManager.SendPlanetBoardData( GameCenterManager.Instance.GetUserName(),
                                                     userID,
                                                     CoreData.CurrentLevel.levelID,
                                                     lenght,
                                                     wasFinish,
                                                     realTime,
                                                     CoreData.CarConstructor.GetRoveZoneString() );
                    return;
                }
            }

            SyncManager.SendPlanetBoardData( "No name",
                                             SystemInfo.deviceUniqueIdentifier,
                                             CoreData.CurrentLevel.levelID,
                                             lenght,
                                             wasFinish,
                                             realTime,
                                             CoreData.CarConstructor.GetRoveZoneString() );

            if ( SplashDevMenu.isLogDebugInfo ) 
            {
                Debug.Log( "GameModeNormal.NormalLevelEnd : GC not inited, results will send fake username and id" );
            }
        }

        /// <summary>
        /// Calculates the experience value based on current level state.
        /// </summary>
        /// <returns>The experience value by level.</returns>
        public override int GetExperienceValueByLevel () 
        {
            // XP is earned only before the first completion, and only for distance beyond the
            // current record. For example, record 300 and mileage 450 gives getExpByMeters(150). A
            // level with no AllLevelsInfo entry gives 0.
            int value = 0;
            Level.Level.LevelName currentLevel = (Level.Level.LevelName) CoreData.CurrentLevel.levelID;
            if ( CoreDataShop.AllLevelsInfo.ContainsKey( currentLevel ) )
            {
                int mileage = (int) CoreData.CurrentLevel.mileage;
                // we should check if it is first finish or not
                if (mileage > CoreData.CurrentLevel.recordMileage && !CoreData.CurrentLevel.missionWasComplete)
                {
                    value = CoreDataShop.AllLevelsInfo[currentLevel].getExpByMeters(Math.Abs(mileage - CoreData.CurrentLevel.recordMileage));
                }
            }
            return value;
        }

        public override void AddExperienceByLevel () 
        {
            // Only a positive value is added. The reason passed is the name of the planet enum
            // member.
            int value = GetExperienceValueByLevel();
            if (value > 0)
            {
                ExperienceManager.AddExperience(new ExperienceItem(value), ExperienceManager.REASON_OF_CHANGE.planet.ToString());
            }
        }

        #endregion
    }
}
