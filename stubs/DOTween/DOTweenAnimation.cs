// Stand-in for DOTween Pro's animation component (DG.Tweening.DOTweenAnimation), written for this project's build.
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public enum DOTweenAnimationType
    {
        None,
        Move,
        LocalMove,
        Rotate,
        LocalRotate,
        Scale,
        Color,
        Fade,
    }
}

namespace DG.Tweening
{
    /// <summary>
    /// A tween set up in fields: animationType on target, to endValueFloat/endValueV3/endValueColor.
    /// CreateTween makes it (once the target is set, also on Awake and Start), aimed at this
    /// GameObject, so DOPlay, DOPause, DOComplete and DOKill act on every animation of the object.
    /// </summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public Component target;
        public DOTweenAnimationType animationType = DOTweenAnimationType.None;
        public string id = "";
        public float delay;
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;
        public AnimationCurve easeCurve;
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public bool isRelative;
        public bool isFrom;
        public bool autoPlay = true;
        public bool autoKill = true;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = new Color(1, 1, 1, 1);

        public Tween tween;

        protected void Awake()
        {
            if (tween == null && target != null)
                CreateTween();
        }

        protected void Start()
        {
            if (tween == null && target != null)
                CreateTween();
        }

        protected void OnDestroy()
        {
            if (tween != null && tween.IsActive())
                tween.Kill();
            tween = null;
        }

        public void CreateTween()
        {
            if (target == null)
                return;
            Tweener t = null;
            Transform tr = target.transform;
            tk2dBaseSprite sprite = target as tk2dBaseSprite;
            tk2dTextMesh text = target as tk2dTextMesh;
            switch (animationType)
            {
                case DOTweenAnimationType.Move:
                    t = tr.DOMove(endValueV3, duration);
                    break;
                case DOTweenAnimationType.LocalMove:
                    t = tr.DOLocalMove(endValueV3, duration);
                    break;
                case DOTweenAnimationType.Rotate:
                    t = tr.DORotate(endValueV3, duration);
                    break;
                case DOTweenAnimationType.LocalRotate:
                    t = tr.DOLocalRotate(endValueV3, duration);
                    break;
                case DOTweenAnimationType.Scale:
                    t = tr.DOScale(endValueV3, duration);
                    break;
                // Only tk2d sprites and text meshes are tweened here. For any other target, t
                // stays null and CreateTween returns without a tween, whereas DOTween Pro also
                // colors and fades renderers, lights and UI graphics.
                case DOTweenAnimationType.Color:
                    if (sprite != null)
                        t = sprite.DOColor(endValueColor, duration);
                    else if (text != null)
                        t = text.DOColor(endValueColor, duration);
                    break;
                case DOTweenAnimationType.Fade:
                    if (sprite != null)
                        t = sprite.DOFade(endValueFloat, duration);
                    else if (text != null)
                        t = text.DOFade(endValueFloat, duration);
                    break;
            }
            if (t == null)
                return;

            t.SetTarget(gameObject).SetDelay(delay).SetLoops(loops, loopType).SetAutoKill(autoKill);
            if (easeType == Ease.INTERNAL_Custom)
                t.SetEase(easeCurve);
            else
                t.SetEase(easeType);
            if (isFrom)
                t.From(isRelative);
            else
                t.SetRelative(isRelative);
            if (!string.IsNullOrEmpty(id))
                t.SetId(id);
            tween = t;
            if (autoPlay)
                tween.Play();
            else
                tween.Pause();
        }

        public void DOPlay()
        {
            DOTween.Play(gameObject);
        }

        public void DOPause()
        {
            DOTween.Pause(gameObject);
        }

        public void DOComplete()
        {
            DOTween.Complete(gameObject);
        }
    }
}
