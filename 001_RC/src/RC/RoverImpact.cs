using System.Collections.Generic;
using RC.CarElement;
using UnityEngine;

namespace RC
{
    /// <summary>
    /// The parts of the rover in the race: the grid of placed parts (5 rows, 10 columns; the
    /// cabin fills two cells), the count of working parts by type, the boosts of buff parts and
    /// the copy of both kept at the last checkpoint reached.
    /// </summary>
    public class RoverImpact : MonoBehaviour
    {
        private const int ROWS = 5;
        private const int COLUMNS = 10;

        /// <summary>The parts placed on the grid, by cell.</summary>
        public Part[,] carPartsArray = new Part[ROWS, COLUMNS];

        /// <summary>Working parts by type.</summary>
        public static Dictionary<CoreDataShop.PartType, int> countOfActivePart = new Dictionary<CoreDataShop.PartType, int>();
        /// <summary>countOfActivePart as it was at the last checkpoint reached.</summary>
        public static Dictionary<CoreDataShop.PartType, int> checkPointSavedcountOfActivePart = new Dictionary<CoreDataShop.PartType, int>();
        /// <summary>The cells whose part was still working at the last checkpoint reached.</summary>
        public static bool[,] CheckPointsSavedcarPartsArray = new bool[ROWS, COLUMNS];

        private static readonly List<Part> allRoverParts = new List<Part>();

        /// <summary>Every part of the rover, each once.</summary>
        public static IEnumerable<Part> AllRoverParts
        {
            get
            {
                return allRoverParts;
            }
        }

        void OnEnable()
        {
            CheckPoint.OnCheckpointCompleted += saveCheckPointState;
        }

        void OnDisable()
        {
            CheckPoint.OnCheckpointCompleted -= saveCheckPointState;
        }

        /// <summary>Forgets the parts and their counts before a rover is built.</summary>
        public static void ClearRoverParts()
        {
            allRoverParts.Clear();
            countOfActivePart.Clear();
        }

        public static int GetCountOfActivePart( CoreDataShop.PartType partType )
        {
            int count;
            return countOfActivePart.TryGetValue( partType, out count ) ? count : 0;
        }

        /// <summary>One working part of the type less (it was switched off).</summary>
        public static void DeleteActivePart( CoreDataShop.PartType partType )
        {
            int count = GetCountOfActivePart( partType );
            if ( count > 0 )
                countOfActivePart[ partType ] = count - 1;
        }

        /// <summary>
        /// Applies a buff part's effect (a percentage) to every part of the rover whose category
        /// the buff lists. Each buff part boosts once.
        /// </summary>
        public static void Boost( PartSPrBuff buff )
        {
            if ( buff == null || buff.WasCalculate )
                return;

            buff.WasCalculate = true;
            List<CoreDataShop.PartCategory> categories = buff.Properties.PartCategories;
            foreach ( Part part in allRoverParts )
            {
                if ( part == null || part.Properties == null || part.Properties.SpecialProperties == null )
                    continue;

                DataItem.PartData partData;
                if ( CoreDataShop.AllParts.TryGetValue( part.Info.Type, out partData ) && categories.Contains( partData.Category ) )
                {
                    part.Properties.SpecialProperties.BuffForSpecialProperties( buff.Properties.BuffEffect );
                }
            }
        }

        /// <summary>
        /// Places a part in a cell. A part is counted once, even when it fills two cells; it stops
        /// counting when it is destroyed while connected to the rover.
        /// </summary>
        public void AddRoverPart( int i, int j, Part part )
        {
            carPartsArray[ i, j ] = part;
            if ( part == null || allRoverParts.Contains( part ) )
                return;

            allRoverParts.Add( part );
            countOfActivePart[ part.Info.Type ] = GetCountOfActivePart( part.Info.Type ) + 1;

            System.Action<Part.DestroyReason> onDestroy = null;
            onDestroy = ( Part.DestroyReason reason ) =>
            {
                part.OnPartDestroy -= onDestroy;
                // Parts left unconnected (PartIndex 0) were already taken off the count when
                // they were switched off.
                if ( part.PartIndex != 0 && allRoverParts.Contains( part ) )
                    DeleteActivePart( part.Info.Type );
            };
            part.OnPartDestroy += onDestroy;
        }

        public Part GetRoverPart( int i, int j )
        {
            return carPartsArray[ i, j ];
        }

        /// <summary>
        /// The checkpoint reached becomes the last taken one and keeps the run as it is there:
        /// what continuing from it (CheckpointLevelEnd.ResetAllParams) gives back to the level,
        /// and the parts still working.
        /// </summary>
        private void saveCheckPointState( CheckPoint checkPoint )
        {
            CheckPoint.LastTakenCheckpoint = checkPoint;
            Level.LevelParam level = CoreData.CurrentLevel;
            CheckpointSettings settings = checkPoint.checkpointSettings;
            settings.energy = level.energy;
            settings.energyLimit = level.energyLimit;
            settings.energyRealLimit = level.energyRealLimit;
            settings.turboIsActivated = level.turboIsActivated;
            settings.anyPartWasBroken = level.anyPartWasBroken;
            settings.cabinRoofIsAlive = RoofJoint.EnableRoofJoint;
            settings.mileage = level.mileage;
            settings.progress = level.progress;
            settings.totalDistanceTravelled = level.totalDistanceTravelled;
            settings.lastTimePointIndex = level.RealTimePoint.Count;

            for ( int i = 0; i < ROWS; i++ )
            {
                for ( int j = 0; j < COLUMNS; j++ )
                {
                    Part part = carPartsArray[ i, j ];
                    CheckPointsSavedcarPartsArray[ i, j ] = part != null &&
                                                            part.Properties != null &&
                                                            part.Properties.SpecialPhysics != null &&
                                                            part.Properties.SpecialPhysics.PartIsEnable;
                }
            }
            checkPointSavedcountOfActivePart = new Dictionary<CoreDataShop.PartType, int>( countOfActivePart );
        }
    }
}
