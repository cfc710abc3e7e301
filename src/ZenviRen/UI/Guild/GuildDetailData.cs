/*
 * Aggregates a guild's basic info, options, level, experience, member counts and member list, with
 * a copy constructor that duplicates the nested objects instead of sharing them.
 */
using static ZenviRen.Data.DB;
using SilvervineServerEngine;
using System.Collections.Generic;

namespace ZenviRen.UI.Guild
{
    public class GuildDetailData
    {
        public GuildBasicData BasicData;
        public GuildOptionData OptionData;
        public string GuildMasterName;

        public int GuildLevel;
        public int GuildExp;
        public int MaxExp;
        public int MemberCount;
        public int MaxMember;
        public int WeeklySurpport;
        public List<GuildMemberScrollData> MemberList;

        public GuildDetailData()
        {
            BasicData = new GuildBasicData();
            OptionData = new GuildOptionData();
            MemberList = new List<GuildMemberScrollData>();
        }

        public GuildDetailData(GuildDetailData copy)
        {
            // Nested objects go through their own copy constructors, so edits to the copy do not
            // reach the original's basic or option data.
            BasicData = new GuildBasicData(copy.BasicData);
            OptionData = new GuildOptionData(copy.OptionData);

            MemberList = new List<GuildMemberScrollData>();
            MemberList = copy.GetCopiedMemberList();
            this.GuildMasterName = copy.GuildMasterName;
            this.GuildLevel = copy.GuildLevel;
            this.GuildExp = copy.GuildExp;
            this.MaxExp = copy.MaxExp;
            this.MemberCount = copy.MemberCount;
            this.MaxMember = copy.MaxMember;
            this.WeeklySurpport = copy.WeeklySurpport;
        }

        /// <summary>
        /// Builds a new list with a fresh GuildMemberScrollData per member, so each entry is copied
        /// rather than shared; an empty MemberList gives an empty list.
        /// </summary>
        public List<GuildMemberScrollData> GetCopiedMemberList()
        {
            List<GuildMemberScrollData> copyMemberList = new List<GuildMemberScrollData>();

            foreach (GuildMemberScrollData guildMemberData in MemberList)
                copyMemberList.Add(new GuildMemberScrollData(guildMemberData));

            return copyMemberList;
        }
    }
}
