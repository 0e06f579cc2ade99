/*
 * Shows a card for one challenge type with its art and description, and runs a small lock and
 * unlock state machine. The private status setter refreshes the lock icon, fade and progress text
 * on every assignment. Only when the state changes does it remove the old state's input handlers
 * and add the new state's. When ready it listens for a tap to unlock, when unlocking it plays the
 * unlock animation, and when unlocked it handles press, release and click. The unlock finishes
 * through the animation's OnComplete, which sets UNLOCKED and stores a PlayerPrefs flag. Clicking
 * an unlocked card loads its mode into the tier page and navigates there.
 */
using RC.UI;
using UnityEngine;

namespace RC2
{
    public class ChallengeTypePlane : BasePlane
    {
        [SerializeField]
        tk2dSprite lockIcon;
        [SerializeField]
        tk2dSprite fade;
        [SerializeField]
        tk2dSprite title;
        [SerializeField]
        tk2dSprite icon;
        [SerializeField]
        ShadowTextMesh infoText;
        [SerializeField]
        ShadowTextMesh progressText;
        [SerializeField]
        PlaneAnimation planeAnimation;
        [SerializeField]
        DOEOpeningClosing openCloseAnimation;

        static ChallengeTypePlane _instance;

        tk2dUIItem item;

        /// <summary>
        /// Starts as an empty lambda, so it can be invoked without a null check.
        /// </summary>
        public System.Action<RC.GameModeChallenges> OnPanelClick = (RC.GameModeChallenges a) => { };

        RC.GameModeChallenges gameMode;
        int rankToUnlock;

        public static ChallengeTypePlane Instance { get {
                if(_instance == null)
                    _instance = FindObjectOfType<ChallengeTypePlane>();
                return _instance;
            }
        }

        void Awake()
        {
            _instance = this;
            item = GetComponent<tk2dUIItem>();
        }

        /// <summary>
        /// Returning to LOCKED on disable unhooks whatever handlers the previous state added.
        /// </summary>
        void OnDisable()
        {
            status = PlaneAnimation.Status.LOCKED;
        }
        
        PlaneAnimation.Status statusCache;
        PlaneAnimation.Status status
        {
            get
            {
                return statusCache;
            }
            set
            {
                switch(value)
                {
                    case PlaneAnimation.Status.LOCKED:
                        lockIcon.gameObject.SetActive(true);
                        fade.gameObject.SetActive(true);
                        // rankToUnlock is set to 0 by SetContent.
                        progressText.setText(TextPresets.Get(TextPresets.Unlocked_on_rank).Replace(TextPresets.NUM, rankToUnlock.ToString()));
                        break;
                    case PlaneAnimation.Status.UNLOCKED:
                        lockIcon.gameObject.SetActive(false);
                        fade.gameObject.SetActive(false);
                        progressText.setText(TextPresets.GetFormat("{0}: "+gameMode.ChallengeData.CompletedCount+"/"+gameMode.ChallengeData.LevelsStatus.Length, new [] { TextPresets.Progress }));
                        break;
                    // Any state other than LOCKED and UNLOCKED keeps the locked visuals but shows
                    // progress.
                    default:
                        lockIcon.gameObject.SetActive(true);
                        fade.gameObject.SetActive(true);
                        progressText.setText(TextPresets.GetFormat("{0}: "+gameMode.ChallengeData.CompletedCount+"/"+gameMode.ChallengeData.LevelsStatus.Length, new [] { TextPresets.Progress }));
                        break;
                }

                // Visuals refresh on every assignment, but handlers are rewired only on a change,
                // so a repeated value never adds the same handler twice.
                if (statusCache == value)
                    return;

                // Undoes the setup of the state being left.
                switch (statusCache)
                {
                    case PlaneAnimation.Status.UNLOCKED:
                        item.OnDown -= downPanel;
                        item.OnUp -= upPanel;
                        item.OnClick  -= clikPanel;
                        break;
                    case PlaneAnimation.Status.READY_TO_BE_UNLOCKED:
                        item.OnClick  -= unlocking;
                        planeAnimation.Reset();
                        break;
                    case PlaneAnimation.Status.UNLOCKING:
                        planeAnimation.Reset();
                        break;
                    default:
                        break;
                }

                statusCache = value;

                switch (statusCache)
                {
                    case PlaneAnimation.Status.UNLOCKED:
                        item.OnDown += downPanel;
                        item.OnUp += upPanel;
                        item.OnClick  += clikPanel;
                        // The flag is keyed by the challenge name, for example "TierWasUnlocked_"
                        // followed by that name.
                        PlayerPrefs.SetInt("TierWasUnlocked_" + gameMode.ChallengeName, 1);
                        break;
                    case PlaneAnimation.Status.READY_TO_BE_UNLOCKED:
                        item.OnClick  += unlocking;
                        planeAnimation.ReadySync();
                        break;
                    case PlaneAnimation.Status.UNLOCKING:
                        // This is a one-shot subscription, because onCompleteUnlocking removes
                        // itself before switching to UNLOCKED.
                        planeAnimation.OnComplete += onCompleteUnlocking;
                        planeAnimation.Unlock();
                        break;
                    default:
                        break;
                }
            }
        }

        public void SetContent(RC.Level.Level.LevelType type)
        {
            // Only Moons maps to a mode here. Any other type leaves gameMode as it was, and while
            // it is null the method returns before touching the visuals.
            switch (type)
            {
                case RC.Level.Level.LevelType.Moons:
                    gameMode = RC.CoreData.GameModes.Moon;
                    break;
            }
            if (gameMode == null)
                return;
            
            string challengeName = gameMode.ChallengeName;
            // Sprite and text keys are all built from the challenge name, so each challenge needs
            // matching background, planet, title and description entries.
            backgroundSprite.SetSprite("background_" + challengeName);
            icon.SetSprite("planet_" + challengeName);
            title.SetSprite("title_" + challengeName);
            rankToUnlock = 0;
            infoText.setText(TextPresets.Get(TextPresets.Description_of_challenge + challengeName));
        }

        public override void OnEnter()
        {
            openCloseAnimation.Open();
        }

        public override void OnExit()
        {
            openCloseAnimation.Close();
        }

        void unlocking()
        {
            status = PlaneAnimation.Status.UNLOCKING;
        }

        void onCompleteUnlocking()
        {
            planeAnimation.OnComplete -= onCompleteUnlocking;
            status = PlaneAnimation.Status.UNLOCKED;
        }

        void downPanel()
        {
            planeAnimation.Down();
        }

        void upPanel()
        {
            planeAnimation.Up();
        }

        void clikPanel()
        {
            // Loads this card's mode into the tier page before navigating, so the page shows this
            // challenge's tiers.
            ChallengeTierGenerator.Instance.UpdateContent(gameMode);
            PageController.MoveToPageFunc(Pages.Instance.TiersOfChallengesMenu);
        }
    }
}
