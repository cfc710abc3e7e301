// Stand-in for Unity's UnityEngine.UI.Text: a graphic that keeps its string, font and layout settings; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] Font m_Font;
        [SerializeField] string m_Text = string.Empty;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] bool m_SupportRichText = true;
        [SerializeField] bool m_ResizeTextForBestFit;
        [SerializeField] int m_ResizeTextMinSize = 10;
        [SerializeField] int m_ResizeTextMaxSize = 40;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;

        // The settings the engine lays this text out with, in a box of the given size.
        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            // scaleFactor is fixed at 1 here. Unity uses the text's pixelsPerUnit, which follows
            // its canvas's scale factor.
            return new TextGenerationSettings
            {
                font = m_Font,
                color = color,
                fontSize = m_FontSize,
                lineSpacing = m_LineSpacing,
                richText = m_SupportRichText,
                scaleFactor = 1f,
                fontStyle = m_FontStyle,
                textAnchor = m_Alignment,
                resizeTextForBestFit = m_ResizeTextForBestFit,
                resizeTextMinSize = m_ResizeTextMinSize,
                resizeTextMaxSize = m_ResizeTextMaxSize,
                updateBounds = false,
                verticalOverflow = m_VerticalOverflow,
                horizontalOverflow = m_HorizontalOverflow,
                generationExtents = extents,
                pivot = rectTransform != null ? rectTransform.pivot : new Vector2(0.5f, 0.5f),
                generateOutOfBounds = false,
            };
        }

        public virtual float preferredWidth
        {
            get { return new TextGenerator().GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)); }
        }

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (m_Text == v)
                    return;
                m_Text = v;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public Font font { get { return m_Font; } set { m_Font = value; SetAllDirty(); } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; SetAllDirty(); } }
        public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; SetAllDirty(); } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; SetVerticesDirty(); } }
        public bool supportRichText { get { return m_SupportRichText; } set { m_SupportRichText = value; SetVerticesDirty(); } }
        public bool resizeTextForBestFit { get { return m_ResizeTextForBestFit; } set { m_ResizeTextForBestFit = value; SetAllDirty(); } }
        /// <summary>
        /// Setting either best-fit size bound marks nothing dirty here. Unity's Text redraws and
        /// re-lays itself out when these change.
        /// </summary>
        public int resizeTextMinSize { get { return m_ResizeTextMinSize; } set { m_ResizeTextMinSize = value; } }
        public int resizeTextMaxSize { get { return m_ResizeTextMaxSize; } set { m_ResizeTextMaxSize = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; SetAllDirty(); } }
        public HorizontalWrapMode horizontalOverflow { get { return m_HorizontalOverflow; } set { m_HorizontalOverflow = value; SetAllDirty(); } }
        public VerticalWrapMode verticalOverflow { get { return m_VerticalOverflow; } set { m_VerticalOverflow = value; SetAllDirty(); } }
    }
}
