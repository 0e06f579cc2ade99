/*
 * Shows one planet level as a tile in the level menu. The tile is either unlocked, with its
 * progress or best time and a leaderboard button, or locked, with the user level needed to open
 * it. SetContent reads the level's static info from CoreDataShop and the player's saved LevelData
 * from CoreData, and may fix up or create that saved data before drawing the tile, saving and
 * syncing it when it does. Click handlers are attached only while the tile is both enabled and
 * available. When the player levels up, a locked tile unlocks itself in place through the
 * ExperienceManager event.
 */
namespace RC2
{
    using UnityEngine;
    using RC;
    using RC.UI;
    using RC.Level;
    using Events = UnityEngine.Events;
    
    [RequireComponent(typeof(tk2dUIItem))]
    [AddComponentMenu("RC2/Planets/PlanetsPlane")]
    public class PlanetsPlane : RC2StandartPlane
    {
        [Header("PlaneNormalLevel")]
        [SerializeField]
        private tk2dSprite iconSprite;
        [SerializeField]
        private tk2dSprite lockedIconSprite;
        [SerializeField]
        private SimpleBtn buttonLeaderboard;
        [SerializeField]
        private ShadowTextMesh infoText;
        [SerializeField]
        private ShadowTextMesh unlockedOnText;
        [SerializeField]
        private ShadowTextMesh unlockedLevelText;
        [SerializeField]
        private DOEFade doeFade;
        [SerializeField]
        private DOEAnimation doeAnim;
        
        /// <summary>
        /// Set by SetContent and read later by the click, leaderboard and level-up handlers, so
        /// those handlers act on the last level shown.
        /// </summary>
        private RC.Level.Level.LevelName levelName;
        private CoreDataShop.PartType[] excludeParts;
        /// <summary>
        /// Kept so Reset can restore the fade to the alpha used for this state: opaque when
        /// unlocked, partly transparent when locked.
        /// </summary>
        private Color bgColor = ColorPresets.NORMAL;
        /// <summary>
        /// Mirrors whether the tile's item handlers are attached, so isClickEnable never adds or
        /// removes them twice.
        /// </summary>
        private bool isClickEnableCache = false;
        private bool isPanelAvalibleCache = true;
        
        // abstarct& vitrual
        public override float Border 
        {
            get { return border; }
        }
        // ======================================
        private bool isPanelAvalible 
        {
            // Availability also controls the info text and click handling. A locked tile hides its
            // progress text and ignores taps.
            get { return isPanelAvalibleCache; }
            set
            {
                infoText.gameObject.SetActive(value);
                isPanelAvalibleCache = value;
                isClickEnable = value;
            }
        }
        private bool isClickEnable
        {
            set
            {
                // Assigning the value it already has does nothing. This keeps the handler lists
                // free of duplicates when OnEnable and SetContent both enable clicks.
                if (isClickEnableCache == value)
                {
                    return;
                }
                isClickEnableCache = value;

                if (isClickEnableCache)
                {
                    item.OnDown += this.onDown.Invoke;
                    item.OnUp += this.onUp.Invoke;
                    item.OnClick += this.clickPanel;
                }
                else
                {
                    item.OnDown -= this.onDown.Invoke;
                    item.OnUp -= this.onUp.Invoke;
                    item.OnClick -= this.clickPanel;
                }
            }
        }

         
        protected override void OnEnable()
        {
            // Only an available tile reattaches its handlers. A locked tile stays unclickable
            // across disable and enable cycles.
            if (isPanelAvalibleCache)
            {
                isClickEnable = true;
            }
            buttonLeaderboard.OnButtonClick += leaderboardClick;
            ExperienceManager.OnLevelChanged += userLevelChanged;
        }

        protected override void OnDisable()
        {
            if (isPanelAvalibleCache)
            {
                isClickEnable = false;
            }
            buttonLeaderboard.OnButtonClick -= leaderboardClick;
            ExperienceManager.OnLevelChanged -= userLevelChanged;
        }
        
