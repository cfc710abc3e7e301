// Stand-in for Unity's UnityEngine.Screen: a window whose size the game sets; nothing is drawn.
namespace UnityEngine
{
    public sealed class Screen
    {
        // The display the stand-in reports at start: 1920x1080.
        const int DisplayWidth = 1920;
        const int DisplayHeight = 1080;

        static int s_Width = DisplayWidth;
        static int s_Height = DisplayHeight;

        internal static void Reset()
        {
            s_Width = DisplayWidth;
            s_Height = DisplayHeight;
        }

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
        }
    }
}
