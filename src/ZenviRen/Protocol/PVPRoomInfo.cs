using EvtaRel;

namespace ZenviRen.Protocol
{
    /// <summary>
    /// The room of a matched PVP duel, as the match notice brings it: both players.
    /// </summary>
    public class PVPRoomInfo
    {
        public PVPUserInfo playerA;
        public PVPUserInfo playerB;
    }

    /// <summary>
    /// One player of a PVP room: who, the deck brought, and the season record (null when the
    /// player has none).
    /// </summary>
    public class PVPUserInfo
    {
        public long userId;
        public string userName;
        public int userLevel;
        public DeckInfo deckInfo;
        public SeasonRecordRow record;
    }
}
