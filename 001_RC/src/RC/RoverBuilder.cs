/*
 * Builds the rover in the scene from the slots in roverDataModel. On game start it spawns a part
 * for each filled cell at a position taken from the build-area matrix and registers it in
 * roverImpact's grid. It then links parts by a recursive walk that starts at the cabin, and
 * disables placed parts the walk never reached. On checkpoint loading it destroys the current
 * parts and respawns only the cells flagged in RoverImpact.CheckPointsSavedcarPartsArray, shifted
 * by the checkpoint's rover start position. Reach state is kept on each Part as PartIndex, where 0
 * means not reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RC.CarElement;
using RC.DataItem;
using RC.UI;

namespace RC
{

    /// <summary>
    /// Строительство ровера включающее в себя сбор деталей по матрице и запуск висящих в игре соединителей частей.
    /// </summary>
    internal sealed class RoverBuilder : MonoBehaviour
    {
        /// <summary>
        /// Both events start as empty lambdas, so they can be invoked before anything subscribes;
        /// the null checks before invoking only matter if a subscriber assigns null.
        /// </summary>
        public static System.Action OnRoverIsBuilded = () => { };
        public static System.Action OnRoverIsBuilding = () => { };
        public static List<Part> CheckPointSavedRoverParts = new List<Part>();

        [SerializeField]
        private Transform carContainerTr;
        [SerializeField]
        private RoverImpact roverImpact;
        [SerializeField]
        private PartManager partManager;
        [SerializeField]
        private RoverDataModel roverDataModel;
        [SerializeField]
        private BuildAreaUIView buildAreaUIView;

        [SerializeField]
        public float JointStiffness = 40f;

        /// <summary>
        /// Grid of world positions indexed [row, column], sized to match constrZoneHeight by
        /// constrZoneWidth; the checkpoint path reuses whatever the last normal build stored here.
        /// </summary>
        private Vector3[,] matrixOfPartPositions = new Vector3[5, 10];
        /// <summary>
        /// Row and column of the cabin's left cell; the cabin also occupies the cell at column
        /// cabinPositionJ + 1.
        /// </summary>
        private int cabinPositionI;
        private int cabinPositionJ;
        private int constrZoneHeight;
        private int constrZoneWidth;

        private static RoverBuilder instanceCache;
        public static RoverBuilder Instance
        {
            get { return instanceCache; }
        }


        void Awake()
        {
            // These bounds drive every grid loop and neighbor check, so they must stay equal to
            // the 5 by 10 matrix and to roverImpact's grid.
            constrZoneHeight = 5;
            constrZoneWidth = 10;

            // Only the first RoverBuilder to wake becomes Instance; later ones keep running but
            // are not reachable through it.
            if (instanceCache == null)
            {
                instanceCache = gameObject.GetComponent<RoverBuilder>();
            }
        }

        void OnEnable()
        {
            // Handlers are added here and removed in OnDisable, so disabling and re-enabling the
            // object does not register them twice.
            GameController.GameIsRunning += buildCar;
            CheckpointLevelEnd.OnCheckpointStartLoading += CheckPointLoadParts;
        }

        void OnDisable()
        {
            GameController.GameIsRunning -= buildCar;
            CheckpointLevelEnd.OnCheckpointStartLoading -= CheckPointLoadParts;
        }

        void buildCar()
        {
            startCarBuilder();
        }

        void buildCarFromCheckpoint()
        {
            startCarBuilderFromCheckPoint();
        }

        public void CheckPointLoadParts(CheckPoint checkPoint)
        {
            // Rebuilds first, then counts the attempt on the static LastTakenCheckpoint rather
            // than on the checkPoint argument.
            buildCarFromCheckpoint();
            CheckPoint.LastTakenCheckpoint.countOfTry++;
        }

        private void startCarBuilder()
        {
            // Clears RoverImpact's static part state before any new part is registered.
            RoverImpact.ClearRoverParts();

            // The position matrix is taken fresh from the build area UI on each normal build.
            matrixOfPartPositions = buildAreaUIView.GetMatrixOfPartPositions();

            ganarateCarComponents();

            // Runs after every part is spawned and registered but before any connection is made,
            // so listeners see unconnected parts.
            if (OnRoverIsBuilding != null)
                OnRoverIsBuilding();

            startConnectingRoverParts();

            // Must follow the connection walk, because it reads the PartIndex values that the walk
            // sets.
            turnOffNotConnectedComponent();

            if (OnRoverIsBuilded != null)
                OnRoverIsBuilded();

            // Started by name, so the string must match the coroutine method's name.
            StartCoroutine("tutorialSplashShow");
        }

        private void startCarBuilderFromCheckPoint()
        {
            RoverImpact.ClearRoverParts();

            // The nested generation step sets the scale to 0 and back to 1 again, so by the time
            // parts are connected the scale is already 1.
            CoreDataOptions.GameTimeScale = 0;

            ganarateCarComponentsFromCheckpoint();

            if (OnRoverIsBuilding != null)
                OnRoverIsBuilding();

            startConnectingRoverParts();
            if (OnRoverIsBuilded != null)
                OnRoverIsBuilded();

            // Runs after OnRoverIsBuilded. Unlike the normal build, this path does not disable
            // parts that are unreachable from the cabin.
            DestroyBrokenPartsOnScene();

            CoreData.gameState = CoreData.GameState.returnToGame;
            CoreDataOptions.GameTimeScale = 1;
        }

        private IEnumerator tutorialSplashShow()
        {
            // Waits one fixed step so the splash checks run after physics has processed the
            // freshly built rover.
            yield return new WaitForFixedUpdate();

            // The third tutorial splash is registered only when the total race count is exactly 1.
            if (CoreData.MainData.TotalRaceCount == 1)
            {
                SplashController.Instance.RegisterOpenedSplash(SplashController.SplashNames.SplashTutorial_3);
            }

            // The turbine count is read after unreached parts were removed from the active counts.
            // The PlayerPrefs key makes the boost splash appear only once per stored profile.
            if (RoverImpact.GetCountOfActivePart(CoreDataShop.PartType.turbine) > 0 && !PlayerPrefs.HasKey("IsTutorialSplashBoost"))
            {
                yield return new WaitForSeconds(0.1f);
                SplashController.Instance.RegisterOpenedSplash(SplashController.SplashNames.SplashTutorial_4);
                PlayerPrefs.SetInt("IsTutorialSplashBoost", 1);
            }

            yield return null;
        }

        #region Variant builder with checkpoint

        private void ganarateCarComponents()
        {
            buildRoverCabin();

            for (int i = 0; i < constrZoneHeight; i++)
            {
                for (int j = 0; j < constrZoneWidth; j++)
                {
                    PartSlot partSlot = roverDataModel.GetPartSlot(i, j);
                    // Locked and None cells hold nothing. The cabin is skipped because
                    // buildRoverCabin has already placed it.
                    if (partSlot == null ||
                        partSlot.CurrentPartType == CoreDataShop.PartType.Locked ||
                        partSlot.CurrentPartType == CoreDataShop.PartType.None ||
                        partSlot.CurrentPartType == CoreDataShop.PartType.cabin)
                        continue;

                    Part part = instantiatePart(partSlot);
                    if (part != null)
                    {
                        // Id packs the cell as row*10 + column, for example row 2, column 3 gives
                        // 23. It stays unique only while columns are below 10.
                        part.Id = i * 10 + j;
                        roverImpact.AddRoverPart(i, j, part);
                    }
                    else
                    {
                        Debug.LogWarning("RoverBuilder.ganarateCarComponents : part " + partSlot.CurrentPartType + " not created");
                    }
                }
            }
        }

        private void ganarateCarComponentsFromCheckpoint()
        {
            for (int i = 0; i < constrZoneHeight; i++)
            {
                for (int j = 0; j < constrZoneWidth; j++)
                {
                    // Destroys every part left from the previous run. The cabin sits in two cells,
                    // so its object is reached twice.
                    if (roverImpact.carPartsArray[i, j] != null)
                    {
                        Destroy(roverImpact.carPartsArray[i, j].gameObject);
                    }
                }
            }
            CoreDataOptions.GameTimeScale = 0;


            buildRoverCabin(CheckPoint.LastTakenCheckpoint);

            for (int i = 0; i < constrZoneHeight; i++)
            {
                for (int j = 0; j < constrZoneWidth; j++)
                {
                    PartSlot partSlot = roverDataModel.GetPartSlot(i, j);
                    if (partSlot == null ||
                        partSlot.CurrentPartType == CoreDataShop.PartType.Locked ||
                        partSlot.CurrentPartType == CoreDataShop.PartType.None ||
                        partSlot.CurrentPartType == CoreDataShop.PartType.cabin)
                        continue;

                    // Only cells flagged in the saved array are respawned, so parts missing at
                    // checkpoint time stay missing. The cabin is rebuilt regardless.
                    if (RoverImpact.CheckPointsSavedcarPartsArray[i, j])
                    {
                        Part part = instantiatePart(partSlot, CheckPoint.LastTakenCheckpoint);
                        if (part != null)
                        {
                            part.Id = i * 10 + j;
                            roverImpact.AddRoverPart(i, j, part);
                        }
                        else
                        {
                            Debug.LogWarning("RoverBuilder.ganarateCarComponentsFromCheckpoint : part " + partSlot.CurrentPartType + " not created");
                        }
                    }
                }
            }
            CoreDataOptions.GameTimeScale = 1;
        }

        /// <summary>
        /// Так как мы не сохраняем состояние кабины, здесь мы ищет обьекты с тэгом Broken
        /// и деактивируем их.
        /// </summary>
        private void DestroyBrokenPartsOnScene()
        {
            // Deactivates every active object tagged as broken, because saved state cannot restore
            // them.
            GameObject[] gos = GameObject.FindGameObjectsWithTag(TagPresets.BrokenObject);
            foreach (GameObject go in gos)
            {
                if (go.activeSelf)
                {
                    go.gameObject.SetActive(false);
                }
            }
            gos = GameObject.FindGameObjectsWithTag(TagPresets.Cabin);
            foreach (var go in gos)
            {
                // Only active cabin-tagged objects on layer 13 are deactivated; other cabin-tagged
                // objects stay.
                if (go.activeSelf && go.layer == 13)
                {
                    go.gameObject.SetActive(false);
                }
            }
        }

        #endregion
        /// <summary>
        /// Создает кабину и добавляет ее в обе ячейки кабины (j и j+1).
        /// </summary>
        private void buildRoverCabin()
        {
            // GetCabinPosition supplies the row in x and the column in y; both are truncated by
            // the int cast.
            cabinPositionI = (int)roverDataModel.GetCabinPosition().x;
            cabinPositionJ = (int)roverDataModel.GetCabinPosition().y;

            Part cabin = instantiatePart(roverDataModel.GetCabinSlot());
            if (cabin != null)
            {
                cabin.Id = cabinPositionI * 10 + cabinPositionJ;
                // The same cabin object is registered in both of its cells, so a neighbor of
                // either cell finds it. Its Id comes from the left cell.
                roverImpact.AddRoverPart(cabinPositionI, cabinPositionJ, cabin);
                roverImpact.AddRoverPart(cabinPositionI, cabinPositionJ + 1, cabin);
            }
            else
            {
                Debug.LogWarning("RoverBuilder.buildRoverCabin : Cabin not created");
            }
        }

        private void buildRoverCabin(CheckPoint checkPoint)
        {
            cabinPositionI = (int)roverDataModel.GetCabinPosition().x;
            cabinPositionJ = (int)roverDataModel.GetCabinPosition().y;

            Part cabin = instantiatePart(roverDataModel.GetCabinSlot(), checkPoint);
            if (cabin != null)
            {
                cabin.Id = cabinPositionI * 10 + cabinPositionJ;
                roverImpact.AddRoverPart(cabinPositionI, cabinPositionJ, cabin);
                roverImpact.AddRoverPart(cabinPositionI, cabinPositionJ + 1, cabin);
            }
            else
            {
                Debug.LogWarning("RoverBuilder.buildRoverCabin : Cabin not created");
            }
        }

        /// <summary>
        /// Проверяет есть ли указаный тип создоваемой детали в префабах. Если деталь указана, то она создается
        /// в сцене и к ней присваивается компонень конекторов и ее типа.
        /// </summary>
        private Part instantiatePart(PartSlot partSlot)
        {
            Part partPref = partManager.GetPartPref(partSlot.CurrentPartType);

            if (partPref == null)
            {
                Debug.LogWarning("RoverBuilder.instantiatePart : Part " +
                    partSlot.CurrentPartType + " not found in part prefabs.");
                return null;
            }

            //Создает обьект с префаба
            GameObject partGO = Instantiate(partPref.gameObject);

            //Матрицы позиций детали.
            Vector3 partPosition = matrixOfPartPositions[partSlot.PosI, partSlot.PosJ];
            // The cabin gets a fixed offset of (0.64, 0.65, 0) from the position of its left cell.
            if (partSlot.CurrentPartType == CoreDataShop.PartType.cabin)
            {
                partPosition += new Vector3(0.64f, 0.65f, 0);
            }
            //Element part script
            Part carPart = partGO.GetComponent<Part>();

            // Hands the position, the slot's rotation, the parent container and the prefab's own
            // type to the part's properties.
            carPart.Properties.SetProperty(partPosition, partSlot.GetRotatePosition, carContainerTr, carPart.Info.Type);

            carPart.Properties.SpecialPhysics.PartIsEnable = true;

            return carPart;
        }

        private Part instantiatePart(PartSlot partSlot, CheckPoint checkPoint)
        {
            Part partPref = partManager.GetPartPref(partSlot.CurrentPartType);

            if (partPref == null)
            {
                Debug.LogWarning("RoverBuilder.instantiatePart : Part " +
                    partSlot.CurrentPartType + " not found in part prefabs.");
                return null;
            }

            //Создает обьект с префаба
            GameObject partGO = Instantiate(partPref.gameObject);

            //Матрицы позиций детали.
            Vector3 partPosition = matrixOfPartPositions[partSlot.PosI, partSlot.PosJ] + CheckPoint.LastTakenCheckpoint.RoverStartPosition();
            if (partSlot.CurrentPartType == CoreDataShop.PartType.cabin)
            {
                partPosition += new Vector3(0.64f, 0.65f, 0);
            }

            //Element part script
            Part carPart = partGO.GetComponent<Part>();

            carPart.Properties.SetProperty(partPosition, partSlot.GetRotatePosition, carContainerTr, carPart.Info.Type);


            carPart.Properties.SpecialPhysics.PartIsEnable = true;


            return carPart;
        }

        /// <summary>
        /// Запускает рекурсию подключения детали, начиная с кабины.
        /// </summary>
        private void startConnectingRoverParts()
        {
            //Запускает рекурсию подключения компонентов
            connectingRoverParts(cabinPositionI, cabinPositionJ, 1);

        }

        /// <summary>
        /// Если деталь уже была собрана, прерывает рекурсию (кроме деталей, подключаемых к кабине).
        /// Если деталь не кабина, то проверяет соседствующие детали и соединяет их, если они могут быть соединены.
        /// </summary>
        private void connectingRoverParts(int i, int j, int index, bool nearCabin = false)
        {
            // Returns on an empty cell. It also returns on a part that is already reached, unless
            // the call comes from the cabin.
            Part roverPart = roverImpact.GetRoverPart(i, j);

            // When nearCabin is true, a part reached earlier through a longer chain is re-indexed.
            // For example, a part first reached with index 4 gets index 2 and is walked again from
            // there.
            if (roverPart == null || (roverPart.PartIndex != 0 && !nearCabin))
                return;

            // PartIndex records the distance from the cabin in steps. The cabin gets 1, its direct
            // neighbors 2, and their neighbors 3.
            roverPart.PartIndex = index;

            //Индекс представляет из себя вес детали. При каждом проходе по рекурсии он увеличивается.
            index++;

            // The cabin spans two cells, so it checks four neighbors: the cell left of J, the
            // cells below J and below J+1 (row I-1), and the cell right of J+1.
            if (roverPart.Info.Type == CoreDataShop.PartType.cabin)
            {
                // Each check keeps the neighbor cell inside the grid before any lookup.
                if (cabinPositionJ - 1 >= 0)
                    connectingParts(cabinPositionI, cabinPositionJ - 1, index, PartProperties.PartConnectorSide.Left, ref roverPart);
                if (cabinPositionI - 1 >= 0)
                    connectingParts(cabinPositionI - 1, cabinPositionJ, index, PartProperties.PartConnectorSide.Bottom, ref roverPart);
                if (cabinPositionI - 1 >= 0)
                    connectingParts(cabinPositionI - 1, cabinPositionJ + 1, index, PartProperties.PartConnectorSide.Bottom, ref roverPart);
                if (cabinPositionJ + 2 < constrZoneWidth)
                    connectingParts(cabinPositionI, cabinPositionJ + 2, index, PartProperties.PartConnectorSide.Right, ref roverPart);
            }
            else
            {
                // The three arrays pair by index: (row+1) is Top, (row-1) is Bottom, (column+1) is
                // Right and (column-1) is Left. Higher rows therefore count as above.
                int[] iArray = new int[] { 1, -1, 0, 0 };
                int[] jArray = new int[] { 0, 0, 1, -1 };
                PartProperties.PartConnectorSide[] sideArray = new PartProperties.
                    PartConnectorSide[] { PartProperties.PartConnectorSide.Top,
                    PartProperties.PartConnectorSide.Bottom, PartProperties.PartConnectorSide.
                    Right, PartProperties.PartConnectorSide.Left };

                for (int n = 0; n < iArray.Length; n++)
                {
                    int m = i + iArray[n];
                    int k = j + jArray[n];
                    // Neighbors outside the 5 by 10 grid are skipped.
                    if (m < constrZoneHeight && m >= 0 && k < constrZoneWidth && k >= 0)
                    {
                        connectingParts(m, k, index, sideArray[n], ref roverPart);
                    }
                }
            }
        }

        /// <summary>
        /// Проверка, может ли текущая деталь быть соединена с деталью через определенный ковнектор.
        /// Если да, то соединяет.
        /// </summary>
        private void connectingParts(int i, int j, int index, PartProperties.PartConnectorSide side,
            ref Part roverPart)
        {
            // The neighbor may be the cabin itself. The cabin already has PartIndex 1, so the
            // recursion stops there after any connection.
            Part currentPart = roverImpact.GetRoverPart(i, j);

            if (currentPart == null)
                return;

            // The recursion spreads only through connections that the connector accepts on this
            // side. A part that is adjacent but refused stays unreached unless another path
            // reaches it.
            if (roverPart.Connector.CanConnectParts(roverPart, currentPart, side))
            {
                // ConnectPart runs before connectingRoverParts checks whether the neighbor is
                // already reached, so it is also called for neighbors the walk has already
                // visited.
                roverPart.Connector.ConnectPart(roverPart, currentPart);

                if (roverPart.Info.Type == CoreDataShop.PartType.cabin)
                {
                    // A neighbor of the cabin is walked with nearCabin set, which makes it take
                    // the shortest index and re-walk its own neighbors.
                    connectingRoverParts(i, j, index, true);
                }
                else
                {
                    connectingRoverParts(i, j, index);
                }
            }
        }


        /// <summary>
        /// Сборщик не связанных деталей для их отключения.
        /// </summary>
        private void turnOffNotConnectedComponent()
        {
            // Runs after the walk. Any registered part still at PartIndex 0 cannot be reached from
            // the cabin.
            for (int i = 0; i < constrZoneHeight; i++)
            {
                for (int j = 0; j < constrZoneWidth; j++)
                {

                    if (roverImpact.GetRoverPart(i, j) != null && roverImpact.GetRoverPart(i, j).PartIndex == 0)
                    {
                        // The unreached part has its physics disabled and its type is removed from
                        // the active-part counts, which the turbine check in tutorialSplashShow
                        // then reads.
                        roverImpact.GetRoverPart(i, j).Properties.SpecialPhysics.PartIsEnable = false;
                        RoverImpact.DeleteActivePart(roverImpact.GetRoverPart(i, j).Info.Type);
                    }

                }
            }
        }

    }
}
