/*
 * Adds the RankStandby state's one module, the rank standby scene module.
 */
using System.Collections.Generic;
using Melvezo;

public partial class MVStateModule
{
    static partial void CreateRankStandbyStateModules(List<IModule> modules)
    {
        modules.Add(new ZenviRen.UI.PVP.RankStandbySceneModule());
    }
}
