/*
 * Holds a guild's editable settings, keeping the notice raw and returning it censored for the
 * current target language on each read.
 */
using static ZenviRen.Data.DB;

namespace ZenviRen.UI.Guild
{
    public class GuildOptionData
    {
        public string EmblemName;
        string notice;
        public string Location;
        public LimitType LimitType;
        public OpenType OpenType;
        public int MinLimitLevel;
        public int MaxLimitLevel;

        public GuildOptionData() { }

        public GuildOptionData(GuildOptionData copy)
        {
            this.EmblemName = copy.EmblemName;
            // Reads through the getter, so the copy holds the censored notice rather than the raw
            // one.
            this.Notice = copy.Notice;
            this.Location = copy.Location;
            this.LimitType = copy.LimitType;
            this.OpenType = copy.OpenType;
            this.MinLimitLevel = copy.MinLimitLevel;
            this.MaxLimitLevel = copy.MaxLimitLevel;
        }


        public string Notice
        {
            get
            {
                return CensoredWordDataRepository.GetCensoredChat(LocalizationDataRepository.TargetLanguage, notice);
            }
            set
            {
                notice = value;
            }
        }
    }
}
