/*
 * Holds the logged-in user's server tables, each both as a typed property and in a dictionary
 * keyed by the table's Name. The constructor builds every table once and registers it through Add,
 * which stores it and returns it for the property. Find then looks a table up by that name and
 * returns it untyped. ServerDataModule calls Find with the table name from each patch change or
 * resync and writes rows through the DocumentTable it gets back. Because both views hold the same
 * objects, data written by name shows up in the typed properties.
 */
using System.Collections.Generic;
using EvtaRel;
using ZenviRen.DeckEditor;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    /// <summary>
    /// The logged-in user's tables, named as the server names them.
    /// </summary>
    public class UserDocument
    {
        /// <summary>
        /// Maps each table's Name to the table object; it is filled only by Add in the constructor
        /// and read only by Find.
        /// </summary>
        private readonly Dictionary<string, DocumentTable> tables = new Dictionary<string, DocumentTable>();

        /// <summary>
        /// The setters are private and are assigned only in the constructor, so each property keeps
        /// pointing at the same table the dictionary holds.
        /// </summary>
        public DocumentSingleton<AccountRow> Account { get; private set; }
        public DocumentSingleton<LevelAndExpRow> LevelAndExp { get; private set; }
        public DocumentTable<MoneyType, MoneyRow> Money { get; private set; }
        public DocumentTable<LeaderName, LeaderRow> Leader { get; private set; }
        public DocumentTable<CardName, CardRow> Card { get; private set; }
        public DocumentTable<CardName, SeenCardRow> SeenCard { get; private set; }
        public DocumentTable<CardName, CardReworkRow> CardRework { get; private set; }
        public DocumentTable<string, StoryRow> Story { get; private set; }
        public DocumentTable<string, StoryHistoryRow> StoryHistory { get; private set; }
        public DocumentTable<string, EventStageRow> EventStage { get; private set; }
        public DocumentTable<string, QuestRow> Quest { get; private set; }
        public DocumentTable<string, QuestEventRow> QuestEvent { get; private set; }
        public DocumentTable<string, ProgressRewardRow> ProgressRewardRow { get; private set; }
        public DocumentTable<string, DailyMissionRow> DailyMission { get; private set; }
        public DocumentTable<long, BoosterTicketRow> BoosterTicket { get; private set; }
        public DocumentTable<AchievementRecordType, AchievementRecordRow> AchievementRecord { get; private set; }
        public DocumentTable<string, FriendRow> Friend { get; private set; }
        public DocumentTable<string, FriendRequestRow> FriendRequest { get; private set; }
        public DocumentTable<string, SeasonRecordRow> SeasonRecord { get; private set; }
        public DocumentSingleton<LastPlayTimeRow> LastPlayTime { get; private set; }
        public DocumentTable<string, ShopItemRow> ShopItem { get; private set; }
        public DocumentTable<string, ShopRow> Shop { get; private set; }
        public DocumentTable<int, DeckRow> Deck { get; private set; }
        /// <summary>
        /// ContentsDeck uses the same DeckRow type as Deck but is keyed by DeckType instead of an
        /// int, and is a separate table with its own name.
        /// </summary>
        public DocumentTable<DeckType, DeckRow> ContentsDeck { get; private set; }
        public DocumentTable<AttendanceRewardType, AttendanceRewardRow> AttendanceReward { get; private set; }
        public DocumentTable<long, MailRow> Mail { get; private set; }
        public DocumentSingleton<CardRequestRow> CardRequest { get; private set; }
        public DocumentSingleton<TrialRow> Trial { get; private set; }
        public DocumentSingleton<InfinityRow> Infinity { get; private set; }

        public UserDocument()
        {
            // Each Add call both registers the table and returns it, so the property and the
            // dictionary entry are set in one step. Two tables with the same Name would make
            // Dictionary.Add throw an ArgumentException while the document is being built.
            Account = Add(new DocumentSingleton<AccountRow>("account"));
            LevelAndExp = Add(new DocumentSingleton<LevelAndExpRow>("levelAndExp"));
            Money = Add(new DocumentTable<MoneyType, MoneyRow>("money"));
            Leader = Add(new DocumentTable<LeaderName, LeaderRow>("leader"));
            Card = Add(new DocumentTable<CardName, CardRow>("card"));
            SeenCard = Add(new DocumentTable<CardName, SeenCardRow>("seenCard"));
            CardRework = Add(new DocumentTable<CardName, CardReworkRow>("cardRework"));
            Story = Add(new DocumentTable<string, StoryRow>("story"));
            StoryHistory = Add(new DocumentTable<string, StoryHistoryRow>("storyHistory"));
            EventStage = Add(new DocumentTable<string, EventStageRow>("eventStage"));
            Quest = Add(new DocumentTable<string, QuestRow>("quest"));
            QuestEvent = Add(new DocumentTable<string, QuestEventRow>("questEvent"));
            // The property is named ProgressRewardRow, like its row type, while the name passed to
            // the table is progressReward.
            ProgressRewardRow = Add(new DocumentTable<string, ProgressRewardRow>("progressReward"));
            DailyMission = Add(new DocumentTable<string, DailyMissionRow>("dailyMission"));
            BoosterTicket = Add(new DocumentTable<long, BoosterTicketRow>("boosterTicket"));
            AchievementRecord = Add(new DocumentTable<AchievementRecordType, AchievementRecordRow>("achievementRecord"));
            Friend = Add(new DocumentTable<string, FriendRow>("friend"));
            FriendRequest = Add(new DocumentTable<string, FriendRequestRow>("friendRequest"));
            SeasonRecord = Add(new DocumentTable<string, SeasonRecordRow>("seasonRecord"));
            LastPlayTime = Add(new DocumentSingleton<LastPlayTimeRow>("lastPlayTime"));
            ShopItem = Add(new DocumentTable<string, ShopItemRow>("shopItem"));
            Shop = Add(new DocumentTable<string, ShopRow>("shop"));
            Deck = Add(new DocumentTable<int, DeckRow>("deck"));
            ContentsDeck = Add(new DocumentTable<DeckType, DeckRow>("contentsDeck"));
            AttendanceReward = Add(new DocumentTable<AttendanceRewardType, AttendanceRewardRow>("attendanceReward"));
            Mail = Add(new DocumentTable<long, MailRow>("mail"));
            CardRequest = Add(new DocumentSingleton<CardRequestRow>("cardRequest"));
            Trial = Add(new DocumentSingleton<TrialRow>("trial"));
            Infinity = Add(new DocumentSingleton<InfinityRow>("infinity"));
        }

        /// <summary>
        /// The table of that server name; null for a table the client keeps no copy of.
        /// </summary>
        public DocumentTable Find(string name)
        {
            // TryGetValue leaves table as null when the name is not a key, which is how an unknown
            // table name yields null; a null name would throw ArgumentNullException instead.
            DocumentTable table;
            tables.TryGetValue(name, out table);
            return table;
        }

        /// <summary>
        /// The constraint lets one method take both DocumentTable and DocumentSingleton kinds while
        /// returning the exact type, so each property gets its typed table back without a cast.
        /// </summary>
        private T Add<T>(T table) where T : DocumentTable
        {
            tables.Add(table.Name, table);
            return table;
        }
    }
}
