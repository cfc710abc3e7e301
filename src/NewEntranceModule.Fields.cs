using UnityEngine;
using ZenviRen.Presentation;

public partial class NewEntranceModule
{
    /// <summary>
    /// The entrance made from its prefab, and the parts of it and of the duel scene it plays.
    /// </summary>
    private GameObject root;
    private PlayableDirectorHelper directorHelper;
    private GameObject entranceCamera;
    private GameObject duelSceneCamera;

    private GameObject myPlayerHUD;
    private GameObject oppPlayerHUD;

    private ZenviRen.PVPEntranceScene.LeaderContainer myLeaderContainer;
    private ZenviRen.PVPEntranceScene.LeaderContainer oppLeaderContainer;

    private GameObject slotLayer;
    private PlayableDirectorHelper slotEffectDirectorHelper;
}
