using System.Collections.Generic;
using Melvezo;

public partial class MVStateModule
{
    /// <summary>
    /// Without a message the event portal opens on the daily events.
    /// </summary>
    static partial void CreateEventModeStateModules(MessageBase msg, List<IModule> modules)
    {
        var toEventMode = msg as SwitchToEventMode;
        modules.Add(new ZenviRen.EventNewsModule());
        modules.Add(new ZenviRen.EventModeSceneModule(
            toEventMode == null ? null : toEventMode.StageGroupId,
            toEventMode == null || toEventMode.IsDailyEvent));
    }
}
