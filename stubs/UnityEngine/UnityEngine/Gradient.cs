// Stand-in for UnityEngine.Gradient: colour and alpha keys blended linearly over 0..1.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    // A new gradient is opaque white throughout.
    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// These are plain fields, so writing into the arrays changes the gradient itself, while in
        /// Unity colorKeys and alphaKeys are properties whose getter hands back a copy, so edits
        /// there must go back through the setter or SetKeys.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Blend(colorKeys, k => k.time, k => k.color, time, Color.white);
            c.a = Blend(alphaKeys, k => k.time, k => new Color(k.alpha, 0f, 0f), time, Color.white).r;
            return c;
        }

        private static Color Blend<T>(T[] keys, Func<T, float> timeOf, Func<T, Color> valueOf, float time, Color fallback)
        {
            if (keys == null || keys.Length == 0) return fallback;
            T[] sorted = (T[])keys.Clone();
            Array.Sort(sorted, (p, q) => timeOf(p).CompareTo(timeOf(q)));
            if (time <= timeOf(sorted[0])) return valueOf(sorted[0]);
            for (int i = 1; i < sorted.Length; i++)
            {
                float t0 = timeOf(sorted[i - 1]);
                float t1 = timeOf(sorted[i]);
                if (time <= t1)
                {
                    return Color.Lerp(valueOf(sorted[i - 1]), valueOf(sorted[i]), t1 > t0 ? (time - t0) / (t1 - t0) : 1f);
                }
            }
            return valueOf(sorted[sorted.Length - 1]);
        }
    }
}
