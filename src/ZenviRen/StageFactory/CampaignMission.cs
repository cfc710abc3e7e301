using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Scenario;
using EvtaRel.Duel.Scenario.Condition;

namespace ZenviRen.StageFactory
{
    /// <summary>
    /// One wave of a stage made into a scenario instruction: at the first main phase the enemy's
    /// AI gets the wave's deck, whose enemies then come in order.
    /// </summary>
    public class CampaignMission
    {
        private MissionInstructionData data;

        public Instruction WaveInstruction { get; private set; }

        public void SetBase(Instruction instruction, MissionInstructionData data)
        {
            WaveInstruction = instruction;
            this.data = data;
        }

        /// <summary>
        /// Every stage's wave starts the same way, whatever its number.
        /// </summary>
        public void SetCondition(int stageNum)
        {
            WaveInstruction.Conditions.Add(new IsPhase(Phase.MainPhase));
        }

        /// <summary>
        /// A wave with no enemies in its deck adds no action.
        /// </summary>
        public void SetStagePlan(PlayerNo player, PlayerNo enemy)
        {
            if (data.WaveDeck.Count > 0)
            {
                WaveInstruction.Actions.Add(new SetWaveDeckScript(player, enemy, new List<WaveDeckData>(data.WaveDeck)));
            }
        }
    }
}
