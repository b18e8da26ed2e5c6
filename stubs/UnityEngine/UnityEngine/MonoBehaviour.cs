// Stand-in for UnityEngine.MonoBehaviour: script components with coroutines, Invoke/InvokeRepeating and print.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Coroutine calls are handed to Coroutines, while Invoke calls go into a static list that Run
    /// walks by game time: a due repeating entry moves its due time on by its rate, a due single
    /// one is removed before its method is looked up through Engine and called, and entries whose
    /// target is no longer alive are dropped.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine is null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!IsAlive || !gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(routine);

        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);

        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time, 0f);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0.00001f)
            {
                throw new ArgumentException("Invoke repeat rate has to be larger than 0.00001F");
            }
            Invokes.Add(this, methodName, time, repeatRate);
        }

        public void CancelInvoke() => Invokes.Cancel(this, null);

        public void CancelInvoke(string methodName) => Invokes.Cancel(this, methodName);

        public bool IsInvoking() => Invokes.Any(this, null);

        public bool IsInvoking(string methodName) => Invokes.Any(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    // Pending Invoke calls, fired by game time in the frame's delayed-tasks step.
    internal static class Invokes
    {
        private sealed class Entry
        {
            public MonoBehaviour Target;
            public string Name;
            public double Due;
            public float Rate;
        }

        private static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Add(MonoBehaviour target, string name, float delay, float rate) =>
            s_Entries.Add(new Entry { Target = target, Name = name, Due = Time.timeAsDouble + delay, Rate = rate });

        internal static void Cancel(MonoBehaviour target, string name) =>
            s_Entries.RemoveAll(e => ReferenceEquals(e.Target, target) && (name == null || e.Name == name));

        internal static bool Any(MonoBehaviour target, string name) =>
            s_Entries.Exists(e => ReferenceEquals(e.Target, target) && (name == null || e.Name == name));

        internal static void Clear() => s_Entries.Clear();

        internal static void Run()
        {
            foreach (Entry e in s_Entries.ToArray())
            {
                if (!e.Target.IsAlive)
                {
                    s_Entries.Remove(e);
                    continue;
                }
                if (e.Due > Time.timeAsDouble || !s_Entries.Contains(e))
                {
                    continue;
                }
                if (e.Rate > 0f)
                {
                    e.Due += e.Rate;
                }
                else
                {
                    s_Entries.Remove(e);
                }
                MethodInfo m = Engine.FindMessage(e.Target.GetType(), e.Name);
                if (m is null)
                {
                    Debug.LogError($"Trying to Invoke method: {e.Target.GetType().Name}.{e.Name} couldn't be called.");
                    continue;
                }
                Engine.Call(e.Target, m);
            }
        }
    }
}
