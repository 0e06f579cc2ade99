/*
 * Shows the menu of challenge types, with one ChallengeTypePlane in each container slot. Awake
 * clones the prefab until there is one plane per container and hooks the page callbacks. Start
 * parents each plane into its container and sets its content from the types entry with the same
 * index, so types needs at least as many entries as containers. Open hides every plane, waits,
 * then reveals the planes one by one. Close and leaving the page play their exit animations, and
 * leaving also opens the main menu.
 */
using System.Collections;
using UnityEngine;

namespace RC2
{
    public class ChallengeTypeGenerator : MonoBehaviour
    {
        [SerializeField]
        float startPauseTime;
        [SerializeField]
        float intervalTime;
        [SerializeField]
        ChallengeTypePlane pref;
        [SerializeField]
        GameObject[] containers;
        [SerializeField]
        RC.Level.Level.LevelType[] types;
        [SerializeField]
        RC.UI.SimpleBtn backBtn;
        [SerializeField]
        Page pagePositionManager;

        static ChallengeTypeGenerator _instance;
        ChallengeTypePlane[] planes;

        public static ChallengeTypeGenerator Instance { get {
                if(_instance == null)
                    _instance = FindObjectOfType<ChallengeTypeGenerator>();
                return _instance;
            }
        }

        void Awake()
        {
            _instance = this;
            planes = new ChallengeTypePlane[containers.Length];
            // The prefab itself serves as the first plane, and the rest are copies.
            planes[0] = pref;
            for(int i = 1; i < planes.Length; ++i)
            {
                planes[i] = Instantiate(pref);
            }

            pagePositionManager.OnComeInStart = onComeInStart;
            pagePositionManager.OnGoOutStart = onGoOutStart;
        }

        void Start()
        {
            for(int i = 0; i < containers.Length; ++i)
            {
                var plane = planes[i];
                plane.transform.parent = containers[i].transform;
                plane.transform.localPosition = Vector3.zero;
                plane.SetContent(types[i]);
            }
        }

        /// <summary>
        /// Example: startPauseTime 0.3, intervalTime 0.1 and three planes make them appear at about
        /// 0.3, 0.4 and 0.5 s. With inverse set, the last plane appears first.
        /// </summary>
        IEnumerator open(bool inverse)
        {
            foreach(var i in planes)
                i.gameObject.SetActive(false);

            yield return
                new WaitForSeconds(startPauseTime);

            if(inverse)
                for(int i = planes.Length-1; i >= 0; --i)
                {
                    planes[i].gameObject.SetActive(true);

                    planes[i].OnEnter();

                    yield return
                        new WaitForSeconds(intervalTime);
                }
            else
                for(int i = 0; i < planes.Length; ++i)
                {
                    planes[i].gameObject.SetActive(true);

                    planes[i].OnEnter();

                    yield return
                        new WaitForSeconds(intervalTime);
                }
        }

        public void Open(bool inverse = false)
        {
            StartCoroutine(open(inverse));
        }

        public void Close()
        {
            for(int i = 0; i < planes.Length; ++i)
            {
                planes[i].OnExit();
            }
        }

        /// <summary>
        /// Opening the main menu and closing the cards both start as soon as the page begins to
        /// leave.
        /// </summary>
        void onGoOutStart()
        {
            NewMainMenuPlaneGenerator.Instance.Open();
            Close();
        }

        void onComeInStart()
        {
            BarController.Show(this);
        }
    }
}
