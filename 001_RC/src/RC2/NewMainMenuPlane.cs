/*
 * Drives one main-menu planet tile for a single level. SetContent reads the level's static info
 * from CoreDataShop and its saved progress from CoreData, unlocks the level when it was bought or
 * the player's experience level is high enough (saving and syncing the change), then fills the
 * lock, title and progress visuals. Every frame Update turns the tile's horizontal viewport
 * position into a -1..1 value that SetScrollingPercentage uses to fade labels and scale the
 * planet, and roughly once a second it refreshes the tournament countdown. Taps arrive through
 * tk2dUIItem events and reach clickPanel, where a first tap scrolls the planet to the centre and a
 * tap on the selected, available planet starts the level or opens the tournament page.
 */
using DG.Tweening;
using RC;
using RC.Level;
using RC.SDK;
using RC.UI;
using System;
using UnityEngine;

namespace RC2
{
    [AddComponentMenu("RC2/Planets/NewMainMenuPlane")]
    [RequireComponent(typeof(tk2dUIItem))]
    public class NewMainMenuPlane : RC2StandartPlane
    {
        public override float Border
        {
            get { return border; }
        }
        #region Properties

        [Header("PlaneNormalLevel")]

        [SerializeField]
        private tk2dSprite iconSprite;
        [SerializeField]
        private tk2dSprite lockedIconSprite;

        [SerializeField]
        DOEFade doeFade;
        [SerializeField]
        DOEAnimation doeAnim;
        [SerializeField]
        private DOEAnimation pulseAnim;

        [Header("PlaneTournament")]

        [SerializeField]
        private tk2dSprite tournamentIconSprite;

        [SerializeField]
        private tk2dTextMesh tournamentTimerTextmesh;

        [Header("PlanetLabels")]

        [SerializeField]
        private tk2dTextMesh PlanetTitleTextMesh;
        [SerializeField]
        private tk2dTextMesh PlanetTitleContourTextMesh;

        [SerializeField]
        private tk2dTextMesh PlanetInfoTextMesh;
        [SerializeField]
        private tk2dTextMesh PlanetPercentTextMesh;


        public string unlockedOnTextValue;
        public string unlockedLevelTextValue;
        public string infoTextValue, percentTextValue;
        public UnityEngine.Color titleColor;
        public UnityEngine.Color titleOutlineColor;
        /// <summary>
        /// Gates the press feedback in itemDownAction/itemUpAction, the launch branch of clickPanel
        /// and the tournament timer display; the unlocked paths set it true and the locked paths
        /// set it false.
        /// </summary>
        public bool isPanelAvalible
        {
            get { return isPanelAvalibleCache; }
            set { isPanelAvalibleCache = value; }
        }
        /// <summary>
        /// SetContent sets this only in the call where it unlocks the level by experience level;
        /// nothing in this class clears it.
        /// </summary>
        public bool needAnimationUnlocking;      
        public Level.LevelName levelName;
        public string levelNameForMenu;
        /// <summary>
        /// Starts as an empty delegate, so invoking it never throws even before OnEnable adds
        /// clickPanel.
        /// </summary>
        public Action OnPlanetClickAction = delegate { };
        /// <summary>
        /// The tile's remapped viewport x from the last Update, where -1 and 1 correspond to
        /// minRange and maxRange.
        /// </summary>
        public float screenPosition;
        /// <summary>
        /// Taken from LevelInfo in SetContent and handed to SetCurrentLevelByMissionId when the
        /// level is launched.
        /// </summary>
        CoreDataShop.PartType[] excludeParts = null;

        #endregion

        #region Private Variables

        #region Itweens & Movement
        /// <summary>
        /// The planet scale runs from minScale at the scroll edges to maxScale at the centre; see
        /// SetScrollingPercentage.
        /// </summary>
        public float maxScale = 1f;
        public float minScale = 0.0f;

        /// <summary>
        /// Accumulates deltaTime so that getRealTimeLeft runs about once per second instead of
        /// every frame.
        /// </summary>
        private float realTime = 0;

