// Stand-in for Unity's UnityEngine.GUIContent: the text, image and tooltip of an (editor) GUI label.
namespace UnityEngine
{
    public class GUIContent
    {
        public GUIContent() : this(string.Empty) {}
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }

        public string text { get; set; }
        public Texture image { get; set; }
        public string tooltip { get; set; }

        public static GUIContent none { get { return new GUIContent(string.Empty); } }
    }
}
