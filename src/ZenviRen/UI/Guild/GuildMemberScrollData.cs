/*
 * Holds one guild member's row data: identity, level, deck, grade, online state, support points,
 * last logout time and whether the row is the viewer's own.
 */
using ZenviRen.UI.Guild;
using EvtaRel;
using EvtaRel.Data;
using SilvervineServerEngine;
using UnityEngine;

namespace ZenviRen.UI.Guild
{
    public class GuildMemberScrollData : IScrollItemData
    {
        public long UserID;
        public string CharacterName;
        public string CharacterImg;
        public int Level;
        public DeckInfo DeckInfo;
        public Grade Grade;
        public bool IsOnline;
        public float SupportPoint;
        /// <summary>
        /// Read only when IsOnline is false, and it must then have a value.
        /// </summary>
        public System.Nullable<Timestamp> LastLogoutTime;
        public bool IsMyData;


        public GuildMemberScrollData() : base()
        {

        }

        /// <summary>
        /// Copies all ten fields one by one from the source.
        /// </summary>
        public GuildMemberScrollData(GuildMemberScrollData copy) : base()
        {
            UserID = copy.UserID;
            CharacterName = copy.CharacterName;
            CharacterImg = copy.CharacterImg;
            Level = copy.Level;
            DeckInfo = copy.DeckInfo;
            Grade = copy.Grade;
            IsOnline = copy.IsOnline;
            SupportPoint = copy.SupportPoint;
            LastLogoutTime = copy.LastLogoutTime;
            IsMyData = copy.IsMyData;
        }
    }
}
