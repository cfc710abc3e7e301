using System.Collections.Generic;
using Melvezo;

/// <summary>
/// The result screen after a duel, with the rewards it plays.
/// </summary>
public partial class MVStateModule
{
    static partial void CreateDuelResultStateModules(MessageBase msg, List<IModule> modules)
    {
        modules.Add(new ZenviRen.UI.PlayRewardModule());
        modules.Add(new ZenviRen.UI.DeulResult.DuelResultSceneModule((SwitchToDuelResult)msg));
    }
}
