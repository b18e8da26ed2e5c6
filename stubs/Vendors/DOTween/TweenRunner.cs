// Stand-in for DOTween's hidden update component: steps every live tween once a frame with Time.deltaTime.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal sealed class TweenRunner : MonoBehaviour
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static TweenRunner s_Runner;

        // A new tween starts on the next frame; the runner object is made again if a scene reset destroyed it.
        internal static T Add<T>(T tween) where T : Tween
        {
            if (s_Runner == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<TweenRunner>();
            }
            s_Tweens.Add(tween);
            return tween;
        }

        // Kills the tweens of a target; with complete, each first jumps to its end value.
        internal static int Kill(object target, bool complete)
        {
            int killed = 0;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.active && Equals(t.target, target))
                {
                    if (complete)
                    {
                        t.Step(float.MaxValue);
                    }
                    t.active = false;
                    killed++;
                }
            }
            s_Tweens.RemoveAll(t => !t.active);
            return killed;
        }

        private void Update()
        {
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.active)
                {
                    t.Step(Time.deltaTime);
                }
            }
            s_Tweens.RemoveAll(t => !t.active);
        }
    }
}
