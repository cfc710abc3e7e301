using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    /// <summary>
    /// The state of one duel: turn, side and phase, both players, the battlefield, the duel's flags
    /// and its end. The state changes only through executions (IExecution.Execute); actions
    /// (IDuelAction) are validated against it and turned into executions by DuelProcessor.
    ///
    /// Turn order of a standard duel: TurnBeginPhase (resource, cosmic cubes, durations),
    /// EveryTurnTriggerPhase (turn-start effects), MainPhase (event cards, then one recruit or one
    /// move, or ending the phase), BattleLineAttackPhase (battle lines strike the enemy leader),
    /// DrawPhase (the hand is filled up), TurnEndPhase (turn-end effects, then the other side's
    /// turn). Every phase but the main phase is ended by CreateEndPhaseAction as soon as it is
    /// shown; IsAutoStartPhase tells which.
    /// </summary>
    public class Duel : IDuel, ICloneable
    {
        public static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new IgnoreAssemblySerializationBinder(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public Duel(DuelParameter duelParameter, ICardFactory cardFactory, TriggerTable triggerTable, SynergyTable synergyTable,
            CardLevelEnhanceTable cardEnhanceTable, TurnByCosmicFragmentTable turnByCosmicFragmentTable, BattleConfigData battleConfig)
        {
            SetTables(cardFactory, triggerTable, synergyTable, cardEnhanceTable, turnByCosmicFragmentTable);
            // A seed taken from the clock is kept in the parameter, so a recorded duel replays alike.
            if (!duelParameter.RandomSeed.HasValue)
                duelParameter.RandomSeed = Environment.TickCount;
            Random = new Random(duelParameter.RandomSeed.Value);

            DuelType = duelParameter.Type;
            StageID = duelParameter.stageID;
            MyPlayerNo = duelParameter.MyPlayerNo;
            Turn = 0;
            TurnSide = PlayerNo.Player1;
            Phase = Phase.Invalid;
            Winner = PlayerNo.Neutral;
            Battlefield = new Battlefield();
            Flags = new List<DuelFlag>();
            UsedEventCardInfos = new Queue<UsedEventCardInfo>();
            UsedTriggerEventCardInfos = new Queue<UsedTriggerEventCardInfo>();
            NotToDrawCardsList = new List<string>();
            Dialogues = new Dictionary<string, string>();
            InitialPlayerResource = duelParameter.InitialPlayerResources ?? new int[2];
            InitialFieldResource = duelParameter.InitialFieldResource;
            AIPanelty = duelParameter.AIPenaltyStat;
            IsDebugUsable = duelParameter.IsDebugUsable;
            DuelVersion = Version.Major * 10000 + Version.Minor * 100 + Version.Patch;
            TurnTimeTable = duelParameter.TurnTimeTable ?? new List<int>();
            BattleConfig = battleConfig ?? new BattleConfigData();

            Players = new Player[2];
            AIPlayers = new List<AIPlayer>();
            foreach (var playerNo in GetPlayerNoList())
            {
                int index = (int)playerNo;
                Players[index] = new Player(this, playerNo, duelParameter.Leaders[index], duelParameter.Hps[index],
                    duelParameter.MaxHps[index], duelParameter.DeckInfos[index], 0, Random);
                var aiScore = duelParameter.AIScores == null ? null : duelParameter.AIScores[index];
                AIPlayers.Add(new AIPlayer(playerNo, duelParameter.AIModes[index], aiScore));
            }
        }

        [JsonConstructor]
        public Duel(int turn, int campaignStartTurn, PlayerNo turnSide, Phase phase, bool isDuelEnd, PlayerNo winner, DuelType duelType,
            int stageID, Battlefield battlefield, PlayerNo myPlayerNo, Queue<UsedEventCardInfo> usedEventCardInfos,
            Queue<UsedTriggerEventCardInfo> usedTriggerEventCardInfos, UsedEventCardInfo lastUsedEventCardInfo, Player[] players,
            List<DuelFlag> flags, int conditionId, Wave wave, List<string> notToDrawCardsList, List<AIPlayer> aiPlayers, int campaignStep,
            Dictionary<string, string> dialogues, int[] initialPlayerResource, int initialFieldResource,
            DateTime duelTimerStartTime, TimeSpan duelTime, DateTime mainPhaseEndTime, int aiPanelty, bool isDebugUsable,
            int duelVersion, List<int> turnTimeTable, BattleConfigData battleConfig)
        {
            Random = new Random();
            Turn = turn;
            CampaignStartTurn = campaignStartTurn;
            TurnSide = turnSide;
            Phase = phase;
            IsDuelEnd = isDuelEnd;
            Winner = winner;
            DuelType = duelType;
            StageID = stageID;
            Battlefield = battlefield ?? new Battlefield();
            MyPlayerNo = myPlayerNo;
            UsedEventCardInfos = usedEventCardInfos ?? new Queue<UsedEventCardInfo>();
            UsedTriggerEventCardInfos = usedTriggerEventCardInfos ?? new Queue<UsedTriggerEventCardInfo>();
            LastUsedEventCardInfo = lastUsedEventCardInfo;
            Players = players;
            Flags = flags ?? new List<DuelFlag>();
            ConditionId = conditionId;
            Wave = wave;
            NotToDrawCardsList = notToDrawCardsList ?? new List<string>();
            AIPlayers = aiPlayers ?? new List<AIPlayer>();
            CampaignStep = campaignStep;
            Dialogues = dialogues ?? new Dictionary<string, string>();
            InitialPlayerResource = initialPlayerResource ?? new int[2];
            InitialFieldResource = initialFieldResource;
            DuelTimerStartTime = duelTimerStartTime;
            DuelTime = duelTime;
            MainPhaseEndTime = mainPhaseEndTime;
            AIPanelty = aiPanelty;
            IsDebugUsable = isDebugUsable;
            DuelVersion = duelVersion;
            TurnTimeTable = turnTimeTable ?? new List<int>();
            BattleConfig = battleConfig ?? new BattleConfigData();
        }

        /// <summary>
        /// A deep copy sharing the read-only tables, for simulations that must not touch this duel.
        /// </summary>
        public Duel(Duel duel)
            : this(duel.Turn, duel.CampaignStartTurn, duel.TurnSide, duel.Phase, duel.IsDuelEnd, duel.Winner, duel.DuelType,
                duel.StageID, (Battlefield)duel.Battlefield.Clone(), duel.MyPlayerNo,
                new Queue<UsedEventCardInfo>(duel.UsedEventCardInfos.Select(info => (UsedEventCardInfo)info.Clone())),
                new Queue<UsedTriggerEventCardInfo>(duel.UsedTriggerEventCardInfos.Select(info => (UsedTriggerEventCardInfo)info.Clone())),
                duel.LastUsedEventCardInfo == null ? null : (UsedEventCardInfo)duel.LastUsedEventCardInfo.Clone(),
                duel.Players.Select(player => (Player)player.Clone()).ToArray(), new List<DuelFlag>(duel.Flags), duel.ConditionId,
                duel.Wave == null ? null : (Wave)duel.Wave.Clone(), new List<string>(duel.NotToDrawCardsList),
                duel.AIPlayers.Select(ai => (AIPlayer)ai.Clone()).ToList(), duel.CampaignStep,
                new Dictionary<string, string>(duel.Dialogues), (int[])duel.InitialPlayerResource.Clone(), duel.InitialFieldResource,
                duel.DuelTimerStartTime, duel.DuelTime, duel.MainPhaseEndTime, duel.AIPanelty, duel.IsDebugUsable, duel.DuelVersion,
                new List<int>(duel.TurnTimeTable), duel.BattleConfig)
        {
            SetTables(duel.CardFactory, duel.TriggerTable, duel.SynergyTable, duel.CardEnhanceTable, duel.TurnByCosmicFragmentTable);
            Random = new Random(duel.Random.Next());
            WaveTurn = duel.WaveTurn;
            IsConcede = duel.IsConcede;
            NeedMatchStateUpdate = duel.NeedMatchStateUpdate;
            LastAttackerName = duel.LastAttackerName;
            checkCardName = duel.checkCardName;
            preCheckCardID = duel.preCheckCardID;
            dialogueKeyWhenBlock = duel.dialogueKeyWhenBlock;
            checkDetailPopupCardName = duel.checkDetailPopupCardName;
        }

        internal void SetTables(ICardFactory cardFactory, TriggerTable triggerTable, SynergyTable synergyTable,
            CardLevelEnhanceTable cardEnhanceTable, TurnByCosmicFragmentTable turnByCosmicFragmentTable)
        {
            CardFactory = cardFactory;
            TriggerTable = triggerTable ?? new TriggerTable();
            SynergyTable = synergyTable;
            CardEnhanceTable = cardEnhanceTable ?? new CardLevelEnhanceTable(null);
            TurnByCosmicFragmentTable = turnByCosmicFragmentTable ?? new TurnByCosmicFragmentTable(null);
        }

        #region Tables

        [JsonIgnore] public ICardFactory CardFactory { get; private set; }
        [JsonIgnore] public TriggerTable TriggerTable { get; private set; }
        [JsonIgnore] public SynergyTable SynergyTable { get; private set; }
        [JsonIgnore] public CardLevelEnhanceTable CardEnhanceTable { get; private set; }
        [JsonIgnore] public TurnByCosmicFragmentTable TurnByCosmicFragmentTable { get; private set; }

        /// <summary>
        /// Shuffles and random picks of this duel.
        /// </summary>
        [JsonIgnore] public Random Random { get; private set; }

        #endregion

        #region State

        [JsonProperty] public int Turn { get; set; }
        [JsonProperty] public int CampaignStartTurn { get; set; }
        [JsonProperty] public PlayerNo TurnSide { get; set; }
        [JsonProperty] public Phase Phase { get; set; }
        [JsonProperty] public bool IsDuelEnd { get; set; }
        [JsonProperty] public PlayerNo Winner { get; set; }
        [JsonProperty] public bool IsConcede { get; set; }
        [JsonProperty] public DuelType DuelType { get; private set; }
        [JsonProperty] public int StageID { get; set; }
        [JsonProperty] public Battlefield Battlefield { get; private set; }
        [JsonProperty] public PlayerNo MyPlayerNo { get; set; }
        [JsonProperty] public Queue<UsedEventCardInfo> UsedEventCardInfos { get; private set; }
        [JsonProperty] public Queue<UsedTriggerEventCardInfo> UsedTriggerEventCardInfos { get; private set; }
        [JsonProperty] public UsedEventCardInfo LastUsedEventCardInfo { get; set; }
        [JsonProperty] public Player[] Players { get; private set; }
        [JsonProperty] public List<DuelFlag> Flags { get; private set; }

        /// <summary>
        /// The last condition id handed out.
        /// </summary>
        [JsonProperty] public int ConditionId { get; set; }

        [JsonProperty] public Wave Wave { get; set; }

        /// <summary>
        /// Turns played in the current wave.
        /// </summary>
        [JsonProperty] public int WaveTurn { get; set; }

        /// <summary>
        /// Card names the draw phase skips.
        /// </summary>
        [JsonProperty] public List<string> NotToDrawCardsList { get; set; }

        [JsonProperty] public List<AIPlayer> AIPlayers { get; private set; }
        [JsonProperty] public int CampaignStep { get; set; }
        [JsonProperty] public Dictionary<string, string> Dialogues { get; set; }
        [JsonProperty] public int[] InitialPlayerResource { get; private set; }
        [JsonProperty] public int InitialFieldResource { get; private set; }
        [JsonProperty] public DateTime DuelTimerStartTime { get; set; }
        [JsonProperty] public TimeSpan DuelTime { get; set; }
        [JsonProperty] public DateTime MainPhaseEndTime { get; set; }

        /// <summary>
        /// Percent added to the opponent's character stats in an advanced-arena duel.
        /// </summary>
        [JsonProperty] public int AIPanelty { get; set; }

        /// <summary>
        /// Script and debug actions are accepted only when this is set.
        /// </summary>
        [JsonProperty] public bool IsDebugUsable { get; private set; }

        [JsonProperty] public int DuelVersion { get; private set; }

        /// <summary>
        /// Main phase time per turn, in seconds; the last entry serves every later turn.
        /// </summary>
        [JsonProperty] public List<int> TurnTimeTable { get; private set; }

        [JsonProperty] public BattleConfigData BattleConfig { get; private set; }

        /// <summary>
        /// Set when the battle line state needs to be shown again.
        /// </summary>
        [JsonIgnore] public bool NeedMatchStateUpdate { get; set; }

        /// <summary>
        /// The card that dealt the last blow to a leader.
        /// </summary>
        [JsonProperty] public string LastAttackerName { get; set; }

        /// <summary>
        /// While set, a scenario lets only the card of this name be used.
        /// </summary>
        [JsonProperty] public string checkCardName;

        [JsonProperty] public int preCheckCardID;
        [JsonProperty] public string dialogueKeyWhenBlock;

        /// <summary>
        /// While set, only the character of this name shows its detail popup.
        /// </summary>
        [JsonProperty] public string checkDetailPopupCardName;

        /// <summary>
        /// The card whose detail popup is open, for a scenario to wait on; null when none is.
        /// </summary>
        [JsonIgnore] public CardDesc currentDetailCard;

        #endregion

        #region Players

        public static List<PlayerNo> GetPlayerNoList()
        {
            return new List<PlayerNo> { PlayerNo.Player1, PlayerNo.Player2 };
        }

        public Player GetPlayer(PlayerNo playerNo)
        {
            return Players[(int)playerNo];
        }

        [JsonIgnore]
        public Player UserPlayer
        {
            get { return GetPlayer(MyPlayerNo); }
        }

        [JsonIgnore]
        public Player OpponentPlayer
        {
            get { return GetPlayer(MyPlayerNo.GetOppositePlayerNo()); }
        }

        public void ForeachPlayer(Action<Player> action)
        {
            foreach (var playerNo in GetPlayerNoList())
            {
                action(GetPlayer(playerNo));
            }
        }

        public Leader GetLeader(PlayerNo playerNo)
        {
            return GetPlayer(playerNo).Leader;
        }

        public AIPlayer GetAIPlayer(PlayerNo playerNo)
        {
            return AIPlayers.FirstOrDefault(ai => ai.PlayerNo == playerNo);
        }

        /// <summary>
        /// The advanced-arena penalty raises the stats of the side the local player plays against.
        /// </summary>
        public bool IsAIPenaltyTarget(PlayerNo controller)
        {
            return AIPanelty > 0 && controller != MyPlayerNo;
        }

        #endregion

        #region Cards

        /// <summary>
        /// The card with this id in either player's deck or tokens, or null.
        /// </summary>
        public CardDesc FindCardDesc(int cardId)
        {
            foreach (var player in Players)
            {
                var card = player.FindCardDesc(cardId);
                if (card != null) return card;
            }
            return null;
        }

        public string GetCardName(int cardId)
        {
            var card = FindCardDesc(cardId);
            return card == null ? null : card.Name;
        }

        /// <summary>
        /// Who controls the card now: the character's controller while it is on the battlefield,
        /// otherwise the card's.
        /// </summary>
        public PlayerNo GetController(int cardId)
        {
            var character = Battlefield.FindCharacter(cardId);
            if (character != null) return character.Controller;
            var card = FindCardDesc(cardId);
            return card == null ? PlayerNo.Neutral : card.Controller;
        }

        public PlayerNo GetCardOwner(int cardId)
        {
            var card = FindCardDesc(cardId);
            return card == null ? PlayerNo.Neutral : card.Owner;
        }

        /// <summary>
        /// The id the next token of the player gets: Player1's tokens count from TokenIdStart,
        /// Player2's from TokenIdStart + 5000.
        /// </summary>
        public int GetNextTokenId(PlayerNo playerNo)
        {
            int start = CardDesc.TokenIdStart + (int)playerNo * 5000;
            var tokens = GetPlayer(playerNo).GetTokenCardList();
            return tokens.Count == 0 ? start : Math.Max(start, tokens.Max(card => card.CardId) + 1);
        }

        /// <summary>
        /// The id the next condition gets. It is taken once RegisterConditionId runs.
        /// </summary>
        public int GetNextConditionId()
        {
            return ConditionId + 1;
        }

        #endregion

        #region Flags

        public bool HasFlag(DuelFlag flag)
        {
            return Flags.Contains(flag);
        }

        #endregion

        #region Phases

        public Phase GetNextPhase()
        {
            return GetNextPhase(Phase);
        }

        public virtual Phase GetNextPhase(Phase phase)
        {
            switch (phase)
            {
                case Phase.TurnBeginPhase: return Phase.EveryTurnTriggerPhase;
                case Phase.EveryTurnTriggerPhase: return Phase.MainPhase;
                case Phase.MainPhase: return Phase.BattleLineAttackPhase;
                case Phase.LeaderAutoAttackPhase: return Phase.BattleLineAttackPhase;
                case Phase.BattleLineAttackPhase: return Phase.DrawPhase;
                case Phase.DrawPhase: return Phase.TurnEndPhase;
                default: return Phase.TurnBeginPhase;
            }
        }

        public virtual Phase GetBeforePhase(Phase phase)
        {
            switch (phase)
            {
                case Phase.EveryTurnTriggerPhase: return Phase.TurnBeginPhase;
                case Phase.MainPhase: return Phase.EveryTurnTriggerPhase;
                case Phase.BattleLineAttackPhase: return Phase.MainPhase;
                case Phase.DrawPhase: return Phase.BattleLineAttackPhase;
                case Phase.TurnEndPhase: return Phase.DrawPhase;
                default: return Phase.TurnEndPhase;
            }
        }

        /// <summary>
        /// Whether the phase follows the one before it by itself. Only the phase after the main
        /// phase waits: the main phase ends by the turn player's action.
        /// </summary>
        public virtual bool IsAutoStartPhase(Phase phase)
        {
            switch (phase)
            {
                case Phase.Invalid:
                case Phase.BattleLineAttackPhase:
                    return false;
                default:
                    return true;
            }
        }

        public IDuelAction CreateEndPhaseAction(bool byTimeout = false)
        {
            return CreateEndPhaseAction(TurnSide, Phase, byTimeout);
        }

        /// <summary>
        /// The action that ends the phase for the player.
        /// </summary>
        public virtual IDuelAction CreateEndPhaseAction(PlayerNo playerNo, Phase phase, bool byTimeout)
        {
            switch (phase)
            {
                case Phase.TurnBeginPhase: return new DuelActionEndTurnBeginPhase(playerNo);
                case Phase.EveryTurnTriggerPhase: return new DuelActionEndEveryTurnTriggerPhase(playerNo);
                case Phase.MainPhase: return new DuelActionEndMainPhase(playerNo, byTimeout);
                case Phase.LeaderAutoAttackPhase:
                case Phase.BattleLineAttackPhase: return new DuelActionEndBattleLineAttackPhase(playerNo);
                case Phase.DrawPhase: return new DuelActionEndDrawPhase(playerNo);
                case Phase.TurnEndPhase: return new EndTurnEndPhase(playerNo);
                case Phase.SlotBeginPhase: return new EndSlotBeginPhase(playerNo);
                case Phase.SlotActionCardPhase: return new DuelActionEndSlotActionCardPhase(playerNo);
                case Phase.SlotMainPhase: return new EndSlotMachineMainPhase(playerNo);
                default: return null;
            }
        }

        public IDuelAction CreateConcedeDuelAction(PlayerNo playerNo)
        {
            return new DuelActionGiveUpDuel(playerNo);
        }

        /// <summary>
        /// Main phase seconds for the current turn.
        /// </summary>
        public int GetTurnTime()
        {
            if (TurnTimeTable.Count == 0) return 0;
            int index = Math.Min(Math.Max(Turn - 1, 0), TurnTimeTable.Count - 1);
            return TurnTimeTable[index];
        }

        #endregion

        #region Actions

        /// <summary>
        /// Runs an action sent by name (the class name under EvtaRel.Duel.Action) and its JSON.
        /// </summary>
        public List<DuelExecutionItem> ExecuteAction(string actionName, string actionData)
        {
            var type = Type.GetType("EvtaRel.Duel.Action." + actionName);
            if (type == null)
            {
                return new List<DuelExecutionItem>();
            }
            var action = JsonConvert.DeserializeObject(actionData, type, SerializerSettings) as IDuelAction;
            return action == null ? new List<DuelExecutionItem>() : ExecuteAction(action);
        }

        /// <summary>
        /// Validates the action and, if valid, applies it with the triggers it sets off. Returns
        /// every execution applied, or nothing for an invalid action.
        /// </summary>
        public List<DuelExecutionItem> ExecuteAction(IDuelAction action)
        {
            if (!DuelProcessor.ValidateAction(this, action))
            {
                return new List<DuelExecutionItem>();
            }
            return ToItems(DuelProcessor.ExecuteAction(this, action));
        }

        public List<DuelExecutionItem> ForceLose(PlayerNo loserPlayerNo)
        {
            var executions = new List<IExecution>();
            if (!IsDuelEnd)
            {
                executions.Add(new EndDuel(loserPlayerNo.GetOppositePlayerNo(), false));
                foreach (var execution in executions)
                {
                    DuelProcessor.ProcessDuelExecution(this, execution);
                }
            }
            return ToItems(executions);
        }

        private static List<DuelExecutionItem> ToItems(List<IExecution> executions)
        {
            return executions.Select(execution => new DuelExecutionItem(execution.GetType().Name,
                JsonConvert.SerializeObject(execution, SerializerSettings))).ToList();
        }

        public int GetTimeoutCount(PlayerNo playerNo)
        {
            return GetPlayer(playerNo).TimeoutCount;
        }

        /// <summary>
        /// A loser still earns the lose reward when the duel lasted until the third turn and the
        /// loser did not concede.
        /// </summary>
        public bool AbleToGetLoseReward(PlayerNo playerNo)
        {
            if (Winner == playerNo) return true;
            return Turn >= 3 && !IsConcede;
        }

        #endregion

        #region Finish

        public DuelFinishRecord CreateFinishRecord()
        {
            return CreateFinishRecord(MyPlayerNo);
        }

        public DuelFinishRecord CreateFinishRecord(PlayerNo playerNo)
        {
            var player = GetPlayer(playerNo);
            var record = new DuelFinishRecord
            {
                isWin = IsDuelEnd && Winner == playerNo,
                isDraw = IsDuelEnd && Winner == PlayerNo.Neutral,
                isConcede = IsConcede && Winner != playerNo,
                turn = Turn,
                remainHp = Math.Max(0, player.HP),
                maxHp = player.MaxHp,
                duelSeconds = (int)DuelTime.TotalSeconds,
                actionRecords = new Dictionary<string, int>(player.ActionRecords),
                usedCards = new List<string>(player.UseCardRecords),
            };
            foreach (var pair in player.Records.Counts)
            {
                record.records[pair.Key.ToString()] = pair.Value;
            }
            return record;
        }

        #endregion

        #region Serialize

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this, GetType(), SerializerSettings);
        }

        /// <summary>
        /// Reads a duel written by Serialize and attaches the tables.
        /// </summary>
        public static T Deserialize<T>(string serializedDuel, ICardFactory cardFactory, TriggerTable triggerTable, SynergyTable synergyTable,
            CardLevelEnhanceTable cardEnhanceTable, TurnByCosmicFragmentTable turnByCosmicFragmentTable) where T : Duel
        {
            var duel = JsonConvert.DeserializeObject<T>(serializedDuel, SerializerSettings);
            duel.SetTables(cardFactory, triggerTable, synergyTable, cardEnhanceTable, turnByCosmicFragmentTable);
            return duel;
        }

        public virtual object Clone()
        {
            return new Duel(this);
        }

        #endregion
    }
}
