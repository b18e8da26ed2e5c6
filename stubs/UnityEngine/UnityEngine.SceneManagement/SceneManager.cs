// Stand-in for UnityEngine.SceneManagement.SceneManager: loaded scenes (empty, no scene files), the active one, loads and their events.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int Handle;
            public string Name;
            public string Path;
            public int BuildIndex;
            public bool Loaded;
        }

        private sealed class PendingLoad
        {
            public AsyncOperation Operation;
            public string Name;
            public int Index;
            public LoadSceneMode Mode;
        }

        private static readonly List<SceneData> s_Scenes = new List<SceneData>();
        private static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
        private static SceneData s_Active;
        private static SceneData s_DontDestroy;
        private static int s_NextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCount => s_Scenes.Count;

        public static Scene GetActiveScene()
        {
            if (s_Active == null)
            {
                Reset();
            }
            return new Scene(s_Active.Handle);
        }

        public static Scene GetSceneAt(int index) => new Scene(s_Scenes[index].Handle);

        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = s_Scenes.Find(s => s.Handle == scene.handle);
            if (data == null)
            {
                return false;
            }
            if (data != s_Active)
            {
                Scene old = GetActiveScene();
                s_Active = data;
                activeSceneChanged?.Invoke(old, scene);
            }
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneName, -1, mode);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Queue(null, sceneBuildIndex, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneName, -1, mode);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) =>
            Queue(null, sceneBuildIndex, mode);

        private static AsyncOperation Queue(string name, int index, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            s_Pending.Add(new PendingLoad { Operation = op, Name = name, Index = index, Mode = mode });
            return op;
        }

        internal static int DontDestroyOnLoadHandle
        {
            get
            {
                s_DontDestroy ??= new SceneData { Handle = ++s_NextHandle, Name = "DontDestroyOnLoad", Path = string.Empty, BuildIndex = -1, Loaded = true };
                return s_DontDestroy.Handle;
            }
        }

        internal static SceneData Find(int handle) =>
            s_Scenes.Find(s => s.Handle == handle) ?? (s_DontDestroy?.Handle == handle ? s_DontDestroy : null);

        // The frame's preloading step: loads run in request order; one held by allowSceneActivation holds the rest.
        internal static void ProcessLoads()
        {
            while (s_Pending.Count > 0)
            {
                PendingLoad load = s_Pending[0];
                if (!load.Operation.allowSceneActivation)
                {
                    load.Operation.m_Progress = 0.9f;
                    return;
                }
                s_Pending.RemoveAt(0);
                Load(load.Name, load.Index, load.Mode);
                load.Operation.Complete();
            }
        }

        // Scenes have no content here: a load makes a new empty scene; Single mode first unloads every other scene.
        private static void Load(string name, int index, LoadSceneMode mode)
        {
            GetActiveScene();
            // Any name or index gives a new empty scene here. Unity instead loads the scene's
            // saved contents, and gives an error without loading for a scene not in the build
            // settings. A load by index here gets an empty name, and the path is just the name,
            // where Unity gives the scene's asset path.
            var data = new SceneData { Handle = ++s_NextHandle, Name = name ?? string.Empty, Path = name ?? string.Empty, BuildIndex = index, Loaded = true };
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_Scenes.ToArray())
                {
                    Unload(old);
                }
            }
            s_Scenes.Add(data);
            if (mode == LoadSceneMode.Single)
            {
                Scene old = new Scene(s_Active.Handle);
                s_Active = data;
                activeSceneChanged?.Invoke(old, new Scene(data.Handle));
            }
            sceneLoaded?.Invoke(new Scene(data.Handle), mode);
        }

        private static void Unload(SceneData data)
        {
            foreach (GameObject go in new Scene(data.Handle).GetRootGameObjects())
            {
                Engine.DestroyNow(go);
            }
            data.Loaded = false;
            s_Scenes.Remove(data);
            sceneUnloaded?.Invoke(new Scene(data.Handle));
        }

        // A fresh start for the frame driver: one empty active scene, nothing pending, no events raised.
        internal static void Reset()
        {
            s_Scenes.Clear();
            s_Pending.Clear();
            s_DontDestroy = null;
            s_Active = new SceneData { Handle = ++s_NextHandle, Name = "Untitled", Path = string.Empty, BuildIndex = -1, Loaded = true };
            s_Scenes.Add(s_Active);
        }
    }
}
