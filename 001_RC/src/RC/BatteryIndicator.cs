/*
 * Shows a marker with the horizontal distance, in metres, from the car cabin to the battery loot
 * currently being tracked, and slides the marker up or down to follow that battery's height. Start
 * subscribes to mileage, loot-visibility and visible-region events only when a current level
 * exists and the game mode is not Tournament, DailyChallenges or Moon; OnDestroy removes them
 * under the same condition, so adds and removes stay balanced. The region event picks or drops the
 * tracked battery, the visibility event shows or hides the marker for it, and each mileage change
 * recomputes the text and the vertical tween. isHidden records the fade state, so the fade
 * restarts or rewinds only on a real change.
 */
using DG.Tweening;
using UnityEngine;

namespace RC
{
    internal class BatteryIndicator: MonoBehaviour
    {
        private const float ANIMATION_DURATION = 0.5f;
        private const BaseLoot.LootType indicationLootType = BaseLoot.LootType.Battary;

        [SerializeField] private ShadowTextMesh textMesh;
        [SerializeField] private Transform planetCamera;
        [SerializeField] protected tk2dSprite indicator;
        [SerializeField] private DOEFade fade;

        /// <summary>
        /// Gap kept below the top screen edge; it is the upper bound of the clamp in
        /// updateIndicator and the top gizmo line.
        /// </summary>
        [SerializeField] private float topOffset = 2.65f;

        /// <summary>
        /// Gap kept above the bottom screen edge; it is the lower bound of the same clamp and the
        /// bottom gizmo line.
        /// </summary>
        [SerializeField] private float bottomOffset = 6.6f;

        private Tween animationTweenCache;

        private BaseLoot currentBattery;

        private bool isHidden = true;

        /// <summary>
        /// Write-only property. Each assignment passes the new tween, and the cache by reference,
        /// to DOEAnimation.SetTween.
        /// </summary>
        private Tween animationTween
        {
            set { DOEAnimation.SetTween(ref animationTweenCache, value);}
        }

        void OnEnable()
        {
            if (isHidden)
            {
                // A zero duration makes the restart, which is the hiding fade, finish at once. The
                // marker therefore starts hidden with no visible fade, and the normal duration is
                // put back for later changes.
                fade.Duration = 0.0f;
                fade.DOERestart();
                fade.Duration = ANIMATION_DURATION;
            }
        }

        void Start()
        {
            if (CoreData.CurrentLevel != null && CoreData.gameMode != CoreData.GameModes.Tournament &&
                                                    CoreData.gameMode != CoreData.GameModes.DailyChallenges && CoreData.gameMode != CoreData.GameModes.Moon)
            {
                CarBlackBox.MileageChangeAction += updateIndicator;
                BaseLoot.LootVisibilityChanged += changeIndicatorStateFromLoot;
                BaseLoot.VisibleRegionAction += changeIndicatorStateFromRegion;
            }
        }

        void OnDisable()
        {
            if (!isHidden)
            {
                // A shown marker has its fade rewound on disable, but isHidden is left false.
                fade.DOERewind();
            }
        }

        void OnDestroy()
        {
            if (CoreData.CurrentLevel != null && CoreData.gameMode != CoreData.GameModes.Tournament &&
                                                    CoreData.gameMode != CoreData.GameModes.DailyChallenges && CoreData.gameMode != CoreData.GameModes.Moon)
            {
                CarBlackBox.MileageChangeAction -= updateIndicator;
                BaseLoot.LootVisibilityChanged -= changeIndicatorStateFromLoot;
                BaseLoot.VisibleRegionAction -= changeIndicatorStateFromRegion;
            }
        }

