/*
 * Holds a guild's ID and name; the copy constructor duplicates both fields into a new instance.
 */
using static ZenviRen.Data.DB;
using SilvervineServerEngine;

namespace ZenviRen.UI.Guild
{
    public class GuildBasicData
    {
        public string ID;
        public string GuildName;

        public GuildBasicData()
        {

        }

        public GuildBasicData(GuildBasicData copy)
        {
            this.ID = copy.ID;
            this.GuildName = copy.GuildName;
        }
    }
}
