// Stand-in for TextMesh Pro's TMP_TextInfo, TMP_LinkInfo and TMP_TextUtilities: the parsed characters and <link> tags of a text, and a link finder over the estimated layout.
using UnityEngine;

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;
        public int linkCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];

        // Each character's box in the text's local space (estimated layout).
        internal Rect[] characterRects = new Rect[0];

        internal void AddLink(TMP_LinkInfo link)
        {
            if (linkCount == linkInfo.Length)
            {
                System.Array.Resize(ref linkInfo, linkCount + 4);
            }
            linkInfo[linkCount++] = link;
        }
    }

    public struct TMP_LinkInfo
    {
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        private readonly string m_Id;
        private readonly string m_Text;

        internal TMP_LinkInfo(string id, string text, int firstCharacter)
        {
            m_Id = id;
            m_Text = text;
            linkTextfirstCharacterIndex = firstCharacter;
            linkTextLength = text.Length;
        }

        public string GetLinkID() => m_Id ?? string.Empty;

        public string GetLinkText() => m_Text ?? string.Empty;
    }

    public static class TMP_TextUtilities
    {
        // Index into textInfo.linkInfo of the link under a screen position, or -1. The camera is null for overlay canvases.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            Transform t = text.transform;
            Vector3 world = position;
            if (camera != null)
            {
                var ray = camera.ScreenPointToRay(position);
                float facing = Vector3.Dot(t.forward, ray.direction);
                if (Mathf.Abs(facing) < 1e-6f)
                {
                    return -1;
                }
                world = ray.origin + ray.direction * (Vector3.Dot(t.position - ray.origin, t.forward) / facing);
            }
            Vector3 local = t.InverseTransformPoint(world);
            TMP_TextInfo info = text.textInfo;
            for (int i = 0; i < info.linkCount; i++)
            {
                TMP_LinkInfo link = info.linkInfo[i];
                for (int c = link.linkTextfirstCharacterIndex; c < link.linkTextfirstCharacterIndex + link.linkTextLength; c++)
                {
                    if (info.characterRects[c].Contains(local))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
    }
}
