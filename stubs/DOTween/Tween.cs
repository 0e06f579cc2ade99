// Stand-in for the DOTween tweening library (DG.Tweening): tweens, tweeners and sequences on a timeline, written for this project's build.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A tween on a timeline: an optional delay, then duration seconds per loop, loops times (-1 = for
    /// ever). SetTime moves it to a time since its start (delay included) and fires its callbacks on the way.
    /// </summary>
    public abstract class Tween
    {
        public object id;
        public object target;
        public float timeScale = 1f;

        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = DOTween.defaultEaseType;
        internal AnimationCurve easeCurve;
        internal float easeOvershootOrAmplitude = 1.70158f;
        internal float easePeriod = 0f;
        internal bool autoKill = DOTween.defaultAutoKill;
        internal bool isRelative;
        internal bool isFrom;
        internal bool isPlaying = true;
        internal bool isBackwards;
        internal bool isActive = true;
        internal bool isComplete;
        internal bool startupDone;
        internal Sequence sequenceParent;

        internal TweenCallback onComplete;
        internal TweenCallback onRewind;

        // Time since the start, delay included, and the loops done at that time.
        internal float time;
        internal int completedLoops;

        internal Tween()
        {
        }

        internal const float Epsilon = 0.0001f;

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; }
        }

        internal bool TargetIsDestroyed
        {
            get
            {
                UnityEngine.Object unityTarget = target as UnityEngine.Object;
                return (object)unityTarget != null && unityTarget == null;
            }
        }

        /// <summary>Reads start values from the target when the tween first begins.</summary>
        internal abstract void Startup();

        /// <summary>Applies the eased state at the given loop and position inside the loop.</summary>
        internal abstract void Apply(int loopIndex, float position, bool forward, bool fireCallbacks);

        /// <summary>Moves to the time t since the start (delay included).</summary>
        internal void SetTime(float t, bool fireCallbacks)
        {
            // Frame times are floats: a time within Epsilon of the end counts as the end.
            if (t < 0f)
                t = 0f;
            if (t > FullDuration - Epsilon)
                t = FullDuration;
            bool backwards = t < time;
            if (backwards)
                isComplete = false;
            time = t;
            if (t < delay)
            {
                if (startupDone)
                {
                    completedLoops = 0;
                    Apply(0, 0f, false, false);
                }
                return;
            }

            float local = t - delay;
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }

            bool finished = loops >= 0 && local >= duration * loops;
            int newLoops;
            float position;
            if (finished)
            {
                newLoops = loops;
                position = duration;
            }
            else if (duration > 0f)
            {
                newLoops = (int)((local + Epsilon) / duration);
                position = Mathf.Max(0f, local - newLoops * duration);
            }
            else
            {
                newLoops = 0;
                position = 0f;
            }

            if (backwards)
            {
                completedLoops = Math.Min(newLoops, loops < 0 ? newLoops : loops);
            }
            else
            {
                // Each loop passed on the way ends at its end state and fires its step.
                while (completedLoops < newLoops && isActive)
                {
                    Apply(completedLoops, duration, true, fireCallbacks);
                    completedLoops++;
                }
                if (!isActive)
                    return;
            }

            if (!finished || backwards)
                Apply(finished ? loops - 1 : completedLoops, position, !backwards, fireCallbacks);

            if (finished && !isComplete)
            {
                isComplete = true;
                if (fireCallbacks && onComplete != null)
                    onComplete();
            }
        }

        /// <summary>Position inside a loop as played: yoyo loops run back on every second pass.</summary>
        internal float LoopPosition(int loopIndex, float position)
        {
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1)
                return duration - position;
            return position;
        }

        internal float EasedRatio(float position)
        {
            if (duration <= 0f)
                return 1f;
            return EaseManager(Mathf.Clamp01(position / duration));
        }

        private float EaseManager(float t)
        {
            return DG.Tweening.Core.EaseManager.Evaluate(easeType, easeCurve, t, easeOvershootOrAmplitude, easePeriod);
        }

        /// <summary>Goes to the end. Without callbacks only OnComplete fires, the steps and inner callbacks do not.</summary>
        internal void DoComplete(bool withCallbacks)
        {
            if (!isActive || loops < 0)
                return;
            bool wasComplete = isComplete;
            SetTime(FullDuration, withCallbacks);
            if (!withCallbacks && !wasComplete && isComplete && onComplete != null)
                onComplete();
            if (isActive && isComplete)
            {
                isPlaying = false;
                if (autoKill && sequenceParent == null)
                    DoKill();
            }
        }

        internal void DoRewind(bool includeDelay)
        {
            isPlaying = false;
            isBackwards = false;
            if (startupDone)
            {
                completedLoops = 0;
                Apply(0, 0f, false, false);
            }
            time = includeDelay ? 0f : Mathf.Min(delay, FullDuration);
            isComplete = false;
            if (onRewind != null)
                onRewind();
        }

        internal void DoKill()
        {
            if (!isActive)
                return;
            isActive = false;
            isPlaying = false;
            DOTween.Remove(this);
            Sequence sequence = this as Sequence;
            if (sequence != null)
                sequence.KillChildren();
        }

        /// <summary>One frame of the runner for a root tween.</summary>
        internal void Advance(float deltaTime)
        {
            if (!isActive || !isPlaying)
                return;
            if (TargetIsDestroyed)
            {
                isActive = false;
                isPlaying = false;
                DOTween.Remove(this);
                return;
            }
            if (isBackwards)
            {
                // Playing backwards stops at the start, which counts as a rewind.
                float back = time - deltaTime * timeScale;
                SetTime(back, true);
                if (isActive && back <= 0f)
                {
                    isPlaying = false;
                    if (onRewind != null)
                        onRewind();
                }
                return;
            }
            SetTime(time + deltaTime * timeScale, true);
            if (isActive && isComplete)
            {
                isPlaying = false;
                if (autoKill)
                    DoKill();
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
        }

        internal abstract void MakeFrom(bool relative);
    }

    /// <summary>A tweener of one value of type T: read by the getter at the start, written by the setter.</summary>
    internal class TweenerCore<T> : Tweener
    {
        internal DG.Tweening.Core.DOGetter<T> getter;
        internal DG.Tweening.Core.DOSetter<T> setter;
        internal T startValue;
        internal T endValue;
        internal bool hasStartValue;
        internal Func<T, T, float, T> lerp;
        internal Func<T, T, T> add;
        internal Func<T, T, T> subtract;

        internal override void Startup()
        {
            if (!hasStartValue)
                startValue = getter();
            if (isRelative && !isFrom)
                endValue = add(startValue, endValue);
            hasStartValue = true;
        }

        /// <summary>From(): the tween runs from its end value to the value the target has now, which it jumps to at once.</summary>
        internal override void MakeFrom(bool relative)
        {
            if (startupDone)
                return;
            isFrom = true;
            T current = getter();
            T from = relative ? add(current, endValue) : endValue;
            startValue = from;
            endValue = current;
            hasStartValue = true;
            setter(from);
        }

        internal override void Apply(int loopIndex, float position, bool forward, bool fireCallbacks)
        {
            if (TargetIsDestroyed)
                return;
            T from = startValue;
            T to = endValue;
            if (loopType == LoopType.Incremental && loopIndex > 0)
            {
                T change = subtract(endValue, startValue);
                for (int i = 0; i < loopIndex; ++i)
                {
                    from = add(from, change);
                    to = add(to, change);
                }
            }
            float ratio = EasedRatio(LoopPosition(loopIndex, position));
            setter(lerp(from, to, ratio));
        }
    }

    /// <summary>Tweens, intervals and callbacks placed on one timeline.</summary>
    public sealed class Sequence : Tween
    {
        private class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastAppendStart;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal void AddTween(float start, Tween t)
        {
            if (t == null || !t.isActive || t.sequenceParent != null || startupDone)
                return;
            DOTween.Remove(t);
            t.sequenceParent = this;
            t.isPlaying = true;
            items.Add(new Item { start = start, tween = t });
            duration = Mathf.Max(duration, start + t.FullDuration);
        }

        internal void Append(Tween t)
        {
            if (t == null || !t.isActive || t.sequenceParent != null || startupDone)
                return;
            lastAppendStart = duration;
            AddTween(duration, t);
        }

        internal void Join(Tween t)
        {
            AddTween(lastAppendStart, t);
        }

        internal void Interval(float interval)
        {
            if (startupDone)
                return;
            duration += interval;
        }

        internal void AddCallback(float start, TweenCallback callback)
        {
            if (startupDone)
                return;
            items.Add(new Item { start = start, callback = callback });
            duration = Mathf.Max(duration, start);
        }

        internal float Length { get { return duration; } }

        internal override void Startup()
        {
        }

        private int lastLoop = -1;
        private float lastPosition;

        internal override void Apply(int loopIndex, float position, bool forward, bool fireCallbacks)
        {
            float played = LoopPosition(loopIndex, position);
            float p = duration > 0f ? EasedRatio(played) * duration : 0f;
            bool backwardPass = loopType == LoopType.Yoyo && loopIndex % 2 == 1;
            bool newLoop = loopIndex != lastLoop;
            bool goingBack;
            if (newLoop)
            {
                // A new loop plays the callbacks again; a loop that starts over first takes every
                // tween back to its start, the last ones first.
                foreach (Item item in items)
                    item.fired = false;
                if (lastLoop >= 0 && !backwardPass && loopType != LoopType.Yoyo)
                    MoveChildren(0f, false, true);
                goingBack = backwardPass;
            }
            else
            {
                goingBack = p < lastPosition;
                if (backwardPass ? p > lastPosition : p < lastPosition)
                {
                    foreach (Item item in items)
                        item.fired = false;
                }
            }
            lastLoop = loopIndex;
            lastPosition = p;
            MoveChildren(p, fireCallbacks, goingBack);
        }

        // Moves the nested tweens to the sequence position p, in timeline order (reversed when going
        // back, so the earliest tween is applied last), firing the callbacks reached on the way.
        private void MoveChildren(float p, bool fireCallbacks, bool reverse)
        {
            bool backwardPass = loopType == LoopType.Yoyo && lastLoop % 2 == 1;
            int count = items.Count;
            for (int n = 0; n < count; ++n)
            {
                if (!isActive)
                    return;
                Item item = items[reverse ? count - 1 - n : n];
                if (item.tween != null)
                {
                    Tween child = item.tween;
                    if (!child.isActive)
                        continue;
                    float local = p - item.start;
                    if (local < 0f && !child.startupDone)
                        continue;
                    float to = Mathf.Min(Mathf.Max(local, 0f), child.FullDuration);
                    if (child.startupDone && child.time == to)
                        continue;
                    child.SetTime(to, fireCallbacks);
                }
                else if (item.callback != null && !item.fired && fireCallbacks)
                {
                    bool reached = backwardPass ? p <= item.start + Epsilon : p >= item.start - Epsilon;
                    if (reached)
                    {
                        item.fired = true;
                        item.callback();
                    }
                }
            }
        }

        internal void KillChildren()
        {
            foreach (Item item in items)
            {
                if (item.tween != null && item.tween.isActive)
                {
                    item.tween.isActive = false;
                    if (item.tween is Sequence s)
                        s.KillChildren();
                }
            }
        }

        internal bool HasTarget(object t)
        {
            foreach (Item item in items)
            {
                if (item.tween == null)
                    continue;
                if (item.tween.target == t || item.tween is Sequence s && s.HasTarget(t))
                    return true;
            }
            return false;
        }
    }
}
