// Stand-in for DG.Tweening.Tween/Tweener: a value eased from its start to an end over a duration as frames run.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Unlike DOTween's Tween, this stub has no loops, delays or callbacks, so a tween runs once
    /// from start to end.
    /// </summary>
    public abstract class Tween
    {
        public object target;
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool started;
        internal bool active = true;

        // Captures the start value on the first update, as DOTween does; returns false once finished.
        internal bool Step(float deltaTime)
        {
            if (target is UnityEngine.Object o && o == null)
            {
                active = false;
                return false;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            elapsed = Math.Min(duration, elapsed + deltaTime);
            Apply(duration > 0f ? EaseFunctions.Evaluate(ease, elapsed / duration) : 1f);
            if (elapsed >= duration)
            {
                active = false;
            }
            return active;
        }

        internal abstract void Begin();

        internal abstract void Apply(float easedTime);
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class Tweener<T> : Tweener
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;
        private readonly Func<T, T, float, T> _lerp;
        private readonly T _end;
        private T _start;

        internal Tweener(object target, Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp, T end, float duration)
        {
            this.target = target;
            _getter = getter;
            _setter = setter;
            _lerp = lerp;
            _end = end;
            this.duration = duration;
        }

        internal override void Begin() => _start = _getter();

        internal override void Apply(float easedTime) => _setter(_lerp(_start, _end, easedTime));
    }
}