        public void SetContent(LevelInfo level)
        {
            //if not content info about level
            if (!CoreDataShop.AllLevelsInfo.ContainsKey(level.LevelName))
            {
				// A level with no static info leaves the tile as it was, showing whatever content
				// it had before.
				return;
			}
            
            this.levelName = level.LevelName;
            excludeParts = level.ExcludeParts;

            bool levelWasLoaded = CoreData.AllLevel.ContainsKey((int)levelName);
            bool wasPurchased = false;
            bool wasUnlockedByLevel = false;
            bool wasCompleted = false;
            double recordTime = 0;
            float recordMileage = 0;
            // MaxValue stands for an unknown length, so a tile with no saved data shows 0 percent
            // instead of dividing by zero.
            float distanceToFinish = float.MaxValue;
            
            int userLevel = CoreDataShop.AllLevelsInfo[levelName].UserLevelUnlocked;
            bool wasUnlockJustNow = false;

            // get background sprite
            var spriteIndex = backgroundSprite.Collection.GetSpriteIdByName("background_" + (int)levelName, -1); 
            // If there is no background_N sprite for this level id, the tile uses background_1 and
            // planet_1, so it always shows some art.
            if (spriteIndex == -1)
            {
                this.backgroundSprite.SetSprite("background_" + 1);
                 this.iconSprite.SetSprite("planet_" + 1);
            }
            else
            {
                this.backgroundSprite.SetSprite(spriteIndex);
                this.iconSprite.SetSprite("planet_" + (int)levelName);
            }

            
            //learn infomation about srgment
            if(levelWasLoaded)
            {
                LevelData levelInfo = CoreData.AllLevel[(int)this.levelName];
                wasPurchased = levelInfo.Purchased ;
                wasUnlockedByLevel = levelInfo.UnlockedByUserLevel;
                wasCompleted = levelInfo.WasComplete;
                recordMileage = levelInfo.RecordMileage;
                distanceToFinish = levelInfo.MaxLenght;
                // The best time is the last entry of RecordTimePoint, or 0 when none is stored.
                recordTime = (levelInfo.RecordTimePoint.Count > 0) ? levelInfo.RecordTimePoint[levelInfo.RecordTimePoint.Count - 1] : 0;
                
                //NOTE: if dont had flag about wasComplete , but path finished then set flag completed 
                if ((!wasCompleted) &&
                    (System.Math.Abs(distanceToFinish - recordMileage) < 0.01f) && 
                    (recordMileage > 0) && 
                    (distanceToFinish > 0))
                {
                    // A run counts as complete when the record reaches the level length. For
                    // example, length 1000 and record 999.995 differ by 0.005, which is under
                    // 0.01. The flag is only set in memory here.
                    levelInfo.WasComplete = wasCompleted = true;
                }

                if(SplashDevMenu.isLogDebugInfo) Debug.Log("PlanetsPlane.SetContent : current level " + levelName + " was loaded; " +
                    "MaxLength - " + distanceToFinish + " recordMileage - " + recordMileage );

                if(wasPurchased && !wasUnlockedByLevel)
                {
                    // Both flags are forced to true and the level is saved and sent to the server,
                    // so a bought level stays unlocked afterwards.
                    wasPurchased = wasUnlockedByLevel = levelInfo.UnlockedByUserLevel = levelInfo.Purchased = true;

                    CoreDataSaver.SaveLevelByID((int)levelName);
                    SyncManager.SendDataToSrv();
                }
            }

            // learn about level need to unlock level
            if ((ExperienceManager.Level >= userLevel) && (!wasUnlockedByLevel))
            {
                int currentLevelID = (int)this.levelName;
                wasUnlockedByLevel = wasUnlockJustNow = true;
                if (CoreData.AllLevel.ContainsKey(currentLevelID))
                {
                    // Any existing saved entry is replaced by a new LevelData built from the id
                    // with both flags true.
                    CoreData.AllLevel[currentLevelID] = new LevelData(currentLevelID, true, true);
                }
                else
                {
                    CoreData.AllLevel.Add(currentLevelID, new LevelData(currentLevelID, true, true));
                }
                CoreDataSaver.SaveLevelByID((int)this.levelName);
                SyncManager.SendDataToSrv();
            }
            
            //installation of the plane
            if (wasUnlockedByLevel)
            {
                lockedIconSprite.gameObject.SetActive(false);
                buttonLeaderboard.gameObject.SetActive(true);
                backgroundSprite.color = this.bgColor = ColorPresets.NORMAL;
                // Setting this attaches the click handlers and shows the info text, which the
                // following calls then fill in.
                isPanelAvalible = true;

                if (wasCompleted)
                {
                    setCompleteText(recordTime);
                }
                else
                {
                    setRecordText(recordMileage, distanceToFinish);
                }
            }
            else
            {
                lockedIconSprite.gameObject.SetActive(true);
                buttonLeaderboard.gameObject.SetActive(false);
                backgroundSprite.color = this.bgColor = ColorPresets.TRANSPARENT_0_7;
                unlockedOnText.setText(TextPresets.Get(TextPresets.Unlocked_on));
                unlockedLevelText.setText(TextPresets.Get(TextPresets.Plane_new_part_Level) + " " + TextFormatter.FormatNumber(userLevel));
                // Hides the info text and detaches the click handlers, leaving only the lock icon
                // and unlock text.
                isPanelAvalible = false;
            }
        }
        
