/*
 * Represents a guild level-up system line whose text is built on each read from a localized
 * template filled with GuildLevel; text assigned to it is discarded.
 */
using static ZenviRen.Data.DB;
using Melvezo;

namespace ZenviRen.UI.Guild
{
    public class ChatData_GuildLevelUp : IChatData, IScrollItemData
    {
        public int GuildLevel;
        public ChatData_GuildLevelUp() { }
        public ChatType ChatType { get; set; }
        public string ChatText
        {
            get
            {
                return string.Format(LocalizationDataRepository.TranslateText("Text/Guild/System/GuildLevelUp"), GuildLevel);
            }

            set { }
        }
        public long ChatIndex { get; set; }
    }
}
