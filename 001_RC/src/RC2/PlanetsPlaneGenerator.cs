/*
 * Builds the scrolling list of planet tiles. Before generation it collects the simple levels,
 * ordered by menu position. It adds or drops an optional special-event level depending on whether
 * the event is active, and gives the base generator the tile count and the visible width. After
 * generation it hooks page entry and exit, shows only the visible tiles, and fills each tile
 * through setContentOfPlane. Entering the page runs a coroutine that reveals the tiles one after
 * another with timed delays. The scroll position is kept in a static field, so it survives
 * recreation of the generator.
 */
namespace RC2
{
    using System.Collections;
    using System.Collections.Generic;

    using UnityEngine;
    
    using RC;
    using RC.UI;
    using RC.Level;
    
    public class PlanetsPlaneGenerator : PlaneGenerator<PlanetsPlane>
    {
        [Header("PlayPlaneGenerator")]
        [SerializeField]
        private Page page;
        [SerializeField]
        private float startPauseTime;
        [SerializeField]
        private float intervalTime;
        [SerializeField]
        private float fastIntervalTime;
        [SerializeField]
        private LevelInfo specialEventLevelInfo;

        private static PlanetsPlaneGenerator _instance = null;
        /// <summary>
        /// Returns the instance cached in _instance, resolved through RC2Utill.GetInstance.
        /// preGenerationInitialize also assigns it directly.
        /// </summary>
        public static PlanetsPlaneGenerator Instance
        {
            get
            {
                return RC2Utill.GetInstance<PlanetsPlaneGenerator>(ref _instance);
            }
        }
        
        private List<LevelInfo> levelsInfo;
        /// <summary>
        /// Static so the scroll offset is kept when the menu object is rebuilt. The callback passed
        /// to saveScrollPosition writes back into it.
        /// </summary>
        private static float oldScollPosition = 0f;
        
        // MonoBehaviour methods
        protected override void OnEnable()
        {
            base.OnEnable();
            // On a re-enable after the first generation, the special-event level is added or
            // removed again, because the event state may have changed.
            if(preGenerationComplate) onEnableSpecialEvent();
        }
        
        // abstractions && virtuality
        protected override void preGenerationInitialize()
        {
            // The list holds the same LevelInfo objects as CoreDataShop.AllLevelsInfo. Only its
            // order and membership are local.
            _instance = this;
            //taking only level info
            levelsInfo = new List<LevelInfo>(CoreDataShop.AllLevelsInfo.Values); 

            // Only levels of type Simple stay in the list.
            levelsInfo.RemoveAll(notSimpleLevel); 

            //sorting depending on the position
            levelsInfo.Sort((LevelInfo firstPair, LevelInfo nextPair) =>
            {
                return firstPair.LevelPositionInMenu.CompareTo(nextPair.LevelPositionInMenu);
            });
            // Runs after the sort, so an added special-event level is appended at the end of the
            // list.
            updateSpecialEvent();

            // var for base generator
            updateUserLevelUnlocked();
            numberOfPlanes = levelsInfo.Count;
            numberOfDotPage = levelsInfo.Count;

            // The visible width is the screen width minus the content offset on both sides.
            visibleAreaLength = CameraConfig.ScreenWidthPerUnits - 2 * contentOffset.transform.localPosition.x;
            saveScrollPosition(oldScollPosition, (float x) => { oldScollPosition = x; });
        }

        protected override void postGenerationInitialize()
        {
            page.OnComeInStart = this.comeInThisPage;
            page.OnGoOutStart = this.Close;

            // All tiles start hidden, and only the range the scroll manager reports as visible is
            // shown.
            foreach (BasePlane plane in planes)
            {
                plane.gameObject.SetActive(false);
            }

            for (int i = this.scrollManager.LeftVisiblePlane; i <= this.scrollManager.RightVisiblePlane; i++)
            {
                planes[i].gameObject.SetActive(true);
            }
        }

        protected override void setContentOfPlane(PlanetsPlane plane, int index)
        {
            LevelInfo levelInfo = this.levelsInfo[index]; 
            // The game object is renamed to the level name, which makes each tile easy to
            // identify.
            plane.name = levelInfo.LevelName.ToString();
            plane.SetContent(levelInfo); 
        }
        // ====================

        // for animation
        public void Open()
        {
            StartCoroutine(open());
        }

