/*
 * Shows the end-of-level result splash. On enable it copies CoreData.gameState and asks the
 * current game mode for a LevelEndedConfiguration, using the finish variant or the failure
 * variant. It then saves the flight-time record and the level, fills the texts in updateView and
 * starts the showContent coroutine, which reveals header, fade, hint, checkpoint countdown,
 * reward, result and buttons one after another. buttonIsActive turns true only at the end of that
 * coroutine, so tryClose and the rewarded-video button ignore presses while it runs. Video
 * handlers attach through adEnable late in the sequence, and OnDisable detaches them with the
 * other subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using RC.SDK;
using UnityEngine;

namespace RC.UI
{
    public class SplashLevelEnded : SplashBase
    {
        /// <summary>
        /// Header choices for the splash; GameStateToHeaderType picks one of them from a failure
        /// state.
        /// </summary>
        public enum HeaderType
        {
            pilotDown = 72,
            outOfEnergy = 73,
            timeIsUp = 69,
            levelComplete = 178,
            challengeComplete = 6,
        }

        [Header("Anchors")]
        [SerializeField] private Transform lowerCenterAnchor;
        [SerializeField] private Transform middleLeftAnchorOffset;
        [SerializeField] private Transform middleRightAnchorOffset;
        [SerializeField] private Transform upperCenterAnchor;

        [Header("Header")]
        [SerializeField] private tk2dSprite headerSprite;
        [SerializeField] private tk2dTextMesh hintText;

        [Header("Reward")]
        [SerializeField] private Transform rewardCointainer;
        [SerializeField] private ShadowTextMesh rewardText;

        [Header("Distance")]
        [SerializeField] private Transform distanceContaner;
        [SerializeField] private ShadowTextMesh distanceText;
        [SerializeField] private tk2dSprite bestDistanceIcon;

        [Header("Time")]
        [SerializeField] private Transform timeContaner;
        [SerializeField] private ShadowTextMesh timeText;
        [SerializeField] private ShadowTextMesh deltaTimeText;
        [SerializeField] private tk2dSprite newRecordIcon;

        [Header("Ad")]
        [SerializeField] private Transform adButtonContainer;
        [SerializeField] private ShadowTextMesh adText;
        [SerializeField] private SimpleBtn adButton;
        [SerializeField] private ShadowTextMesh adButtonText;
        [SerializeField] private tk2dBaseSprite adButtonTextIcon;

        [Header("Other")]
        [SerializeField] private GameObject shareVideoContainer;
        [SerializeField] private SimpleBtn watchLevelReplaysButton;
        [SerializeField] private CheckpointLevelEnd checkpointLevelEnd;

        /// <summary>
        /// False from OnEnable until the last step of showContent; while false, the back button,
        /// menu clicks and the video button do nothing.
        /// </summary>
        private bool buttonIsActive;
        /// <summary>
        /// Set in OnEnable from the game mode and cleared in OnDisable; updateView, showContent and
        /// the video handlers all read it, so it must be non-null before updateView runs.
        /// </summary>
        private LevelEndedConfiguration configuration;
        /// <summary>
        /// Either the distance container or the time container, chosen in updateView by the sign of
        /// configuration.time and zoomed in during showContent.
        /// </summary>
        private Transform resultContainer;
        /// <summary>
        /// Copy of the global state taken at enable, so later changes to CoreData.gameState
        /// (restartBtnClick sets restart) don't change which branch the splash shows.
        /// </summary>
        private CoreData.GameState spashGameState;
        /// <summary>
        /// Last value written to adEnable; the setter compares against it so each change adds or
        /// removes the handlers once.
        /// </summary>
        private bool adEnableCache;

        private List<tk2dSpriteFromTexture> spritesFromTexture = new List<tk2dSpriteFromTexture>();
        private List<GameObject> allbtnPhotoSharingList = new List<GameObject>();

        /// <summary>
        /// Write-only switch: true subscribes both rewarded-video handlers, false unsubscribes
        /// them, and writing the current value again does nothing, so showContent's true and
        /// OnDisable's false can't stack duplicate handlers on the events.
        /// </summary>
        private bool adEnable
        {
            set
            {
                if (value != adEnableCache)
                {
                    adEnableCache = value;

                    if (value)
                    {
                        MobMediationSDK.OnAdRewardedSuccess += onAdRewardedVideoResultSuccess;
                        adButton.OnButtonClick += watchVideoBtnClick;
                    }
                    else
                    {
                        MobMediationSDK.OnAdRewardedSuccess -= onAdRewardedVideoResultSuccess;
                        adButton.OnButtonClick -= watchVideoBtnClick;
                    }
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Initialises the tween library and resets its global time scale to 1 so the splash
            // tweens run at normal speed; the object then stays hidden until the splash is opened.
            DOTween.Init();
            DOTween.timeScale = 1;
            gameObject.SetActive(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void OnEnable()
        {
            spashGameState = CoreData.gameState;

            // The checkpoint panel starts hidden at its local origin; showContent zooms it in only
            // for failed runs with a taken checkpoint.
            checkpointLevelEnd.transform.localPosition = Vector3.zero;
            checkpointLevelEnd.gameObject.SetActive(false);

            watchLevelReplaysButton.OnButtonClick += btnWatchLevelReplaysClick;
            // A reset raised by the checkpoint panel closes this splash; OnDisable removes this
            // handler.
            CheckpointLevelEnd.OnReset += CloseSplash;

            if (spashGameState == CoreData.GameState.finish)
            {
                configuration = CoreData.gameMode.SplashLevelEnded_Finish();
            }
            else
            {
                configuration = CoreData.gameMode.SplashLevelEnded_Failure();
            }

            resizeBgFade();

            // Buttons stay inert and loot stays off while the splash is up; OnDisable turns loot
            // back on.
            buttonIsActive = false;
            BaseLoot.EnableLoot = false;

            // The record and the level are saved before the configuration null check, so they are
            // stored even when the splash closes at once.
            saveAirTime();
            CoreDataSaver.SaveCurrentLevel();

            // With no configuration for this game mode there is nothing to show, so the splash
            // closes immediately and no content is prepared.
            if (configuration == null)
            {
                CloseSplash();
                return;
            }

            // Texts are filled and every animated element is hidden before the coroutine begins
            // revealing them.
            updateView();
            setSplashElement();

            StartCoroutine(showContent());

            // The analytics events and the finish sound play only for a finished level; failure
            // runs skip both.
            if (spashGameState == CoreData.GameState.finish)
            {
                appsFlyerSdk();
                AudioManager.PlayFx(AudioManager.ClipNameID.UI_LevelEndFinish);
            }
        }

        /// <summary>
        /// Reverses OnEnable: turns loot back on, drops the configuration, detaches the video
        /// handlers through adEnable and the replay and reset handlers, then destroys the objects
        /// collected in both lists; null entries in the sprite list are skipped.
        /// </summary>
        protected override void OnDisable()
        {
            BaseLoot.EnableLoot = true;
            configuration = null;
            adEnable = false;

            CheckpointLevelEnd.OnReset -= CloseSplash;
            watchLevelReplaysButton.OnButtonClick -= btnWatchLevelReplaysClick;

            foreach (GameObject gameObject in allbtnPhotoSharingList)
            {
                Destroy(gameObject);
            }
            allbtnPhotoSharingList.Clear();

            foreach (tk2dSpriteFromTexture spriteFromTexture in spritesFromTexture)
            {
                if (spriteFromTexture != null)
                {
                    Destroy(spriteFromTexture.gameObject);
                }
            }
            spritesFromTexture.Clear();
        }

        /// <summary>
        /// Maps a failure state to its header; any other state, finish included, falls back to
        /// pilotDown.
        /// </summary>
        public static HeaderType GameStateToHeaderType(CoreData.GameState gameState)
        {
            switch (gameState)
            {
                case CoreData.GameState.pilotDown:
                    return HeaderType.pilotDown;
                case CoreData.GameState.fuelEmpty:
                    return HeaderType.outOfEnergy;
                case CoreData.GameState.timeIsOwer:
                    return HeaderType.timeIsUp;
                default:
                    return HeaderType.pilotDown;
            }
        }

        private void saveAirTime()
        {
            // Stores a new record only when flightTime beats the old one and the run did not end
            // at critical altitude; e.g. a flight of 42.5 over a record of 40 becomes the record,
            // but the same flight ending in criticalAltitude leaves 40.
            if (CoreData.CurrentLevel.flightTime > CoreData.CurrentLevel.recordFlightTime && CoreData.gameState != CoreData.GameState.criticalAltitude)
            {
                CoreData.CurrentLevel.recordFlightTime = CoreData.CurrentLevel.flightTime;
            }
        }

        #region share

        private void setSplashElement()
        {
            // The share-video container is always hidden on open.
            shareVideoContainer.SetActive(false);
        }

        private void btnWatchLevelReplaysClick(object sender)
        {
            // The level name replaces the TEXT placeholder in the replay request URL; with no
            // current level an empty name is inserted.
            var levelName = CoreData.CurrentLevel != null ? CoreData.gameMode.GetLevelNameForShareVideo(CoreData.CurrentLevel.levelID) : string.Empty;
            Application.OpenURL(URLPresets.EveryplayLevelRequest.Replace(TextPresets.TEXT, levelName));

            if (Analytics.Instance != null)
            {
                Analytics.Instance.LogEventWatchReplay(splashName.ToString());
            }
        }
        #endregion

        private void restartBtnClick(object sender)
        {
            CoreData.gameMode.TryRestartGame();
            CoreData.gameState = CoreData.GameState.restart;
        }

        #region rewarded video

        /// <summary>
        /// Ignored until the reveal finishes; if the configured ad zone has no video available, the
        /// click does nothing.
        /// </summary>
        private void watchVideoBtnClick(object obj)
        {
            if (!buttonIsActive)
            {
                return;
            }
            if (MobMediationSDK.IsRewardedVideoAvalible(configuration.adZone))
            {
                if (SplashDevMenu.isLogDebugInfo)
                {
                    Debug.Log("SplashLevelEnded.watchVideoBtnClick : ShowRewardedVideo");
                }
                MobMediationSDK.ShowRewardedVideo(configuration.adZone, splashName.ToString());
            }
        }

        /// <summary>
        /// Runs the configuration's reward callback if one is set, then hides the ad button
        /// container.
        /// </summary>
        private void onAdRewardedVideoResultSuccess()
        {
            if (configuration.onAdRewardedVideoResultSuccess != null)
            {
                configuration.onAdRewardedVideoResultSuccess.Invoke();
            }

            adButtonContainer.gameObject.SetActive(false);

            if (SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("SplashLevelEnded.SplashLevelEnded : RewardedVideo complete");
            }

        }

        #endregion rewarded video

        /// <summary>
        /// Used by both the back button and the menu click: returns false while the reveal is
        /// running, otherwise notifies the game mode of the click, closes the splash and returns
        /// true.
        /// </summary>
        private bool tryClose()
        {
            if (!buttonIsActive)
            {
                return false;
            }

            CoreData.gameMode.SplashLevelEnded_Click();
            CloseSplash();

            return true;
        }

        public override bool AndroindBackButtonPress()
        {
            return tryClose();
        }

        protected override void menuUIItemClick()
        {
            tryClose();
        }

        /// <summary>
        /// Deactivates every animated element, including the base class's fade sprite, so
        /// showContent can reveal each one from a hidden state; the checkpoint panel and share
        /// container are handled in OnEnable and setSplashElement.
        /// </summary>
        private void hideAll()
        {
            fadeSlicedSprite.gameObject.SetActive(false);
            lowerCenterAnchor.gameObject.SetActive(false);
            middleLeftAnchorOffset.gameObject.SetActive(false);
            middleRightAnchorOffset.gameObject.SetActive(false);

            adButtonContainer.gameObject.SetActive(false);
            rewardCointainer.gameObject.SetActive(false);
            headerSprite.gameObject.SetActive(false);
            hintText.gameObject.SetActive(false);
            distanceContaner.gameObject.SetActive(false);
            bestDistanceIcon.gameObject.SetActive(false);
            timeContaner.gameObject.SetActive(false);
            deltaTimeText.gameObject.SetActive(false);
            newRecordIcon.gameObject.SetActive(false);
        }

        private void updateView()
        {
            hideAll();

            // A negative time marks a distance-based run, so the distance container shows the
            // distance with an "m" suffix and the best-distance badge; otherwise the time
            // container shows the stopwatch time.
            if (configuration.time < 0)
            {
                resultContainer = distanceContaner;
                distanceText.setText(configuration.distance.FormatNumber() + "m");
                bestDistanceIcon.gameObject.SetActive(configuration.isDistanceBest);
            }
            else
            {
                resultContainer = timeContaner;
                timeText.setText(TextPresets.Get(TextPresets.TIME_N).Replace(TextPresets.NUM, configuration.time.FormatTimeForStopwatcher()), ColorPresets.NORMAL);

                // deltaTime is shown against the previous time: positive gets "+" in magenta,
                // negative gets "-" with its absolute value in light green plus the new-record
                // icon, and zero shows neither; e.g. -1.5 is formatted from 1.5 after the minus
                // sign.
                if (configuration.deltaTime > 0)
                {
                    deltaTimeText.gameObject.SetActive(true);
                    deltaTimeText.setText("+" + configuration.deltaTime.FormatTimeForStopwatcher(), ColorPresets.MAGENTA);
                }
                else if (configuration.deltaTime < 0)
                {
                    newRecordIcon.gameObject.SetActive(true);
                    deltaTimeText.gameObject.SetActive(true);
                    deltaTimeText.setText("-" + (-configuration.deltaTime).FormatTimeForStopwatcher(), ColorPresets.LIGHT_GREEN);
                }
            }

            // Coins and xp both positive give two lines, e.g. coins 150 and xp 20 give "+150" with
            // the coin marker, a line break, then "+20xp"; one positive value gives one line;
            // neither leaves the text empty, which makes showContent skip the reward step.
            string reward = string.Empty;
            if (configuration.coins > 0)
            {
                if (configuration.xp > 0)
                {
                    reward = string.Format("+{0}{1}\n+{2}xp", configuration.coins.FormatNumber(), TextPresets.COINS, configuration.xp.FormatNumber());
                }
                else
                {
                    reward = "+" + configuration.coins.FormatNumber() + TextPresets.COINS;
                }
            }
            else if (configuration.xp > 0)
            {
                reward = "+" + configuration.xp.FormatNumber() + "xp";
            }

            rewardText.setText(reward);

            // A null hint becomes empty text, so showContent's emptiness check skips the hint
            // step.
            if (configuration.hintText == null)
            {
                hintText.text = string.Empty;
            }
            else
            {
                hintText.text = configuration.hintText;
            }

            // Ad text, button label and icon layout are set only when the configuration enables
            // the ad; otherwise the container stays hidden from hideAll.
            if (configuration.enableAdButton)
            {
                adText.setText(configuration.adButtonText);
                adButtonContainer.gameObject.SetActive(true);
                adButtonText.setText(TextPresets.Get(TextPresets.WATCH_VIDEO));
                RC2.RC2Utill.PositionIconAndText(adButtonTextIcon, adButtonText.MainMesh, RC2.RC2Utill.Anchor.Middle, 0.1f, true, true);
            }

            // The replay button appears only for runs that did not finish, and only if the game
            // mode allows it.
            watchLevelReplaysButton.gameObject.SetActive(spashGameState != CoreData.GameState.finish && CoreData.gameMode.SplashLevelEnd_WatchReplayBtn);
        }

        private void appsFlyerSdk()
        {
            // Milestone events go out only when the finished-level count is exactly 1, 7 or 30,
            // and per-level events only for the three levels listed below; other counts and levels
            // send nothing.
            switch (CoreData.MainData.CountOfFinishingLevels)
            {
                case 1:
                    AppsFlyerSDK.SendEvent(AppsFlyerSDK.EventName.completed_runs_1);
                    break;
                case 7:
                    AppsFlyerSDK.SendEvent(AppsFlyerSDK.EventName.completed_runs_7);
                    break;
                case 30:
                    AppsFlyerSDK.SendEvent(AppsFlyerSDK.EventName.completed_runs_30);
                    break;
            }

            switch ((Level.Level.LevelName)CoreData.CurrentLevel.levelID)
            {
                case Level.Level.LevelName.Mercury:
                    AppsFlyerSDK.SendEvent(AppsFlyerSDK.EventName.completed_mercury);
                    break;
                case Level.Level.LevelName.Venus:
                    AppsFlyerSDK.SendEvent(AppsFlyerSDK.EventName.completed_venus);
                    break;
                case Level.Level.LevelName.Earth:
                    AppsFlyerSDK.SendEvent(AppsFlyerSDK.EventName.completed_earth);
                    break;
            }
        }

        private IEnumerator showContent()
        {
            yield return null; // wait one frame before setting header by sprite id

            // The configuration's headerSprite value is cast to int and used as the sprite id.
            headerSprite.SetSprite((int)configuration.headerSprite);

            var headerSpriteTransform = headerSprite.transform;
            var oldLocalPosition = headerSpriteTransform.localPosition;
            // The header starts at y = -ScreenHeightPerUnits/2 at the ZOOM_0_5 preset scale, grows
            // to 1.5 over 0.1 s, settles to 1 over 0.2 s, then moves back to its saved position
            // over 0.3 s.
            headerSpriteTransform.localPosition = new Vector3(oldLocalPosition.x, -CameraConfig.ScreenHeightPerUnits / 2, oldLocalPosition.z);
            headerSpriteTransform.localScale = ScalePresets.ZOOM_0_5;
            headerSpriteTransform.gameObject.SetActive(true);
            headerSpriteTransform.DOScale(1.5f, 0.1f).SetEase(Ease.Linear);
            yield return new WaitForSeconds(0.1f);

            headerSpriteTransform.DOScale(1f, 0.2f).SetEase(Ease.Linear);
            yield return new WaitForSeconds(0.2f);

            // The move back is not awaited, so it runs alongside the fade that follows.
            headerSpriteTransform.DOLocalMove(oldLocalPosition, 0.3f).SetEase(Ease.Linear);
            // 2. show fade
            yield return AnimationPresets.ShowWithFade(fadeSlicedSprite, 0.3f);

            // 3. show hint
            if (!hintText.text.Equals(string.Empty))
            {
                yield return AnimationPresets.ShowWithFade(hintText, 0.2f);
            }

            // 4. show checkpoint info
            if (spashGameState != CoreData.GameState.finish && CheckPoint.LastTakenCheckpoint != null)
            {
                // Only a run that did not finish and has a taken checkpoint plays the panel: zoom
                // in, its countdown, then zoom out.
                yield return AnimationPresets.ShowWithZoom(checkpointLevelEnd.transform, 0.2f);
                yield return checkpointLevelEnd.CountdownAnimation();
                yield return AnimationPresets.HideWithZoom(checkpointLevelEnd.transform, 0.2f);
            }

            // 5. show reward info
            if (!rewardText.text.Equals(string.Empty))
            {
                yield return AnimationPresets.ShowWithZoom(rewardCointainer, 0.2f);
            }

            // 6. show timer / distance
            if (resultContainer == null)
            {
                // A missing result container is logged with the splash name and game mode id, and
                // this step is skipped so the rest of the sequence still runs.
                Debug.LogWarning("SplashLevelEnded.showContent (951654) : name:" + name + " gameMode.Id:" + CoreData.gameMode.Id);
            }
            else
            {
                yield return AnimationPresets.ShowWithZoom(resultContainer, 0.2f);
            }

            // 7. show button
            if (configuration.enableAdButton)
            {
                // The right anchor slides in only when the ad button is enabled; the left anchor
                // always slides in.
                yield return AnimationPresets.ShowMoveX(middleRightAnchorOffset, 8f, 0.2f);
            }

            yield return AnimationPresets.ShowMoveX(middleLeftAnchorOffset, -8f, 0.2f);

            // Video handlers attach only once the ad anchor is on screen, though clicks still wait
            // for buttonIsActive at the end.
            adEnable = true;

            yield return AnimationPresets.ShowWithZoom(lowerCenterAnchor, 0.2f);

            // Recording is paused before input is enabled.
            EveryplaySDK.PauseRecording();

            // Last step: from here on, back, menu and video clicks are accepted.
            buttonIsActive = true;
        }
    }
}
