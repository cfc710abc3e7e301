using System.Collections.Generic;
using Melvezo;

/// <summary>
/// The result screen after a lab arena duel, with the rewards it plays.
/// </summary>
public partial class MVStateModule
{
    static partial void CreateLabArenaResultStateModules(MessageBase msg, List<IModule> modules)
    {
        var result = (SwitchToLabArenaResult)msg;
        modules.Add(new ZenviRen.UI.PlayRewardModule());
        modules.Add(new ZenviRen.UI.Lab.LabArenaResultSceneModule(result.IsWin, result.MyPlayerNo, result.DsParam, result.Rewards, result.PvpData));
    }
}
