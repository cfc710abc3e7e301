/*
 * Adds the Operation state's one module, the trial screen's scene module.
 */
using System.Collections.Generic;
using Melvezo;

public partial class MVStateModule
{
    static partial void CreateOperationStateModules(List<IModule> modules)
    {
        modules.Add(new ZenviRen.UI.Operation.OperationSceneModule());
    }
}
