using UnityEngine.UI;

namespace ZenviRen.DebugMenu
{
    public partial class ChangeAIMode
    {
        Dropdown dropdownMenu;
        /// <summary>
        /// The side whose AI the menu changes.
        /// </summary>
        EvtaRel.PlayerNo targetPlayerNo;
    }
}
