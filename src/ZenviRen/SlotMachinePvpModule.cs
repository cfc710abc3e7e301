using System;
using EvtaRel.Duel.Action;
using ZenviRen.Protocol;

namespace ZenviRen
{
    /// <summary>
    /// The slot-machine duel against another player. The room made the duel (a SlotMachineDuel)
    /// and settles the result itself, so nothing more is sent at the end.
    /// </summary>
    class SlotMachinePvpModule : PvpModule
    {
        /// <summary>
        /// The hands start empty: the machines deal the cards, from the start action on.
        /// </summary>
        public override void StartDuel()
        {
            AddDuelAction(new SlotMachineStartDuel(Duel.MyPlayerNo));
        }

        public override void Finish(PVPResult result, Action success, Action failed)
        {
            success();
        }
    }
}
