/*
 * Spins the glow sprite around the Z axis only while this object is visible to some camera.
 * OnBecameVisible starts a DOTween rotation and OnBecameInvisible kills it. Each run turns the
 * glow to 180 degrees over 15 seconds with linear easing and restarts that turn 100 times. On
 * completion it starts an identical tween, so the glow keeps rotating for as long as it stays
 * visible.
 */
using DG.Tweening;
using UnityEngine;

public class GlowLoot : MonoBehaviour
{
    /// <summary>
    /// The setter kills any previous tween before storing the new one, so restarting the rotation
    /// never leaves two tweens driving the same transform.
    /// </summary>
    private Tweener rotateAnimation
    {
        get
        {
            return this.rotateAnimationCache;
        }
        set
        {
            if (this.rotateAnimationCache != null)
            {
                this.rotateAnimationCache.Kill(false);
            }
            this.rotateAnimationCache = value;
        }
    }

    private Transform glowTransform
    {
        get
        {
            if (this.glowTransformCache == null)
            {
                this.glowTransformCache = this.glow.transform;
            }
            return this.glowTransformCache;
        }
        set
        {
            this.glowTransformCache = value;
        }
    }

    private void OnBecameVisible()
    {
        this.rotateAnimation = this.glowTransform.DORotate(new Vector3(0f, 0f, 180f), 15f, RotateMode.Fast).SetLoops(100, LoopType.Restart).SetEase(Ease.Linear).OnComplete(new TweenCallback(this.startRotateAgain));
    }

    private void OnBecameInvisible()
    {
        if (this.rotateAnimation != null)
        {
            this.rotateAnimation.Kill(false);
        }
    }

    private void startRotateAgain()
    {
        this.rotateAnimation = this.glowTransform.DORotate(new Vector3(0f, 0f, 180f), 15f, RotateMode.Fast).SetLoops(100, LoopType.Restart).SetEase(Ease.Linear).OnComplete(new TweenCallback(this.startRotateAgain));
    }

    [SerializeField]
    protected tk2dSprite glow;

    private Tweener rotateAnimationCache;

    private Transform glowTransformCache;
}
