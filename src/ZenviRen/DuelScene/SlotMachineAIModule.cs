/*
 * Plays the slot-machine phases for the player given at construction by reacting to phase changes.
 * When the slot spinning phase starts, it queues a stop action if that player can recruit. When
 * the action-card phase starts, it queues the action that ends that phase at once.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// AI가 SlotMachine 관련 액션을 수행하도록 만드는 모듈.
    /// </summary>
    class SlotMachineAIModule : Module
    {
        private readonly PlayerNo aiPlayerNo; // 누구에게 인공지능을 부여할 지?

        public SlotMachineAIModule(PlayerNo aiPlayerNo)
        {
            this.aiPlayerNo = aiPlayerNo;
        }

        [Handler]
        private void OnHandle(SetPhaseMessage msg)
        {
            Phase phase = msg.PhaseToSet;
            switch (phase)
            {
                case Phase.SlotSpinningPhase:
                    {
                       var duelMod = GameSystem.FindModule<DuelModule>();

                        bool recruitable = SlotMachineDuelCalculator.CheckRecruitAble(duelMod.Duel, aiPlayerNo);
                        // If recruiting is not possible, nothing is queued and only a warning is
                        // logged.
                        if (recruitable)
                        {
                            duelMod.AddDuelAction(new StopSlotMachine(aiPlayerNo,
                                msg.PhaseToSet,
                                0,
                                0));
                        }
                        else
                            Debug.LogWarning("소환 불가능으로 소환을 포기");                       
                    }
                    break;
                case Phase.SlotActionCardPhase:
                    {
                        var duelMod = GameSystem.FindModule<DuelModule>();
                        duelMod.AddDuelAction(new DuelActionEndSlotActionCardPhase(aiPlayerNo));
                    }
                    break;
                // Every other phase is ignored.
                default:
                    break;
            }
        }
    }

}