        /// <summary>
        /// Viewport x range passed to RemapValue as the source range, with -1 and 1 as the target
        /// range.
        /// </summary>
        public float minRange = 0.1f;
        public float maxRange = 0.9f;

        #endregion

        /// <summary>
        /// Last background colour applied; Reset uses its alpha for the fade.
        /// </summary>
        private UnityEngine.Color bgColor = ColorPresets.NORMAL;

        private bool isPanelSelected = false;
        private bool isPanelAvalibleCache = true;
        
        #endregion

        #region Behaviours

        #region UnityMethods

        protected override void Update()
        {
            // Subtracting 1 instead of zeroing keeps the leftover fraction, so the refresh rate
            // does not drift on uneven frames.
            if (realTime >= 1)
            {
                getRealTimeLeft();
                --realTime;
            }
            else realTime += UnityEngine.Time.deltaTime;

            // Viewport x is 0 at the left edge and 1 at the right edge of the main camera.
            screenPosition = UnityEngine.Camera.main.WorldToViewportPoint(backgroundSprite.transform.position).x;
            screenPosition = RC2Utill.RemapValue(screenPosition, minRange, maxRange, -1, 1);
            SetScrollingPercentage(screenPosition);
        }
        #endregion

        #region DeligtaesAndEvents
        /// <summary>
        /// Subscribes to input, experience and Game Center events, then calls getRealTimeLeft at
        /// once so the timer is correct without waiting for the first Update tick. OnDisable
        /// removes the same handlers.
        /// </summary>
        protected override void OnEnable()
        {
            OnPlanetClickAction += clickPanel;
            item.OnDown += itemDownAction;
            item.OnUp += itemUpAction;
            item.OnClick += itemClickAction;
            ExperienceManager.OnLevelChanged += userLevelChanged;
            GameCenterSDK.ConnectWasSuccess += getRealTimeLeft;
            getRealTimeLeft();            
        }       

        protected override void OnDisable()
        {
            ExperienceManager.OnLevelChanged -= userLevelChanged;
            GameCenterSDK.ConnectWasSuccess -= getRealTimeLeft;

            OnPlanetClickAction -= clickPanel;
            item.OnDown -= itemDownAction;
            item.OnUp -= itemUpAction;
            item.OnClick -= itemClickAction;

        }
        #endregion

        #region PublicMethods   
        /// <summary>
        /// Returns early when the state is unchanged, so the pulse is not restarted. Deselecting
        /// pauses the pulse and then kills it with complete set to true, which leaves the tween at
        /// its end state.
        /// </summary>
        public void SetSelected(bool isSelected)
        {
            if (isPanelSelected == isSelected) return;
            if (isSelected)
            {
                pulseAnim.DOPlay();
                isPanelSelected = isSelected;
            }
            else
            {
                pulseAnim.DOPause();
                pulseAnim.DOKill(true);
                isPanelSelected = isSelected;
            }
        }

        /// <summary>
        /// Puts the title back at horizontal centre (x = 0) and keeps its y and z.
        /// </summary>
        private void PositionLeaderBoardIconPlanetTitle()
        {
            var pos = PlanetTitleTextMesh.transform.localPosition;
            pos.x = 0f;
            PlanetTitleTextMesh.transform.localPosition = pos;
        }

