// Stand-in for Unity's text layout (TextGenerator, TextGenerationSettings, UICharInfo, UILineInfo). No font
// file is read: glyphs have the stand-in's plain metrics (a full-width character is one font size wide,
// any other half of it; a line is the font size high times the line spacing), and lines wrap at spaces
// when the settings ask for it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct UICharInfo
    {
        public Vector2 cursorPos;
        public float charWidth;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
        public int height;
        public float topY;
        public float leading;
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public FontStyle fontStyle;
        public TextAnchor textAnchor;
        public bool alignByGeometry;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
        public bool updateBounds;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
        public bool generateOutOfBounds;
    }

    public sealed class TextGenerator
    {
        readonly List<UICharInfo> m_Characters = new List<UICharInfo>();
        readonly List<UILineInfo> m_Lines = new List<UILineInfo>();
        Vector2 m_Size;

        public TextGenerator() {}
        public TextGenerator(int initialCapacity) {}

        public IList<UICharInfo> characters { get { return m_Characters; } }
        public IList<UILineInfo> lines { get { return m_Lines; } }
        public int characterCount { get { return m_Characters.Count; } }
        public int characterCountVisible { get { return Math.Max(0, m_Characters.Count - 1); } }
        public int lineCount { get { return m_Lines.Count; } }

        public void Invalidate()
        {
            m_Characters.Clear();
            m_Lines.Clear();
            m_Size = Vector2.zero;
        }

        internal static float CharWidth(char c, int fontSize)
        {
            if (c == '\n' || c == '\u200B')
                return 0f;
            bool wide = c >= 0x1100 && (c <= 0x115F || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3) ||
                                         (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFF00 && c <= 0xFF60) || (c >= 0xFFE0 && c <= 0xFFE6));
            return wide ? fontSize : fontSize * 0.5f;
        }

        // Lays the text out; characters that fall below a truncating box are left out, as in the engine.
        public bool Populate(string str, TextGenerationSettings settings)
        {
            Invalidate();
            str = str ?? string.Empty;
            // Of the settings, only the font size, line spacing, both overflow modes and the
            // extents are read. Anchor, pivot, best fit, scale factor and rich text are ignored,
            // so every line starts at x 0 and any tags are laid out as plain characters; Unity
            // aligns the lines and hides the tags.
            int fontSize = settings.fontSize > 0 ? settings.fontSize : 14;
            float spacing = settings.lineSpacing != 0f ? settings.lineSpacing : 1f;
            int lineHeight = Mathf.CeilToInt(fontSize * 1.15f);
            float leading = fontSize * 0.15f * spacing;
            float lineStep = lineHeight * spacing;
            bool wrap = settings.horizontalOverflow == HorizontalWrapMode.Wrap && settings.generationExtents.x > 0f;
            bool truncate = settings.verticalOverflow == VerticalWrapMode.Truncate && settings.generationExtents.y > 0f;
            float maxWidth = settings.generationExtents.x;

            // Where each line starts: at a newline, or before the word that would pass the width.
            var starts = new List<int> { 0 };
            float x = 0f;
            int lastSpace = -1;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (c == '\n')
                {
                    starts.Add(i + 1);
                    x = 0f;
                    lastSpace = -1;
                    continue;
                }
                float w = CharWidth(c, fontSize);
                if (wrap && x + w > maxWidth && i > starts[starts.Count - 1])
                {
                    int breakAt = lastSpace >= starts[starts.Count - 1] ? lastSpace + 1 : i;
                    starts.Add(breakAt);
                    x = 0f;
                    for (int j = breakAt; j < i; j++)
                        x += CharWidth(str[j], fontSize);
                    lastSpace = -1;
                }
                if (c == ' ')
                    lastSpace = i;
                x += w;
            }

            float top = 0f;
            float width = 0f;
            for (int line = 0; line < starts.Count; line++)
            {
                if (truncate && line > 0 && -top + lineHeight > settings.generationExtents.y)
                    break;
                m_Lines.Add(new UILineInfo { startCharIdx = starts[line], height = lineHeight, topY = top, leading = leading });
                int end = line + 1 < starts.Count ? starts[line + 1] : str.Length;
                float cx = 0f;
                for (int i = starts[line]; i < end; i++)
                {
                    float w = CharWidth(str[i], fontSize);
                    m_Characters.Add(new UICharInfo { cursorPos = new Vector2(cx, top), charWidth = w });
                    cx += w;
                }
                width = Mathf.Max(width, cx);
                top -= lineStep;
            }
            // The engine ends the list with the cursor after the last character.
            m_Characters.Add(new UICharInfo { cursorPos = new Vector2(0f, top), charWidth = 0f });
            m_Size = new Vector2(width, m_Lines.Count > 0 ? lineHeight + (m_Lines.Count - 1) * lineStep : 0f);
            return true;
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            settings.horizontalOverflow = HorizontalWrapMode.Overflow;
            settings.verticalOverflow = VerticalWrapMode.Overflow;
            Populate(str, settings);
            return m_Size.x;
        }
    }
}
