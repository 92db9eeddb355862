// Stand-in of UnityEngine.UI.Text: a UI label's text and font settings; its preferred size is estimated from the characters.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public class Text : MaskableGraphic
    {
        private static readonly Regex RichTag = new Regex(@"</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

        [SerializeField] protected string m_Text = "";
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] private VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
        public HorizontalWrapMode horizontalOverflow { get { return m_HorizontalOverflow; } set { m_HorizontalOverflow = value; } }
        public VerticalWrapMode verticalOverflow { get { return m_VerticalOverflow; } set { m_VerticalOverflow = value; } }

        /// <summary>
        /// Always null here; Unity's Text returns its font material's texture when a font is set.
        /// </summary>
        public override Texture mainTexture { get { return null; } }

        // The text as shown: rich-text tags removed when they are supported.
        private string Shown { get { return m_RichText ? RichTag.Replace(m_Text ?? "", "") : (m_Text ?? ""); } }

        // A CJK or other wide character takes the full font size, a Latin one about half of it.
        private float CharWidth(char c) {
            if (c == '\t') return m_FontSize * 2f;
            if (c < 0x0020) return 0f;
            if (c >= 0x1100 && (c <= 0x115F || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3)
                || (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFE30 && c <= 0xFE4F) || (c >= 0xFF00 && c <= 0xFF60) || (c >= 0xFFE0 && c <= 0xFFE6)))
                return m_FontSize;
            if (c == ' ' || c == 'i' || c == 'l' || c == 'j' || c == '.' || c == ',' || c == '\'' || c == '!' || c == '|' || c == ':' || c == ';')
                return m_FontSize * 0.28f;
            if (char.IsUpper(c) || c == 'm' || c == 'w' || c == 'M' || c == 'W') return m_FontSize * 0.66f;
            return m_FontSize * 0.52f;
        }

        private float LineWidth(string line) {
            float w = 0f;
            foreach (char c in line) w += CharWidth(c);
            return w;
        }

        // The lines the text breaks into: at new lines, and (when wrapping) where a line passes the given width.
        private List<string> Lines(float wrapWidth) {
            List<string> lines = new List<string>();
            foreach (string raw in Shown.Replace("\r\n", "\n").Split('\n')) {
                // Unity measures glyphs from the font and prefers breaking between words; here a
                // line breaks at the first character that passes the width, even inside a word.
                if (wrapWidth <= 0f || m_HorizontalOverflow == HorizontalWrapMode.Overflow) { lines.Add(raw); continue; }
                string current = "";
                float width = 0f;
                foreach (char c in raw) {
                    float cw = CharWidth(c);
                    if (width + cw > wrapWidth && current.Length > 0) {
                        lines.Add(current);
                        current = "";
                        width = 0f;
                        if (c == ' ') continue;
                    }
                    current += c;
                    width += cw;
                }
                lines.Add(current);
            }
            return lines;
        }

        public virtual float preferredWidth {
            get {
                float max = 0f;
                foreach (string line in Lines(0f)) max = Mathf.Max(max, LineWidth(line));
                return max;
            }
        }

        // Lines at the current rectangle width, each fontSize * 1.15 * lineSpacing high.
        public virtual float preferredHeight {
            get {
                RectTransform rt = rectTransform;
                float width = rt != null ? rt.rect.width : 0f;
                if (Shown.Length == 0) return 0f;
                int count = Lines(width).Count;
                // Unity takes line height from the font; here it is fixed, so 3 lines at fontSize
                // 14 and lineSpacing 1 give 3 × 14 × 1.15 = 48.3.
                return count * m_FontSize * 1.15f * m_LineSpacing;
            }
        }

        public float flexibleWidth { get { return -1f; } }
        public float flexibleHeight { get { return -1f; } }
        public float minWidth { get { return 0f; } }
        public float minHeight { get { return 0f; } }
    }
}
