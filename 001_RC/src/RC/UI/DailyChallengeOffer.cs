/*
 * Shows a daily challenge offer. While the daily challenge cooldown timer is active, it shows a
 * locked background with the remaining time; otherwise it shows a Play button. The first instance
 * to wake becomes the static template that Instantiate clones. OnEnable localizes the texts,
 * subscribes the click handler and refreshes the state, Update refreshes it about once a second,
 * and OnDisable removes the handler so repeated enabling does not stack subscriptions. A Play
 * click with the timer inactive switches the game mode to daily challenges with a random challenge
 * id, asks for the game scene and installs a fresh level parameter.
 */
using RC.Currency;
using RC.DataItem;
using RC.RoverPart;
using RC.SDK;
using System;
using UnityEngine;

namespace RC.UI
{
    public class DailyChallengeOffer : BaseWindow
    {
        private DailyChallengeOffer()
        {
        }

        /// <summary>
        /// Returns the template captured in Awake; it stays null until some instance has woken.
        /// </summary>
        public static DailyChallengeOffer instance
        {
            get
            {
                return DailyChallengeOffer.instanceCache;
            }
        }

        /// <summary>
        /// Clones the first instance seen in Awake; activating the clone runs its Awake, which hides
        /// it again, so the caller shows it with OpenSplash. Returns null when no instance has woken
        /// yet.
        /// </summary>
        public static DailyChallengeOffer Instantiate(Vector3 localPosition, Transform parentTransform = null)
        {
            if (DailyChallengeOffer.instanceCache != null)
            {
                DailyChallengeOffer dailyChallengeOffer = UnityEngine.Object.Instantiate<DailyChallengeOffer>(DailyChallengeOffer.instanceCache);
                dailyChallengeOffer.transform.parent = parentTransform;
                dailyChallengeOffer.transform.localPosition = localPosition;
                dailyChallengeOffer.gameObject.SetActive(true);
                return dailyChallengeOffer;
            }
            return null;
        }

        protected override void Awake()
        {
            base.Awake();
            if (DailyChallengeOffer.instanceCache == null)
            {
                DailyChallengeOffer.instanceCache = base.gameObject.GetComponent<DailyChallengeOffer>();
            }
            // Starts hidden; it is shown through the splash controller (OpenSplash).
            base.gameObject.SetActive(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            this.btn_play.SetText(TextPresets.Get(TextPresets.Play), 0.65f);
            this.headerTextMesh.text = TextPresets.Get(TextPresets.Complete_daily_challenge_and_get_rewards);
            this.btn_play.OnButtonClick += this.playActionClick;
            this.updateTimerButtonState();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            this.btn_play.OnButtonClick -= this.playActionClick;
        }

        protected override void Update()
        {
            base.Update();
            // The check runs before the increment and the leftover is dropped. With 0.3 s frames
            // the timer reads 0, 0.3, 0.6, 0.9, 1.2, so the refresh happens on the fifth frame and
            // counting restarts from 0.
            if (this.realTimer >= DailyChallengeOffer.UPDATE_TIME)
            {
                this.realTimer = 0f;
                this.updateTimerButtonState();
            }
            this.realTimer += Time.deltaTime;
        }

        private void playActionClick(object sender)
        {
            // Guards the click itself, because the button is only hidden on the next refresh, up
            // to a second after the timer starts.
            if (!GameModeDailyChallenges.Timer.IsActive)
            {
                CoreData.gameMode = CoreData.GameModes.DailyChallenges;
                (CoreData.gameMode as GameModeDailyChallenges).ChallengeId = ChallengeData.GetNextRandomDailyChallenge;
                SceneSwitcher.SwitchToScene(SceneSwitcher.Scene.Game, this);
                // The LevelParam is stored in CoreData before its fields are filled, so the same
                // object seen through CurrentLevel gets level 1 and zeroed records.
                RC.Level.LevelParam levelParam = new RC.Level.LevelParam();
                CoreData.CurrentLevel = levelParam;
                levelParam.levelID = 1;
                levelParam.recordMileage = 0f;
                levelParam.recordFlightTime = 0f;
                levelParam.userLevel = 0;
            }
        }

        /// <summary>
        /// Swaps between the locked view with a countdown and the Play button.
        /// </summary>
        private void updateTimerButtonState()
        {
            if (GameModeDailyChallenges.Timer.IsActive)
            {
                this.lockedBackground.gameObject.SetActive(true);
                this.btn_play.gameObject.SetActive(false);
                this.timerTextMesh.text = GameModeDailyChallenges.Timer.RemainingToHHMMSS();
                // Called after every text change because the countdown's width changes and the
                // icon is laid out relative to the text.
                RC2.RC2Utill.PositionIconAndText(this.timerSprite, this.timerTextMesh, RC2.RC2Utill.Anchor.Middle, 0.1f, false, false);
                return;
            }
            this.lockedBackground.gameObject.SetActive(false);
            this.btn_play.gameObject.SetActive(true);
        }

        /// <summary>
        /// When a splash controller exists, closing goes through it by splash name; otherwise the
        /// object is only deactivated.
        /// </summary>
        public override void CloseSplash()
        {
            if (SplashController.Instance != null)
            {
                SplashController.Instance.CloseSplash(this.splashName);
                return;
            }
            base.gameObject.SetActive(false);
        }

        /// <summary>
        /// Left empty, so the base menu-item handling does not run for this window.
        /// </summary>
        protected override void menuUIItemClick()
        {
        }

        [SerializeField]
        private SimpleBtn btn_play;
        [SerializeField]
        private tk2dTextMesh headerTextMesh;
        [SerializeField]
        private tk2dSprite lockedBackground;
        [SerializeField]
        private tk2dTextMesh timerTextMesh;
        [SerializeField]
        private tk2dSprite timerSprite;
        /// <summary>
        /// Seconds between refreshes of the countdown and the button state.
        /// </summary>
        private static readonly float UPDATE_TIME = 1f;
        private float realTimer;
        private static DailyChallengeOffer instanceCache;
    }
}
