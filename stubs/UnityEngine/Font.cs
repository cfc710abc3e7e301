// Stand-in for Unity's UnityEngine.Font and the text enums: a font is a named state holder; no glyphs are read.
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3,
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8,
    }

    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1,
    }

    public enum VerticalWrapMode
    {
        Truncate = 0,
        Overflow = 1,
    }

    public sealed class Font : Object
    {
        public Font() {}

        public Font(string name) { this.name = name; }

        // The stand-in's system has one font, its built-in one.
        public static string[] GetOSInstalledFontNames() { return new[] { "Arial" }; }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font(fontname); }

        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size)
        {
            return new Font(fontnames != null && fontnames.Length > 0 ? fontnames[0] : "Arial");
        }
    }
}
