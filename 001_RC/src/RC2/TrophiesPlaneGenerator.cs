/*
 * Generates one TrophyPlane per shop trophy through the PlaneGenerator base.
 * preGenerationInitialize collects trophy ids ordered by Position and sets the plane counts, and
 * setContentOfPlane maps each plane index to a trophy through that list. postGenerationInitialize
 * hooks the page events and activates only the planes in the scroll manager's visible range.
 * Entering the page reveals those planes one at a time, and leaving calls OnExit on each of them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RC;
using RC.DataItem;

namespace RC2
{
public class TrophiesPlaneGenerator : PlaneGenerator<TrophyPlane>
{
    #region INSPECTOR

    [Header ("TrophyPlaneGenerator")]
    [SerializeField] private Page page;
    [SerializeField] private float startPauseTime;
    [SerializeField] private float intervalTime;

    #endregion

    public static TrophiesPlaneGenerator Instance {
        get { return RC2Utill.GetInstance(ref _instance); }
    }

    private List<int> trophiesId = new List<int>();
    /// <summary>
    /// Static, so the scroll position outlives this instance; the lambda given to
    /// saveScrollPosition writes it back.
    /// </summary>
    private static float oldScollPosition;

    protected override void preGenerationInitialize()
    {
        _instance = this;

        // Sorting by Position makes plane index i show the i-th trophy in that order, for both the
        // plane count and setContentOfPlane.
        foreach (KeyValuePair<int, TrophyData> el in CoreDataShop.AllTrophies.OrderBy((key) => key.Value.Position))
        {
            trophiesId.Add(el.Key);
        }

        numberOfPlanes = trophiesId.Count;
        numberOfDotPage = trophiesId.Count;
        calculateMaximumVisibleArea();

        saveScrollPosition(oldScollPosition, (x) => oldScollPosition = x);
    }

    protected override void postGenerationInitialize()
    {
        page.OnComeInStart = comeInThisPage;
        page.OnGoOutStart = Close;

        for (int i = 0; i < planes.Count; i++)
        {
            planes[i].gameObject.SetActive(false);
        }
        // Only planes from LeftVisiblePlane to RightVisiblePlane inclusive are shown; all others
        // stay inactive.
        for (int i = scrollManager.LeftVisiblePlane; i <= scrollManager.RightVisiblePlane; i++)
        {
            planes[i].gameObject.SetActive(true);
        }
    }

    protected override void setContentOfPlane(TrophyPlane plane, int index)
    {
        // The trophy's state is checked before its name and content are read into the plane.
        CoreDataShop.AllTrophies[trophiesId[index]].CheckState();
        plane.name = CoreDataShop.AllTrophies[trophiesId[index]].Name;
        plane.SetContent(CoreDataShop.AllTrophies[trophiesId[index]]);
    }

    /// <summary>
    /// Hides the visible planes, waits startPauseTime, then shows them left to right with
    /// intervalTime between. With three planes, a 0.5 pause and a 0.2 interval, they enter at 0.5,
    /// 0.7 and 0.9 seconds.
    /// </summary>
    private IEnumerator open()
    {
        for (int i = scrollManager.LeftVisiblePlane; i <= scrollManager.RightVisiblePlane; i++)
        {
            planes[i].gameObject.SetActive(false);
        }
        yield return new WaitForSeconds(startPauseTime);
        for (int i = scrollManager.LeftVisiblePlane; i <= scrollManager.RightVisiblePlane; i++)
        {
            planes[i].gameObject.SetActive(true);
            planes[i].OnEnter();
            yield return new WaitForSeconds(intervalTime);
        }
        
    }

    public void Open()
    {
        StartCoroutine(open());
    }

    public void Close()
    {
        // Runs when the page starts going out and plays the exit on every plane in the current
        // visible range.
        for (int i = scrollManager.LeftVisiblePlane; i <= scrollManager.RightVisiblePlane; i++)
        {
            planes[i].OnExit();
        }
    }

    private void comeInThisPage()
    {
        BarController.Show(this);
        KTplayButtonController.Show(this);
        Open();
    }

    private static TrophiesPlaneGenerator _instance = null;
}
}
