// Stand-in for UnityEngine.Object: identity, the "destroyed object equals null" rule, Destroy, Instantiate and DontDestroyOnLoad.
using System;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace UnityEngine
{
    /// <summary>
    /// Each engine object gets a decreasing negative instance ID that also serves as its hash, and
    /// once IsAlive is false it compares equal to null, converts to false and prints as "null".
    /// Destruction goes to Engine, cloning to Cloner, and DontDestroyOnLoad moves a root object to
    /// the persistent scene handle.
    /// </summary>
    public class Object
    {
        private static int s_NextId;
        private readonly int m_InstanceID = --s_NextId;
        private string m_Name = string.Empty;
        internal bool m_Destroyed;
        internal bool m_Destroying;

        public Object()
        {
            FrameDriver.EnsureInitialized();
        }

        public virtual string name
        {
            get => m_Name;
            set => m_Name = value ?? string.Empty;
        }

        // Alive: not destroyed, and (for components) attached by the engine rather than made with new.
        internal virtual bool IsAlive => !m_Destroyed;

        public int GetInstanceID() => m_InstanceID;

        public override int GetHashCode() => m_InstanceID;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive;

        public override string ToString() => IsAlive ? $"{name} ({GetType().FullName})" : "null";

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || !a.IsAlive;
            bool bNull = b is null || !b.IsAlive;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o is not null && o.IsAlive;

        public static void Destroy(Object obj) => Engine.QueueDestroy(obj, 0f);

        public static void Destroy(Object obj, float t) => Engine.QueueDestroy(obj, t);

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null)
            {
                return;
            }
            if (go.transform.parent is not null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_SceneHandle = SceneManager.DontDestroyOnLoadHandle;
        }

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);

        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
            Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Cloner.Clone(original, null, true, position, rotation);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            Cloner.Clone(original, parent, true, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Instantiate((Object)original, parent, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Instantiate((Object)original, position, rotation, parent);
    }
}
