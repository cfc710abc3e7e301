// Stand-in for the game's server: the duel a PVP room holds, run by the program's own duel engine (EvtaRel.Duel.Duel, DuelProcessor, AIBrain) of the loaded Program assembly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SilvervineServerEngine.InProcess
{
    /// <summary>
    /// One duel of the program's engine. The program references the stand-ins, so the engine's
    /// types are reached by name in the loaded program, here only; the rules are the engine's.
    /// Sides are 0 (Player1) and 1 (Player2); executions are the engine's DuelExecutionItems
    /// ({name, data}).
    /// </summary>
    public class RoomDuel
    {
        /// <summary>
        /// The field's resource at the start, as the client's DuelFactory passes it.
        /// </summary>
        private const int InitialFieldResource = 2;

        /// <summary>
        /// The AI mode the room plays an absent player's side with (DuelFactory's for the
        /// ranked duel against the AI).
        /// </summary>
        private const string RoomAIMode = "AutoDuel";

        private static Assembly program;
        private readonly dynamic duel;

        private RoomDuel(object duel)
        {
            this.duel = duel;
        }

        private static Type Type(string name)
        {
            if (program == null)
            {
                program = AppDomain.CurrentDomain.GetAssemblies().First(assembly => assembly.GetType("EvtaRel.Duel.Duel") != null);
            }
            return program.GetType(name, true);
        }

        private static object New(string type, params object[] args)
        {
            return Activator.CreateInstance(Type(type), args);
        }

        private static object Enum(string type, string value)
        {
            return System.Enum.Parse(Type(type), value);
        }

        private static object PlayerNo(int side)
        {
            return System.Enum.ToObject(Type("EvtaRel.PlayerNo"), side);
        }

        /// <summary>
        /// A static property, field or method of the program's type.
        /// </summary>
        private static dynamic Static(string type, string name, params object[] args)
        {
            var t = Type(type);
            var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
            if (property != null)
            {
                return property.GetValue(null);
            }
            var field = t.GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field != null)
            {
                return field.GetValue(null);
            }
            return t.GetMethod(name, BindingFlags.Public | BindingFlags.Static).Invoke(null, args);
        }

        /// <summary>
        /// The client's tables (ZenviRen.Data.DB), as the client's duels read them.
        /// </summary>
        internal static dynamic DB(string name)
        {
            return Static("ZenviRen.Data.DB", name);
        }

        private static object[] Tables()
        {
            return new object[]
            {
                DB("CardDataRepository"), DB("TriggerDataRepository"), DB("SynergyDataRepository"),
                New("EvtaRel.Data.CardLevelEnhanceTable", DB("CardLevelEnhanceDataRepository").EnhanceTable),
                New("EvtaRel.Data.TurnByCosmicFragmentTable", DB("CosmicFragmentDropRatioDataRepository").Table),
            };
        }

        /// <summary>
        /// Deals a duel of the type (a DuelType name) as the client builds its own: per side the
        /// deck (a client DeckInfo), its leader, the HP of the client's constants (LeaderHpDefault)
        /// with the player's level bonus and the leader's, the starting resource
        /// (InitialResourceDefault) and the AI mode (an AIMode name); the battle config of the
        /// type (BattleConfigFactory). The engine shuffles the decks and deals the hands; the duel
        /// has not started.
        /// </summary>
        public static RoomDuel Deal(string duelType, JObject[] decks, int[] levels, string[] aiModes)
        {
            var type = Enum("EvtaRel.Duel.DuelType", duelType);
            var constants = (Dictionary<string, int>)DB("CommonConstants");
            var leaders = Array.CreateInstance(Type("EvtaRel.Duel.Leader"), 2);
            var deckInfos = Array.CreateInstance(Type("EvtaRel.DeckInfo"), 2);
            var modes = Array.CreateInstance(Type("EvtaRel.Duel.AI.AIMode"), 2);
            var scores = Array.CreateInstance(Type("EvtaRel.Duel.AI.AIScore"), 2);
            var hps = new int[2];
            for (int side = 0; side < 2; side++)
            {
                var leaderName = (string)decks[side]["LeaderCard"];
                var leaderData = DB("LeaderDataRepository").Find(leaderName);
                var leader = DB("LeaderDataRepository").CreateLogicLeader(leaderName, leaderData.DefaultHp, leaderData.LeaderSkillUsable, null);
                leaders.SetValue(leader, side);
                hps[side] = (int)Static("ZenviRen.DuelScene.DuelParameterFactory", "GetPlayerHp", constants["LeaderHpDefault"], levels[side], (int)leader.DefaultLeaderHp);
                deckInfos.SetValue(decks[side].ToObject(Type("EvtaRel.DeckInfo")), side);
                modes.SetValue(Enum("EvtaRel.Duel.AI.AIMode", aiModes[side]), side);
                scores.SetValue(DB("AIDataRepository").GetAIScore((dynamic)modes.GetValue(side)), side);
            }
            var resource = constants["InitialResourceDefault"];
            object parameter = New("EvtaRel.Duel.DuelParameter", type, PlayerNo(0), leaders, hps, hps.Clone(), deckInfos, modes, scores, 0,
                new[] { resource, resource }, InitialFieldResource, DB("TurnTime"), false);
            object battleConfig = Static("ZenviRen.BattleConfigFactory", "CreateBattleConfig", type, 0);
            return new RoomDuel(New("EvtaRel.Duel.Duel", Tables().Prepend(parameter).Append(battleConfig).ToArray()));
        }

        public string Serialize()
        {
            return duel.Serialize();
        }

        /// <summary>
        /// Whether it is a duel between two players (DuelTypeExtMethod.IsPvp): its clients leave
        /// the phases that go on by themselves to the room.
        /// </summary>
        public bool IsPvp
        {
            get { return (bool)Static("EvtaRel.Duel.DuelTypeExtMethod", "IsPvp", duel.DuelType); }
        }

        public bool IsEnded
        {
            get { return duel.IsDuelEnd; }
        }

        public int Turn
        {
            get { return duel.Turn; }
        }

        public bool IsMainPhaseOf(int side)
        {
            return !duel.IsDuelEnd && duel.Phase.ToString() == "MainPhase" && (int)duel.TurnSide == side;
        }

        /// <summary>
        /// The action as its client wrote it (its class name under EvtaRel.Duel.Action and its
        /// JSON), checked with the engine's Validate and run through DuelProcessor; a refused or
        /// unknown one is INVALID_ACTION.
        /// </summary>
        public JArray Execute(string actionName, string actionData)
        {
            var type = Type("EvtaRel.Duel.Duel").Assembly.GetType("EvtaRel.Duel.Action." + actionName);
            var action = type == null ? null : JsonConvert.DeserializeObject(actionData ?? "", type, (JsonSerializerSettings)Static("EvtaRel.Duel.Duel", "SerializerSettings"));
            var executions = Run(action);
            if (executions == null)
            {
                throw new LogicException("INVALID_ACTION");
            }
            return executions;
        }

        /// <summary>
        /// The action's executions, or null when Validate refuses it.
        /// </summary>
        private JArray Run(object action)
        {
            if (action == null || !(bool)Static("EvtaRel.Duel.DuelProcessor", "ValidateAction", (object)duel, action))
            {
                return null;
            }
            return JArray.FromObject(duel.ExecuteAction((dynamic)action));
        }

        /// <summary>
        /// The side's start action (DuelActionStartDuel): the side is ready.
        /// </summary>
        public JArray Ready(int side)
        {
            return Run(New("EvtaRel.Duel.Action.DuelActionStartDuel", PlayerNo(side)));
        }

        /// <summary>
        /// Ends each phase that is followed by one going on by itself, as the duel scene ends them
        /// outside PVP: all but the main phase.
        /// </summary>
        public JArray EndAutoPhases()
        {
            var executions = new JArray();
            while (!duel.IsDuelEnd && duel.Phase.ToString() != "Invalid" && duel.IsAutoStartPhase(duel.GetNextPhase(duel.Phase)))
            {
                var ended = Run(duel.CreateEndPhaseAction(duel.TurnSide, duel.Phase, false));
                if (ended == null)
                {
                    break;
                }
                executions.Merge(ended);
            }
            return executions;
        }

        /// <summary>
        /// The side's main phase played by the engine's AI as AIModule plays it: an AIBrain
        /// picks each action until the phase is over (the phase ends when it picks none, or one
        /// the duel refuses; the side stops when the duel refuses that too). The executions of
        /// each action, with the phases that follow it by themselves.
        /// </summary>
        public List<JArray> PlayMainPhase(int side)
        {
            var playerNo = PlayerNo(side);
            var mode = Enum("EvtaRel.Duel.AI.AIMode", RoomAIMode);
            var aiPlayer = New("EvtaRel.Duel.AI.AIPlayer", playerNo, mode, DB("AIDataRepository").GetAIScore((dynamic)mode));
            var actions = new List<JArray>();
            while (IsMainPhaseOf(side))
            {
                dynamic brain = New("ZenviRen.DuelScene.AIBrain", (object)duel, playerNo, aiPlayer);
                RunToEnd(brain.Think());
                var executions = Run((object)brain.SelectedAction) ?? Run(duel.CreateEndPhaseAction((dynamic)playerNo, duel.Phase, false));
                if (executions == null)
                {
                    break;
                }
                executions.Merge(EndAutoPhases());
                actions.Add(executions);
            }
            return actions;
        }

        /// <summary>
        /// Runs a coroutine and those it yields, at once.
        /// </summary>
        private static void RunToEnd(IEnumerator routine)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(routine);
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                }
                else if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                }
            }
        }

        /// <summary>
        /// The side's result by the engine's finish record: won, and whether it lost by
        /// conceding.
        /// </summary>
        public bool IsWinner(int side, out bool conceded)
        {
            var record = duel.CreateFinishRecord((dynamic)PlayerNo(side));
            conceded = record.isConcede;
            return record.isWin;
        }
    }
}
