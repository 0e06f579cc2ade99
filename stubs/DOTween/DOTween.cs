// Stand-in for the DOTween tweening library (DG.Tweening): the DOTween class and its update runner, written for this project's build.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    /// <summary>
    /// Creates tweens and keeps the playing ones. A hidden runner object, made when the first tween is
    /// made (and again if it was destroyed), moves them every frame.
    /// </summary>
    public class DOTween
    {
        public static float timeScale = 1f;
        public static Ease defaultEaseType = Ease.OutQuad;
        public static bool defaultAutoKill = true;

        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent runner;

        public static IDOTweenInit Init()
        {
            EnsureRunner();
            // Returns null, unlike DOTween, whose Init returns an object for chained settings such
            // as SetCapacity. Chaining on this result throws.
            return null;
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Add(s);
            return s;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b, (a, b) => a - b);
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, Vector2.LerpUnclamped, (a, b) => a + b, (a, b) => a - b);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b, (a, b) => a - b);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, Color.LerpUnclamped, (a, b) => a + b, (a, b) => a - b);
        }

        /// <summary>A virtual tween: calls the setter with a float going from startValue to endValue.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            TweenerCore<float> t = (TweenerCore<float>)Make(() => startValue, setter, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b, (a, b) => a - b);
            t.startValue = startValue;
            t.hasStartValue = true;
            return t;
        }

        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> subtract)
        {
            TweenerCore<T> t = new TweenerCore<T>();
            t.getter = getter;
            t.setter = setter;
            t.endValue = endValue;
            t.duration = Mathf.Max(0f, duration);
            t.lerp = lerp;
            t.add = add;
            t.subtract = subtract;
            Add(t);
            return t;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.isActive && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)))
                {
                    if (complete)
                        t.DoComplete(false);
                    t.DoKill();
                    count++;
                }
            }
            return count;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.isActive && !t.isComplete && t.loops >= 0 && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)))
                {
                    t.DoComplete(withCallbacks);
                    count++;
                }
            }
            return count;
        }

        public static int Play(object targetOrId)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.isActive && !t.isPlaying && !t.isComplete && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)))
                {
                    TweenExtensions.Play(t);
                    count++;
                }
            }
            return count;
        }

        public static int Pause(object targetOrId)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.isActive && t.isPlaying && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)))
                {
                    TweenExtensions.Pause(t);
                    count++;
                }
            }
            return count;
        }

        internal static void Add(Tween t)
        {
            EnsureRunner();
            tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        private static void EnsureRunner()
        {
            if (runner == null)
            {
                // A runner destroyed with the rest of the world (the host's reset) takes its tweens with it.
                if ((object)runner != null)
                    tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
            }
        }

        /// <summary>One frame: every playing root tween moves on by the frame's time.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.isActive || t.sequenceParent != null)
                    continue;
                try
                {
                    t.Advance(deltaTime * timeScale);
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode does, a tween that fails is logged and dropped; the
                    // other tweens go on.
                    Debug.LogWarning("DOTween: an error inside a tween was taken care of and the tween killed: " + e);
                    t.isActive = false;
                    t.isPlaying = false;
                    Remove(t);
                }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>The hidden object that moves the tweens each frame.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            // Every tween advances on scaled Time.deltaTime in Update only. DOTween also offers
            // late, fixed and timescale-independent updates, which this runner lacks.
            DOTween.Update(Time.deltaTime);
        }
    }
}