        /// <summary>
        /// Does nothing if the level is missing from CoreDataShop.AllLevelsInfo. Otherwise it works
        /// from local copies of the saved record, so the record values read here are the ones
        /// displayed, even when the stored entry is replaced further down.
        /// </summary>
        public void SetContent(LevelInfo level)
        {
            if(!CoreDataShop.AllLevelsInfo.ContainsKey(level.LevelName))
                return;

            levelName = level.LevelName;
            levelNameForMenu = level.LevelMenuPlaneName;

            excludeParts = level.ExcludeParts;

            var isLevelNowInAllLevel = CoreData.AllLevel.ContainsKey((int)levelName);
            var isLevelNowPurchased = false;
            var isLevelNowUnlocked = false;
            var wasComplete = false;

            double recordTime = 0;
            float levelProgressRecord = 0;
            // float.MaxValue is the default so that a level with no saved data shows 0% instead of
            // dividing by zero.
            float levelMaxLenght = float.MaxValue;

            titleColor = level.TextColor;
            titleOutlineColor = level.TextOutlineColor;

            int unlockLevelOnXP = CoreDataShop.AllLevelsInfo[levelName].UserLevelUnlocked;

            // The sprite name is built from the numeric level id; for example, id 3 gives
            // "planet_3_new".
            backgroundSprite.SetSprite("planet_" + (int)levelName + "_new");

            PlanetTitleTextMesh.text = TextPresets.ChineseJapaneseKoreanLanguages + levelNameForMenu;
            PlanetTitleTextMesh.color = titleColor;
            PlanetTitleContourTextMesh.gameObject.SetActive(false);
            if (isLevelNowInAllLevel)
            {
                var level_level = CoreData.AllLevel[(int)levelName];
                isLevelNowPurchased = level_level.Purchased;
                isLevelNowUnlocked = level_level.UnlockedByUserLevel;
                wasComplete = level_level.WasComplete;
                levelProgressRecord = level_level.RecordMileage;
                levelMaxLenght = level_level.MaxLenght;
                // The record time is the last entry in RecordTimePoint, or 0 when the list is
                // empty.
                recordTime = level_level.RecordTimePoint.Count > 0 ?
                    level_level.RecordTimePoint[level_level.RecordTimePoint.Count - 1] : 0;

                // Treats a record within 0.01 of a positive max length as a finished run. For
                // example, a max of 1500 with a record of 1499.995 marks the level complete, and
                // the flag is written back to the stored LevelData.
                if (!wasComplete && Math.Abs(levelMaxLenght - levelProgressRecord) < 0.01f
                   && levelProgressRecord > 0 && levelMaxLenght > 0)
                {
                    level_level.WasComplete = wasComplete = true;
                }

                if (SplashDevMenu.isLogDebugInfo)
                    UnityEngine.Debug.Log("NewMainMenuPlane.SetContent : current level " + levelName + " was loaded; MaxLength - " + levelMaxLenght + " recordMileage - " + levelProgressRecord);

                // A purchased level that is not yet flagged as unlocked gets all three flags set,
                // is saved and is sent to the server.
                if (isLevelNowPurchased && !isLevelNowUnlocked)
                {
                    isLevelNowUnlocked = level_level.UnlockedByUserLevel = level_level.Purchased = true;
                    CoreDataSaver.SaveLevelByID((int)levelName);
                    SyncManager.SendDataToSrv();
                }
            }
            PositionLeaderBoardIconPlanetTitle();

            // Unlocking by experience level replaces any stored entry with a new
            // LevelData(levelId, true, true), or adds one, then saves and syncs.
            if (ExperienceManager.Level >= unlockLevelOnXP && !isLevelNowUnlocked)
            {
                var levelId = (int)levelName;
                needAnimationUnlocking = isLevelNowUnlocked = true;
                if (CoreData.AllLevel.ContainsKey(levelId))
                    CoreData.AllLevel[levelId] = new LevelData(levelId, true, true);
                else
                    CoreData.AllLevel.Add(levelId, new LevelData(levelId, true, true));

                CoreDataSaver.SaveLevelByID((int)levelName);
                SyncManager.SendDataToSrv();
            }

            // Unlocked levels show the completion text when finished, metres only for the
            // tournament, and a percentage otherwise.
            if (isLevelNowUnlocked)
            {
                lockedIconSprite.gameObject.SetActive(false);
                backgroundSprite.color = bgColor = ColorPresets.NORMAL;
                isPanelAvalible = true;

                if (wasComplete)
                {
                    setCompleteText(recordTime);
                }
                else if(levelName == Level.LevelName.Tournament)
                {
                    setRecordText(levelProgressRecord, levelMaxLenght, true);
                }
                else
                {
                    setRecordText(levelProgressRecord, levelMaxLenght);
                }
            }
            else
            {
                // A locked level keeps the lock icon and the tinted background, and its info text
                // has NUM replaced by the required experience level.
                lockedIconSprite.gameObject.SetActive(true);
                backgroundSprite.color = bgColor = ColorPresets.TINTED_COLOR;
                percentTextValue = string.Format("{0}{1}", "^CFFFFFFFF", TextPresets.Get(TextPresets.LOCKED));
                PlanetPercentTextMesh.text = percentTextValue;
                unlockedOnTextValue = TextPresets.Get(TextPresets.Unlocked_on).Replace(TextPresets.NUM, unlockLevelOnXP.ToString());
                PlanetInfoTextMesh.text = unlockedOnTextValue;
                unlockedLevelTextValue = string.Empty;
                isPanelAvalible = false;
            }

        }

