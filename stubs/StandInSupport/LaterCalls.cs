// Support for the outside-library stand-ins: runs a callback on a later frame, the way native plug-ins and
// services answer the game (UnitySendMessage, main-thread callbacks), written for this project's build.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIns
{
    /// <summary>
    /// Holds callbacks posted by the stand-ins and runs them in the next Update of a hidden object that survives
    /// scene loads. Callbacks posted while the queue runs wait for the following frame.
    /// </summary>
    internal sealed class LaterCalls : MonoBehaviour
    {
        private static readonly object queueLock = new object();
        private static List<Action> queue = new List<Action>();
        private static LaterCalls runner;

        public static void Post(Action call)
        {
            if (!runner)
            {
                // A runner destroyed with the scene (or by the host's reset) takes its pending calls with it.
                lock (queueLock)
                {
                    queue.Clear();
                }
                var holder = new GameObject("StandInLaterCalls");
                runner = holder.AddComponent<LaterCalls>();
                DontDestroyOnLoad(holder);
            }
            lock (queueLock)
            {
                queue.Add(call);
            }
        }

        /// <summary>Sends a message to the named active object later, as a native plug-in does.</summary>
        public static void SendLater(string objectName, string methodName, string argument)
        {
            Post(() =>
            {
                GameObject target = GameObject.Find(objectName);
                if (target)
                {
                    target.SendMessage(methodName, argument, SendMessageOptions.DontRequireReceiver);
                }
            });
        }

        private void Update()
        {
            List<Action> due;
            lock (queueLock)
            {
                if (queue.Count == 0)
                {
                    return;
                }
                due = queue;
                queue = new List<Action>();
            }
            foreach (Action call in due)
            {
                call();
            }
        }
    }
}
