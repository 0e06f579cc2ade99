/*
 * Shows one full-screen tier page: up to ten challenge level buttons in a 5-by-2 grid, plus a text
 * giving either the level needed to unlock the tier or the reward per completed level. Init builds
 * the button set on the prefab, and SetContent picks this tier's level range from the generator's
 * current mode. UpdateView then pushes level statuses to the buttons and sets the tier caption.
 * Locking and unlocking change the tier's level range in ChallengeData, and the animated unlock
 * staggers the button animations in a coroutine. Provide unlocks tiers directly in data when the
 * generator is not showing the requested mode, and otherwise animates the generator's planes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using RC;
using RC.UI;

namespace RC2
{
    public class ChallengeTierPlane : BasePlane
    {
        [Header("For buttons of level")]
        [SerializeField]
        ChallengeLevelButton buttonPref;
        [SerializeField]
        Transform container;
        [Header("For informations")]
        [SerializeField]
        ShadowTextMesh numberTierText;
        [SerializeField]
        tk2dTextMesh    lockTierInfoText;
        [SerializeField]
        tk2dTextMesh    unlockTierInfoText;
        [Header("Animation controll")]
        [SerializeField]
        UnityEngine.Events.UnityEvent onReadyToBeUnlock;
        [SerializeField]
        UnityEngine.Events.UnityEvent onReset;

        [SerializeField][HideInInspector]
        ChallengeLevelButton[] buttons;

        ChallengeData challengeData;
        int startLevelId;
        int countOfActiveButtons;
        int tierNumber;

        float width;
        public override float Width { get{ return width; } }
        float height;
        public override float Height { get{ return height; } }
        public override float Border { get{ return 0; } }

        void Awake()
        {
            UpdateSize();
        }

        public void Init()
        {
            buttonPref.transform.parent = container;
            // The prefab button itself becomes button 0, and the other nine are clones of it.
            buttons = new ChallengeLevelButton[10];
            buttons[0] = buttonPref;

            for(int i = 1; i < buttons.Length; ++i)
            {
                buttons[i] = Instantiate(buttonPref);
            }

            for(int i = 0; i < buttons.Length; ++i)
            {
                var btn = buttons[i];
                btn.transform.parent = container;

                int row = i / 5;
                int col = i % 5;

                btn.name = "Level "+i;
                // Columns 0 to 4 map to x offsets of -2 to +2 button widths, row 0 to y +0.5
                // height and row 1 to -0.5. For example, i = 7 is row 1, column 2, which gives x 0
                // and y -0.5 × Height.
                btn.transform.localPosition = new Vector3((col + .5f - 2.5f) * buttonPref.Width, (1 - row - .5f) * buttonPref.Height);
            }
        }

        void OnDisable()
        {
            // Assigning null through the setter stops any running unlock animation when the plane
            // is disabled.
            animationCoroutine = null;
        }

        public void UnlockTier()
        {
            unlockLevels();

            updateLevelButtons();
        }

        public void AnimatedUnlockTier()
        {
            unlockLevels();

            updateTextInfo();

            animationCoroutine = StartCoroutine(animatedShowLevels());
        }

        public void LockTier()
        {
            lockLevels();

            updateLevelButtons();
        }

        /// <summary>
        /// Example: with 25 levels, start 20 gives 5 active buttons and tier 3. A start at or past
        /// the level count gives an empty tier with no buttons and tier number 1.
        /// </summary>
        public void SetContent(int start)
        {
            challengeData = ChallengeTierGenerator.Instance.GameMode.ChallengeData;
            int levelsCount = challengeData.LevelsStatus.Length;

            if (start >= levelsCount)
            {
                countOfActiveButtons = startLevelId = 0;
                tierNumber = 1;
                return;
            }

            startLevelId = start;
            countOfActiveButtons = Mathf.Min(levelsCount - startLevelId, buttons.Length);
            int symbToSkip = startLevelId / 10;
            tierNumber = symbToSkip + 1;
        }

        public ChallengeData.ChallengeStatus TierStatus { get
            {
                return challengeData.GetTierStatus(tierNumber);
            }
        }

        public void UpdateView()
        {
            updateLevelButtons();
            numberTierText.setText(TextPresets.GetFormat("{0} "+tierNumber, new [] { TextPresets.Tier }));
        }

        public void UpdateSize()
        {
            width = CameraConfig.ScreenWidthPerUnits;
            height = CameraConfig.ScreenHeightPerUnits;
        }

        /// <summary>
        /// With tierNumbere 2 and a different mode shown, levels 0 to 19 are unlocked in data with
        /// no animation. Otherwise planes 0 and 1 of the generator play the animated unlock, and
        /// the loop stops early when GetPlane returns null.
        /// </summary>
        public static void Provide(RC.CoreData.GameModeId id, int tierNumbere)
        {
            if (RC.UI.SplashDevMenu.isLogDebugInfo)
                Debug.Log("ChallengeTierPlane.Provide : Tier GameModeId : "+id+",  tierNumbere : "+tierNumbere);

            var gtg = ChallengeTierGenerator.Instance;
            
            if (gtg == null || gtg.GameMode == null || gtg.GameMode.Id != id)
            {
                GameModeChallenges gm = CoreData.GameModes.get(id) as GameModeChallenges;
                ChallengeData cd = gm.ChallengeData;
                cd.UnlockLevels(0, tierNumbere * 10, true);
            }
            else
            {
                int i = 0;
                ChallengeTierPlane plane = gtg.GetPlane(i);

                while (plane != null && i < tierNumbere)
                {
                    plane.AnimatedUnlockTier();
                    plane = gtg.GetPlane(++i);
                }
            }
        }

        void updateLevelButtons()
        {
            ChallengeData.ChallengeStatus[] levelsStatus = challengeData.LevelsStatus;

            for (int i = 0; i < countOfActiveButtons; i++)
            {
                int localIndex = startLevelId + i;
                // Buttons show 1-based level numbers, so level index 20 is labelled 21.
                buttons[i].SetContent(localIndex+1, levelsStatus[localIndex]);
            }

            // Hides the leftover buttons when the tier has fewer than ten levels.
            for (int i = countOfActiveButtons; i < buttons.Length; i++)
            {
                buttons[i].gameObject.SetActive(false);
            }

            updateTextInfo();
        }

        void updateTextInfo()
        {
            if (TierStatus == ChallengeData.ChallengeStatus.LOCKED)
            {
                unlockTierInfoText.gameObject.SetActive(false);
                lockTierInfoText.gameObject.SetActive(true);
                lockTierInfoText.text = TextPresets.Get(TextPresets.ReachLevelToUnlockTier).Replace(TextPresets.NUM, GameModeChallenges.GetLevelToUnlockTier(tierNumber).ToString());
            }
            else
            {
                lockTierInfoText.gameObject.SetActive(false);
                unlockTierInfoText.gameObject.SetActive(true);
                int reward = challengeData.GetRewardOfTier(tierNumber);
                unlockTierInfoText.text = TextPresets.Get(TextPresets.Each_completed_level_gives).Replace("{1}",reward.ToString());
            }
        }

        void unlockLevels()
        {
            challengeData.UnlockLevels(startLevelId, countOfActiveButtons, true);
        }

        void lockLevels()
        {
            challengeData.LockLevels(startLevelId, countOfActiveButtons);
        }

        Coroutine animationCoroutineCache;
        /// <summary>
        /// Write-only property. Each assignment first stops the previously stored coroutine, so at
        /// most one unlock animation runs per plane.
        /// </summary>
        Coroutine animationCoroutine
        {
            set
            {
                if (animationCoroutineCache != null)
                    StopCoroutine(animationCoroutineCache);
                
                animationCoroutineCache = value;
            }
        }


        IEnumerator animatedShowLevels()
        {
            // Starts the unlock animation one column at a time, pairing the top button i with the
            // bottom button i + 5. The five steps are 0.05 s apart.
            for (int i = 0; i < 5; ++i)
            {
                if (i < buttons.Length)
                {
                    var button = buttons[i];
                    button.StatusOfLevelButton = ChallengeLevelButton.LevelButtonStatus.UNLOCKING;
                }
                
                if (i + 5 < buttons.Length)
                {
                    var button = buttons[i + 5];
                    button.StatusOfLevelButton = ChallengeLevelButton.LevelButtonStatus.UNLOCKING;
                }
                
                yield return new WaitForSeconds(0.05f);
            }
        }
    }
}
