// Stand-in for the DOTween tweening library (DG.Tweening): settings and control methods of tweens, written for this project's build.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t) where T : Tween
        {
            return SetAutoKill(t, true);
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t != null && t.isActive)
                t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null && t.isActive)
                t.id = id;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null && t.isActive)
                t.target = target;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            return SetLoops(t, loops, t != null ? t.loopType : LoopType.Restart);
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || !t.isActive || t.sequenceParent != null)
                return t;
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.isActive)
            {
                t.easeType = ease;
                t.easeCurve = null;
            }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null && t.isActive)
            {
                t.easeType = Ease.INTERNAL_Custom;
                t.easeCurve = animCurve;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.isActive && !t.startupDone)
                t.delay = Mathf.Max(0f, delay);
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            return SetRelative(t, true);
        }

        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            if (t != null && t.isActive && !t.startupDone && !t.isFrom)
                t.isRelative = isRelative;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.isActive)
                t.onComplete = action;
            return t;
        }

        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.isActive)
                t.onRewind = action;
            return t;
        }

        /// <summary>The tween runs from the given end value back to the value the target has now (which it takes at once).</summary>
        public static T From<T>(this T t) where T : Tweener
        {
            return From(t, false);
        }

        public static T From<T>(this T t, bool isRelative) where T : Tweener
        {
            if (t == null || !t.isActive || t.startupDone)
                return t;
            t.MakeFrom(isRelative);
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.isActive)
                s.Append(t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && s.isActive)
                s.Interval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && s.isActive)
                s.AddCallback(s.Length, callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.isActive || t.sequenceParent != null)
                return;
            if (complete)
                t.DoComplete(false);
            t.DoKill();
        }

        public static void Complete(this Tween t)
        {
            Complete(t, false);
        }

        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t == null || !t.isActive || t.sequenceParent != null)
                return;
            t.DoComplete(withCallbacks);
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t == null || !t.isActive || t.sequenceParent != null)
                return t;
            if (!t.isPlaying && (t.isBackwards ? t.time > 0f : !t.isComplete))
            {
                t.isPlaying = true;
            }
            return t;
        }

        public static void PlayBackwards(this Tween t)
        {
            if (t == null || !t.isActive || t.sequenceParent != null)
                return;
            t.isBackwards = true;
            if (t.time > 0f)
                t.isPlaying = true;
        }

        /// <summary>Turns the play direction round; a playing tween goes on playing the other way.</summary>
        public static void Flip(this Tween t)
        {
            if (t == null || !t.isActive || t.sequenceParent != null)
                return;
            t.isBackwards = !t.isBackwards;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t == null || !t.isActive || t.sequenceParent != null)
                return t;
            // Only the playing flag is cleared here. DOTween's Pause also raises the tween's
            // OnPause callback when the tween was playing, and this stub has no such callback.
            t.isPlaying = false;
            return t;
        }

        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.isActive || t.sequenceParent != null)
                return;
            t.DoRewind(includeDelay);
            t.isPlaying = true;
        }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.isActive || t.sequenceParent != null)
                return;
            t.DoRewind(includeDelay);
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.isActive;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.isActive && t.isPlaying;
        }

        public static bool IsComplete(this Tween t)
        {
            return t != null && t.isActive && t.isComplete;
        }

    }
}
