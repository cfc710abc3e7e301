/*
 * Holds one infinity-mode ranking row, built from a server ranker entry plus the level and guild
 * values from the user cache item.
 */
using EvtaRel;

namespace ZenviRen.UI.InfinityMode
{
	using ZenviRen.Protocol;
	using SELRINOR.Network;

    public class InfinityModeRankingScrollData : IScrollItemData
    {
        public readonly int Rank;
        public readonly string UserName;
        public readonly int UserLevel;
        public readonly bool IsMyRank;
        public readonly int TotalTurn;
        public readonly int FloorIndex;
        public readonly string GuildName;
        public readonly int? GuildLevel;

        public readonly DeckInfo DeckInfo;

        public InfinityModeRankingScrollData(InfinityRanker data, UserCacheItem cacheItem)
        {            
            Rank = data.rank;
            UserName = data.userName;
            UserLevel = cacheItem.level;
            TotalTurn = data.totalTurn;
            FloorIndex = data.floor;
            GuildName = cacheItem.guildName;
            // GuildLevel is nullable and is copied as is from the cache item.
            GuildLevel = cacheItem.guildLevel;
            DeckInfo = data.deck;
            var sm = Melvezo.GameSystem.FindModule<ServerDataModule>();
            // IsMyRank is true only when ServerDataModule is found and its UserName exactly equals
            // this row's name.
            IsMyRank = sm != null && UserName == sm.UserName;
        }
    }
}
