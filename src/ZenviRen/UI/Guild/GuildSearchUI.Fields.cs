using UnityEngine;

namespace ZenviRen.UI.Guild
{
public partial class GuildSearchUI
{
    /// <summary>
    /// Shown when a search found no guild; the guide shown to players outside a guild.
    /// </summary>
    [SerializeField] GameObject emptySearch;
    [SerializeField] GameObject commentGruop;
}
}