        #region core functions
        public override void OnEnter()
        {
            openCloseAnimation.Open();
        }

        public override void OnExit()
        {
            openCloseAnimation.Close();
        }

        public void Reset()
        {
            // Jumps the tile to its finished look without animating. The generator uses this for
            // tiles left of the visible area.
            this.doeFade.DOESet(this.bgColor.a);
            this.doeAnim.DOComplete();
        }
        #endregion
        /// <summary>
        /// Runs when the player's experience level changes. It only acts while the tile is locked
        /// and the new level meets this level's requirement.
        /// </summary>
        private void userLevelChanged()
        {
            if (isPanelAvalible) return;

            //learn about level need to unlock level
            if (CoreDataShop.AllLevelsInfo.ContainsKey(levelName))
            {
                int userLevel = CoreDataShop.AllLevelsInfo[levelName].UserLevelUnlocked;
                if (ExperienceManager.Level >= userLevel)
                {
                    isPanelAvalible = true;
                    lockedIconSprite.gameObject.SetActive(false);
                    buttonLeaderboard.gameObject.SetActive(true);
                    backgroundSprite.color = ColorPresets.NORMAL;
                    if (CoreData.AllLevel.ContainsKey((int)this.levelName))
                    {
                        CoreData.AllLevel[(int)this.levelName] = new LevelData((int)this.levelName, true, true);
                    }
                    else
                    {
                        CoreData.AllLevel.Add((int)this.levelName, new LevelData((int)this.levelName, true, true));
                    }
                    // A freshly unlocked level has no progress yet. With the default length of 1
                    // this shows 0% (0m).
                    setRecordText(0.0f);

                    CoreDataSaver.SaveLevelByID((int)levelName);
                    SyncManager.SendDataToSrv();
                }
            }
        }

        private void clickPanel()
        {
            AudioManager.PlayFx(AudioManager.ClipNameID.Click_base);
            CoreData.gameMode = CoreData.GameModes.Normal;
            // The game mode and current level must be set before the scene switch, because the
            // game scene reads them.
            RC2Utill.SetCurrentLevelByMissionId((int)levelName, excludeParts);
            SceneSwitcher.SwitchToScene(SceneSwitcher.Scene.Game, this);
        }

        private void leaderboardClick(object obj)
        {
            // The leaderboard is filled for this level before its page is shown.
            PlanetsLeaderboard.Instance.FillLeaderboard(levelName);
            PageController.MoveToPageFunc(Pages.Instance.PlanetLeaderboard);
        }

        private void setCompleteText(double recordTime)
        {
            if (SplashDevMenu.isLogDebugInfo) Debug.Log("PlanetsPlane.setCompleteText : recordtime " + recordTime);

            // The first line shows the completed text and the second line shows the time. Each
            // line has its own colour code prefix.
            infoText.setText(string.Format("{0}{1}\n{2}{3}", 
                                "^C33FF00FF", 
                                TextPresets.Get(TextPresets.COMPLETED),
                                "^CFFFFFFFF",
                                TextPresets.Get(TextPresets.TIME_N).Replace(TextPresets.NUM, TextFormatter.FormatTimeForStopwatcher(recordTime))));
        }
        private void setRecordText(float record, float maxLenght = 1f)
        {
            // A length of 0 is treated as MaxValue, so the percentage becomes 0 instead of a
            // division by zero.
            if (maxLenght == 0) maxLenght = float.MaxValue;
            // The percentage and metres are cut to whole numbers. For example, a record of 250.7
            // out of 1000 gives "25% (250m)".
            infoText.setText(string.Format("{0}: {1}% ({2}m)", TextPresets.Get(TextPresets.Progress), (int)((record / maxLenght) * 100.0f), (int)record));
        }
    }
}
