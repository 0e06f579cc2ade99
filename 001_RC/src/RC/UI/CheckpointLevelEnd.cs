/*
 * Drives the checkpoint offer on the level-end screen: a countdown of about ten seconds during
 * which the player can restart from the last taken checkpoint by paying crystals or by watching a
 * rewarded video. OnEnable wires the buttons, reads CheckPoint.LastTakenCheckpoint and primes the
 * timer; CountdownAnimation, started as a coroutine from outside, runs the timer until it expires
 * or close sets skipCheckpoint. The pause flag is shared by the purchase and ad callbacks to
 * freeze the timer while a video plays or a purchase cannot go through. A successful purchase or
 * rewarded video ends in ResetAllParams, which restores the level state saved in the checkpoint
 * and returns to play.
 */
using System.Collections;
using UnityEngine;
using RC.SDK.AdNetwork;
using RC.SDK;
using RC.Currency;
using RC.Level;
using RC.CarElement;

namespace RC.UI
{
    public class CheckpointLevelEnd : MonoBehaviour
    {
        /// <summary>
        /// Full distance between the two button centres; each button sits half of it from the
        /// centre, e.g. 5.4 puts them at x = 2.7 and x = -2.7.
        /// </summary>
        [SerializeField]private float spaceBetweenButtons = 5.4f; //Margin from center
        //Parameter of timer
        private const float TIME_TO_SKIP_CHECKPOINT = 9.999f; 
        
        [Header("Ad")]
        [SerializeField] private SimpleBtn adButton;
        [SerializeField] private ShadowTextMesh adButtonText;
        [SerializeField] private tk2dBaseSprite adButtonTextIcon;
        [Header("Circle Bar")]
        [SerializeField] private CircleBar circleBar;
        [SerializeField] private ShadowTextMesh counterText;
        [Header("Other")]
        [SerializeField] private tk2dUIItem item;
        [SerializeField] private SimpleBtn crystalsButton;

        public  static event  CheckPoint.CheckPointAction OnCheckpointStartLoading;// invokes when check point is applied, passes triggered checkpoint
        /// <summary>
        /// Raised at the end of ResetAllParams after the level state has been restored; it starts
        /// with an empty delegate so it can be invoked without a null check.
        /// </summary>
        public static event System.Action OnReset = delegate {};

