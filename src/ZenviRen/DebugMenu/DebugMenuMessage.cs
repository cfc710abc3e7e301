using EvtaRel;
using Melvezo;

namespace ZenviRen.DebugMenu
{
    /// <summary>
    /// The in-duel debug menu's message; its filter names the act (OpenDebugMenu, CloseMenu,
    /// RegisterButton, SetCharacterName). SetCharacterName carries the side and the card chosen.
    /// </summary>
    public class DebugMenuMessage : MessageBase
    {
        public PlayerNo Player;
        public string InputName;
    }
}