        public void Close()
        {
            // Only the visible tiles play their closing animation. Tiles outside that range are
            // not touched.
            for (int i = this.scrollManager.LeftVisiblePlane; i <= this.scrollManager.RightVisiblePlane; i++)
            {
                planes[i].OnExit();
            }
        }

        public LevelInfo[] GetLevelInfo()
        {
            // Returns a new array, so callers can change its order freely. Its elements are the
            // same LevelInfo objects used here.
            LevelInfo[] result = new LevelInfo[this.levelsInfo.Count];
            
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = this.levelsInfo[i];
            }

            return result;
        }

        private void comeInThisPage()
        {
            BarController.Show(this);
            KTplayButtonController.Show(this);
            Open();
        }
        
        private void updateUserLevelUnlocked()
        {
            // Copies the menu position and unlock level from the shop data onto each list entry
            // when the shop data contains its level name.
            foreach (LevelInfo levelIno in levelsInfo)
            {
                if (CoreDataShop.AllLevelsInfo.ContainsKey(levelIno.LevelName))
                {
                    levelIno.LevelPositionInMenu = CoreDataShop.AllLevelsInfo[levelIno.LevelName].LevelPositionInMenu;
                    levelIno.UserLevelUnlocked = CoreDataShop.AllLevelsInfo[levelIno.LevelName].UserLevelUnlocked;
                }
            }
        }

        private void onEnableSpecialEvent()
        {
            // The event check runs before the null check below, so it happens even when no special
            // level is assigned.
            bool isSpecialEventActiv = CoreData.EventActive("Halloween2016");

            // if not special event 
            if (!specialEventLevelInfo) return; 
            
            bool containsSpecialInfo = levelsInfo.Contains(specialEventLevelInfo);
            // The list only changes when the event state and list membership disagree. After an
            // add, the list is sorted again by menu position.
            if (isSpecialEventActiv != containsSpecialInfo)
            {
                if (containsSpecialInfo)
                {
                    levelsInfo.Remove(specialEventLevelInfo);
                }
                else
                {
                    levelsInfo.Add(specialEventLevelInfo);
                    levelsInfo.Sort((LevelInfo firstPair, LevelInfo nextPair) =>
                    {
                        return firstPair.LevelPositionInMenu.CompareTo(nextPair.LevelPositionInMenu);
                    });
                }

                // Only the tile count is updated here. The dot-page count set during
                // pre-generation is left as it was.
                numberOfPlanes = levelsInfo.Count;
            }
        }

        private bool notSimpleLevel(LevelInfo levelInfo) {
            return !(levelInfo.LevelType == Level.LevelType.Simple);
        }
        
        private void updateSpecialEvent()
        {
            // if not special event 
            if (!specialEventLevelInfo) return;

            // for special event
            if (CoreData.EventActive("Halloween2016"))
            {
                if (!levelsInfo.Contains(specialEventLevelInfo))
                {
                    levelsInfo.Add(specialEventLevelInfo);
                }
            }
            else
            {
                if (levelsInfo.Contains(specialEventLevelInfo))
                {
                    levelsInfo.Remove(specialEventLevelInfo);
                }
            }
        }

        /// <summary>
        /// Reveals the tiles in stages. For example, if LeftVisiblePlane is 4, then begin is 3.
        /// Tiles 0 to 2 jump to their finished look with Reset, tiles 3 to 5 animate with
        /// intervalTime between them, and the rest animate with fastIntervalTime.
        /// </summary>
        protected IEnumerator open() 
        {
            // All tiles are hidden first, so none shows before its turn in the sequence.
            foreach (BasePlane plane in this.planes)
            {
                plane.gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(startPauseTime);
            int begin = Mathf.Max(this.scrollManager.LeftVisiblePlane - 1, 0);
            int current = 0;
             
            while (current < begin)
            {
                PlanetsPlane plane = planes[current];
                plane.gameObject.SetActive(true);
                plane.Reset();
                current++;
            }
            
            while (current < planes.Count && current - begin < 3)
            {
                planes[current].gameObject.SetActive(true);
                planes[current].OnEnter();
                yield return new WaitForSeconds(intervalTime);
                current++;
            }

            while (current < planes.Count)
            {
                planes[current].gameObject.SetActive(true);
                planes[current].OnEnter();
                yield return new WaitForSeconds(fastIntervalTime);
                current++;
            }
        }
    }
}
