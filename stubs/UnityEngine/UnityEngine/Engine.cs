// Stand-in for Unity's native object side: live objects, script messages sent by reflection in Unity's order, and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<Transform> Roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static readonly List<(Object obj, double time)> s_DelayedDestroys = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        // A parameterless instance method of that name, of any visibility, declared on the type or a base class above the
        // engine's own bases (the components of Unity's packages, such as UI, TMPro and Cinemachine, get their messages too).
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (s_Messages.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; found is null && t is not null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject)
                && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            }
            return s_Messages[(type, name)] = found;
        }

        internal static void Send(Object target, string message)
        {
            MethodInfo m = FindMessage(target.GetType(), message);
            if (m is not null)
            {
                Call(target, m);
            }
        }

        // Exceptions are logged and the frame goes on, as in Unity; an IEnumerator result runs as a coroutine.
        internal static void Call(Object target, MethodInfo m)
        {
            try
            {
                object result = m.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour b)
                {
                    b.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static void AwakeAndEnable(MonoBehaviour b)
        {
            if (!b.IsAlive || !b.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, "Awake");
            }
            if (b.m_Enabled && !b.m_EnableCalled && b.IsAlive && b.gameObject.activeInHierarchy)
            {
                b.m_EnableCalled = true;
                Send(b, "OnEnable");
            }
        }

        private static void Disable(MonoBehaviour b)
        {
            if (b.m_EnableCalled)
            {
                b.m_EnableCalled = false;
                Send(b, "OnDisable");
            }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (!b.m_Awoken || !b.IsAlive)
            {
                return;
            }
            if (b.m_Enabled)
            {
                AwakeAndEnable(b);
            }
            else
            {
                Disable(b);
            }
        }

        // Called after SetActive or SetParent: sends Awake/OnEnable or OnDisable through the part of the tree that changed.
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool nowActive = go.activeInHierarchy;
            if (nowActive != wasActive)
            {
                Walk(go, nowActive);
            }
        }

        private static void Walk(GameObject go, bool activate, bool destroying = false)
        {
            if (go.activeInHierarchy != activate && !destroying)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour b && b.IsAlive)
                {
                    if (activate)
                    {
                        AwakeAndEnable(b);
                    }
                    else
                    {
                        Disable(b);
                        Coroutines.StopAll(b);
                    }
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf)
                {
                    Walk(child.gameObject, activate, destroying);
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj is null || obj.m_Destroyed)
            {
                return;
            }
            if (delay > 0f)
            {
                s_DelayedDestroys.Add((obj, Time.timeAsDouble + delay));
            }
            else if (!s_DestroyQueue.Contains(obj))
            {
                s_DestroyQueue.Add(obj);
            }
        }

        // End of frame: due delayed destroys join the queue; destroys requested by OnDestroy run in this same pass.
        internal static void ProcessDestroyQueue()
        {
            for (int i = s_DelayedDestroys.Count - 1; i >= 0; i--)
            {
                if (s_DelayedDestroys[i].time <= Time.timeAsDouble)
                {
                    QueueDestroy(s_DelayedDestroys[i].obj, 0f);
                    s_DelayedDestroys.RemoveAt(i);
                }
            }
            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed || obj.m_Destroying)
            {
                return;
            }
            obj.m_Destroying = true;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                case ScriptableObject so:
                    Send(so, "OnDisable");
                    Send(so, "OnDestroy");
                    so.m_Destroyed = true;
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                Walk(go, false, true);
            }
            var tree = new List<GameObject>();
            Collect(go, tree);
            foreach (GameObject g in tree)
            {
                g.m_Destroying = true;
                g.m_Components.ForEach(c => c.m_Destroying = true);
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour b && b.m_Awoken)
                    {
                        Send(b, "OnDestroy");
                    }
                }
            }
            Transform t = go.transform;
            (t.m_Parent is null ? Roots : t.m_Parent.m_Children).Remove(t);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components)
                {
                    Forget(c);
                }
                g.m_Destroyed = true;
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.m_Children)
            {
                Collect(child.gameObject, into);
            }
        }

        /// <summary>
        /// Unlike Unity, which refuses with an error to remove a component that another component
        /// on the same object requires through RequireComponent, this stub removes it without that
        /// check.
        /// </summary>
        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                Disable(b);
                if (b.m_Awoken)
                {
                    Send(b, "OnDestroy");
                }
            }
            c.m_GameObject.m_Components.Remove(c);
            Forget(c);
        }

        private static void Forget(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour b)
            {
                Behaviours.Remove(b);
                Coroutines.StopAll(b);
                Invokes.Cancel(b, null);
            }
        }

        // Each script's Start once, before its first Update; then Update on the scripts that are active and enabled.
        internal static void RunUpdate()
        {
            MonoBehaviour[] all = Behaviours.ToArray();
            foreach (MonoBehaviour b in all)
            {
                if (!b.m_Started && b.m_EnableCalled && !b.m_Destroyed)
                {
                    b.m_Started = true;
                    Send(b, "Start");
                }
            }
            Run(all, "Update");
        }

        internal static void RunLateUpdate() => Run(Behaviours.ToArray(), "LateUpdate");

        /// <summary>
        /// Scripts whose Start has not run get no FixedUpdate here, because Start is only sent from
        /// RunUpdate; Unity calls Start before a script's first call of any of its update methods,
        /// FixedUpdate included.
        /// </summary>
        internal static void RunFixedUpdate() => Run(Behaviours.ToArray(), "FixedUpdate");

        private static void Run(MonoBehaviour[] all, string message)
        {
            foreach (MonoBehaviour b in all)
            {
                if (b.m_Started && b.m_EnableCalled && !b.m_Destroyed)
                {
                    Send(b, message);
                }
            }
        }

        internal static void Quit()
        {
            foreach (MonoBehaviour b in Behaviours.ToArray())
            {
                if (b.m_Awoken && !b.m_Destroyed)
                {
                    Send(b, "OnApplicationQuit");
                }
            }
        }

        internal static void DestroyAll()
        {
            s_DestroyQueue.Clear();
            s_DelayedDestroys.Clear();
            foreach (Transform root in Roots.ToArray())
            {
                DestroyNow(root.gameObject);
            }
        }
    }
}