        /// <summary>
        /// Labels use a steeper curve than the scale. The input is remapped to -2.8..2.8 and alpha
        /// = 1 - min(|tf|, 1), so the labels are fully transparent once |percentage| reaches about
        /// 0.357. For example, an input of 0.2 gives tf = 0.56, an alpha of 0.44 and, with the
        /// default range of 0 to 1, a scale of 0.8.
        /// </summary>
        public void SetScrollingPercentage(float percentage)
        {
            var tf = RC2Utill.RemapValue(percentage, -1, 1, -2.8f, 2.8f);
            tf = 1f - Mathf.Min(Mathf.Abs(tf), 1);
            percentage = 1f - Mathf.Abs(percentage);


            var c = PlanetTitleTextMesh.color;
            c.a = tf;
            PlanetTitleTextMesh.color = c;

            c = PlanetTitleContourTextMesh.color;
            c.a = tf;
            PlanetTitleContourTextMesh.color = c;


            c = PlanetInfoTextMesh.color;
            c.a = tf;
            PlanetInfoTextMesh.color = c;

            c = PlanetPercentTextMesh.color;
            c.a = tf;
            PlanetPercentTextMesh.color = c;

            c.a = tf;
            c = tournamentTimerTextmesh.color;
            c.a = tf;
            tournamentTimerTextmesh.color = c;

            c = tournamentIconSprite.color;
            c.a = tf;
            tournamentIconSprite.color = c;

            // Scale depends linearly on 1 - |percentage|, so with the default range a planet at
            // the centre has scale 1 and one at the edge has scale 0.
            backgroundSprite.scale = Vector3.one * (minScale + percentage * (maxScale - minScale));
        }

        /// <summary>
        /// Forces the locked look and makes the panel unavailable until AnimationCompleteCallback
        /// runs. The unlock strings are stored in fields only and are not assigned to the text
        /// meshes.
        /// </summary>
        public void PrepareAnimationState()
        {
            lockedIconSprite.gameObject.SetActive(true);
            backgroundSprite.color = bgColor = ColorPresets.TINTED_COLOR;

            var isLevelNowInAllLevel = CoreData.AllLevel.ContainsKey((int)levelName);
            if (isLevelNowInAllLevel)
            {
                var unlocklevel = CoreDataShop.AllLevelsInfo[levelName].UserLevelUnlocked;
                unlockedOnTextValue = TextPresets.Get(TextPresets.Unlocked_on).Replace(TextPresets.NUM, unlocklevel.ToString());
                unlockedLevelTextValue = string.Empty;
            }

            isPanelAvalible = false;
        }

        /// <summary>
        /// The timeline is a 0.5 s wait, the lock growing to twice its size over 0.3 s, the lock
        /// fading to transparent black over 0.5 s, and the background tinting back to normal over
        /// 0.3 s, for 1.6 s in total before the callback runs.
        /// </summary>
        public void AnimateUnlocking()
        {
            PrepareAnimationState();

            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(0.5f);
            seq.Append(lockedIconSprite.DOScale(Vector3.one * 2f, 0.3f));
            seq.Append(lockedIconSprite.DOColor(new Color(0f, 0f, 0f, 0f), 0.5f));
            seq.Append(backgroundSprite.DOColor(ColorPresets.NORMAL, 0.3f));

            seq.Play().OnComplete(AnimationCompleteCallback);
        }

