/*
 * Applies every plan of a mission to one Scenario, passing each entry's key as the wave turn and
 * the mission's WaveNumber to each plan's SetPlan.
 */
using EvtaRel.Duel.Scenario;

namespace ZenviRen.StageFactory
{
    class WavePlanner
    {
        private Scenario scenario;

        public WavePlanner(Scenario scenario_)
        {
            scenario = scenario_;
        }

        public void SetWavePlan(MissionInstructionData wave)
        {
            foreach (var waveOrderPlanList in wave.WavePlanList)
            {
                foreach (var plan in waveOrderPlanList.Value.PlanData)
                {
                    plan.SetPlan(scenario, waveOrderPlanList.Key, wave.WaveNumber);
                }
            }
        }
    }
}
