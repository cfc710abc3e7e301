using System.Collections.Generic;
using EvtaRel;

namespace ZenviRen.Data
{
    /// <summary>
    /// One guild level: the exp to the next one, the members it allows and how many cards of each
    /// rarity a member may ask for at once.
    /// </summary>
    public class GuildLevelData
    {
        public int Level;
        public int Exp;
        public int MemberCount;
        public List<CardRequestData> CardRequestList;
    }

    public class CardRequestData
    {
        public CardRarity CardRarity;
        public int Count;
    }
}
