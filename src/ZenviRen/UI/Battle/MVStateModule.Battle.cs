/*
 * Adds the battle menu's module to the battle state's modules.
 */
using System.Collections.Generic;
using Melvezo;

public partial class MVStateModule
{
    static partial void CreateBattleStateModules(List<IModule> modules)
    {
        modules.Add(new ZenviRen.UI.Battle.BattleModule());
    }
}