        //Params for core
        private CheckPoint checkPoint;              //Checkpoint that will load if you continue playing
        private float secondsToEnd;                 //Becomes from maxseconds to 0.
        private bool pause;                         //If timer in a pause and video in playing/checkpoint in open
        /// <summary>
        /// Set by close or when no checkpoint exists; the countdown loop stops at its next
        /// condition check.
        /// </summary>
        private bool skipCheckpoint;    
        /// <summary>
        /// Setting this always lays out the buttons, side by side when the ad is offered and the
        /// crystals button centred otherwise, but subscribes or unsubscribes the ad and click
        /// handlers only when the value differs from adEnableCache, so repeated enables never
        /// register a handler twice.
        /// </summary>
        private bool adEnable
        {
            set
            {
                if (value)
                {
                    adButton.gameObject.SetActive(true);
                    adButton.transform.localPosition = new Vector3(spaceBetweenButtons/2, 0, 0);
                    crystalsButton.transform.localPosition = new Vector3(-spaceBetweenButtons/2, 0, 0);
                }
                else
                {
                    adButton.gameObject.SetActive(false);
                    crystalsButton.transform.localPosition = Vector3.zero;
                }
                if (value == adEnableCache) 
                    return;
                adEnableCache = value;
                if (value)
                {
                    MobMediationSDK.OnAdRewardedSuccess += onAdRewardedVideoResultSuccess;
                    MobMediationSDK.OnAdVideoFinished += onAdRewardedVideoFinished;
                    adButton.OnButtonClick += watchVideoBtnClick;
                }
                else
                {
                    MobMediationSDK.OnAdRewardedSuccess -= onAdRewardedVideoResultSuccess;
                    adButton.OnButtonClick -= watchVideoBtnClick;
                    MobMediationSDK.OnAdVideoFinished -= onAdRewardedVideoFinished;
                }
            }
        }
        /// <summary>
        /// Last value applied through adEnable; starts false, matching the unsubscribed state.
        /// </summary>
        private bool adEnableCache;
        void OnEnable ()
        {
            adEnable = MobMediationSDK.IsRewardedVideoAvalible(MobMediationManager.ADZones.failCheckpoint);

            skipCheckpoint = false;
            crystalsButton.OnButtonClick += checkPointButtonCrystalsClick;
            item.OnClick += close;
            checkPoint = CheckPoint.LastTakenCheckpoint;
            // No checkpoint to offer: the timer is marked finished and the bar drawn full, so
            // CountdownAnimation skips its loop.
            if (checkPoint == null)
            {
                pause = false;
                skipCheckpoint = true;
                secondsToEnd = 0;
                counterText.setText("0");
                circleBar.AngleLength = 360f;
            }
            else
            {
                crystalsButton.SetText(checkPoint.PriceInCrystalsOfCheckpoint() + TextPresets.CRYSTALS, 0.65f);
                adButtonText.setText(TextPresets.Get(TextPresets.WATCH_VIDEO));
                tk2dBaseSprite baseSprite = adButtonTextIcon;
                RC2.RC2Utill.PositionIconAndText(baseSprite, adButtonText.MainMesh, RC2.RC2Utill.Anchor.Middle, 0.1f, true, true);
                
                CurrencyItem CoinsItem = new CurrencyItem(checkPoint.PriceInCrystalsOfCheckpoint(), CurrencyType.CRYSTALS);
                bool canBuy = CurrencyManager.CanBuy(CoinsItem.Money, CoinsItem.CurrencyType);
                // pause survives OnDisable, so it is still true here if the panel closed while a
                // video or purchase had frozen the timer. In that case the remaining seconds are
                // kept unless the player can now afford the checkpoint; otherwise the countdown
                // restarts at 9.999.
                if (!pause || canBuy)
                {
                    secondsToEnd = TIME_TO_SKIP_CHECKPOINT;
                }
                pause = false;
                counterText.setText(((int) secondsToEnd + 1).ToString());
                // The bar angle grows as time runs out: 9.999 seconds left gives 0 degrees, about
                // 5 left gives 180, and 0 left gives 360.
                circleBar.AngleLength = (TIME_TO_SKIP_CHECKPOINT - secondsToEnd) * 360 / TIME_TO_SKIP_CHECKPOINT;
            }
        }
        /// <summary>
        /// Unhooks what OnEnable hooked; setting adEnable to false removes the ad handlers only if
        /// they were subscribed.
        /// </summary>
        void OnDisable ()
        {
            checkPoint = null;
            adEnable = false;
            crystalsButton.OnButtonClick -= checkPointButtonCrystalsClick;
            item.OnClick -= close;
        }
        /// <summary>
        /// Applies checkpoint values and restarts level. (Comments inside).
        /// </summary>
        public void ResetAllParams ()
        {
            // Does nothing without a checkpoint, for example after OnDisable has cleared it.
            if (checkPoint == null)
                return;
            // Listeners hear about the checkpoint before any level value is overwritten.
            if (OnCheckpointStartLoading != null)
                OnCheckpointStartLoading(checkPoint);
            LevelParam    levelParam      = CoreData.CurrentLevel;
            // The checkpoint's x position converted to meters, used only for the analytics event.
            int           metersDistance  = (int)(checkPoint.transform.localPosition.x / CarBlackBox.METRIC_COEFF);
            if (SDK.Analytics.Instance != null)
                SDK.Analytics.Instance.LogEventCheckpointUse(levelParam.levelID, checkPoint.name, metersDistance, checkPoint.countOfTry);
            levelParam.energy              = checkPoint.checkpointSettings.energy;
            levelParam.energyLimit         = checkPoint.checkpointSettings.energyLimit;
            levelParam.energyRealLimit     = checkPoint.checkpointSettings.energyRealLimit;
            levelParam.turboIsActivated    = checkPoint.checkpointSettings.turboIsActivated;
            levelParam.anyPartWasBroken    = checkPoint.checkpointSettings.anyPartWasBroken;
            RoofJoint.EnableRoofJoint      = checkPoint.checkpointSettings.cabinRoofIsAlive;
            // Only the first cabin part found gets its roof switched to match the saved roof
            // state.
            foreach (RC.CarElement.Part checkPart in RoverImpact.AllRoverParts)
            {
                if (checkPart.Info.Type == CoreDataShop.PartType.cabin)
                {
                    RC.CarElement.PartSPrCabin cabin = checkPart.GetComponent<RC.CarElement.PartSPrCabin>();
                    cabin.roofJoint.SwitchRoof(RoofJoint.EnableRoofJoint);
                    break;
                }
            }
            // Flight time and collected coins restart at zero instead of coming from the
            // checkpoint.
            levelParam.flightTime          = 0;
            levelParam.Coin                = 0;
            CarBlackBox.ClearAllStats();
            CarBlackBox.ResetPrevCabinPosition();
            BaseLoot.ActivateLootsOfType(BaseLoot.LootType.Battary);
            levelParam.mileage              = checkPoint.checkpointSettings.mileage;
            levelParam.progress             = checkPoint.checkpointSettings.progress;
            levelParam.totalDistanceTravelled = checkPoint.checkpointSettings.totalDistanceTravelled;
            //Configure timepoints
            System.Collections.Generic.List<double> newRealTimePoint = new System.Collections.Generic.List<double>();
            // Keeps only the first lastTimePointIndex entries, e.g. an index of 3 keeps entries 0,
            // 1 and 2 and drops the timings recorded after the checkpoint.
            for (int i = 0; i < checkPoint.checkpointSettings.lastTimePointIndex; i++)
                newRealTimePoint.Add(levelParam.RealTimePoint[i]);
            levelParam.RealTimePoint        = newRealTimePoint;
            //Load count of active parts
            RoverImpact.countOfActivePart = new System.Collections.Generic.Dictionary<CoreDataShop.PartType, int>(RoverImpact.checkPointSavedcountOfActivePart);
            //Highlight button turbo
            if (RoverImpact.GetCountOfActivePart(CoreDataShop.PartType.jet) > 0 && levelParam.turboIsActivated == false)
                CarController.btnJetState = CarController.BtnJetState.Normal;
            // Play resumes only after every value has been restored, including a fresh dictionary
            // copied from the saved active-part counts so later play leaves the snapshot
            // untouched.
            CoreData.gameMode.ReturnToGame();
            levelParam.CountOfUsingCheckpoint++;
            OnReset();

            // Any recording in progress is stopped before a new one starts for the resumed run.
            if (RC.SDK.EveryplaySDK.VideoBufferIsActive)
                RC.SDK.EveryplaySDK.StopRecording();
            RC.SDK.EveryplaySDK.StartRecording();
        }
        /// <summary>
        /// THIS IS ENUMERATOR. IF YOU WANT ACTIVATE IT USE StartCoroutune(yourObject.CountdownAnimation()).
        /// Shows countdown on the timer, closes checkpoint if checkpoint == null, recalculates values on Fixed update (for animation purposes).
        /// </summary>
        /// <returns>Do not use after yield.</returns>
        public IEnumerator CountdownAnimation ()
        {
            // Runs until skipCheckpoint is set or the seconds drop below zero; while pause is true
            // the loop keeps redrawing but the time does not advance.
            while (!skipCheckpoint && secondsToEnd >= 0f)
            {
                circleBar.AngleLength = (TIME_TO_SKIP_CHECKPOINT - secondsToEnd) * 360 / TIME_TO_SKIP_CHECKPOINT;
                counterText.setText(((int)secondsToEnd + 1).ToString());
                // Resumes once per physics step; the decrement below happens after the wait.
                yield return new WaitForFixedUpdate();
                if (!pause)
                    secondsToEnd -= Time.deltaTime;
            }
            //Close checkpoint
            pause = false;
            counterText.setText(((int)secondsToEnd + 1).ToString());
            circleBar.AngleLength = 360;
        }
        //-----------------------------AD METHODS----------------------------
        private void watchVideoBtnClick(object sender)
        {
            if (checkPoint == null)
                return;
            // Availability is checked again at click time, since it may have changed after
            // OnEnable set up the button.
            if (MobMediationSDK.IsRewardedVideoAvalible(MobMediationManager.ADZones.failCheckpoint) == false)
                return;
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("CheckpointLevelEnd.watchVideoBtnClick : ShowAd zoneIDcheckpoint");
            // Freezes the countdown while the video plays; onAdRewardedVideoFinished or the
            // success handler clears it.
            pause = true;
            MobMediationSDK.ShowRewardedVideo(MobMediationManager.ADZones.failCheckpoint, SplashController.SplashNames.SplashLevelEnded.ToString());
        }
        private void checkPointButtonCrystalsClick(object sender)
        {
            if (checkPoint == null)
                return;
            CurrencyItem CoinsItem = new CurrencyItem(checkPoint.PriceInCrystalsOfCheckpoint(), CurrencyType.CRYSTALS);
            // When the player cannot afford the checkpoint the timer is frozen until TryBuy
            // reports a purchase (buyCheckPoint) or a discard (onDiscard), both of which clear
            // pause.
            if (!CurrencyManager.CanBuy(CoinsItem.Money, CoinsItem.CurrencyType))
                pause = true;
            CurrencyManager.TryBuy(CoinsItem, CurrencyManager.REASON_OF_CHANGE.buy_checkpoint, null, buyCheckPoint, onDiscard);
        }
        private void buyCheckPoint(object sender)
        {
            pause = false;
            // Marks the restart state first, then restores the checkpoint.
            CoreData.gameState = CoreData.GameState.restartFromCheckpoint;
            ResetAllParams();
        }
        private void onDiscard(object sender)
        {
            pause = false;
        }
        private void onAdRewardedVideoResultSuccess()
        {
            // Ignores rewards that arrive when no checkpoint is offered, such as after the panel
            // was disabled.
            if (checkPoint == null)
                return;
            pause = false;
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("CheckpointLevelEnd.onAdRewardedVideoResultSuccess : Video for checkpoint was finished.");
            CoreData.gameState = CoreData.GameState.restartFromCheckpoint;
            ResetAllParams();
            if (SDK.Analytics.Instance != null)
                SDK.Analytics.Instance.LogEventFinishWatchAd(SplashController.SplashNames.SplashLevelEnded.ToString(), "rewarded", "checkpoint", 0);
        }
        /// <summary>
        /// Clears pause for any finished video, rewarded or not, so the countdown resumes even if
        /// no reward arrives.
        /// </summary>
        private void onAdRewardedVideoFinished(MobMediationSDK.AdType type)
        {
            pause = false;
        }
        private void close ()
        {
            // Does not stop the coroutine directly; the countdown loop exits at its next condition
            // check.
            skipCheckpoint = true;
        }
    }
}
