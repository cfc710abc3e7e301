/*
 * Defines the actions that stage scripts, the debug menu and the AI send into a duel. Each
 * Validate reads the duel without changing it. Each Process returns executions built from the
 * current state, in the order they must be applied. Subclasses of DuelDebugActionBase that keep
 * the inherited Validate only require IsDebugUsable. The recruit and notice scripts derive
 * straight from DuelActionBase and check duel end, slot and hand themselves. Where Process takes a
 * new token or condition id from the duel, the execution that registers the id comes before the
 * executions that refer to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    // Script and debug actions. A stage scenario or the debug menu sends them; like the scripts in
    // DuelActionScript.cs, they need a duel that allows debug use.

    /// <summary>
    /// Base of the actions that need a duel allowing debug use.
    /// </summary>
    public abstract class DuelDebugActionBase : DuelActionBase
    {
        protected DuelDebugActionBase(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override bool Validate(Duel duel)
        {
            // This is the whole check for the subclasses that do not override it. It does not look
            // at IsDuelEnd, the phase or the turn side.
            return duel.IsDebugUsable;
        }
    }

    /// <summary>
    /// Runs one execution as it is.
    /// </summary>
    public class AddExecutionScript : DuelDebugActionBase
    {
        /// <summary>
        /// Process returns this same instance each time it runs; nothing about the execution is
        /// checked beforehand.
        /// </summary>
        [JsonProperty]
        public readonly IExecution execution;

        public AddExecutionScript(PlayerNo playerNo, IExecution execution) : base(playerNo)
        {
            this.execution = execution;
        }

        public override List<IExecution> Process(Duel duel)
        {
            return new List<IExecution> { execution };
        }
    }

    /// <summary>
    /// Sets or clears one duel-wide flag. DuelFlag values such as DisableEndPhase, DisableAutoDraw
    /// and DisableCardReplace are read by the turn actions.
    /// </summary>
    public class SetDuelFlagScript : DuelDebugActionBase
    {
        [JsonProperty]
        public readonly DuelFlag flag;

        [JsonProperty]
        public readonly bool value;

        public SetDuelFlagScript(PlayerNo playerNo, DuelFlag flag, bool value) : base(playerNo)
        {
            this.flag = flag;
            this.value = value;
        }

        public override List<IExecution> Process(Duel duel)
        {
            return new List<IExecution> { new SetDuelFlag(flag, value) };
        }
    }

    /// <summary>
    /// Hands the target player to an AI mode.
    /// </summary>
    public class SetAIScript : DuelDebugActionBase
    {
        [JsonProperty]
        public readonly PlayerNo targetPlayerNo;

        [JsonProperty]
        public readonly AIMode aiMode;

        public SetAIScript(PlayerNo playerNo, PlayerNo targetPlayerNo, AIMode aiMode) : base(playerNo)
        {
            this.targetPlayerNo = targetPlayerNo;
            this.aiMode = aiMode;
        }

        public override List<IExecution> Process(Duel duel)
        {
            // The AI mode is applied to targetPlayerNo, not to the player who sends the action.
            return new List<IExecution> { new SetAIMode(targetPlayerNo, aiMode) };
        }
    }

    /// <summary>
    /// Sets how many cards the AI of aiPlayerNo recruits. The count is passed on without a range
    /// check and is read back through AIPlayer.GetRecruitCount.
    /// </summary>
    public class SetAIRecruitCountScript : DuelDebugActionBase
    {
        [JsonProperty]
        public readonly PlayerNo aiPlayerNo;

        [JsonProperty]
        public readonly int count;

        public SetAIRecruitCountScript(PlayerNo playerNo, PlayerNo aiPlayerNo, int count) : base(playerNo)
        {
            this.aiPlayerNo = aiPlayerNo;
            this.count = count;
        }

        public override List<IExecution> Process(Duel duel)
        {
            return new List<IExecution> { new SetAIRecruitCount(aiPlayerNo, count) };
        }
    }

    public class SetAIRecruitOptionScript : DuelDebugActionBase
    {
        [JsonProperty]
        public readonly PlayerNo aiPlayerNo;

        [JsonProperty]
        public readonly string cardName;

        [JsonProperty]
        public readonly RecruitOption option;

        [JsonProperty]
        public readonly int cardId;

        public SetAIRecruitOptionScript(PlayerNo playerNo, PlayerNo aiPlayerNo, string cardName, RecruitOption option, int cardId) : base(playerNo)
        {
            this.aiPlayerNo = aiPlayerNo;
            this.cardName = cardName;
            this.option = option;
            this.cardId = cardId;
        }

        public override List<IExecution> Process(Duel duel)
        {
            // Stores the option under cardName in that AI's RecruitOptions.
            // RecruitMultipleCharacterScript later finds it there by the recruited card's name.
            return new List<IExecution> { new SetAIRecruitOption(aiPlayerNo, cardName, option) };
        }
    }

    /// <summary>
    /// Recruits a character by card name. With isToken the card is made as a token; otherwise it is
    /// taken (and paid for) from the hand. Unlike a recruit from the hand, it leaves the phase as
    /// it is, and the AI may use it in any duel.
    /// </summary>
    public class DuelActionRecruitCharacterScript : DuelActionBase, IDuelAIUsableAction
    {
        [JsonProperty]
        public readonly SlotEnum slotEnum;

        [JsonProperty]
        public readonly string cardName;

        [JsonProperty]
        public readonly bool isToken;

        [JsonProperty]
        public readonly RecruitOption option;

        [JsonProperty]
        public readonly bool isQuickRecruit;

        [JsonProperty]
        public readonly int level;

        public DuelActionRecruitCharacterScript(PlayerNo playerNo, SlotEnum slotEnum, string cardName, bool isToken, RecruitOption option,
            bool isQuickRecruit, int level) : base(playerNo)
        {
            this.slotEnum = slotEnum;
            this.cardName = cardName;
            this.isToken = isToken;
            this.option = option;
            this.isQuickRecruit = isQuickRecruit;
            this.level = level;
        }

        public override bool Validate(Duel duel)
        {
            // Checks run from cheapest to most specific: duel end and slot first, then card data,
            // then the hand and the cost.
            if (duel.IsDuelEnd || !DuelCalculator.IsRecruitableSlot(duel, slotEnum))
            {
                return false;
            }

            // An unknown card name gives null card data and fails here, as do cards that are not
            // character cards.
            var cardData = duel.CardFactory.GetCardData(cardName);
            if (cardData == null || !cardData.cardType.IsCharacterCard())
            {
                return false;
            }

            // A token is made new, so it needs no hand card and no resource.
            if (isToken)
            {
                return true;
            }

            var player = duel.GetPlayer(playerNo);
            var card = player.GetHand().FindCardByName(cardName);
            // Cost goes through GetCardCost, not the raw CardCost. For example, a cost of 3
            // against 2 resource fails unless IgnoreConsumeResource is set.
            return card != null && (player.IgnoreConsumeResource || player.GetCardCost(card.CardCost) <= player.ResourceCount);
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            var player = duel.GetPlayer(playerNo);
            CardDesc card;
            if (isToken)
            {
                // The token gets the next token id for the player, the requested level and the
                // card data's base cost. RegisterTokenCard is added first so that the recruit
                // below can refer to the token's id.
                card = new CardDesc(cardName, duel.GetNextTokenId(playerNo), level, playerNo, duel.CardFactory.GetCardData(cardName).cost);
                executions.Add(new RegisterTokenCard(playerNo, card));
            }
            else
            {
                card = player.GetHand().FindCardByName(cardName);
                // For example, with 5 resource and a cost of 3, the player is set to 2 and the
                // change is recorded as -3. With IgnoreConsumeResource the cost is 0 and the
                // resource stays as it is.
                int cost = player.IgnoreConsumeResource ? 0 : player.GetCardCost(card.CardCost);
                executions.Add(new SetPlayerResourceCount(playerNo, player.ResourceCount - cost, -cost, -1, false));
            }

            // Uses the action's own option, not the AI's stored one; without an option the wave
            // order is None. !isToken tells the recruit whether the card comes from the hand.
            executions.Add(new RecruitCharacterScript(playerNo, card.CardId, slotEnum, option, !isToken, isQuickRecruit,
                option == null ? WaveOrder.None : option.WaveOrder));
            executions.Add(new ShowedCardRecord(playerNo, cardName, level));
            return executions;
        }

        /// <summary>
        /// Two actions count as the same by player, card name and slot only, so a token and a hand
        /// recruit of the same name to the same slot match.
        /// </summary>
        public bool IsSameAction(IDuelAIUsableAction action)
        {
            var other = action as DuelActionRecruitCharacterScript;
            return other != null && other.playerNo == playerNo && other.cardName == cardName && other.slotEnum == slotEnum;
        }
    }

    /// <summary>
    /// Several recruits from the hand at once, slot to hand card id, each paid for. Every slot must
    /// take a recruit and every card must be in the hand.
    /// </summary>
    public class RecruitMultipleCharacterScript : DuelActionBase
    {
        /// <summary>
        /// Keyed by slot, so each slot can appear only once; the values are hand card ids.
        /// </summary>
        [JsonProperty]
        public readonly Dictionary<SlotEnum, int> recruitList;

        public RecruitMultipleCharacterScript(PlayerNo playerNo, Dictionary<SlotEnum, int> recruitList) : base(playerNo)
        {
            this.recruitList = recruitList ?? new Dictionary<SlotEnum, int>();
        }

        public override bool Validate(Duel duel)
        {
            // An empty list is rejected so that the action always recruits something.
            if (duel.IsDuelEnd || recruitList.Count == 0)
            {
                return false;
            }

            var player = duel.GetPlayer(playerNo);
            int cost = 0;
            // Each entry must name a hand card and a recruitable slot, and must be a character
            // card; one bad entry rejects the whole list.
            foreach (var pair in recruitList)
            {
                var card = player.GetHand().FindCardById(pair.Value);
                if (card == null || !DuelCalculator.IsRecruitableSlot(duel, pair.Key)
                    || !duel.CardFactory.GetCardData(card).cardType.IsCharacterCard())
                {
                    return false;
                }
                cost += player.GetCardCost(card.CardCost);
            }
            // Costs are summed over all entries and compared once. For example, costs of 2 and 3
            // against 4 resource fail, even though each card would fit on its own.
            return player.IgnoreConsumeResource || cost <= player.ResourceCount;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            var player = duel.GetPlayer(playerNo);
            var aiPlayer = duel.GetAIPlayer(playerNo);
            // A running balance gives each resource execution the state after that card. For
            // example, from 6 with costs 2 and 3 the player is set to 4, then to 1.
            int resource = player.ResourceCount;
            foreach (var pair in recruitList)
            {
                var card = player.GetHand().FindCardById(pair.Value);
                int cost = player.IgnoreConsumeResource ? 0 : player.GetCardCost(card.CardCost);
                resource -= cost;
                executions.Add(new SetPlayerResourceCount(playerNo, resource, -cost, -1, false));
                // Options come from the acting player's AIPlayer by card name. A player without an
                // AIPlayer gets no option and WaveOrder.None.
                var option = aiPlayer == null ? null : aiPlayer.GetRecruitOption(card.Name);
                // The arguments mark each recruit as a hand card and a quick recruit, in the same
                // positions the single recruit script fills from !isToken and isQuickRecruit.
                executions.Add(new RecruitCharacterScript(playerNo, card.CardId, pair.Key, option, true, true,
                    option == null ? WaveOrder.None : option.WaveOrder));
                executions.Add(new ShowedCardRecord(playerNo, card.Name, card.Level));
            }
            return executions;
        }
    }

    /// <summary>
    /// Announces that a hand card will enter a slot after noticeCount of its player's turns: the
    /// card leaves the hand and waits on the slot as a NoticeSlotCondition.
    /// </summary>
    public class RecruitNoticeByHandScript : DuelActionBase
    {
        [JsonProperty]
        public readonly SlotEnum slotEnum;

        [JsonProperty]
        public readonly int cardId;

        [JsonProperty]
        public readonly int noticeCount;

        [JsonProperty]
        public readonly RecruitOption option;

        public RecruitNoticeByHandScript(PlayerNo playerNo, SlotEnum slotEnum, int cardId, int noticeCount, RecruitOption option) : base(playerNo)
        {
            this.slotEnum = slotEnum;
            this.cardId = cardId;
            this.noticeCount = noticeCount;
            this.option = option;
        }

        public override bool Validate(Duel duel)
        {
            // The card must still be in the hand and the target slot must accept a recruit.
            return !duel.IsDuelEnd && duel.GetPlayer(playerNo).GetHand().HasCard(cardId) && DuelCalculator.IsRecruitableSlot(duel, slotEnum);
        }

        public override List<IExecution> Process(Duel duel)
        {
            // The card description is read from the current state. The slot condition carries it,
            // because the card leaves the hand.
            var card = duel.FindCardDesc(cardId);
            // The new condition id is registered first. The condition set on the slot and the
            // notice-count update both refer to it.
            int conditionId = duel.GetNextConditionId();
            var condition = new NoticeSlotCondition(cardId, conditionId, noticeCount, card, option, playerNo);
            var executions = new List<IExecution>();
            executions.Add(new RegisterConditionId(conditionId));
            // The card leaves the hand before the condition is set on the slot, so the card does
            // not stay in the hand while it waits.
            executions.Add(new RemoveHandCard(playerNo, new List<int> { cardId }));
            executions.AddRange(SlotConditionFactory.CreateSetSlotConditionExecution(duel, slotEnum, condition));
            executions.Add(new UpdateRecruitNoticeCount(playerNo, slotEnum, conditionId, noticeCount, card, option));
            return executions;
        }
    }

    /// <summary>
    /// Debug: recruits a character of any name for any player, as a token.
    /// </summary>
    public class RecruitCharacterDebug : DuelDebugActionBase
    {
        [JsonProperty]
        public readonly SlotEnum slotEnum;

        [JsonProperty]
        public readonly string cardName;

        [JsonProperty]
        public readonly bool isQuickRecruit;

        public RecruitCharacterDebug(PlayerNo playerNo, SlotEnum slotEnum, string cardName, bool isQuickRecruit) : base(playerNo)
        {
            this.slotEnum = slotEnum;
            this.cardName = cardName;
            this.isQuickRecruit = isQuickRecruit;
        }

        public override bool Validate(Duel duel)
        {
            // Builds a token recruit at level 1 with no option. Process builds the same script
            // with the same arguments, so the check and the result match. The debug check is added
            // on top, because the script itself does not require debug use.
            return base.Validate(duel) && new DuelActionRecruitCharacterScript(playerNo, slotEnum, cardName, true, null, isQuickRecruit, 1).Validate(duel);
        }

        public override List<IExecution> Process(Duel duel)
        {
            return new DuelActionRecruitCharacterScript(playerNo, slotEnum, cardName, true, null, isQuickRecruit, 1).Process(duel);
        }
    }

    /// <summary>
    /// Debug: takes the character off a slot; with toUsedZone its card goes to the used zone.
    /// </summary>
    public class DuelActionRemoveCharacterDebug : DuelDebugActionBase
    {
        [JsonProperty]
        public readonly SlotEnum slotEnum;

        [JsonProperty]
        public readonly bool toUsedZone;

        public DuelActionRemoveCharacterDebug(PlayerNo playerNo, SlotEnum slotEnum, bool toUsedZone = false) : base(playerNo)
        {
            this.slotEnum = slotEnum;
            this.toUsedZone = toUsedZone;
        }

        public override bool Validate(Duel duel)
        {
            // An empty slot fails here, so when the action is valid, Process always finds a
            // character.
            return base.Validate(duel) && duel.Battlefield.GetSlot(slotEnum).GetCharacter() != null;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var character = duel.Battlefield.GetSlot(slotEnum).GetCharacter();
            if (toUsedZone)
            {
                // KnockOutCharacter sends the card to the used zone; otherwise RemoveCharacter
                // just lifts it off the slot.
                return new List<IExecution> { new KnockOutCharacter(character.CardId, slotEnum, false) };
            }
            return new List<IExecution> { new RemoveCharacter(character.CardId, slotEnum) };
        }
    }

    /// <summary>
    /// Debug action that sets the acting player's resource directly.
    /// </summary>
    public class DuelActionSetResourceDebug : DuelDebugActionBase
    {
        [JsonProperty]
        public readonly int resourceCount;

        public DuelActionSetResourceDebug(PlayerNo playerNo, int resourceCount) : base(playerNo)
        {
            this.resourceCount = resourceCount;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var player = duel.GetPlayer(playerNo);
            // The request is clamped to the range 0 to MaxResourceCount. With a max of 10 and 4
            // held, a request of 15 sets 10 with a change of +6, and a request of -3 sets 0 with a
            // change of -4.
            int count = Math.Max(0, Math.Min(player.MaxResourceCount, resourceCount));
            return new List<IExecution> { new SetPlayerResourceCount(playerNo, count, count - player.ResourceCount, -1, true) };
        }
    }

    /// <summary>
    /// Debug action that passes a campaign step to SetStepAndPhase.
    /// </summary>
    public class DuelActionSetCampaignStep : DuelDebugActionBase
    {
        [JsonProperty]
        public readonly int step;

        public DuelActionSetCampaignStep(PlayerNo playerNo, int step) : base(playerNo)
        {
            this.step = step;
        }

        public override List<IExecution> Process(Duel duel)
        {
            // The step is passed on unchecked.
            return new List<IExecution> { new SetStepAndPhase(playerNo, step) };
        }
    }

    /// <summary>
    /// Debug: the acting player wins at once.
    /// </summary>
    public class DuelActionForceDuelWinScript : DuelDebugActionBase
    {
        public DuelActionForceDuelWinScript(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override bool Validate(Duel duel)
        {
            // Refused once the duel is over, unlike most debug actions here.
            return base.Validate(duel) && !duel.IsDuelEnd;
        }

        public override List<IExecution> Process(Duel duel)
        {
            // FinalBlow is listed before EndDuel. The acting player is named as the winner,
            // whereas a give-up names the opposite side.
            return new List<IExecution> { new FinalBlow(playerNo), new EndDuel(playerNo, false) };
        }
    }

    /// <summary>
    /// Debug: the player's leader drops to 0 HP; the duel ends as the state is checked.
    /// </summary>
    public class SetPlayerHpZeroDebug : DuelDebugActionBase
    {
        public SetPlayerHpZeroDebug(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override List<IExecution> Process(Duel duel)
        {
            var player = duel.GetPlayer(playerNo);
            // The current HP goes along with the new value of 0, so the change from the old HP is
            // known.
            return new List<IExecution> { new SetLeaderHp(playerNo, 0, player.HP, true, false) };
        }
    }

    /// <summary>
    /// Debug: puts a new card of the given name and level into the hand.
    /// </summary>
    public class AddHandCardScript : DuelDebugActionBase
    {
        [JsonProperty]
        public readonly string cardName;

        [JsonProperty]
        public readonly int level;

        public AddHandCardScript(PlayerNo playerNo, string cardName, int level) : base(playerNo)
        {
            this.cardName = cardName;
            this.level = level;
        }

        public override bool Validate(Duel duel)
        {
            return base.Validate(duel) && duel.CardFactory.GetCardData(cardName) != null;
        }

        public override List<IExecution> Process(Duel duel)
        {
            // The same token id names the registered card and the card added to the hand, so
            // registration must come first.
            int tokenId = duel.GetNextTokenId(playerNo);
            var card = new CardDesc(cardName, tokenId, level, playerNo, duel.CardFactory.GetCardData(cardName).cost);
            return new List<IExecution> { new RegisterTokenCard(playerNo, card), new AddHandCard(playerNo, tokenId) };
        }
    }

    /// <summary>
    /// Debug: locks or unlocks a slot.
    /// </summary>
    public class ChangeSlotLockScript : DuelDebugActionBase
    {
        [JsonProperty]
        public readonly SlotEnum slotEnum;

        [JsonProperty]
        public readonly bool isLocked;

        public ChangeSlotLockScript(PlayerNo playerNo, SlotEnum slotEnum, bool isLocked) : base(playerNo)
        {
            this.slotEnum = slotEnum;
            this.isLocked = isLocked;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var slot = duel.Battlefield.GetSlot(slotEnum);
            // Looks up the slot's existing lock. Locking a locked slot or unlocking an open one
            // returns an empty list, so repeating the action changes nothing.
            var existing = slot.GetSlotCondition<LockSlotCondition>();
            if (isLocked && existing == null)
            {
                int conditionId = duel.GetNextConditionId();
                var executions = new List<IExecution> { new RegisterConditionId(conditionId) };
                // A new lock condition gets a fresh condition id, registered just before the
                // condition is set on the slot.
                executions.AddRange(SlotConditionFactory.CreateSetSlotConditionExecution(duel, slotEnum, new LockSlotCondition(-1, conditionId, 0)));
                return executions;
            }
            if (!isLocked && existing != null)
            {
                return SlotConditionFactory.CreateRemoveSlotConditionExecutions(duel, slotEnum, existing.ConditionId);
            }
            return new List<IExecution>();
        }
    }

    /// <summary>
    /// Debug: sets the shards of a slot's cosmic cube, dropping a cube where there is none; 0
    /// takes the cube away.
    /// </summary>
    public class ChangeCosmicCubeScript : DuelDebugActionBase
    {
        [JsonProperty]
        public readonly SlotEnum slotEnum;

        [JsonProperty]
        public readonly int count;

        public ChangeCosmicCubeScript(PlayerNo playerNo, SlotEnum slotEnum, int count) : base(playerNo)
        {
            this.slotEnum = slotEnum;
            this.count = count;
        }

        public override List<IExecution> Process(Duel duel)
        {
            // There are four cases. A cube and a count of 0 or less removes and destroys the cube.
            // A cube and a positive count sets its shards. No cube and 0 or less does nothing. No
            // cube and a positive count makes a new cube. A negative count acts like 0.
            var cube = duel.Battlefield.GetSlot(slotEnum).GetResourceCondition();
            if (cube != null)
            {
                if (count <= 0)
                {
                    // The condition is removed first, and the drop then reports the cube as
                    // destroyed with the shard count it had.
                    return new List<IExecution>
                    {
                        new RemoveSlotCondition(slotEnum, cube.ConditionId),
                        new DropCosmicCube(slotEnum, cube.ShardCount, DropCosmicCube.CubeState.Destroyed, true),
                    };
                }
                return new List<IExecution> { new SetCosmicCubeConditionCount(slotEnum, count, true) };
            }
            if (count <= 0)
            {
                return new List<IExecution>();
            }
            int conditionId = duel.GetNextConditionId();
            var executions = new List<IExecution> { new RegisterConditionId(conditionId) };
            executions.AddRange(SlotConditionFactory.CreateSetSlotConditionExecution(duel, slotEnum, new CosmicCubeCondition(-1, conditionId, count, true)));
            return executions;
        }
    }

    /// <summary>
    /// Debug duel: both players start with full resource.
    /// </summary>
    public class StartDebugDuel : DuelDebugActionBase
    {
        public StartDebugDuel(PlayerNo playerNo) : base(playerNo)
        {
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            // Each player is filled to MaxResourceCount. For example, a max of 10 with 3 held sets
            // 10 with a change of +7.
            duel.ForeachPlayer(player => executions.Add(new SetPlayerResourceCount(player.PlayerNo, player.MaxResourceCount,
                player.MaxResourceCount - player.ResourceCount, -1, true)));
            return executions;
        }
    }

    /// <summary>
    /// Plays the stage dialogue stored under a key.
    /// </summary>
    public class PlayCutsceneByKey : DuelDebugActionBase
    {
        [JsonProperty]
        public readonly string dialogueKey;

        public PlayCutsceneByKey(PlayerNo playerNo, string dialogueKey) : base(playerNo)
        {
            this.dialogueKey = dialogueKey;
        }

        public override bool Validate(Duel duel)
        {
            // The null check comes before ContainsKey so that the lookup never receives a null
            // key.
            return base.Validate(duel) && dialogueKey != null && duel.Dialogues.ContainsKey(dialogueKey);
        }

        public override List<IExecution> Process(Duel duel)
        {
            // Indexes Dialogues directly, relying on Validate having confirmed that the key
            // exists.
            return new List<IExecution> { new PlayCutscene(CutsceneType.BattlefieldDialogue, dialogueKey, duel.Dialogues[dialogueKey], null) };
        }
    }

    /// <summary>
    /// Plays a cutscene given as JSON.
    /// </summary>
    public class PlayCutsceneScript : DuelDebugActionBase
    {
        [JsonProperty]
        public readonly CutsceneType type;

        [JsonProperty]
        public readonly string jsonString;

        [JsonProperty]
        public readonly string[] parameters;

        public PlayCutsceneScript(PlayerNo playerNo, CutsceneType type, string jsonString, string[] parameters) : base(playerNo)
        {
            this.type = type;
            this.jsonString = jsonString;
            this.parameters = parameters;
        }

        public override List<IExecution> Process(Duel duel)
        {
            // The JSON text and parameters are passed through unparsed; no key is given, unlike
            // PlayCutsceneByKey.
            return new List<IExecution> { new PlayCutscene(type, null, jsonString, parameters) };
        }
    }
}
