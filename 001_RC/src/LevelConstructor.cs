/*
 * Builds a side-scrolling track out of region prefabs and keeps only a window of them active
 * around the car. On Awake, the easy, medium and hard templates are numbered and pooled into
 * allRegions. A seeded sequence of template indices is then drawn per difficulty, and the first
 * StartPreloadedObjects slots are instantiated end to end. Each FixedUpdate reads the cabin's x
 * position and steps currentRegionIndex when the cabin leaves the current region's span; the
 * setter raises CurrentRegionIndexChanged, whose handler creates or reactivates nearby slots and
 * hides the rest. Slots past the drawn sequence get random hard templates.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using RC;
using RC.Level;
using UnityEngine;
using Random = System.Random;

public class LevelConstructor : MonoBehaviour
{
    #region Variables
    private const float DISTANCE_FOR_DESTRUCTION = 300f;
    private const float DISTANCE_FOR_CREATION = 150f;
    private List<PartOfLevel> allRegions = new List<PartOfLevel> ();

    /// <summary>
    /// Starts as a no-op lambda, so invoking it never hits a null delegate, even when no handler is
    /// subscribed.
    /// </summary>
    public Action CurrentRegionIndexChanged = () => { return; };

    /// <summary>
    /// Количество объектов из легкого уровня
    /// </summary>
    [SerializeField]
    public int CountOfEasyRegions = 3;

    /// <summary>
    /// Количество объектов из среднего уровня-сложности
    /// </summary>
    [SerializeField]
    public int CountOfMediumRegions = 3;

    /// <summary>
    /// Количество объектов из сложного уровноя
    /// </summary>
    [SerializeField]
    public int CountOfHardRegions = 3;

    /// <summary>
    /// Сколько объектов следует подгрузить из соседних регионов
    /// </summary>
    [SerializeField]
    public int PreloadedObjects = 2;

    /// <summary>
    /// Сколько создать обектов перед игрой
    /// </summary>
    [SerializeField]
    public int StartPreloadedObjects = 20;

    /// <summary>
    /// Both generators are seeded from this, so the same value gives the same order of regions,
    /// including the random hard tail, as long as slots are created in the same order.
    /// </summary>
    public static int seed = 1235;

    /// <summary>
    /// Текущий регион - район, на котором находится машина
    /// </summary>
    [SerializeField]
    private PartOfLevel currentRegion;

    /// <summary>
    /// rnd draws the first pick for every slot and the hard picks past the sequence; rnd2, seeded
    /// with seed*2, only redraws a pick that matched its predecessor.
    /// </summary>
    private Random rnd;
    private Random rnd2;

    [SerializeField]
    private PartOfLevel[] easyRegions;

    [SerializeField]
    private PartOfLevel[] mediumRegions;

    [SerializeField]
    private PartOfLevel[] hardRegions;

    [SerializeField]
    private PartOfLevel testingRegion;
    private int _currentRegionIndex;
    private float cockpitPosition;
    private int autoIncrementId;

    private int[] noiseValuesEasy;
    private int[] noiseValuesMedium;
    private int[] noiseValuesHard;

    /// <summary>
    /// Rightmost region placed so far; every new instance is butted against its right edge, so
    /// slots must be created in increasing order.
    /// </summary>
    private PartOfLevel lastRegion;
    /// <summary>
    /// Maps a track slot index to its region; slot 0 holds the template allRegions[0] itself and
    /// later slots hold instances. Entries are hidden, never removed.
    /// </summary>
    public Dictionary<int, PartOfLevel> usedRegions = new Dictionary<int, PartOfLevel>();
    /// <summary>
    /// One allRegions index per slot: CountOfEasyRegions easy picks, then medium, then hard, so
    /// with the defaults it has 9 entries.
    /// </summary>
    private List<int> noiseValues = new List<int>();
    #endregion

    #region Properties
    /// <summary>
    /// Every assignment, even of an unchanged value, raises CurrentRegionIndexChanged, so the
    /// active window is recomputed right after each step.
    /// </summary>
    private int currentRegionIndex
    {
        get => _currentRegionIndex;
        set
        {
            _currentRegionIndex = value;
            CurrentRegionIndexChanged ();
        }
    }
    #endregion

    #region UnityEvents
    private void Awake()
    {
        // Order matters: templates must be pooled before indices are drawn from them, and
        // lastRegion must be set before the first instance is placed next to it.
        lastRegion = currentRegion;
        loadData ();
        GenerateLevelPartList ();
        usedRegions.Add (0, allRegions[0]);

        // With the defaults, slots 1 to 8 come from the 9-entry sequence and slots 9 to 20 are
        // random hard regions.
        for (int i = 1; i <= StartPreloadedObjects; i++)
        {
            createPartOfLevel (i, true);
        }
    }

    private void Start()
    {
        // Fires once so the handler builds the initial window around slot 0; OnEnable has already
        // subscribed it.
        CurrentRegionIndexChanged.Invoke ();
    }

    private void OnEnable()
    {
        CurrentRegionIndexChanged += CurrentRegionIndexChangedAction;
    }

    private void OnDisable()
    {
        CurrentRegionIndexChanged -= CurrentRegionIndexChangedAction;
    }

    private void FixedUpdate()
    {
        // While the car is being built, the position is taken as x = 0, which keeps the current
        // region where it is.
        if ((CoreData.gameState == CoreData.GameState.carBuild) || (CoreData.gameState == CoreData.GameState.roverBuilderMenu))
        {
            cockpitPosition = 0;
        }
        else
        {
            cockpitPosition = CarBlackBox.cabinTransformPosition.x;
        }
        setCurrentRegion ();
    }
    #endregion

    #region Methods
    private void setCurrentRegion()
    {
        // A region spans its center plus or minus Length/2; e.g. a region at x = 100 with Length
        // 40 is left once the cabin passes x = 120.
        if (cockpitPosition > currentRegion.transform.position.x + currentRegion.Length / 2f)
        {
            // Past the last slot, a new region is appended instead of advancing.
            if (currentRegionIndex > usedRegions.Count - 1)
            {
                createPartOfLevel (currentRegionIndex, true);
            }
            else
            {
                currentRegion = usedRegions[currentRegionIndex + 1];
                currentRegionIndex++;
            }
        }
        else if (cockpitPosition < currentRegion.transform.position.x - currentRegion.Length / 2f)
        {
            // Slot 0 is the left end; the index never goes below it.
            if (currentRegionIndex > 0)
            {
                currentRegion = usedRegions[currentRegionIndex - 1];
                currentRegionIndex--;
            }
        }
    }

    /// <summary>
    /// Placement is new x = lastRegion x + lastRegion.Length/2 + new Length/2; e.g. last at 0 with
    /// Length 40 and a new Length of 60 gives 50, so the edges meet. A slot that already exists is
    /// only reactivated.
    /// </summary>
    private void createPartOfLevel(int i, bool createActivated = true)
    {
        if (i < 0) i = 0;

        if (i < usedRegions.Count)
        {
            if (!usedRegions.ContainsKey(i))
            {
                var instObject = Instantiate (allRegions[noiseValues[i]]);
                instObject.gameObject.SetActive (createActivated);
                instObject.transform.parent = allRegions[noiseValues[i]].transform.parent;
                instObject.transform.position = lastRegion.transform.position +
                    Vector3.right * lastRegion.Length / 2 + Vector3.right * instObject.Length / 2;

                lastRegion = instObject;
                usedRegions.Add (i, instObject);
            }
            else
            {
                var instObject = usedRegions[i];
                instObject.gameObject.SetActive (true);
            }
        }
        else if (i >= usedRegions.Count)
        {
            // Slots beyond the drawn sequence reuse a random entry of noiseValuesHard and are
            // parented alongside allRegions[0].
            if (i > noiseValues.Count - 1)
            {
                var instObject = Instantiate (allRegions[noiseValuesHard[
                            rnd.Next (0, noiseValuesHard.Length)]]);
                instObject.gameObject.SetActive (createActivated);
                instObject.transform.parent = allRegions[0].transform.parent;
                instObject.transform.position = lastRegion.transform.position +
                    Vector3.right * lastRegion.Length / 2 + Vector3.right * instObject.Length / 2;

                lastRegion = instObject;
                usedRegions.Add (i, instObject);

                if (RC.UI.SplashDevMenu.isLogDebugInfo) Debug.Log ("LevelConstructor.createPartOfLevel : Created new region for tourney level");
            }
            else
            {
                var instObject = Instantiate (allRegions[noiseValues[i]]);
                instObject.gameObject.SetActive (createActivated);
                instObject.transform.parent = allRegions[noiseValues[i]].transform.parent;
                instObject.transform.position = lastRegion.transform.position +
                    Vector3.right * lastRegion.Length / 2 + Vector3.right * instObject.Length / 2;

                lastRegion = instObject;
                usedRegions.Add (i, instObject);
            }
        }
    }

    /// <summary>
    /// Only hides the region; the instance stays in usedRegions so createPartOfLevel can reactivate
    /// it. Negative slots are ignored.
    /// </summary>
    private void destroyPartOfLevel(int i)
    {
        if (i < 0) return;
        usedRegions[i].gameObject.SetActive (false);
    }

    /// <summary>
    /// Easy picks start at 1, so template 0, which fills slot 0, is not drawn again. A pick equal
    /// to the one before is redrawn once with rnd2, and the redraw can still repeat it. For easy
    /// picks this check starts at the third entry, and rnd2.Next(2, E) - 1 gives a value in 1..E-2,
    /// where E is the number of easy templates.
    /// </summary>
    private void GenerateLevelPartList()
    {
        rnd = new Random (seed);
        rnd2 = new Random (seed * 2);
        noiseValuesEasy = new int[CountOfEasyRegions];
        for (int i = 0; i < noiseValuesEasy.Length; i++)
        {
            noiseValuesEasy[i] = rnd.Next (1, easyRegions.Length);
            if (i > 1)
            {
                if (noiseValuesEasy[i] == noiseValuesEasy[i - 1])
                {
                    noiseValuesEasy[i] = (rnd2.Next (2, easyRegions.Length)) - 1;
                }
            }
            noiseValues.Add (noiseValuesEasy[i]);
        }

        // Medium indices lie in [E, E+M) of allRegions because loadData stores the easy templates
        // first; hard ones follow in [E+M, E+M+H).
        noiseValuesMedium = new int[CountOfMediumRegions];
        for (int i = 0; i < noiseValuesMedium.Length; i++)
        {
            noiseValuesMedium[i] = rnd.Next (easyRegions.Length, easyRegions.Length + mediumRegions.Length);
            if (i > 0)
            {
                if (noiseValuesMedium[i] == noiseValuesMedium[i - 1])
                {
                    noiseValuesMedium[i] = rnd2.Next (easyRegions.Length,
                            easyRegions.Length + mediumRegions.Length);
                }
            }
            noiseValues.Add (noiseValuesMedium[i]);
        }

        noiseValuesHard = new int[CountOfHardRegions];
        for (int i = 0; i < noiseValuesHard.Length; i++)
        {
            noiseValuesHard[i] = rnd.Next (easyRegions.Length + mediumRegions.Length,
                                easyRegions.Length + mediumRegions.Length + hardRegions.Length);
            if (i > 0)
            {
                if (noiseValuesHard[i] == noiseValuesHard[i - 1])
                {
                    noiseValuesHard[i] = rnd2.Next (easyRegions.Length + mediumRegions.Length,
                            easyRegions.Length + mediumRegions.Length + hardRegions.Length);
                }
            }
            noiseValues.Add (noiseValuesHard[i]);
        }
    }

    /// <summary>
    /// Numbers the templates 0..N-1 in easy, medium, hard order and collects them into allRegions,
    /// so each difficulty is a contiguous index range. instO is the same component reference, so
    /// the Id is written onto the serialized template itself.
    /// </summary>
    private void loadData()
    {
        autoIncrementId = 0;

        foreach (PartOfLevel easyRegion in easyRegions)
        {
            var instO = easyRegion;
            instO.Id = autoIncrementId;
            autoIncrementId++;
            allRegions.Add (instO);
        }

        foreach (PartOfLevel mediumRegion in mediumRegions)
        {
            var instO = mediumRegion;
            instO.Id = autoIncrementId;
            autoIncrementId++;
            allRegions.Add (instO);
        }

        foreach (PartOfLevel hardRegion in hardRegions)
        {
            var instO = hardRegion;
            instO.Id = autoIncrementId;
            autoIncrementId++;
            allRegions.Add (instO);
        }
    }


    private void CurrentRegionIndexChangedAction()
    {
        if (RC.UI.SplashDevMenu.isLogDebugInfo)
        {
            Debug.Log ("LevelConstructor.CurrentRegionIndexChangedAction : Changed!");
        }

        // For example, with PreloadedObjects 2 and index 5, slots 4, 5 and 6 are created or
        // reactivated; 0 to 3 are hidden by the first hiding loop and 7 to the end by the second.
        // At index 0 the window starts at 0 instead of -1.
        if (currentRegionIndex > 0)
        {
            for (int i = currentRegionIndex - 1; i < currentRegionIndex + PreloadedObjects; i++)
            {
                createPartOfLevel (i);
            }
        }
        else
        {
            for (int i = currentRegionIndex; i < currentRegionIndex + PreloadedObjects; i++)
            {
                createPartOfLevel (i);
            }
        }

        for (int i = 0; i < currentRegionIndex - PreloadedObjects + 1; i++)
        {
            destroyPartOfLevel (i);
        }

        // Slots ahead of the window that were built earlier, e.g. during Awake's preload, stay
        // hidden here until the car gets near.
        for (int i = currentRegionIndex + PreloadedObjects; i < usedRegions.Count; i++)
        {
            destroyPartOfLevel (i);
        }
    }
    #endregion
}
