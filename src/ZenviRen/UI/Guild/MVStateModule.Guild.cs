/*
 * Adds the guild screen's module to the state's module list.
 */
using System.Collections.Generic;
using Melvezo;

public partial class MVStateModule
{
    static partial void CreateGuildStateModules(List<IModule> modules)
    {
        modules.Add(new ZenviRen.UI.Guild.GuildModule());
    }
}
