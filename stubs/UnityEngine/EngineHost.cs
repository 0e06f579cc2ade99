// Stand-in for the Unity engine's host (frame loop, object registry, settings), written for this project's build.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host side of the engine stand-in: settings, the frame loop and the scene's object registry.
    /// </summary>
    public static class EngineHost
    {
        private sealed class InvokeEntry
        {
            internal MonoBehaviour target;
            internal string methodName;
            internal float due;
            internal float rate;
            internal int addedFrame;
        }

        private static string dataPath;
        private static string resourcesPath;
        private static string sceneListPath;
        private static string serverAddress;
        private static bool serverAddressSet;
        private static string localPlayer;
        private static bool localPlayerSet;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static float fixedBudget;
        // Tolerance for comparing the accumulated float clock with due times.
        internal const float Epsilon = 1e-4f;

        /// <summary>Frame time step in seconds (unscaled); Time.deltaTime = FrameTime * Time.timeScale.</summary>
        public static float FrameTime { get; set; } = 0.02f;

        /// <summary>Called with the build index of each scene the game loads, once the objects of the scene before are
        /// unloaded: the host makes the scene's objects there, as Unity reads them from the scene file.</summary>
        public static Action<int> SceneLoaded { get; set; }

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>Folder for PlayerPrefs, persistentDataPath and the device id. Default: $GAME_DATA, else ./data.</summary>
        public static string DataPath
        {
            get
            {
                if (dataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_DATA");
                    dataPath = Path.GetFullPath(string.IsNullOrEmpty(env) ? Path.Combine(Directory.GetCurrentDirectory(), "data") : env);
                }
                return dataPath;
            }
            set { dataPath = value == null ? null : Path.GetFullPath(value); }
        }

        /// <summary>When set (e.g. "http://127.0.0.1:8787"), web requests go to the same path and query on this address. Default: $GAME_SERVER.</summary>
        public static string ServerAddress
        {
            get { return setting("GAME_SERVER", ref serverAddress, ref serverAddressSet); }
            set
            {
                serverAddress = value;
                serverAddressSet = true;
            }
        }

        /// <summary>The player that Game Center sign-in (Social.localUser) signs in, as "id" or "id,name"; when null, sign-in fails. Default: $GAME_PLAYER.</summary>
        public static string LocalPlayer
        {
            get { return setting("GAME_PLAYER", ref localPlayer, ref localPlayerSet); }
            set
            {
                localPlayer = value;
                localPlayerSet = true;
            }
        }

        /// <summary>A setting's value: the one set, else the environment variable's (null when empty or missing).</summary>
        private static string setting(string variable, ref string value, ref bool set)
        {
            if (!set)
            {
                string env = Environment.GetEnvironmentVariable(variable);
                value = string.IsNullOrEmpty(env) ? null : env;
                set = true;
            }
            return value;
        }

        /// <summary>Folder of the shipped assets (001_RC/Resources), found by walking up from the current directory or the application base.</summary>
        public static string ResourcesPath
        {
            get
            {
                if (resourcesPath == null)
                    resourcesPath = FindResourcesFolder();
                return resourcesPath;
            }
            set
            {
                resourcesPath = value == null ? null : Path.GetFullPath(value);
                Resources.ClearCache();
            }
        }

        /// <summary>The scene list: one scene name a line, build index = line number from 0. Default: ResourcesPath/../SceneList.txt.</summary>
        public static string SceneListPath
        {
            get { return sceneListPath ?? Path.GetFullPath(Path.Combine(ResourcesPath, "..", "SceneList.txt")); }
            set
            {
                sceneListPath = value == null ? null : Path.GetFullPath(value);
                SceneManagement.SceneManager.ResetScenes();
            }
        }

        private static string FindResourcesFolder()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppDomain.CurrentDomain.BaseDirectory })
            {
                DirectoryInfo dir = new DirectoryInfo(start);
                while (dir != null)
                {
                    if (Directory.Exists(Path.Combine(dir.FullName, "001_RC")))
                        return Path.Combine(Path.Combine(dir.FullName, "001_RC"), "Resources");
                    dir = dir.Parent;
                }
            }
            return Path.GetFullPath(Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "001_RC"), "Resources"));
        }

        // ---- Frame loop ----

        /// <summary>Runs one frame: destroys asked for between frames, scene loads, Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, end of frame, destroys, time.</summary>
        public static void Step()
        {
            // Destroys asked for between frames (by the host or a test) happen before anything starts.
            RunDestroys();
            SceneManagement.SceneManager.ProcessPendingLoads();
            RunStarts();

            // Unlike Unity, which limits the time one frame can add for FixedUpdate to
            // Time.maximumDeltaTime, this step has no cap. The budget grows by the full
            // Time.deltaTime, so the loop below runs every fixed step that fits. For example, a
            // time scale of 100 with FrameTime 0.02 adds 2 seconds, which gives 100 FixedUpdate
            // calls in one frame when fixedDeltaTime is 0.02.
            fixedBudget += Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && fixedBudget >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedBudget -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                }
                finally
                {
                    Time.inFixedStep = false;
                }
                Coroutines.RunPhase(Coroutine.Wait.FixedUpdate);
            }

            RunStarts();
            Broadcast("Update");
            Coroutines.RunUpdatePhase();
            RunInvokes();
            Broadcast("LateUpdate");
            Coroutines.RunPhase(Coroutine.Wait.EndOfFrame);
            RunDestroys();

            Time.frameCount++;
            // Unity advances Time.time by the real time a frame took. Here the clock always moves
            // by FrameTime times the time scale, even when RealTime paces frames to the wall
            // clock, so game timers do not follow slow or stalled frames.
            Time.timeValue += (double)FrameTime * Time.timeScale;
            if (RealTime)
                WaitForWallClock();
        }

        /// <summary>When set, frames are paced to the wall clock (one FrameTime each), as on a device, so that game
        /// timers and network replies keep their real order.</summary>
        public static bool RealTime { get; set; }

        private static readonly System.Diagnostics.Stopwatch wallClock = System.Diagnostics.Stopwatch.StartNew();
        private static double pacedUntil;

        private static void WaitForWallClock()
        {
            double now = wallClock.Elapsed.TotalSeconds;
            pacedUntil = Math.Max(pacedUntil + FrameTime, now - FrameTime);
            if (pacedUntil > now)
                System.Threading.Thread.Sleep((int)((pacedUntil - now) * 1000));
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++)
                Step();
        }

        /// <summary>Steps frames until the condition holds (checked before each frame); false when maxFrames pass first.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                    return true;
                if (QuitRequested)
                    return false;
                Step();
            }
            return condition();
        }

        /// <summary>Destroys every object as closing the application does (OnDisable, OnDestroy), clears scene, time and
        /// engine state and the SceneLoaded hook, reloads PlayerPrefs from DataPath.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.isDestroyed && go.transform.parent == null)
                    DestroyGameObject(go);
            foreach (GameObject go in objects.ToArray())
                MarkDestroyedSilently(go);
            objects.Clear();
            behaviours.Clear();
            startQueue.Clear();
            pendingDestroys.Clear();
            invokes.Clear();
            Coroutines.running.Clear();
            fixedBudget = 0f;
            QuitRequested = false;
            SceneLoaded = null;
            Time.ResetClock();
            Input.ResetState();
            Resources.ClearCache();
            SceneManagement.SceneManager.ResetScenes();
            PlayerPrefs.Reload();
        }

        /// <summary>A new prefab template outside the scene (no messages until Instantiate'd), for the host that makes what a scene's fields point at.</summary>
        public static GameObject NewPrefab(string name)
        {
            return new GameObject(name, true);
        }

        /// <summary>Sends OnApplicationPause(paused) to the active behaviours.</summary>
        public static void SendApplicationPause(bool paused)
        {
            BroadcastToActive("OnApplicationPause", paused, true);
        }

        /// <summary>Sends OnApplicationFocus(focused) to the active behaviours.</summary>
        public static void SendApplicationFocus(bool focused)
        {
            BroadcastToActive("OnApplicationFocus", focused, true);
        }

        /// <summary>Sends OnApplicationQuit to the active behaviours and saves PlayerPrefs.</summary>
        public static void SendApplicationQuit()
        {
            BroadcastToActive("OnApplicationQuit", null, false);
            PlayerPrefs.Save();
        }

        private static void BroadcastToActive(string message, object arg, bool hasArg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.isDestroyed && mb.awoken && mb.gameObject.activeInHierarchy)
                    Messages.Send(mb, message, arg, hasArg);
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && mb.isActiveAndEnabled && Messages.Find(mb.GetType(), message, false) != null)
                    Messages.Send(mb, message, null, false);
            }
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in startQueue.ToArray())
                {
                    if (mb.isDestroyed)
                    {
                        startQueue.Remove(mb);
                        continue;
                    }
                    if (!mb.isActiveAndEnabled || mb.started)
                        continue;
                    startQueue.Remove(mb);
                    mb.started = true;
                    any = true;
                    Messages.Send(mb, "Start", null, false);
                }
            }
        }

        // ---- Registry and lifecycle ----

        internal static void RegisterObject(GameObject go)
        {
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.isDestroyed)
                    yield return go;
        }

        internal static IEnumerable<Object> FindActive(Type type)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                    if (!c.isDestroyed && type.IsInstanceOfType(c))
                        yield return c;
            }
        }

        internal static void ComponentAddedToActive(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
            {
                c.awoken = true;
                return;
            }
            behaviours.Add(mb);
            AwakeAndEnable(mb);
        }

        internal static void ComponentAddedToInactive(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
                behaviours.Add(mb);
        }

        // Registers a whole (cloned) hierarchy built without messages, then wakes what is active.
        internal static void RegisterHierarchy(GameObject root)
        {
            RegisterTree(root.transform);
            if (root.activeInHierarchy)
                HierarchyActivationChanged(root, true);
        }

        private static void RegisterTree(Transform t)
        {
            GameObject go = t.attachedObject;
            go.isAsset = false;
            RegisterObject(go);
            foreach (Component c in go.components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                    behaviours.Add(mb);
            }
            foreach (Transform child in t.children)
                RegisterTree(child);
        }

        private static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake", null, false);
            }
            if (!mb.isDestroyed && mb.enabledFlag && mb.gameObject.activeInHierarchy)
                Enable(mb);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            Messages.Send(mb, "OnEnable", null, false);
            if (!mb.started && !mb.startQueued)
            {
                mb.startQueued = true;
                startQueue.Add(mb);
            }
        }

        // The object itself (whose state just changed) and its descendants that are active themselves.
        private static void CollectActiveSubtree(Transform t, List<GameObject> into, bool isRoot)
        {
            if ((!isRoot && !t.attachedObject.activeSelfFlag) || t.attachedObject.isDestroyed)
                return;
            into.Add(t.attachedObject);
            foreach (Transform child in t.children.ToArray())
                CollectActiveSubtree(child, into, false);
        }

        // Runs Awake/OnEnable or OnDisable for the subtree whose activeInHierarchy just changed.
        internal static void HierarchyActivationChanged(GameObject go, bool nowActive)
        {
            List<GameObject> subtree = new List<GameObject>();
            CollectActiveSubtree(go.transform, subtree, true);
            foreach (GameObject g in subtree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c.isDestroyed)
                        continue;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null)
                    {
                        c.awoken = true;
                        continue;
                    }
                    if (nowActive)
                    {
                        if (g.activeInHierarchy)
                            AwakeAndEnable(mb);
                    }
                    else
                    {
                        Coroutines.StopAllOf(mb);
                        if (mb.awoken && mb.enabledFlag)
                            Messages.Send(mb, "OnDisable", null, false);
                    }
                }
            }
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj)
        {
            pendingDestroys.Add(obj);
        }

        private static void RunDestroys()
        {
            Object[] due = pendingDestroys.ToArray();
            pendingDestroys.Clear();
            foreach (Object o in due)
                DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                DestroyComponent(c, true);
                c.attachedObject.components.Remove(c);
                return;
            }
            obj.isDestroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.isDestroyed)
                return;
            if (go.activeInHierarchy)
                HierarchyActivationChanged(go, false);
            DestroyTree(go.transform);
            go.transform.DetachFromParentSilently();
        }

        private static void DestroyTree(Transform t)
        {
            GameObject go = t.attachedObject;
            foreach (Transform child in t.children.ToArray())
                DestroyTree(child);
            foreach (Component c in go.components.ToArray())
                DestroyComponent(c, false);
            go.isDestroyed = true;
            objects.Remove(go);
        }

        private static void DestroyComponent(Component c, bool sendDisable)
        {
            if (c.isDestroyed)
                return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (sendDisable && mb.isActiveAndEnabled)
                    Messages.Send(mb, "OnDisable", null, false);
                Coroutines.StopAllOf(mb);
                CancelInvokes(mb, null);
                if (mb.awoken && !mb.gameObject.isAsset)
                    Messages.Send(mb, "OnDestroy", null, false);
                behaviours.Remove(mb);
                startQueue.Remove(mb);
            }
            c.isDestroyed = true;
        }

        private static void MarkDestroyedSilently(GameObject go)
        {
            go.isDestroyed = true;
            foreach (Component c in go.components)
                c.isDestroyed = true;
        }

        // Destroys every scene object not kept with DontDestroyOnLoad (scene change).
        internal static void DestroySceneObjects()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.isDestroyed || go.transform.parent != null)
                    continue;
                if (!go.keptOnLoad)
                    DestroyGameObject(go);
            }
            pendingDestroys.RemoveAll(o => o == null);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour target, string methodName, float time, float rate)
        {
            InvokeEntry e = new InvokeEntry();
            e.target = target;
            e.methodName = methodName;
            e.due = Time.time + time;
            e.rate = rate;
            e.addedFrame = Time.frameCount;
            invokes.Add(e);
        }

        internal static void CancelInvokes(MonoBehaviour target, string methodName)
        {
            invokes.RemoveAll(e => ReferenceEquals(e.target, target) && (methodName == null || e.methodName == methodName));
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e))
                    continue;
                if (e.target.isDestroyed)
                {
                    invokes.Remove(e);
                    continue;
                }
                if (e.addedFrame >= Time.frameCount || Time.time + Epsilon < e.due)
                    continue;
                if (e.rate > 0f)
                    e.due += e.rate;
                else
                    invokes.Remove(e);
                MethodInfo m = Messages.Find(e.target.GetType(), e.methodName, false);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.methodName + " couldn't be called.");
                    continue;
                }
                Messages.Send(e.target, e.methodName, null, false);
            }
        }
    }
}
