using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// The slot machine's strike: the turn side's characters attack lane by lane, one after the
    /// other, the character in front of them or the leader.
    /// </summary>
    public class SlotMachineCombatShot : PresentationShotBase
    {
        public SlotMachineCombatShot(PlayerNo turnSide, PlayerNo myPlayerNo, List<CombatPerSlotResult> combatResultList)
        {
            var combatShotFactory = GameSystem.FindModule<CombatShotFactory>();
            var lastLeaderResult = combatResultList.OfType<CombatPerSlotLeaderResult>().LastOrDefault();

            foreach (var result in combatResultList)
            {
                var characterResult = result as CombatPerSlotCharacterResult;
                CombatShotBase shot = characterResult != null
                    ? combatShotFactory.CreateShot(characterResult)
                    : combatShotFactory.CreateShot((CombatPerSlotLeaderResult)result, result == lastLeaderResult);
                Append(shot.SetBattleLog());
            }
        }
    }

    /// <summary>
    /// Fills the player's card wheel.
    /// </summary>
    public class SetCardWheelShot : PresentationShotBase
    {
        public SetCardWheelShot(PlayerNo playerNo, List<CardDesc> cards)
        {
            messages.Add(duration, new SetCardWheelMessage { Player = playerNo, Deck = cards.Select(card => new CardInfo(card.Name, card.Level)).ToList() });
        }
    }

    public class RemoveCharacterFromCardWheelShot : PresentationShotBase
    {
        public RemoveCharacterFromCardWheelShot(PlayerNo playerNo, string cardName)
        {
            messages.Add(duration, new RemoveCharacterFromCardWheelMessage { Player = playerNo, CardName = cardName });
        }
    }

    /// <summary>
    /// Each wheel stops at the card it picked, which lights up; the recruits that follow show the
    /// characters on their slots.
    /// </summary>
    public class RecruitCharacterFromSlotMachineShot : PresentationShotBase
    {
        readonly List<SlotMachineSelectedCardInfo> player1SelectedCardInfos;
        readonly List<SlotMachineSelectedCardInfo> player2SelectedCardInfos;

        public RecruitCharacterFromSlotMachineShot(Duel duel, List<SlotMachineSelectedCardInfo> player1SelectedCardInfos, List<SlotMachineSelectedCardInfo> player2SelectedCardInfos)
        {
            this.player1SelectedCardInfos = player1SelectedCardInfos;
            this.player2SelectedCardInfos = player2SelectedCardInfos;
        }

        /// <summary>
        /// The shots that follow (the picked cards leaving the wheels) wait until every wheel has
        /// stopped at its card: each stop begins an interrupt as the shot is built, which the stop's
        /// callback ends.
        /// </summary>
        public override float Build()
        {
            AddStop(PlayerNo.Player1, player1SelectedCardInfos);
            AddStop(PlayerNo.Player2, player2SelectedCardInfos);
            duration += PresentationDataRepository.Data.SlotMachineData.WheelShakeDuration;
            return duration;
        }

        private void AddStop(PlayerNo playerNo, List<SlotMachineSelectedCardInfo> infos)
        {
            if (infos.Count == 0)
            {
                return;
            }

            Scheduler.BeginInterrupt();
            messages.Add(duration, new StopWheelAtMessage { Player = playerNo, CardName = infos[0].CardName, OnStopWheel = Scheduler.EndInterrupt });
            foreach (var info in infos)
            {
                messages.Add(duration, new SelectCharacterFromCardWheelMessage { Player = playerNo, CardName = info.CardName, IsCenter = true });
            }
        }
    }

    /// <summary>
    /// Starts the player's slot machine timer; stopAction runs when it runs out.
    /// </summary>
    public class StartSlotMachineTimerShot : PresentationShotBase
    {
        public StartSlotMachineTimerShot(PlayerNo playerNo, float time, bool showTimer, Action stopAction)
        {
            messages.Add(duration, new StartSlotTimerMessage { Player = playerNo, EndTime = DateTime.UtcNow.AddSeconds(time), ShowTimer = showTimer, StopAction = stopAction });
        }
    }

    /// <summary>
    /// The slots whose characters line up glow; a side left open to a strike shows its danger.
    /// </summary>
    public class SlotMatchShot : PresentationShotBase
    {
        public SlotMatchShot(Duel duel, HashSet<SlotEnum> p1Matched, HashSet<SlotEnum> p2Matched, HashSet<SlotEnum> p1Danger, HashSet<SlotEnum> p2Danger)
        {
            messages.Add(duration, new SetGlowMatchedSlotMessage { P1Matched = p1Matched, P2Matched = p2Matched, P1Danger = p1Danger.Count > 0, P2Danger = p2Danger.Count > 0 });
        }
    }
}
