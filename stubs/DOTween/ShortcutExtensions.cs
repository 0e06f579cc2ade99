// Stand-in for the DOTween tweening library (DG.Tweening): shortcut tweens on Unity objects, written for this project's build.
using System;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // Transform: position, scale, rotation ////////////////////////////////

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, x => target.position = Snap(x, snapping), endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, x => target.localPosition = Snap(x, snapping), endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = Snap(x, snapping); target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, () => target.localPosition.y, x => { Vector3 p = target.localPosition; p.y = Snap(x, snapping); target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, x => target.localScale = x, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotation(target, () => target.eulerAngles, x => target.eulerAngles = x, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotation(target, () => target.localEulerAngles, x => target.localEulerAngles = x, endValue, duration, mode);
        }

        /// <summary>Shakes the local rotation around where it is: vibrato shakes a second, smaller towards the end when fadeOut.</summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Vector3 start = Vector3.zero;
            Vector3[] points = ShakePoints(duration, strength, vibrato, randomness, fadeOut);
            // The getter runs once, when the tween begins: that is where the shake centres.
            Tweener t = DOTween.To(() => { start = target.localEulerAngles; return 0f; }, p => target.localEulerAngles = start + ShakeAt(points, p), 1f, duration);
            TweenSettingsExtensions.SetEase(t, Ease.Linear);
            return TweenSettingsExtensions.SetTarget(t, target);
        }

        // Rigidbody2D /////////////////////////////////////////////////////////

        public static Tweener DOMove(this Rigidbody2D target, Vector2 endValue, float duration, bool snapping = false)
        {
            Tweener t = DOTween.To(() => target.position, x => target.MovePosition(snapping ? new Vector2(Mathf.Round(x.x), Mathf.Round(x.y)) : x), endValue, duration);
            return TweenSettingsExtensions.SetTarget(t, target);
        }

        // Material ////////////////////////////////////////////////////////////

        public static Tweener DOOffset(this Material target, Vector2 endValue, float duration)
        {
            Tweener t = DOTween.To(() => target.mainTextureOffset, x => target.mainTextureOffset = x, endValue, duration);
            return TweenSettingsExtensions.SetTarget(t, target);
        }

        // Control by target ///////////////////////////////////////////////////

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        // Helpers //////////////////////////////////////////////////////////////

        internal static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenSettingsExtensions.SetTarget(DOTween.To(getter, setter, endValue, duration), target);
        }

        internal static Tweener Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return TweenSettingsExtensions.SetTarget(DOTween.To(getter, setter, endValue, duration), target);
        }

        internal static Tweener ColorTo(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return TweenSettingsExtensions.SetTarget(DOTween.To(getter, setter, endValue, duration), target);
        }

        // Euler angles: Fast turns each axis the short way round; the other modes go by the numbers
        // given, the *AxisAdd ones adding them to the angles the target has at the start.
        private static Tweener Rotation(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            Tweener t = Vector(target, getter, setter, endValue, duration);
            TweenerCore<Vector3> core = (TweenerCore<Vector3>)t;
            // Both add modes just mark the tween relative, so endValue is added to the Euler
            // angles read at the start. WorldAxisAdd and LocalAxisAdd then differ only in whether
            // DORotate or DOLocalRotate supplies those angles. DOTween instead applies these modes
            // as rotations about world or local axes.
            if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd)
            {
                core.isRelative = true;
            }
            else if (mode == RotateMode.Fast)
            {
                DOGetter<Vector3> plainGetter = getter;
                core.getter = () =>
                {
                    Vector3 start = plainGetter();
                    core.endValue = new Vector3(ShortWay(start.x, endValue.x), ShortWay(start.y, endValue.y), ShortWay(start.z, endValue.z));
                    return start;
                };
            }
            return t;
        }

        private static float ShortWay(float from, float to)
        {
            float diff = Mathf.Repeat(to - from, 360f);
            if (diff > 180f)
                diff -= 360f;
            return from + diff;
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }

        private static float Snap(float v, bool snapping)
        {
            return snapping ? Mathf.Round(v) : v;
        }

        private static Vector3[] ShakePoints(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int count = Math.Max(2, (int)(vibrato * duration));
            Vector3[] points = new Vector3[count + 1];
            float spread = Mathf.Clamp01(randomness / 180f);
            for (int i = 0; i < count; ++i)
            {
                float size = fadeOut ? 1f - (float)i / count : 1f;
                float sign = i % 2 == 0 ? 1f : -1f;
                points[i] = new Vector3(
                    strength.x * size * (sign + UnityEngine.Random.Range(-spread, spread)) * 0.5f,
                    strength.y * size * (sign + UnityEngine.Random.Range(-spread, spread)) * 0.5f,
                    strength.z * size * (sign + UnityEngine.Random.Range(-spread, spread)) * 0.5f);
            }
            points[0] = Vector3.zero;
            points[count] = Vector3.zero;
            return points;
        }

        private static Vector3 ShakeAt(Vector3[] points, float p)
        {
            float x = Mathf.Clamp01(p) * (points.Length - 1);
            int i = Math.Min(points.Length - 2, (int)x);
            return Vector3.LerpUnclamped(points[i], points[i + 1], x - i);
        }
    }
}
