// Stand-in for the DOTween tweening library (DG.Tweening): the ease equations, written for this project's build.
using UnityEngine;

namespace DG.Tweening.Core
{
    /// <summary>Ease equations on the normalized time t (0..1); they return the eased part of the change.</summary>
    public static class EaseManager
    {
        private const float PiOver2 = Mathf.PI * 0.5f;
        private const float TwoPi = Mathf.PI * 2f;

        /// <summary>
        /// This Evaluate takes the already normalized t and an AnimationCurve. DOTween's
        /// EaseManager.Evaluate instead takes elapsed time, duration and an EaseFunction. Here
        /// INTERNAL_Custom samples the curve at t, and a null curve falls back to linear.
        /// </summary>
        public static float Evaluate(Ease ease, AnimationCurve curve, float t, float overshootOrAmplitude, float period)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return -Mathf.Cos(t * PiOver2) + 1f;
                case Ease.OutSine:
                    return Mathf.Sin(t * PiOver2);
                case Ease.InOutSine:
                    return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InOutQuad:
                    if ((t *= 2f) < 1f) return 0.5f * t * t;
                    return -0.5f * ((--t) * (t - 2f) - 1f);
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                    return (t -= 1f) * t * t + 1f;
                case Ease.InOutCubic:
                    if ((t *= 2f) < 1f) return 0.5f * t * t * t;
                    return 0.5f * ((t -= 2f) * t * t + 2f);
                case Ease.InQuart:
                    return t * t * t * t;
                case Ease.OutQuart:
                    return -((t -= 1f) * t * t * t - 1f);
                case Ease.InOutQuart:
                    if ((t *= 2f) < 1f) return 0.5f * t * t * t * t;
                    return -0.5f * ((t -= 2f) * t * t * t - 2f);
                case Ease.InQuint:
                    return t * t * t * t * t;
                case Ease.OutQuint:
                    return (t -= 1f) * t * t * t * t + 1f;
                case Ease.InOutQuint:
                    if ((t *= 2f) < 1f) return 0.5f * t * t * t * t * t;
                    return 0.5f * ((t -= 2f) * t * t * t * t + 2f);
                case Ease.InExpo:
                    return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                case Ease.OutExpo:
                    return t >= 1f ? 1f : -Mathf.Pow(2f, -10f * t) + 1f;
                case Ease.InOutExpo:
                    if (t <= 0f) return 0f;
                    if (t >= 1f) return 1f;
                    if ((t *= 2f) < 1f) return 0.5f * Mathf.Pow(2f, 10f * (t - 1f));
                    return 0.5f * (-Mathf.Pow(2f, -10f * --t) + 2f);
                case Ease.InCirc:
                    return -(Mathf.Sqrt(1f - t * t) - 1f);
                case Ease.OutCirc:
                    return Mathf.Sqrt(1f - (t -= 1f) * t);
                case Ease.InOutCirc:
                    if ((t *= 2f) < 1f) return -0.5f * (Mathf.Sqrt(1f - t * t) - 1f);
                    return 0.5f * (Mathf.Sqrt(1f - (t -= 2f) * t) + 1f);
                case Ease.InElastic:
                    return InElastic(t, overshootOrAmplitude, period);
                case Ease.OutElastic:
                    return OutElastic(t, overshootOrAmplitude, period);
                case Ease.InOutElastic:
                    return InOutElastic(t, overshootOrAmplitude, period);
                case Ease.InBack:
                    return t * t * ((overshootOrAmplitude + 1f) * t - overshootOrAmplitude);
                case Ease.OutBack:
                    return (t -= 1f) * t * ((overshootOrAmplitude + 1f) * t + overshootOrAmplitude) + 1f;
                case Ease.InOutBack:
                {
                    float s = overshootOrAmplitude * 1.525f;
                    if ((t *= 2f) < 1f) return 0.5f * (t * t * ((s + 1f) * t - s));
                    return 0.5f * ((t -= 2f) * t * ((s + 1f) * t + s) + 2f);
                }
                case Ease.InBounce:
                    return 1f - OutBounce(1f - t);
                case Ease.OutBounce:
                    return OutBounce(t);
                case Ease.InOutBounce:
                    if (t < 0.5f) return (1f - OutBounce(1f - t * 2f)) * 0.5f;
                    return OutBounce(t * 2f - 1f) * 0.5f + 0.5f;
                case Ease.INTERNAL_Zero:
                    return 1f;
                case Ease.INTERNAL_Custom:
                    return curve != null ? curve.Evaluate(t) : t;
                case Ease.Unset:
                    return Evaluate(DOTween.defaultEaseType, curve, t, overshootOrAmplitude, period);
                default:
                    // The flash eases are not named by the game; they run linear here.
                    return t;
            }
        }

        private static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }

        private static float InElastic(float t, float amplitude, float period)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            if (period <= 0f) period = 0.3f;
            float s;
            if (amplitude < 1f)
            {
                amplitude = 1f;
                s = period / 4f;
            }
            else
            {
                s = period / TwoPi * Mathf.Asin(1f / amplitude);
            }
            t -= 1f;
            return -(amplitude * Mathf.Pow(2f, 10f * t) * Mathf.Sin((t - s) * TwoPi / period));
        }

        private static float OutElastic(float t, float amplitude, float period)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            if (period <= 0f) period = 0.3f;
            float s;
            if (amplitude < 1f)
            {
                amplitude = 1f;
                s = period / 4f;
            }
            else
            {
                s = period / TwoPi * Mathf.Asin(1f / amplitude);
            }
            return amplitude * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - s) * TwoPi / period) + 1f;
        }

        private static float InOutElastic(float t, float amplitude, float period)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            if (period <= 0f) period = 0.3f * 1.5f;
            float s;
            if (amplitude < 1f)
            {
                amplitude = 1f;
                s = period / 4f;
            }
            else
            {
                s = period / TwoPi * Mathf.Asin(1f / amplitude);
            }
            t = t * 2f - 1f;
            if (t < 0f)
                return -0.5f * (amplitude * Mathf.Pow(2f, 10f * t) * Mathf.Sin((t - s) * TwoPi / period));
            return amplitude * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - s) * TwoPi / period) * 0.5f + 1f;
        }
    }
}
