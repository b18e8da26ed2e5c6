// Stand-in for DG.Tweening.Ease: the easing curves (Linear, Sine, the power curves and Back) mapping 0..1 time to progress.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// DOTween's Expo, Circ, Elastic, Bounce and Flash eases are missing from this stub, though
    /// InBack keeps DOTween's value of 26.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InBack = 26,
        OutBack,
        InOutBack
    }

    internal static class EaseFunctions
    {
        private const float Overshoot = 1.70158f;

        // Unset and values without a curve here ease as OutQuad, DOTween's default.
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.InBack: return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack: return 1f - Evaluate(Ease.InBack, 1f - t);
                // Unlike DOTween, this InOutBack does not scale the overshoot by 1.525.
                case Ease.InOutBack: return t < 0.5f ? Evaluate(Ease.InBack, 2f * t) / 2f : 0.5f + Evaluate(Ease.OutBack, 2f * t - 1f) / 2f;
            }
            int n = ease >= Ease.InQuad && ease <= Ease.InOutQuint ? 2 + (ease - Ease.InQuad) / 3 : 2;
            int kind = ease >= Ease.InQuad && ease <= Ease.InOutQuint ? (ease - Ease.InQuad) % 3 : 1;
            switch (kind)
            {
                case 0: return (float)Math.Pow(t, n);
                case 1: return 1f - (float)Math.Pow(1f - t, n);
                default: return t < 0.5f ? (float)Math.Pow(2f * t, n) / 2f : 1f - (float)Math.Pow(2f - 2f * t, n) / 2f;
            }
        }
    }
}