        /// <summary>
        /// Re-reads the saved record and shows the metres or percentage text. Unlike SetContent, it
        /// does not check WasComplete or show the completion text.
        /// </summary>
        void AnimationCompleteCallback()
        {
            double recordTime = 0;
            float levelProgressRecord = 0;
            float levelMaxLenght = float.MaxValue;

            var isLevelNowInAllLevel = CoreData.AllLevel.ContainsKey((int)levelName);
            if (isLevelNowInAllLevel)
            {
                var level_level = CoreData.AllLevel[(int)levelName];
                levelProgressRecord = level_level.RecordMileage;
                levelMaxLenght = level_level.MaxLenght;
                recordTime = level_level.RecordTimePoint.Count > 0 ?
                    level_level.RecordTimePoint[level_level.RecordTimePoint.Count - 1] : 0;
            }

            lockedIconSprite.gameObject.SetActive(false);
            backgroundSprite.color = bgColor = ColorPresets.NORMAL;

            isPanelAvalible = true;

            if (levelName == Level.LevelName.Tournament)
            {
                setRecordText(levelProgressRecord, levelMaxLenght, true);
            }
            else
            {
                setRecordText(levelProgressRecord, levelMaxLenght);
            }

            PositionLeaderBoardIconPlanetTitle();
        }

        #region OpenCloseAnimations
        public override void OnEnter()
        {
            openCloseAnimation.Open();
        }

        public override void OnExit()
        {
            openCloseAnimation.Close();
        }
        #endregion

        /// <summary>
        /// Sets the fade to the current background alpha and jumps doeAnim to its end.
        /// </summary>
        public void Reset()
        {
            doeFade.DOESet(bgColor.a);
            doeAnim.DOComplete();
        }

        #endregion

        #region PrivateMethods

        #region UIClickMethods
        /// <summary>
        /// onDown and onUp are inherited events that fire only while the panel is available.
        /// </summary>
        private void itemDownAction()
        {
            if (isPanelAvalible)
            {
                onDown.Invoke();
            }
        }
        private void itemUpAction()
        {
            if (isPanelAvalible)
            {
                onUp.Invoke();
            }
        }

        /// <summary>
        /// Every click goes to clickPanel, which decides between selecting and launching.
        /// </summary>
        private void itemClickAction()
        {
            clickPanel();
        }

        /// <summary>
        /// For the tournament this routes through OnPlanetClickAction, which includes clickPanel;
        /// other levels open their leaderboard.
        /// </summary>
        private void btnLeaderboardClickAction(object e)
        {
            if(levelName == Level.LevelName.Tournament)
                OnPlanetClickAction();
            else
                leaderboardClick(levelName);
        }

        private void userLevelChanged()
        {
            if (isPanelAvalible)
            {
                return;
            }
        }

        /// <summary>
        /// Ignored while the generator forbids scrolling. An unselected planet is scrolled to the
        /// centre. A selected and available planet either opens the tournament page or sets Normal
        /// mode, sets the current level and switches to the game scene, in that order.
        /// </summary>
        private void clickPanel()
        {
            if (NewMainMenuPlaneGenerator.Instance != null && !NewMainMenuPlaneGenerator.Instance.scrollAllowed)
            {
                return;
            }
            

            RC.AudioManager.PlayFx(RC.AudioManager.ClipNameID.Click_base);

            if (!isPanelSelected)
            {
                if (NewMainMenuPlaneGenerator.Instance != null)
                {
                    NewMainMenuPlaneGenerator.Instance.ScrollToPlanet(this);
                }
            }
            else if (isPanelAvalible)
            {
                if (levelName == Level.LevelName.Tournament)
                {
                    PageController.MoveToPageFunc(Pages.Instance.TournamentsLauncher);
                }
                else
                {
                    CoreData.gameMode = CoreData.GameModes.Normal;

                    RC2Utill.SetCurrentLevelByMissionId((int)levelName, excludeParts);

                    SceneSwitcher.SwitchToScene(SceneSwitcher.Scene.Game, this);
                }
            }            
        }

        /// <summary>
        /// Only acts on the selected planet; it fills the leaderboard for this level before
        /// switching to its page.
        /// </summary>
        private void leaderboardClick(object obj)
        {
            if (!isPanelSelected)
                return;

            PlanetsLeaderboard.Instance.FillLeaderboard(levelName);
            PageController.MoveToPageFunc(Pages.Instance.PlanetLeaderboard);
        }
        #endregion

