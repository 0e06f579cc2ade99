/*
 * Places a page at a grid position measured in whole screens and passes navigation requests on to
 * PageController. An enabled page subscribes to PageController.UpdatePosition, so one event
 * re-places every active page, and a page also places itself whenever it is enabled. When the
 * camera arrives at or leaves the page, the page's active state is toggled and the matching
 * callback is raised.
 */
using UnityEngine;
using RC.UI;

namespace RC2
{
    public class Page : MonoBehaviour
    {
        /// <summary>
        /// Tag prefixed to this class's log messages.
        /// </summary>
        public const string PAGE_LOG_CODE = "(7fa8c";

        [SerializeField]
        private Vector2 pagePosition;

        public bool LockBack;
        public bool CanShowOffers = true;

        [HideInInspector]
        public Pages.Id PageId;

        /// <summary>
        /// Empty defaults so the callbacks can be invoked without null checks.
        /// </summary>
        public System.Action OnComeInStart = () => { };
        public System.Action OnComeInEnd = () => { };
        public System.Action OnGoOutStart = () => { };
        public System.Action OnGoOutEnd = () => { };

        public Vector2 PagePosition
        {
            get
            {
                return pagePosition;
            }
        }

        void OnEnable ()
        {
            // Subscribing on enable and unsubscribing on disable keeps inactive pages from being
            // called back.
            PageController.UpdatePosition += UpdatePosition;
            UpdatePosition();
        }

        void OnDisable ()
        {
            PageController.UpdatePosition -= UpdatePosition;
        }

        /// <summary>
        /// Обновление позиции страницы
        /// </summary>
        public void UpdatePosition()
        {
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("Page.UpdatePosition" + PAGE_LOG_CODE + "-21a530)" + ToString());
            SetPagePosition(transform, pagePosition);
        }

        public static Vector3 GetPagePosition(Vector2 page, float z = 0f)
        {
            // Example: on a 10×6-unit screen, page (2, -1) sits at (20, -6, z).
            var position = new Vector3(CameraConfig.ScreenWidthPerUnits * page.x, CameraConfig.ScreenHeightPerUnits * page.y, z);
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("Page.GetPagePosition" + PAGE_LOG_CODE + "-43444d) : " + position.ToString() + " page: " + page.ToString());
            return position;
        }

        public static void SetPagePosition(Transform anchor, Vector2 page)
        {
            // Logged every time, unlike the other messages here, which depend on
            // SplashDevMenu.isLogDebugInfo.
            Debug.LogFormat("Page.SetPagePosition " + PAGE_LOG_CODE + "-982f09) : anchor.name : {0}, page : {1}", anchor.name, page.ToString());
            var position = anchor.localPosition;
            // Only z is kept from the current local position; x and y come from the page grid.
            position = GetPagePosition(page, position.z);
            anchor.localPosition = position;
        }

        /// <summary>
        /// Вызывается во время начала вхождения камеры в страницу
        /// </summary>
        public void CameraComesToPageStart ()
        {
            // Turning the object off and on reruns OnDisable and OnEnable, which also re-places
            // the page through UpdatePosition.
            gameObject.SetActive(false);
            gameObject.SetActive(true);
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("Page.CameraOnComeInStart " + PAGE_LOG_CODE + "-9142b) : " + PageId);
            OnComeInStart ();
        }

        /// <summary>
        /// Вызывается во время выхода камеры из страницы
        /// </summary>
        public void CameraGoOutFromePage ()
        {
            // An inactive page drops out of the UpdatePosition event until it is entered again.
            gameObject.SetActive(false);
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("Page.CameraOnGoOutEnd " + PAGE_LOG_CODE + "-46c15) : " + PageId);
            OnGoOutEnd ();
        }

        /// <summary>
        /// Метод передает событие кнопки назад
        /// </summary>
        public void GoBack ()
        {
            PageController.GoBackFunc();
        }

        /// <summary>
        /// Метод для установки страницы
        /// </summary>
        public void MoveToPageByName(string name)
        {
            // The name is mapped to a Pages.Id before the move.
            var id = Pages.Get(name);
            PageController.MoveToPageFunc(id);
        }

        public override string ToString()
        {
            return string.Format(PAGE_LOG_CODE + "-5b3c90) Page name : {0}, positionPerPages : {1}, localPositionPerUnits : {2}, globalPositionPerUnit : {3}",
                name, pagePosition, transform.localPosition, transform.position);
        }
    }
}
