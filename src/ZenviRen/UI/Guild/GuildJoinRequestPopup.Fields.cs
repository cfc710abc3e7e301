using UnityEngine;

namespace ZenviRen.UI.Guild
{
public partial class GuildJoinRequestPopup
{
    /// <summary>
    /// Shown while no join request waits.
    /// </summary>
    [SerializeField] GameObject noList;
}
}
