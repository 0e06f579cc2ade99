/*
 * Shows a syncing screen whose ring icon turns 180 degrees every 3 seconds in an endless linear
 * loop while enabled, with the title and subtitle set again on each enable. The tween is stored
 * through rotateAnimation, whose setter kills any previous tween, and OnDisable kills it as well.
 * The empty menuUIItemClick override means menu clicks do not close this splash.
 */
using DG.Tweening;
using UnityEngine;

namespace RC.UI
{
    public class SplashLockScreen : SplashBase
    {
        [SerializeField] private ShadowTextMesh titleMesh;
        [SerializeField] private ShadowTextMesh subTitleMesh;
        [SerializeField] private Transform syncRingIcon;

        private const float rotateTime = 3f;
        private Tweener rotateAnimationCache;
        /// <summary>
        /// Assigning kills the old tween first, so enabling the screen again never leaves two
        /// rotations running.
        /// </summary>
        private Tweener rotateAnimation
        {
            get
            {
                return rotateAnimationCache;
            }
            set
            {
                if (rotateAnimationCache != null)
                {
                    rotateAnimationCache.Kill();
                }
                rotateAnimationCache = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            titleMesh.setText(TextPresets.Get(TextPresets.SYNCING));
            subTitleMesh.setText(TextPresets.Get(TextPresets.PLEASE_WAIT));
            gameObject.SetActive(false);
        }

        protected override void OnEnable()
        {
            // The ring is reset to zero rotation so each loop starts from the same angle.
            syncRingIcon.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
            rotateAnimation = syncRingIcon.DORotate(new Vector3(0f, 0f, 180f), rotateTime, RotateMode.Fast).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
            titleMesh.setText(TextPresets.Get(TextPresets.SYNCING));
            subTitleMesh.setText(TextPresets.Get(TextPresets.PLEASE_WAIT));
        }

        protected override void OnDisable()
        {
            if (rotateAnimation != null)
            {
                rotateAnimation.Kill();
            }
        }

        protected override void menuUIItemClick()
        {
        }
    }
}
