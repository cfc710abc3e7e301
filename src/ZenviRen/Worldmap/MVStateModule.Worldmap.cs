using System;
using System.Collections.Generic;
using Melvezo;

public partial class MVStateModule
{
    /// <summary>
    /// The world map opens at the stage asked for (else the player's next), and may start a stage
    /// at once.
    /// </summary>
    static partial void CreateWorldmapStateModules(MessageBase msg, List<IModule> modules, ref Action onEntered)
    {
        var worldmap = new ZenviRen.Worldmap.WorldmapMainModule();
        modules.Add(worldmap);
        var toWorldmap = msg as SwitchToWorldmap;
        onEntered = () =>
        {
            ZenviRen.Data.DB.CampaignStageDataManager.LoadProgress();
            worldmap.Initialize(toWorldmap == null ? null : toWorldmap.InitialStageID);
            if (toWorldmap != null && toWorldmap.AutoStartStageID.HasValue)
                worldmap.StartStage(toWorldmap.AutoStartStageID.Value);
        };
    }
}
