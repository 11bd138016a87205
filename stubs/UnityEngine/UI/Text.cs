// Stand-in for Unity's UI Text and the wrap-mode enums: keeps the text and font settings; preferred sizes are estimated
// from the visible characters, the font size and line spacing (wrapping at the rect's width when wrapping is on).
using System;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic, ILayoutElement
    {
        const float kCharWidth = 0.5f;      // average glyph advance, in units of the font size
        const float kLineHeight = 1.15f;    // line height, in units of the font size
        static readonly Regex s_RichTextTag = new Regex("</?(b|i|size(=[^>]*)?|color(=[^>]*)?|material(=[^>]*)?|quad[^>]*)>", RegexOptions.IgnoreCase);

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] bool m_RichText = true;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] bool m_AlignByGeometry;
        [SerializeField] bool m_BestFit;
        [SerializeField] int m_MinSize = 10;
        [SerializeField] int m_MaxSize = 40;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;

        protected Text() { }

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (value == null) value = string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public Font font
        {
            get { return m_Font; }
            set { if (m_Font != value) { m_Font = value; SetAllDirty(); } }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { if (m_FontSize != value) { m_FontSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
        }

        public FontStyle fontStyle
        {
            get { return m_FontStyle; }
            set { if (m_FontStyle != value) { m_FontStyle = value; SetVerticesDirty(); SetLayoutDirty(); } }
        }

        public float lineSpacing
        {
            get { return m_LineSpacing; }
            set { if (m_LineSpacing != value) { m_LineSpacing = value; SetVerticesDirty(); SetLayoutDirty(); } }
        }

        public bool supportRichText
        {
            get { return m_RichText; }
            set { if (m_RichText != value) { m_RichText = value; SetVerticesDirty(); SetLayoutDirty(); } }
        }

        public TextAnchor alignment
        {
            get { return m_Alignment; }
            set { if (m_Alignment != value) { m_Alignment = value; SetVerticesDirty(); SetLayoutDirty(); } }
        }

        public bool alignByGeometry
        {
            get { return m_AlignByGeometry; }
            set { if (m_AlignByGeometry != value) { m_AlignByGeometry = value; SetVerticesDirty(); } }
        }

        public bool resizeTextForBestFit
        {
            get { return m_BestFit; }
            set { if (m_BestFit != value) { m_BestFit = value; SetVerticesDirty(); SetLayoutDirty(); } }
        }

        public int resizeTextMinSize
        {
            get { return m_MinSize; }
            set { if (m_MinSize != value) { m_MinSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
        }

        public int resizeTextMaxSize
        {
            get { return m_MaxSize; }
            set { if (m_MaxSize != value) { m_MaxSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
        }

        public HorizontalWrapMode horizontalOverflow
        {
            get { return m_HorizontalOverflow; }
            set { if (m_HorizontalOverflow != value) { m_HorizontalOverflow = value; SetVerticesDirty(); SetLayoutDirty(); } }
        }

        public VerticalWrapMode verticalOverflow
        {
            get { return m_VerticalOverflow; }
            set { if (m_VerticalOverflow != value) { m_VerticalOverflow = value; SetVerticesDirty(); SetLayoutDirty(); } }
        }

        /// <summary>
        /// Unity returns the canvas scale factor only for dynamic fonts. For a non-dynamic font it
        /// uses the ratio of the font's own size to fontSize. This stub always returns the scale
        /// factor, or 1 without a canvas.
        /// </summary>
        public float pixelsPerUnit
        {
            get
            {
                Canvas c = canvas;
                return c != null ? c.scaleFactor : 1f;
            }
        }

        /// <summary>
        /// When the font has no material texture, Unity falls back to the Graphic's own material or
        /// default texture. This stub returns null instead.
        /// </summary>
        public override Texture mainTexture { get { return m_Font != null && m_Font.material != null ? m_Font.material.mainTexture : null; } }

        // ---- size estimate ----
        string VisibleText { get { return m_RichText ? s_RichTextTag.Replace(m_Text, "") : m_Text; } }

        float CharWidth { get { return m_FontSize * kCharWidth * (m_FontStyle == FontStyle.Bold || m_FontStyle == FontStyle.BoldAndItalic ? 1.1f : 1f); } }

        float LineHeight { get { return m_FontSize * kLineHeight * m_LineSpacing; } }

        string[] Lines { get { return VisibleText.Replace("\r\n", "\n").Split('\n'); } }

        public virtual float preferredWidth
        {
            get
            {
                if (m_Text.Length == 0) return 0f;
                int longest = 0;
                foreach (string line in Lines) longest = Math.Max(longest, line.Length);
                return longest * CharWidth;
            }
        }

        public virtual float preferredHeight
        {
            get
            {
                if (m_Text.Length == 0) return 0f;
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int lines = 0;
                foreach (string line in Lines)
                {
                    float w = line.Length * CharWidth;
                    lines += m_HorizontalOverflow == HorizontalWrapMode.Wrap && width > 0f && w > width ? (int)Math.Ceiling(w / width) : 1;
                }
                return lines * LineHeight;
            }
        }

        public virtual float minWidth { get { return 0f; } }
        public virtual float flexibleWidth { get { return -1f; } }
        public virtual float minHeight { get { return 0f; } }
        public virtual float flexibleHeight { get { return -1f; } }
        public virtual int layoutPriority { get { return 0; } }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }

        /// <summary>
        /// Unity's Text keeps the Object ToString, which gives the object's name and type, while
        /// this stub returns the text itself.
        /// </summary>
        public override string ToString() { return m_Text; }
    }
}
