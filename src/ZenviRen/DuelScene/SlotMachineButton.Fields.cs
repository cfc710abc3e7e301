/*
 * Holds the UI Button that the slot machine button refers to.
 */
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    public partial class SlotMachineButton
    {
        Button button;
    }
}
