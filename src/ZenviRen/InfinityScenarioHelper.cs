/*
 * Builds scripted openings for an infinity-mode stage by looking up the stage data for the duel's
 * StageID and turning it into scenario instructions. SetStartingEnemy adds up to three recruit
 * actions for the opposing player in the turn-begin phase. SetAIRecruit copies the opponent's deck
 * and binds each configured AI recruit option to a concrete card ID from that copy. Both methods
 * do nothing when no stage data exists for the StageID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Scenario;
using EvtaRel.Duel.Scenario.Condition;

namespace ZenviRen
{
    public static class InfinityScenarioHelper
    {
        /// <summary>
        /// Each of the three starting-card blocks runs only when its name is non-empty, so a stage
        /// can define zero to three enemies. A null slot takes the next random slot from the queue,
        /// a set slot is used as given, and a null level becomes 1.
        /// </summary>
        public static void SetStartingEnemy(Duel duel, Scenario scenario)
        {
            InfinityStageData stageData = InfinityModeDataRepository.GetStageData(duel.StageID);
            if (stageData != null)
            {
                PlayerNo myPlayerNo = duel.MyPlayerNo;
                PlayerNo mySecondOppositePlayerNo = myPlayerNo.GetOppositePlayerNo();
                using (InstructionBuilder builder = new InstructionBuilder(scenario))
                {
                    builder.Phase = Phase.TurnBeginPhase;
                    // The end phase is disabled for the local player before the recruits are
                    // added. The matching false at the end of the block turns it back on after the
                    // last recruit, so both lines must stay paired.
                    builder.AddAction(new SetDuelFlagScript(myPlayerNo, DuelFlag.DisableEndPhase, true));

                    // Random slots come from every SlotEnum value except Slot1, Slot3, Slot10 and
                    // Slot12, so those four are never picked at random. The values are shuffled by
                    // sorting on a random key, and each null-slot card takes the next one.
                    Queue<SlotEnum> slots = new Queue<SlotEnum>(Enum.GetValues(typeof(SlotEnum)).Cast<SlotEnum>()
                                                                   .Where(x => x != SlotEnum.Slot1 && x != SlotEnum.Slot3 && x != SlotEnum.Slot10 && x != SlotEnum.Slot12)
                                                                   .OrderBy(x => Melvezo.RandomEx.Random.Next()));

                    if (!string.IsNullOrEmpty(stageData.StartingCardName1))
                    {
                        SlotEnum slotEnum;
                        if (stageData.StartingCardSlot1 == null)
                        {
                            slotEnum = slots.Dequeue();
                        }
                        else
                        {
                            slotEnum = stageData.StartingCardSlot1.Value;
                        }

                        // Hp and BaseAtk are passed straight from the stage data, and
                        // IsQuickRecruit is set in all three blocks. Example: StartingCardLevel1
                        // null gives level 1, while 3 gives 3.
                        builder.AddAction(new DuelActionRecruitCharacterScript(mySecondOppositePlayerNo, slotEnum, stageData.StartingCardName1, true,
                                                                               new RecruitOption { Hp = stageData.StartingCardHp1, BaseAtk = stageData.StartingCardAtk1, IsQuickRecruit = true },
                                                                               true, stageData.StartingCardLevel1 ?? 1));
                    }

                    if (!string.IsNullOrEmpty(stageData.StartingCardName2))
                    {
                        SlotEnum slotEnum;
                        if (stageData.StartingCardSlot2 == null)
                        {
                            slotEnum = slots.Dequeue();
                        }
                        else
                        {
                            slotEnum = stageData.StartingCardSlot2.Value;
                        }

                        builder.AddAction(new DuelActionRecruitCharacterScript(mySecondOppositePlayerNo, slotEnum, stageData.StartingCardName2, true,
                                                                               new RecruitOption { Hp = stageData.StartingCardHp2, BaseAtk = stageData.StartingCardAtk2, IsQuickRecruit = true },
                                                                               true, stageData.StartingCardLevel2 ?? 1));
                    }

                    if (!string.IsNullOrEmpty(stageData.StartingCardName3))
                    {
                        SlotEnum slotEnum;
                        if (stageData.StartingCardSlot3 == null)
                        {
                            slotEnum = slots.Dequeue();
                        }
                        else
                        {
                            slotEnum = stageData.StartingCardSlot3.Value;
                        }

                        builder.AddAction(new DuelActionRecruitCharacterScript(mySecondOppositePlayerNo, slotEnum, stageData.StartingCardName3, true,
                                                                               new RecruitOption { Hp = stageData.StartingCardHp3, BaseAtk = stageData.StartingCardAtk3, IsQuickRecruit = true },
                                                                               true, stageData.StartingCardLevel3 ?? 1));
                    }
                    builder.AddAction(new SetDuelFlagScript(myPlayerNo, DuelFlag.DisableEndPhase, false));
                }
            }
        }

        /// <summary>
        /// Walks stageData.RecruitOptions and matches each option's CardName against the cards
        /// still in the copied deck list. A match emits a SetAIRecruitOptionScript with that card's
        /// ID and removes the card from the list, so options with the same name bind to different
        /// cards. Example: the deck holds two cards named X with IDs 5 and 9 in that order; three
        /// options for X get 5, then 9, and the third finds nothing and is skipped.
        /// </summary>
        public static void SetAIRecruit(Duel duel, Scenario scenario)
        {
            InfinityStageData stageData = InfinityModeDataRepository.GetStageData(duel.StageID);
            if (stageData != null)
            {
                PlayerNo myPlayerNo = duel.MyPlayerNo;
                PlayerNo mySecondOppositePlayerNo = myPlayerNo.GetOppositePlayerNo();
                var cardList = duel.GetPlayer(mySecondOppositePlayerNo).GetDeck().Cards.ToList();

                using (InstructionBuilder builder = new InstructionBuilder(scenario))
                {
                    builder.AddAction(new SetAIRecruitCountScript(myPlayerNo, mySecondOppositePlayerNo, stageData.SummonMultipleCount));
                    foreach (var aiOption in stageData.RecruitOptions)
                    {
                        var card = cardList.Find(x => x.Name == aiOption.Value.CardName);

                        if (card != null)
                        {
                            // The option is marked for quick recruit before it is handed to the
                            // script, just as the starting cards are.
                            aiOption.Value.Option.IsQuickRecruit = true;
                            builder.AddAction(new SetAIRecruitOptionScript(myPlayerNo, mySecondOppositePlayerNo, aiOption.Value.CardName, aiOption.Value.Option, card.CardId));
                            cardList.Remove(card);
                        }
                    }
                }
            }
        }
    }
}
