/*
 * Turns duel executions into presentation shots by finding a [Shot] method on the runtime factory
 * type through reflection and calling it with the execution. The constructor sorts each
 * one-parameter [Shot] method into a pool by its parameter type. Each CreateShot path fills the
 * shared fields Duel, From, Targets, LeaderTargets, Trigger and MethodInfo, then Invoke calls the
 * chosen method and clears them, so those fields hold values only while a shot method runs. For
 * trigger executions, condition executions from two named cards are shot first, then a low or high
 * quality path is picked from the no-FX graphics setting. Inner executions go through the general
 * presentation factory, and the trigger shot gets battle logs, leader speech and an end marker.
 * TriggerShotHelper gives shot methods hand and board lookups, and TriggerPrefabHelper places
 * laser effects, builds side cut-ins and measures angles.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ZenviRen.AssetBundle;
using ZenviRen.Cutscene;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries no data; DecorateMessages adds one at the key equal to the shot's Duration, marking
    /// where a decorated trigger shot ends.
    /// </summary>
    public class TriggerShotEndMessage : PresentationMessageBase
    {
    }

    public partial class TriggerShotFactoryBase : Melvezo.Module
    {
        /// <summary>
        /// Gives slots and leaders for the card ids, slot enums and player numbers found in
        /// executions.
        /// </summary>
        [Injection]
        protected BattlefieldModule BattlefieldModule;
        /// <summary>
        /// Only used to set HasNoInputAfterActionCard when an event card trigger shot is decorated.
        /// </summary>
        [Injection]
        protected DuelSceneMainModule DuelSceneMainModule;

        /// <summary>
        /// Presentation data for the trigger being shot; null for system shots, low quality shots,
        /// and when the card has no data for that trigger type.
        /// </summary>
        protected TriggerPresentationData Trigger;
        protected Duel Duel;

        /// <summary>
        /// The [Shot] method Invoke will call next; Invoke returns null when it is null and clears
        /// it afterwards.
        /// </summary>
        protected MethodInfo MethodInfo;
        /// <summary>
        /// Built in OnRegistered and cleared in OnUnregistering, so it is null before registration.
        /// </summary>
        protected TriggerShotHelper TriggerShotHelper;

        /// <summary>
        /// Maps a method name to its [Shot] method taking TriggerExecution; looked up by the
        /// FunctionName of trigger presentation data.
        /// </summary>
        private readonly Dictionary<string, MethodInfo> triggerMethodPool = new Dictionary<string, MethodInfo>();
        /// <summary>
        /// Same lookup for methods taking ConditionTriggerExecution, used by CreateCommonShot.
        /// </summary>
        private readonly Dictionary<string, MethodInfo> conditionMethodPool = new Dictionary<string, MethodInfo>();
        /// <summary>
        /// Same lookup for methods taking HandCardUIExecution, used by the hand card overload of
        /// CreateShot.
        /// </summary>
        private readonly Dictionary<string, MethodInfo> uiPresMethodPool = new Dictionary<string, MethodInfo>();

        /// <summary>
        /// Found by name in the constructor and used for every trigger in low quality mode, with
        /// null trigger data.
        /// </summary>
        private readonly MethodInfo lowQualityDefault;
        /// <summary>
        /// Found by name and used for condition executions whose source card id is -1.
        /// </summary>
        private readonly MethodInfo systemConditionPresentation;
        /// <summary>
        /// Reads the NoFX graphics setting that IsLowQualityMode checks on every trigger execution.
        /// </summary>
        private readonly GraphicsConfigModule.GraphicsConfigQuery graphicsConfigQuery;
     
        /// <summary>
        /// Scans the runtime type, so [Shot] methods in derived classes are found; as with any
        /// Type.GetMethods call with these flags, private methods declared in a base class above
        /// the runtime type are not returned.
        /// </summary>
        protected TriggerShotFactoryBase()
        {
            this.graphicsConfigQuery = new GraphicsConfigModule.GraphicsConfigQuery() {ConfigType = GraphicsConfigModule.ConfigType.NoFX};

            MethodInfo[] methodInfos = this.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (MethodInfo methodInfo in methodInfos)
            {
                ShotAttribute attribute = methodInfo.GetAttribute<ShotAttribute>();
                if (attribute == null)
                {
                    continue;
                }

                var parameterInfos = methodInfo.GetParameters();
                // Methods with any other parameter count are logged and skipped, since Invoke
                // always passes exactly one argument.
                if (parameterInfos.Length != 1)
                {
                    Debug.LogError($"{methodInfo.Name} 함수의 파라메터의 갯수는 1개여야 합니다.");
                    continue;
                }

                // The two special methods are matched by name before any parameter type check, so
                // their parameter type is not checked here.
                if (methodInfo.Name == "LowQualityDefault")
                {
                    lowQualityDefault = methodInfo;
                }
                else if(methodInfo.Name == "SystemConditionPresentation")
                {
                    systemConditionPresentation = methodInfo;
                }
                else if(parameterInfos[0].ParameterType == typeof(TriggerExecution))
                {
                    // The indexer overwrites, so if two [Shot] overloads share a name, the one
                    // scanned last wins.
                    this.triggerMethodPool[methodInfo.Name] = methodInfo;
                }
                else if (parameterInfos[0].ParameterType == typeof(ConditionTriggerExecution))
                {
                    this.conditionMethodPool[methodInfo.Name] = methodInfo;
                }
                else if (parameterInfos[0].ParameterType == typeof(HandCardUIExecution))
                {
                    this.uiPresMethodPool[methodInfo.Name] = methodInfo;
                }
                else
                {
                    // A method with any other parameter type is logged and left out of every pool,
                    // so no presentation data can reach it.
                    Debug.LogError($"{methodInfo.Name} 함수의 파라메터는 {nameof(TriggerExecution)}, {nameof(ConditionTriggerExecution)}, {nameof(HandCardUIExecution)} 중 하나여야 합니다.");
                }
            }
        }

        /// <summary>
        /// The helper is made once this module is registered, so that the hand and board modules
        /// registered before it are injected into it.
        /// </summary>
        public override void OnRegistered()
        {
            this.TriggerShotHelper = new TriggerShotHelper();
        }

        /// <summary>
        /// Clear only unregisters when the helper was registered, so a second call does nothing.
        /// </summary>
        public override void OnUnregistering()
        {
            this.TriggerShotHelper.Clear();
        }
        

        /// <summary>
        /// Hand card shots set only Duel, From and Trigger before the UI method runs, and use
        /// SourceCardId as a plain int.
        /// </summary>
        public PresentationShotBase CreateShot(HandCardUIExecution exec, Duel duel)
        {
            this.Duel = duel;
            this.From = this.BattlefieldModule.GetSlot(exec.SourceCardId);

            this.Trigger = this.GetTriggerPresentationData(exec.TriggerType, exec.SourceCardName);
            this.MethodInfo = this.GetMethodInfo(this.uiPresMethodPool, this.Trigger);
            return this.Invoke(exec);
        }
        
        public PresentationShotBase CreateShot(ConditionTriggerExecution exec, Duel duel)
        {
            // A source card id of -1 marks a system condition with no card; a null id still takes
            // the common path, where From becomes null.
            if (exec.SourceCardId == -1)
            {
                return this.CreateSystemShot(exec, duel);
            }

            return this.CreateCommonShot(exec, duel);
        }

        public PresentationShotBase CreateCommonShot(ConditionTriggerExecution exec, Duel duel)
        {
            this.Duel = duel;
            // From is null both for a missing id and for -1, so a shot method may see a null
            // source slot.
            this.From = exec.SourceCardId == null || exec.SourceCardId == -1? null : this.BattlefieldModule.GetSlot(exec.SourceCardId.Value);
            this.Targets = this.GetSlotTargets(exec.Targets);
            this.LeaderTargets = this.GetLeaderTargets(exec.Targets, duel.MyPlayerNo);
            this.Trigger = this.GetTriggerPresentationData(exec.TriggerType, exec.SourceCardName);
            this.MethodInfo = this.GetMethodInfo(this.conditionMethodPool, this.Trigger);
            return this.Invoke(exec);
        }

        /// <summary>
        /// Skips the presentation data lookup and always calls the method found under the system
        /// condition name, with no source slot.
        /// </summary>
        public PresentationShotBase CreateSystemShot(ConditionTriggerExecution exec, Duel duel)
        {
            this.Duel = duel;
            this.Targets = this.GetSlotTargets(exec.Targets);
            this.LeaderTargets = this.GetLeaderTargets(exec.Targets, duel.MyPlayerNo);
            this.Trigger = null;
            this.From = null;
            this.Trigger = null;
            this.MethodInfo = this.systemConditionPresentation;
            return this.Invoke(exec);
        }
        
        /// <summary>
        /// Shared by both quality paths; it takes the method and data from the caller, reads the
        /// source slot from LastPosition, then passes the result through DecorateMessages.
        /// </summary>
        private PresentationShotBase CreateTriggerShot(TriggerExecution exec, Duel duel, MethodInfo methodInfo, TriggerPresentationData trigger)
        {
            this.Duel = duel;
            this.Trigger = trigger;
            this.MethodInfo = methodInfo;
            this.From = this.GetFromSlot(exec.SourceCardId, exec.LastPosition);
            this.Targets = this.GetSlotTargets(exec.Targets);
            this.LeaderTargets = this.GetLeaderTargets(exec.Targets, duel.MyPlayerNo);
            // Invoke clears the shared fields before DecorateMessages runs, so decoration gets
            // exec and duel as arguments rather than reading fields.
            return this.DecorateMessages(this.Invoke(exec), exec, duel);
        }

        /// <summary>
        /// 트리거 액션
        /// </summary>
        public List<PresentationShotBase> CreateShot(TriggerExecution te, Duel duel)
        {
            var shots = new List<PresentationShotBase>();
            // Condition executions from two specific source cards are shot first, so their shots
            // come before the trigger shot in the returned list.
            var preMergeTargets = this.FindPreMergeTargets(te.Executions);
            foreach (var cte in preMergeTargets)
            {
                this.CreatePreMergeShot(shots, cte, duel);
            }

            // The graphics setting is read again for each trigger execution, so a change takes
            // effect on the next one.
            if (this.IsLowQualityMode())
            {
                this.CreateLowQualityShots(shots, te, duel);

            }
            else
            {
                this.CreateHighQualityShots(shots, te, duel);
            }
            
            return shots;
        }

        private void CreateLowQualityShots(List<PresentationShotBase> shots, TriggerExecution te, Duel duel)
        {
            // AddIfNotNull drops a null result. Decoration runs inside CreateTriggerShot before
            // inner executions are requested, so ShowTriggerBattleLogByIndex entries it removes
            // are not shot again.
            shots.AddIfNotNull(this.CreateTriggerShot(te, duel, this.lowQualityDefault, null));

            // InnerExecutions
            shots.AddRange(this.RequestPresentationShots(te.Executions, duel));
        }

        private void CreateHighQualityShots(List<PresentationShotBase> shots, TriggerExecution te, Duel duel)
        {
            // 트리거 이펙트
            var triggerPresData = this.GetTriggerPresentationData(te.TriggerType, te.SourceCardName);
            var methodInfo = this.GetMethodInfo(this.triggerMethodPool, triggerPresData);
            
            // If the card has no data, FunctionName is None, or no pool entry matches, methodInfo
            // is null; CreateTriggerShot then returns null and only the inner executions are shot.
            var shot = this.CreateTriggerShot(te, duel, methodInfo, triggerPresData);
            // Returning here keeps a null methodInfo from being read below.
            if (shot == null)
            {
                shots.AddRange(this.RequestPresentationShots(te.Executions, duel));
                return;
            }
            // If the method is declared to return exactly UnrolledShotBase, inner executions are
            // not requested here; the check is equality, so a declared return type derived from it
            // does not count.
            shots.Add(shot);

            // InnerActions
            if (methodInfo.ReturnType != typeof(UnrolledShotBase))
            {
                // te.Executions is read after CreateTriggerShot, so battle log entries already
                // removed during decoration are not shot twice.
                shots.AddRange(this.RequestPresentationShots(te.Executions, duel));
            }
        }

        private bool IsLowQualityMode()
        {
            // Low quality only when the query succeeds and the value is exactly the string True; a
            // value differing in case, such as true, counts as high quality.
            return this.graphicsConfigQuery.Query() && this.graphicsConfigQuery.ConfigValue.Value == "True";
        }

        /// <summary>
        /// Returns null for missing data, the None function name, or a name absent from this pool;
        /// Invoke then returns null without calling anything.
        /// </summary>
        private MethodInfo GetMethodInfo(Dictionary<string, MethodInfo> methodPool, TriggerPresentationData triggerPresData)
        {
            if (triggerPresData == null || triggerPresData.FunctionName == "None")
            {
                return null;
            }

            if (!methodPool.ContainsKey(triggerPresData.FunctionName))
            {
                return null;
            }
            
            return methodPool[triggerPresData.FunctionName];
        }

        /// <summary>
        /// Calls the chosen method on this object with the execution as its single argument, and
        /// clears the shared fields afterwards whether it returned or threw.
        /// </summary>
        private PresentationShotBase Invoke(object execution)
        {
            if (this.MethodInfo == null)
            {
                return null;
            }
            
            PresentationShotBase shot;
            try
            {
                // An exception in the shot method arrives wrapped by reflection, and a return
                // value that is not a PresentationShotBase fails the cast inside the try; both are
                // logged and give null.
                shot = (PresentationShotBase) this.MethodInfo.Invoke(this, new[] { execution });
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                shot = null;
            }

            // Runs after the catch, so a failed shot cannot leave a stale From or Targets for the
            // next call.
            this.Reset();
            return shot;
        }

        private void Reset()
        {
            this.Duel = null;
            this.From = null;
            this.Targets = null;
            this.LeaderTargets = null;
            this.Trigger = null;
            this.MethodInfo = null;
        }

        /// <summary>
        /// Keeps list order and drops executions the presentation factory gives no shot for; an
        /// empty list yields an empty result.
        /// </summary>
        private List<PresentationShotBase> RequestPresentationShots(List<IExecution> execs, Duel duel)
        {
            List<PresentationShotBase> presShots = new List<PresentationShotBase>();

            foreach (var exec in execs)
            {
                presShots.AddIfNotNull(this.RequestPresentationShot(exec, duel));
            }

            return presShots;
        }

        private PresentationShotBase RequestPresentationShot(IExecution exec, Duel duel)
        {
            // Delegates to the general presentation factory through a query; a failed query gives
            // null.
            var query = new PresentationShotFactoryBase.QueryShot(exec, duel);
            if (!query.Query())
            {
                return null;
            }

            return query.Shot;
        }

        private List<ConditionTriggerExecution> FindPreMergeTargets(List<IExecution> innerExecutions)
        {
            // Only condition executions whose SourceCardName equals one of the two names are
            // taken, through PopAll on the inner execution list.
            return innerExecutions.PopAll<ConditionTriggerExecution>((cte) => cte.SourceCardName == "IronManBlackAndGoldArmorTonyStark" || cte.SourceCardName == "SpiderManSpiderPunkPeterParker");
        }

        /// <summary>
        /// Shoots the condition execution through the general factory and puts a trigger battle log
        /// at key 0; nothing is added when no shot comes back.
        /// </summary>
        private void CreatePreMergeShot(List<PresentationShotBase> shots, ConditionTriggerExecution cte, Duel duel)
        {
            var shot = this.RequestPresentationShot(cte, duel);
            if (shot == null)
            {
                return;
            }

            var messageLists = shot.GetMessages();
            string battleLog = BattleLogFactory.Trigger(cte.SourceCardName, cte.Targets);
            messageLists.Add(0, new ShowBattleLog(battleLog));

            shots.AddIfNotNull(shot);
        }

        /// <summary>
        /// Order of decoration: event card speech, then either the full battle log or the per-index
        /// logs, then the end marker at the shot's Duration.
        /// </summary>
        private PresentationShotBase DecorateMessages(PresentationShotBase shot, TriggerExecution exec, Duel duel)
        {
            if (shot == null)
            {
                return null;
            }
            
            // 상단에 전투로그 삽입
            if (exec.TriggerType == TriggerType.EventCard)
            {
                PlayerNo playerNo = duel.GetCardOwner(exec.SourceCardId);
                this.InsertOnCompleteEventCardMessage(shot, playerNo, duel.MyPlayerNo);
            }

            // HasBattleLog takes priority; per-index logs are used only when it is false and a
            // ShowTriggerBattleLogByIndex execution is present.
            if (exec.HasBattleLog)
            {
                this.InsertBattleLogMessage(shot, exec.SourceCardName, exec.TriggerType, exec.Targets);
            }
            else if (exec.Executions.Contains<ShowTriggerBattleLogByIndex>())
            {
                this.InsertBattleLogMessagesByExecution(shot, exec, duel);
            }

            this.AppendTriggerShotEndMessage(shot);
            return shot;
        }

        /// <summary>
        /// Sets the scene flag as a side effect for every decorated event card trigger shot, then
        /// inserts the speech at key 0.
        /// </summary>
        private void InsertOnCompleteEventCardMessage(PresentationShotBase shot, PlayerNo playerNo, PlayerNo myPlayerNo)
        {
            this.DuelSceneMainModule.HasNoInputAfterActionCard = true;

            // The speech targets My when the source card's owner is the local player and Opponent
            // otherwise.
            bool isMine = playerNo == myPlayerNo;
            // 메시지 입력
            var message = new Leader.LeaderNormalSpeech()
            {
                SpeechType = Leader.SpeechType.UsingActionCard,
                Duration = 3.0f,
                BubbleType = SpeechBubbleType.Talk,
                SpeechTarget = isMine ? Leader.SpeechTarget.My : Leader.SpeechTarget.Opponent
            };

            var messageLists = shot.GetMessages();
            messageLists.Add(0, message);
        }

        /// <summary>
        /// Leader skills use the leader skill log format; all other trigger types use the trigger
        /// format.
        /// </summary>
        private void InsertBattleLogMessage(PresentationShotBase shot, string actorName, TriggerType type, List<TargetInfo> targets)
        {
            string message = type != TriggerType.LeaderSkill 
                ? BattleLogFactory.Trigger(actorName, targets) 
                : BattleLogFactory.LeaderSkill(actorName, targets);
            
            // An empty log inserts nothing.
            if (message.IsNullOrEmpty())
            {
                return;
            }

            var messageLists = shot.GetMessages();
            messageLists.Add(0, new ShowBattleLog(message));
        }

        /// <summary>
        /// 인덱스 별로 배틀로그를 표시해야 함
        /// </summary>
        private void InsertBattleLogMessagesByExecution(PresentationShotBase shot, TriggerExecution execution, Duel duel)
        {
            // Each ShowTriggerBattleLogByIndex execution is shot on its own, and its messages are
            // copied into the trigger shot at the same keys, so each log keeps the timing its own
            // shot gave it.
            ShowTriggerBattleLogByIndex execShowBattleLog = null;
            foreach (var exec in execution.Executions)
            {
                var foundShowBattleLog = exec as ShowTriggerBattleLogByIndex;
                if (foundShowBattleLog == null)
                {
                    continue;
                }

                execShowBattleLog = foundShowBattleLog;
                
                var preExecShowBattleLogShot = this.RequestPresentationShot(exec, duel);
                if (preExecShowBattleLogShot == null)
                {
                    continue;
                }

                // 배틀로그 삽입
                var messageLists = preExecShowBattleLogShot.GetMessages();
                foreach (var pair in messageLists)
                {
                    var midTimeline = shot.GetMessages();
                    midTimeline.Add(pair.Key, pair.Value);
                }
            }
            
            // Removing these from the shared list keeps the later inner-execution pass from
            // shooting the logs again as separate shots; entries whose shot came back null are
            // removed too.
            execution.Executions.RemoveAll(e => e is ShowTriggerBattleLogByIndex);
        }

        /// <summary>
        /// The key is shot.Duration, so the end message sits at the end of the timeline; a Duration
        /// of 0 puts it at the same key as the start messages.
        /// </summary>
        private void AppendTriggerShotEndMessage(PresentationShotBase shot)
        {
            var messageLists = shot.GetMessages();
            messageLists.Add(shot.Duration, new TriggerShotEndMessage());
        }

        /// <summary>
        /// Uses the card's last known slot from LastPosition rather than its current place; a card
        /// absent from the map gives null.
        /// </summary>
        protected Slot GetFromSlot(int sourceCardId, Dictionary<int, SlotEnum> lastPosition)
        {
            return !lastPosition.ContainsKey(sourceCardId) 
                ? null 
                : this.BattlefieldModule.GetSlot(lastPosition[sourceCardId]);
        }

        /// <summary>
        /// Keeps Slot or Character targets that have a SlotEnum, in their original order; leaders
        /// and targets without a slot are skipped.
        /// </summary>
        protected List<Slot> GetSlotTargets(List<TargetInfo> targets)
        {
            var slots = new List<Slot>();
            foreach (var target in targets)
            {
                if (target.TargetType != TargetInfo.Type.Slot && target.TargetType != TargetInfo.Type.Character)
                {
                    continue;
                }

                if (target.SlotEnum == null)
                {
                    continue;
                }
                
                slots.Add(this.BattlefieldModule.GetSlot(target.SlotEnum.Value));
            }

            return slots;
        }

        /// <summary>
        /// Maps each Leader target to the board leader of its player number; repeated targets give
        /// repeated entries.
        /// </summary>
        protected List<Leader> GetLeaderTargets(List<TargetInfo> targets, PlayerNo myPlayerNo)
        {
            var leaders = new List<Leader>();
            foreach (var target in targets)
            {
                if (target.TargetType != TargetInfo.Type.Leader)
                {
                    continue;
                }
                leaders.Add(this.GetLeader(target.PlayerNo));
            }

            return leaders;
        }

        protected Leader GetLeader(PlayerNo playerNo)
        {
            return this.BattlefieldModule.GetLeader(playerNo);
        }

        /// <summary>
        /// Logs an error when no TriggerExecution is present but still returns the empty list, so
        /// callers never get null.
        /// </summary>
        protected List<TriggerExecution> FindTriggerExecutions(List<IExecution> executions)
        {
            var teList = new List<TriggerExecution>();

            foreach (var exec in executions)
            {
                teList.AddIfNotNull(exec as TriggerExecution);
            }

            if (teList.Count == 0)
            {
                Debug.LogError($"{nameof(TriggerExecution)}이 executions 내에 없습니다.");
            }

            return teList;
        }

        /// <summary>
        /// Null when the card has no presentation data or that data has no trigger of this type.
        /// </summary>
        protected Trigger GetTriggerData(TriggerType triggerType, string name)
        {
            Trigger triggerData = null;
            var cardViewData = CardDataRepository.GetCardPresentationData(name);
            if (cardViewData != null)
            {
                triggerData = cardViewData.GetTriggerData(triggerType);
            }

            return triggerData;
        }

        /// <summary>
        /// First, the card name and trigger type give a Trigger, and its presentation name then
        /// selects the presentation data; the result is null when the first step finds nothing, and
        /// the second step's result is returned as is.
        /// </summary>
        protected TriggerPresentationData GetTriggerPresentationData(TriggerType triggerType, string actorName)
        {
            var trigger = this.GetTriggerData(triggerType, actorName);
            if (trigger == null)
            {
                return null;
            }

            var triggerPresData = CardDataRepository.GetTriggerPresentationData(trigger.GetPresentationName());

            return triggerPresData;
        }
    }

    public static class TriggerShotFactoryInformation
    {
        /// <summary>
        /// Lists [Shot] method names on TriggerShotFactory with the constructor's flags but without
        /// its parameter checks, so methods the constructor skips or handles by name are listed
        /// too.
        /// </summary>
        public static List<string> GetFunctionList()
        {
            MethodInfo[] methodInfos = typeof(TriggerShotFactory).GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            List<string> infos = new List<string>();
            foreach (MethodInfo methodInfo in methodInfos)
            {
                ShotAttribute attribute = methodInfo.GetAttribute<ShotAttribute>();
                if (attribute == null)
                {
                    continue;
                }

                infos.Add(methodInfo.Name);
            }

            return infos;
        }
    }

    public class TriggerShotHelper
    {
        [Injection]
        private BattlefieldModule battlefieldModule;
        [Injection]
        private MyPlayerHandModule myPlayerHandModule;
        [Injection]
        private OpponentPlayerHandModule opponentPlayerHandModule;

        /// <summary>
        /// True only when the constructor registered this object, so Clear unregisters at most
        /// once.
        /// </summary>
        private bool isRegistered;

        public TriggerShotHelper()
        {
            // When GameSystem is not initialized, registration is skipped and Clear later does
            // nothing.
            if (GameSystem.IsInitialized)
            {
                GameSystem.RegisterObject(this);
                this.isRegistered = true;
            }
        }

        public void Clear()
        {
            if (isRegistered)
            {
                GameSystem.UnregisterObject(this);
                isRegistered = false;
            }
        }

        /// <summary>
        /// Only the local player's hand module is asked.
        /// </summary>
        public Vector2 GetCardReleasedPoint(int cardId)
        {
           return this.myPlayerHandModule.GetReleasedPoint(cardId);
        }

        public Slot GetCenterSlotOfLine(Slot slot)
        {
            var line = slot.SlotEnum.GetLine();
            var slotEnumList = EvtaRel.Duel.Battlefield.GetLineSlotEnumList(line);
            // The center index is ceil(Column / 2) - 1. With 5 columns, ceil(2.5) - 1 = 2, the
            // middle of indices 0 to 4; with 4 columns, ceil(2) - 1 = 1, the left of the two
            // middle slots.
            var index = Mathf.CeilToInt(EvtaRel.Duel.Battlefield.Column / 2f) - 1;
            
            var centerSlot = this.battlefieldModule.GetSlot(slotEnumList[index]);
            return centerSlot;
        }

        /// <summary>
        /// Looks in the local player's hand first, then in the opponent's; null when neither has
        /// the card object.
        /// </summary>
        public Transform FindCardTransform(int cardID)
        {
            GameObject cardObj = myPlayerHandModule.GetCardObject(cardID);
            if (cardObj != null)
            {
                return cardObj.transform;
            }

            cardObj = opponentPlayerHandModule.GetCardObject(cardID);
            if (cardObj != null)
            {
                return cardObj.transform;
            }

            return null;
        }

        /// <summary>
        /// Missing cards are skipped, so the result may be shorter than the id list and its indexes
        /// need not match it.
        /// </summary>
        public List<Transform> FindCardTransforms(List<int> cardIDList)
        {
            List<Transform> tempList = new List<Transform>();
            foreach(int cardID in cardIDList)
            {
                Transform cardTransform = FindCardTransform(cardID);
                if (cardTransform != null)
                    tempList.Add(cardTransform.transform);
            }

            return tempList;
        }

        /// <summary>
        /// Both lookups return -1, after an error is logged, when the inner executions hold no
        /// SendTriggerEventCardInfo.
        /// </summary>
        public int FindTriggerEventCardOriginalCardId(TriggerExecution exec)
        {
            var eventCardInfo = this.FindTriggerEventCardInfo(exec);
            return eventCardInfo == null 
                ? -1 
                : eventCardInfo.OriginalCardId;
        }
        
        public int FindTriggerEventCardOrder(TriggerExecution exec)
        {
            var eventCardInfo = this.FindTriggerEventCardInfo(exec);
            return eventCardInfo == null 
                ? -1 
                : eventCardInfo.Order;
        }

        private UsedTriggerEventCardInfo FindTriggerEventCardInfo(TriggerExecution exec)
        {
            var sendTriggerEventCardInfo = exec.Executions.Find<SendTriggerEventCardInfo>();
            if (sendTriggerEventCardInfo == null)
            {
                Debug.LogError("InnerExecutions가 SendTriggerEventCardInfo를 가지지 않습니다.");
            }

            return sendTriggerEventCardInfo == null 
                ? null 
                : sendTriggerEventCardInfo.eventCardInfo;
        }
    }

    public static class TriggerPrefabHelper
    {
        /// <summary>
        /// Resets the scale, parents the effect under root, lets EffectLengthHelper size it for the
        /// two points, places it at startPos and aims it at endPos. The +90 degrees on local X
        /// comes after LookAt, so it turns the aimed rotation.
        /// </summary>
        public static void ProcessLaserEffect(Transform root, GameObject obj, Vector3 startPos, Vector3 endPos)
        {
            obj.transform.localScale = Vector3.one;
            obj.transform.SetParent(root);
            EffectLengthHelper.Process(obj, startPos, endPos);
            obj.transform.position = startPos;
            obj.transform.LookAt(endPos);

            var eulerAngle = obj.transform.localEulerAngles;
            obj.transform.localEulerAngles = eulerAngle.OverrideX(eulerAngle.x + 90);
        }

        public static void InitializeSideCutIn(PlayableDirectorHelper helper, string cardName)
        {
            var bgImage = helper.transform.FindChildByName<Image>("Background");
            var faceImage = helper.transform.FindChildByName<Image>("Character");
            var faceAdditionalImage = helper.transform.FindChildByName<Image>("Character_add");
            
            // Face images are placed at the FacePivot anchor minus the card's face position scaled
            // by OLDTOCARD_RATIO.
            var facePivot = helper.transform.FindChildByName("FacePivot").GetComponent<RectTransform>().anchoredPosition;
            var faceVector = CardDataRepository.FindCardViewFaceData(cardName).FacePosition.ToVector2() * MagicNumbers.OLDTOCARD_RATIO;

            CardDataImageResolution resolution;
            bgImage.sprite = AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>(cardName, "bg", out resolution);
            bgImage.SetNativeSize();
            // Dividing by the resolution scale keeps higher resolution art at the same on-screen
            // size after SetNativeSize.
            bgImage.transform.localScale = Vector3.one / resolution.ResolutionScale();

            InitializeSideCutInImage(faceImage, cardName, facePivot, faceVector);
            InitializeSideCutInImage(faceAdditionalImage, cardName, facePivot, faceVector);

            helper.ActionPool["Shake"] = (duration) =>
            {
                // The active tween stored under this helper's hash code is completed before a new
                // 0.099 second shake of strength 60 is stored, so repeated shakes do not overlap.
                var tween = ActiveTweenPool.Instance.FindTween(helper.GetHashCode());
                tween?.Complete();

                var actionTween = helper.transform.DOShakePosition(0.099f, 60f);
                ActiveTweenPool.Instance.Add(helper.GetHashCode(), actionTween);
            };
        }

        private static void InitializeSideCutInImage(Image image, string cardName, Vector2 facePivot, Vector2 faceVector)
        {
            var sprite = AssetBundle.AssetBundleManager.LoadCardAsset<Sprite>(cardName, "character");
            image.sprite = sprite;
            image.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);
            image.transform.localScale = Vector3.one;
            image.GetComponent<RectTransform>().anchoredPosition = facePivot - faceVector;

            // Two card names get fixed overrides after the general layout; the second replaces the
            // computed position as well as the scale.
            switch (cardName)
            {
                case "CarnageCletusKasady":
                    image.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
                    break;

                case "HulkbusterArmor":
                    image.GetComponent<RectTransform>().anchoredPosition = new Vector2(9.67f, -176.76f);
                    image.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
                    break;
            }
        }

        /// <summary>
        /// Gives the heading from startPos to endPos on the XZ plane in degrees, measured from +Z
        /// toward +X. Heights are dropped, and the acos of the dot with +Z gives 0 to 180; a
        /// negative cross product Y moves it to the other half. From the origin, end (1,0,0) gives
        /// 90, and end (-1,0,0) gives acos 90 with cross Y -1, so 360 - 90 = 270.
        /// </summary>
        public static float CalculateXZPlaneAngle(this Vector3 startPos, Vector3 endPos)
        {
            startPos = startPos.OverrideY(0);
            endPos = endPos.OverrideY(0);

            Vector3 forward = new Vector3(0, 0, 1);
            Vector3 lookDirection = (endPos - startPos).normalized;
            // If both points coincide after flattening, the direction is zero, the dot is 0 and
            // the result is 90.
            float angle = Mathf.Acos(Vector3.Dot(lookDirection, forward));
            float ret = angle * Mathf.Rad2Deg;

            Vector3 crossVec = Vector3.Cross(forward, lookDirection).normalized;
            if (crossVec.y < 0)
            {
                ret = 360 - ret;
            }

            return ret;
        }
    }
}
