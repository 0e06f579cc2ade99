using System;
using RC.UI;
using UnityEngine;

namespace RC2
{
    /// <summary>
    /// Builds a scrollable row of planes from planePref the first time it is enabled: the subclass
    /// sets numberOfPlanes and the other settings in preGenerationInitialize, the pool and its
    /// ScrollManager are made, each plane is placed and filled with setContentOfPlane, then
    /// postGenerationInitialize runs. Setting numberOfPlanes later resizes the pool; new planes
    /// are placed and filled the same way.
    /// </summary>
    public abstract class PlaneGenerator<T> : MonoBehaviour where T : BasePlane
    {
        [Header("PlaneGenerator")]
        [SerializeField]
        private tk2dUIScrollableArea scroll;

        /// <summary>
        /// Item that takes the finger on the scroll area; the one on the scroll area when not set.
        /// </summary>
        [SerializeField]
        private tk2dUIItem scrollUIItem;

        [SerializeField]
        protected T planePref;

        /// <summary>
        /// Offset of the content from the screen edge.
        /// </summary>
        [SerializeField]
        protected Transform contentOffset;

        [SerializeField]
        protected float sensitivity;

        [SerializeField]
        protected bool snapping = true;

        [SerializeField]
        protected bool enterAndExitAnimation = true;

        /// <summary>
        /// Planes beyond each edge of the view that still count as visible.
        /// </summary>
        [SerializeField]
        private float enterAndExitLines;

        protected ScrollManager<T> scrollManager;

        protected Pool<T> planes;

        /// <summary>
        /// Length of the scroll view; 0 or less makes it one plane long.
        /// </summary>
        protected float visibleAreaLength;

        /// <summary>
        /// Number of page dots wanted for the row.
        /// </summary>
        protected int numberOfDotPage;

        protected bool preGenerationComplate;
        protected bool postGenerationComplate;

        private int numberOfPlanesCache;
        private int filledPlanes;
        private float savedScrollPosition;
        private Action<float> savedScrollSetter;

        protected int numberOfPlanes
        {
            get
            {
                return numberOfPlanesCache;
            }
            set
            {
                numberOfPlanesCache = value;
                if (scrollManager != null)
                {
                    scrollManager.NumberOfPlanes = value;
                }
            }
        }

        protected abstract void preGenerationInitialize();

        protected abstract void setContentOfPlane(T plane, int index);

        protected abstract void postGenerationInitialize();

        protected virtual void OnEnable()
        {
            if (!postGenerationComplate)
            {
                generate();
            }
            if (scroll != null)
            {
                scroll.OnScroll += onScroll;
            }
            if (scrollUIItem != null)
            {
                scrollUIItem.OnDown += onScrollDown;
                scrollUIItem.OnUp += onScrollUp;
            }
        }

        protected virtual void OnDisable()
        {
            if (scroll != null)
            {
                scroll.OnScroll -= onScroll;
            }
            if (scrollUIItem != null)
            {
                scrollUIItem.OnDown -= onScrollDown;
                scrollUIItem.OnUp -= onScrollUp;
            }
        }

        /// <summary>
        /// Puts the row at the given scroll value and hands every later scroll value to setter.
        /// Before generation the pair is kept for it.
        /// </summary>
        protected void saveScrollPosition(float value, Action<float> setter)
        {
            if (scrollManager != null)
            {
                scrollManager.SaveScrollPosition(value, setter);
            }
            else
            {
                savedScrollPosition = value;
                savedScrollSetter = setter;
            }
        }

        /// <summary>
        /// Places the plane at its index along the scroll axis. With visibleAreaLength reset to 0
        /// the view becomes one plane long again.
        /// </summary>
        protected void setPositiontOfPlane(T plane, int index)
        {
            float size = planeSize(plane);
            if (isVertical())
            {
                plane.transform.localPosition = new Vector3(0f, -size * index, 0f);
            }
            else
            {
                plane.transform.localPosition = new Vector3(size * index, 0f, 0f);
            }
            if (visibleAreaLength <= 0f && scrollManager != null)
            {
                scrollManager.VisibleAreaLength = size;
            }
        }

        /// <summary>
        /// Makes the view the screen width less the content offset on both sides.
        /// </summary>
        protected void calculateMaximumVisibleArea()
        {
            float offset = contentOffset != null ? contentOffset.localPosition.x : 0f;
            visibleAreaLength = CameraConfig.ScreenWidthPerUnits - 2 * offset;
            if (scrollManager != null)
            {
                scrollManager.VisibleAreaLength = visibleAreaLength;
            }
        }

        private void generate()
        {
            preGenerationInitialize();
            preGenerationComplate = true;

            if (scrollUIItem == null && scroll != null)
            {
                scrollUIItem = scroll.GetComponent<tk2dUIItem>();
            }

            planes = new Pool<T>(planePref, true);
            float area = visibleAreaLength > 0f ? visibleAreaLength : planeSize(planePref);
            scrollManager = new ScrollManager<T>().initialize(scroll, planes, () => enterAndExitLines,
                numberOfPlanesCache, area, savedScrollPosition, savedScrollSetter);

            filledPlanes = 0;
            fillNewPlanes();
            planes.OnCountChanged += onCountOfPlanesChanged;

            postGenerationInitialize();
            postGenerationComplate = true;
        }

        private void onCountOfPlanesChanged(object pool)
        {
            fillNewPlanes();
        }

        /// <summary>
        /// Places and fills the planes added since the last call; a smaller pool is only noted.
        /// </summary>
        private void fillNewPlanes()
        {
            if (filledPlanes > planes.Count)
            {
                filledPlanes = planes.Count;
            }
            for (int i = filledPlanes; i < planes.Count; i++)
            {
                setPositiontOfPlane(planes[i], i);
                setContentOfPlane(planes[i], i);
            }
            filledPlanes = planes.Count;
        }

        private void onScroll(object sender)
        {
            if (scrollManager != null)
            {
                scrollManager.UpdateVisiblePlanes(enterAndExitAnimation, sensitivity, snapping);
            }
        }

        private void onScrollDown()
        {
            if (scrollManager != null)
            {
                scrollManager.OnDown();
            }
        }

        private void onScrollUp()
        {
            if (scrollManager != null)
            {
                scrollManager.OnUp(sensitivity, snapping);
            }
        }

        private bool isVertical()
        {
            return scroll != null && scroll.scrollAxes == tk2dUIScrollableArea.Axes.YAxis;
        }

        private float planeSize(T plane)
        {
            return isVertical() ? plane.TotalHeight : plane.TotalWidth;
        }
    }
}
