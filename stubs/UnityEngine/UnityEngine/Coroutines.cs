// Stand-in for Unity's coroutines: yield instructions, Coroutine handles and the scheduler that resumes them each frame.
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
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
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
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double m_Until = -1;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0)
                {
                    m_Until = Time.realtimeSinceStartupAsDouble + waitTime;
                }
                if (Time.realtimeSinceStartupAsDouble < m_Until)
                {
                    return true;
                }
                m_Until = -1;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting => m_Predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, Fixed, EndOfFrame, Other, Operation }

        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal Wait m_Wait;
        internal int m_Frame;
        internal double m_Until;
        internal AsyncOperation m_Operation;
        internal bool m_Done;

        internal Coroutine()
        {
        }
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner };
            co.m_Stack.Push(routine);
            s_Running.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co is not null && !co.m_Done)
            {
                co.m_Done = true;
                s_Running.Remove(co);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine) =>
            Stop(s_Running.Find(c => ReferenceEquals(c.m_Owner, owner) && c.m_Stack.ToArray()[^1] == routine));

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (ReferenceEquals(co.m_Owner, owner))
                {
                    Stop(co);
                }
            }
        }

        internal static void Clear() => s_Running.Clear();

        // Resumes the coroutines whose wait of this kind is over: next frame, seconds and operations share one step.
        internal static void Run(Coroutine.Wait kind)
        {
            foreach (Coroutine co in s_Running.ToArray())
            {
                Coroutine.Wait group = co.m_Wait == Coroutine.Wait.Fixed || co.m_Wait == Coroutine.Wait.EndOfFrame
                    ? co.m_Wait
                    : Coroutine.Wait.NextFrame;
                if (co.m_Done || co.m_Wait == Coroutine.Wait.Other || group != kind)
                {
                    continue;
                }
                bool ready = co.m_Wait switch
                {
                    Coroutine.Wait.NextFrame => Time.frameCount > co.m_Frame,
                    Coroutine.Wait.Seconds => Time.frameCount > co.m_Frame && Time.timeAsDouble >= co.m_Until,
                    Coroutine.Wait.Operation => co.m_Operation.isDone,
                    _ => true,
                };
                if (ready)
                {
                    Step(co);
                }
            }
        }

        private static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                co.m_Wait = Coroutine.Wait.NextFrame;
                co.m_Frame = Time.frameCount;
                switch (top.Current)
                {
                    case WaitForSeconds w:
                        co.m_Wait = Coroutine.Wait.Seconds;
                        co.m_Until = Time.timeAsDouble + w.m_Seconds;
                        return;
                    case WaitForFixedUpdate _:
                        co.m_Wait = Coroutine.Wait.Fixed;
                        return;
                    case WaitForEndOfFrame _:
                        co.m_Wait = Coroutine.Wait.EndOfFrame;
                        return;
                    case Coroutine other when !other.m_Done:
                        co.m_Wait = Coroutine.Wait.Other;
                        other.m_Waiters.Add(co);
                        return;
                    case AsyncOperation op:
                        co.m_Wait = Coroutine.Wait.Operation;
                        co.m_Operation = op;
                        return;
                    case IEnumerator inner:
                        co.m_Stack.Push(inner);
                        continue;
                    default:
                        return;
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Running.Remove(co);
            foreach (Coroutine waiter in co.m_Waiters)
            {
                if (!waiter.m_Done)
                {
                    Step(waiter);
                }
            }
        }
    }
}
