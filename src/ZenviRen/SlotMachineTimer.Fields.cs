using Melvezo;
using ZenviRen.DuelScene;

namespace ZenviRen
{
    partial class SlotMachineTimer
    {
        /// <summary>
        /// The local player's turn marker, which shows the slot machine's countdown.
        /// </summary>
        [SceneObject("Front Layers/Front UI Layer/TurnMarker/MyTurnMarker")]
        TurnMarker myTurnMarker;
    }
}
