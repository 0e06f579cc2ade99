// Stand-in for the Unity engine's SceneManagement (scene list from a text file; the host makes a scene's objects), written for this project's build.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal int handle;
        internal int index;
        internal string sceneName;

        public string name
        {
            get { return sceneName; }
        }

    }

    public static class SceneManager
    {
        private sealed class PendingLoad
        {
            internal int index;
            internal LoadSceneMode mode;
            internal AsyncOperation operation;
        }

        private static List<string> sceneNames;
        private static Scene activeScene;
        private static int nextHandle = 1;
        private static readonly List<PendingLoad> pending = new List<PendingLoad>();

        private static List<string> SceneNames
        {
            get
            {
                if (sceneNames == null)
                {
                    sceneNames = new List<string>();
                    string path = EngineHost.SceneListPath;
                    // Unity takes the scene list from the build settings, but here it comes only
                    // from this file; if the file is missing, the cached list stays empty until
                    // ResetScenes clears it, so every load logs an error and returns null, and the
                    // active scene's name is empty.
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path))
                            sceneNames.Add(line.Trim());
                    }
                    else
                    {
                        Debug.LogWarning("SceneManager: no scene list at " + path);
                    }
                }
                return sceneNames;
            }
        }

        internal static int IndexOfScene(string name)
        {
            if (string.IsNullOrEmpty(name))
                return -1;
            // Only an exact, case-sensitive match of a listed name is found, so a scene path,
            // which Unity's LoadSceneAsync also accepts, gives -1 and the load fails.
            return SceneNames.IndexOf(name);
        }

        private static Scene MakeScene(int index)
        {
            Scene s = new Scene();
            s.handle = nextHandle++;
            s.index = index;
            s.sceneName = index >= 0 && index < SceneNames.Count ? SceneNames[index] : "";
            return s;
        }

        // Forgets the scene list and the pending loads; the first scene of the list is active again.
        internal static void ResetScenes()
        {
            sceneNames = null;
            pending.Clear();
            activeScene = default(Scene);
        }

        public static Scene GetActiveScene()
        {
            if (activeScene.handle == 0)
                activeScene = MakeScene(0);
            return activeScene;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Queue(sceneBuildIndex, "#" + sceneBuildIndex, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return Queue(IndexOfScene(sceneName), sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return Queue(sceneBuildIndex, "#" + sceneBuildIndex, LoadSceneMode.Single);
        }

        private static AsyncOperation Queue(int index, string label, LoadSceneMode mode)
        {
            if (index < 0 || index >= SceneNames.Count)
            {
                Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            PendingLoad p = new PendingLoad();
            p.index = index;
            p.mode = mode;
            p.operation = new AsyncOperation();
            pending.Add(p);
            return p.operation;
        }

        // Called by EngineHost at the start of a frame: performs the loads queued before it.
        internal static void ProcessPendingLoads()
        {
            foreach (PendingLoad p in pending.ToArray())
            {
                pending.Remove(p);
                Scene loaded = MakeScene(p.index);
                if (p.mode == LoadSceneMode.Single)
                {
                    EngineHost.DestroySceneObjects();
                    activeScene = loaded;
                }
                if (EngineHost.SceneLoaded != null)
                    EngineHost.SceneLoaded(p.index);
                p.operation.done = true;
            }
        }
    }
}
