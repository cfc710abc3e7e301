using System.Collections.Generic;
using EvtaRel.Duel;
using Melvezo;

public partial class MVStateModule
{
    /// <summary>
    /// The line of the duel type's mode: it waits while the matching screen shows, and a cancel
    /// goes back to the mode's own state.
    /// </summary>
    static partial void CreateMatchingStateModules(MessageBase msg, List<IModule> modules)
    {
        var toMatching = msg as SwitchToMatching;
        switch (toMatching == null ? DuelType.RandomPVP : toMatching.DuelType)
        {
            case DuelType.RankingPVP:
                modules.Add(new ZenviRen.RankPVPQueueModule());
                break;
            case DuelType.LabArena:
                modules.Add(new ZenviRen.LabArenaPVPQueueModule());
                break;
            default:
                modules.Add(new ZenviRen.RandomPVPQueueModule());
                break;
        }
    }
}
