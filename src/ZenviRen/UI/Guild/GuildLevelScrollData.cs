/*
 * Pairs one guild level's data with whether it is the viewer's current level.
 */
using ZenviRen.Data;
using UnityEngine;

namespace ZenviRen.UI.Guild
{
    public class GuildLevelScrollData : IScrollItemData
    {
        public GuildLevelData GuildLevelData;
        public bool IsMyGuild;
    }
}
