/*
 * Supplies the decompose state's single module, the decompose scene module.
 */
using System.Collections.Generic;
using Melvezo;

public partial class MVStateModule
{
    static partial void CreateDecomposeStateModules(List<IModule> modules)
    {
        modules.Add(new ZenviRen.DecomposeSceneModule());
    }
}
