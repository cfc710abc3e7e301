using Melvezo;

namespace ZenviRen.DebugMenu
{
    /// <summary>
    /// The developers' aids of a running game; the debug menu turns them off while one of its
    /// panels is open and on again when it closes.
    /// </summary>
    public class GameDevAssistsModule : Module
    {
        public bool IsEnabled { get; set; } = true;
    }
}
