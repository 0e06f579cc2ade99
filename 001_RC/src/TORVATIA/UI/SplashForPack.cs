/*
 * A splash whose content scales up from zero when enabled and back to zero before closing, each
 * over 0.2 seconds. Either animation can be turned off, and both are skipped when no content
 * transform is assigned. It also holds a list of equipment planes whose sub-windows can be reset
 * to the purchased state.
 */
using DG.Tweening;
using RC.DataItem;
using RC.Currency;
using UnityEngine;
using System.Collections.Generic;

namespace RC.UI
{
    public class SplashForPack : SplashBase
    {
        [SerializeField]
        private Transform contentTransform;

        [SerializeField]
        public bool EnableOpenAnimation = true;
        [SerializeField]
        public bool EnableColseAnimation = true;

        private Tween splashForPackAnimationCache;

        protected List<PlaneGetEquipment> planes = new List<PlaneGetEquipment>();

        /// <summary>
        /// Assigning a new tween kills the previous one, so an open animation still running is
        /// stopped when closing starts.
        /// </summary>
        private Tween splashForPackAnimation
        {
            set
            {
                if (splashForPackAnimationCache != null) { splashForPackAnimationCache.Kill(); }
                splashForPackAnimationCache = value;
            }
            get
            {
                return splashForPackAnimationCache;
            }
        }

        protected override void OnEnable()
        {
            if (this.EnableOpenAnimation && contentTransform != null)
            {
                AnimOpenSplash();
            }
        }

        public virtual void ResetSubWinOfPlanes()
        {
            foreach (var plane in planes)
            {
                plane.ResetSubWin(PlaneGetEquipment.PlaneState.Purchased);
            }
        }

        public void AddPlane(PlaneGetEquipment plane)
        {
            this.planes.Add(plane);
        }

        public override void CloseSplash()
        {
            if (this.EnableColseAnimation && contentTransform != null)
            {
                AnimCloseSplash();
            }
            else
            {
                // Without the animation, the splash closes at once.
                base.CloseSplash();
            }
        }

        protected void AnimOpenSplash()
        {
            contentTransform.localScale = Vector3.zero;
            this.splashForPackAnimation
                 = contentTransform.DOScale(1.0f, 0.2f).SetEase(Ease.Linear);
        }

        protected void AnimCloseSplash()
        {
            // base.CloseSplash runs only when the shrink completes, so the splash stays up until
            // its scale reaches zero.
            this.splashForPackAnimation
                 = contentTransform.DOScale(0.0f, 0.2f)
                 .SetEase(Ease.Linear).
                 SetAutoKill(true).OnComplete(base.CloseSplash);
        }
    }
}
