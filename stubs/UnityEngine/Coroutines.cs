// Stand-in for the Unity engine's coroutine scheduler and yield instructions, written for this project's build.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;

        public bool isDone
        {
            get { return done; }
        }

        public float progress
        {
            // Progress jumps straight from 0 to 1 when the operation completes, whereas Unity
            // reports intermediate values while the operation runs.
            get { return done ? 1f : 0f; }
        }

    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            FixedUpdate,
            EndOfFrame,
            OtherCoroutine,
            Operation,
            Custom
        }

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        internal object waitObject;
        internal float resumeTime;
        internal int yieldFrame;

        internal Coroutine()
        {
        }

        internal void Stop()
        {
            done = true;
            Coroutines.running.Remove(this);
        }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                return null;
            if (owner.isDestroyed || owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.owner = owner;
            c.routine = routine;
            c.methodName = methodName;
            c.stack.Push(routine);
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopWhere(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in running.ToArray())
                if (c.owner == (object)owner && match(c))
                    c.Stop();
        }

        internal static void StopAllOf(MonoBehaviour owner)
        {
            StopWhere(owner, c => true);
        }

        // Runs the coroutine until its next yield, then records what it waits for.
        private static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Stop();
                    return;
                }
                if (c.done)
                    return;
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.Stop();
                        // A coroutine that waited on this one with "yield return StartCoroutine(...)" goes on at once.
                        foreach (Coroutine waiter in running.ToArray())
                            if (!waiter.done && waiter.wait == Coroutine.Wait.OtherCoroutine && ReferenceEquals(waiter.waitObject, c))
                                Advance(waiter);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                c.waitObject = y;
                c.yieldFrame = Time.frameCount;
                if (y == null)
                {
                    c.wait = Coroutine.Wait.NextFrame;
                }
                else if (y is WaitForSeconds)
                {
                    c.wait = Coroutine.Wait.Seconds;
                    c.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
                }
                else if (y is WaitForFixedUpdate)
                {
                    c.wait = Coroutine.Wait.FixedUpdate;
                }
                else if (y is WaitForEndOfFrame)
                {
                    c.wait = Coroutine.Wait.EndOfFrame;
                }
                else if (y is Coroutine)
                {
                    c.wait = Coroutine.Wait.OtherCoroutine;
                }
                else if (y is AsyncOperation)
                {
                    c.wait = Coroutine.Wait.Operation;
                }
                else if (y is CustomYieldInstruction)
                {
                    c.wait = Coroutine.Wait.Custom;
                }
                else if (y is IEnumerator)
                {
                    c.stack.Push((IEnumerator)y);
                    continue;
                }
                else
                {
                    c.wait = Coroutine.Wait.NextFrame;
                }
                return;
            }
        }

        private static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case Coroutine.Wait.NextFrame:
                    return c.yieldFrame < Time.frameCount;
                case Coroutine.Wait.Seconds:
                    return c.yieldFrame < Time.frameCount && Time.time + EngineHost.Epsilon >= c.resumeTime;
                case Coroutine.Wait.OtherCoroutine:
                    return ((Coroutine)c.waitObject).done;
                case Coroutine.Wait.Operation:
                    return ((AsyncOperation)c.waitObject).done;
                case Coroutine.Wait.Custom:
                    bool keep;
                    try
                    {
                        keep = ((CustomYieldInstruction)c.waitObject).keepWaiting;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        keep = false;
                    }
                    return !keep;
                default:
                    return false;
            }
        }

        // Resumes the coroutines of the update phase (null, seconds, other coroutines, operations, custom waits).
        internal static void RunUpdatePhase()
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done || c.wait == Coroutine.Wait.FixedUpdate || c.wait == Coroutine.Wait.EndOfFrame)
                    continue;
                if (Ready(c))
                    Advance(c);
            }
        }

        internal static void RunPhase(Coroutine.Wait wait)
        {
            foreach (Coroutine c in running.ToArray())
                if (!c.done && c.wait == wait)
                    Advance(c);
        }
    }
}
