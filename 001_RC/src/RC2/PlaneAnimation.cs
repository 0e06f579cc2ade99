using System;
using DG.Tweening;
using UnityEngine;

namespace RC2
{
    /// <summary>
    /// Animations of a plane that can be locked: a press scales it down and a release back, a
    /// plane ready to be unlocked pulses, and Unlock plays the unlock effect and then raises
    /// OnComplete.
    /// </summary>
    public class PlaneAnimation : MonoBehaviour
    {
        public enum Status
        {
            LOCKED,
            UNLOCKED,
            READY_TO_BE_UNLOCKED,
            UNLOCKING
        }

        [SerializeField]
        private Transform animatedTransform;

        [SerializeField]
        private float pressScale = 0.95f;

        [SerializeField]
        private float pressTime = 0.1f;

        [SerializeField]
        private float readyPulseScale = 1.05f;

        [SerializeField]
        private float readyPulseTime = 0.5f;

        [SerializeField]
        private float unlockTime = 1f;

        public event Action OnComplete;

        private Vector3 normalScale = Vector3.one;
        private bool normalScaleKnown;

        private Tween animationTweenCache;
        private Tween animationTween
        {
            set { DOEAnimation.SetTween(ref animationTweenCache, value); }
        }

        private Transform target
        {
            get
            {
                Transform t = animatedTransform != null ? animatedTransform : transform;
                if (!normalScaleKnown)
                {
                    normalScale = t.localScale;
                    normalScaleKnown = true;
                }
                return t;
            }
        }

        /// <summary>
        /// Stops any animation and puts the plane back to its normal size.
        /// </summary>
        public void Reset()
        {
            Transform t = target;
            animationTween = null;
            t.localScale = normalScale;
        }

        /// <summary>
        /// Plays the unlock effect; OnComplete is raised when it ends.
        /// </summary>
        public void Unlock()
        {
            Transform t = target;
            t.localScale = normalScale;
            Sequence unlockSequence = DOTween.Sequence();
            unlockSequence.Append(t.DOScale(normalScale * readyPulseScale, unlockTime / 2f));
            unlockSequence.Append(t.DOScale(normalScale, unlockTime / 2f));
            unlockSequence.AppendCallback(unlockComplete);
            animationTween = unlockSequence;
        }

        /// <summary>
        /// Pulses the plane until Reset, to show it is ready to be unlocked.
        /// </summary>
        public void ReadySync()
        {
            Transform t = target;
            t.localScale = normalScale;
            animationTween = t.DOScale(normalScale * readyPulseScale, readyPulseTime).SetLoops(-1, LoopType.Yoyo);
        }

        public void Down()
        {
            Transform t = target;
            animationTween = t.DOScale(normalScale * pressScale, pressTime);
        }

        public void Up()
        {
            Transform t = target;
            animationTween = t.DOScale(normalScale, pressTime);
        }

        private void unlockComplete()
        {
            if (OnComplete != null)
            {
                OnComplete();
            }
        }
    }
}
