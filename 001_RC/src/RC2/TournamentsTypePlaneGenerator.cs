/*
 * Wires a page's enter and leave events to one plane: entering hides the bar controller's object,
 * shows the KTplay button and calls the plane's OnEnter, and leaving calls OnExit.
 */
using UnityEngine;
using RC;

namespace RC2
{
public class TournamentsTypePlaneGenerator : MonoBehaviour {

    #region INSPECTOR

    [SerializeField]
    private Page page;
    [SerializeField]
    private RC.UI.BasePlane plane;

    #endregion

    #region UNITY

    private void Start()
    {


        page.OnComeInStart = onComeInStart;
        page.OnGoOutStart = onGoOutStart;
        gameObject.SetActive(false);

    }

    #endregion

    #region PLANE

    private void onComeInStart()
    {
        BarController.Instance.gameObject.SetActive(false);
        KTplayButtonController.Show(this);
        plane.OnEnter();
    }

    private void onGoOutStart()
    {
        plane.OnExit();
    }

    #endregion
}
}
