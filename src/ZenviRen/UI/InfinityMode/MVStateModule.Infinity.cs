/*
 * Adds the Infinity state's one module, the infinity mode scene module.
 */
using System.Collections.Generic;
using Melvezo;

public partial class MVStateModule
{
    static partial void CreateInfinityStateModules(List<IModule> modules)
    {
        modules.Add(new ZenviRen.UI.InfinityMode.InfinityModeSceneModule());
    }
}