        void OnDrawGizmos()
        {
            // Editor gizmo that draws the clamp limits relative to the parent's y. For example,
            // with ScreenHeightPerUnits 20 and parent y 0, the lines sit at 10 - 2.65 = 7.35 and
            // -10 + 6.6 = -3.4.
            var parentY = 0.0f;
            var localX = transform.position.x;
            var localZ = transform.position.z;

            if (transform.parent != null)
            {
                parentY = transform.parent.transform.position.y;
            }

            var topLimit = parentY + CameraConfig.ScreenHeightPerUnits / 2 - topOffset;
            var bottomLimit = parentY - CameraConfig.ScreenHeightPerUnits / 2 + bottomOffset;

            Vector3 bottomLeft = new Vector3(localX, bottomLimit, localZ);
            Vector3 topLeft = new Vector3(localX, topLimit, localZ);

            Gizmos.DrawLine(topLeft, topLeft + Vector3.left);
            Gizmos.DrawLine(bottomLeft, bottomLeft + Vector3.left);
        }

        private void updateIndicator(float realMileage)
        {
            if (currentBattery != null)
            {
                // Both positions are divided by METRIC_COEFF to turn world units into metres; x is
                // battery minus cabin, so a battery ahead of the cabin gives a positive distance.
                var delta = new Vector2(currentBattery.lootTransform.position.x / CarBlackBox.METRIC_COEFF - 
                                        CarBlackBox.cabinTransformPosition.x / CarBlackBox.METRIC_COEFF, 
                                        CarBlackBox.cabinTransformPosition.y / CarBlackBox.METRIC_COEFF - 
                                        currentBattery.lootTransform.position.y / CarBlackBox.METRIC_COEFF);

                // Rounding to one decimal and then casting to int truncates. For example, 12.76
                // becomes 12.8, which becomes 12 and shows "12M"; -3.7 becomes -3.
                textMesh.setText(TextFormatter.FormatNumber((int)System.Math.Round(delta.x, 1)) + "M");

                // Local y is the battery's height relative to the planet camera, clamped into
                // [-H/2 + bottomOffset, H/2 - topOffset]. With H = 20, a battery 15 units above
                // the camera gives 7.35.
                var tmpY = currentBattery.lootTransform.position.y - planetCamera.position.y;
                tmpY = Mathf.Clamp(tmpY, -CameraConfig.ScreenHeightPerUnits / 2 + bottomOffset, CameraConfig.ScreenHeightPerUnits / 2 - topOffset);

                animationTween = transform.DOLocalMoveY(tmpY, ANIMATION_DURATION);
            }
        }

        /// <summary>
        /// A region turning active makes that battery the tracked one, replacing any other. Turning
        /// inactive clears the tracked battery only when it is the same instance, so events from
        /// other batteries cannot clear it.
        /// </summary>
        private void changeIndicatorStateFromRegion(bool regionIsActive, bool lootOnFocus, BaseLoot baseLootInstance)
        {
            if (baseLootInstance.lootType != BaseLoot.LootType.Battary)
            {
                return;
            }

            if (!regionIsActive && currentBattery != baseLootInstance)
            {
                return;
            }

            currentBattery = regionIsActive ? baseLootInstance : null;

            // The marker is hidden when nothing is tracked or the loot is in focus, and shown
            // otherwise.
            if (currentBattery == null || lootOnFocus)
            {
                fadeIndicator();
            }
            else
            {
                unfadeIndicator();
            }
        }

        /// <summary>
        /// The parameter order here is (lootOnFocus, regionIsActive, loot), which is the reverse of
        /// the region handler. Events for any battery other than the tracked one are ignored.
        /// </summary>
        private void changeIndicatorStateFromLoot(bool lootOnFocus, bool regionIsActive, BaseLoot baseLootInstance)
        {
            if (baseLootInstance.lootType != BaseLoot.LootType.Battary)
            {
                return;
            }

            if (currentBattery != baseLootInstance)
            {
                return;
            }

            if (lootOnFocus || !regionIsActive)
            {
                fadeIndicator();
            }
            else
            {
                unfadeIndicator();
            }
        }

        /// <summary>
        /// Runs the fade only on a change from shown to hidden, so repeated calls do not restart
        /// it.
        /// </summary>
        private void fadeIndicator()
        {
            if (!isHidden)
            {
                fade.DOERestart();
                isHidden = true;
            }
        }

        /// <summary>
        /// Runs the rewind only on a change from hidden to shown.
        /// </summary>
        private void unfadeIndicator()
        {
            if (isHidden)
            {
                fade.DOERewind();
                isHidden = false;
            }
        }
    }
}
