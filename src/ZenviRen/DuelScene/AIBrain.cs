/*
 * Chooses one duel action for an AI-controlled player by running a data-driven list of tasks in
 * order as coroutines. Builder tasks append legal candidate actions (recruits, moves and
 * event-card uses) to the shared availableActions list. Later tasks filter, simulate and score
 * that list to look for lethal plays, battle-line threats and resource slots. The first task that
 * leaves SelectedAction non-null ends the run, so task order sets priority, and builder tasks must
 * run before the tasks that read their list. Callers drive Think as a coroutine and read
 * SelectedAction once it has finished.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.AI;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class AIBrain
    {
        /// <summary>
        /// lethalRate is drawn once per brain from 80 to 100 inclusive, because the upper bound of
        /// Random.Next is exclusive; DefendDanger(true) uses it as a percentage of the AI's HP.
        /// </summary>
        public AIBrain(Duel duel, PlayerNo playerNo, AIPlayer aiPlayer)
        {
            this.duel = duel;
            this.playerNo = playerNo;
            this.aiPlayer = aiPlayer;
            lethalRate = new System.Random().Next(80, 101);
            Debug.LogWarning("Letha Rate : " + lethalRate);
        }

        /// <summary>
        /// Stays null until a task picks an action; ThinkDifferent stops at the first task that
        /// sets it, and the DoNothing task resets it to null.
        /// </summary>
        public IDuelAction SelectedAction { get; private set; }

        /// <summary>
        /// Turns each card in hand into candidate actions that Validate accepts on the current
        /// duel. Character cards become one recruit per empty slot, event cards become one use per
        /// battlefield slot, and other card types add nothing.
        /// </summary>
        private IEnumerator BuildCardActionList()
        {
            var emptySlots = duel.Battlefield.GetCharacterNotExistSlots();
            var slots = duel.Battlefield.GetSlots().Values;

            var hand = duel.GetPlayer(playerNo).GetHand();

            foreach (var card in hand.GetCardList())
            {
                var cardData = duel.CardFactory.GetCardData(card);

                CardType cardType = cardData.cardType;
                switch (cardType)
                {
                    case CardType.MeleeCharacterCard:
                    case CardType.RangeCharacterCard:
                        {
                            foreach (var emptySlot in emptySlots)
                            {
                                // When the AI profile supplies a recruit option for this card
                                // name, the scripted recruit carrying that option is used;
                                // otherwise a plain recruit by card id is built.
                                var option = aiPlayer.GetRecruitOption(card.Name);
                                if (option != null)
                                {
                                    var action = new DuelActionRecruitCharacterScript(playerNo, emptySlot.SlotEnum, card.Name, false, option, true, 1);
                                    if (action.Validate(duel))
                                        availableActions.Add(action);
                                }
                                else
                                {
                                    var action = new DuelActionRecruitCharacter(playerNo, card.CardId, emptySlot.SlotEnum);
                                    if (action.Validate(duel))
                                        availableActions.Add(action);
                                }
                                // Yielding after each candidate spreads the validation work over
                                // many coroutine steps instead of one.
                                yield return WaitFor.Update();
                            }
                            break;
                        }
                    case CardType.EventCard:
                        {
                            foreach (var slot in slots)
                            {
                                // Event cards are tried against every slot, occupied or not, and
                                // Validate decides which targets are legal.
                                var action = new DuelActionUseActionCard(playerNo, card.CardId, slot.SlotEnum);
                                if (action.Validate(duel))
                                    availableActions.Add(action);
                                yield return WaitFor.Update();
                            }
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Pairs every slot holding one of the AI's characters with every battlefield slot and
        /// keeps the moves that Validate accepts.
        /// </summary>
        private IEnumerator BuildMoveMoveActionList()
        {
            var characterSlotList = duel.Battlefield.GetCharacterSlots(playerNo);
            foreach (var characterSlot in characterSlotList)
            {
                foreach (var slotEnum in duel.Battlefield.GetSlotEnumList())
                {
                    // AI 전용 Move 제거
                    if (duel.Flags.Contains(DuelFlag.DisableCharacterMoveAttackAIOnly))
                    {
                        // With this flag set, any destination that already holds a character is
                        // skipped, so only moves into empty slots remain.
                        var slot = duel.Battlefield.GetSlot(slotEnum);
                        if (slot.GetCharacter() != null)
                            continue;
                    }

                    var action = new DuelActionMoveCharacter(playerNo, characterSlot.SlotEnum, slotEnum);
                    if (action.Validate(duel))
                        availableActions.Add(action);
                    yield return WaitFor.Update();
                }
            }
        }

        /// <summary>
        /// Looks for lines of three or more slots where the AI holds every slot but one and that
        /// one holds a single enemy. It then keeps only event-card uses aimed at such an enemy slot
        /// whose simulated result leaves the slot empty. Example: a three-slot line with two allies
        /// and one enemy marks the enemy's slot as a target.
        /// </summary>
        private IEnumerator PrepareBattleLineAttack()
        {
            HashSet<SlotEnum> candidatesSlots = new HashSet<SlotEnum>();
            List<List<EvtaRel.Duel.Slot>> candidatesLines = new List<List<EvtaRel.Duel.Slot>>();

            var lines = duel.Battlefield.GetAllLines();
            foreach (var line in lines)
            {
                // Lines shorter than three slots are ignored.
                if (line.Count < 3)
                    continue;

                int allyCount = 0;
                int enemyCount = 0;
                EvtaRel.Duel.Slot enemySlot = null;
                foreach (var slot in line)
                {
                    EvtaRel.Duel.Character character = slot.GetCharacter();
                    if (character != null)
                    {
                        if (character.Controller == playerNo)
                            ++allyCount;
                        else
                        {
                            ++enemyCount;
                            enemySlot = slot;
                        }
                    }
                }

                if (allyCount == line.Count - 1)
                {
                    // A line that the AI fills except for one empty slot ends this task at once
                    // with nothing chosen, which leaves that case to later tasks.
                    if (enemyCount == 0)
                        yield break;
                    if (enemyCount == 1)
                    {
                        candidatesLines.Add(line);
                        candidatesSlots.Add(enemySlot.SlotEnum);
                    }
                }
                yield return WaitFor.Update();
            }

            var candidatesActions = new List<IDuelAction>();
            foreach (var action in availableActions)
            {
                var use = action as DuelActionUseActionCard;
                // Only event-card uses aimed at a marked enemy slot are simulated; the yield sits
                // inside this branch, so other actions are passed over without a pause.
                if (use != null && use.targetSlotEnum != null && candidatesSlots.Contains(use.targetSlotEnum.Value))
                {
                    var resultDuel = AICalculator.SimulateActionForAI(duel, action);
                    if (resultDuel.Battlefield.GetSlot(use.targetSlotEnum.Value).GetCharacter() == null)
                        candidatesActions.Add(action);
                    yield return WaitFor.Update();
                }
            }

            // CalculateAction picks among the actions that clear a marked slot; when there are
            // none, SelectedAction stays as it was.
            if (candidatesActions.Any())
                SelectedAction = AICalculator.CalculateAction(duel, playerNo, aiPlayer, ref candidatesActions);
        }

        /// <summary>
        /// Simulates each candidate in list order and takes the first one whose result leaves the
        /// opponent at zero HP or less, so actions built earlier take precedence; candidates that
        /// no longer pass Validate are skipped.
        /// </summary>
        private IEnumerator FindLethalAction()
        {
            foreach (var action in availableActions)
            {
                if (!action.Validate(duel))
                    continue;

                var resultDuel = AICalculator.SimulateActionForAI(duel, action);
                var playerInfo = resultDuel.GetPlayer(playerNo.GetOppositePlayerNo());
                if (playerInfo.HP <= 0)
                {
                    SelectedAction = action;
                    break;
                }
                yield return WaitFor.Update();
            }
        }

        /// <summary>
        /// Estimates the opponent's most damaging next battle-line play, first from enemy moves and
        /// then from a token recruit into each empty slot. If the threat is large enough, it
        /// gathers actions that occupy, enter or clear the threatened line. With lethalOnly the
        /// decision depends on the AI's HP; otherwise any threat that is found triggers a defence.
        /// </summary>
        private IEnumerator DefendDanger(bool lethalOnly)
        {
            int attackMax = 0;
            SlotEnum? attackSlot = null;
            bool isBattleLineWin = false;
            List<EvtaRel.Duel.Slot> enemySlots = duel.Battlefield.GetCharacterSlots(playerNo.GetOppositePlayerNo());
            foreach (var slot in enemySlots)
            {
                // BattleLineWin 은 그냥 포기하도록
                if (isBattleLineWin == false)
                {
                    // A reachable slot that holds a character counts only if the simulated combat,
                    // which uses DuelConstant.DefenderCounterRatio for counter damage, kills the
                    // defender and leaves the attacker alive.
                    var movableList = duel.Battlefield.FindSurroundEnemyAndEmptySlots(slot.GetCharacter().CardId);
                    foreach (var movable in movableList)
                    {
                        int score = 0;
                        if (movable.GetCharacter() != null)
                        {
                            var result = DuelCalculator.MoveCombatResult(duel, slot.GetCharacter().CardId, movable.GetCharacter().CardId, DuelConstant.DefenderCounterRatio);
                            if (result.Defender.Hp > 0)
                                continue;
                            if (result.Attacker.Hp <= 0)
                                continue;
                        }

                        // score receives the battle-line value of the move; the highest value and
                        // its destination slot become the threat.
                        if (DuelCalculator.CanMakeBattleLineAfterMove(duel, out score, slot.SlotEnum, movable.SlotEnum))
                        {
                            if (score > attackMax)
                            {
                                attackMax = score;
                                attackSlot = movable.SlotEnum;
                            }

                            // SGDA 는 곧 처형이다.
                            if (slot.GetCharacter().Name == "SquirrelGirlDoreenAlleneGreen")
                            {
                                // This character completing a line counts as a win for the
                                // opponent. The flag makes the outer loop skip all remaining
                                // enemies, skips the token-recruit check, and later forces a
                                // defence whatever the damage.
                                isBattleLineWin = true;
                                attackSlot = movable.SlotEnum;
                                break;
                            }
                        }
                    }
                    yield return WaitFor.Update();
                }
            }

            if (isBattleLineWin == false)
            {
                // 빈 슬롯에 더미 카드를 놨을때 데미지가 있는지 확인
                CardData dummy = duel.CardFactory.GetCardData("Dummy");
                // Inside this block playerNo is shadowed by the opponent's number, so the token
                // id, token card and damage below are all computed for the opponent.
                var playerNo = this.playerNo.GetOppositePlayerNo();
                int id = duel.GetNextTokenId(playerNo);
                // One token description is built once and reused for every empty slot.
                var cardDesc = new CardDesc(dummy.name, id, 1, playerNo, dummy.cost, penalty: true, false, false);

                var characterNotExistSlots = duel.Battlefield.GetCharacterNotExistSlots();
                foreach (var notExist in characterNotExistSlots)
                {
                    // Each empty slot is tested on a clone so that the hypothetical recruit leaves
                    // the live duel unchanged.
                    var resultDuel = duel.Clone() as Duel;
                    int attack = DuelCalculator.GetBattleLineAttackDamageAfterRecruit(resultDuel, playerNo, cardDesc, notExist.SlotEnum);
                    if (attack > attackMax)
                    {
                        attackMax = attack;
                        attackSlot = notExist.SlotEnum;
                    }
                    yield return WaitFor.Update();
                }
            }

            // Outside the block above, playerNo is again the AI's own field. With lethalOnly, a
            // defence needs attackMax*100 > HP*lethalRate. With HP 20 and lethalRate 90 the
            // threshold is 1800, so a threat of 19 (1900) triggers a defence and a threat of 18
            // (1800) does not.
            bool defend = false;
            if (lethalOnly == false)
                defend = attackSlot != null;
            else
                defend = attackMax * 100 > duel.GetPlayer(playerNo).HP * lethalRate || isBattleLineWin;

            if (defend)
            {
                // attack Slot이 있는 라인의 slot 만 리스트에 넣는다.
                HashSet<SlotEnum> slots = new HashSet<SlotEnum>();
                // attackSlot is set together with any positive attackMax and with isBattleLineWin.
                // Slots are gathered only from lines through attackSlot that have at least three
                // slots and in which every other slot is occupied, that is, lines the attack slot
                // would complete.
                var lines = duel.Battlefield.GetAllLines(attackSlot.Value);
                foreach (var line in lines)
                {
                    if(line.Count < 3)
                        continue;

                    bool lineCheck = true;
                    foreach (var slot in line)
                    {
                        if (slot.GetCharacter() == null && slot.SlotEnum != attackSlot)
                        {
                            lineCheck = false;
                            break;
                        }
                    }
                    if (lineCheck)
                    {
                        foreach (var slot in line)
                        {
                            // Only the occupied slots of such a line are kept; attackSlot itself
                            // is matched separately below.
                            if(slot.SlotEnum != attackSlot)
                                slots.Add(slot.SlotEnum);
                        }
                    }
                }

                var candidates = new List<IDuelAction>();

                // attack Slot에 소환 가능한 넘(없으면 애초에 아래에서 제외되니 상관없긴함
                // attack Slot으로 이동이 가능한 넘과 attack Slot으로 이동이 가능한 놈을 상쇄할 수 있는 넘
                // attack Slot에 버프가 가능한 넘
                // attack Slot에서 나오자는 넘
                foreach (var action in availableActions)
                {
                    yield return WaitFor.Update();
                    // recruit slot이 attackSlot만 추가 (상체첵 등)
                    var recruit = action as DuelActionRecruitCharacter;
                    if (recruit != null)
                    {
                        // Recruits count only when they fill attackSlot itself.
                        if (recruit.slotEnum == attackSlot)
                            candidates.Add(action);
                        continue;
                    }
                    // recruit slot이 attackSlot만 추가 (상체첵 등)
                    var recruitScript = action as DuelActionRecruitCharacterScript;
                    if (recruitScript != null)
                    {
                        if (recruitScript.slotEnum == attackSlot)
                            candidates.Add(action);
                        continue;
                    }
                    // move 
                    // attack Slot으로 이동하는 넘
                    // situmang 처럼 line 에 있는 넘을 뽑아 relocate 하는 넘, 일단은 line에 있는 넘만 체크하자.
                    var move = action as DuelActionMoveCharacter;
                    if (move != null)
                    {
                        if (move.endSlotEnum == attackSlot)
                            candidates.Add(action);
                        else if (slots.Contains(move.endSlotEnum))
                        {
                            // By the line check above, every slot in slots holds a character, so
                            // endCharacter is non-null here; a move into such a slot is kept when
                            // the mover's attack exceeds the occupant's HP.
                            var startCharacter = duel.Battlefield.GetSlot(move.startSlotEnum).GetCharacter();
                            var endCharacter = duel.Battlefield.GetSlot(move.endSlotEnum).GetCharacter();

                            if (startCharacter.GetAttack() > endCharacter.GetHp())
                                candidates.Add(action);
                        }
                        continue;
                    }

                    // buff
                    var use = action as DuelActionUseActionCard;
                    if (use != null && use.targetSlotEnum != null)
                    {
                        if (slots.Contains(use.targetSlotEnum.Value))
                        {
                            var cardName = duel.GetCardName(use.cardId);
                            var cardData = duel.CardFactory.GetCardData(cardName);

                            // 첫 공
                            if (cardData.AbilityTag != null)
                            {
                                // Only event cards whose data tag is AttackOnEntered or
                                // MultiAttackOnEntered are considered, and only if simulation
                                // leaves the targeted line slot empty.
                                if (cardData.AbilityTag == AbilityTag.AttackOnEntered || cardData.AbilityTag == AbilityTag.MultiAttackOnEntered)
                                {
                                    var resultDuel = AICalculator.SimulateActionForAI(duel, action);
                                    if (resultDuel.Battlefield.GetSlot(use.targetSlotEnum.Value).GetCharacter() == null)
                                        candidates.Add(action);
                                }
                            }
                        }
                    }
                }

                // With no defending candidates, SelectedAction is left unchanged and the task list
                // moves on.
                if (candidates.Any())
                    SelectedAction = AICalculator.CalculateAction(duel, playerNo, aiPlayer, ref candidates);
            }
        }

        /// <summary>
        /// Simulates every candidate and scores the resulting duel against the current one, using
        /// the score profile of the AI's mode, then appends one pair per action for
        /// SelectBestAction.
        /// </summary>
        private IEnumerator CalculateActionScore()
        {
            foreach (var duelAction in availableActions)
            {
                var resultDuel = AICalculator.SimulateActionForAI(duel, duelAction);
                var aiScore = Data.DB.AIDataRepository.GetAIScore(aiPlayer.AIMode);
                float score = AICalculator.CalculateDuelScore(duel, resultDuel, playerNo, aiScore);
                actionScorePairs.Add(new AIActionScorePair(duelAction, score));
                yield return WaitFor.Update();
            }
        }

        /// <summary>
        /// Keeps recruits and moves whose destination AICalculator.IsMatchable accepts for the AI,
        /// then lets CalculateAction choose among them.
        /// </summary>
        private IEnumerator BattleLineAttack()
        {
            var list = new List<IDuelAction>();
            foreach (var action in availableActions)
            {
                yield return WaitFor.Update();
                var recruit = action as DuelActionRecruitCharacter;
                if (recruit != null && AICalculator.IsMatchable(duel, playerNo, recruit.slotEnum))
                {
                    list.Add(action);
                    continue;
                }

                var recruitScript = action as DuelActionRecruitCharacterScript;
                if (recruitScript != null && AICalculator.IsMatchable(duel, playerNo, recruitScript.slotEnum))
                {
                    list.Add(action);
                    continue;
                }

                var move = action as DuelActionMoveCharacter;
                if (move != null && AICalculator.IsMatchable(duel, playerNo, move.endSlotEnum, move.startSlotEnum))
                {
                    var enemy = duel.Battlefield.GetSlot(move.endSlotEnum).GetCharacter();
                    if (enemy != null)
                    {
                        var ally = duel.Battlefield.GetSlot(move.startSlotEnum).GetCharacter();
                        // A move into an occupied slot must both kill and survive by raw stats. An
                        // ally with attack 5 and HP 4 against an enemy with attack 3 and HP 3
                        // passes (5 > 3 and 4 > 3), but the same ally with HP 3 would not.
                        if (ally.GetAttack() > enemy.GetHp() && ally.GetHp() > enemy.GetAttack())
                            list.Add(action);
                    }
                    else
                        list.Add(action);
                }
            }

            if (list.Any())
                SelectedAction = AICalculator.CalculateAction(duel, playerNo, aiPlayer, ref list);
        }

        /// <summary>
        /// Sorts recruits and moves into buckets 0 to 3 by the resource value of their destination
        /// slot, then chooses from the highest non-empty bucket above 0.
        /// </summary>
        private IEnumerator TakeResource()
        {
            var candidates = new List<List<IDuelAction>>();
            for (int i = 0; i <= 3; i++)
                candidates.Add(new List<IDuelAction>());

            foreach (var action in availableActions)
            {
                yield return WaitFor.Update();
                var recruit = action as DuelActionRecruitCharacter;
                if (recruit != null)
                {
                    var slot = duel.Battlefield.GetSlot(recruit.slotEnum);
                    if (slot.HasResource())
                    {
                        // GetResource is used directly as the bucket index, so resource values
                        // must lie in 0 to 3.
                        candidates[slot.GetResource()].Add(action);
                        continue;
                    }
                }

                var recruitScript = action as DuelActionRecruitCharacterScript;
                if (recruitScript != null)
                {
                    var slot = duel.Battlefield.GetSlot(recruitScript.slotEnum);
                    if (slot.HasResource())
                    {
                        candidates[slot.GetResource()].Add(action);
                        continue;
                    }
                }

                var move = action as DuelActionMoveCharacter;
                if (move != null)
                {
                    var slot = duel.Battlefield.GetSlot(move.endSlotEnum);
                    if (slot.HasResource())
                    {
                        candidates[slot.GetResource()].Add(action);
                        continue;
                    }
                }
            }

            //  리소스 칸이 3 인것부터 2,1 순으로 AI 처리
            for (int i = candidates.Count - 1; i > 0; i--)
            {
                // The loop stops before index 0, so actions in bucket 0 are never chosen.
                if (candidates[i].Any())
                {
                    var list = candidates[i];
                    SelectedAction = AICalculator.CalculateAction(duel, playerNo, aiPlayer, ref list);
                    break;
                }
            }
        }

        // Playground의 Shaman Card로 인해, Resource Slot에 있는 Card를 True Damage로 부실 수 있음.
        // AI의 행동으로 인해 Resource Slot 을 부시면, 카드를 뽑을 수가 없게 됨으로 이를 방지함.
        private IEnumerator TakeResourceIfNotFull()
        {
            var player = duel.GetPlayer(playerNo);
            // Runs the whole TakeResource coroutine, which may set SelectedAction, only while
            // ResourceCount is below 6.
            if (player.ResourceCount < 6)
                yield return TakeResource();
        }

        // Resource를 부셔서 Resource 카운트가 3이하로 떨어진 경우,
        // 일단 Resource 카드를 뽑고 다시 시작함
        private IEnumerator TakeResourceIfUnder3()
        {
            var player = duel.GetPlayer(playerNo);
            // Below 3, resource taking runs here the same way; at 3 or more this task selects
            // nothing.
            if (player.ResourceCount < 3)
                yield return TakeResource();
        }

        /// <summary>
        /// Builds candidates from the wave deck data of the AI profile instead of the hand: one
        /// scripted recruit of that card, with its option and level, per empty slot. With no deck
        /// data nothing is added.
        /// </summary>
        private IEnumerator BuildCardActionListForSpeciallMission()
        {
            var deckData = aiPlayer.GetWaveDeckData();
            if (deckData == null)
                yield break;

            var emptySlots = duel.Battlefield.GetCharacterNotExistSlots();
            foreach (var emptySlot in emptySlots)
            {
                var action = new DuelActionRecruitCharacterScript(playerNo, emptySlot.SlotEnum, deckData.Name, true, deckData.Option, true, deckData.Level);
                if (action.Validate(duel))
                    availableActions.Add(action);
                yield return WaitFor.Update();
            }
        }

        /// <summary>
        /// Assigns each character card in hand to the first free slot, in shuffled order, where a
        /// scripted recruit of it validates. Once the number of assigned slots reaches
        /// GetRecruitCount, it bundles them into one multi-recruit action. Example: with a recruit
        /// count of 2 and three character cards, the first two cards that fit take two random empty
        /// slots, and the combined action is added if it validates.
        /// </summary>
        private IEnumerator BuildCardActionListForInfinity()
        {
            Dictionary<SlotEnum, int> recruitList = new Dictionary<SlotEnum, int>();
            var emptySlots = duel.Battlefield.GetCharacterNotExistSlots().OrderBy(x => RandomEx.Random.Next()).ToList();
            var hand = duel.GetPlayer(playerNo).GetHand();
            foreach (var card in hand.GetCardList())
            {
                var cardData = duel.CardFactory.GetCardData(card);
                if(cardData.cardType.IsCharacterCard() == false)
                    continue;

                foreach (var emptySlot in emptySlots)
                {
                    DuelActionRecruitCharacterScript action = new DuelActionRecruitCharacterScript(playerNo, emptySlot.SlotEnum, card.Name, false, null, true, 1);
                    // ContainsKey keeps each slot to one card; a card that fits no free slot is
                    // skipped.
                    if (recruitList.ContainsKey(emptySlot.SlotEnum) == false && action.Validate(duel))
                    {
                        recruitList.Add(emptySlot.SlotEnum, card.CardId);
                        break;
                    }
                }
                yield return WaitFor.Update();
                
                if(recruitList.Count >= aiPlayer.GetRecruitCount())
                {
                    // If the combined action fails Validate, the loop continues, so later cards
                    // may enlarge recruitList before it is tried again; if too few cards fit,
                    // nothing is added.
                    var action = new RecruitMultipleCharacterScript(playerNo, recruitList);
                    if (action.Validate(duel))
                    {
                        availableActions.Add(action);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles event cards the same way as BuildCardActionList, but character cards add no
        /// actions.
        /// </summary>
        private IEnumerator BuildCardActionListWithoutRecruitCharacter()
        {
            var slots = duel.Battlefield.GetSlots().Values;
            var hand = duel.GetPlayer(playerNo).GetHand();
            foreach (var card in hand.GetCardList())
            {
                var cardData = duel.CardFactory.GetCardData(card);

                CardType cardType = cardData.cardType;
                switch (cardType)
                {
                    case CardType.MeleeCharacterCard:
                    case CardType.RangeCharacterCard:
                    {
                    }break;
                    case CardType.EventCard:
                        {
                            foreach (var slot in slots)
                            {
                                var action = new DuelActionUseActionCard(playerNo, card.CardId, slot.SlotEnum);
                                if (action.Validate(duel))
                                    availableActions.Add(action);
                                yield return WaitFor.Update();
                            }
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Loads the task list for the AI's mode and runs it through ThinkDifferent.
        /// </summary>
        public IEnumerator Think()
        {
            var tasks = Data.DB.AIDataRepository.GetAIBrainTasks(aiPlayer.AIMode);
            yield return ThinkDifferent(tasks);

            // When this campaign flag is set, a plain recruit choice is replaced by a
            // RecruitNoticeByHandScript with the same player, slot and card id; scripted recruits
            // and other actions pass through unchanged.
            if (duel.HasFlag(DuelFlag.CampaignOnlyUsedHeimdallsClairvoyance))
            {
                var recruitAction = SelectedAction as DuelActionRecruitCharacter;
                if(recruitAction != null)
                    SelectedAction = new RecruitNoticeByHandScript(recruitAction.playerNo, recruitAction.slotEnum, recruitAction.cardId, 3, null);
            }
        }

        /// <summary>
        /// Runs the tasks in list order; after each task, a non-null SelectedAction stops the loop
        /// and logs the task that chose it.
        /// </summary>
        public IEnumerator ThinkDifferent(List<AITask> processes)
        {
            foreach (var process in processes)
            {
                switch (process)
                {
                    case AITask.ChangeUnusableCards:
                        SelectedAction = AICalculator.CreateReplaceAction(duel, playerNo);
                        break;
                    case AITask.BuildCardActions:
                        yield return BuildCardActionList();
                        break;
                    case AITask.BuildMoveActions:
                        yield return BuildMoveMoveActionList();
                        break;
                    case AITask.BuildCardActionsForSpeciallMission:
                        yield return BuildCardActionListForSpeciallMission();
                        break;
                    // episode2 - e25 brain infinity
                    case AITask.BuildCardActionsForInfinity:
                        yield return BuildCardActionListForInfinity();
                        break;
                    // campaign side stage 
                    case AITask.BuildCardActionListWithoutRecruitCharacter:
                        yield return BuildCardActionListWithoutRecruitCharacter();
                        break;
                    // During a wave's notice-recruit turn the AI ends its main phase, and yield
                    // break returns without the log below.
                    case AITask.CheckNoticeRecruit:
                        //Notice Recruit 있을때는 아무 것도 하지 않도록함.
                        if (duel.Wave != null)
                        {
                            if (duel.Wave.IsNoticeRecruitTurn)
                            {
                                SelectedAction = new DuelActionEndMainPhase(playerNo, false);
                                yield break;
                            }
                        }
                        break;
                    case AITask.PrepareBattleLineAttack:
                        yield return PrepareBattleLineAttack();
                        break;
                    case AITask.FindLethalAction:
                        yield return FindLethalAction();
                        break;
                    case AITask.DefendLethalBattleLineAttack:
                        yield return DefendDanger(true);
                        break;
                    case AITask.DefendBattleLineAttack:
                        yield return DefendDanger(false);
                        break;
                    case AITask.BattleLineAttack:
                        yield return BattleLineAttack();
                        break;
                    case AITask.TakeResource:
                        yield return TakeResource();
                        break;
                    case AITask.TakeResourceIfNotFull:
                        yield return TakeResourceIfNotFull();
                        break;
                    case AITask.TakeResourceIfUnder3:
                        yield return TakeResourceIfUnder3();
                        break;
                    case AITask.FilterRecentAction:
                        // FilterRecentAction replaces the shared list, so only the tasks after it
                        // see the filtered candidates.
                        availableActions = AICalculator.FilterRecentAction(availableActions, aiPlayer);
                        yield return WaitFor.Update();
                        break;
                    case AITask.ChooseBestAction:
                        // Scoring must finish before SelectBestAction reads actionScorePairs.
                        yield return CalculateActionScore();
                        SelectedAction = AICalculator.SelectBestAction(actionScorePairs);
                        break;
                    case AITask.TurnEnd:
                        SelectedAction = new DuelActionEndMainPhase(playerNo, false);
                        break;
                    // DoNothing clears any choice and ends the run, so no task after it executes.
                    case AITask.DoNothing:
                        SelectedAction = null;
                        yield break;
                }

                if (SelectedAction != null)
                {
                    Debug.Log("AI ACTION : " + process.ToString());
                    break;
                }
            }
        }

        private readonly Duel duel;
        private readonly PlayerNo playerNo;
        private readonly AIPlayer aiPlayer;
        /// <summary>
        /// Percentage of the AI's HP, from 80 to 100, that threatened battle-line damage must
        /// exceed for DefendDanger(true) to defend.
        /// </summary>
        private readonly int lethalRate;
        /// <summary>
        /// Shared by all tasks of a run: builder tasks append to it, and the selecting tasks read
        /// it.
        /// </summary>
        private List<IDuelAction> availableActions = new List<IDuelAction>();
        /// <summary>
        /// Filled by CalculateActionScore and read by SelectBestAction.
        /// </summary>
        private List<AIActionScorePair> actionScorePairs = new List<AIActionScorePair>();
    }
}
