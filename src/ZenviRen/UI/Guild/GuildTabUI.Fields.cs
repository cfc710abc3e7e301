using UnityEngine;

namespace ZenviRen.UI.Guild
{
public partial class GuildTabUI
{
    /// <summary>
    /// Blocks the screen's input until the first JoiningGuild tells which screen shows.
    /// </summary>
    [SerializeField] GameObject inputBlock;
}
}
