// Stand-in for TextMesh Pro's TMP_Text and TextMeshProUGUI: text, font and layout state; rich-text tags stay in the text, and the layout is estimated (no glyphs).
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, TopFlush = 272,
        Left = 513, Center = 514, Right = 516, Justified = 520, Flush = 528,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032, BottomFlush = 1040,
    }

    public enum TextOverflowModes
    {
        Overflow = 0,
        Ellipsis = 1,
        Truncate = 3,
    }

    // Estimated layout: each visible character (tags skipped, a <sprite> counts as one) is fontSize x 0.5 wide and a line is
    // fontSize high (plus characterSpacing and lineSpacing in hundredths of an em); lines wrap by character at the rect's width.
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_text = string.Empty;

        [SerializeField]
        protected bool m_enableAutoSizing;

        [SerializeField]
        private TMP_FontAsset m_fontAsset;

        [SerializeField]
        private Material m_sharedMaterial;

        private readonly TMP_TextInfo m_textInfo = new TMP_TextInfo();

        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? string.Empty;
        }

        public void SetText(StringBuilder sourceText)
        {
            m_text = sourceText == null ? string.Empty : sourceText.ToString();
        }

        public TMP_FontAsset font
        {
            get => m_fontAsset;
            set
            {
                m_fontAsset = value;
                if (value != null)
                {
                    m_sharedMaterial = value.material;
                }
            }
        }

        public Material fontSharedMaterial
        {
            get => m_sharedMaterial;
            set => m_sharedMaterial = value;
        }

        public float fontSize { get; set; } = 36f;

        public float fontSizeMin { get; set; } = 18f;

        public float fontSizeMax { get; set; } = 72f;

        public float characterSpacing { get; set; }

        public float lineSpacing { get; set; }

        public bool enableWordWrapping { get; set; } = true;

        /// <summary>
        /// Stored but never applied: the estimated layout neither truncates nor adds an ellipsis,
        /// and maxVisibleCharacters hides nothing, unlike TextMesh Pro.
        /// </summary>
        public TextOverflowModes overflowMode { get; set; }

        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

        public int maxVisibleCharacters { get; set; } = 99999;

        public TMP_TextInfo textInfo
        {
            get
            {
                // Unlike TextMesh Pro, whose textInfo returns the last generated layout, this stub
                // lays the text out again on every read.
                ForceMeshUpdate();
                return m_textInfo;
            }
        }

        // The box around the laid-out characters, in the text's local space.
        public Bounds textBounds
        {
            get
            {
                ForceMeshUpdate();
                if (m_textInfo.characterCount == 0)
                {
                    return default;
                }
                Rect first = m_textInfo.characterRects[0];
                float xMin = first.xMin, yMin = first.yMin, xMax = first.xMax, yMax = first.yMax;
                for (int i = 1; i < m_textInfo.characterCount; i++)
                {
                    Rect r = m_textInfo.characterRects[i];
                    xMin = Mathf.Min(xMin, r.xMin);
                    yMin = Mathf.Min(yMin, r.yMin);
                    xMax = Mathf.Max(xMax, r.xMax);
                    yMax = Mathf.Max(yMax, r.yMax);
                }
                return new Bounds(new Vector3((xMin + xMax) / 2f, (yMin + yMax) / 2f), new Vector3(xMax - xMin, yMax - yMin));
            }
        }

        // Re-parses the text and lays it out again into textInfo.
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            // Both arguments are ignored: the stub always reparses and lays out, even on an
            // inactive object, whereas TextMesh Pro skips an inactive object unless
            // ignoreActiveState is true.
            var chars = new List<char>();
            m_textInfo.linkCount = 0;
            string s = m_text ?? string.Empty;
            int linkStart = -1;
            string linkId = null;
            for (int i = 0; i < s.Length; i++)
            {
                int end = s[i] == '<' ? s.IndexOf('>', i + 1) : -1;
                if (end < 0)
                {
                    chars.Add(s[i]);
                    continue;
                }
                // Every span from < to the next > is dropped, even a tag TextMesh Pro does not
                // know and would show as plain text; only link, sprite and br have any effect
                // here.
                string tag = s.Substring(i + 1, end - i - 1);
                i = end;
                if (tag.StartsWith("link=") || tag == "link")
                {
                    linkId = tag.Length > 5 ? tag.Substring(5).Trim('"', '\'') : string.Empty;
                    linkStart = chars.Count;
                }
                else if (tag == "/link" && linkStart >= 0)
                {
                    string linkText = new string(chars.ToArray(), linkStart, chars.Count - linkStart);
                    m_textInfo.AddLink(new TMP_LinkInfo(linkId, linkText, linkStart));
                    linkStart = -1;
                }
                else if (tag.StartsWith("sprite"))
                {
                    chars.Add('\uFFFC');
                }
                else if (tag == "br")
                {
                    chars.Add('\n');
                }
            }
            Layout(chars);
        }

        private void Layout(List<char> chars)
        {
            RectTransform rt = transform as RectTransform;
            Rect area = rt != null ? rt.rect : new Rect(0f, 0f, 0f, 0f);
            float w = fontSize * 0.5f + characterSpacing * 0.01f * fontSize;
            float h = fontSize + lineSpacing * 0.01f * fontSize;
            bool wrap = enableWordWrapping && area.width > 0f;

            var column = new int[chars.Count];
            var line = new int[chars.Count];
            var lineLength = new List<int> { 0 };
            for (int i = 0; i < chars.Count; i++)
            {
                int current = lineLength.Count - 1;
                if (chars[i] != '\n' && wrap && lineLength[current] > 0 && (lineLength[current] + 1) * w > area.width)
                {
                    lineLength.Add(0);
                    current++;
                }
                column[i] = lineLength[current];
                line[i] = current;
                if (chars[i] == '\n')
                {
                    lineLength.Add(0);
                }
                else
                {
                    lineLength[current]++;
                }
            }

            int align = (int)alignment;
            float hk = (align & 2) != 0 ? 0.5f : (align & 4) != 0 ? 1f : 0f;
            float vk = (align & 512) != 0 ? 0.5f : (align & 1024) != 0 ? 1f : 0f;
            float top = area.yMax - (area.height - lineLength.Count * h) * vk;
            var rects = new Rect[chars.Count];
            for (int i = 0; i < chars.Count; i++)
            {
                float left = area.xMin + (area.width - lineLength[line[i]] * w) * hk;
                rects[i] = new Rect(left + column[i] * w, top - (line[i] + 1) * h, chars[i] == '\n' ? 0f : w, h);
            }
            m_textInfo.characterCount = chars.Count;
            m_textInfo.lineCount = lineLength.Count;
            m_textInfo.characterRects = rects;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
