/*
 * Fills the special mission state's module list in a fixed order: collections, the scene, then
 * instant completion.
 */
using System.Collections.Generic;
using Melvezo;

public partial class MVStateModule
{
    /// <summary>
    /// The chapters' collections answer the screen's reward marks.
    /// </summary>
    static partial void CreateSpecialMissionStateModules(MessageBase msg, List<IModule> modules)
    {
        // Any other message, or none, gives the scene no stage and no popup.
        var toSpecialMission = msg as SwitchToSpecialMission;
        modules.Add(new ZenviRen.CollectionModule());
        modules.Add(new ZenviRen.UI.SpecialMission.SpecialMissionSceneModule(
            toSpecialMission == null ? null : toSpecialMission.StageId,
            toSpecialMission != null && toSpecialMission.isOpenPopup));
        modules.Add(new ZenviRen.UI.SpecialMission.InstantCompleteModule());
    }
}
