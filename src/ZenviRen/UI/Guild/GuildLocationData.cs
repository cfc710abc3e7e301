/*
 * Pairs a location code with its display name.
 */
namespace ZenviRen.UI.Guild
{
    public class GuildLocationData
    {
        public string code;
        public string name;
    }
}
