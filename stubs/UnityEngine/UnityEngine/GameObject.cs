// Stand-in for UnityEngine.GameObject: a named node holding components, with active state, layer, tag and scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal int m_SceneHandle;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_SceneHandle = SceneManager.GetActiveScene().handle;
            var t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            Engine.Roots.Add(t);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is kept here, whereas Unity accepts only layers 0 to 31 and logs an error for
        /// others.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is stored here, whereas Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_ActiveSelf;
        public Scene scene => new Scene(transform.root.gameObject.m_SceneHandle);

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t is not null; t = t.m_Parent)
                {
                    if (!t.gameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return !m_Destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Engine.ActiveChanged(this, was);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => AddComponentCore(componentType, true);

        internal Component AddComponentCore(Type type, bool addRequired)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform))
                {
                    transform.ReplaceWith(new RectTransform());
                }
                return transform;
            }
            if (addRequired)
            {
                foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    foreach (Type required in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    {
                        if (required is not null && GetComponent(required) is null)
                        {
                            AddComponentCore(required, true);
                        }
                    }
                }
            }
            // No DisallowMultipleComponent check is made here, so a second copy is always added,
            // whereas Unity logs an error and returns null for such a type.
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour b)
            {
                Engine.Behaviours.Add(b);
                if (activeInHierarchy)
                {
                    Engine.AwakeAndEnable(b);
                }
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component is not null;
        }

        public T[] GetComponents<T>() => Collect<T>(false, true, false).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> found = Collect<T>(true, includeInactive, true);
            return found.Count > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect<T>(true, includeInactive, false).ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = transform; t is not null; t = t.m_Parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    List<T> found = t.gameObject.Collect<T>(false, true, true);
                    if (found.Count > 0)
                    {
                        return found[0];
                    }
                }
            }
            return default;
        }

        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            var all = new List<T>();
            for (Transform t = transform; t is not null; t = t.m_Parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    all.AddRange(t.gameObject.Collect<T>(false, true, false));
                }
            }
            return all.ToArray();
        }

        // Depth first, this object before its children, in component and sibling order.
        private List<T> Collect<T>(bool children, bool includeInactive, bool firstOnly, List<T> into = null)
        {
            into ??= new List<T>();
            if (!includeInactive && !activeInHierarchy)
            {
                return into;
            }
            foreach (Component c in m_Components)
            {
                if (c is T t)
                {
                    into.Add(t);
                    if (firstOnly)
                    {
                        return into;
                    }
                }
            }
            if (children)
            {
                foreach (Transform child in transform.m_Children)
                {
                    child.gameObject.Collect(true, includeInactive, firstOnly, into);
                    if (firstOnly && into.Count > 0)
                    {
                        return into;
                    }
                }
            }
            return into;
        }

        // Only active objects; "a/b" matches a path ending there, "/a/b" a path from a root.
        public static GameObject Find(string name)
        {
            foreach (Transform root in Engine.Roots.ToArray())
            {
                GameObject found = FindActive(root, name);
                if (found is not null)
                {
                    return found;
                }
            }
            return null;
        }

        private static GameObject FindActive(Transform t, string path)
        {
            if (!t.gameObject.m_ActiveSelf)
            {
                return null;
            }
            if (PathMatches(t, path))
            {
                return t.gameObject;
            }
            foreach (Transform child in t.m_Children)
            {
                GameObject found = FindActive(child, path);
                if (found is not null)
                {
                    return found;
                }
            }
            return null;
        }

        private static bool PathMatches(Transform t, string path)
        {
            string[] parts = path.Split('/');
            bool rooted = path.StartsWith("/", StringComparison.Ordinal);
            for (int i = parts.Length - 1; i >= (rooted ? 1 : 0); i--, t = t.m_Parent)
            {
                if (t is null || t.name != parts[i])
                {
                    return false;
                }
            }
            return !rooted || t is null;
        }
    }
}
