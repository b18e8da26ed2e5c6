// Stand-in for UnityEngine.SceneManagement.Scene: a handle to a scene with its name, path, build index and root objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene : IEquatable<Scene>
    {
        private readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        public int handle => m_Handle;
        public string name => SceneManager.Find(m_Handle)?.Name;
        public string path => SceneManager.Find(m_Handle)?.Path;
        public int buildIndex => SceneManager.Find(m_Handle)?.BuildIndex ?? -1;
        public bool isLoaded => SceneManager.Find(m_Handle)?.Loaded ?? false;

        public bool IsValid() => SceneManager.Find(m_Handle) != null;

        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            GetRootGameObjects(roots);
            return roots.ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            // An unloaded or invalid scene gives an empty list here. Unity throws an
            // ArgumentException for a scene that is not loaded.
            if (!isLoaded)
            {
                return;
            }
            foreach (Transform t in Engine.Roots)
            {
                if (t.gameObject.m_SceneHandle == m_Handle)
                {
                    rootGameObjects.Add(t.gameObject);
                }
            }
        }

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }
}
