// Stand-in for UnityEngine.ColorUtility: colours as HTML hex strings.
namespace UnityEngine
{
    public static class ColorUtility
    {
        // "RRGGBB" in upper-case hex, channels rounded to bytes.
        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
        }

        public static string ToHtmlStringRGBA(Color color)
        {
            Color32 c = color;
            return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2");
        }
    }
}
