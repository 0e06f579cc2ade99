/*
 * Booster part that registers its properties with RoverImpact.Boost on start, emits one gas
 * particle per buff action and keeps its roller spinning with a looping DOTween rotation.
 */
namespace RC.CarElement
{
    using UnityEngine;
    using DG.Tweening;

    public class PartSPhBuff : PartSpecialPhysics
    {
        #region FIELD
        private const int GAS_PARTICLE_EMIT = 1;

        [SerializeField]
        private PartSPrBuff partSPrBuff;

        private Tweener rotateAnimationCache;
        #endregion
        #region PROPERTIES
        private Tweener rotateAnimation
        {
            get
            {
                return rotateAnimationCache;
            }
            set
            {
                // Assigning a new tween kills the old one without completing it, so only one
                // rotation runs at a time.
                if (rotateAnimationCache != null)
                {
                    rotateAnimationCache.Kill(false);
                }
                rotateAnimationCache = value;
            }
        }
        #endregion

        protected override void Start()
        {
            base.Start();

            RoverImpact.Boost(partSPrBuff);
            startRotateAgain();
        }
        
        protected override void SpecialBuffAction()
        {
            partSPrBuff.GasParticle.Emit(GAS_PARTICLE_EMIT);
        }
        
        private void startRotateAgain()
        {
            // After 100 ten-second loops, OnComplete starts a fresh tween, so the roller keeps
            // turning.
            rotateAnimation = partSPrBuff.Roller.DORotate(new Vector3(0, 0, 180), 10, RotateMode.Fast).SetLoops(100, LoopType.Restart).SetEase(Ease.Linear).OnComplete(startRotateAgain);
        }
    }
}
