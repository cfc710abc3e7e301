/*
 * Adds the collection module as the card book state's only module.
 */
using System.Collections.Generic;
using Melvezo;

public partial class MVStateModule
{
    static partial void CreateCardBookStateModules(List<IModule> modules)
    {
        modules.Add(new ZenviRen.CollectionModule());
    }
}
