/*
 * Six platform kinds: Windows, OSX, Android, IOS, WebGL and Etc.
 */
namespace Melvezo
{
    public enum PlatformKind
    {
        Windows,
        OSX,
        Android,
        IOS,
        WebGL,
        Etc,
    }
}
