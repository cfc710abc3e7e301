/*
 * Supplies the laboratory state's single module, the laboratory scene module.
 */
using System.Collections.Generic;
using Melvezo;

public partial class MVStateModule
{
    static partial void CreateLaboratoryStateModules(List<IModule> modules)
    {
        modules.Add(new ZenviRen.LaboratorySceneModule());
    }
}
