using System.Collections.Generic;
using UnityEngine.UI;

namespace ZenviRen.DebugMenu
{
    public partial class ChangeFieldState
    {
        /// <summary>
        /// By slot: the dropdown of its cube count and the toggle of its lock, with the values
        /// last read from the duel.
        /// </summary>
        List<Dropdown> dropdowns;
        List<int> originCounts;
        List<Toggle> toggles;
        List<bool> originLockStates;
    }
}
