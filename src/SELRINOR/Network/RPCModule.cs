/*
 * Builds one SilvervineConnection and wraps it in a set of category objects, each sending its
 * calls through that same connection. The module pumps the connection in Update, forwards Replied
 * subscriptions straight to it, and turns its error and inbox events into dispatched messages.
 * ServerDataModule subscribes to Replied so that each reply's document changes are applied before
 * the call's own callback runs. Unregistering the module closes the connection.
 */
using Melvezo;
using SilvervineServerEngine;
using ZenviRen.Connect;
using ZenviRen.Protocol;

namespace SELRINOR.Network
{
    /// <summary>
    /// The game's calls to its server, by category: rpc.Story.StartAIPracticeAsync(deckIndex,
    /// callback, errorCallback). Every call goes through the one connection this module opens, and
    /// answers and errors come back from Update. A connection failure is dispatched as
    /// ConnectionErrorOccur.
    /// </summary>
    public class RPCModule : Module
    {
        /// <summary>
        /// The one connection behind every category; Disconnect or OnUnregistering closes it for
        /// all categories at once.
        /// </summary>
        private readonly SilvervineConnection connection;

        /// <summary>
        /// Each category is created once in the constructor, bound to the same connection, and
        /// never replaced, since the setters are private.
        /// </summary>
        public AnonymousCategory Anonymous { get; private set; }
        public AccountCategory Account { get; private set; }
        public AIDuelCategory AIDuel { get; private set; }
        public BoosterCategory Booster { get; private set; }
        public CardCategory Card { get; private set; }
        public CardBoxCategory CardBox { get; private set; }
        public ChallengeCategory Challenge { get; private set; }
        public CollectionCategory Collection { get; private set; }
        public DailyMissionCategory DailyMission { get; private set; }
        public DeckCategory Deck { get; private set; }
        public EventStageCategory EventStage { get; private set; }
        public FriendCategory Friend { get; private set; }
        public GuildCategory Guild { get; private set; }
        public GuildChatCategory GuildChat { get; private set; }
        public InstantPVPCategory InstantPVP { get; private set; }
        public LabArenaCategory LabArena { get; private set; }
        public MailCategory Mail { get; private set; }
        public PVPRoomCategory PVPRoom { get; private set; }
        public QuestCategory Quest { get; private set; }
        public RankingArenaCategory RankingArena { get; private set; }
        public RankingPVPCategory RankingPVP { get; private set; }
        public ShopCategory Shop { get; private set; }
        public StoryCategory Story { get; private set; }
        public TestingCategory Testing { get; private set; }
        public TestingCardCategory TestingCard { get; private set; }

        /// <summary>
        /// Read live from the connection on each access, not cached by the module.
        /// </summary>
        public Connection.State State { get { return connection.State; } }

        /// <summary>
        /// Every call's Ret, before the call's own callback gets it.
        /// </summary>
        public event System.Action<object> Replied
        {
            // Handlers are stored on the connection itself, so a subscriber such as
            // ServerDataModule must remove its handler the same way, as it does in
            // OnUnregistering.
            add { connection.Replied += value; }
            remove { connection.Replied -= value; }
        }

        public RPCModule()
        {
            connection = new SilvervineConnection();
            // Both handlers are attached here, before Connect can be called, so no error or inbox
            // message raised after connecting is missed.
            connection.ErrorOccurred += OnConnectionError;
            // Each inbox message is wrapped in a new InboxMessageReceived and dispatched with no
            // filter.
            connection.InboxReceived += msg => new InboxMessageReceived { Message = msg }.Dispatch();

            // Categories take the connection already built above, so it is never null for them.
            Anonymous = new AnonymousCategory(connection);
            Account = new AccountCategory(connection);
            AIDuel = new AIDuelCategory(connection);
            Booster = new BoosterCategory(connection);
            Card = new CardCategory(connection);
            CardBox = new CardBoxCategory(connection);
            Challenge = new ChallengeCategory(connection);
            Collection = new CollectionCategory(connection);
            DailyMission = new DailyMissionCategory(connection);
            Deck = new DeckCategory(connection);
            EventStage = new EventStageCategory(connection);
            Friend = new FriendCategory(connection);
            Guild = new GuildCategory(connection);
            GuildChat = new GuildChatCategory(connection);
            InstantPVP = new InstantPVPCategory(connection);
            LabArena = new LabArenaCategory(connection);
            Mail = new MailCategory(connection);
            PVPRoom = new PVPRoomCategory(connection);
            Quest = new QuestCategory(connection);
            RankingArena = new RankingArenaCategory(connection);
            RankingPVP = new RankingPVPCategory(connection);
            Shop = new ShopCategory(connection);
            Story = new StoryCategory(connection);
            Testing = new TestingCategory(connection);
            TestingCard = new TestingCardCategory(connection);
        }

        public override void OnUnregistering()
        {
            // The connection is closed before the base class finishes unregistering.
            connection.Close();
            base.OnUnregistering();
        }

        public override void Update()
        {
            // The connection's work is done only here: unless the module system calls Update, no
            // reply, Replied event or error callback is delivered.
            connection.Update();
        }

        /// <summary>
        /// Opens a session with the server at the address; a failure comes as ConnectionErrorOccur.
        /// </summary>
        public void Connect(string address)
        {
            connection.Connect(address);
        }

        public void Disconnect()
        {
            connection.Close();
        }

        public void TrySessonRepair()
        {
            // Forwards to the connection's RepairSession; a failure, if any, comes through the
            // ErrorOccurred handler as ConnectionErrorOccur.
            connection.RepairSession();
        }

        private void OnConnectionError(ConnectionError error, int code)
        {
            // Both values are copied as they come and the message is dispatched with no filter, so
            // every ConnectionErrorOccur handler receives it.
            new ConnectionErrorOccur { ErrorCode = error, Code = code }.Dispatch();
        }
    }

    /// <summary>
    /// The server sent an inbox message (a match found, a duel invitation...).
    /// </summary>
    public class InboxMessageReceived : MessageBase
    {
        public InboxMsg Message;
    }

    /// <summary>
    /// The server connection failed: ErrorCode says how, Code is the engine's own code for it.
    /// </summary>
    public class ConnectionErrorOccur : MessageBase
    {
        public ConnectionError ErrorCode;
        public int Code;
    }
}
