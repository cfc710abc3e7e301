using System.Collections.Generic;
using Melvezo;

/// <summary>
/// The result screen after a ranked duel, with the rewards it plays.
/// </summary>
public partial class MVStateModule
{
    static partial void CreateRankResultStateModules(MessageBase msg, List<IModule> modules)
    {
        var result = (SwitchToRankResult)msg;
        modules.Add(new ZenviRen.UI.PlayRewardModule());
        modules.Add(new ZenviRen.UI.Rank.RankResultSceneModule(result.IsWin, result.LastWin, result.MyPlayerNo, result.DsParam,
            result.ElapsedTime, result.Rewards, result.PvpData));
    }
}