        /// <summary>
        /// The ^C prefixes are tk2d inline colour codes. The completion and time line is stored in
        /// infoTextValue, but the info mesh is cleared and only "100%" is shown.
        /// </summary>
        private void setCompleteText(double recordTime)
        {
            if (SplashDevMenu.isLogDebugInfo)
                UnityEngine.Debug.Log("NewMainMenuPlane.setCompleteText : recordtime " + recordTime);

            infoTextValue = string.Format("{0}{1}\n{2}{3}", "^C33FF00FF", TextPresets.Get(TextPresets.COMPLETED),
                "^CFFFFFFFF", TextPresets.Get(TextPresets.TIME_N).Replace(TextPresets.NUM, TextFormatter.FormatTimeForStopwatcher(recordTime)));
            percentTextValue = string.Format("{0}{1}", "^C33FF00FF", "100%");
            PlanetPercentTextMesh.text = percentTextValue;
            PlanetInfoTextMesh.text = string.Empty;
        }

        /// <summary>
        /// A max length of 0 is replaced by float.MaxValue so the percentage becomes 0 instead of
        /// infinite. The cast truncates, so a record of 1499 out of 1500 shows 99% and a record of
        /// 750 shows 50%.
        /// </summary>
        private void setRecordText(float record, float maxLenght = 1f, bool onlyMetrage = false)
        {
            if (maxLenght == 0)
                maxLenght = float.MaxValue;
            var text = (int)(record / maxLenght * 100f);

            if (onlyMetrage)
            {
                infoTextValue = string.Format("{0} ({1}m)", TextPresets.Get(TextPresets.Progress), (int)record);
                percentTextValue = ((int)record).ToString() + "m";
                PlanetPercentTextMesh.text = percentTextValue;
                PlanetInfoTextMesh.text = string.Empty;
            }
            else
            {
                infoTextValue = string.Format("{0}: {1}% ({2}m)", TextPresets.Get(TextPresets.Progress), text, (int)record);
                percentTextValue = string.Format("{0}{1}", "^CFFFFFFFF", text) + "%";
                PlanetPercentTextMesh.text = percentTextValue;
                PlanetInfoTextMesh.text = string.Empty;
            }
        }


        

        /// <summary>
        /// Applies only to the tournament planet. left is -1 until Game Center is initialised. When
        /// no time is left, the icon is hidden and the timer is hidden when the status is
        /// Unavailable. Other non-Available statuses refresh the launcher and show a centred
        /// please-wait text, and Available leaves the timer unchanged.
        /// </summary>
        private void getRealTimeLeft()
        {
            if(levelName != Level.LevelName.Tournament)return;

            float left = GameCenterManager.WasInit ? GlobalTimeCounter.GetLeftTime(CoreDataSocial.Tournament.LeftTime) : -1;

            if (left <= 0)
            {
                var status = TournamentsLauncherMenu.Instance.Status;
                tournamentIconSprite.gameObject.SetActive(false);
                if (status == TournamentsLauncherMenu.TournamentsStatus.Unavailable)
                {
                    tournamentTimerTextmesh.gameObject.SetActive(false);
                }
                else if (status != TournamentsLauncherMenu.TournamentsStatus.Available)
                {
                    TournamentsLauncherMenu.Instance.UpdateContent();

                    tournamentTimerTextmesh.text = TextPresets.Get(TextPresets.PLEASE_WAIT);
                    tournamentTimerTextmesh.transform.localPosition = Vector3.zero;
                }

                return;
            }

            // The countdown is shown as hh:mm:ss, and the icon is positioned next to it, only
            // while the panel is available.
            if (isPanelAvalible)
            {
                tournamentTimerTextmesh.gameObject.SetActive(true);
                tournamentIconSprite.gameObject.SetActive(true);

                tournamentTimerTextmesh.text = TextFormatter.FormatTimeHhmmss(left);

                RC2Utill.PositionIconAndText(tournamentIconSprite, tournamentTimerTextmesh, RC2Utill.Anchor.Middle, 0.1f, false, true);
            }
        }
        #endregion

        #endregion
    }
}
